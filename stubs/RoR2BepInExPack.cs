// Stand-in of RoR2BepInExPack's GameAssetPathsBetter: the game's asset addresses that the mod names.
namespace RoR2BepInExPack.GameAssetPathsBetter
{
    public static class RoR2_Base_Common
    {
        public const string ccpStandardHuge_asset = "RoR2/Base/Common/ccpStandardHuge.asset";
    }

    public static class RoR2_DLC1_Gup
    {
        public const string GipMaster_prefab = "RoR2/DLC1/Gup/GipMaster.prefab";
        public const string cscGipBody_asset = "RoR2/DLC1/Gup/cscGipBody.asset";
        public const string EntityStates_Gup_GupSpikesState_asset = "RoR2/DLC1/Gup/EntityStates.Gup.GupSpikesState.asset";
    }
}
