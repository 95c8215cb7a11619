/*
 * Formats a byte count as a human-readable size string in bytes, KB or MB, for display only.
 */
using System;
using System.Windows.Data;

namespace Evtalix.Framework.Ui.Behaviours.Converters
{
  public class FileLengthConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value != null)
      {
        // A non-null value must be a boxed long; the unboxing cast throws for other types such as
        // int.
        var length = (long)value;
        // Exact multiples drop the decimal: 2097152 gives "2 MB" and 1536 gives "1.5 KB". Exactly
        // 1024 stays "1024 bytes" because both tests are strictly greater.
        if (length > (1024 * 1024)) // Если размер больше 1 Мб.
        {
          if (length % 1048576 > 0)
            return string.Format("{0:F1} MB", length / 1024f / 1024f);
          return string.Format("{0:F0} MB", length / 1024f / 1024f);
        }
        else
          if (length > 1024) // Если размер больше 1 Кб.
        {
          if (length % 1024 > 0)
            return string.Format("{0:F1} KB", length / 1024f);
          return string.Format("{0:F0} KB", length / 1024f);
        }
        else // Если размер меньше 1 Кб, то просто выводим без всяких делений.
          return string.Format("{0} bytes", length);
      }
      return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
