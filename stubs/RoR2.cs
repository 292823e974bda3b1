// Stand-in of Risk of Rain 2 (namespace RoR2 and its sub-namespaces): plain game types and only the rules the mod reads.
using EntityStates;
using KinematicCharacterController;
using RoR2.ContentManagement;
using RoR2.Navigation;
using RoR2.Skills;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace RoR2
{
    public enum TeamIndex { None = -1, Neutral, Player, Monster }
    public enum BodyIndex { None = -1 }
    public enum HullClassification { Golem, BeetleQueen }
    public enum SkillSlot { None = -1, Primary, Secondary, Utility }

    public struct ProcChainMask
    {
    }

    public class DamageInfo
    {
        public float damage;
    }

    public class DamageReport
    {
        public DamageInfo damageInfo;
    }

    public interface IOnTakeDamageServerReceiver
    {
        void OnTakeDamageServer(DamageReport damageReport);
    }

    public class TeamComponent : MonoBehaviour
    {
        public TeamIndex teamIndex;
    }

    public class HurtBox : MonoBehaviour
    {
    }

    public class HitBox : MonoBehaviour
    {
    }

    public class HitBoxGroup : MonoBehaviour
    {
        public HitBox[] hitBoxes;
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public class ChildLocator : MonoBehaviour
    {
        public struct NameTransformPair
        {
            public string name;
            public Transform transform;
        }

        public NameTransformPair[] transformPairs;

        public Transform FindChild(string childName) => transformPairs.FirstOrDefault(p => p.name == childName).transform;
    }

    public class SetStateOnHurt : MonoBehaviour
    {
        public bool canBeHitStunned = true;
    }

    public class CharacterCameraParams : ScriptableObject
    {
    }

    public class CameraTargetParams : MonoBehaviour
    {
        public CharacterCameraParams cameraParams;
    }

    public class CharacterMotor : MonoBehaviour
    {
        public Vector3 velocity;
        public KinematicCharacterMotor Motor => GetComponent<KinematicCharacterMotor>();
    }

    public class CharacterBody : MonoBehaviour
    {
        static readonly List<CharacterBody> instances = new();
        public static IReadOnlyList<CharacterBody> readOnlyInstancesList => instances;

        public string baseNameToken, subtitleNameToken;
        public Texture portraitIcon;
        public float baseMaxHealth, baseMoveSpeed, baseDamage = 12, levelMaxHealth;
        public float maxHealth, moveSpeed, damage, attackSpeed = 1, crit;
        public bool isChampion;
        public HullClassification hullClassification;
        public BodyIndex bodyIndex = BodyIndex.None;
        public CharacterMaster master;
        Dictionary<BuffDef, int> buffs;

        public HealthComponent healthComponent => GetComponent<HealthComponent>();
        public TeamComponent teamComponent => GetComponent<TeamComponent>();
        public CharacterMotor characterMotor => GetComponent<CharacterMotor>();
        public Inventory inventory => master ? master.inventory : null;

        void Awake() => instances.Add(this);
        void OnDestroy() => instances.Remove(this);

        void Start()
        {
            if (master)
                master.OnBodyStart(this);
        }

        /// <summary>
        /// Sets only levelMaxHealth; the game also derives the other per-level stats, such as level
        /// damage and regen, from their base values.
        /// </summary>
        public void PerformAutoCalculateLevelStats() => levelMaxHealth = baseMaxHealth * 0.3f;

        public int GetBuffCount(BuffDef buffDef) => buffs != null && buffs.TryGetValue(buffDef, out int count) ? count : 0;

        public void AddBuff(BuffDef buffDef)
        {
            (buffs ??= new())[buffDef] = GetBuffCount(buffDef) + 1;
            // Stats are recalculated at once here; the game only marks them dirty and recalculates
            // them in the body's next FixedUpdate.
            RecalculateStats();
        }

        public void RemoveBuff(BuffDef buffDef)
        {
            if (GetBuffCount(buffDef) > 0)
                buffs[buffDef]--;
            RecalculateStats();
        }

        /// <summary>
        /// Move speed takes R2API's additions; each BoostHp adds 10% max health, and a rise in max
        /// health is added to health.
        /// </summary>
        public void RecalculateStats()
        {
            // Character level plays no part here, unlike the game, where max health and damage
            // grow with level and are changed by many items and buffs.
            moveSpeed = baseMoveSpeed + R2API.RecalculateStatsAPI.Collect(this).baseMoveSpeedAdd;
            damage = baseDamage;
            float oldMaxHealth = maxHealth;
            maxHealth = baseMaxHealth * (1 + 0.1f * (inventory ? inventory.GetItemCount(RoR2Content.Items.BoostHp) : 0));
            if (maxHealth > oldMaxHealth)
                healthComponent.health += maxHealth - oldMaxHealth;
        }
    }

    public class HealthComponent : MonoBehaviour
    {
        public static event Action<HealthComponent, float, ProcChainMask> onCharacterHealServer;

        public float health;
        public CharacterBody body => GetComponent<CharacterBody>();
        public float fullHealth => body.maxHealth;
        public float fullCombinedHealth => fullHealth;
        public float combinedHealth => health;
        public bool alive => health > 0;

        public float Heal(float amount, ProcChainMask procChainMask, bool nonRegen = true)
        {
            if (!alive)
                return 0;
            float healed = Mathf.Max(0, Mathf.Min(amount, fullHealth - health));
            health += healed;
            onCharacterHealServer?.Invoke(this, healed, procChainMask);
            return healed;
        }

        public void TakeDamage(DamageInfo damageInfo)
        {
            if (!alive)
                return;
            // Raw damage comes straight off health; the game first applies armor, crits, barrier
            // and shield.
            health = Mathf.Max(0, health - damageInfo.damage);
            foreach (IOnTakeDamageServerReceiver receiver in GetComponents<IOnTakeDamageServerReceiver>())
                receiver.OnTakeDamageServer(new DamageReport { damageInfo = damageInfo });
            if (!alive)
                Die();
        }

        internal void Die()
        {
            health = 0;
            GetComponent<CharacterDeathBehavior>()?.OnDeath();
        }
    }

    /// <summary>
    /// At death, puts its death state on the "Body" state machine.
    /// </summary>
    public class CharacterDeathBehavior : MonoBehaviour
    {
        public SerializableEntityStateType deathState;

        internal void OnDeath() => EntityStateMachine.FindByCustomName(gameObject, "Body").SetNextState(EntityStateCatalog.InstantiateState(deathState.stateType));
    }

    /// <summary>
    /// A new state is applied at the next FixedUpdate; the state gets FixedUpdate and Update.
    /// </summary>
    public class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public SerializableEntityStateType mainStateType;
        public EntityState state;
        EntityState nextState;

        public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName) =>
            gameObject.GetComponents<EntityStateMachine>().FirstOrDefault(m => m.customName == customName);

        public void SetNextState(EntityState newNextState) => nextState = newNextState;
        public void SetNextStateToMain() => SetNextState(EntityStateCatalog.InstantiateState(mainStateType.stateType));

        void FixedUpdate()
        {
            // With no state yet, the machine enters its main state; the game instead enters its
            // initial state type on start, a field this stub lacks.
            if (nextState == null && state == null)
                SetNextStateToMain();
            if (nextState != null)
            {
                state?.OnExit();
                state = nextState;
                nextState = null;
                state.outer = this;
                state.OnEnter();
            }
            state.FixedUpdate();
        }

        void Update() => state?.Update();
    }

    /// <summary>
    /// Makes states, applying every registered configuration whose target type is the state's.
    /// </summary>
    public static class EntityStateCatalog
    {
        public static EntityState InstantiateState(Type stateType)
        {
            GameAssets.EnsureBuilt();
            EntityState state = (EntityState)Activator.CreateInstance(stateType);
            foreach (EntityStateConfiguration configuration in ContentManager.entityStateConfigurations.Where(c => c.targetType.assemblyQualifiedName == stateType.AssemblyQualifiedName))
                foreach (EntityStateConfiguration.SerializedField field in configuration.serializedFieldsCollection.serializedFields)
                {
                    System.Reflection.FieldInfo target = stateType.GetField(field.fieldName);
                    target?.SetValue(state, Convert.ChangeType(field.fieldValue.stringValue, target.FieldType, System.Globalization.CultureInfo.InvariantCulture));
                }
            return state;
        }
    }

    public class EntityStateConfiguration : ScriptableObject
    {
        public struct SerializedValue
        {
            public string stringValue;
        }

        public struct SerializedField
        {
            public string fieldName;
            public SerializedValue fieldValue;
        }

        public class SerializedFieldCollection
        {
            public SerializedField[] serializedFields = new SerializedField[0];
        }

        public HG.SerializableSystemType targetType;
        public SerializedFieldCollection serializedFieldsCollection = new();
    }

    public class GenericSkill : MonoBehaviour
    {
        public string skillName;
        public SkillFamily skillFamily;
        /// <summary>
        /// Always the first variant; the game takes the variant from the loadout, falling back on
        /// the family's default variant index.
        /// </summary>
        public SkillDef skillDef => skillFamily.variants[0].skillDef;

        /// <summary>
        /// Puts the skill's activation state on the state machine it names.
        /// </summary>
        public bool ExecuteIfReady()
        {
            // Fires on every call and always reports success; the game's ExecuteIfReady checks
            // stock and whether the skill can run, and returns false when it cannot.
            EntityStateMachine.FindByCustomName(gameObject, skillDef.activationStateMachineName).SetNextState(EntityStateCatalog.InstantiateState(skillDef.activationState.stateType));
            return true;
        }
    }

    public class SkillLocator : MonoBehaviour
    {
        public GenericSkill primary, secondary, utility;
    }

    public class ItemDef : ScriptableObject
    {
    }

    public class BuffDef : ScriptableObject
    {
        public Sprite iconSprite;
        public Color buffColor;
        public bool canStack, isDebuff, isHidden;
    }

    public static class RoR2Content
    {
        public static class Items
        {
            public static ItemDef BoostHp = new ItemDef { name = "BoostHp" };
        }
    }

    public class Inventory : MonoBehaviour
    {
        public static readonly Func<ItemDef, bool> defaultItemCopyFilterDelegate = _ => true;
        Dictionary<ItemDef, int> items;

        public int GetItemCount(ItemDef itemDef) => items != null && items.TryGetValue(itemDef, out int count) ? count : 0;

        /// <summary>
        /// A count never goes below 0; a negative count removes.
        /// </summary>
        public void GiveItemPermanent(ItemDef itemDef, int count = 1)
        {
            (items ??= new())[itemDef] = Math.Max(0, GetItemCount(itemDef) + count);
            CharacterBody body = GetComponent<CharacterMaster>()?.GetBody();
            if (body)
                body.RecalculateStats();
        }

        public void RemoveItemPermanent(ItemDef itemDef, int count = 1) => GiveItemPermanent(itemDef, -count);
    }

    public class CharacterMaster : MonoBehaviour
    {
        public GameObject bodyPrefab;
        public TeamIndex teamIndex;
        CharacterBody body;

        /// <summary>
        /// Raised from the body's Start, a frame after the spawn.
        /// </summary>
        public event Action<CharacterBody> onBodyStart;

        public Inventory inventory => GetComponent<Inventory>();
        public CharacterBody GetBody() => body;

        /// <summary>
        /// The body has its stats and full health before any of its Start methods runs.
        /// </summary>
        public CharacterBody SpawnBody(Vector3 position, Quaternion rotation)
        {
            GameObject bodyObject = UnityEngine.Object.Instantiate(bodyPrefab);
            bodyObject.transform.position = position;
            bodyObject.transform.rotation = rotation;
            body = bodyObject.GetComponent<CharacterBody>();
            body.master = this;
            body.teamComponent.teamIndex = teamIndex;
            body.RecalculateStats();
            return body;
        }

        public void TrueKill()
        {
            if (body)
                body.healthComponent.Die();
        }

        internal void OnBodyStart(CharacterBody startedBody) => onBodyStart?.Invoke(startedBody);
    }

    public class MasterSummon
    {
        public GameObject masterPrefab;
        public Vector3 position;
        public Quaternion rotation;
        public GameObject summonerBodyObject;
        public TeamIndex? teamIndexOverride;
        public bool ignoreTeamMemberLimit, propogateMinionOwnership, useAmbientLevel;
        public object loadout, inventorySetupCallback;
        public Inventory inventoryToCopy;
        public Func<ItemDef, bool> inventoryItemCopyFilter;
        public Action<CharacterMaster> preSpawnSetupCallback;

        /// <summary>
        /// A live master on the given team with its body at the position.
        /// </summary>
        public CharacterMaster Perform()
        {
            // Of the summon settings only the prefab, position, rotation and team override are
            // used; the game also copies inventoryToCopy and calls preSpawnSetupCallback before
            // the body spawns.
            CharacterMaster master = UnityEngine.Object.Instantiate(masterPrefab).GetComponent<CharacterMaster>();
            master.transform.position = position;
            master.teamIndex = teamIndexOverride ?? master.teamIndex;
            master.SpawnBody(position, rotation);
            return master;
        }
    }

    public class SpawnCard : ScriptableObject
    {
        public GameObject prefab;
        public bool sendOverNetwork;
        public HullClassification hullSize;
        public int directorCreditCost;
        public NodeFlags forbiddenFlags;
    }

    public class CharacterSpawnCard : SpawnCard
    {
    }

    public class DirectorCore
    {
        public enum MonsterSpawnDistance { Standard }
    }

    public class DirectorCard
    {
        public SpawnCard spawnCard;
        public int selectionWeight, minimumStageCompletions;
        public bool preventOverhead;
        public DirectorCore.MonsterSpawnDistance spawnDistance;
    }

    public class DirectorCardCategorySelection : ScriptableObject
    {
        public struct Category
        {
            public string name;
            public DirectorCard[] cards;
        }

        public Category[] categories;

        public void AddCard(int categoryIndex, DirectorCard card) =>
            categories[categoryIndex].cards = categories[categoryIndex].cards.Append(card).ToArray();
    }

    public class ScriptedCombatEncounter : MonoBehaviour
    {
        public struct SpawnInfo
        {
            public SpawnCard spawnCard;
            public float cullChance;
        }

        public SpawnInfo[] spawns;
    }

    public class SkinDefParams : ScriptableObject
    {
        public struct RendererInfo
        {
            public Material defaultMaterial;
            public AssetReferenceT<Material> defaultMaterialAddress;
        }

        public RendererInfo[] rendererInfos;
    }

    public class SkinDef : ScriptableObject
    {
        public AssetReferenceT<SkinDefParams> skinDefParamsAddress;
        public SkinDefParams skinDefParams;
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins;
    }

    /// <summary>
    /// Reports the nearest live body of another team, and calls back when it dies.
    /// </summary>
    public class TargetingAndPredictionController : MonoBehaviour
    {
        CharacterBody target;
        Action onTargetLost;

        public Transform StartPredictTarget(Action onTargetLost)
        {
            TeamIndex team = GetComponent<TeamComponent>().teamIndex;
            target = CharacterBody.readOnlyInstancesList.Where(b => b.healthComponent.alive && b.teamComponent.teamIndex != team)
                .OrderBy(b => (b.transform.position - transform.position).sqrMagnitude).FirstOrDefault();
            this.onTargetLost = onTargetLost;
            return target ? target.transform : null;
        }

        public bool GetPredictionPosition(float time, out Vector3 predictedPosition)
        {
            predictedPosition = target ? target.transform.position + (target.characterMotor ? target.characterMotor.velocity : Vector3.zero) * time : default;
            return target;
        }

        void FixedUpdate()
        {
            if (onTargetLost == null || target && target.healthComponent.alive)
                return;
            Action lost = onTargetLost;
            onTargetLost = null;
            target = null;
            lost();
        }
    }

    public static class Trajectory
    {
        /// <summary>
        /// The velocity that reaches the hit point in that time under that gravity.
        /// </summary>
        public static Vector3 CalculateInitialVelocityFromTime(Vector3 startPosition, Vector3 hitPoint, float timeToTarget, float gravity, float minimumDistance, float maximumDistance)
        {
            Vector3 velocity = (hitPoint - startPosition) / timeToTarget;
            velocity.y -= 0.5f * gravity * timeToTarget;
            return velocity;
        }
    }

    public static class Util
    {
        public static Quaternion QuaternionSafeLookRotation(Vector3 forward) =>
            forward.sqrMagnitude > 0 ? Quaternion.LookRotation(forward) : Quaternion.identity;
    }

    /// <summary>
    /// The game's bodies and those added through ContentAddition; a body keeps its prefab's index.
    /// </summary>
    public static class BodyCatalog
    {
        static readonly List<GameObject> bodies = new();

        internal static void Register(GameObject bodyPrefab)
        {
            bodyPrefab.GetComponent<CharacterBody>().bodyIndex = (BodyIndex)bodies.Count;
            bodies.Add(bodyPrefab);
        }

        public static BodyIndex FindBodyIndex(string bodyName)
        {
            GameAssets.EnsureBuilt();
            GameObject found = bodies.FirstOrDefault(b => b.name == bodyName);
            return found ? found.GetComponent<CharacterBody>().bodyIndex : BodyIndex.None;
        }

        public static GameObject GetBodyPrefab(BodyIndex bodyIndex) => bodyIndex >= 0 && (int)bodyIndex < bodies.Count ? bodies[(int)bodyIndex] : null;
    }

    public static class LegacyResourcesAPI
    {
        public static T Load<T>(string path) where T : UnityEngine.Object => GameAssets.Find(path) as T;
    }

    public static class Language
    {
        internal static readonly Dictionary<string, string> strings = new();

        public static string GetString(string token) => strings.TryGetValue(token, out string text) ? text : token;
    }
}

namespace RoR2.Navigation
{
    [Flags]
    public enum NodeFlags { None = 0, NoCharacterSpawn = 1 }
}

namespace RoR2.CharacterAI
{
    public class AISkillDriver : MonoBehaviour
    {
        public enum TargetType { CurrentEnemy }
        public enum MovementType { Stop, ChaseMoveTarget }
        public enum AimType { AtMoveTarget }
        public enum ButtonPressType { Hold }

        public string customName;
        public SkillSlot skillSlot;
        public bool requireSkillReady, selectionRequiresTargetLoS, selectionRequiresOnGround, selectionRequiresAimTarget;
        public bool activationRequiresTargetLoS, activationRequiresAimTargetLoS, activationRequiresAimConfirmation;
        public float minDistance, maxDistance = float.PositiveInfinity, minUserHealthFraction, maxUserHealthFraction = float.PositiveInfinity, moveInputScale = 1;
        public int maxTimesSelected = -1;
        public TargetType moveTargetType;
        public MovementType movementType;
        public AimType aimType;
        public ButtonPressType buttonPressType;
    }
}

namespace RoR2.Skills
{
    public class SkillDef : ScriptableObject
    {
        public string skillNameToken, skillDescriptionToken, activationStateMachineName;
        public Sprite icon;
        public SerializableEntityStateType activationState;
        public float baseRechargeInterval, attackSpeedBuffsRestockSpeed_Multiplier;
        public int baseMaxStock, rechargeStock, requiredStock, stockToConsume;
        public bool attackSpeedBuffsRestockSpeed, resetCooldownTimerOnUse, fullRestockOnAssign, dontAllowPastMaxStocks, beginSkillCooldownOnSkillEnd;
        public bool isCooldownBlockedUntilManuallyReset, cancelSprintingOnActivation, forceSprintDuringState, canceledFromSprinting, isCombatSkill;
        public bool mustKeyPress, triggeredByPressRelease, autoHandleLuminousShot, suppressSkillActivation, hideStockCount, hideCooldown;
    }

    public class SkillFamily : ScriptableObject
    {
        public struct Variant
        {
            public SkillDef skillDef;
        }

        public Variant[] variants = new Variant[0];
    }
}

namespace RoR2.Projectile
{
    public struct FireProjectileInfo
    {
        public GameObject projectilePrefab, owner;
        public Vector3 position;
        public Quaternion rotation;
        public float damage, speedOverride;
        public bool crit, useSpeedOverride;
    }

    /// <summary>
    /// What a fired projectile holds: its owner, damage, crit and speed.
    /// </summary>
    public class ProjectileController : MonoBehaviour
    {
        public GameObject owner;
        public float damage, speed;
        public bool crit;
    }

    public class ThrownObjectProjectileController : MonoBehaviour
    {
        public GameObject passenger;
        public float collisionDisabledTime;

        public void SetPassengerServer(GameObject newPassenger) => passenger = newPassenger;
        public void DisableCollision(float time) => collisionDisabledTime = time;
    }

    public class ProjectileManager
    {
        public static readonly ProjectileManager instance = new();

        /// <summary>
        /// A live copy of the prefab at the position and rotation.
        /// </summary>
        public GameObject FireProjectileImmediateServer(FireProjectileInfo fireProjectileInfo)
        {
            GameObject projectile = UnityEngine.Object.Instantiate(fireProjectileInfo.projectilePrefab);
            projectile.transform.position = fireProjectileInfo.position;
            projectile.transform.rotation = fireProjectileInfo.rotation;
            ProjectileController controller = projectile.GetComponent<ProjectileController>();
            controller.owner = fireProjectileInfo.owner;
            controller.damage = fireProjectileInfo.damage;
            controller.crit = fireProjectileInfo.crit;
            if (fireProjectileInfo.useSpeedOverride)
                controller.speed = fireProjectileInfo.speedOverride;
            return projectile;
        }
    }
}

namespace RoR2.UI
{
    public class HUD : MonoBehaviour
    {
    }
}

namespace RoR2.ContentManagement
{
    /// <summary>
    /// The game's content: what the game ships and what mods add through ContentAddition.
    /// </summary>
    public static class ContentManager
    {
        public static readonly List<GameObject> bodyPrefabs = new(), masterPrefabs = new(), networkedObjectPrefabs = new();
        public static readonly List<Type> entityStateTypes = new();
        public static readonly List<EntityStateConfiguration> entityStateConfigurations = new();
        public static readonly List<SkillDef> skillDefs = new();
        public static readonly List<SkillFamily> skillFamilies = new();
        public static readonly List<BuffDef> buffDefs = new();
    }
}

namespace RoR2.ExpansionManagement
{
    /// <summary>
    /// Placeholder: the mod only imports this namespace.
    /// </summary>
    public class ExpansionDef : ScriptableObject
    {
    }
}

namespace HG
{
    public struct SerializableSystemType
    {
        public string assemblyQualifiedName;
    }
}

namespace Assets.RoR2.Scripts.Platform
{
    /// <summary>
    /// Placeholder: the mod only imports this namespace.
    /// </summary>
    public static class PlatformPlaceholder
    {
    }
}

namespace KinematicCharacterController
{
    public class KinematicCharacterMotor : MonoBehaviour
    {
        public bool mustUnground;

        /// <summary>
        /// The time argument is ignored; the kinematic motor uses it as how long it keeps the
        /// character ungrounded.
        /// </summary>
        public void ForceUnground(float time = 0.1f) => mustUnground = true;
    }
}
