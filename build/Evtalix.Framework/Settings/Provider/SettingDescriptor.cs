/*
 * Reads one settings property's attributes into what SettingsProvider needs to store it: the
 * storage key, the default, and whether to encrypt the value.
 */
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Evtalix.Framework.Settings.Meta;

namespace Evtalix.Framework.Settings.Provider
{
    /// <summary>
    /// One stored setting: the property, the key it is stored under, its default and whether it
    /// is kept encrypted.
    /// </summary>
    public class SettingDescriptor
    {
        public SettingDescriptor(PropertyInfo property)
        {
            Property = property;
            // A KeyAttribute, including an inherited one, overrides the property name as the
            // storage key.
            Key = property.GetCustomAttributes(typeof(KeyAttribute), true).OfType<KeyAttribute>().FirstOrDefault()?.Key ?? property.Name;
            // DefaultValueAttribute wins over SettingsPropertyAttribute; when neither yields a
            // value, the provider keeps whatever the new settings object already holds.
            DefaultValue = property.GetCustomAttributes(typeof(DefaultValueAttribute), true).OfType<DefaultValueAttribute>().FirstOrDefault()?.Value
                ?? property.GetCustomAttributes(typeof(SettingsPropertyAttribute), true).OfType<SettingsPropertyAttribute>().FirstOrDefault()?.DefaultValue;
            IsProtected = property.IsDefined(typeof(ProtectedStringAttribute), true);
        }

        public PropertyInfo Property { get; }

        public string Key { get; }

        public object DefaultValue { get; set; }

        public bool IsProtected { get; }
    }
}
