/*
 * Drives a spawned boss through fights in the shared game world and checks what follows. Health
 * thresholds change buff stacks, armature scale and move speed together. Eating nearby Gup bodies
 * raises health and BoostHp items up to a cap. Ear bones get their scale back after each step, and
 * death splits the body into five Gip bodies. Each test spawns through the GameTest helpers and
 * advances time with Simulation.Run so components update. It relies on GameTest.Dispose clearing
 * the world between tests.
 */
using EntityStates.Gup;
using GorpMod.Characters.Enemies.Gorp.Comopnents;
using GorpMod.Characters.Enemies.Gorp.States;
using GorpMod.Enemies.Gorp.Content;
using RoR2;
using System.Linq;
using UnityEngine;
using Xunit;

namespace GorpMod.Tests
{
    public class FightTests : GameTest
    {
        /// <summary>
        /// The armature child is what gets scaled, so scale checks read its localScale.x rather
        /// than the body's own transform.
        /// </summary>
        static Transform Armature(CharacterBody body) => body.GetComponent<ModelLocator>().modelTransform.Find("mdlGupArmature");
        static int Stacks(CharacterBody body) => body.GetBuffCount(CharacterBuffs.GorpThresholdBuff);

        [Fact]
        public void HealthThresholdsSetBuffsSizeAndSpeed()
        {
            CharacterBody gorp = SpawnGorp(Vector3.zero);
            // At full health the body starts with 9 stacks, a 2.155 armature scale and 8.5 move
            // speed, against a base speed of 8.
            Assert.Equal(9, Stacks(gorp));
            Assert.Equal(2.155f, Armature(gorp).localScale.x, 3);
            Assert.Equal(8.5f, gorp.moveSpeed, 3);

            // 1250 is half the 2500 base health. Across that drop the stack count falls by 4, the
            // scale by 0.38, and the speed rises by 2.
            gorp.healthComponent.TakeDamage(new DamageInfo { damage = 1250 });
            Assert.Equal(5, Stacks(gorp));
            Assert.Equal(1.775f, Armature(gorp).localScale.x, 3);
            Assert.Equal(10.5f, gorp.moveSpeed, 3);
        }

        [Fact]
        public void GorpEatsKinUntilTheAbsorbCap()
        {
            CharacterBody gorp = SpawnGorp(Vector3.zero);
            GameObject gupMaster = Load<GameObject>("RoR2/DLC1/Gup/GupMaster.prefab");
            // Counted before the Gup spawns, so that once it is eaten an equal count shows no body
            // took its place.
            int bodies = CharacterBody.readOnlyInstancesList.Count;
            CharacterBody gup = Spawn(gupMaster, new Vector3(5, 0, 0));
            // Fetched while the Gup still exists, since its state is read after the body is gone.
            EntityStateMachine gupMachine = BodyMachine(gup);
            Simulation.Run(0.4f);

            // Unity objects compare false once destroyed, so this proves the Gup body was removed.
            Assert.False(gup);
            Assert.IsType<GipDeath>(gupMachine.state);
            Assert.Equal(bodies, CharacterBody.readOnlyInstancesList.Count);
            Assert.Equal(4, gorp.inventory.GetItemCount(RoR2Content.Items.BoostHp));
            // Four BoostHp items go with full health rising from 2500 to 3500, and the meal also
            // fills current health up to it.
            Assert.Equal((3500f, 3500f), (gorp.healthComponent.fullHealth, gorp.healthComponent.health));
            Assert.True(Stacks(gorp) > 10);
            Assert.True(Armature(gorp).localScale.x > 2.25f);

            Spawn(gupMaster, new Vector3(0, 0, 5));
            Simulation.Run(0.4f);
            // With the 8 items of the final check, 4500 works out to 250 per item over the 2500
            // base.
            Assert.Equal(4500f, gorp.healthComponent.health);

            // 4500 + 1000 would pass 2.1 x 2500: this one is left alive.
            CharacterBody spared = Spawn(gupMaster, new Vector3(-5, 0, 0));
            Simulation.Run(0.4f);
            // Both checks are needed: a destroyed body compares false, and a live object could
            // still hold a dead health component.
            Assert.True(spared && spared.healthComponent.alive);
            Assert.Equal(4500f, gorp.healthComponent.health);

            // Once hurt, it eats the spared one: healing below its max health neither gives nor takes stacks.
            gorp.healthComponent.TakeDamage(new DamageInfo { damage = 2000 });
            // 4500 - 2000 leaves 2500, and the meal adds 1000 to reach 3500. That is still under
            // the 4500 full health, so BoostHp stays at 8.
            Simulation.Run(0.4f);
            Assert.False(spared);
            Assert.Equal((8, 4500f, 3500f), (gorp.inventory.GetItemCount(RoR2Content.Items.BoostHp), gorp.healthComponent.fullHealth, gorp.healthComponent.health));
        }

        [Fact]
        public void EarsKeepTheirScaleEveryFrame()
        {
            CharacterBody gorp = SpawnGorp(Vector3.zero);
            Transform head = Armature(gorp).Find("ROOT/mainBody.1/mainBody.2/mainBody.3/mainBody.4");
            Transform[] ears = { head.Find("Ear.L"), head.Find("Ear.R") };
            // Ears are shrunk to 0.5 so a return to 3 after one fixed step is visible. LoadTests
            // checks that both ears carry a FunnyScale component.
            foreach (Transform ear in ears)
                ear.localScale = Vector3.one * 0.5f;
            Simulation.Run(Time.fixedDeltaTime);
            Assert.All(ears, ear => Assert.Equal(Vector3.one * 3, ear.localScale));
        }

        [Fact]
        public void DeathSplitsIntoGips()
        {
            Vector3 position = new Vector3(10, 0, 3);
            CharacterBody gorp = SpawnGorp(position);
            EntityStateMachine machine = BodyMachine(gorp);
            // 1e6 damage far exceeds any health reached here, so the body dies at once, and after
            // one fixed step its machine is in GorpSplitDeath.
            gorp.healthComponent.TakeDamage(new DamageInfo { damage = 1e6f });
            Simulation.Run(Time.fixedDeltaTime);
            Assert.IsType<GorpSplitDeath>(machine.state);

            // The extra 0.1 s lets the split finish. Gips are then counted among all live bodies,
            // which only works because Dispose removed those of earlier tests.
            Simulation.Run(0.1f);
            BodyIndex gip = BodyCatalog.FindBodyIndex("GipBody");
            CharacterBody[] gips = CharacterBody.readOnlyInstancesList.Where(b => b.bodyIndex == gip).ToArray();
            Assert.Equal(5, gips.Length);
            // Vector3 equality here is exact, so every Gip must appear at the death position
            // itself and on the Monster team.
            Assert.All(gips, g => Assert.Equal((position, TeamIndex.Monster), (g.transform.position, g.teamComponent.teamIndex)));
            Assert.False(gorp);
        }

        [Fact]
        public void SyncItemCountGivesOrRemovesToTheDesiredCount()
        {
            // A bare Inventory on a fresh object keeps this check apart from any spawned body.
            Inventory inventory = new GameObject("Inventory").AddComponent<Inventory>();
            ItemDef item = RoR2Content.Items.BoostHp;
            inventory.GiveItemPermanent(item, 2);
            // The third argument is the current count and the fourth is the target. Both calls
            // pass the true current count, going up from 2 to 5 and then down from 5 to 2.
            GorpController.SyncItemCount(inventory, item, 2, 5);
            Assert.Equal(5, inventory.GetItemCount(item));
            GorpController.SyncItemCount(inventory, item, 5, 2);
            Assert.Equal(2, inventory.GetItemCount(item));
        }
    }
}
