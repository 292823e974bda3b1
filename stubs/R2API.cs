// Small working replacement of R2API: the parts of PrefabAPI, ContentAddition, RecalculateStatsAPI, DirectorAPI and LanguageAPI that the mod calls.
using RoR2;
using RoR2.ContentManagement;
using RoR2.Skills;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace R2API
{
    public static class PrefabAPI
    {
        static readonly HashSet<GameObject> networkPrefabs = new();

        /// <summary>
        /// A prefab copy with the new name; it never runs.
        /// </summary>
        public static GameObject InstantiateClone(GameObject g, string nameToSet, bool registerNetwork = true)
        {
            GameObject clone = (GameObject)UnityEngine.Object.Copy(g, false);
            clone.name = nameToSet;
            if (registerNetwork)
                RegisterNetworkPrefab(clone);
            return clone;
        }

        public static void RegisterNetworkPrefab(GameObject g) => networkPrefabs.Add(g);

        public static bool IsPrefabHashed(GameObject g) => networkPrefabs.Contains(g);
    }

    /// <summary>
    /// Hands the mod's content to the game's catalogs.
    /// </summary>
    public static class ContentAddition
    {
        public static void AddBody(GameObject bodyPrefab)
        {
            // Added without checks here; R2API's AddBody first checks the prefab and can refuse
            // it.
            ContentManager.bodyPrefabs.Add(bodyPrefab);
            BodyCatalog.Register(bodyPrefab);
        }

        public static void AddMaster(GameObject masterPrefab) => ContentManager.masterPrefabs.Add(masterPrefab);
        public static void AddNetworkedObject(GameObject networkedObject) => ContentManager.networkedObjectPrefabs.Add(networkedObject);
        public static void AddEntityStateConfiguration(EntityStateConfiguration configuration) => ContentManager.entityStateConfigurations.Add(configuration);
        public static void AddSkillDef(SkillDef skillDef) => ContentManager.skillDefs.Add(skillDef);
        public static void AddSkillFamily(SkillFamily skillFamily) => ContentManager.skillFamilies.Add(skillFamily);
        public static void AddBuffDef(BuffDef buffDef) => ContentManager.buffDefs.Add(buffDef);

        public static bool AddEntityState(Type entityStateType, out bool wasAdded)
        {
            wasAdded = !ContentManager.entityStateTypes.Contains(entityStateType);
            if (wasAdded)
                ContentManager.entityStateTypes.Add(entityStateType);
            return wasAdded;
        }
    }

    public static class RecalculateStatsAPI
    {
        public class StatHookEventArgs
        {
            /// <summary>
            /// The stub carries only this field; R2API's arguments hold many more stat adjustments.
            /// </summary>
            public float baseMoveSpeedAdd;
        }

        public delegate void StatHookEventHandler(CharacterBody sender, StatHookEventArgs args);

        public static event StatHookEventHandler GetStatCoefficients;

        internal static StatHookEventArgs Collect(CharacterBody body)
        {
            StatHookEventArgs args = new();
            GetStatCoefficients?.Invoke(body, args);
            return args;
        }
    }

    public static class DirectorAPI
    {
        public enum MonsterCategory { Champions }
        public enum Stage { Custom, VerdantFalls, VerdantFallsNight, AbyssalDepths, SunderedGrove, SkyMeadow }

        static readonly Dictionary<string, Stage> internalNames = new()
        {
            ["lakes"] = Stage.VerdantFalls,
            ["lakesnight"] = Stage.VerdantFallsNight,
            ["dampcavesimple"] = Stage.AbyssalDepths,
            ["rootjungle"] = Stage.SunderedGrove,
            ["skymeadow"] = Stage.SkyMeadow,
        };

        /// <summary>
        /// Stand-in only: the cards each stage holds, by internal stage name, for the game's side to read.
        /// </summary>
        public static readonly Dictionary<string, List<DirectorCardHolder>> stageCards = new();

        public class DirectorCardHolder
        {
            public DirectorCard Card;
            public MonsterCategory MonsterCategory;
        }

        public static Stage ParseInternalStageName(string internalStageName) =>
            internalNames.TryGetValue(internalStageName, out Stage stage) ? stage : Stage.Custom;

        public static class Helpers
        {
            public static void AddNewMonsterToStage(DirectorCardHolder monsterCard, bool addToFamilies, Stage stage, string customStageName = "")
            {
                // addToFamilies is ignored and the card is only stored in stageCards; R2API puts
                // it into the stage's spawn selection when the stage loads.
                string key = stage == Stage.Custom ? customStageName : internalNames.First(n => n.Value == stage).Key;
                if (!stageCards.TryGetValue(key, out List<DirectorCardHolder> cards))
                    stageCards[key] = cards = new();
                cards.Add(monsterCard);
            }
        }
    }

    public static class LanguageAPI
    {
        public static void Add(string key, string value) => Language.strings[key] = value;
    }
}

namespace R2API.Utils
{
    /// <summary>
    /// Placeholder: the mod only imports this namespace.
    /// </summary>
    public static class UtilsPlaceholder
    {
    }
}

namespace R2API.AddressReferencedAssets
{
    /// <summary>
    /// Placeholder: the mod only imports this namespace.
    /// </summary>
    public static class AddressReferencedAssetsPlaceholder
    {
    }
}
