/*
 * Picks an icon resource URI from IconLibrary by the file extension of a bound path string, for an
 * ImageSource binding target. Convert extracts the extension with Path.GetExtension, and
 * GetResource walks an ordered list of extension groups, returning the icon of the first group
 * that matches or the application icon when none does. The result is the URI string itself, or
 * null for non-string input or on any exception.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Evtalix.Resrces;

namespace Evtalix.Framework.Ui.Behaviours.Converters
{
  public class FileTypeIconConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Compared by exact type and checked before the try, so a mismatched target throws rather
      // than returning null.
      if (targetType != typeof(ImageSource))
        throw new InvalidOperationException("The target must be ImageSource or derived types");
      try
      {
        if (value != null && value is string)
          return GetResource(Path.GetExtension((string)value));
      }
      catch
      {
        return null;
      }

      return null;
    }

    ///<summary>
    ///Выделение из BitmapImage части изображения.</summary>
    ///<param name="source">Исходное изображение.</param>
    ///<param name="rect">Размеры вырезаемой подрезки.</param>
    public static ImageSource CropBitmap(BitmapSource source, Int32Rect rect)
    {
      // Returns a CroppedBitmap that shows only the rect region of source.
      return new CroppedBitmap(source, rect);
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }

    private string GetResource(string extension)
    {
      if (string.IsNullOrEmpty(extension)) return IconLibrary.App_Uri;
      // Each test is a case-sensitive substring search in the pipe-separated text, and earlier
      // groups win over later ones. For example, ".JPG" matches nothing and ends at the final
      // App_Uri return.
      if (".jpeg|.jpg|.gif|.icon|.psd|.tif".Contains(extension)) return IconLibrary.Pic_Uri;
      if (".png|.bmp".Contains(extension)) return IconLibrary.Pic_Uri;
      if (".html|.htm".Contains(extension)) return IconLibrary.Html_Uri;
      if (".zip|.rar|.7z|.cab".Contains(extension)) return IconLibrary.Arh_Uri;
      if (".txt|.ini".Contains(extension)) return IconLibrary.Txt_Uri;
      if (".doc|.docx|.rtf".Contains(extension)) return IconLibrary.Doc_Uri;
      if (".ppt|.pptx".Contains(extension)) return IconLibrary.Ppt_Uri; 
      if (".xls|.csv|.xlsx".Contains(extension)) return IconLibrary.Xls_Uri;
      if (".mdb|.mdbx|.mdx".Contains(extension)) return IconLibrary.Mdb_Uri;
      if (".pdf".Contains(extension)) return IconLibrary.Pdf_Uri;
      if (".avi|.dvx|.ifo|.flv|.wmv|.mov|.qt|.mp4|.3gp|.mpeg|.wmmp|.mpg|.mp4v|mpeg4|.mpe|.m1s|.mp2v|.m2v|.m2s".Contains(extension)) return IconLibrary.Avi_Uri;
      if (".exe|.msi".Contains(extension)) return IconLibrary.App_Uri;
      if (".cda|.m4b|.m4a|.mpa|.sng|.wav|.wave|.wma|.mp3".Contains(extension)) return IconLibrary.Mp3_Uri;
      if (".sfw|.fla|.swt|.swc".Contains(extension)) return IconLibrary.Swf_Uri;
      if (".xml|.xslt|.xsd|.xsl".Contains(extension)) return IconLibrary.Xml_Uri;
      return IconLibrary.App_Uri;
    }
  }
}
