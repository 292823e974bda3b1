/*
 * Settable companion UI object plus a flag allowing its updates.
 */
namespace GorpMod.Modules.UI
{
    #region Interfaces
    public interface IHasCompanionUI<T>
    {
        bool allowUIUpdate { get; set; }
        T CompanionUI { get; set; }
    }
    #endregion


}
