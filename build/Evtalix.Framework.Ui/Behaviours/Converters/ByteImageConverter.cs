/*
 * Builds a frozen bitmap from a non-empty byte array for an ImageSource binding target. Anything
 * else, including bytes that fail to decode, yields DependencyProperty.UnsetValue, so the binding
 * shows its fallback value; unlike ByteAvatarConverter, it has no placeholder and no logging.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Evtalix.Framework.Ui.Behaviours.Converters
{
  public class ByteImageConverter : MarkupExtension, IValueConverter
  {
    public object Convert(object value,
      Type targetType,
      object parameter,
      System.Globalization.CultureInfo culture)
    {
      // Only a target type of exactly ImageSource passes, and this check runs before the try.
      if (targetType != typeof(ImageSource))
        throw new InvalidOperationException("The target must be ImageSource or derived types");

      try
      {
        if (value is byte[] data && data.Length != 0)
        {
          var ms = new MemoryStream(data);
          var bitmap = new BitmapImage();
          bitmap.BeginInit();
          bitmap.StreamSource = ms;
          bitmap.CacheOption = BitmapCacheOption.OnLoad;
          bitmap.EndInit();
          bitmap.Freeze();
          return bitmap;
        }
      }
      catch
      {
      }

      // Decode errors are swallowed silently and also end here.
      return DependencyProperty.UnsetValue;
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
