// Stand-in for the game's classes (Valheim), which can't be had here: characters and the player,
// building pieces, their piece table and crafting stations, and the parts of the game's boss stone,
// rune stone and raven guide point that are called. Plain own code with only the members that are
// called.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Humanoid : MonoBehaviour
{
    public void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null) =>
        Console.WriteLine($"[{type}] {Localization.instance.Localize(msg)}");
}

public class Player : Humanoid
{
    public static Player m_localPlayer;

    public readonly Dictionary<string, string> m_knownTexts = new Dictionary<string, string>();
    private readonly SEMan m_seman = new SEMan();

    private void Awake() => m_localPlayer = this;

    private void Update() => m_seman.Update(Time.deltaTime);

    public SEMan GetSEMan() => m_seman;

    public void AddKnownText(string label, string text) => m_knownTexts[label] = text;
}

public class Piece : MonoBehaviour
{
    public enum PieceCategory { Misc }

    public string m_name = "";
    public string m_description = "";
    public PieceCategory m_category;
    public CraftingStation m_craftingStation;
    public Requirement[] m_resources = new Requirement[0];

    [Serializable]
    public class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount = 1;
        public int m_amountPerLevel = 1;
        public bool m_recover = true;
    }
}

public class PieceTable : MonoBehaviour
{
    public List<GameObject> m_pieces = new List<GameObject>();
}

public class CraftingStation : MonoBehaviour
{
}

public class WearNTear : MonoBehaviour
{
    public Action m_onDestroyed;

    // The piece breaks: those listening are told, then it is gone.
    public void Destroy()
    {
        m_onDestroyed?.Invoke();
        Destroy(gameObject);
    }
}

public class BossStone : MonoBehaviour
{
    public ItemStand m_itemStand;
    public GameObject m_activeEffect;
    public EffectList m_activateStep1 = new EffectList();
    public EffectList m_activateStep2 = new EffectList();
    public EffectList m_activateStep3 = new EffectList();
    public MeshRenderer m_mesh;
    public int m_emissiveMaterialIndex;
    public Color m_activeEmissiveColor = Color.white;
}

public class RuneStone : MonoBehaviour
{
    public string m_topic = "";
    public string m_label = "";
    public string m_text = "";
}

public class GuidePoint : MonoBehaviour
{
    public GameObject m_ravenPrefab;
}
