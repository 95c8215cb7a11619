/*
 * Shows a duration as hours and minutes, optionally with seconds, and parses such text back into a
 * TimeSpan. The input may be a TimeSpan, an int number of minutes or a double number of minutes.
 * Hours include whole days, so the hour part is not limited to 23.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;

namespace Evtalix.Framework.Ui.Behaviours.Converters
{
  [ValueConversion(typeof(double), typeof(string))]
  [ValueConversion(typeof(TimeSpan), typeof(string))]
  public class TimeSpanToStringConverter : MarkupExtension, IValueConverter
  {
    public TimeSpanToStringConverter()
    {
      WithSeconds = false;
    }

    public bool WithSeconds { get; set; }

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value == null)
        return null;
      if (value is int) // Если переданное свойство является количеством минут
        value = TimeSpan.FromMinutes(((int)value));
      if (value is double) // Если переданное свойство является дробным количеством минут
        value = TimeSpan.FromMinutes(((double)value));

      // Any other non-null type throws here on the cast.
      var t = (TimeSpan)value;
      // Example: 1 day, 2 hours and 5 minutes gives "26:05"; 90.5 minutes as a double gives
      // "1:30", or "1:30:30" with WithSeconds.
      int hours = t.Hours + t.Days * 24;
      int minutes = t.Minutes;
      int seconds = t.Seconds;
      if (WithSeconds)
        return String.Format("{0:0}:{1:00}:{2:00}", hours, minutes, seconds);
      else
        return String.Format("{0:0}:{1:00}", hours, minutes);
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value == null)
        return null;

      if (value is string)
      {
        string[] splits = value.ToString().Split(':');
        Int32 h = 0;
        Int32 m = 0;
        Int32 s = 0;

        // Examples: "1:30" gives 90 minutes, "45" gives 45 minutes, and "1:02:03" gives 3723
        // seconds.
        if (splits.Length == 2) // Если час и минуты
        {
          if (Int32.TryParse(splits.First(), out h) &&
            Int32.TryParse(splits.Last(), out m))
            return TimeSpan.FromMinutes(h * 60 + m);
        }
        else
          if (splits.Length == 1) // Если только минуты
        {
          if (Int32.TryParse(splits.First(), out m))
            return TimeSpan.FromMinutes(m);
        }
        else
          if (splits.Length == 3) // Если час,минуты и секунды
        {
          if (Int32.TryParse(splits[0], out h) &&
            Int32.TryParse(splits[1], out m) &&
            Int32.TryParse(splits[2], out s))
            return TimeSpan.FromSeconds(h * 60 * 60 + m * 60 + s);
        }
      }
      // Text with unparsable parts or another number of parts, and any non-string value, go
      // through TimeSpan.Parse, which throws on text it cannot read.
      return TimeSpan.Parse(value.ToString());
    }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      return this;
    }
  }
}
