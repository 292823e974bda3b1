/*
 * Extends the Gup spike state by replaying its animation up to SpikeStateRepeats extra times.
 */
using EntityStates;
using EntityStates.Gup;
using GorpMod.Enemies.Gorp.Content;
using RoR2;
using UnityEngine.Networking;

namespace GorpMod.Characters.Enemies.Gorp.States
{
    public class GorpSpikeAttack : GupSpikesState
    {
        int repeats = CharacterConfig.SpikeStateRepeats;

        public override void OnEnter()
        {
            base.OnEnter();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // Each time more than SpikeStateRepeatInterval seconds pass, fixedAge is reset, the
            // remaining count drops by one, and the animation plays again.
            if (repeats > 0 && base.fixedAge > CharacterConfig.SpikeStateRepeatInterval)
            {
                base.fixedAge = 0;
                repeats--;
                this.PlayAnimation();
            }
        }
    }
}
