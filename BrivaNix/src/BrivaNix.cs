/*
 * Loads prefabs from an asset bundle embedded in the plugin assembly and registers them with the
 * game's scene prefab list and item database. Awake reads the embedded bundle, loads each listed
 * path into the static NewPrefabs list, and then applies the Harmony patches declared in this
 * file. The ZNetScene Awake prefix appends NewPrefabs to the scene's prefab list and, the first
 * time it reaches the shader step, gives prefabs whose names contain "MLNPC" the player's shader.
 * The two ObjectDB postfixes call AddNewPrefabs, which adds the prefabs that carry an ItemDrop to
 * the item list and its hash lookup. The patches need Awake to have filled NewPrefabs first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx;
using HarmonyLib;
using UnityEngine;

namespace BrivaNix;

/// <summary>
/// BepInEx finds this class by the attribute and creates the single instance. That is why the
/// constructor can safely publish itself through the static Instance field.
/// </summary>
[BepInPlugin("BrivaNix", "MonsterLabZ", "2.3.0")]
public class Setup : BaseUnityPlugin
{
    /// <summary>
    /// Set in the constructor so the static Harmony patch classes, which get no plugin reference,
    /// can call AddNewPrefabs on the live plugin.
    /// </summary>
    public static Setup Instance;
    /// <summary>
    /// Copied from the plugin's own Logger in Awake, so it stays null until Awake has run.
    /// </summary>
    public static BepInEx.Logging.ManualLogSource Log;

    /// <summary>
    /// Filled once in Awake and read by both ZNetScene_Awake_Patch and AddNewPrefabs. Its order
    /// follows the prefabName list, and entries are never removed.
    /// </summary>
    public static readonly List<GameObject> NewPrefabs = new();
    /// <summary>
    /// The id passed here becomes the Harmony owner id for every patch applied by PatchAll in
    /// Awake.
    /// </summary>
    private readonly Harmony harmony = new Harmony("BrivaNix");
    /// <summary>
    /// Static so it persists across every ZNetScene.Awake call. Once true, the prefix only appends
    /// prefabs and skips the shader replacement, which edits shared material assets and only needs
    /// to happen once.
    /// </summary>
    public static bool fixedReferences = false;

    /// <summary>
    /// Runs before Awake, so Instance is already set by the time any patch applied in Awake can
    /// fire.
    /// </summary>
    public Setup()
    {
        Instance = this;
    }

    /// <summary>
    /// Order matters here. The bundle is loaded and NewPrefabs is filled before harmony.PatchAll,
    /// so no patched ZNetScene or ObjectDB method can run while the list is still empty.
    /// </summary>
    private void Awake()
    {
        // Exposes the plugin logger statically so code without a Setup reference can write to it.
        Log = Logger;
        
        // The file name is matched as a suffix of the embedded resource names. The match is not
        // against a file on disk; see GetAssetBundleFromResources.
        var bundle = GetAssetBundleFromResources("brivanix");
        // The paths are relative to the "Assets/BrivaNix/" prefix and have no extension. Their
        // order becomes the order of NewPrefabs and therefore the order in which the prefabs are
        // appended to ZNetScene and ObjectDB. Group comments and duplicate group headings only
        // organise the list and change nothing at runtime.
        var prefabNames = new List<string>
        {
            // Projectiles
            "MonsterLabz/Projectiles/Projectile_Tester",
            "MonsterLabz/Projectiles/Projectile_Tester_Attack",
            "MonsterLabz/Projectiles/physics_projectile",
            
            // Skeleton Prefab
            "MonsterLabZ/TestSkeleton/test_attack_shield_block",
            "MonsterLabZ/TestSkeleton/test_skeleton_attack_shield",
            "MonsterLabZ/TestSkeleton/test_skeleton_attack_sword_right180",
            "MonsterLabZ/TestSkeleton/test_skeleton_attack_sword_rightlong",
            "MonsterLabZ/TestSkeleton/test_skeleton_attack_sword_slash",
            "MonsterLabZ/TestSkeleton/MLabz1",
            "MonsterLabZ/TestSkeleton/MLabz2",
            "MonsterLabZ/TestSkeleton/MLabz3",
            "MonsterLabZ/TestSkeleton/MLabz4",
            "MonsterLabZ/TestSkeleton/Humpback_Whale",
            
            // Attacks
            "MonsterLabZ/Attacks/attack_atgeir_360",
            "MonsterLabZ/Attacks/attack_atgeir_close",
            "MonsterLabZ/Attacks/attack_atgeir_long",
            "MonsterLabZ/Attacks/attack_axe_left180",
            "MonsterLabZ/Attacks/attack_axe_leftlong",
            "MonsterLabZ/Attacks/attack_axe_slash",
            "MonsterLabZ/Attacks/attack_axe_right180",
            "MonsterLabZ/Attacks/attack_axe_rightlong",
            "MonsterLabZ/Attacks/attack_baxe_180",
            "MonsterLabZ/Attacks/attack_baxe_360",
            "MonsterLabZ/Attacks/attack_baxe_long",
            "MonsterLabZ/Attacks/attack_bow",
            "MonsterLabZ/Attacks/attack_bow_stab",
            "MonsterLabZ/Attacks/attack_cast_enemy",
            "MonsterLabZ/Attacks/attack_cast_heal",
            "MonsterLabZ/Attacks/attack_cast_protect",
            "MonsterLabZ/Attacks/attack_club_left180",
            "MonsterLabZ/Attacks/attack_club_leftlong",
            "MonsterLabZ/Attacks/attack_club_right180",
            "MonsterLabZ/Attacks/attack_club_rightlong",
            "MonsterLabZ/Attacks/attack_club_slash",
            "MonsterLabZ/Attacks/attack_kick_atgeir",
            "MonsterLabZ/Attacks/attack_kick_baxe",
            "MonsterLabZ/Attacks/attack_kick_bow",
            "MonsterLabZ/Attacks/attack_kick_onehand",
            "MonsterLabZ/Attacks/attack_kick_shield",
            "MonsterLabZ/Attacks/attack_kick_sledge",
            "MonsterLabZ/Attacks/attack_kick_unarmed",
            "MonsterLabZ/Attacks/attack_knife_left180",
            "MonsterLabZ/Attacks/attack_knife_leftlong",
            "MonsterLabZ/Attacks/attack_knife_slash",
            "MonsterLabZ/Attacks/attack_knife_right180",
            "MonsterLabZ/Attacks/attack_knife_rightlong",
            "MonsterLabZ/Attacks/attack_knife_secondary",
            "MonsterLabZ/Attacks/attack_mace_left180",
            "MonsterLabZ/Attacks/attack_mace_right180",
            "MonsterLabZ/Attacks/attack_mace_slash",
            "MonsterLabZ/Attacks/attack_pickaxe_slash",
            "MonsterLabZ/Attacks/attack_pickaxe_left180",
            "MonsterLabZ/Attacks/attack_pickaxe_right180",
            "MonsterLabZ/Attacks/attack_shield",
            "MonsterLabZ/Attacks/attack_shield_block",
            "MonsterLabZ/Attacks/attack_sledge",
            "MonsterLabZ/Attacks/attack_sledge_360",
            "MonsterLabZ/Attacks/attack_sledge_jump",
            "MonsterLabZ/Attacks/attack_sledge_left180",
            "MonsterLabZ/Attacks/attack_sledge_right180",
            "MonsterLabZ/Attacks/attack_spear_jab",
            "MonsterLabZ/Attacks/attack_spear_throw",
            "MonsterLabZ/Attacks/attack_sword_dualcombo",
            "MonsterLabZ/Attacks/attack_sword_rightlong",
            "MonsterLabZ/Attacks/attack_sword_right180",
            "MonsterLabZ/Attacks/attack_sword_leftlong",
            "MonsterLabZ/Attacks/attack_sword_left180",
            "MonsterLabZ/Attacks/attack_sword_slash",
            "MonsterLabZ/Attacks/attack_taunt",
            "MonsterLabZ/Attacks/attack_unarmed_left",
            "MonsterLabZ/Attacks/attack_unarmed_right",
            
            // Hairstyles
            "MonsterLabZ/Hair/NPC_Hair3",
            "MonsterLabZ/Hair/NPC_Hair9",
            "MonsterLabZ/Hair/NPC_Hair13",
            
            // Projectiles
            "MonsterLabZ/Projectiles/npc_sledge_aoe_hit",
            "MonsterLabZ/Projectiles/npc_sledge_jump_aoe_hit",
            
            // Shields
            "MonsterLabZ/Armor/Shields/Spiked_Shield",
            "MonsterLabZ/Armor/Shields/Block_Shield",
            
            // Weapons
            "MonsterLabZ/Weapons/NPC_AtgeirBlackMetal",
            "MonsterLabZ/Weapons/NPC_AtgeirBronze",
            "MonsterLabZ/Weapons/NPC_AtgeirIron",
            "MonsterLabZ/Weapons/NPC_AxeBlackMetal_Left",
            "MonsterLabZ/Weapons/NPC_AxeBlackMetal_Right",
            "MonsterLabZ/Weapons/NPC_AxeBronze_Left",
            "MonsterLabZ/Weapons/NPC_AxeBronze_Right",
            "MonsterLabZ/Weapons/NPC_AxeFlint_Left",
            "MonsterLabZ/Weapons/NPC_AxeFlint_Right",
            "MonsterLabZ/Weapons/NPC_AxeIron_Left",
            "MonsterLabZ/Weapons/NPC_AxeIron_Right",
            "MonsterLabZ/Weapons/NPC_AxeStone_Left",
            "MonsterLabZ/Weapons/NPC_AxeStone_Right",
            "MonsterLabZ/Weapons/NPC_BattleAxe",
            "MonsterLabZ/Weapons/NPC_Bow",
            "MonsterLabZ/Weapons/NPC_BowDraugr",
            "MonsterLabZ/Weapons/NPC_BowDraugrFang",
            "MonsterLabZ/Weapons/NPC_BowFineWood",
            "MonsterLabZ/Weapons/NPC_BowHuntsman",
            "MonsterLabZ/Weapons/NPC_Club_Left",
            "MonsterLabZ/Weapons/NPC_Club_Right",
            "MonsterLabZ/Weapons/NPC_GreatSwordFire",
            "MonsterLabZ/Weapons/NPC_GreatSwordFireBoss",
            "MonsterLabZ/Weapons/NPC_KnifeBlackMetal_Left",
            "MonsterLabZ/Weapons/NPC_KnifeBlackMetal_Right",
            "MonsterLabZ/Weapons/NPC_KnifeBronze_Left",
            "MonsterLabZ/Weapons/NPC_KnifeBronze_Right",
            "MonsterLabZ/Weapons/NPC_KnifeChitin_Left",
            "MonsterLabZ/Weapons/NPC_KnifeChitin_Right",
            "MonsterLabZ/Weapons/NPC_KnifeFlint_Left",
            "MonsterLabZ/Weapons/NPC_KnifeFlint_Right",
            "MonsterLabZ/Weapons/NPC_MaceBronze_Left",
            "MonsterLabZ/Weapons/NPC_MaceBronze_Right",
            "MonsterLabZ/Weapons/NPC_MaceIron_Left",
            "MonsterLabZ/Weapons/NPC_MaceIron_Right",
            "MonsterLabZ/Weapons/NPC_MaceNeedle_Left",
            "MonsterLabZ/Weapons/NPC_MaceNeedle_Right",
            "MonsterLabZ/Weapons/NPC_MacePoison_Left",
            "MonsterLabZ/Weapons/NPC_MacePoison_Right",
            "MonsterLabZ/Weapons/NPC_MaceSilver_Left",
            "MonsterLabZ/Weapons/NPC_MaceSilver_Right",
            "MonsterLabZ/Weapons/NPC_PickaxeAntler",
            "MonsterLabZ/Weapons/NPC_PickaxeBronze",
            "MonsterLabZ/Weapons/NPC_PickaxeIron",
            "MonsterLabZ/Weapons/NPC_PickaxeStone",
            "MonsterLabZ/Weapons/NPC_SledgeIron",
            "MonsterLabZ/Weapons/NPC_SledgeStagBreaker",
            "MonsterLabZ/Weapons/NPC_SledgeWood",
            "MonsterLabZ/Weapons/NPC_SpearBronze",
            "MonsterLabZ/Weapons/NPC_SpearChitin",
            "MonsterLabZ/Weapons/NPC_SpearElderBark",
            "MonsterLabZ/Weapons/NPC_SpearFlint",
            "MonsterLabZ/Weapons/NPC_SpearWolfFang",
            "MonsterLabZ/Weapons/NPC_Staff_Spider",
            "MonsterLabZ/Weapons/NPC_SwordBlackMetal_Left",
            "MonsterLabZ/Weapons/NPC_SwordBlackMetal_Right",
            "MonsterLabZ/Weapons/NPC_SwordBronze_Left",
            "MonsterLabZ/Weapons/NPC_SwordBronze_Right",
            "MonsterLabZ/Weapons/NPC_SwordIron_Left",
            "MonsterLabZ/Weapons/NPC_SwordIron_Right",
            "MonsterLabZ/Weapons/NPC_SwordIronFire_Left",
            "MonsterLabZ/Weapons/NPC_SwordIronFire_Right",
            "MonsterLabZ/Weapons/NPC_SwordSilver_Left",
            "MonsterLabZ/Weapons/NPC_SwordSilver_Right",
            "MonsterLabZ/Weapons/NPC_Torch_Left",
            "MonsterLabZ/Weapons/NPC_Torch_Right",
            "MonsterLabZ/Weapons/NPC_TorchMetal_Green_Left",
            "MonsterLabZ/Weapons/NPC_TorchMetal_Green_Right",
            
            // VFX
            "MonsterLabZ/VFX/vfx_npc_sledge_hit",
            
            // SFX
            "MonsterLabZ/SFX/sfx_metal_armor_block",
            "MonsterLabZ/SFX/sfx_metal_shield_block",
            
            // Rainbow_Butterfly
            "Butterfly/Rainbow_Butterfly",

            // Silkworm_Butterfly
            "Butterfly/Silkworm_Butterfly",

            // DeepSea_Serpent
            "DeepSea_Serpent/DeepSea_Serpent",
            "DeepSea_Serpent/TrophyDeepSeaSerpent",
            "DeepSea_Serpent/Deepsea_Serpent_Attack",
            "DeepSea_Serpent/DeepSea_SerpentMeat",
            "DeepSea_Serpent/sfx_deepseaserpent_attack_trigger",

            // FireGolem
            "FireGolem/FireGolem",
            "FireGolem/sfx_firegolem_idle",
            "FireGolem/sfx_firegolem_death",
            "FireGolem/sfx_firegolem_footstep",
            "FireGolem/firegolem_groundslam_jump",
            "FireGolem/firegolem_groundslam",
            "FireGolem/firegolem_groundslam_aoe",
            "FireGolem/sfx_firegolem_attack_hit",
            "FireGolem/firegolem_melee1",
            "FireGolem/firegolem_kick1",
            "FireGolem/vfx_firegolem_fire_hit",

            // GhostWarrior
            "GhostWarrior/GhostWarrior",
            "GhostWarrior/NormalGhostWarrior",

            // Goblin
            "Goblin/GoblinBase",
            "Goblin/GoblinBase_ragdoll",
            "Goblin/GoblinLoot",
            "Goblin/GoblinLoot_ragdoll",
            "Goblin/GoblinShamanNew",
            "Goblin/GoblinShamanNew_ragdoll",
            "Goblin/sfx_goblin_loot_hit",
            "Goblin/sfx_goblin_loot_alert",
            "Goblin/sfx_goblin_loot_die",
            "Goblin/sfx_goblin_loot_idle",

            // Greydwarf - Purple
            "Greydwarf/Greydwarf_Purple",
            "Greydwarf/Greydwarf_Purple_Shroom",
            "Greydwarf/Greydwarf_Purple_ragdoll",

            // IceGolem
            "IceGolem/IceGolem",
            "IceGolem/IceGolemGiant",
            "IceGolem/IceGolem_ragdoll",
            "IceGolem/icegolem_stomp",
            "IceGolem/icegolem_stomp_combo",
            "IceGolem/icegolem_groundslam",
            "IceGolem/icegolem_jump_groundslam",
            "IceGolem/icegolem_javelin_projectile",
            "IceGolem/icegolem_javelin",
            "IceGolem/icegolem_javelin_explode",
            "IceGolem/icegolem_taunt",
            "IceGolem/vfx_icegolem_javelin_start",
            "IceGolem/vfx_icegolem_land",
            "IceGolem/vfx_icegolem_footstep",
            "IceGolem/sfx_icegolem_footstep",
            "IceGolem/sfx_icegolem_land",
            "IceGolem/sfx_icegolem_taunt",
            "IceGolem/sfx_icegolem_death",

            // Kraken
            "Kraken/Kraken",
            "Kraken/KrakenLD",
            "Kraken/Kraken_ragdoll",
            "Kraken/KrakenLD_ragdoll",
            "Kraken/kraken_attack1",
            "Kraken/kraken_attack2",
            "Kraken/kraken_attack3",
            "Kraken/kraken_attack4",
            "Kraken/kraken_taunt",
            "Kraken/sfx_kraken_alert",
            "Kraken/sfx_kraken_attack",
            "Kraken/sfx_kraken_death",
            "Kraken/sfx_kraken_hit",
            "Kraken/sfx_kraken_idle",
            "Kraken/sfx_kraken_taunt",
            "Kraken/vfx_kraken_hit",
            "Kraken/vfx_kraken_attack",
            "Kraken/vfx_watersplash_kraken",
            "Kraken/vfx_kraken_watersurface",

            // Kraken_Blob
            "KrakenBlob/Kraken_Blob",
            "KrakenBlob/krakenblob_attack",
            "KrakenBlob/vfx_krakenblob_attack",
            
            // ObsidianGolem
            "ObsidianGolem/ObsidianGolem",
            "ObsidianGolem/ObsidianGolem_ragdoll",
            "ObsidianGolem/ObsidianGolem_clubs",
            "ObsidianGolem/ObsidianGolem_hat",
            "ObsidianGolem/ObsidianGolem_spikes",
            "ObsidianGolem/vfx_obsidiangolem_wakeup",
            "ObsidianGolem/vfx_obsidiangolem_death",
            
            // Molluscan
            "Molluscan/Molluscan",
            "Molluscan/TrophyMolluscan",
            "Molluscan/Molluscan_ragdoll",
            "Molluscan/Molluscan_attack",
            "Molluscan/Molluscan_attack2",
            "Molluscan/Molluscan_attack3",
            "Molluscan/Molluscan_taunt",
            "Molluscan/sfx_molluscan_death",
            "Molluscan/sfx_molluscan_alert",
            "Molluscan/sfx_molluscan_idle",
            "Molluscan/sfx_molluscan_hit",
            "Molluscan/sfx_molluscan_taunt",
            "Molluscan/sfx_molluscan_attack",
            "Molluscan/MolluscanLand",
            "Molluscan/MolluscanLand_attack",
            "Molluscan/MolluscanLand_attack2",
            "Molluscan/MolluscanLand_attack3",
            "Molluscan/MolluscanLand_taunt",
            "Molluscan/sfx_molluscanland_death",
            "Molluscan/sfx_molluscanland_alert",
            "Molluscan/sfx_molluscanland_idle",
            "Molluscan/sfx_molluscanland_hit",
            "Molluscan/sfx_molluscanland_taunt",
            "Molluscan/sfx_molluscanland_attack",
            
            // NightmareDragon
            "NightmareDragon/NightmareDragon",
            "NightmareDragon/TrophyNightmareDragon",
            "NightmareDragon/NightmareDragon_Ragdoll",
            "NightmareDragon/nightmaredragon_attack_horn",
            "NightmareDragon/nightmaredragon_attack_claw_right",
            "NightmareDragon/nightmaredragon_attack_jump",
            "NightmareDragon/nightmaredragon_attack_spit",
            "NightmareDragon/nightmaredragon_taunt",
            "NightmareDragon/spawn_lightning",
            "NightmareDragon/dragonlightningAOE",
            "NightmareDragon/sfx_nightmaredragon_alert",
            "NightmareDragon/sfx_nightmaredragon_attack_claw",
            "NightmareDragon/sfx_nightmaredragon_attack_horn",
            "NightmareDragon/sfx_nightmaredragon_attack_lightning",
            "NightmareDragon/sfx_nightmaredragon_attack_start",
            "NightmareDragon/sfx_nightmaredragon_death",
            "NightmareDragon/sfx_nightmaredragon_hit",
            "NightmareDragon/sfx_nightmaredragon_idle",
            "NightmareDragon/sfx_nightmaredragon_taunt",
            "NightmareDragon/fx_nightmaredragon_lightning_start",
            "NightmareDragon/fx_nightmaredragon_forwardshockwave",
            "NightmareDragon/fx_lightning_attack_hit",
            
            // Succubus
            "Succubus/Succubus",
            "Succubus/SuccubusTail",
            "Succubus/Succubus_Queen1",
            "Succubus/Succubus_Queen2",
            "Succubus/Succubus_Ragdoll",
            "Succubus/SuccubusArmorChaos",
            "Succubus/SuccubusArmorHeavy",
            "Succubus/sfx_succubus_alert",
            "Succubus/sfx_succubus_attack",
            "Succubus/sfx_succubus_attack_secondary",
            "Succubus/sfx_succubus_death",
            "Succubus/sfx_succubus_hit",
            "Succubus/sfx_succubus_idle",
            "Succubus/sfx_succubus_taunt",
            "Succubus/sfx_succubus_transform",
            "Succubus/vfx_succubus_firewave",
            "Succubus/vfx_flame_ring",
            "Succubus/vfx_surtling_fireball_hit",
            "Succubus/vfx_succubus_transform_firewave",
            "Succubus/attack_fireball_right",
            "Succubus/attack_fireball_left",
            "Succubus/succubus_fire_aoe",
            "Succubus/succubus_spawn_projectile",
            "Succubus/succubus_attack_shield",
            "Succubus/succubus_attack_sword_right180",
            "Succubus/succubus_attack_sword_rightlong",
            "Succubus/succubus_attack_sword_slash",
            "Succubus/succubus_attack_sword_fire_aoe",
            "Succubus/succubus_attack_sword_fire360",
            "Succubus/succubus_attack_sword_jump_fire",
            "Succubus/succubus_attack_spawn",
            "Succubus/succubus_attack_taunt",
            
            // Surtling_Spawn
            "Surtling_Spawn/Surtling_Spawn",
            "Surtling_Spawn/surtling_spawn_attack_fireball",
            "Surtling_Spawn/sfx_surtling_spawn_alerted",
            "Surtling_Spawn/sfx_surtling_spawn_attack",
            "Surtling_Spawn/sfx_surtling_spawn_death",
            "Surtling_Spawn/sfx_surtling_spawn_hit",
            "Surtling_Spawn/vfx_surtling_spawn_death",
            
            // Surtr
            "Surtr/Surtr",
            "Surtr/TrophySurtr",
            "Surtr/Surtr_Ragdoll",
            "Surtr/Succubus_Ragdoll_Transform",
            "Surtr/demon_projectile_fireball",
            "Surtr/demon_projectile_fireskull",
            "Surtr/demon_projectile_flamewave",
            "Surtr/demon_projectile_meteor",
            "Surtr/demon_spawn_meteors",
            "Surtr/surtr_firewave",
            "Surtr/surtr_fireball",
            "Surtr/surtr_fireblast",
            "Surtr/surtr_attack_jump",
            "Surtr/surtr_attack_rage",
            "Surtr/surtr_meteors",
            "Surtr/surtr_stomp",
            "Surtr/fx_demon_fireball_expl",
            "Surtr/fx_demon_meteor_hit",
            "Surtr/sfx_surtr_alert",
            "Surtr/sfx_surtr_attack",
            "Surtr/sfx_surtr_death",
            "Surtr/sfx_surtr_hit",
            "Surtr/sfx_surtr_idle",
            "Surtr/sfx_surtr_taunt",
            "Surtr/sfx_surtr_transform",
            "Surtr/sfx_demon_flamewave_start",
            "Surtr/vfx_demon_rise",
            "Surtr/vfx_surtr_firesword_impact",
            "Surtr/vfx_surtr_boss_footsteps",
            "Surtr/vfx_meteor_flame_ring",
            "Surtr/vfx_surtr_transform_firewave_verticle",

            // SkeletonWarrior
            "SkeletonWarrior/ChaosSkeletonWarrior",
            "SkeletonWarrior/ChaosSkeletonWarriorNoFx",
            "SkeletonWarrior/FireSkeletonWarrior",
            "SkeletonWarrior/FireSkeletonWarriorNoFx",
            "SkeletonWarrior/IceSkeletonWarrior",
            "SkeletonWarrior/IceSkeletonWarriorNoFx",
            "SkeletonWarrior/NormalSkeletonWarrior",
            "SkeletonWarrior/PoisonSkeletonWarrior",
            "SkeletonWarrior/PoisonSkeletonWarriorNoFx",
            "SkeletonWarrior/SkeletonWarrior",
            "SkeletonWarrior/SkeletonWarriorFire",
            "SkeletonWarrior/SkeletonWarriorIce",
            "SkeletonWarrior/sfx_skeletonwarrior_taunt",
            "SkeletonWarrior/skeletonwarrior_heal_aoe",

            // Shared
            "Shared/water_surface_collider",

            // SharedSpider
            "SharedSpider/sfx_spider_death",
            "SharedSpider/sfx_spider_hit",
            "SharedSpider/vfx_spider_death",
            "SharedSpider/vfx_spider_hit",
            "SharedSpider/sfx_spider_alerted",
            "SharedSpider/sfx_spider_idle",
            "SharedSpider/spider_attack",
            "SharedSpider/spider_jump",
            "SharedSpider/spider_leftattack",
            "SharedSpider/spider_rightattack",
            "SharedSpider/spider_attack_jump",
            "SharedSpider/small_spider_attack",
            "SharedSpider/sfx_footstep_spider",
            
            // Spiders
            "Spiders/BlackSpider",
            "Spiders/FrostSpider",
            "Spiders/FrostSpider_ragdoll",
            "Spiders/BrownSpider",
            "Spiders/BrownSpider_ragdoll",
            "Spiders/ForestSpider",
            "Spiders/ForestSpider_ragdoll",
            "Spiders/FrigidSpider",
            "Spiders/FrigidSpider_ragdoll",
            "Spiders/GreenSpider",
            "Spiders/GreenSpider_ragdoll",
            "Spiders/TanSpider",
            "Spiders/TanSpider_ragdoll",
            "Spiders/TreeSpider",
            "Spiders/TreeSpider_ragdoll",
            
            // SpiderBoss
            "SpiderBoss/Spider_Boss",
            "SpiderBoss/Spider_Boss_Ragdoll",
            "SpiderBoss/spiderboss_bothattack",
            "SpiderBoss/spiderboss_comboattack",
            "SpiderBoss/spiderboss_leftattack",
            "SpiderBoss/spiderboss_rightattack",
            "SpiderBoss/spiderboss_spit",
            "SpiderBoss/spiderboss_projectile",
            "SpiderBoss/spiderboss_spawn",
            "SpiderBoss/spiderboss_taunt",
            "SpiderBoss/sfx_spiderboss_alerted",
            "SpiderBoss/sfx_spiderboss_attack",
            "SpiderBoss/sfx_spiderboss_death",
            "SpiderBoss/sfx_spiderboss_groundslam",
            "SpiderBoss/sfx_spiderboss_hit",
            "SpiderBoss/sfx_spiderboss_idle",
            "SpiderBoss/sfx_spiderboss_taunt",
            
            // Svartalfar
            "Svartalfar/MLNPC_Svartalfar",
            "Svartalfar/MLNPC_Svartalfar_Ragdoll",
            "Svartalfar/sfx_svartalfar_alert",
            "Svartalfar/sfx_svartalfar_attack",
            "Svartalfar/sfx_svartalfar_death",
            "Svartalfar/sfx_svartalfar_hit",
            "Svartalfar/sfx_svartalfar_idle",
            "Svartalfar/sfx_svartalfar_taunt",
            "Skills/Ghost_Poisonball/ghost_poisonball",
            "Skills/Ghost_Poisonball/ghost_poison_explosion",
            "Skills/Ghost_Poisonball/ghost_poisonball_projectile",
            "Skills/Ghost_Poisonball/sfx_ghost_poison_explode",
            "Skills/Ghost_Poisonball/sfx_ghost_poison_start",
            "Skills/Ghost_Poisonball/vfx_ghostpoison_hit",
            "Skills/FireGolem_Fireball/firegolem_projectile",
            "Skills/FireGolem_Fireball/firegolem_fireball",
            "Skills/FireGolem_Fireball/sfx_firegolem_fireball_start",
            "Skills/FireGolem_Fireball/vfx_firegolem_spray",
            "Skills/FireGolem_Fireball/vfx_firegolemrock_destroyed",
            "Skills/FireGolem_Fireball/sfx_firegolemrock_destroyed",
            "Skills/Kraken_Lightning/kraken_attacklightning",
            "Skills/Kraken_Lightning/vfx_kraken_attacklightning",
            "Skills/Kraken_Lightning/fx_kraken_lightning_hit",
            "Skills/Kraken_Poison/kraken_attackspawn",
            "Skills/Kraken_Poison/Kraken_Poisonball",
            "Skills/Kraken_Poison/vfx_kraken_spit",
            "Skills/Kraken_Poison/vfx_krakenpoison_hit",
            "Skills/Kraken_Poison/vfx_krakenpoison_hitground",
            "Skills/Kraken_Poison/sfx_krakenpoison_launch",
            "Skills/Kraken_Poison/inkblob_projectile",
            "Skills/Spider_Web/web_attack",
            "Skills/Spider_Web/web_projectile",
            
            // Weapons
            "Weapons/AxeIron/SkeletonAxeIron",
            "Weapons/SledgeIron/SkeletonSledgeIron",
            "Weapons/SledgeIron/SkeletonSledgeJump",
            "Weapons/SwordBronze/SkeletonSwordBronze",
            "Weapons/SwordBronze/SkeletonSwordBronzeLeft",
            "Weapons/SwordBronze/SkeletonSwordBronzeTaunt",
            "Weapons/SwordBronze/SkeletonSwordBronzeSmite",
            "Weapons/SwordBronze/SkeletonSwordBronzeKick",
            "Weapons/SwordBronze/SkeletonSwordBronzeJump",
            "Weapons/SwordIron/SkeletonSwordIron",
            "Weapons/SwordIron/SkeletonSwordIronKick",
            "Weapons/SwordIron/SkeletonSwordIronSmite",
            "Weapons/SwordIron/SkeletonSwordIronTaunt",
            "Weapons/SwordSilver/SkeletonSwordSilver",
            "Weapons/SwordSilver/SkeletonSwordSilverKick",
            "Weapons/SwordSilver/SkeletonSwordSilverSmite",
            "Weapons/SwordSilver/SkeletonSwordSilverTaunt",
            "Weapons/SwordSilverPoison/SkeletonSwordSilverPoison",
            "Weapons/SwordSilverPoison/SkeletonSwordSilverPoisonKick",
            "Weapons/SwordSilverPoison/SkeletonSwordSilverPoisonSmite",
            "Weapons/SwordSilverPoison/SkeletonSwordSilverPoisonTaunt",
            "Weapons/SwordBlackMetal/SkeletonSwordBlackMetal",
            "Weapons/SwordBlackMetal/SkeletonSwordBlackMetalKick",
            "Weapons/SwordBlackMetal/SkeletonSwordBlackMetalSmite",
            "Weapons/SwordBlackMetal/SkeletonSwordBlackMetalTaunt",
            "Weapons/GoblinSpear/NewGoblinSpear",
            "Weapons/GoblinSpear/NewGoblinSpear_projectile",
            "Weapons/GoblinBow/GoblinBow",
            "Weapons/GoblinBow/GoblinBowBoat",
            "Weapons/GoblinPickAxeIron/GoblinPickAxeIron",
            "Weapons/GoblinShamanStaff/NewGoblinShamanStaffBones",
            "Weapons/GoblinShamanStaff/NewGoblinShamanStaffFeathers",
            
            // Armor
            "Armor/GoblinHelmetLeather/NewGoblinHelmetLeather",
            "Armor/GoblinHelmetSkull/NewGoblinHelmetSkull",
            "Armor/GoblinHelmetBronze/NewGoblinHelmetBronze",
            "Armor/GoblinArmBandIron/NewGoblinArmBandIron",
            "Armor/GoblinArmBandFeathers/NewGoblinArmBandFeathers",
            "Armor/GoblinArmorIron/NewGoblinArmorIron",
            "Armor/GoblinArmorBronze/NewGoblinArmorBronze",
            "Armor/GoblinArmorLeather/NewGoblinArmorLeather",
            "Armor/GoblinArmorFeathers/NewGoblinArmorFeathers",
            "Armor/GoblinShoulderPadIron/NewGoblinShoulderPadIron",
            "Armor/GoblinShoulderPadLeather/NewGoblinShoulderPadLeather",
            
            // Shields
            "Armor/GoblinShieldWood/GoblinShieldWood",
            "Armor/GoblinShieldBlackMetal/GoblinShieldBlackMetal",
        };
        // This prefix and the ".prefab" suffix together form the full bundle path. For example,
        // "Goblin/GoblinBase" becomes "Assets/BrivaNix/Goblin/GoblinBase.prefab".
        string assetPath = "Assets/BrivaNix/";
        // Each name is loaded synchronously from the same bundle, so startup time grows with the
        // length of the list. The loop runs once, because Awake runs once per plugin instance.
        foreach (var prefabName in prefabNames)
        {
            // Builds the full asset path. For example, "Kraken/Kraken" becomes
            // "Assets/BrivaNix/Kraken/Kraken.prefab". The loaded GameObject is the asset from the
            // bundle, not an instantiated copy, so later edits to it affect the prefab itself.
            NewPrefabs.Add(bundle.LoadAsset<GameObject>(assetPath + prefabName + ".prefab"));
        }

        // With no arguments, PatchAll scans the calling assembly for [HarmonyPatch] classes. Here
        // that means the ZNetScene Awake prefix and the two ObjectDB postfixes below.
        harmony.PatchAll();
    }

    /// <summary>
    /// Reads an asset bundle embedded as a manifest resource, without needing a separate bundle
    /// file on disk. It returns the AssetBundle that Unity loads from the resource stream.
    /// </summary>
    public AssetBundle GetAssetBundleFromResources(string fileName)
    {
        // The executing assembly is this plugin's DLL, which is where the bundle is embedded as a
        // resource.
        var execAssembly = Assembly.GetExecutingAssembly();
        // Embedded resource names carry a namespace and folder prefix, so the match uses EndsWith
        // instead of equality. Single throws if no resource ends with the name, or if more than
        // one does. For example, resources ending in "brivanix" and "old_brivanix" would both
        // match and abort Awake.
        var resourceName = execAssembly.GetManifestResourceNames()
            .Single(str => str.EndsWith(fileName));

        // The using declaration disposes the stream when the method returns, after LoadFromStream
        // has already been called on it.
        using var stream = execAssembly.GetManifestResourceStream(resourceName);
        // LoadFromStream reads the bundle synchronously, so the prefab loads in Awake can start
        // right after this returns.
        return AssetBundle.LoadFromStream(stream);
    }

    /// <summary>
    /// Adds each loaded prefab that has an ItemDrop component to ObjectDB. It updates both the
    /// public item list and the private hash dictionary that lookups by hash use. Both ObjectDB
    /// patches call it, so it has to tolerate repeated calls and an unready database.
    /// </summary>
    public void AddNewPrefabs()
    {
        // Returns early unless ObjectDB exists, already holds items, and can resolve an item
        // prefab named "Amber". This means additions are only made to a database that has already
        // been populated with items. The pattern `is { m_items.Count: 0 }` matches only a non-null
        // instance whose list is empty.
        if (ObjectDB.instance == null || ObjectDB.instance is { m_items.Count: 0 } || ObjectDB.instance.GetItemPrefab("Amber") == null)
        {
            return;
        }

        // NewPrefabs mixes creatures, effects, sounds and items, so every entry is checked and
        // only item prefabs go on.
        foreach (var prefab in NewPrefabs)
        {
            // ItemDrop marks a prefab as an item. Creatures, attacks, VFX and SFX in the list have
            // none and are left to the ZNetScene patch alone.
            var itemDrop = prefab.GetComponent<ItemDrop>();
            if (itemDrop == null)
            {
                continue;
            }

            // ObjectDB uses the stable hash of the prefab name as the key into its hash
            // dictionary. For example, "GoblinBow" is stored under
            // "GoblinBow".GetStableHashCode().
            var hashCode = prefab.name.GetStableHashCode();
            // Skips prefabs the database can already resolve by this hash. This is what keeps the
            // Awake and CopyOtherDB postfixes from adding the same item twice.
            if (ObjectDB.instance.GetItemPrefab(hashCode) != null)
            {
                continue;
            }

            // Appends to the public list first. The private dictionary below is then updated to
            // match, so lookups by name hash find the new item too.
            ObjectDB.instance.m_items.Add(prefab);
            // m_itemByHash is non-public, so it is reached through reflection by field name. If
            // that field were renamed or removed, GetField would return null and this line would
            // throw.
            var hashDictionary = (Dictionary<int, GameObject>)typeof(ObjectDB).GetField("m_itemByHash", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ObjectDB.instance);
            // The indexer assignment inserts the key, or overwrites it if it already exists, so an
            // existing key never raises a duplicate-key exception here.
            hashDictionary[hashCode] = prefab;
        }
    }
}

/// <summary>
/// Runs before ZNetScene.Awake, so the added prefabs are already in m_prefabs when Awake processes
/// that list.
/// </summary>
[HarmonyPatch(typeof(ZNetScene), "Awake")]
public class ZNetScene_Awake_Patch
{
    /// <summary>
    /// On every ZNetScene.Awake call, this appends NewPrefabs to the scene's prefab list. On the
    /// first call that reaches the shader step, it also gives "MLNPC" prefabs the player's shader.
    /// </summary>
    public static void Prefix(ZNetScene __instance)
    {
        // Harmony passes the patched instance, so this guard only matters if Awake were somehow
        // invoked without one.
        if (__instance == null)
        {
            return;
        }

        // The append happens on every call, before the fixedReferences check. That way each new
        // ZNetScene gets the prefabs, even after the shader work has already been done.
        __instance.m_prefabs.AddRange(Setup.NewPrefabs);

        // The shader replacement edits shared materials on the prefab assets and persists across
        // scene instances, so repeating it is unnecessary.
        if (Setup.fixedReferences)
        {
            return;
        }

        // Looks the player prefab up by exact, case-sensitive name in the list. If it is not
        // found, the shader step is skipped, but the flag below is still set.
        GameObject playerPrefab = __instance.m_prefabs.Where(p => p.name == "Player").FirstOrDefault();
        // When no "Player" prefab is present, no materials are changed. Because fixedReferences
        // still becomes true, later calls will not retry the shader step.
        if (playerPrefab != null)
        {
            // Uses the first material of the first SkinnedMeshRenderer found under the player
            // prefab as the shader source.
            var matPlayer = playerPrefab.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterials[0];
            // Only prefabs loaded by this plugin are examined. Vanilla prefabs in m_prefabs are
            // never touched.
            foreach (var prefab in Setup.NewPrefabs)
            {
                // The match is a case-insensitive substring search. For example,
                // "MLNPC_Svartalfar" and "MLNPC_Svartalfar_Ragdoll" both qualify, while
                // "GhostWarrior" or "Kraken" are skipped.
                if (prefab.gameObject.name.IndexOf("MLNPC", System.StringComparison.OrdinalIgnoreCase) < 0)
                {
                    continue;
                }
                // Only the first SkinnedMeshRenderer found in the prefab hierarchy is changed. Any
                // other renderers keep their original shaders.
                var smr = prefab.gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
                // In Unity, the sharedMaterials getter returns a copy of the array. The edited
                // array is therefore written back below.
                var smrSharedMaterials = smr.sharedMaterials;
                // Only material slot 0 gets the player's shader. Because this is a shared
                // material, the change applies to every renderer that uses that material asset.
                smrSharedMaterials[0].shader = matPlayer.shader;
                // Assigning the array back stores it on the renderer, matching the copy semantics
                // of the sharedMaterials getter.
                smr.sharedMaterials = smrSharedMaterials;
            }
        }

        // This is set whether or not a player prefab was found, so later ZNetScene.Awake calls
        // only append prefabs.
        Setup.fixedReferences = true;
    }
}

/// <summary>
/// Postfix on ObjectDB.CopyOtherDB, so items are registered after the database has been copied from
/// another ObjectDB.
/// </summary>
[HarmonyPatch(typeof(ObjectDB), "CopyOtherDB")]
public class ObjectDB_CopyOtherDB_Patch
{
    /// <summary>
    /// AddNewPrefabs returns early until ObjectDB holds items and resolves "Amber". This call can
    /// therefore be a no-op, depending on when CopyOtherDB runs.
    /// </summary>
    public static void Postfix()
    {
        Setup.Instance.AddNewPrefabs();
    }
}

/// <summary>
/// Second entry point for item registration, which runs after ObjectDB.Awake. The hash check in
/// AddNewPrefabs keeps it and the CopyOtherDB postfix from adding the same item twice.
/// </summary>
[HarmonyPatch(typeof(ObjectDB), "Awake")]
public class ObjectDB_Awake_Patch
{
    /// <summary>
    /// Setup.Instance was set in the plugin's constructor, which runs before PatchAll enabled this
    /// postfix.
    /// </summary>
    public static void Postfix()
    {
        Setup.Instance.AddNewPrefabs();
    }
}
