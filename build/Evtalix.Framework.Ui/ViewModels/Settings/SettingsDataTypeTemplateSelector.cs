/*
 * Chooses a WPF DataTemplate for each SettingModel by its attribute's DataType. It looks the
 * template up in a dictionary of TemplateHolder entries filled from XAML and falls back to
 * DefaultTemplate.
 */
using System.Collections.Generic;

using Evtalix.Framework.Settings.Meta;

using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Evtalix.Framework.Ui.ViewModels.Settings
{
    public class SettingsDataTypeTemplateSelector : DataTemplateSelector
    {
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public SettingsDataTypeTemplatesDictionary Templates { get; set; }
        public DataTemplate DefaultTemplate { get; set; }

        public SettingsDataTypeTemplateSelector()
        {
            // The dictionary is created up front so XAML can add entries to it directly.
            Templates = new SettingsDataTypeTemplatesDictionary();
        }

        public override DataTemplate SelectTemplate(object obj, DependencyObject container)
        {
            var element = container as FrameworkElement;
            // This is a hard cast: null passes through, but any other item that is not a
            // SettingModel throws InvalidCastException.
            var settingModel = (SettingModel)obj;

            if (element != null && settingModel != null && Templates != null)
            {
                var key = settingModel.Attribute.DataType;
                if (Templates.TryGetValue(key, out var template))
                {
                    // A key that is present with a null holder or a null Template still falls back
                    // to DefaultTemplate.
                    return template?.Template ?? DefaultTemplate;
                }
            }
            return DefaultTemplate;
        }
    }

    /// <summary>
    /// A DataTemplate written as element content fills Template.
    /// </summary>
    [ContentProperty("Template")]
    public class TemplateHolder
    {
        public DataTemplate Template { get; set; }
    }

    public class SettingsDataTypeTemplatesDictionary : Dictionary<SettingModelDataType, TemplateHolder> { }
}
