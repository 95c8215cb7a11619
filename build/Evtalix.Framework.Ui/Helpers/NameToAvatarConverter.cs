/*
 * Converts a name into an avatar image: a 35×35 deep-sky-blue rectangle with up to two bold white
 * initials. A shared Avatar builder draws it, and the result is loaded into a frozen BitmapImage.
 * Only an ImageSource target is accepted, and a null value gives UnsetValue. If drawing or loading
 * throws, a bundled placeholder image is returned instead; it is loaded once per converter
 * instance.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Evtalix.Framework.Extensions;
using Evtalix.SimpleAvatar;

namespace Evtalix.Framework.Ui.Helpers
{
    [ValueConversion(typeof(string), typeof(System.Windows.Media.ImageSource))]
    public class NameToAvatarConverter : IValueConverter
    {
        /// <summary>
        /// Held per instance, unlike the shared _avatar; filled on the first successful placeholder
        /// load and reused after that.
        /// </summary>
        private BitmapImage _emptyAvatar;
        private static readonly Avatar _avatar = new Avatar()
                                    .AsRectangle()
                                    .Fill(Color.DeepSkyBlue)
                                    .WithFont(System.Drawing.FontStyle.Bold, 10, Color.White)
                                    .SetSize(35, 35);

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The test is exact type equality, so any targetType other than ImageSource itself
            // throws.
            if (targetType != typeof(System.Windows.Media.ImageSource))
                throw new InvalidOperationException("The target must be ImageSource or derived types");


            if (value == null)
                return DependencyProperty.UnsetValue;

            try
            {
                var text = System.Convert.ToString(value);

                var imageBrush = new BitmapImage();
                using (Stream stream = _avatar.Draw(text, TransformFunc).ToStream())
                {
                    imageBrush.BeginInit();
                    // OnLoad makes the image read the whole stream during EndInit, so the stream
                    // can be disposed when the using block ends.
                    imageBrush.CacheOption = BitmapCacheOption.OnLoad;
                    imageBrush.StreamSource = stream;
                    imageBrush.EndInit();
                }
                // Freezing makes the image immutable and usable from other threads.
                imageBrush.Freeze();

                return imageBrush;
            }
            catch
            {
            }
            // If the placeholder also fails, UnsetValue makes the binding use its fallback value.
            return GetEmptyAvatar() ?? DependencyProperty.UnsetValue;
        }
        /// <summary>
        /// Splits on single spaces, skips blank pieces and upper-cases the first letter of the
        /// first two words. "blue  green sky" gives "BG"; null or blank input gives an empty
        /// string.
        /// </summary>
        string TransformFunc(string s)
        {
            if (s == null) return string.Empty;
            return string.Join("", s.Split(' ').Where(x => !string.IsNullOrWhiteSpace(x)).Take(2).Select(x => Char.ToUpperInvariant(x[0]).ToString()));
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private BitmapImage GetEmptyAvatar()
        {
            try
            {
                // Only a successful load is cached, so after a failed load the next call tries
                // again.
                if (_emptyAvatar == null)
                {
                    using (var resourceAsStream = ResourcesHelper.GetResourceAsStream("avatar.gif"))
                    {
                        var imageBrush = new BitmapImage();

                        imageBrush.BeginInit();
                        imageBrush.CacheOption = BitmapCacheOption.OnLoad;
                        imageBrush.StreamSource = resourceAsStream;
                        imageBrush.EndInit();
                        imageBrush.Freeze();

                        _emptyAvatar = imageBrush;
                    }
                }
                return _emptyAvatar;
            }
            catch
            {
            }
            return null;
        }
    }
}
