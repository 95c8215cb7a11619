/*
 * Reports whether a bound enum value equals TrueValue and, on the way back, writes TrueValue into
 * the source only when the target becomes true.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using NLog;

namespace Evtalix.Framework.Ui.Behaviours.Converters
{
  [ValueConversion(typeof(Enum), typeof(bool))]
  public sealed class EnumToBooleanConverter : MarkupExtension, IValueConverter
  {
    private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

    public object Convert(object value,
      Type targetType,
      object parameter,
      System.Globalization.CultureInfo culture)
    {
      // Non-enum input, including null, is logged as a warning and returns null.
      if (!(value is Enum))
      {
        _logger.Warn("!(value is Enum)");
        return null;
      }
      // Object.Equals on boxed enums needs both the same enum type and the same value.
      return Equals(value, TrueValue);
    }

    public object ConvertBack(object value,
      Type targetType,
      object parameter,
      System.Globalization.CultureInfo culture)
    {
      // Only checking writes TrueValue back, as in radio-button groups; unchecking leaves the
      // source to the option that was checked.
      return Equals(value, true) ? TrueValue : System.Windows.Data.Binding.DoNothing;
    }

    public Enum TrueValue { get; set; }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      return this;
    }
  }
}
