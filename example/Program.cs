// The start: plays the game's part as BepInEx and the game do, then prints what the game holds from the mod.
using BepInEx;
using GorpMod;
using R2API;
using RoR2;
using RoR2.CharacterAI;
using RoR2.ContentManagement;
using System;
using System.IO;
using System.Linq;
using UnityEngine;

// The plug-in's Config is built from Paths.ConfigPath the first time it is read, so this path has
// to be set before the plug-in's Awake binds any setting.
Paths.ConfigPath = Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config");
// Adding the component runs the plug-in's Awake, which fills GorpPlugin.instance and sets the boss
// up; everything printed below depends on it.
new GameObject("BepInEx_Manager").AddComponent<GorpPlugin>();
Simulation.Run(Time.fixedDeltaTime);

// The boss is found by its prefab name, which ContentAddition.AddBody registers through
// BodyCatalog.Register.
GameObject bodyPrefab = BodyCatalog.GetBodyPrefab(BodyCatalog.FindBodyIndex("GorpBody"));
CharacterBody body = bodyPrefab.GetComponent<CharacterBody>();
Console.WriteLine($"Body {bodyPrefab.name}: \"{Language.GetString(body.baseNameToken)}\", \"{Language.GetString(body.subtitleNameToken)}\", health {body.baseMaxHealth}, speed {body.baseMoveSpeed}");
SkillLocator skills = bodyPrefab.GetComponent<SkillLocator>();
foreach ((string slot, GenericSkill skill) in new[] { ("primary", skills.primary), ("secondary", skills.secondary), ("utility", skills.utility) })
    Console.WriteLine($"  {slot}: {skill.skillDef.name} -> {skill.skillDef.activationState.stateType.Name}, cooldown {skill.skillDef.baseRechargeInterval}");

// First throws when no registered master spawns this body, so the boss's master must already have
// been added.
GameObject master = ContentManager.masterPrefabs.First(m => m.GetComponent<CharacterMaster>().bodyPrefab == bodyPrefab);
Console.WriteLine($"Master {master.name}:");
foreach (AISkillDriver driver in master.GetComponents<AISkillDriver>())
    Console.WriteLine($"  driver \"{driver.customName}\": {driver.skillSlot}, {driver.minDistance}-{driver.maxDistance} m");

// stageCards is keyed by the stage name that AddNewMonsterToStage stored, and only cards whose
// spawn card spawns this master are printed.
foreach (var stage in DirectorAPI.stageCards)
    foreach (DirectorAPI.DirectorCardHolder holder in stage.Value.Where(h => h.Card.spawnCard.prefab == master))
        Console.WriteLine($"Stage {stage.Key}: {holder.Card.spawnCard.name} costing {holder.Card.spawnCard.directorCreditCost}, {holder.MonsterCategory}, after {holder.Card.minimumStageCompletions} stages");

foreach (GameObject encounter in ContentManager.networkedObjectPrefabs.Where(o => o.GetComponent<ScriptedCombatEncounter>()))
    Console.WriteLine($"Encounter {encounter.name}: " + string.Join(", ", encounter.GetComponent<ScriptedCombatEncounter>().spawns.Select(s => $"{s.spawnCard.name} (cull chance {s.cullChance})")));

Console.WriteLine($"Config: {GorpPlugin.instance.Config.ConfigFilePath}");
