/*
 * Declares an empty internal CharacterDots class with no fields or methods.
 */
using RoR2;
using KinematicCharacterController;
using UnityEngine;
using R2API;
using UnityEngine.AddressableAssets;
using RoR2.Skills;
using HG;
using RoR2.ContentManagement;
using GorpMod.Modules;

namespace GorpMod.Enemies.Gorp.Content
{
    internal class CharacterDots
    {
        
    }
}
