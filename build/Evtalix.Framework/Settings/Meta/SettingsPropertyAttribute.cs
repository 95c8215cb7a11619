using System;
using System.Collections.Generic;
using Evtalix.Framework.Extensions;
using NLog;

namespace Evtalix.Framework.Settings.Meta
{
    /// <summary>
    /// Controls the rendering of a <see cref="Settings"/> property in the UI.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class SettingsPropertyAttribute : Attribute
    {
        /// <summary>
        /// Static, so a single logger serves all the attributes that call GetResourceByKey.
        /// </summary>
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Group caption in the user interface. The <see cref="Settings"/> instance can have have one or more grouped <see cref="SettingsPropertyAttribute"/>
        /// </summary>
        private string _groupName;
        /// <summary>
        /// caption in the user interface. The <see cref="Settings"/> instance can have only one
        /// </summary>
        private string _displayName;
        /// <summary>
        /// Appears in the user interface shown in small blue letters below the user input control
        /// </summary>
        private string _toolTip;

        /// <summary>
        /// Controls the order in the the ui
        /// </summary>
        /// 
        public int Order { get; set; }
        /// <summary>
        /// Group caption in the user interface. The <see cref="Settings"/> instance can have have one or more grouped <see cref="SettingsPropertyAttribute"/>
        /// </summary>
        public string GroupName
        {
            // The resource key takes precedence. _groupName is only the fallback when no key is
            // given.
            get => GetResourceByKey(GroupNameResourceKey, _groupName);
            set => _groupName = value;
        }

        /// <summary>
        /// The <see cref="SettingsPropertyAttribute"/> has <see cref="GroupName"/> property. If the resource key is not empty <see cref="GroupName"/> should be ignored
        /// </summary>
        public string GroupNameResourceKey { get; set; }

        public int GroupOrder { get; set; }

        /// <summary>
        /// caption in the user interface. The <see cref="Settings"/> instance can have only one
        /// </summary>
        public string DisplayName
        {
            get => GetResourceByKey(DisplayNameResourceKey, _displayName);
            set => _displayName = value;
        }

        public string DisplayNameResourceKey { get; set; }

        /// <summary>
        /// Appears in the user interface shown in small blue letters below the user input control
        /// </summary>
        public string ToolTip
        {
            get => GetResourceByKey(ToolTipResourceKey, _toolTip);
            set => _toolTip = value;
        }

        public string ToolTipResourceKey { get; set; }

        public string Description
        {
            get => GetResourceByKey(DescriptionResourceKey, _description);
            set => _description = value;
        }

        public string DescriptionResourceKey { get; set; }

        public SettingModelDataType DataType { get; set; }
        public string DependsOnProperty { get; set; }

        public object DefaultValue { get; set; }
        private string _description;

        /// <summary>
        /// Shared by every settings attribute. A null or empty key returns defaultValue unchanged.
        /// Any other key returns the resource text, and the default is never used.
        /// </summary>
        public static string GetResourceByKey(string key, string defaultValue)
        {
            try
            {
                // Checked before the lookup, so attributes with plain text never touch the
                // resource manager.
                if (key.IsNullOrEmpty()) return defaultValue;
                // ResourceManager.GetString uses the current UI culture. Because this runs on
                // every property read, a language change shows up at the next read.
                return Resrces.SettingsResx.ResourceManager.GetString(key);
            }
            catch (KeyNotFoundException)
            {
                _logger.Warn($"Settings resource '{key}' not found.");
                // The missing key is shown in brackets so it stays visible in the UI. For example,
                // key "Foo" gives "[Foo]".
                return $"[{key}]";
            }
            catch (Exception exception)
            {
                // Any other lookup failure is only logged, so a property getter never throws to
                // the settings screen.
                _logger.Warn(exception, $"An error getting settings resource '{key}'");
                return $"[{key}]";
            }
        }
    }
}
#pragma warning restore CS1591
