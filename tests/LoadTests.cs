/*
 * Checks what the plug-in registered once it has loaded through the shared fixture. That covers
 * the boss body prefab with its stats, components, model edits, AI drivers and skills, and the
 * config file with its section rules. It also covers the spawn card's stage and category
 * placement, the boss encounter prefab and the language tokens. Several checks read values the
 * fixture wrote into the config file, such as the 450 credit cost, the stage list and the Tuning
 * entries, so they depend on that file's content.
 */
using GorpMod.Characters.Enemies.Gorp.Comopnents;
using GorpMod.Characters.Enemies.Gorp.States;
using GorpMod.Enemies.Gorp.Content;
using GorpMod.Modules;
using R2API;
using RoR2;
using RoR2.CharacterAI;
using RoR2.ContentManagement;
using RoR2.Navigation;
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace GorpMod.Tests
{
    public class LoadTests : GameTest
    {
        /// <summary>
        /// Path from the model down to the bone that holds both ears.
        /// </summary>
        const string Ears = "mdlGupArmature/ROOT/mainBody.1/mainBody.2/mainBody.3/mainBody.4/";

        [Fact]
        public void PluginStartRegistersTheBoss()
        {
            GameObject bodyPrefab = BodyCatalog.GetBodyPrefab(BodyCatalog.FindBodyIndex("GorpBody"));
            CharacterBody body = bodyPrefab.GetComponent<CharacterBody>();
            Assert.Contains(bodyPrefab, ContentManager.bodyPrefabs);
            // 2500 health and 8 move speed are the bases that FightTests measures thresholds and
            // speed against.
            Assert.Equal((2500f, 8f, true, HullClassification.BeetleQueen), (body.baseMaxHealth, body.baseMoveSpeed, body.isChampion, body.hullClassification));
            Assert.NotNull(bodyPrefab.GetComponent<GorpController>());
            Assert.NotNull(bodyPrefab.GetComponent<TargetingAndPredictionController>());
            // The death state that DeathSplitsIntoGips sees take over when the body dies.
            Assert.Equal(typeof(GorpSplitDeath), bodyPrefab.GetComponent<CharacterDeathBehavior>().deathState.stateType);
            Assert.False(bodyPrefab.GetComponent<SetStateOnHurt>().canBeHitStunned);
            Assert.Same(Load<CharacterCameraParams>("RoR2/Base/Common/ccpStandardHuge.asset"), bodyPrefab.GetComponent<CameraTargetParams>().cameraParams);

            Transform model = body.GetComponent<ModelLocator>().modelTransform;
            Assert.NotNull(model.Find(Ears + "Ear.L").GetComponent<FunnyScale>());
            Assert.NotNull(model.Find(Ears + "Ear.R").GetComponent<FunnyScale>());
            Assert.Equal(new Vector3(0, 0.54f, 0), model.Find("mdlGupArmature/ROOT/mainBody.1/StandableSurfacePosition").localPosition);
            HitBox[] hitBoxes = model.GetComponent<HitBoxGroup>().hitBoxes;
            // The first two hit box slots hold the same object, and slots 1 and 2 have width and
            // height swapped.
            Assert.Same(hitBoxes[0], hitBoxes[1]);
            Assert.Equal(new Vector3(4, 2.5f, 1.5f), hitBoxes[1].transform.localScale);
            Assert.Equal(new Vector3(2.5f, 4, 1.5f), hitBoxes[2].transform.localScale);
            Assert.Same(model.Find("mdlGupArmature/MortarMuzzle"), model.GetComponent<ChildLocator>().FindChild("MortarMuzzle"));
            SkinDefParams skin = model.GetComponent<ModelSkinController>().skins[0].skinDefParams;
            // Both renderer infos share one material whose main texture is texGorp.
            Assert.Equal("texGorp", skin.rendererInfos[0].defaultMaterial.GetTexture("_MainTex").name);
            Assert.Same(skin.rendererInfos[0].defaultMaterial, skin.rendererInfos[1].defaultMaterial);
            GameObject gupBody = Load<GameObject>("RoR2/DLC1/Gup/GupBody.prefab");
            // The stock Gup prefab's skin still has no params, showing the new material went to
            // the boss's own skin only.
            Assert.Null(gupBody.GetComponentInChildren<ModelSkinController>().skins[0].skinDefParams);

            // Assert.Single also fails if any other master uses this body.
            GameObject master = Assert.Single(ContentManager.masterPrefabs, m => m.GetComponent<CharacterMaster>().bodyPrefab == bodyPrefab);
            AISkillDriver[] drivers = master.GetComponents<AISkillDriver>();
            // The first driver covers 0 to 30 units; the rest are checked by name and in order.
            Assert.Equal((0f, 30f), (drivers[0].minDistance, drivers[0].maxDistance));
            Assert.Equal(new[] { "Use Secondary Shoot", "Chase" }, drivers.Skip(1).Select(d => d.customName));

            SkillLocator skills = bodyPrefab.GetComponent<SkillLocator>();
            // Exactly three GenericSkill components, one each for primary, secondary and utility.
            Assert.Equal(3, bodyPrefab.GetComponents<GenericSkill>().Length);
            Assert.Equal(new[] { typeof(GorpSpikeAttack), typeof(GorpMortarAttack), typeof(GorpBoundAttack) },
                new[] { skills.primary, skills.secondary, skills.utility }.Select(s => s.skillDef.activationState.stateType));
            // Assert.Subset takes the superset first, so these check that each skill def and each
            // state type was registered with the content manager.
            Assert.Subset(ContentManager.skillDefs.ToHashSet(), new[] { skills.primary, skills.secondary, skills.utility }.Select(s => s.skillDef).ToHashSet());
            Assert.Subset(ContentManager.entityStateTypes.ToHashSet(), new[] { typeof(GorpSpikeAttack), typeof(GorpMortarAttack), typeof(GorpBoundAttack), typeof(GorpSplitDeath) }.ToHashSet());
            // Configurations name their target by assembly-qualified string, so the match is made
            // on that text.
            Assert.Contains(ContentManager.entityStateConfigurations, c => c.targetType.assemblyQualifiedName == typeof(GorpSpikeAttack).AssemblyQualifiedName);
            Assert.Contains(CharacterBuffs.GorpThresholdBuff, ContentManager.buffDefs);
        }

        [Fact]
        public void ConfigFileHoldsTheEntriesAndItsEditsAreUsed()
        {
            string path = GorpPlugin.instance.Config.ConfigFilePath;
            Assert.Equal(Path.Combine(BepInEx.Paths.ConfigPath, "com.Midenor.GorpMod.cfg"), path);
            string text = File.ReadAllText(path);
            // Default entries are written alongside the fixture's edit, and the card's cost of 450
            // shows the edited value was read back.
            foreach (string entry in new[] { "[Body]", "GorpBody Base Max Health = 2500", "[Skills]", "SpikeStateDamage = 3", "Spike Attack Cooldown = 5", "[Misc]", "Spawn Credits Cost = 450", "Debug = False" })
                Assert.Contains(entry, text);
            Assert.Equal(450, GorpCard.directorCreditCost);

            // Debug is off: its entries are neither written nor read.
            Assert.DoesNotContain("MonchInterval", text);
            // Only the name of the Debug-only section, so no debug entry appears under any
            // section.
            Assert.DoesNotContain("Spike State Repeat Interval", text);
            Assert.DoesNotContain("Bound Skill", text);
            // MonchInterval keeps 0.3 although the fixture wrote 0.9 under [Debug].
            Assert.Equal(0.3f, CharacterConfig.MonchInterval.Value);
        }

        /// <summary>
        /// The fields start null and are filled by InitConfigAttributes from their Configure
        /// attributes: section, default and, for Hidden, the entry name Secret.
        /// </summary>
        static class Tuning
        {
            [Configure("Tuning", 1f)]
            public static Modules.ConfigEntry<float> Reach = null;

            [Configure("Hidden", 1f, name = "Secret")]
            public static Modules.ConfigEntry<float> Hidden = null;
        }

        [Fact]
        public void EnabledSectionsAreWrittenAndReadWhileDisabledOnesKeepDefaults()
        {
            // Disabling comes first, so the binding below treats Hidden as off.
            Modules.Config.DisableSection("Hidden");
            Modules.Config.InitConfigAttributes(typeof(Tuning));
            string text = File.ReadAllText(GorpPlugin.instance.Config.ConfigFilePath);
            // Reach takes the 4 from the fixture's file, while Hidden keeps its default of 1
            // instead of the file's 7. The rewritten file then holds Reach but no Secret line.
            Assert.Equal((4f, 1f), (Tuning.Reach.Value, Tuning.Hidden.Value));
            Assert.Contains("Reach = 4", text);
            Assert.DoesNotContain("Secret", text);
        }

        [Fact]
        public void SpawnCardGoesToTheMixedSelectionAndTheListedStages()
        {
            DirectorAPI.DirectorCardHolder lakes = Assert.Single(DirectorAPI.stageCards["lakes"]);
            SpawnCard card = lakes.Card.spawnCard;
            Assert.Equal(("cscGorp", HullClassification.BeetleQueen, DirectorAPI.MonsterCategory.Champions, -1),
                (card.name, card.hullSize, lakes.MonsterCategory, lakes.Card.minimumStageCompletions));
            Assert.True(card.forbiddenFlags.HasFlag(NodeFlags.NoCharacterSpawn));
            DirectorAPI.DirectorCardHolder loop = Assert.Single(DirectorAPI.stageCards["skymeadow"]);
            // Skymeadow is listed as "skymeadow - loop" in the fixture's stage list and gets the
            // same card with 5 minimum stage completions.
            Assert.Equal((card, 5), (loop.Card.spawnCard, loop.Card.minimumStageCompletions));
            // Only the two stages from the stage list carry cards.
            Assert.Equal(2, DirectorAPI.stageCards.Count);
            DirectorCardCategorySelection mix = Load<DirectorCardCategorySelection>("RoR2/Base/MixEnemy/dccsMixEnemy.asset");
            // The same card also sits in the first category of the mixed-enemy selection.
            Assert.Contains(mix.categories[0].cards, c => c.spawnCard == card);
        }

        [Fact]
        public void BossEncounterSpawnsOneGorp()
        {
            GameObject encounter = Assert.Single(ContentManager.networkedObjectPrefabs, o => o.name == "GorpBossEncounter");
            Assert.True(PrefabAPI.IsPrefabHashed(encounter));
            ScriptedCombatEncounter.SpawnInfo spawn = Assert.Single(encounter.GetComponent<ScriptedCombatEncounter>().spawns);
            // The encounter spawns one boss from the shared card with zero cull chance.
            Assert.Equal((GorpCard, 0f), (spawn.spawnCard, spawn.cullChance));
        }

        [Fact]
        public void TokensResolveToText()
        {
            Assert.Equal("Gorp", Language.GetString("MIDENOR_GORP_NAME"));
            // A missing token comes back as itself, so this only checks that the subtitle resolved
            // to some text.
            Assert.NotEqual("MIDENOR_GORP_SUBTITLE", Language.GetString("MIDENOR_GORP_SUBTITLE"));
        }
    }
}
