/*
 * Init creates the Gorp threshold buff, reusing the icon of the game's HiddenInvincibility buff,
 * tinted yellow, and keeps it in a static field.
 */
using BepInEx.Configuration;
using GorpMod.Modules;
using R2API;
using RoR2;
using UnityEngine;

namespace GorpMod.Enemies.Gorp.Content
{
    public static class CharacterBuffs
    {
        public static BuffDef GorpThresholdBuff;

        public static void Init(AssetBundle assetBundle)
        {
            GorpThresholdBuff= Modules.Content.CreateAndAddBuff("GorpBuff", LegacyResourcesAPI.Load<BuffDef>("BuffDefs/HiddenInvincibility").iconSprite, Color.yellow, true, false, true);
        }
    }
}
