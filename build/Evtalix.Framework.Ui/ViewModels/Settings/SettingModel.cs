/*
 * Represents one editable setting as a node in a tree. It keeps the value loaded at the start, the
 * current value, the source attribute and PropertyInfo, optional enum choices, and links to Parent
 * and Childs. Derived flags compare Value with InitialValue and with the attribute's default. A
 * setting is usable only while its own Enabled is true and any boolean parent value is not false.
 * Each setter also announces the derived properties that read it.
 */
using System;
using System.Collections.Generic;

using Evtalix.Framework.Settings.Meta;

using System.Reflection;

namespace Evtalix.Framework.Ui.ViewModels.Settings
{
    public class SettingModel : NotifyObjectBase
    {
        private object m_InitialValue;
        private object m_Value;

        private IList<Tuple<Enum, string>> m_ValuesDictionary;

        private SettingsPropertyAttribute m_Attribute;

        private PropertyInfo m_PropertyInfo;

        private bool m_Enabled = true;

        private IList<SettingModel> m_Childs;
        private SettingModel m_Parent;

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
                // ActualEnabled reads Enabled, so both are announced together.
                NotifyOfPropertyChange(nameof(ActualEnabled));
                NotifyOfPropertyChange();
            }
        }

        public bool ActualEnabled => Enabled && CanBeEnabled;

        /// <summary>
        /// Gives true when there is no parent or when the parent's Value is not a bool; a parent
        /// holding false gives false.
        /// </summary>
        public bool CanBeEnabled => Parent?.Value as bool? ?? true;

        /// <summary>
        /// Empty for the Checkbox data type and the attribute's DisplayName otherwise. Attribute
        /// must be set before this is read.
        /// </summary>
        public string HeaderLabel => Attribute.DataType != SettingModelDataType.Checkbox
            ? Attribute.DisplayName
            : string.Empty;

        public object InitialValue
        {
            get => m_InitialValue;
            set
            {
                if (Equals(m_InitialValue, value))
                {
                    return;
                }
                m_InitialValue = value;
                NotifyOfPropertyChange(nameof(IsChanged));
                NotifyOfPropertyChange();
            }
        }

        public object Value
        {
            get => m_Value;
            set
            {
                // Static object.Equals compares boxed values by content, so assigning 3 while
                // Value already holds 3 raises nothing.
                if (Equals(m_Value, value))
                {
                    return;
                }
                m_Value = value;
                NotifyOfPropertyChange(nameof(CanBeEnabled));
                NotifyOfPropertyChange(nameof(ActualEnabled));
                NotifyOfPropertyChange(nameof(IsChanged));
                NotifyOfPropertyChange(nameof(IsDefaultValue));
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// For example, Value 5 with InitialValue 5 gives false. When Value is null, the result is
        /// true only if InitialValue is non-null.
        /// </summary>
        public bool IsChanged => !Value?.Equals(InitialValue) ?? InitialValue != null;
        /// <summary>
        /// When Value is null, the result is true if Attribute or its DefaultValue is null. When
        /// Value is set and Attribute is null, it is false.
        /// </summary>
        public bool IsDefaultValue => Value?.Equals(Attribute?.DefaultValue) ?? Attribute?.DefaultValue == null;

        public IList<Tuple<Enum, string>> ValuesDictionary
        {
            get => m_ValuesDictionary;
            set
            {
                if (Equals(ValuesDictionary, value))
                {
                    return;
                }
                m_ValuesDictionary = value;
                NotifyOfPropertyChange();
            }
        }

        public SettingsPropertyAttribute Attribute
        {
            get => m_Attribute;
            set
            {
                if (Equals(m_Attribute, value))
                {
                    return;
                }
                m_Attribute = value;
                // HeaderLabel and IsDefaultValue both read Attribute, so they are refreshed
                // whenever it changes.
                NotifyOfPropertyChange(nameof(HeaderLabel));
                NotifyOfPropertyChange(nameof(IsDefaultValue));
                NotifyOfPropertyChange();
            }
        }

        public PropertyInfo PropertyInfo
        {
            get => m_PropertyInfo;
            set
            {
                if (m_PropertyInfo == value)
                {
                    return;
                }
                m_PropertyInfo = value;
                NotifyOfPropertyChange();
            }
        }

        public IList<SettingModel> Childs
        {
            get => m_Childs;
            set
            {
                if (Equals(Childs, value))
                {
                    return;
                }
                m_Childs = value;
                NotifyOfPropertyChange();
            }
        }

        public SettingModel Parent
        {
            get => m_Parent;
            set
            {
                if (Equals(m_Parent, value))
                {
                    return;
                }
                m_Parent = value;
                // CanBeEnabled reads Parent.Value, so replacing the parent can flip this setting's
                // effective enabled state.
                NotifyOfPropertyChange(nameof(CanBeEnabled));
                NotifyOfPropertyChange(nameof(ActualEnabled));
                NotifyOfPropertyChange();
            }
        }
    }
}
