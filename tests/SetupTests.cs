/*
 * The tests check the plugin's state after the fixture's single Awake. They cover the prefab list
 * read from the embedded bundle, the scene patch that appends those prefabs, and a one-shot shader
 * swap guarded by Setup.fixedReferences. They also cover the item database patches on Awake and
 * CopyOtherDB. NewPrefabs and the static instances are shared by every test, so tests reset
 * fixedReferences or ObjectDB.instance before relying on them. The helpers at the end build fresh
 * players, items and databases.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static BrivaNix.Tests.PluginFixture;

namespace BrivaNix.Tests;

[Collection("Plugin")]
public class SetupTests
{
    [Fact]
    public void Awake_LoadsEveryListedPrefabInOrder()
    {
        using var reader = new StreamReader(typeof(Setup).Assembly.GetManifestResourceStream("BrivaNix.assets.brivanix"));
        var bundleNames = reader.ReadToEnd().Split('\n').Where(l => l.Length > 0 && !l.StartsWith("#")).Select(l => l.Split(' ')[0]);

        Assert.Equal(482, Setup.NewPrefabs.Count);
        Assert.DoesNotContain(null, Setup.NewPrefabs);
        // Sequence equality, so the loaded order must match the file's order, not just the same
        // set.
        Assert.Equal(bundleNames, Setup.NewPrefabs.Select(p => p.name));
    }

    [Fact]
    public void GetAssetBundleFromResources_ThrowsWithoutAResourceOfThatName()
    {
        Assert.Throws<InvalidOperationException>(() => Setup.Instance.GetAssetBundleFromResources("missing"));
    }

    [Fact]
    public void ZNetSceneAwake_AppendsLoadedPrefabsToEveryScene()
    {
        var own = new GameObject("Own");

        // The scene's own prefab comes first and the loaded ones follow; an empty scene ends up
        // holding exactly NewPrefabs, with nothing added twice.
        Assert.Equal(new[] { own }.Concat(Setup.NewPrefabs), Scene(own).m_prefabs);
        Assert.Equal(Setup.NewPrefabs, Scene().m_prefabs);
    }

    [Fact]
    public void ShaderFix_GivesMLNPCPrefabsThePlayerShaderOnce()
    {
        // Reset so the swap runs again even if a scene made earlier in the run already set the
        // flag.
        Setup.fixedReferences = false;
        var whaleShader = new Shader();
        // Humpback_Whale is not an MLNPC prefab, so it must keep its own shader.
        Prefab("Humpback_Whale").AddComponent<SkinnedMeshRenderer>().sharedMaterials[0].shader = whaleShader;
        var playerShader = new Shader();

        Scene(Player(playerShader));
        // This second Player has another shader; the asserts below expect the first one, so the
        // swap happened once.
        Scene(Player(new Shader()));

        Assert.Same(playerShader, ShaderOf("MLNPC_Svartalfar"));
        Assert.Same(playerShader, ShaderOf("MLNPC_Svartalfar_Ragdoll"));
        Assert.Same(whaleShader, ShaderOf("Humpback_Whale"));
    }

    [Fact]
    public void ShaderFix_WithoutPlayer_SwapsNothingAndIsMarkedDone()
    {
        Setup.fixedReferences = false;
        var before = ShaderOf("MLNPC_Svartalfar");

        Scene();

        Assert.Same(before, ShaderOf("MLNPC_Svartalfar"));
        Assert.True(Setup.fixedReferences);
    }

    [Fact]
    public void ObjectDB_AddsEachLoadedItemOnceAfterAwakeAndCopy()
    {
        var items = Setup.NewPrefabs.Where(p => p.GetComponent<ItemDrop>() != null).ToList();
        var database = Database(Item("Amber"));

        Assert.All(items, item => Assert.Same(item, database.GetItemPrefab(item.name)));
        Assert.DoesNotContain(database.m_items, p => p.GetComponent<ItemDrop>() == null);
        // A second Awake must not add the loaded items again: with n loaded items the count stays
        // n + 1 for Amber.
        database.gameObject.SendMessage("Awake");
        Assert.Equal(items.Count + 1, database.m_items.Count);

        var source = Unawoken(Item("Amber"), Item("Wood"));
        var copy = Database();
        // The source is unawoken but the target is awoken, so two copied items plus n loaded ones
        // gives n + 2.
        copy.CopyOtherDB(source);
        Assert.Equal(items.Count + 2, copy.m_items.Count);
        Assert.All(items, item => Assert.Same(item, copy.GetItemPrefab(item.name)));
    }

    [Fact]
    public void ObjectDB_KeepsItemsItHoldsAndGetsNothingUntilFilled()
    {
        // The database already holds an NPC_Bow, which must stay the one found, with no duplicate
        // added.
        var ownBow = Item("NPC_Bow");
        var database = Database(Item("Amber"), ownBow);
        Assert.Same(ownBow, database.GetItemPrefab("NPC_Bow"));
        Assert.Single(database.m_items, i => i.name == "NPC_Bow");

        // A database that is empty, or that holds only Wood, is expected to stay as it is.
        Assert.Empty(Database().m_items);
        Assert.Single(Database(Item("Wood")).m_items);
        // With no instance set, copying a database that holds Amber is expected to add nothing.
        ObjectDB.instance = null;
        var copy = Unawoken();
        copy.CopyOtherDB(Unawoken(Item("Amber")));
        Assert.Single(copy.m_items);
    }

    private static GameObject Player(Shader shader)
    {
        var player = new GameObject("Player");
        player.AddComponent<SkinnedMeshRenderer>().sharedMaterials[0].shader = shader;
        return player;
    }

    private static Shader ShaderOf(string name)
    {
        return Prefab(name).GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterials[0].shader;
    }

    private static GameObject Item(string name)
    {
        var item = new GameObject(name);
        item.AddComponent<ItemDrop>();
        return item;
    }

    /// <summary>
    /// Without Awake the database never builds its hash map, so GetItemPrefab finds nothing until
    /// Awake or CopyOtherDB runs.
    /// </summary>
    private static ObjectDB Unawoken(params GameObject[] items)
    {
        var database = new GameObject("ObjectDB").AddComponent<ObjectDB>();
        database.m_items.AddRange(items);
        return database;
    }

    /// <summary>
    /// Sent its Awake, the database becomes the instance that the plugin adds to.
    /// </summary>
    private static ObjectDB Database(params GameObject[] items)
    {
        var database = Unawoken(items);
        database.gameObject.SendMessage("Awake");
        return database;
    }
}
