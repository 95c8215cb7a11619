/*
 * Turns a bound SettingModel into a bool for enabling a group. It returns the model's Value when
 * that is a bool and true otherwise, including for null or other input.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Evtalix.Framework.Ui.ViewModels.Settings
{
    public class SettingsChildsToGroupEnabledConverter : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returning itself lets the converter be written inline in XAML markup.
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var settingValue = (value as SettingModel)?.Value as bool?;
            return settingValue ?? true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
