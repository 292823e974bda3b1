/*
 * Exposes a settable ITracker reference on the implementing object.
 */
using RoR2;

namespace GorpMod.Modules.Components
{
    public interface IDependentTracker
    {
        ITracker dependentTracker { get; set; }
    }

    
}
