using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Evtalix.Framework.Ui.Behaviours.Converters
{
    /// <summary>
    /// Compares a number with Value: IfEqualValue when they are equal, IfNotEqualValue when not,
    /// IfNullValue for null. ProvideValue returns the instance itself, so the converter can be
    /// written inline in a binding.
    /// </summary>
    public abstract class IntToObjectConverter<T> : MarkupExtension, IValueConverter
    {
        public int Value { get; set; }
        public T IfEqualValue { get; set; }
        public T IfNotEqualValue { get; set; }
        public T IfNullValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return IfNullValue;
            }

            return System.Convert.ToInt32(value, culture) == Value ? IfEqualValue : IfNotEqualValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
