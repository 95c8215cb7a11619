using System;

namespace Evtalix.Framework.Settings.Meta
{



    /// <summary>
    /// Marks a method as an action in the settings screen. Only one is allowed per method, and
    /// overriding methods inherit it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public sealed class SettingsEventAttribute : Attribute
    {
        private string _displayName;
        /// <summary>
        /// the displayed name the action 
        /// </summary>
        public string DisplayName
        {
            // The text is resolved on every read, so a non-empty DisplayNameResourceKey always
            // wins over the assigned DisplayName.
            get => SettingsPropertyAttribute.GetResourceByKey(DisplayNameResourceKey, _displayName);
            set => _displayName = value;
        }

        public string DisplayNameResourceKey { get; set; }


        private string _description;
        /// <summary>
        /// Description is a small note about  the caption
        /// </summary>
        public string Description
        {
            get => SettingsPropertyAttribute.GetResourceByKey(DescriptionResourceKey, _description);
            set => _description = value;
        }

        /// <summary>
        /// The <see cref="SettingsPropertyAttribute.Description"/> resource key, if not empty will be used  <see cref="Description"/>
        /// </summary>
        public string DescriptionResourceKey { get; set; }
        /// <summary>
        /// Indicates that the user shout be ask for confirmation in the UI bevor executing it.
        /// </summary>
        public bool MustAskConfirm { get; set; }

        private string _confirm;
        /// <summary>
        /// Displayes a question in a confirm message box, it should guid the user to a good decision
        /// </summary>
        public string Confirm
        {
            // The same rule applies as for DisplayName: a set ConfirmResourceKey replaces the
            // assigned text.
            get => SettingsPropertyAttribute.GetResourceByKey(ConfirmResourceKey, _confirm);
            set => _confirm = value;
        }

        /// <summary>
        /// if not <see cref="string.Empty"/> it will be used instead of <see cref="Confirm"/>
        /// </summary>
        public string ConfirmResourceKey { get; set; }

        /// <summary>
        /// Controls the display order
        /// </summary>
        public int Order { get; set; }
    }
}
