/*
 * One-way WPF converter, usable inline as a markup extension, that splits a bound string on
 * SplitBy and returns the piece at Index. It returns null when the source is reported null or
 * empty, or has too few pieces.
 */
using Evtalix.Framework.Extensions;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Evtalix.Framework.Ui.Converters
{
    public class SplitConverter : MarkupExtension, IValueConverter
    {
        public int Index { get; set; } = 0;
        public string SplitBy { get; set; } = ",";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string source = value as string;
            if (source.IsNullOrEmpty())
            {
                return null;
            }
            // StringSplitOptions.None keeps empty pieces, so "a,,b" with Index 2 yields "b".
            var parts = source.Split(new string[] { SplitBy }, StringSplitOptions.None);
            // Index counts from zero; with two pieces, any Index of 2 or more gives null.
            if (parts.Length <= Index)
            {
                return null;
            }
            return parts[Index];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
