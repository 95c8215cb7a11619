/*
 * Method-level attribute describing a settings action: its caption, an optional confirmation
 * question, and PropertyName as a plain string.
 */
using System;

namespace Evtalix.Framework.Settings.Meta
{
    [AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public sealed class SettingsTriggerAttribute : Attribute
    {
        private string _displayName;
        private string _confirm;


        public bool MustAskConfirm { get; set; }

        public string Confirm
        {
            // Like DisplayName, the confirm text comes from ConfirmResourceKey when set and falls
            // back to the value assigned through this setter.
            get => SettingsPropertyAttribute.GetResourceByKey(ConfirmResourceKey, _confirm);
            set => _confirm = value;
        }

        public string ConfirmResourceKey { get; set; }

        public string DisplayName
        {
            get => SettingsPropertyAttribute.GetResourceByKey(DisplayNameResourceKey, _displayName);
            set => _displayName = value;
        }

        public string DisplayNameResourceKey { get; set; }

        public string PropertyName { get; set; }
    }
}
