/*
 * Holds the game's gip master prefab and gip spawn card, requested through Asset.LoadAssetAsync
 * when Init runs.
 */
using Assets.RoR2.Scripts.Platform;
using GorpMod.Modules;
using R2API;
using RoR2;
using GameAssetPathsBetter = RoR2BepInExPack.GameAssetPathsBetter;
using UnityEngine;

namespace GorpMod.Enemies.Gorp.Content
{
    public static class CharacterAssets
    {
        public static GameObject GipMaster;
        public static CharacterSpawnCard GipSpawnCard;

        public static void Init()
        {
            // Each field is assigned only inside its callback, so it stays null until that
            // callback has run.
            Asset.LoadAssetAsync<GameObject>(GameAssetPathsBetter.RoR2_DLC1_Gup.GipMaster_prefab, (gipMaster) => GipMaster = gipMaster);
            Asset.LoadAssetAsync<CharacterSpawnCard>(GameAssetPathsBetter.RoR2_DLC1_Gup.cscGipBody_asset, (gipSpawnCard) => GipSpawnCard = gipSpawnCard);
        }
    }
}
