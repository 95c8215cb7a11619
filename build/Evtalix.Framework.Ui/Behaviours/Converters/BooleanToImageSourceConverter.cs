/*
 * Returns a string chosen by a bool, for image paths, and turns inputs that produce no value into
 * UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Evtalix.Framework.Ui.Behaviours.Converters
{
    [ValueConversion(typeof(bool), typeof(ImageSource))]
    public class BooleanToImageSourceConverter : BooleanToTypedObjectConverter<string>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // UnsetValue lets the binding use its fallback value instead of passing null on.
            return base.Convert(value, targetType, parameter, culture) ?? DependencyProperty.UnsetValue;
        }
    }
}
