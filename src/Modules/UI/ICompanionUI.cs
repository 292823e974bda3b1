using RoR2;
using RoR2.UI;
using UnityEngine;

namespace GorpMod.Modules.UI
{
    /// <summary>
    /// Per-body piece of the companion HUD, driven by the owning body through these callbacks.
    /// </summary>
    public interface ICompanionUI<T>
    {
        #region Methods

        /// <summary>
        /// Called at start of StageCompanionInfoController.Start, when the companionUI is being created for a new character.
        /// </summary>
        void OnInitialize(T hasUIComponent, HUD hud);

        void OnUIUpdate();
        void OnBodyUnFocused();

        void OnBodyLost();
        #endregion
    }

}
