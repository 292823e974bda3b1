/*
 * A split death that spawns DeathGips Gips using the Gip spawn card.
 */
using EntityStates.Gup;
using GorpMod.Enemies.Gorp.Content;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace GorpMod.Characters.Enemies.Gorp.States
{
    public class GorpSplitDeath : BaseSplitDeath
    {
        public override void OnEnter()
        {
            characterSpawnCard = CharacterAssets.GipSpawnCard;
            spawnCount = CharacterConfig.DeathGips;

            deathDelay = 0.1f;
            moneyMultiplier = 0;

            // The fields are set first so that the base death logic reads them.
            base.OnEnter();
        }
    }
}
