/*
 * Contract for anything that can report a current target hurtbox.
 */
using RoR2;

namespace GorpMod.Modules.Components
{
    public interface ITracker
    {
        HurtBox GetTrackingTarget();
    }


}
