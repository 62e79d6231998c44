using System.Linq;
using UnityEngine;
using Xunit;

namespace BrivaNix.Tests;

/// <summary>
/// Loads the plugin once in the run, as the mod loader does: Awake applies the Harmony patches and
/// fills the static NewPrefabs, so a second load would patch twice. Every test class joins this one
/// collection, so none of them runs in parallel with another.
/// </summary>
public class PluginFixture
{
    public PluginFixture()
    {
        new GameObject("BepInEx_Manager").AddComponent<Setup>().gameObject.SendMessage("Awake");
    }

    public static GameObject Prefab(string name)
    {
        return Setup.NewPrefabs.Single(p => p.name == name);
    }

    /// <summary>
    /// A scene holding the given prefabs and a net-scene root, sent its Awake.
    /// </summary>
    public static ZNetScene Scene(params GameObject[] prefabs)
    {
        var scene = new GameObject("_NetScene").AddComponent<ZNetScene>();
        scene.m_prefabs.AddRange(prefabs);
        scene.m_netSceneRoot = new GameObject("_NetSceneRoot");
        scene.gameObject.SendMessage("Awake");
        return scene;
    }
}

[CollectionDefinition("Plugin")]
public class PluginCollection : ICollectionFixture<PluginFixture>
{
}
