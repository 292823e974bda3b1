// Stand-in of the game's asset catalogue: the game assets the mod loads by address, GUID or resource path, made blank once.
using EntityStates;
using EntityStates.Gup;
using KinematicCharacterController;
using RoR2.CharacterAI;
using RoR2.ContentManagement;
using RoR2.Skills;
using RoR2BepInExPack.GameAssetPathsBetter;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace RoR2
{
    internal static class GameAssets
    {
        const string SkinParamsGuid = "3f1c2b9a8e7d4c6b5a4f3e2d1c0b9a8f";
        const string MaterialGuid = "7a6b5c4d3e2f1a0b9c8d7e6f5a4b3c2d";
        static Dictionary<string, Object> assets;

        internal static Object Find(string key)
        {
            EnsureBuilt();
            return key != null && assets.TryGetValue(key, out Object asset) ? asset : null;
        }

        /// <summary>
        /// Builds the catalogue once, registering the game's bodies and configurations.
        /// </summary>
        internal static void EnsureBuilt()
        {
            if (assets != null)
                return;
            assets = new();
            // Gup is the only stub body with skills, a model and a skin; Geep and Gip are bare
            // bodies, unlike the game, where each has its own.
            GameObject gupBody = Body("GupBody", 1000, 8);
            AddGupParts(gupBody);
            GameObject gupMaster = Master("GupMaster", gupBody);
            AISkillDriver spikes = gupMaster.AddComponent<AISkillDriver>();
            spikes.customName = "Spikes";
            spikes.skillSlot = SkillSlot.Primary;
            spikes.maxDistance = 10;
            gupMaster.AddComponent<AISkillDriver>().customName = "Follow";
            Body("GeepBody", 500, 9);
            GameObject gipMaster = Master("GipMaster", Body("GipBody", 250, 10));

            CharacterSpawnCard gipCard = Asset<CharacterSpawnCard>("cscGipBody", RoR2_DLC1_Gup.cscGipBody_asset);
            gipCard.prefab = gipMaster;

            EntityStateConfiguration spikesConfiguration = Asset<EntityStateConfiguration>("EntityStates.Gup.GupSpikesState", RoR2_DLC1_Gup.EntityStates_Gup_GupSpikesState_asset);
            spikesConfiguration.targetType.assemblyQualifiedName = typeof(GupSpikesState).AssemblyQualifiedName;
            spikesConfiguration.serializedFieldsCollection.serializedFields = new[] { Field("damageCoefficient", "1"), Field("duration", "1.2") };
            ContentManager.entityStateConfigurations.Add(spikesConfiguration);

            Asset<CharacterCameraParams>("ccpStandardHuge", RoR2_Base_Common.ccpStandardHuge_asset);
            // Each category starts with no cards here, whereas the game's mixed-enemy selection
            // holds the monster cards of each category.
            Asset<DirectorCardCategorySelection>("dccsMixEnemy", "RoR2/Base/MixEnemy/dccsMixEnemy.asset").categories =
                new[] { "Champions", "Minibosses", "Basic Monsters" }.Select(n => new DirectorCardCategorySelection.Category { name = n, cards = new DirectorCard[0] }).ToArray();
            Asset<BuffDef>("bdHiddenInvincibility", "BuffDefs/HiddenInvincibility").iconSprite = new Sprite { name = "texBuffHiddenInvincibility" };
        }

        static T Asset<T>(string name, string key) where T : ScriptableObject
        {
            T asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            assets[key] = asset;
            return asset;
        }

        static EntityStateConfiguration.SerializedField Field(string fieldName, string value) =>
            new EntityStateConfiguration.SerializedField { fieldName = fieldName, fieldValue = new EntityStateConfiguration.SerializedValue { stringValue = value } };

        static GameObject Body(string name, float health, float speed)
        {
            GameObject gameObject = new GameObject(name, false);
            CharacterBody body = gameObject.AddComponent<CharacterBody>();
            body.baseMaxHealth = health;
            body.baseMoveSpeed = speed;
            body.hullClassification = HullClassification.Golem;
            gameObject.AddComponent<HealthComponent>();
            gameObject.AddComponent<TeamComponent>();
            gameObject.AddComponent<CharacterMotor>();
            gameObject.AddComponent<KinematicCharacterMotor>();
            // Every stub body, Gup included, dies with GenericCharacterDeath and leaves nothing
            // behind, while in the game Gup and Geep split into smaller copies when they die.
            gameObject.AddComponent<CharacterDeathBehavior>().deathState = new SerializableEntityStateType(typeof(GenericCharacterDeath));
            EntityStateMachine machine = gameObject.AddComponent<EntityStateMachine>();
            machine.customName = "Body";
            machine.mainStateType = new SerializableEntityStateType(typeof(Idle));
            BodyCatalog.Register(gameObject);
            assets[$"RoR2/DLC1/Gup/{name}.prefab"] = gameObject;
            return gameObject;
        }

        static GameObject Master(string name, GameObject bodyPrefab)
        {
            GameObject gameObject = new GameObject(name, false);
            CharacterMaster master = gameObject.AddComponent<CharacterMaster>();
            master.bodyPrefab = bodyPrefab;
            master.teamIndex = TeamIndex.Monster;
            gameObject.AddComponent<Inventory>();
            assets[$"RoR2/DLC1/Gup/{name}.prefab"] = gameObject;
            return gameObject;
        }

        static Transform Child(Transform parent, string name)
        {
            Transform child = new GameObject(name, false).transform;
            child.parent = parent;
            return child;
        }

        /// <summary>
        /// The model hierarchy, skills, hitboxes and skin of the base blob.
        /// </summary>
        static void AddGupParts(GameObject gupBody)
        {
            gupBody.AddComponent<SetStateOnHurt>();
            gupBody.AddComponent<CameraTargetParams>();
            SkillDef spikes = ScriptableObject.CreateInstance<SkillDef>();
            spikes.name = "GupSpikes";
            spikes.activationStateMachineName = "Body";
            spikes.activationState = new SerializableEntityStateType(typeof(GupSpikesState));
            GenericSkill primary = gupBody.AddComponent<GenericSkill>();
            primary.skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            primary.skillFamily.variants = new[] { new SkillFamily.Variant { skillDef = spikes } };
            gupBody.AddComponent<SkillLocator>().primary = primary;

            Transform model = Child(Child(gupBody.transform, "ModelBase"), "mdlGup");
            model.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            gupBody.AddComponent<ModelLocator>().modelTransform = model;
            Transform armature = Child(model, "mdlGupArmature");
            Transform mainBody1 = Child(Child(armature, "ROOT"), "mainBody.1");
            Transform mainBody4 = Child(Child(Child(mainBody1, "mainBody.2"), "mainBody.3"), "mainBody.4");
            Child(mainBody4, "Ear.L");
            Child(mainBody4, "Ear.R");
            Child(mainBody1, "StandableSurfacePosition");
            model.gameObject.AddComponent<Animator>();
            model.gameObject.AddComponent<HitBoxGroup>().hitBoxes = new[] { "HitboxSmall", "HitboxWide", "HitboxTall" }
                .Select(n => Child(model, n).gameObject.AddComponent<HitBox>()).ToArray();
            model.gameObject.AddComponent<ChildLocator>().transformPairs = new[] { new ChildLocator.NameTransformPair { name = "Root", transform = armature } };

            Material material = new Material { name = "matGup" };
            assets[MaterialGuid] = material;
            SkinDefParams skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
            skinParams.name = "skinGupDefaultParams";
            skinParams.rendererInfos = new[] { MaterialGuid, MaterialGuid }
                .Select(guid => new SkinDefParams.RendererInfo { defaultMaterialAddress = new AssetReferenceT<Material>(guid) }).ToArray();
            assets[SkinParamsGuid] = skinParams;
            SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
            skin.name = "skinGupDefault";
            skin.skinDefParamsAddress = new AssetReferenceT<SkinDefParams>(SkinParamsGuid);
            model.gameObject.AddComponent<ModelSkinController>().skins = new[] { skin };
        }
    }
}
