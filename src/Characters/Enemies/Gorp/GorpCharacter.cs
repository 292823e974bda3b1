/*
 * Builds the Gorp boss enemy by cloning the Gup body and master and changing them. Initialize runs
 * the config, token and asset setup at once. Everything else happens in a chain of load callbacks:
 * the bundle, then buffs, then the Gup body, then the Gup master. Body setup covers stats, model
 * tweaks, a mortar muzzle, the split death, the skin and three skills. The master then gets AI
 * drivers pointing at that body, after which a spawn card and a scripted boss encounter are built
 * from the master. A global stat hook adds move speed to any body that carries the threshold buff.
 */
using GorpMod.Characters.Enemies.Gorp.Comopnents;
using GorpMod.Characters.Enemies.Gorp.States;
using GorpMod.Enemies.Gorp.Content;
using GorpMod.Modules;
using HG;
using R2API;
using R2API.AddressReferencedAssets;
using R2API.Utils;
using RoR2;
using RoR2.CharacterAI;
using RoR2.ExpansionManagement;
using RoR2.Navigation;
using RoR2.Skills;
using RoR2BepInExPack.GameAssetPathsBetter;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GorpMod.Characters.Enemies.Gorp
{
    class GorpCharacter
    {
        /// <summary>
        /// Assigned only in the bundle-load callback. Every method that reads textures, buffs or
        /// state configurations from it runs inside that callback chain.
        /// </summary>
        public AssetBundle assetBundle;
        public GameObject BodyPrefab;
        public CharacterBody PrefabBody;
        public GameObject MasterPrefab;
        /// <summary>
        /// Static so other code can reach the encounter without this instance. It is filled only
        /// after CreateSpawnCard has set SpawnCard, which its single spawn entry uses.
        /// </summary>
        public static GameObject BossEncounter;
        public static SpawnCard SpawnCard;

        public const string TOKEN_PREFIX = "MIDENOR_GORP_";

        /// <summary>
        /// Body names that IsGup treats as one family, the new GorpBody included.
        /// </summary>
        public static List<string> gupNames = new()
        {
            "GorpBody",
            "GupBody",
            "GeepBody",
            "GipBody"
        };

        /// <summary>
        /// Call once. It returns before the bundle loads, so BodyPrefab, MasterPrefab, SpawnCard
        /// and BossEncounter stay null until the async chain finishes.
        /// </summary>
        public void Initialize()
        {
            new CharacterConfig().Init();
            CharacterTokens.Init();
            CharacterAssets.Init();

            Asset.LoadAssetBundleAsync("boosgorpbundle", loadedAssetBundle => {
                assetBundle = loadedAssetBundle;
                OnBundleLoaded();
            });
        }

        /// <summary>
        /// The master load is nested inside the body load's callback. That order is required: the
        /// master clone points at BodyPrefab, and the spawn card and encounter need MasterPrefab
        /// and SpawnCard in turn.
        /// </summary>
        void OnBundleLoaded()
        {
            CharacterBuffs.Init(assetBundle);

            Asset.LoadAssetAsync<GameObject>("RoR2/DLC1/Gup/GupBody.prefab", gupPrefab => {
                OnGupLoaded(gupPrefab);
                Asset.LoadAssetAsync<GameObject>("RoR2/DLC1/Gup/GupMaster.prefab", gupMaster => {
                    OnGupMasterLoaded(gupMaster);
                    CreateSpawnCard();
                    CreateBossEncounter();
                });
            });
        }

        void OnGupLoaded(GameObject gupPrefab)
        {
            // The third argument asks PrefabAPI to register the clone for networking. The Gup's
            // own prefab is left untouched, since only the copy is edited from here on.
            BodyPrefab = PrefabAPI.InstantiateClone(gupPrefab, "GorpBody", true);
            PrefabBody = BodyPrefab.GetComponent<CharacterBody>();

            PrefabBody.baseNameToken = TOKEN_PREFIX + "NAME";
            PrefabBody.subtitleNameToken = TOKEN_PREFIX + "SUBTITLE";

            PrefabBody.portraitIcon = assetBundle.LoadAsset<Texture>("texIconGorp");

            PrefabBody.baseMaxHealth = 2500;
            PrefabBody.baseMoveSpeed = 8;
            // Runs after the base health and speed are set, so the per-level gains are derived
            // from 2500 and 8 rather than from the Gup's values.
            PrefabBody.PerformAutoCalculateLevelStats();

            PrefabBody.isChampion = true;
            PrefabBody.hullClassification = HullClassification.BeetleQueen;
            // Gets the body only after the hard-coded defaults are assigned.
            Modules.Config.ConfigureBody(PrefabBody, CharacterConfig.SectionBody, "");

            BodyPrefab.AddComponent<GorpController>();
            BodyPrefab.AddComponent<TargetingAndPredictionController>();

            // Replaces the Gup's death state, so killing this body enters GorpSplitDeath, which
            // spawns Gips.
            BodyPrefab.GetComponent<CharacterDeathBehavior>().deathState = new EntityStates.SerializableEntityStateType(typeof(GorpSplitDeath));

            BodyPrefab.GetComponent<SetStateOnHurt>().canBeHitStunned = false;

            // The camera parameters arrive asynchronously and are assigned whenever that load
            // completes, which may be after this method returns.
            Asset.LoadAssetAsync<CharacterCameraParams>(RoR2_Base_Common.ccpStandardHuge_asset, loaded => {
                BodyPrefab.GetComponent<CameraTargetParams>().cameraParams = loaded;
            });

            BodyPrefab.transform.Find("ModelBase/mdlGup").localScale = Vector3.one;

            BodyPrefab.transform.Find("ModelBase/mdlGup/mdlGupArmature/ROOT/mainBody.1/mainBody.2/mainBody.3/mainBody.4/Ear.L").gameObject.AddComponent<FunnyScale>();
            BodyPrefab.transform.Find("ModelBase/mdlGup/mdlGupArmature/ROOT/mainBody.1/mainBody.2/mainBody.3/mainBody.4/Ear.R").gameObject.AddComponent<FunnyScale>();

            var surface = BodyPrefab.transform.Find("ModelBase/mdlGup/mdlGupArmature/ROOT/mainBody.1/StandableSurfacePosition");
            surface.transform.localScale = new Vector3(0.8742901f, 0.8742901f, 0.5442675f);
            surface.transform.localPosition = new Vector3(0f, 0.54f, 0f);

            // After this line slot 0 and slot 1 hold the same hitbox. The scale set on slot 1 on
            // the next line therefore applies to both entries, while slot 2 keeps its own object.
            BodyPrefab.GetComponentInChildren<HitBoxGroup>().hitBoxes[0] = BodyPrefab.GetComponentInChildren<HitBoxGroup>().hitBoxes[1];
            BodyPrefab.GetComponentInChildren<HitBoxGroup>().hitBoxes[1].transform.localScale = new Vector3(4, 2.5f, 1.5f);
            BodyPrefab.GetComponentInChildren<HitBoxGroup>().hitBoxes[2].transform.localScale = new Vector3(2.5f, 4, 1.5f);

            // A new empty object, placed 1.3 units forward of the armature in local space.
            // GorpMortarAttack looks it up by the name "MortarMuzzle" through the ChildLocator and
            // spawns its Gips there.
            GameObject mortarMuzzle = new("MortarMuzzle");
            mortarMuzzle.transform.parent = BodyPrefab.transform.Find("ModelBase/mdlGup/mdlGupArmature");
            mortarMuzzle.transform.localPosition = new Vector3(0, 0, 1.3f);
            // Passing true finds the locator even if it is on an inactive object. Append plus
            // ToArray builds a new array, because the existing transformPairs array cannot grow.
            ChildLocator childLocator = BodyPrefab.GetComponentInChildren<ChildLocator>(true);
            childLocator.transformPairs = childLocator.transformPairs.Append(new ChildLocator.NameTransformPair
            {
                name = "MortarMuzzle",
                transform = mortarMuzzle.transform
            }).ToArray();

            Content.AddCharacterBodyPrefab(BodyPrefab);

            // These need BodyPrefab, so they must run after the clone above. DoSkin and DoSkill
            // also start their own async loads.
            DoHooks();
            DoSkin();
            DoSkill();
        }

        void DoHooks()
        {
            // Subscribes a global handler that RecalculateStatsAPI calls for every body's stat
            // recalculation, not just Gorp's.
            RecalculateStatsAPI.GetStatCoefficients += RecalculateStatsAPI_GetStatCoefficients;
        }

        /// <summary>
        /// The bonus shrinks as the buff count rises. For example, with HealthThresholds 4 and 1
        /// buff, the fraction is 0.25 and Lerp gives 0.75 times AdditionalMoveSpeed_MinHealth. At 4
        /// buffs the bonus is 0. Mathf.Lerp clamps the fraction, so counts above HealthThresholds
        /// also give 0.
        /// </summary>
        private void RecalculateStatsAPI_GetStatCoefficients(CharacterBody sender, RecalculateStatsAPI.StatHookEventArgs args)
        {

            int buffCount = sender.GetBuffCount(CharacterBuffs.GorpThresholdBuff);

            float thresholdFraction = buffCount / (float)CharacterConfig.HealthThresholds;

            // Bodies without the buff, which is every other character, get nothing. This also
            // skips the count-of-0 case, where the fraction would be 0 and yield the full bonus.
            if (buffCount > 0)
            {
                args.baseMoveSpeedAdd += Mathf.Lerp(CharacterConfig.AdditionalMoveSpeed_MinHealth, 0, thresholdFraction);
            }
        }

        void DoSkill()
        {
            // Registers each custom state type with the content pack, so skill defs and the death
            // behavior can refer to it.
            Content.AddEntityState(typeof(GorpSpikeAttack));

            Content.AddEntityState(typeof(GorpBoundAttack));

            Content.AddEntityState(typeof(GorpMortarAttack));

            Content.AddEntityState(typeof(GorpSplitDeath));

            // Copies the Gup spike state's serialized field values onto the bundle's escGorpSpike
            // and retargets it to GorpSpikeAttack. Because GorpSpikeAttack derives from
            // GupSpikesState, the copied field names still match. The configuration is registered
            // only when this load finishes.
            Asset.LoadAssetAsync<EntityStateConfiguration>(RoR2_DLC1_Gup.EntityStates_Gup_GupSpikesState_asset, GupSpikeStateESC => {
                EntityStateConfiguration loadedESC = assetBundle.LoadAsset<EntityStateConfiguration>("escGorpSpike");
                loadedESC.serializedFieldsCollection = GupSpikeStateESC.serializedFieldsCollection;
                loadedESC.targetType.assemblyQualifiedName = typeof(GorpSpikeAttack).AssemblyQualifiedName;

                for (int i = 0; i < loadedESC.serializedFieldsCollection.serializedFields.Length; i++)
                {
                    // Only the damageCoefficient entry is replaced, with the configured spike
                    // damage written as a string. All other copied fields keep the Gup's values.
                    if (loadedESC.serializedFieldsCollection.serializedFields[i].fieldName == "damageCoefficient")
                    {
                        loadedESC.serializedFieldsCollection.serializedFields[i].fieldValue.stringValue = CharacterConfig.SpikeStateDamage.Value.ToString();
                    }
                }

                Content.AddEntityStateConfiguration(loadedESC);
            });

            #region Primary

            // Removes the cloned Gup's skill slots before new families are created, so only the
            // three skills below remain.
            Skills.ClearGenericSkills(BodyPrefab);
            Skills.CreateSkillFamilies(BodyPrefab, SkillSlot.Primary);

            SkillDef primary = ScriptableObject.CreateInstance<SkillDef>();
            primary.name = "GorpAttack1";
            primary.skillNameToken = "GorpAttack1";
            primary.skillDescriptionToken = "";
            primary.icon = null;
            // Runs on the "Body" state machine, the same one used by the secondary and utility
            // skills.
            primary.activationStateMachineName = "Body";
            primary.activationState = new EntityStates.SerializableEntityStateType(typeof(GorpSpikeAttack));
            // 5 seconds base. With attack speed speeding restock at a multiplier of 2, and the
            // cooldown starting only when the state ends, it is effectively longer than 5 seconds
            // between casts.
            primary.baseRechargeInterval = 5f;
            primary.baseMaxStock = 1;
            primary.rechargeStock = 1;
            primary.requiredStock = 1;
            primary.stockToConsume = 1;
            primary.attackSpeedBuffsRestockSpeed = true;
            primary.attackSpeedBuffsRestockSpeed_Multiplier = 2f;
            primary.resetCooldownTimerOnUse = false;
            primary.fullRestockOnAssign = true;
            primary.dontAllowPastMaxStocks = false;
            primary.beginSkillCooldownOnSkillEnd = true;
            primary.isCooldownBlockedUntilManuallyReset = false;
            primary.cancelSprintingOnActivation = true;
            primary.forceSprintDuringState = false;
            primary.canceledFromSprinting = false;
            primary.isCombatSkill = true;
            primary.mustKeyPress = false;
            primary.triggeredByPressRelease = false;
            primary.autoHandleLuminousShot = true;
            primary.suppressSkillActivation = false;
            primary.hideStockCount = false;
            primary.hideCooldown = false;
            Config.ConfigureSkillDef(primary, CharacterConfig.SectionSkills, "Spike Attack", showHUDCooldown: true, showHUDStock: true, hideSkill: false);
            Content.AddSkillDef(primary);

            Skills.AddPrimarySkills(BodyPrefab, primary);

            #endregion Primary

            #region Secondary

            Skills.CreateSkillFamilies(BodyPrefab, SkillSlot.Secondary);

            SkillDef secondary = ScriptableObject.CreateInstance<SkillDef>();
            secondary.name = "GorpAttack2";
            secondary.skillNameToken = "GorpAttack2";
            secondary.skillDescriptionToken = "";
            secondary.icon = null;
            secondary.activationStateMachineName = "Body";
            // The mortar state spawns Gips and throws them. Each throw costs the boss health equal
            // to the thrown Gip's health.
            secondary.activationState = new EntityStates.SerializableEntityStateType(typeof(GorpMortarAttack));
            secondary.baseRechargeInterval = 20f;
            secondary.baseMaxStock = 1;
            secondary.rechargeStock = 1;
            secondary.requiredStock = 1;
            secondary.stockToConsume = 1;
            secondary.attackSpeedBuffsRestockSpeed = true;
            secondary.attackSpeedBuffsRestockSpeed_Multiplier = 2f;
            secondary.resetCooldownTimerOnUse = false;
            secondary.fullRestockOnAssign = true;
            secondary.dontAllowPastMaxStocks = false;
            secondary.beginSkillCooldownOnSkillEnd = true;
            secondary.isCooldownBlockedUntilManuallyReset = false;
            secondary.cancelSprintingOnActivation = true;
            secondary.forceSprintDuringState = false;
            secondary.canceledFromSprinting = false;
            secondary.isCombatSkill = true;
            secondary.mustKeyPress = false;
            secondary.triggeredByPressRelease = false;
            secondary.autoHandleLuminousShot = true;
            secondary.suppressSkillActivation = false;
            secondary.hideStockCount = false;
            secondary.hideCooldown = false;
            Config.ConfigureSkillDef(secondary, CharacterConfig.SectionSkills, "Mortar Skill", showHUDCooldown: true, showHUDStock: true, hideSkill: false);
            Content.AddSkillDef(secondary);

            Skills.AddSecondarySkills(BodyPrefab, secondary);

            #endregion Secondary

            #region Utility

            Skills.CreateSkillFamilies(BodyPrefab, SkillSlot.Utility);

            SkillDef utility = ScriptableObject.CreateInstance<SkillDef>();
            utility.name = "GorpAttack3";
            utility.skillNameToken = "GorpAttack3";
            utility.skillDescriptionToken = "";
            utility.icon = null;
            utility.activationStateMachineName = "Body";
            // Leaps the boss itself at the predicted target position.
            utility.activationState = new EntityStates.SerializableEntityStateType(typeof(GorpBoundAttack));
            utility.baseRechargeInterval = 10f;
            utility.baseMaxStock = 1;
            utility.rechargeStock = 1;
            utility.requiredStock = 1;
            utility.stockToConsume = 1;
            utility.attackSpeedBuffsRestockSpeed = true;
            utility.attackSpeedBuffsRestockSpeed_Multiplier = 2f;
            utility.resetCooldownTimerOnUse = false;
            utility.fullRestockOnAssign = true;
            utility.dontAllowPastMaxStocks = false;
            utility.beginSkillCooldownOnSkillEnd = true;
            utility.isCooldownBlockedUntilManuallyReset = false;
            utility.cancelSprintingOnActivation = true;
            utility.forceSprintDuringState = false;
            utility.canceledFromSprinting = false;
            utility.isCombatSkill = true;
            utility.mustKeyPress = false;
            utility.triggeredByPressRelease = false;
            utility.autoHandleLuminousShot = true;
            utility.suppressSkillActivation = false;
            utility.hideStockCount = false;
            utility.hideCooldown = false;
            // Registered under the debug section rather than the skills section used by the other
            // two.
            Config.ConfigureSkillDef(utility, CharacterConfig.SectionDebug, "Bound Skill", showHUDCooldown: true, showHUDStock: true, hideSkill: false);
            Content.AddSkillDef(utility);

            Skills.AddUtilitySkills(BodyPrefab, utility);

            #endregion Utility
        }

        /// <summary>
        /// Clones skin 0 and its parameters, so the Gup's own shared skin assets are not edited.
        /// </summary>
        void DoSkin()
        {
            var modelSkinController = BodyPrefab.GetComponentInChildren<ModelSkinController>();

            var origSkin = modelSkinController.skins[0];

            // The skin, its parameters and the material are loaded by address, so the swap
            // completes asynchronously after the prefab has been registered.
            Asset.LoadAssetAsync<SkinDefParams>(origSkin.skinDefParamsAddress.AssetGUID, origSkindefParams => {
                modelSkinController.skins[0] = UnityEngine.Object.Instantiate(origSkin);
                modelSkinController.skins[0].skinDefParamsAddress = new("");
                modelSkinController.skins[0].skinDefParams = UnityEngine.Object.Instantiate(origSkindefParams);

                Asset.LoadAssetAsync<Material>(modelSkinController.skins[0].skinDefParams.rendererInfos[0].defaultMaterialAddress.AssetGUID, origMat => {
                    // new Material(origMat) copies the material, so setting texGorp on it leaves
                    // the Gup's material unchanged.
                    modelSkinController.skins[0].skinDefParams.rendererInfos[0].defaultMaterial = new Material(origMat);
                    modelSkinController.skins[0].skinDefParams.rendererInfos[0].defaultMaterial.SetTexture("_MainTex", assetBundle.LoadAsset<Texture2D>("texGorp"));
                    modelSkinController.skins[0].skinDefParams.rendererInfos[0].defaultMaterialAddress = new("");
                    // Renderer 1 is given the same material instance as renderer 0, so both draw
                    // with the Gorp texture.
                    modelSkinController.skins[0].skinDefParams.rendererInfos[1].defaultMaterial = modelSkinController.skins[0].skinDefParams.rendererInfos[0].defaultMaterial;
                    modelSkinController.skins[0].skinDefParams.rendererInfos[1].defaultMaterialAddress = new("");
                });
            });
        }

        void OnGupMasterLoaded(GameObject gupMaster)
        {
            MasterPrefab = PrefabAPI.InstantiateClone(gupMaster, "GorpMaster", true);
            // The master spawns the new Gorp body rather than the Gup. This is why OnGupLoaded
            // must have run first.
            MasterPrefab.GetComponent<CharacterMaster>().bodyPrefab = BodyPrefab;

            // GetComponent returns the first AISkillDriver in component order. Its range is
            // widened to 0–30 units.
            var firstDriver = MasterPrefab.GetComponent<AISkillDriver>();
            firstDriver.minDistance = 0f;
            firstDriver.maxDistance = 30f;

            // Removes the master's second driver. Index 1 assumes the cloned Gup master has at
            // least two drivers.
            UnityEngine.Object.Destroy(MasterPrefab.GetComponents<AISkillDriver>()[1]);

            // Fires the mortar secondary while the boss is between 30% and 90% health and the
            // target is within 160 units. The boss stops moving while using it.
            AISkillDriver shootDriver = MasterPrefab.AddComponent<AISkillDriver>();
            shootDriver.customName = "Use Secondary Shoot";
            shootDriver.skillSlot = SkillSlot.Secondary;
            shootDriver.requireSkillReady = true;

            shootDriver.minDistance = 0f;
            shootDriver.maxDistance = 160f;
            shootDriver.minUserHealthFraction = 0.3f;
            shootDriver.maxUserHealthFraction = 0.9f;
            shootDriver.selectionRequiresTargetLoS = false;
            shootDriver.selectionRequiresOnGround = false;
            shootDriver.selectionRequiresAimTarget = true;
            shootDriver.maxTimesSelected = -1;
            shootDriver.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            shootDriver.activationRequiresTargetLoS = false;
            shootDriver.activationRequiresAimTargetLoS = false;
            shootDriver.activationRequiresAimConfirmation = true;
            shootDriver.movementType = AISkillDriver.MovementType.Stop;
            shootDriver.moveInputScale = 1f;
            shootDriver.aimType = AISkillDriver.AimType.AtMoveTarget;
            shootDriver.buttonPressType = AISkillDriver.ButtonPressType.Hold;
          
            // Added last, with no skill, unlimited range and no line-of-sight or aim requirements.
            // It can therefore match whenever the earlier drivers do not, and it keeps the boss
            // moving toward its enemy.
            AISkillDriver chaseDriver = MasterPrefab.AddComponent<AISkillDriver>();
            chaseDriver.customName = "Chase";
            chaseDriver.skillSlot = SkillSlot.None;
            chaseDriver.requireSkillReady = true;
            chaseDriver.minDistance = 0;
            chaseDriver.maxDistance = float.PositiveInfinity;
            chaseDriver.selectionRequiresTargetLoS = false;
            chaseDriver.selectionRequiresOnGround = false;
            chaseDriver.selectionRequiresAimTarget = false;
            chaseDriver.maxTimesSelected = -1;
            chaseDriver.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            chaseDriver.activationRequiresTargetLoS = false;
            chaseDriver.activationRequiresAimTargetLoS = false;
            chaseDriver.activationRequiresAimConfirmation = false;
            chaseDriver.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            chaseDriver.moveInputScale = 1f;
            chaseDriver.aimType = AISkillDriver.AimType.AtMoveTarget;
            chaseDriver.buttonPressType = AISkillDriver.ButtonPressType.Hold;
            Content.AddMasterPrefab(MasterPrefab);
        }

        void CreateSpawnCard()
        {
            SpawnCard = ScriptableObject.CreateInstance<CharacterSpawnCard>();
            SpawnCard.name = "cscGorp";
            SpawnCard.prefab = MasterPrefab;
            SpawnCard.sendOverNetwork = true;
            SpawnCard.hullSize = HullClassification.BeetleQueen;
            SpawnCard.directorCreditCost = CharacterConfig.spawnCost;
            // Keeps the director from placing Gorp on nodes flagged NoCharacterSpawn.
            SpawnCard.forbiddenFlags |= NodeFlags.NoCharacterSpawn;

            // Two cards share the spawn card and differ only in minimum stage completions. This
            // one uses the configured minimum; toughChampion requires 5.
            DirectorCard boss = new()
            {
                spawnCard = SpawnCard,
                selectionWeight = 1,
                preventOverhead = false,
                minimumStageCompletions = CharacterConfig.minimumStageCount,
                spawnDistance = DirectorCore.MonsterSpawnDistance.Standard
            };

            DirectorAPI.DirectorCardHolder bossCard = new()
            {
                Card = boss,
                MonsterCategory = DirectorAPI.MonsterCategory.Champions
            };

            DirectorCard toughChampion = new()
            {
                spawnCard = SpawnCard,
                selectionWeight = 1,
                preventOverhead = false,
                minimumStageCompletions = 5,
                spawnDistance = DirectorCore.MonsterSpawnDistance.Standard
            };

            DirectorAPI.DirectorCardHolder toughChampionCard = new()
            {
                Card = toughChampion,
                MonsterCategory = DirectorAPI.MonsterCategory.Champions
            };

            // WaitForCompletion blocks until the asset loads. The boss card is added to category
            // index 0 of that selection.
            DirectorCardCategorySelection dccsMixEnemy = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<DirectorCardCategorySelection>("RoR2/Base/MixEnemy/dccsMixEnemy.asset").WaitForCompletion();
            dccsMixEnemy.AddCard(0, boss);

            foreach (var stageInfo in CharacterConfig.StageList)
            {
                // A stage entry with a minimum of 0 gets the card using the configured minimum.
                // Any other value gets the 5-completion card, so the entry's own number only picks
                // between the two cards.
                var card = stageInfo.GetMinStages() == 0 ? bossCard : toughChampionCard;

                Log.Warning("adding to stage " + DirectorAPI.ParseInternalStageName(stageInfo.GetStageName()));

                DirectorAPI.Helpers.AddNewMonsterToStage(card, false, DirectorAPI.ParseInternalStageName(stageInfo.GetStageName()), stageInfo.GetStageName());
            }
        }

        void CreateBossEncounter()
        {
            // The encounter object comes from the bundle. It is registered as a network prefab
            // before being added as networked content.
            BossEncounter = assetBundle.LoadAsset<GameObject>("GorpBossEncounter");
            PrefabAPI.RegisterNetworkPrefab(BossEncounter);
            BossEncounter.GetComponent<ScriptedCombatEncounter>().spawns = new ScriptedCombatEncounter.SpawnInfo[]
            {
                new()
                {
                    // The encounter's single spawn uses the Gorp spawn card with a cull chance of
                    // 0.
                    spawnCard = SpawnCard,
                    cullChance = 0f,
                }

            };
            Content.AddNetworkedObject(BossEncounter);
        }
        /// <summary>
        /// Compares the body's index with the index found for each name in gupNames. It returns
        /// true on the first match and false after checking all of them.
        /// </summary>
        public static bool IsGup(CharacterBody characterBody)
        {
            for (int i = 0; i < gupNames.Count; i++)
            {
                if (characterBody.bodyIndex == BodyCatalog.FindBodyIndex(gupNames[i]))
                    return true;
            }
            return false;
        }
    }
}
