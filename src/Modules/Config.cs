using RoR2;
using RoR2.Skills;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace GorpMod.Modules
{
    /// <summary>
    /// Binds the mod's settings in the plug-in's config file. A disabled section binds nothing, so
    /// its settings keep their defaults and are not written.
    /// </summary>
    public static class Config
    {
        static readonly HashSet<string> disabledSections = new();

        public static void DisableSection(string section)
        {
            disabledSections.Add(section);
        }

        internal static bool IsDisabled(string section) => disabledSections.Contains(section);

        /// <summary>
        /// Gives every static ConfigEntry field marked [Configure] its entry, keyed by the
        /// attribute's name or else the field's.
        /// </summary>
        public static void InitConfigAttributes(Type type)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
            {
                ConfigureAttribute configure = field.GetCustomAttribute<ConfigureAttribute>();
                if (configure == null || !field.FieldType.IsGenericType || field.FieldType.GetGenericTypeDefinition() != typeof(ConfigEntry<>))
                    continue;
                field.SetValue(null, Activator.CreateInstance(field.FieldType, configure.section, configure.name ?? field.Name, configure.defaultValue, configure.description ?? ""));
            }
        }

        public static BepInEx.Configuration.ConfigEntry<T> BindAndOptions<T>(string section, string name, T defaultValue, string description)
        {
            return GorpPlugin.instance.Config.Bind(section, name, defaultValue, description);
        }

        /// <summary>
        /// Binds the body's base max health and move speed under the title, the body's name when
        /// the title is empty.
        /// </summary>
        public static void ConfigureBody(CharacterBody body, string section, string title)
        {
            if (IsDisabled(section))
                return;
            if (string.IsNullOrEmpty(title))
                title = body.gameObject.name;
            body.baseMaxHealth = BindAndOptions(section, title + " Base Max Health", body.baseMaxHealth, "Base max health of " + title).Value;
            body.baseMoveSpeed = BindAndOptions(section, title + " Base Move Speed", body.baseMoveSpeed, "Base move speed of " + title).Value;
        }

        public static void ConfigureSkillDef(SkillDef skillDef, string section, string name, bool showHUDCooldown, bool showHUDStock, bool hideSkill)
        {
            if (hideSkill || IsDisabled(section))
                return;
            if (showHUDCooldown)
                skillDef.baseRechargeInterval = BindAndOptions(section, name + " Cooldown", skillDef.baseRechargeInterval, "Cooldown of " + name + " in seconds").Value;
            if (showHUDStock)
                skillDef.baseMaxStock = BindAndOptions(section, name + " Stocks", skillDef.baseMaxStock, "Stocks of " + name).Value;
        }
    }

    /// <summary>
    /// Marks a static ConfigEntry field as a setting of a section, with its default.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ConfigureAttribute : Attribute
    {
        public string section;
        public object defaultValue;
        public string name;
        public string description;
        public float min;
        public float max;

        public ConfigureAttribute(string section, object defaultValue)
        {
            this.section = section;
            this.defaultValue = defaultValue;
        }
    }

    /// <summary>
    /// A setting made from a [Configure] field: the bound entry's value, or the default when its
    /// section is disabled.
    /// </summary>
    public class ConfigEntry<T>
    {
        readonly BepInEx.Configuration.ConfigEntry<T> entry;
        readonly T defaultValue;

        public ConfigEntry(string section, string name, object defaultValue, string description)
        {
            this.defaultValue = (T)Convert.ChangeType(defaultValue, typeof(T), CultureInfo.InvariantCulture);
            if (!Config.IsDisabled(section))
                entry = Config.BindAndOptions(section, name, this.defaultValue, description);
        }

        public T Value => entry != null ? entry.Value : defaultValue;

        public static implicit operator T(ConfigEntry<T> configEntry) => configEntry.Value;
    }
}
