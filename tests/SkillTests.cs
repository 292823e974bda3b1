/*
 * Drives the Gorp's skills through a simulated game. Each test spawns a Gorp, usually with an
 * enemy, then fires a skill slot or sets a state on the body's state machine. It advances
 * Simulation and checks the resulting state, animator, health, thrown projectiles or motor
 * velocity. GameTest supplies the spawning helpers, BodyMachine, Load and Simulation. The last
 * test uses a recording subclass of ExampleTimedSkillState to check when its cast hooks run at a
 * raised attack speed.
 */
using EntityStates;
using GorpMod.Characters.Enemies.Gorp.States;
using GorpMod.Modules.BaseStates;
using RoR2;
using RoR2.Projectile;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace GorpMod.Tests
{
    public class SkillTests : GameTest
    {
        [Fact]
        public void SpikeAttackRepeatsWithTheConfiguredDamage()
        {
            CharacterBody gorp = SpawnGorp(Vector3.zero);
            SpawnEnemy(new Vector3(30, 0, 0));
            Animator animator = gorp.GetComponent<ModelLocator>().modelTransform.GetComponent<Animator>();
            gorp.GetComponent<SkillLocator>().primary.ExecuteIfReady();
            // One fixed step lets the skill's state start, so its damage coefficient can be read.
            Simulation.Run(Time.fixedDeltaTime);
            Assert.Equal(3f, Assert.IsType<GorpSpikeAttack>(BodyMachine(gorp).state).damageCoefficient);

            Simulation.Run(3);
            // After 3 seconds the animator has played four times in all, and the last clip was
            // "SpikeAttack".
            Assert.Equal((4, "SpikeAttack"), (animator.playCount, animator.lastPlayed));
            Assert.IsType<Idle>(BodyMachine(gorp).state);
        }

        [Fact]
        public void MortarThrowsThreeGipsAtTheTargetAndPaysTheirHealth()
        {
            CharacterBody gorp = SpawnGorp(Vector3.zero);
            SpawnEnemy(new Vector3(30, 0, 0));
            Transform muzzle = gorp.GetComponent<ModelLocator>().modelTransform.GetComponent<ChildLocator>().FindChild("MortarMuzzle");
            float gipHealth = Load<GameObject>("RoR2/DLC1/Gup/GipBody.prefab").GetComponent<CharacterBody>().baseMaxHealth;
            gorp.GetComponent<SkillLocator>().secondary.ExecuteIfReady();
            List<float> damageTaken = new();
            float health = gorp.healthComponent.health;
            // Each step with a health drop adds one entry, so three equal entries mean three
            // separate payments in different steps, not one combined hit.
            for (int frame = 0; frame < 125; frame++)
            {
                Simulation.Run(Time.fixedDeltaTime);
                if (gorp.healthComponent.health < health)
                    damageTaken.Add(health - gorp.healthComponent.health);
                health = gorp.healthComponent.health;
            }

            Assert.Equal(new[] { gipHealth, gipHealth, gipHealth }, damageTaken);
            // Thrown from the muzzle towards the enemy in the 1 s minimum flight time, under 2.2 x gravity.
            Vector3 velocity = new Vector3(30, 0, 0) - muzzle.position - Physics.gravity * (0.5f * 2.2f);
            // Every thrown-object controller in the scene is collected, so a count of three also
            // rules out extra throws.
            ThrownObjectProjectileController[] throws = Object.FindObjectsOfType<ThrownObjectProjectileController>();
            Assert.Equal(3, throws.Length);
            Assert.All(throws, thrown =>
            {
                Assert.Equal(muzzle.position, thrown.transform.position);
                Assert.Equal("GipBody(Clone)", thrown.passenger.name);
                // The comparison is to 3 decimal places, which absorbs float error in the launch
                // calculation.
                Assert.Equal(velocity.magnitude, thrown.GetComponent<ProjectileController>().speed, 3);
            });
            Assert.IsType<Idle>(BodyMachine(gorp).state);
        }

        [Fact]
        public void MortarWithNoTargetEndsAtOnce()
        {
            CharacterBody gorp = SpawnGorp(Vector3.zero);
            // The body count is taken before firing, so the later check shows that no Gip was
            // spawned.
            int bodies = CharacterBody.readOnlyInstancesList.Count;
            gorp.GetComponent<SkillLocator>().secondary.ExecuteIfReady();
            // Two fixed steps are enough for the state to enter and finish when there is no
            // target.
            Simulation.Run(2 * Time.fixedDeltaTime);
            Assert.IsType<Idle>(BodyMachine(gorp).state);
            Simulation.Run(1);
            Assert.Equal(bodies, CharacterBody.readOnlyInstancesList.Count);
        }

        [Fact]
        public void BoundLeapsOntoThePredictedPosition()
        {
            CharacterBody gorp = SpawnGorp(Vector3.zero);
            CharacterBody enemy = SpawnEnemy(new Vector3(60, 0, 80));
            gorp.GetComponent<SkillLocator>().utility.ExecuteIfReady();
            Simulation.Run(0.6f);

            CharacterMotor motor = gorp.characterMotor;
            // The motor must be told to unground, or the leap velocity would be lost against the
            // floor.
            Assert.True(motor.Motor.mustUnground);
            // The flight time is 100 / 50 = 2 s. Landing is position + v·2 + g·(0.5·4), and the
            // enemy is stationary, so the predicted spot is where it stands.
            float flightTime = 100 / 50f;
            Vector3 landing = gorp.transform.position + motor.velocity * flightTime + Physics.gravity * (0.5f * flightTime * flightTime);
            Assert.True((landing - enemy.transform.position).magnitude < 0.01f);
            Simulation.Run(1);
            Assert.IsType<Idle>(BodyMachine(gorp).state);

            // Another peer's copy never tracks the target and leaves the leap to the authority.
            gorp.gameObject.AddComponent<NetworkIdentity>().hasAuthority = false;
            // Velocity is zeroed so that any nonzero value afterwards could only come from this
            // second leap.
            motor.velocity = Vector3.zero;
            BodyMachine(gorp).SetNextState(new GorpBoundAttack());
            Simulation.Run(0.6f);
            Assert.Equal(Vector3.zero, motor.velocity);
        }

        /// <summary>
        /// Logs each hook together with the state's fixedAge at the moment it is called.
        /// </summary>
        class RecordingState : ExampleTimedSkillState
        {
            public readonly List<(string call, float age)> calls = new();
            protected override void OnCastEnter() => calls.Add(("enter", fixedAge));
            protected override void OnCastFixedUpdate() => calls.Add(("fixed", fixedAge));
            protected override void OnCastExit() => calls.Add(("exit", fixedAge));
            public override void OnExit() => calls.Add(("end", fixedAge));
        }

        [Fact]
        public void TimedSkillStateRunsItsCastWindowByAttackSpeed()
        {
            CharacterBody gorp = SpawnGorp(Vector3.zero);
            gorp.attackSpeed = 1.5f;
            RecordingState state = new();
            BodyMachine(gorp).SetNextState(state);
            // 1.2 s covers the whole timed state, so the state machine is back in Idle by the end.
            Simulation.Run(1.2f);

            float[] At(string call) => state.calls.Where(c => c.call == call).Select(c => c.age).ToArray();
            // The upper bounds leave a little slack past each expected time, because hooks fire on
            // fixed-step boundaries.
            Assert.InRange(Assert.Single(At("enter")), 0.2f, 0.221f);
            Assert.InRange(Assert.Single(At("exit")), 0.9f, 0.921f);
            float[] window = At("fixed");
            // The first cast update runs in the same step as the cast enter.
            Assert.Equal(At("enter")[0], window[0]);
            // The updates must be contiguous, each one fixed step after the last, with no gaps
            // inside the window.
            Assert.Equal(Enumerable.Range(0, window.Length).Select(i => window[0] + i * Time.fixedDeltaTime), window, new FloatComparer());
            // The step after the last update is when the cast exits.
            Assert.InRange(window.Last() + Time.fixedDeltaTime, 0.9f, 0.921f);
            Assert.InRange(Assert.Single(At("end")), 1.0f, 1.021f);
            Assert.IsType<Idle>(BodyMachine(gorp).state);
        }

        class FloatComparer : IEqualityComparer<float>
        {
            public bool Equals(float a, float b) => System.Math.Abs(a - b) < 1e-3f;
            /// <summary>
            /// A constant hash sends every pair to Equals, since tolerance-based equality cannot
            /// give consistent hashes.
            /// </summary>
            public int GetHashCode(float value) => 0;
        }
    }
}
