// The host's part, through the stand-ins in stubs/: the mod loader loads the plugin, then the game
// builds its scene, its item databases and a spawner, and ends the spawner.
using System;
using System.Linq;
using BrivaNix;
using UnityEngine;

// The mod loader adds the plugin to a GameObject and sends it Awake.
new GameObject("BepInEx_Manager").AddComponent<Setup>().gameObject.SendMessage("Awake");
Console.WriteLine($"Loaded prefabs: {Setup.NewPrefabs.Count}");

// The game's scene holds a Player prefab with a shader of its own, and a net-scene root.
var player = new GameObject("Player");
player.AddComponent<SkinnedMeshRenderer>().sharedMaterials[0].shader = new Shader { name = "PlayerShader" };
var scene = new GameObject("_NetScene").AddComponent<ZNetScene>();
scene.m_prefabs.Add(player);
scene.m_netSceneRoot = new GameObject("_NetSceneRoot");
scene.gameObject.SendMessage("Awake");
Console.WriteLine($"Scene prefabs: {scene.m_prefabs.Count}");
var svartalfar = Setup.NewPrefabs.Single(p => p.name == "MLNPC_Svartalfar");
Console.WriteLine($"MLNPC_Svartalfar shader: {svartalfar.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterials[0].shader.name}");

// The item database starts with Amber; a second one awakes empty and copies the first.
var amber = new GameObject("Amber");
amber.AddComponent<ItemDrop>();
var firstDB = new GameObject("ObjectDB").AddComponent<ObjectDB>();
firstDB.m_items.Add(amber);
firstDB.gameObject.SendMessage("Awake");
var secondDB = new GameObject("ObjectDB").AddComponent<ObjectDB>();
secondDB.gameObject.SendMessage("Awake");
secondDB.CopyOtherDB(firstDB);
Console.WriteLine($"Items: first database {firstDB.m_items.Count}, second database {secondDB.m_items.Count}");

// A spawner under a location spawns a goblin, then is destroyed.
var location = new GameObject("Location");
var spawner = new GameObject("Spawner").AddComponent<InstantiatePrefabSpawn>();
spawner.transform.SetParent(location.transform);
spawner.m_spawnPrefab = new[] { Setup.NewPrefabs.Single(p => p.name == "GoblinBase") };
spawner.gameObject.SendMessage("Start");
var goblin = location.transform.Cast<Transform>().Single(t => t != spawner.transform).gameObject;
Report("after Start");
spawner.gameObject.SendMessage("OnDestroy");
Report("after OnDestroy");

void Report(string when)
{
    var enabled = goblin.GetComponent<ZNetView>().enabled && goblin.GetComponent<ZSyncTransform>().enabled
        && goblin.GetComponent<ZSyncAnimation>().enabled && goblin.GetComponent<MonsterAI>().enabled
        && goblin.GetComponent<VisEquipment>().enabled && goblin.GetComponent<Humanoid>().enabled;
    Console.WriteLine($"{goblin.name} {when}: under {goblin.transform.parent.gameObject.name}, components enabled: {enabled}");
}
