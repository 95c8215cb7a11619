/*
 * WPF converter that passes the bound prefix through only when the custom email prefix option is
 * on and some prefix text is configured. In every other case, including a null value, it returns
 * the product's default prefix. ConvertBack returns the value unchanged, and ProvideValue returns
 * this instance so XAML can use it inline as a markup extension.
 */
using Evtalix.Framework.Common;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Evtalix.Framework.Ui.Converters
{
    [ValueConversion(typeof(string), typeof(string))]
    public sealed class CustomPrefixConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return ProductInfo.Current.DefaultPrefix;
            }
            if (!SettingsManager.Current.ConvertToSettings.CustomEmailPrefixCheckBox)
            {
                return ProductInfo.Current.DefaultPrefix;
            }
            // Reached only with the checkbox on, so this tests whether the configured prefix text
            // is null or empty.
            if (SettingsManager.Current.ConvertToSettings.CustomEmailPrefixCheckBox &&
               string.IsNullOrEmpty(SettingsManager.Current.ConvertToSettings.EmailPrefixAs))
            {
                    return ProductInfo.Current.DefaultPrefix;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
