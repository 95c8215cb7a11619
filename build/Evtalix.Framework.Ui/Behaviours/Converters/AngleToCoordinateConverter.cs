/*
 * Converts an angle in degrees into one coordinate of a point on a circle inscribed in a bound
 * area, for a multi-binding whose converter parameter picks the axis.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Evtalix.Framework.Ui.Behaviours.Converters
{
    public sealed class AngleToCoordinateConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Expected values are a pass-through value, the angle, the bound width and height,
            // then optional left and top offsets and an optional centre X and Y.
            if (values == null || values.Length < 4)
            {
                return DependencyProperty.UnsetValue;
            }

            var dpdv = values[0];

            // A non-double angle or size returns the first value unchanged, as do a negative angle
            // and an unknown parameter.
            if (!(values[1] is double) || !(values[2] is double) || !(values[3] is double)) return dpdv;

            var angle = (double)values[1];

            if (angle < 0) return dpdv; // нет угла - нет вычислений


            var boundActualWidth = (double)values[2];
            var boundActualHeight = (double)values[3];

            var offsetLeft = values.Length > 4 ? values[4] is double ? (double)values[4] : 0 : 0;
            var offsetTop = values.Length > 5 ? values[5] is double ? (double)values[5] : 0 : 0;

            var centerX = values.Length > 6 ? values[6] is double ? (double)values[6] : 0 : boundActualWidth / 2;
            var centerY = values.Length > 7 ? values[7] is double ? (double)values[7] : 0 : boundActualHeight / 2;

            var offset = Math.Max(offsetLeft, offsetTop);

            // The larger offset shrinks the radius: width 200, height 100 and offsets 5 and 10
            // give 50 - 10 = 40, and with angle 90 and "Y" the default centre 50 yields 50 + 40 *
            // sin 90° = 90.
            var radius = Math.Min(boundActualWidth / 2, boundActualHeight / 2) - offset;

            var res = parameter as string;

            if (res != null) switch (res)
                {
                    case "X":
                    case "x":
                        return centerX + radius * Math.Cos(angle * Math.PI / 180);
                    case "Y":
                    case "y":
                        return centerY + radius * Math.Sin(angle * Math.PI / 180);

                }
            return dpdv;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
