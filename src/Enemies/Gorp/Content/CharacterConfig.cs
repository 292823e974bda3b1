/*
 * Binds the Gorp's configuration entries and turns a comma-separated stage list into
 * StageSpawnInfo records. Init binds the Debug toggle first and disables the Debug section when it
 * is false. It then passes this class's type to InitConfigAttributes for the attributed static
 * entries, and last parses the stage list. All results live in static fields, so every caller
 * shares one set of values after Init runs on any instance.
 */
using GorpMod.Modules;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;


namespace GorpMod.Enemies.Gorp.Content
{
    public class CharacterConfig
    {
        // Section listing
        public const string SectionBody = "Body";
        public const string SectionSkills = "Skills";
        public const string SectionMisc = "Misc";
        public const string SectionDebug = "Debug";

        // config entries
        public static BepInEx.Configuration.ConfigEntry<bool> Debug;

        [Configure(SectionDebug, 10, max = 30)]
        public static ConfigEntry<int> HealthThresholds;

        [Configure(SectionDebug, 1.3f, max = 30)]
        public static ConfigEntry<float> Size_MinHealth;
        [Configure(SectionDebug, 2.25f, max = 30)]
        public static ConfigEntry<float> Size_MaxHealth;

        [Configure(SectionMisc, 2.1f, max = 100, name = "Max Absorption Health/Size", description = "The multiplier of starting max health that gorp is allowed to absorb")]
        public static ConfigEntry<float> MaxAbsorbtionSize;

        [Configure(SectionMisc, 5f, max = 30, name = "Low Health Move Speed Gain", description = "How much move speed it gains as its health gets lower.")]
        public static ConfigEntry<float> AdditionalMoveSpeed_MinHealth;

        [Configure(SectionMisc, 3f, max = 30)]
        public static ConfigEntry<float> EarScale;


        [Configure(SectionDebug, 7f, max = 30)]
        public static ConfigEntry<float> MonchDistance_MinHealth;
        [Configure(SectionDebug, 16f, max = 30)]
        public static ConfigEntry<float> MonchDistance_MaxHealth;
        
        [Configure(SectionDebug, 0.3f, max = 1.0f)]
        public static ConfigEntry<float> MonchInterval;

        [Configure(SectionMisc, 5, max = 30, description = "How many gips are spawned when it dies")]
        public static ConfigEntry<int> DeathGips;

        [Configure(SectionDebug, 0.3f, name = "Spike State Repeat Interval")]
        public static ConfigEntry<float> SpikeStateRepeatInterval;

        [Configure(SectionDebug, 3)]
        public static ConfigEntry<int> SpikeStateRepeats;
        /// <summary>
        /// This is an integer entry, so the coefficient moves only in whole steps such as 2 or 3,
        /// never 2.5.
        /// </summary>
        [Configure(SectionSkills, 3, description = "damage coefficient. ex: 2 = 200% damage")]
        public static ConfigEntry<int> SpikeStateDamage;

        [Configure(SectionDebug, .5f)]
        public static ConfigEntry<float> Mortar_baseDuration;

        [Configure(SectionDebug, 1f)]
        public static ConfigEntry<float> Mortar_minimumTime;

        [Configure(SectionDebug, 40f, max = 500)]
        public static ConfigEntry<float> Mortar_projectileHorizontalSpeed;


        [Configure(SectionDebug, 4f)]
        public static ConfigEntry<float> Mortar_animationTimeMulti;

        [Configure(SectionDebug, 50f, max = 500, description = "unused attack")]
        public static ConfigEntry<float> Bound_HorizontalSpeedMultiplier;
        [Configure(SectionDebug, .5f, max = 2, description = "unused attack. 1 is perfect distance, 0 is none, 2 is twice the distance etc")]
        public static ConfigEntry<float> Bound_predictionTime;

        /// <summary>
        /// The default and the allowed minimum are both -1.
        /// </summary>
        [Configure(SectionMisc, -1, min = -1, name = "Minimum Stage Clear Count", description = "Number of stages that must be completed before this boss can spawn")]
        public static ConfigEntry<int> minimumStageCount;


        [Configure(SectionMisc, 600, name = "Spawn Credits Cost", description = "How many director credits does this boss cost to spawn")]
        public static ConfigEntry<int> spawnCost;

        /// <summary>
        /// Init fills this list and nothing clears it, so a second Init call appends a second copy
        /// of every stage.
        /// </summary>
        public static List<StageSpawnInfo> StageList = new List<StageSpawnInfo>();

        /// <summary>
        /// Pairs a stage name with a minimum stage count, both fixed at construction and exposed
        /// only through getters.
        /// </summary>
        public class StageSpawnInfo
        {
            private string stageName;
            private int minStages;

            public StageSpawnInfo(string stageName, int minStages)
            {
                this.stageName = stageName;
                this.minStages = minStages;
            }

            public string GetStageName()
            {
                return this.stageName;
            }
            public int GetMinStages()
            {
                return this.minStages;
            }
        }

        public void Init()
        {
            // Debug is bound by hand because its value decides whether the Debug section is
            // disabled before the attributed entries are processed.
            Debug = GorpPlugin.instance.Config.Bind(SectionDebug, SectionDebug, false, "Enables development configs and logs");

            if (!Debug.Value)
            {
                Modules.Config.DisableSection(SectionDebug);
            }

            // requires debug section to work
            Modules.Config.InitConfigAttributes(GetType());

            // Removes spaces and splits string into array
            var stageNames = Modules.Config.BindAndOptions(SectionMisc, "Stage Spawn List", "lakes, lakesnight, dampcavesimple, rootjungle, skymeadow", "What stages the boss will show up on. Add a '- loop' after the stagename to make it only spawn after looping. List of stage names can be found at https://github.com/risk-of-thunder/R2Wiki/wiki/Mod-Creation_Developer-Reference_Scene-Names");
            // For example, "lakes, skymeadow - loop" becomes "lakes,skymeadow-loop". Whitespace
            // inside a name is removed as well.
            string stageNamesRaw = new string(stageNames.Value.ToCharArray().Where(c => !char.IsWhiteSpace(c)).ToArray());
            // A trailing or doubled comma produces an empty string here, and it is still added as
            // a stage with an empty name.
            string[] stageNamesList = stageNamesRaw.Split(',');
            foreach (string stageNameStatus in stageNamesList)
            {
                // Any text after a dash counts. "skymeadow-loop" and even "skymeadow-" both split
                // into two parts and give minStages 5, because the text after the dash is never
                // compared.
                string[] stageNameStatusList = stageNameStatus.Split('-');
                string stageName = stageNameStatusList[0];
                int minStages = 0;
                if (stageNameStatusList.Length > 1) minStages = 5;

                // Adds stage name and min stage value to a list
                StageList.Add(new StageSpawnInfo(stageName, minStages));

            }
        }

    }
}
