/*
 * Turns raw image bytes into a frozen bitmap for an ImageSource binding target. When the bytes are
 * missing, empty or fail to decode, it returns a placeholder loaded once from application
 * resources and cached in a static field. Convert tries the bytes first and calls GetEmptyAvatar
 * only on the fallback path. If the placeholder cannot be loaded either, it returns
 * DependencyProperty.UnsetValue, so the binding uses its own fallback value. Conversion is
 * one-way.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Evtalix.Framework.Extensions;
using Evtalix.Resrces;
using NLog;

namespace Evtalix.Framework.Ui.Behaviours.Converters
{
  /// <summary>
  ///   Конвертер отображения байтовых аватаров
  /// </summary>
  public class ByteAvatarConverter : MarkupExtension, IValueConverter
  {
    private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
    private static BitmapImage _emptyAvatar;

    /// <summary>
    ///   При наличии данных возвращает аватарку, в противном случае плейсхолдер.
    /// </summary>
    /// <param name="value"></param>
    /// <param name="targetType"></param>
    /// <param name="parameter"></param>
    /// <param name="culture"></param>
    /// <returns>If no avatar data found the method returns empty avatar image</returns>
    /// <exception cref="InvalidOperationException">Throwns <see cref="InvalidOperationException"/> If target type isn associated with <see cref="ImageSource"/></exception>
    public object Convert(object value,
      Type targetType,
      object parameter,
      System.Globalization.CultureInfo culture)
    {
      // Compared by exact type equality and thrown outside the try, so this exception reaches the
      // binding instead of being logged.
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
          // OnLoad decodes the whole image during EndInit, and Freeze then makes the bitmap
          // read-only and usable from other threads.
          bitmap.CacheOption = BitmapCacheOption.OnLoad;
          bitmap.EndInit();
          bitmap.Freeze();
          return bitmap;
        }
      }
      catch (Exception e)
      {
        _logger.Warn(e, "Error loading user avatar");
      }

      return GetEmptyAvatar() ?? DependencyProperty.UnsetValue;
    }


    public object ConvertBack(object value,
      Type targetType,
      object parameter,
      System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }

    private BitmapImage GetEmptyAvatar()
    {
      try
      {
        // The cache is shared by all converter instances; a failed load leaves it null, so the
        // next call tries the resource again.
        if (_emptyAvatar != null)
          return _emptyAvatar;
        using (var ms = ResourcesHelper.GetResourceAsStreamByUri(ImagesLibrary.Avatar_Uri))
        {
          var bitmap = new BitmapImage();
          bitmap.BeginInit();
          bitmap.StreamSource = ms;
          bitmap.CacheOption = BitmapCacheOption.OnLoad;
          bitmap.EndInit();
          bitmap.Freeze();
          _emptyAvatar = bitmap;
          return bitmap;
        }
      }
      catch (Exception e)
      {
        _logger.Warn(e, "Error loading empty avatar");
      }
      return null;
    }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      return this;
    }
  }
}
