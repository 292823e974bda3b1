/*
 * Passes the mod's content to the game through R2API's ContentAddition. Each Add method forwards
 * its prefab, state type, configuration or skill def unchanged to the matching ContentAddition
 * call. CreateAndAddBuff first builds a BuffDef from its arguments. Nothing is checked or kept
 * here, so any rule on duplicates or order is ContentAddition's.
 */
using R2API;
using RoR2;
using RoR2.Skills;
using System;
using UnityEngine;

namespace GorpMod.Modules
{
    /// <summary>
    /// Hands the mod's bodies, masters, states, skills and buffs to the game.
    /// </summary>
    public static class Content
    {
        public static void AddCharacterBodyPrefab(GameObject bodyPrefab)
        {
            ContentAddition.AddBody(bodyPrefab);
        }

        public static void AddMasterPrefab(GameObject masterPrefab)
        {
            ContentAddition.AddMaster(masterPrefab);
        }

        public static void AddNetworkedObject(GameObject networkedObject)
        {
            ContentAddition.AddNetworkedObject(networkedObject);
        }

        public static void AddEntityState(Type entityStateType)
        {
            // The out flag is dropped, so a caller cannot tell whether the state type was new or
            // already listed.
            ContentAddition.AddEntityState(entityStateType, out _);
        }

        public static void AddEntityStateConfiguration(EntityStateConfiguration configuration)
        {
            ContentAddition.AddEntityStateConfiguration(configuration);
        }

        public static void AddSkillDef(SkillDef skillDef)
        {
            ContentAddition.AddSkillDef(skillDef);
        }

        public static BuffDef CreateAndAddBuff(string buffName, Sprite buffIcon, Color buffColor, bool canStack, bool isDebuff, bool isHidden)
        {
            BuffDef buffDef = ScriptableObject.CreateInstance<BuffDef>();
            buffDef.name = buffName;
            buffDef.iconSprite = buffIcon;
            buffDef.buffColor = buffColor;
            buffDef.canStack = canStack;
            buffDef.isDebuff = isDebuff;
            buffDef.isHidden = isHidden;
            // The def is registered before it is returned, so the caller always gets one the game
            // already holds.
            ContentAddition.AddBuffDef(buffDef);
            return buffDef;
        }
    }
}
