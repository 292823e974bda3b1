// Stand-in of the game's EntityStates: the state base classes and the few states the mod derives from or names.
using RoR2;
using RoR2.Projectile;
using System;
using UnityEngine;

namespace EntityStates
{
    public struct SerializableEntityStateType
    {
        public Type stateType;

        public SerializableEntityStateType(Type stateType) => this.stateType = stateType;
    }

    public class EntityState
    {
        public EntityStateMachine outer;
        protected float fixedAge, age;

        protected GameObject gameObject => outer.gameObject;
        protected Transform transform => outer.transform;
        protected bool isAuthority => GetComponent<UnityEngine.Networking.NetworkIdentity>()?.hasAuthority ?? true;
        protected CharacterBody characterBody => GetComponent<CharacterBody>();
        protected HealthComponent healthComponent => GetComponent<HealthComponent>();
        protected TeamComponent teamComponent => GetComponent<TeamComponent>();
        protected CharacterMotor characterMotor => GetComponent<CharacterMotor>();

        protected T GetComponent<T>() => outer.GetComponent<T>();

        public virtual void OnEnter()
        {
        }

        public virtual void OnExit()
        {
        }

        public virtual void FixedUpdate() => fixedAge += Time.fixedDeltaTime;

        public virtual void Update() => age += Time.deltaTime;

        protected Transform FindModelChild(string childName) =>
            GetComponent<ModelLocator>()?.modelTransform.GetComponent<ChildLocator>()?.FindChild(childName);

        /// <summary>
        /// Recorded on the model's Animator.
        /// </summary>
        protected void PlayAnimation(string layerName, string animationStateName, string playbackRateParam = null, float duration = 0, float transition = 0) =>
            GetComponent<ModelLocator>()?.modelTransform.GetComponent<Animator>()?.Play(animationStateName);
    }

    /// <summary>
    /// Reads the body's stats on entering.
    /// </summary>
    public class BaseState : EntityState
    {
        static readonly System.Random random = new();
        protected float damageStat, attackSpeedStat = 1, critStat, moveSpeedStat;

        public override void OnEnter()
        {
            base.OnEnter();
            CharacterBody body = characterBody;
            if (!body)
                return;
            damageStat = body.damage;
            attackSpeedStat = body.attackSpeed;
            critStat = body.crit;
            moveSpeedStat = body.moveSpeed;
        }

        /// <summary>
        /// A plain roll on critStat; the game's RollCrit goes through Util.CheckRoll with the
        /// body's master, so luck counts there.
        /// </summary>
        protected bool RollCrit() => random.NextDouble() * 100 < critStat;
    }

    public class BaseSkillState : BaseState
    {
    }

    public class Idle : BaseState
    {
    }

    /// <summary>
    /// The body is destroyed and nothing spawns.
    /// </summary>
    public class GenericCharacterDeath : BaseState
    {
        public override void OnEnter()
        {
            base.OnEnter();
            // The body is removed at once in this stub; the game's death state plays a death
            // animation and removes the body later.
            UnityEngine.Object.Destroy(gameObject);
        }
    }
}

namespace EntityStates.Gup
{
    /// <summary>
    /// Plays "SpikeAttack" on entering and returns to main after its duration; both fields are set
    /// by the entity state configuration.
    /// </summary>
    public class GupSpikesState : BaseState
    {
        public float damageCoefficient, duration;

        public override void OnEnter()
        {
            base.OnEnter();
            PlayAnimation();
        }

        /// <summary>
        /// Only the state name reaches the Animator here; the game's PlayAnimation also uses the
        /// layer and fits the clip's playback rate to the duration.
        /// </summary>
        protected void PlayAnimation() => PlayAnimation("Body", "SpikeAttack");

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // No attack is made in this stub and damageCoefficient is never read, while the game's
            // state deals damage.
            if (fixedAge >= duration && isAuthority)
                outer.SetNextStateToMain();
        }
    }

    /// <summary>
    /// After deathDelay, spawns spawnCount masters from characterSpawnCard at the body on its team,
    /// then destroys the body.
    /// </summary>
    public class BaseSplitDeath : BaseState
    {
        public CharacterSpawnCard characterSpawnCard;
        public int spawnCount;
        public float deathDelay, moneyMultiplier;
        bool split;

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (split || fixedAge < deathDelay)
                return;
            split = true;
            for (int i = 0; i < spawnCount; i++)
                new MasterSummon { masterPrefab = characterSpawnCard.prefab, position = transform.position, rotation = transform.rotation, teamIndexOverride = teamComponent.teamIndex }.Perform();
            UnityEngine.Object.Destroy(gameObject);
        }
    }

    public class GipDeath : GenericCharacterDeath
    {
    }
}

namespace EntityStates.DefectiveUnit
{
    public class DenialProjectile : BaseState
    {
        public static float minimumDistance = 10, maximumDistance = 80, damageCoefficient = 1;
    }
}

namespace EntityStates.Poltergeist
{
    public class DeathState : GenericCharacterDeath
    {
        /// <summary>
        /// The thrown object projectile, which carries a passenger.
        /// </summary>
        public static GameObject throwPrefab = MakeThrowPrefab();

        static GameObject MakeThrowPrefab()
        {
            GameObject prefab = new GameObject("PoltergeistThrowProjectile", false);
            prefab.AddComponent<ProjectileController>();
            prefab.AddComponent<ThrownObjectProjectileController>();
            return prefab;
        }
    }
}
