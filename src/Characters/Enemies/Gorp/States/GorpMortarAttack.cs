/*
 * The mortar skill state. It locks a target through TargetingAndPredictionController, then fires a
 * set number of volleys, each one duration apart. On the server each volley summons a Gip at the
 * MortarMuzzle child. When the Gip's body starts, it rides a thrown projectile along a ballistic
 * arc toward the target's predicted position, and the boss loses health equal to that Gip's
 * health. Losing the target, or finishing all volleys, returns the state machine to its main
 * state. Subclasses change the volley count and what a volley does.
 */
using EntityStates;
using System;
using System.Linq;
using EntityStates.DefectiveUnit;
using EntityStates.Poltergeist;
using GorpMod.Enemies.Gorp.Content;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace GorpMod.Characters.Enemies.Gorp.States
{
    public class GorpMortarAttack : BaseSkillState
    {
        protected float duration;
        /// <summary>
        /// Set only on the authority, from StartPredictTarget. It becomes null through
        /// OnTargetLost, and every firing path returns early while it is null.
        /// </summary>
        protected Transform trackedTarget;
        private Transform muzzleTransform;
        protected TargetingAndPredictionController getTargetComponent;

        public static float baseDuration
        {
            get
            {
                return CharacterConfig.Mortar_baseDuration;
            }
        }

        public static float minimumTime
        {
            get
            {
                return CharacterConfig.Mortar_minimumTime;
            }
        }

        public static float projectileHorizontalSpeed
        {
            get
            {
                return CharacterConfig.Mortar_projectileHorizontalSpeed;
            }
        }

        public static float animationTimeMulti
        {
            get
            {
                return CharacterConfig.Mortar_animationTimeMulti;
            }
        }

        protected virtual int firings
        {
            get
            {
                return 3;
            }
        }

        public override void OnEnter()
        {
            base.OnEnter();
            this.getTargetComponent = base.GetComponent<TargetingAndPredictionController>();
            // Higher attack speed shortens the wait before each volley. For example, baseDuration
            // 2 at attack speed 1.5 gives about 1.33 seconds.
            this.duration = baseDuration / this.attackSpeedStat;
            if (this.getTargetComponent && base.isAuthority)
            {
                this.trackedTarget = this.getTargetComponent.StartPredictTarget(new Action(this.OnTargetLost));
            }
            this.muzzleTransform = base.FindModelChild("MortarMuzzle");
            this.PlayTheOneAnimationWeGot();
        }

        private void PlayTheOneAnimationWeGot()
        {
            // The spike animation stands in for the mortar and is replayed on each volley.
            base.PlayAnimation("Body", "SpikeAttack", "SpikeAttack.playbackRate", this.duration * animationTimeMulti, 0f);
        }

        /// <summary>
        /// Passed to StartPredictTarget as a callback. Clearing trackedTarget also stops any Gip
        /// body that starts later from being thrown.
        /// </summary>
        private void OnTargetLost()
        {
            this.trackedTarget = null;
            if (base.isAuthority)
            {
                this.outer.SetNextStateToMain();
            }
        }

        /// <summary>
        /// With firings = 3, volleys go out at one, two and three durations. At four durations the
        /// fired count is no longer below 3, so the authority exits. The state therefore lasts
        /// about four durations.
        /// </summary>
        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (!this.trackedTarget && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
            }
            else if (base.fixedAge >= this.duration)
            {
                if (fired < this.firings)
                {
                    fired++;
                    // Resetting fixedAge makes each later volley wait a full duration from the
                    // previous one.
                    base.fixedAge = 0f;
                    FireProjectile();
                }
                else
                {
                    if (base.isAuthority)
                    {
                        this.outer.SetNextStateToMain();
                    }
                }

            }
        }

        protected virtual void FireProjectile()
        {
            if (!this.trackedTarget)
            {
                return;
            }

            this.PlayTheOneAnimationWeGot();

            // Summoning happens only on the server. The thrown-passenger step is deferred to
            // onBodyStart, because the Gip's body does not exist yet when Perform returns.
            if (NetworkServer.active)
            {
                MasterSummon summon = new ()
                {
                    masterPrefab = CharacterAssets.GipMaster,
                    position = muzzleTransform.position,
                    rotation = base.transform.rotation,
                    summonerBodyObject = null,
                    teamIndexOverride = base.teamComponent.teamIndex,
                    ignoreTeamMemberLimit = true,
                    propogateMinionOwnership = false,
                    loadout = null,
                    inventoryToCopy = null,
                    inventoryItemCopyFilter = Inventory.defaultItemCopyFilterDelegate,
                    inventorySetupCallback = null,
                    preSpawnSetupCallback = null,
                    useAmbientLevel = true
                };
                CharacterMaster gipMaster = summon.Perform();
                gipMaster.onBodyStart += this.CharacterMaster_onBodyStart;
            }
        }

        /// <summary>
        /// Launches the spawned offspring at the predicted target as a thrown passenger. The boss
        /// then takes damage equal to the offspring's health, so each launch costs the boss health.
        /// With the target lost by then, the offspring stays where it spawned.
        /// </summary>
        private void CharacterMaster_onBodyStart(CharacterBody spawnedBody)
        {
            if (!this.trackedTarget)
            {
                return;
            }

            Vector3 toTarget = this.trackedTarget.position - muzzleTransform.position;
            toTarget.y = 0f;
            float horizontalDistance = toTarget.magnitude;
            float flightTime = Mathf.Max(minimumTime, horizontalDistance / projectileHorizontalSpeed);
            Vector3 target;
            if (!this.getTargetComponent.GetPredictionPosition(flightTime, out target))
            {
                target = this.trackedTarget.position;
            }
            // The arc is solved for 2.2 times scene gravity. The flight time is the horizontal
            // distance divided by projectileHorizontalSpeed, floored at minimumTime; for example,
            // a target 40 units away at speed 20 gives 2 seconds.
            Vector3 launchVelocity = Trajectory.CalculateInitialVelocityFromTime(muzzleTransform.position, target, flightTime, Physics.gravity.y * 2.2f, DenialProjectile.minimumDistance, DenialProjectile.maximumDistance);
            FireProjectileInfo fireProjectileInfo = new()
            {
                projectilePrefab = EntityStates.Poltergeist.DeathState.throwPrefab,
                owner = base.gameObject,
                position = muzzleTransform.position,
                rotation = Util.QuaternionSafeLookRotation(launchVelocity.normalized),
                damage = DenialProjectile.damageCoefficient * this.damageStat,
                crit = base.RollCrit(),
                speedOverride = launchVelocity.magnitude,
                useSpeedOverride = true
            };
            ThrownObjectProjectileController component = ProjectileManager.instance.FireProjectileImmediateServer(fireProjectileInfo).GetComponent<ThrownObjectProjectileController>();
            if (component != null)
            {
                // The spawned Gip becomes the projectile's passenger and travels with it.
                component.SetPassengerServer(spawnedBody.gameObject);
            }
            if (component == null)
            {
                return;
            }
            component.DisableCollision(0.1f);
            DamageInfo damageInfo = new()
            {
                damage = spawnedBody.healthComponent.health,      
            };
            // This damage has only its amount set, equal to the Gip's current health at body
            // start.
            base.healthComponent.TakeDamage(damageInfo);
        }

        /// <summary>
        /// Counts volleys started in this state instance. It is compared with firings.
        /// </summary>
        private int fired = 0;
    }
}
