/*
 * Each test drives a spawner through Start and then OnDestroy with SendMessage, using prefabs from
 * the shared plugin fixture and a fresh scene from Scene(). The first test expects clones named
 * "(Clone)" under the location after Start. After OnDestroy it expects each clone to sit under the
 * net-scene root with all six network components enabled. The second test expects OnDestroy to
 * throw when a prefab lacks one of those components.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static BrivaNix.Tests.PluginFixture;

namespace BrivaNix.Tests;

[Collection("Plugin")]
public class InstantiatePrefabSpawnTests
{
    [Fact]
    public void Spawner_SpawnsUnderItsParentAndHandsThemToTheNetScene()
    {
        // Scene() sends Awake, which makes this scene ZNetScene.instance, so its root is the one
        // the clones are expected to move under.
        var root = Scene().m_netSceneRoot;
        var prefabs = new[] { Prefab("GoblinBase"), Prefab("GoblinShamanNew") };
        // Instantiate clones each component field for field, enabled flag included, so the clones
        // start disabled and only OnDestroy can make the final check pass.
        foreach (var component in prefabs.SelectMany(NetComponents))
        {
            component.enabled = false;
        }
        var location = new GameObject("Location");
        var spawner = Spawner(location, prefabs);

        spawner.gameObject.SendMessage("Start");
        // The spawner's own transform is also a child of the location, so it is filtered out; the
        // rest keep the order in which they were parented.
        var spawned = location.transform.Cast<Transform>().Where(t => t != spawner.transform).Select(t => t.gameObject).ToList();
        Assert.Equal(new[] { "GoblinBase(Clone)", "GoblinShamanNew(Clone)" }, spawned.Select(s => s.name));

        spawner.gameObject.SendMessage("OnDestroy");
        Assert.All(spawned, s => Assert.Same(root.transform, s.transform.parent));
        Assert.All(spawned.SelectMany(NetComponents), c => Assert.True(c.enabled));
    }

    [Fact]
    public void Spawner_OnDestroyThrowsWhenASpawnedObjectLacksAComponent()
    {
        Scene();
        var spawner = Spawner(new GameObject("Location"), Prefab("Projectile_Tester"));
        spawner.gameObject.SendMessage("Start");

        // SendMessage invokes with DoNotWrapExceptions, so the NullReferenceException arrives as
        // itself rather than wrapped in a TargetInvocationException.
        Assert.Throws<NullReferenceException>(() => spawner.gameObject.SendMessage("OnDestroy"));
    }

    private static InstantiatePrefabSpawn Spawner(GameObject parent, params GameObject[] prefabs)
    {
        var spawner = new GameObject("Spawner").AddComponent<InstantiatePrefabSpawn>();
        spawner.transform.SetParent(parent.transform);
        spawner.m_spawnPrefab = prefabs;
        return spawner;
    }

    private static Behaviour[] NetComponents(GameObject go)
    {
        return new Behaviour[] { go.GetComponent<ZNetView>(), go.GetComponent<ZSyncTransform>(), go.GetComponent<ZSyncAnimation>(), go.GetComponent<MonsterAI>(), go.GetComponent<VisEquipment>(), go.GetComponent<Humanoid>() };
    }
}
