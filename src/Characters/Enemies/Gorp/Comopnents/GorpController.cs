/*
 * Sizes a gup's model and its buff stacks by its health relative to its starting maximum, and lets
 * it absorb other gups nearby. Health is split into equal bands. After damage, healing or
 * absorbing, the server recomputes the band, matches a buff's stack count to it and sends the band
 * to clients, which rescale the armature from it. On a timer, the server merges in nearby gups
 * unless the combined health would pass a configured multiple of starting health.
 */
using GorpMod.Enemies.Gorp;
using GorpMod.Enemies.Gorp.Content;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace GorpMod.Characters.Enemies.Gorp.Comopnents
{
    public class GorpController : NetworkBehaviour, IOnTakeDamageServerReceiver
    {
        Transform _armatureTransform;
        CharacterBody _body;
        /// <summary>
        /// Health band index. It starts at 0 and can rise past Thresholds once absorbing lifts
        /// health above startHealth.
        /// </summary>
        int currentThreshold;
        float _monchTimer;
        /// <summary>
        /// Full combined health captured in Start. Every health fraction, BoostHp step and absorb
        /// cap is measured against it, and later gains in max health do not move it.
        /// </summary>
        float startHealth;

        int Thresholds => CharacterConfig.HealthThresholds;
        float monchInterval => CharacterConfig.MonchInterval;

        float currentHealthFraction => _body.healthComponent.combinedHealth / startHealth;
        void Start()
        {
            _armatureTransform = GetComponent<ModelLocator>().modelTransform.Find("mdlGupArmature");
            _body = GetComponent<CharacterBody>();
            startHealth = _body.healthComponent.fullCombinedHealth;

            if (NetworkServer.active)
            {
                HealthComponent.onCharacterHealServer += HealthComponent_onCharacterHealServer;
                CheckCurrentHealthThresholdServer();
            }
            // Every instance, server or client, starts at the full-health band's scale (band
            // Thresholds - 1) before any RPC arrives.
            UpdateScaleInternal(Thresholds - 1);            
        }

        void OnDestroy()
        {
            // The heal event is static, so the handler must be released here; removing a handler
            // that was never added, as on clients, does nothing.
            HealthComponent.onCharacterHealServer -= HealthComponent_onCharacterHealServer;
        }

        private void HealthComponent_onCharacterHealServer(HealthComponent healthComponent, float amount, ProcChainMask procChainMask)
        {
            // The event fires for every healed character, and only this body's heals matter.
            if (healthComponent != _body.healthComponent)
                return;

            CheckCurrentHealthThresholdServer();
            RpcUpdateScale(currentThreshold);
        }

        public void OnTakeDamageServer(DamageReport damageReport)
        {
            CheckCurrentHealthThresholdServer();
            RpcUpdateScale(currentThreshold);
        }

        void CheckCurrentHealthThresholdServer()
        {
            int oldThreshold = currentThreshold;
            // Steps the band up or down until the fraction lies between t/N and (t+1)/N. With N =
            // 4, a fraction of 0.6 and band 0: 0.6 > 0.25 gives 1, 0.6 > 0.5 gives 2, and it stops
            // because 0.6 is not above 0.75.
            while (currentHealthFraction > (currentThreshold + 1f) / Thresholds)
            {
                currentThreshold++;
            }
            while (currentHealthFraction < (float)currentThreshold / Thresholds)
            {
                currentThreshold--;
            }

            if (currentThreshold == oldThreshold)
                return;

            if (NetworkServer.active)
            {
                UpdateThresholdServer();
            }
        }

        void UpdateThresholdServer()
        {
            Log.Warning("reached threshold " + currentThreshold);
            // Adds or removes one stack at a time until the buff count equals the band.
            int currentCount = _body.GetBuffCount(CharacterBuffs.GorpThresholdBuff);
            while (currentCount < currentThreshold)
            {
                currentCount++;
                _body.AddBuff(CharacterBuffs.GorpThresholdBuff);
            }
            while (currentCount > currentThreshold)
            {
                currentCount--;
                _body.RemoveBuff(CharacterBuffs.GorpThresholdBuff);
            }
        }


        /// <summary>
        /// Called on the server; each client then rescales its own armature from the band it is
        /// sent.
        /// </summary>
        [ClientRpc]
        void RpcUpdateScale(int currentThreshold)
        {
            UpdateScaleInternal(currentThreshold);
        }

        void UpdateScaleInternal(int currentThreshold)
        {
            float thresholdFraction = (float)currentThreshold / Thresholds;
            // Above full health, growth slows: band 8 of 4 gives 2, whose root is about 1.41, and
            // the unclamped lerp then extrapolates past Size_MaxHealth.
            if (thresholdFraction > 1)
            {
                thresholdFraction = Mathf.Sqrt(thresholdFraction);
            }
            float scale = Mathf.LerpUnclamped(CharacterConfig.Size_MinHealth, CharacterConfig.Size_MaxHealth, thresholdFraction);
            _armatureTransform.localScale = Vector3.one * scale;
        }

        /// <summary>
        /// Gives or removes the difference so the inventory ends at desiredCount; equal counts
        /// change nothing.
        /// </summary>
        public static void SyncItemCount(Inventory inventory, ItemDef itemDef, int currentCount, int desiredCount)
        {
            if (currentCount < desiredCount)
            {
                inventory.GiveItemPermanent(itemDef, desiredCount - currentCount);
            }

            if (currentCount > desiredCount)
            {
                inventory.RemoveItemPermanent(itemDef, currentCount - desiredCount);
            }
        }

        void FixedUpdate()
        {
            if (!NetworkServer.active)
                return;

            if (!_body.healthComponent.alive)
                return;

            // Inside FixedUpdate, Time.deltaTime reports the fixed step, so this sums simulated
            // time.
            _monchTimer += Time.deltaTime;
            if (_monchTimer <= monchInterval)
                return;
            _monchTimer = 0;
            var allGups = CharacterBody.readOnlyInstancesList;
            for (int i = allGups.Count - 1; i >= 0; i--)
            {
                if (!GorpCharacter.IsGup(allGups[i]))
                    continue;
                if (allGups[i] == _body)
                    continue;

                float monchDist = Mathf.LerpUnclamped(CharacterConfig.MonchDistance_MinHealth, CharacterConfig.MonchDistance_MaxHealth,
                    (float)currentThreshold / Thresholds);
                // Comparing squared distances avoids a square root. Range, like scale, is lerped
                // from the band without clamping.
                if ((allGups[i].transform.position - transform.position).sqrMagnitude < monchDist * monchDist)
                {
                    float myHealth = _body.healthComponent.combinedHealth;
                    // Only the other gup's plain health counts, not its shield or barrier.
                    float otherHealth = allGups[i].healthComponent.health;

                    //end it
                    if (myHealth + otherHealth > startHealth * CharacterConfig.MaxAbsorbtionSize)
                    {
                        // This gup is too big to absorb, so it is skipped, though band and scale
                        // are still refreshed.
                        CheckCurrentHealthThresholdServer();
                        RpcUpdateScale(currentThreshold);
                        continue;
                    }
                    else
                    {
                        // Health beyond current max is turned into BoostHp stacks, one per 10% of
                        // start health. Start 100, mine 90, other 60, max 100: 50 extra, 5 stacks.
                        // Below max, none.
                        float extraHealth = myHealth + otherHealth - _body.healthComponent.fullCombinedHealth;
                        _body.healthComponent.Heal(otherHealth, new ProcChainMask(), nonRegen: true);
                        _body.inventory.GiveItemPermanent(RoR2Content.Items.BoostHp, Mathf.Max(0, Mathf.RoundToInt(extraHealth / (startHealth * 0.1f))));
                        // The death state is set before TrueKill so the killed gup dies through
                        // GipDeath.
                        allGups[i].GetComponent<CharacterDeathBehavior>().deathState = new EntityStates.SerializableEntityStateType(typeof(EntityStates.Gup.GipDeath));
                        allGups[i].master.TrueKill();
                        CheckCurrentHealthThresholdServer();
                        RpcUpdateScale(currentThreshold);
                    }
                }
            }
        }
    }

}
