/*
 * Generic bool-to-value converter that is also a markup extension, so XAML can create it inline;
 * subclasses set the three result values, and Invert swaps the true and false results.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Evtalix.Framework.Ui.Behaviours.Converters
{
    public class BooleanToTypedObjectConverter<T> : MarkupExtension, IValueConverter
    {
        public BooleanToTypedObjectConverter()
        {
            Invert = false;
        }

        public T TrueValue { get; set; }
        public T FalseValue { get; set; }
        public T NullValue { get; set; }
        public bool Invert { get; set; }

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null input yields NullValue, and any non-bool input yields null, which subclasses
            // may replace.
            if (value == null)
            {
                return NullValue;
            }

            if (!(value is bool))
            {
                return null;
            }

            return Invert ? (bool) value ? FalseValue : TrueValue : (bool) value ? TrueValue : FalseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the instance itself, so each markup use gets its own converter.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
