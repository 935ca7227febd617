// Stand-in for the game's classes (Valheim), which can't be had here: the item and status effect
// database, the scene's prefab registry, and the network view with its saved data (ZDO), here for
// one player who owns everything. Plain own code with only the members that are called.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Recipe : ScriptableObject
{
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;

    public List<GameObject> m_items = new List<GameObject>();
    public List<Recipe> m_recipes = new List<Recipe>();
    public List<StatusEffect> m_StatusEffects = new List<StatusEffect>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake() => instance = this;

    public GameObject GetItemPrefab(string name) => m_items.Find(item => item != null && item.name == name);

    public GameObject GetItemPrefab(int hash) => m_items.Find(item => item != null && item.name.GetStableHashCode() == hash);

    public StatusEffect GetStatusEffect(int nameHash) => m_StatusEffects.Find(se => se != null && se.name.GetStableHashCode() == nameHash);
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;

    public List<GameObject> m_prefabs = new List<GameObject>();
    public readonly Dictionary<int, GameObject> m_namedPrefabs = new Dictionary<int, GameObject>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        instance = this;
        foreach (GameObject prefab in m_prefabs)
            m_namedPrefabs[prefab.name.GetStableHashCode()] = prefab;
    }

    public GameObject GetPrefab(int hash) => m_namedPrefabs.TryGetValue(hash, out GameObject prefab) ? prefab : null;
}

public class ZDO
{
    internal const long LocalPeer = 1;
    internal long m_owner = LocalPeer;
    private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

    private T Get<T>(string name, T defaultValue) => m_values.TryGetValue(name, out object value) && value is T t ? t : defaultValue;

    public float GetFloat(string name, float defaultValue = 0f) => Get(name, defaultValue);

    public int GetInt(string name, int defaultValue = 0) => Get(name, defaultValue);

    public string GetString(string name, string defaultValue = "") => Get(name, defaultValue);

    public void Set(string name, float value) => m_values[name] = value;

    public void Set(string name, int value) => m_values[name] = value;

    public void Set(string name, string value) => m_values[name] = value;
}

public class ZNetView : MonoBehaviour
{
    // The saved ZDO that the next ZNetView to wake takes over, as when a saved object is loaded.
    public static ZDO m_initZDO;

    private ZDO m_zdo;

    private void Awake()
    {
        m_zdo = m_initZDO ?? new ZDO();
        m_initZDO = null;
    }

    public bool IsValid() => m_zdo != null;

    public ZDO GetZDO() => m_zdo;

    public bool IsOwner() => IsValid() && m_zdo.m_owner == ZDO.LocalPeer;

    public void ClaimOwnership() => m_zdo.m_owner = ZDO.LocalPeer;
}
