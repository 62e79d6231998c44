// Stand-in for the host game, which cannot be had here: its network scene, its item database,
// the components that the plugin's prefabs carry, and its stable name hash. ZNetScene.Awake,
// ObjectDB.Awake and ObjectDB.CopyOtherDB are real methods of those names, since the plugin's
// Harmony patches find them by name; they are kept from inlining so that no caller skips a patch.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;

    public List<GameObject> m_prefabs = new();
    public GameObject m_netSceneRoot;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        instance = this;
    }
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;

    public List<GameObject> m_items = new();
    private readonly Dictionary<int, GameObject> m_itemByHash = new();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        instance = this;
        UpdateItemHashes();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CopyOtherDB(ObjectDB other)
    {
        m_items = new List<GameObject>(other.m_items);
        UpdateItemHashes();
    }

    public GameObject GetItemPrefab(string name)
    {
        return GetItemPrefab(name.GetStableHashCode());
    }

    public GameObject GetItemPrefab(int hash)
    {
        return m_itemByHash.TryGetValue(hash, out var item) ? item : null;
    }

    private void UpdateItemHashes()
    {
        m_itemByHash.Clear();
        foreach (var item in m_items)
        {
            m_itemByHash[item.name.GetStableHashCode()] = item;
        }
    }
}

public class ItemDrop : MonoBehaviour
{
}

public class ZNetView : MonoBehaviour
{
}

public class ZSyncTransform : MonoBehaviour
{
}

public class ZSyncAnimation : MonoBehaviour
{
}

public class MonsterAI : MonoBehaviour
{
}

public class VisEquipment : MonoBehaviour
{
}

public class Humanoid : MonoBehaviour
{
}

public static class StringExtensions
{
    /// <summary>
    /// FNV-1a over the text's characters: the same for the same text in every run.
    /// </summary>
    public static int GetStableHashCode(this string text)
    {
        unchecked
        {
            var hash = 2166136261;
            foreach (var character in text)
            {
                hash = (hash ^ character) * 16777619;
            }
            return (int)hash;
        }
    }
}
