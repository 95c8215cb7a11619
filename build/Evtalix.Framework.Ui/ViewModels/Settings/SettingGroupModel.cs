/*
 * Describes a named group of settings for display: an internal Name, a DisplayName and the
 * SettingModel items it contains. Each setter notifies only when the value actually changes.
 */
using System;
using System.Collections.Generic;

using Evtalix.Framework.Settings.Meta;

namespace Evtalix.Framework.Ui.ViewModels.Settings
{
    public class SettingGroupModel : NotifyObjectBase
    {
        private string m_Name;
        private string m_DisplayName;
        private IList<SettingModel> m_SettingModels;

        public string Name
        {
            get => m_Name;
            set
            {
                // The check is an ordinal, case-sensitive comparison.
                if (string.Equals(m_Name, value, StringComparison.Ordinal))
                {
                    return;
                }
                m_Name = value;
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

        public IList<SettingModel> SettingModels
        {
            get => m_SettingModels;
            set
            {
                // Compares through the getter with object.Equals. For a List<T> that is reference
                // equality, so a new list with the same items still notifies, while edits inside
                // the current list do not.
                if (Equals(SettingModels, value))
                {
                    return;
                }
                m_SettingModels = value;
                NotifyOfPropertyChange();
            }
        }
    }
}
