// Stand-in for the game's classes (Valheim), which can't be had here: items, the item stand that
// holds one item in its ZDO and shows it, and effect lists. Plain own code with only the members
// that are called.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    [Serializable]
    public class ItemData
    {
        public int m_stack = 1;
        public SharedData m_shared = new SharedData();
        [NonSerialized]
        public GameObject m_dropPrefab;

        public ItemData Clone() => (ItemData)MemberwiseClone();

        [Serializable]
        public class SharedData
        {
            public string m_name = "";
            public Sprite[] m_icons = new Sprite[0];
            public StatusEffect m_equipStatusEffect;
            public PieceTable m_buildPieces;
        }
    }

    // A new item of item's kind in the world, or null when the item has no prefab.
    public static ItemDrop DropItem(ItemData item, int amount, Vector3 position, Quaternion rotation)
    {
        if (item.m_dropPrefab == null)
            return null;

        ItemDrop drop = Instantiate(item.m_dropPrefab, position, rotation).GetComponent<ItemDrop>();
        drop.m_itemData = item.Clone();
        drop.m_itemData.m_stack = amount;
        return drop;
    }

    public static void SaveToZDO(ItemData item, ZDO zdo) => zdo.Set("stack", item.m_stack);

    public static void LoadFromZDO(ItemData item, ZDO zdo) => item.m_stack = zdo.GetInt("stack", item.m_stack);

    // Links a newly made item in the world to the prefab that it was made from.
    public static void OnCreateNew(ItemDrop item, bool fromPlayer) =>
        item.m_itemData.m_dropPrefab = ObjectDB.instance?.GetItemPrefab(item.name.Replace("(Clone)", ""));
}

public class ItemStand : MonoBehaviour
{
    public Transform m_dropSpawnPoint;
    public List<ItemDrop> m_supportedItems = new List<ItemDrop>();
    public bool m_canBeRemoved = true;
    public bool m_autoAttach;

    private ZNetView m_nview;
    internal GameObject m_visual;
    private string m_visualItem = "";

    private void Awake() => m_nview = GetComponent<ZNetView>();

    // The item shown follows the one stored in the ZDO.
    private void Update()
    {
        string item = m_nview.GetZDO().GetString("item");
        if (item == m_visualItem)
            return;

        Destroy(m_visual);
        m_visual = null;
        m_visualItem = item;
        if (item.Length == 0)
            return;

        m_visual = new GameObject(item);
        m_visual.transform.parent = transform;
        m_visual.transform.localPosition = Vector3.zero;
        m_visual.AddComponent<MeshRenderer>();
        m_visual.AddComponent<Collider>();
    }

    public bool UseItem(Humanoid user, ItemDrop.ItemData item)
    {
        if (GetAttachedItem() != 0 || item.m_dropPrefab == null ||
            (m_supportedItems.Count > 0 && !m_supportedItems.Exists(s => s != null && s.name == item.m_dropPrefab.name)))
        {
            user.Message(MessageHud.MessageType.Center, "$piece_itemstand_cantattach");
            return false;
        }

        m_nview.GetZDO().Set("item", item.m_dropPrefab.name);
        ItemDrop.SaveToZDO(item, m_nview.GetZDO());
        return true;
    }

    public int GetAttachedItem()
    {
        string item = m_nview.GetZDO().GetString("item");
        return item.Length == 0 ? 0 : item.GetStableHashCode();
    }

    public void DestroyAttachment() => m_nview.GetZDO().Set("item", "");
}

[Serializable]
public class EffectList
{
    public GameObject[] m_effectPrefabs = new GameObject[0];

    public GameObject[] Create(Vector3 basePos, Quaternion baseRot, Transform baseParent = null, float scale = 1f) =>
        Array.ConvertAll(m_effectPrefabs, prefab => UnityEngine.Object.Instantiate(prefab, basePos, baseRot));
}
