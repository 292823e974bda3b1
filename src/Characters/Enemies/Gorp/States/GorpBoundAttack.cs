/*
 * A one-shot leap: it reuses the mortar state's timing and target tracking, but instead of
 * summoning, it launches the boss body toward where its target is predicted to be.
 */
using EntityStates;
using EntityStates.DefectiveUnit;
using GorpMod.Enemies.Gorp.Content;
using RoR2;
using System.Linq;
using UnityEngine;

namespace GorpMod.Characters.Enemies.Gorp.States
{
    public class GorpBoundAttack : GorpMortarAttack
    {
        protected override int firings
        {
            get
            {
                return 1;
            }
        }

        protected override void FireProjectile()
        {
            if (!this.trackedTarget)
            {
                return;
            }

            Vector3 toTarget = this.trackedTarget.position - base.transform.position;
            toTarget.y = 0f;
            float horizontalDistance = toTarget.magnitude;
            // Flight time is the horizontal distance divided by Bound_HorizontalSpeedMultiplier,
            // floored at the mortar's minimumTime. The predicted position is sampled at flightTime
            // scaled by Bound_predictionTime.
            float flightTime = Mathf.Max(GorpMortarAttack.minimumTime, horizontalDistance / CharacterConfig.Bound_HorizontalSpeedMultiplier);
            Vector3 target;
            if (!this.getTargetComponent.GetPredictionPosition(flightTime * CharacterConfig.Bound_predictionTime, out target))
            {
                target = this.trackedTarget.position;
            }
            Vector3 launchVelocity = Trajectory.CalculateInitialVelocityFromTime(base.transform.position, target, flightTime, Physics.gravity.y, DenialProjectile.minimumDistance, DenialProjectile.maximumDistance);
            // Ungrounding the motor before setting velocity lets the launch velocity lift the boss
            // off the ground.
            base.characterMotor.Motor.ForceUnground(0.1f);
            base.characterMotor.velocity = launchVelocity;
        }
    }
}
