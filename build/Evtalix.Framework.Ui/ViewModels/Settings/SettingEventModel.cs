/*
 * Holds what a settings view shows for one invocable method: its MethodInfo and the
 * SettingsEventAttribute describing it, a display name and description, an enabled flag, and
 * whether running it needs confirmation with the Confirm text. Every setter returns early when the
 * new value equals the stored one; otherwise it stores the value and calls NotifyOfPropertyChange,
 * so bindings hear only about real changes.
 */
using System;

using Evtalix.Framework.Settings.Meta;

using System.Reflection;

namespace Evtalix.Framework.Ui.ViewModels.Settings
{
    public class SettingEventModel : NotifyObjectBase
    {
        private string m_DisplayName;
        private string m_Description;
        /// <summary>
        /// Starts true, so an event stays enabled until something sets it false.
        /// </summary>
        private bool m_Enabled = true;
        private bool m_MustConfirm;
        private string m_Confirm;


        private SettingsEventAttribute m_Attribute;

        private MethodInfo m_MethodInfo;

        public bool Enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                NotifyOfPropertyChange();
            }
        }

        public string DisplayName
        {
            get => m_DisplayName;
            set
            {
                // The comparison is ordinal, so "Run" followed by "run" counts as a change and
                // notifies.
                if (string.Equals(m_DisplayName, value, StringComparison.Ordinal))
                {
                    return;
                }
                m_DisplayName = value;
                NotifyOfPropertyChange();
            }
        }

        public string Description
        {
            get => m_Description;
            set
            {
                if (string.Equals(m_Description, value, StringComparison.Ordinal))
                {
                    return;
                }
                m_Description = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// This class only stores the flag and the Confirm text; it never shows a prompt itself.
        /// </summary>
        public bool MustConfirm
        {
            get => m_MustConfirm;
            set
            {
                if (m_MustConfirm == value)
                {
                    return;
                }
                m_MustConfirm = value;
                NotifyOfPropertyChange();
            }
        }

        public string Confirm
        {
            get => m_Confirm;
            set
            {
                if (string.Equals(m_Confirm, value, StringComparison.Ordinal))
                {
                    return;
                }
                m_Confirm = value;
                NotifyOfPropertyChange();
            }
        }


        public SettingsEventAttribute Attribute
        {
            get => m_Attribute;
            set
            {
                // object.Equals handles null on either side, so assigning null over null is
                // skipped; otherwise the attribute type's Equals decides.
                if (Equals(m_Attribute, value))
                {
                    return;
                }
                m_Attribute = value;
                NotifyOfPropertyChange();
            }
        }

        public MethodInfo MethodInfo
        {
            get => m_MethodInfo;
            set
            {
                // This uses MethodInfo's == operator, so assigning the same reflected method twice
                // raises nothing.
                if (m_MethodInfo == value)
                {
                    return;
                }
                m_MethodInfo = value;
                NotifyOfPropertyChange();
            }
        }
    }
}
