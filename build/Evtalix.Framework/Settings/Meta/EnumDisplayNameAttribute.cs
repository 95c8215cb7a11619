/*
 * Attribute carrying a display name, order and hidden flag, with the name read through
 * SettingsPropertyAttribute.GetResourceByKey.
 */
using System;

namespace Evtalix.Framework.Settings.Meta
{
    [AttributeUsage(AttributeTargets.All, Inherited = true, AllowMultiple = false)]
    public sealed class EnumDisplayNameAttribute : Attribute
    {
        private string _displayName;
        public string DisplayName
        {
            // A set resource key wins over the stored name, and a lookup that throws gives the key
            // in brackets.
            get => SettingsPropertyAttribute.GetResourceByKey(DisplayNameResourceKey, _displayName);
            set => _displayName = value;
        }

        public string DisplayNameResourceKey { get; set; }

        public int Order { get; set; }

        public bool Hidden { get; set; }
    }
}
