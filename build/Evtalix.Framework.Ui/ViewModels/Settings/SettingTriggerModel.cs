/*
 * Carries the display data for one settings trigger: the target MethodInfo, its
 * SettingsTriggerAttribute, a display name, a PropertyName string, an Enabled flag, and whether
 * invoking it needs confirmation with the Confirm text. Setters skip equal values, comparing
 * strings ordinally, and call NotifyOfPropertyChange after storing anything new.
 */
using System;

using Evtalix.Framework.Settings.Meta;

using System.Reflection;

namespace Evtalix.Framework.Ui.ViewModels.Settings
{
    public class SettingTriggerModel : NotifyObjectBase
    {
        private string m_DisplayName;
        /// <summary>
        /// Defaults to true, so a trigger is enabled until told otherwise.
        /// </summary>
        private bool m_Enabled = true;

        private bool m_MustConfirm;
        private string m_Confirm;
        private string m_PropertyName;

        private SettingsTriggerAttribute m_Attribute;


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
                if (string.Equals(m_DisplayName, value, StringComparison.Ordinal))
                {
                    return;
                }
                m_DisplayName = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Only the flag and the text are kept here; building any prompt from them is left to the
        /// consumer.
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

        /// <summary>
        /// Stored as a plain string; nothing in this class checks that it names a real property.
        /// </summary>
        public string PropertyName
        {
            get => m_PropertyName;
            set
            {
                if (string.Equals(m_PropertyName, value, StringComparison.Ordinal))
                {
                    return;
                }
                m_PropertyName = value;
                NotifyOfPropertyChange();
            }
        }

        public SettingsTriggerAttribute Attribute
        {
            get => m_Attribute;
            set
            {
                // object.Equals handles null on either side, so clearing an attribute that is
                // already null does nothing.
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
                // The == comparison means the same reflected method assigned twice raises no
                // notification.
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
