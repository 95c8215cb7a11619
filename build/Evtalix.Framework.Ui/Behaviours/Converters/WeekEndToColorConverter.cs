/*
 * Chooses a text brush for a date: crimson for Saturday and Sunday, dodger blue for today when it
 * falls on a weekday, and black otherwise. Non-DateTime input gives null, and there is no reverse
 * conversion.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Evtalix.Framework.Ui.Behaviours.Converters
{
  /// <summary>
  ///   Преобразует день недели в цвет.
  /// </summary>
  [ValueConversion(typeof(DateTime), typeof(Brush))]
  public sealed class WeekEndToColorConverter : IValueConverter
  {
    public object Convert(object value,
      Type targetType,
      object parameter,
      CultureInfo culture)
    {
      if (!(value is DateTime))
        return null;
      var d = (DateTime) value;
      d = d.Date;
      DayOfWeek dotw = d.DayOfWeek;
      d = (DateTime) value;
      // Both the weekday and the today test ignore the time of day, so any time on the current
      // date counts as today.
      bool isToday = d.Date == DateTime.Today;

      switch (dotw)
      {
        case DayOfWeek.Sunday:
        case DayOfWeek.Saturday:
          return Brushes.Crimson;
        default:
          return isToday ? Brushes.DodgerBlue : Brushes.Black;
      }
    }

    public object ConvertBack(object value,
      Type targetType,
      object parameter,
      CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
