using System.Configuration;

namespace Evtalix.TimeSpent.Ui.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    public sealed class TimeSpentSettings : global::System.Configuration.ApplicationSettingsBase
    {
        private static TimeSpentSettings defaultInstance = ((TimeSpentSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new TimeSpentSettings())));

        public static TimeSpentSettings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsShowIcon
        {
            get
            {
                return ((bool)(this["IsShowIcon"]));
            }
            set
            {
                this["IsShowIcon"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public int DoNotStoreEntriesLessThanMinutes
        {
            get
            {
                return ((int)(this["DoNotStoreEntriesLessThanMinutes"]));
            }
            set
            {
                this["DoNotStoreEntriesLessThanMinutes"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsDoNotStoreEntriesLessThanEnabled
        {
            get
            {
                return ((bool)(this["IsDoNotStoreEntriesLessThanEnabled"]));
            }
            set
            {
                this["IsDoNotStoreEntriesLessThanEnabled"] = value;
            }
        }
    }
}
