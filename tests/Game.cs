/*
 * Sets up one shared game session for all tests. The fixture writes a config file into a fresh
 * temporary folder, then adds the plug-in so it loads with those edits. GameTest gives each test
 * helpers to spawn bodies, load assets and find state machines. Tests in the "Game" collection
 * share the fixture and run one at a time. Each test's Dispose destroys every root object except
 * the plug-in's, so the next test starts from a clear scene.
 */
using BepInEx;
using GorpMod;
using R2API;
using RoR2;
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GorpMod.Tests
{
    /// <summary>
    /// Loads the plug-in once, as BepInEx does, over a config file edited beforehand.
    /// </summary>
    public class GameFixture
    {
        public GameFixture()
        {
            // A new GUID folder for each run keeps config files from earlier runs from being read.
            Paths.ConfigPath = Path.Combine(Path.GetTempPath(), "GorpModTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Paths.ConfigPath);
            // The file is written before the plug-in exists, so its first load reads these values.
            // They are the credit cost and stage list, a Debug value meant to be ignored, and the
            // Tuning and Hidden entries used by LoadTests.
            File.WriteAllText(Path.Combine(Paths.ConfigPath, "com.Midenor.GorpMod.cfg"),
                "[Misc]\nSpawn Credits Cost = 450\nStage Spawn List = lakes, skymeadow - loop\n[Debug]\nMonchInterval = 0.9\n[Tuning]\nReach = 4\n[Hidden]\nSecret = 7\n");
            // The plug-in is added as a component, then one fixed step lets its startup code run
            // before any test.
            new GameObject("BepInEx_Manager").AddComponent<GorpPlugin>();
            Simulation.Run(Time.fixedDeltaTime);
        }
    }

    /// <summary>
    /// Binds GameFixture to the "Game" collection, so xUnit creates it once for every test class
    /// marked with that collection.
    /// </summary>
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }

    /// <summary>
    /// What a test does as the game: spawn, load, and clear what it spawned.
    /// </summary>
    [Collection("Game")]
    public abstract class GameTest : IDisposable
    {
        /// <summary>
        /// The first card the plug-in registered for "lakes"; LoadTests checks it is the only one
        /// there.
        /// </summary>
        protected static SpawnCard GorpCard => DirectorAPI.stageCards["lakes"][0].Card.spawnCard;

        /// <summary>
        /// WaitForCompletion blocks until the asset is loaded, so tests can use it at once.
        /// </summary>
        protected static T Load<T>(string key) => Addressables.LoadAssetAsync<T>(key).WaitForCompletion();

        protected static CharacterBody Spawn(GameObject masterPrefab, Vector3 position)
        {
            // The master joins the Monster team and its body is fetched at once. The fixed step
            // after it lets the body's startup run before callers inspect it.
            CharacterBody body = new MasterSummon { masterPrefab = masterPrefab, position = position, teamIndexOverride = TeamIndex.Monster }.Perform().GetBody();
            Simulation.Run(Time.fixedDeltaTime);
            return body;
        }

        protected static CharacterBody SpawnGorp(Vector3 position) => Spawn(GorpCard.prefab, position);

        /// <summary>
        /// A plain body on the player team, not taken for a blob.
        /// </summary>
        protected static CharacterBody SpawnEnemy(Vector3 position)
        {
            GameObject enemy = new GameObject("Enemy");
            enemy.transform.position = position;
            enemy.AddComponent<HealthComponent>();
            enemy.AddComponent<TeamComponent>().teamIndex = TeamIndex.Player;
            CharacterBody body = enemy.AddComponent<CharacterBody>();
            body.baseMaxHealth = 100;
            // RecalculateStats carries baseMaxHealth into the body's computed stats.
            body.RecalculateStats();
            return body;
        }

        protected static EntityStateMachine BodyMachine(CharacterBody body) => EntityStateMachine.FindByCustomName(body.gameObject, "Body");

        public void Dispose()
        {
            // The plug-in object is kept so its registrations last across tests. Destroy takes
            // effect only at frame end, hence the fixed step after it.
            foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => !t.parent && !t.GetComponent<GorpPlugin>()))
                UnityEngine.Object.Destroy(root.gameObject);
            Simulation.Run(Time.fixedDeltaTime);
        }
    }
}
