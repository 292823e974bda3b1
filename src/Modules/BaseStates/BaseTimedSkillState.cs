/*
 * Provides a base skill state that scales a base duration by attack speed and opens a cast window
 * between two fractions of that duration. On each physics tick, FixedUpdate calls
 * OnCastFixedUpdate while the window is open, OnCastEnter once on the first open tick, and
 * OnCastExit once when the window closes. Update follows the last tick's isFiring flag to call
 * OnCastUpdate. Once fixedAge passes the duration, SetNextState returns to the main state unless a
 * subclass overrides it.
 */
using EntityStates;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace GorpMod.Modules.BaseStates
{
    public abstract class BaseTimedSkillState : BaseSkillState
    {
        public abstract float TimedBaseDuration { get; }
        public abstract float TimedBaseCastStartPercentTime { get; }
        public virtual float TimedBaseCastEndPercentTime { get => 1.0f; }

        protected float duration;
        protected float castStartTime;
        protected float castEndTime;

        protected bool hasFired;
        protected bool isFiring;
        protected bool hasExited;

        public override void OnEnter()
        {
            base.OnEnter();

            InitDurationValues();
        }

        protected virtual void InitDurationValues()
        {
            // For example, ExampleTimedSkillState at attack speed 1.5 gives a duration of 1.0, a
            // cast start of 0.2 and a cast end of 0.9 seconds of fixedAge. An override must set
            // all three fields, because FixedUpdate reads them every tick.
            duration = TimedBaseDuration / attackSpeedStat;
            castStartTime = TimedBaseCastStartPercentTime * duration;
            castEndTime = TimedBaseCastEndPercentTime * duration;
        }

        protected virtual void OnCastEnter()
        {

        }

        protected virtual void OnCastFixedUpdate()
        {

        }

        protected virtual void OnCastUpdate()
        {

        }

        protected virtual void OnCastExit()
        {

        }

        // runs at a fixed interval. good for attacks because its frame invariant
        public override void FixedUpdate()
        {
            base.FixedUpdate();

            bool castStarted = fixedAge >= castStartTime;
            bool castEnded = fixedAge >= castEndTime;

            // This is cleared on every tick, so Update sees true only on frames that follow a tick
            // inside the window.
            isFiring = false;

            // The second branch catches a window that was skipped, such as a start equal to the
            // end or a tick landing past castEndTime, so the cast still fires once.
            if (!castEnded && castStarted || castEnded && castStarted && !hasFired)
            {
                isFiring = true;
                OnCastFixedUpdate();

                // OnCastEnter runs after the first OnCastFixedUpdate, so that first fixed update
                // cannot rely on setup done in OnCastEnter.
                if (!hasFired)
                {
                    OnCastEnter();
                    hasFired = true;
                }
            }

            // With the default end fraction of 1, this fires on the tick where fixedAge reaches
            // the duration.
            if (castEnded && !hasExited)
            {
                hasExited = true;
                OnCastExit();
            }

            // The test is strictly greater, and it comes after the exit check, so OnCastExit
            // always runs before or on the same tick as the transition.
            if (fixedAge > duration)
            {
                SetNextState();
            }
        }

        protected virtual void SetNextState()
        {
            outer.SetNextStateToMain();
        }

        public override void Update()
        {
            base.Update();

            if (isFiring)
            {
                OnCastUpdate();
            }
        }
    }

    public class ExampleTimedSkillState : BaseTimedSkillState
    {
        public override float TimedBaseDuration { get => 1.5f; }
        public override float TimedBaseCastStartPercentTime { get => 0.2f; }
        public override float TimedBaseCastEndPercentTime { get => 0.9f; }

        protected override void OnCastEnter()
        {
            // spawn projectiles here
        }
        protected override void OnCastFixedUpdate()
        {
            // for attacks
        }
        protected override void OnCastExit()
        {
            // kill projectiles here
        }
    }

    /// <summary>
    /// There is no end fraction override, so the window runs from 20% of the duration to its end,
    /// for example 0.3 to 1.5 seconds at attack speed 1.
    /// </summary>
    public class ExampleDelayedSkillState : BaseTimedSkillState
    {
        public override float TimedBaseDuration { get => 1.5f; }
        public override float TimedBaseCastStartPercentTime { get => 0.2f; }

        protected override void OnCastEnter()
        {
            // spawn nova and destroy trail particles
        }
    }
}
