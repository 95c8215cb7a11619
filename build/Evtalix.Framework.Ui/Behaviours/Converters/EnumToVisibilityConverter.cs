/*
 * Shows or hides an element by comparing a bound enum value with VisibleValue, returning
 * EqualVisibility on a match and UnEqualVisibililty otherwise. These default to Visible and
 * Collapsed and can be swapped to invert the rule. Conversion is one-way.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using NLog;

namespace Evtalix.Framework.Ui.Behaviours.Converters
{
  [ValueConversion(typeof(Enum), typeof(Visibility))]
  public sealed class EnumToVisibilityConverter : MarkupExtension, IValueConverter
  {
    private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

    public EnumToVisibilityConverter()
    {
      EqualVisibility = Visibility.Visible;
      UnEqualVisibililty = Visibility.Collapsed;
    }

    public Enum VisibleValue { get; set; }
    public Visibility EqualVisibility { get; set; }
    public Visibility UnEqualVisibililty { get; set; }

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Null or any non-enum value is logged and yields null rather than either visibility.
      if (!(value is Enum))
      {
        _logger.Warn("!(value is Enum)");
        return null;
      }
      // A value of a different enum type never matches, even when it has the same underlying
      // number.
      return Equals(value, VisibleValue) ? EqualVisibility : UnEqualVisibililty;
    }

    public object ConvertBack(object value,
      Type targetType,
      object parameter,
      System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      return this;
    }
  }
}
