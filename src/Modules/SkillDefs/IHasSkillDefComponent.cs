/*
 * Carries one, two or three settable values of generic types, in numbered slots. The three
 * interfaces differ only in how many slots they have.
 */
using GorpMod.Modules.Components;

namespace GorpMod.Modules.SkillDefs
{
    public interface IHasSkillDefComponent<T>
    {
        public T componentFromSkillDef1 { get; set; }
    }
    public interface IHasSkillDefComponent<T, U>
    {
        public T componentFromSkillDef1 { get; set; }

        public U componentFromSkillDef2 { get; set; }

    }

    public interface IHasSkillDefComponent<T, U, V>
    {
        public T componentFromSkillDef1 { get; set; }

        public U componentFromSkillDef2 { get; set; }

        public V componentFromSkillDef3 { get; set; }
    }
}
