/*
 * Class-level attribute giving a UI tab its order, caption and description. Both texts resolve
 * through SettingsPropertyAttribute.GetResourceByKey, so a resource key, when set, replaces the
 * plain value.
 */
using System;

#pragma warning disable CS1591

namespace Evtalix.Framework.Settings.Meta
{
    /// <summary>
    /// A group of properties indicated by a named tab in the UI
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class SettingsTabAttribute : Attribute
    {
        public int Order { get; set; }
        private string _displayName;
        public string DisplayName
        {
            // Returns _displayName only when DisplayNameResourceKey is unset; otherwise it returns
            // the resource text, or "[key]" if the lookup throws.
            get => SettingsPropertyAttribute.GetResourceByKey(DisplayNameResourceKey, _displayName);
            set => _displayName = value;
        }

        public string Description
        {
            get => SettingsPropertyAttribute.GetResourceByKey(DescriptionResourceKey, _description);
            set => _description = value;
        }

        private string _description;

        public string DisplayNameResourceKey { get; set; }
        public string DescriptionResourceKey { get; set; }
    }
}
