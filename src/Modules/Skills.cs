/*
 * Rebuilds a body prefab's skills. ClearGenericSkills removes the body's GenericSkill components.
 * CreateSkillFamilies adds one GenericSkill per requested slot, with a fresh SkillFamily
 * registered through ContentAddition, and points the body's SkillLocator at it. The Add…Skills
 * methods then append skill defs as variants of the family that the locator holds for their slot,
 * so they act on whatever skill the locator names, and called before CreateSkillFamilies they
 * would reach the body's earlier skills.
 */
using R2API;
using RoR2;
using RoR2.Skills;
using System.Linq;
using UnityEngine;

namespace GorpMod.Modules
{
    /// <summary>
    /// Gives a body skill slots of its own and fills them with skill defs.
    /// </summary>
    public static class Skills
    {
        /// <summary>
        /// The SkillLocator still names the removed skills until CreateSkillFamilies sets its slots
        /// again.
        /// </summary>
        public static void ClearGenericSkills(GameObject bodyPrefab)
        {
            foreach (GenericSkill skill in bodyPrefab.GetComponents<GenericSkill>())
            {
                Object.Destroy(skill);
            }
        }

        /// <summary>
        /// Each slot gets a GenericSkill with a new, registered family, set in the SkillLocator.
        /// </summary>
        public static void CreateSkillFamilies(GameObject bodyPrefab, params SkillSlot[] slots)
        {
            SkillLocator skillLocator = bodyPrefab.GetComponent<SkillLocator>();
            foreach (SkillSlot slot in slots)
            {
                GenericSkill skill = bodyPrefab.AddComponent<GenericSkill>();
                // Names come from the prefab name and the enum name: "GorpBody" with
                // SkillSlot.Primary gives "GorpBodyPrimary" and the family
                // "GorpBodyPrimaryFamily".
                skill.skillName = bodyPrefab.name + slot;
                skill.skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
                skill.skillFamily.name = bodyPrefab.name + slot + "Family";
                ContentAddition.AddSkillFamily(skill.skillFamily);
                // A slot that is not one of these three still gets its GenericSkill and registered
                // family, but the locator is not pointed at it.
                switch (slot)
                {
                    case SkillSlot.Primary:
                        skillLocator.primary = skill;
                        break;
                    case SkillSlot.Secondary:
                        skillLocator.secondary = skill;
                        break;
                    case SkillSlot.Utility:
                        skillLocator.utility = skill;
                        break;
                }
            }
        }

        public static void AddPrimarySkills(GameObject bodyPrefab, params SkillDef[] skillDefs)
        {
            AddSkillsToFamily(bodyPrefab.GetComponent<SkillLocator>().primary.skillFamily, skillDefs);
        }

        public static void AddSecondarySkills(GameObject bodyPrefab, params SkillDef[] skillDefs)
        {
            AddSkillsToFamily(bodyPrefab.GetComponent<SkillLocator>().secondary.skillFamily, skillDefs);
        }

        public static void AddUtilitySkills(GameObject bodyPrefab, params SkillDef[] skillDefs)
        {
            AddSkillsToFamily(bodyPrefab.GetComponent<SkillLocator>().utility.skillFamily, skillDefs);
        }

        static void AddSkillsToFamily(SkillFamily skillFamily, SkillDef[] skillDefs)
        {
            // Earlier variants are kept and the new defs follow in order: a family with one
            // variant plus two defs ends with three.
            skillFamily.variants = skillFamily.variants.Concat(skillDefs.Select(skillDef => new SkillFamily.Variant { skillDef = skillDef })).ToArray();
        }
    }
}
