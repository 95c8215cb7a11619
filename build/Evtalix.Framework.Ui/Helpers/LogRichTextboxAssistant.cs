/*
 * Attached property that renders a bound list of log entries into a RichTextBox. Each entry
 * becomes one paragraph holding an 18×18 system icon for its level, its time and its message text,
 * with Debug and lower levels in italics. When the bound value changes, each paragraph is inserted
 * before the current first block, and blocks already in the document are kept. Icons are made by
 * turning a system icon into a GDI bitmap and then into a WPF bitmap source.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Windows.Media;
using NLog;
using Image = System.Windows.Controls.Image;

namespace Evtalix.Framework.Ui.Helpers
{
    public static class LogRichTextboxAssistant
    {
        private static Dictionary<LogLevel, Image> _cachedIcons;

        /// <summary>
        /// GDI's DeleteObject, used to release the bitmap handle created by GetHbitmap.
        /// </summary>
        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObject(IntPtr hObject);

        #region Attached properties
        /// <summary>
        /// Binds two-way by default. The value is a list of (log event, message text) pairs. Only
        /// replacing the whole value fires the callback; changing the list in place does not.
        /// </summary>
        public static readonly DependencyProperty BoundDocument =
            DependencyProperty.RegisterAttached
            (
                "BoundDocument",
                typeof(IList<Tuple<LogEventInfo, string>>),
                typeof(LogRichTextboxAssistant),
                new FrameworkPropertyMetadata
                (
                    null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnBoundDocumentChanged
                )
            );

        private static void OnBoundDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // On any element other than a RichTextBox, the value is ignored.
            var textBox = d as RichTextBox;
            if (textBox == null)
                return;

            // Each block goes in front of the first block, so list order is reversed on screen.
            // Entries A, B and C read C, B, A, followed by whatever was already there.
            foreach (var block in GetBoundDocument(d.GetValue(BoundDocument)))
            {
                if (textBox.Document.Blocks.FirstBlock != null)
                {
                    textBox.Document.Blocks.InsertBefore(textBox.Document.Blocks.FirstBlock, block);
                }
                else
                {
                    // Only the first block added to an empty document takes this path.
                    textBox.Document.Blocks.Add(block);
                }
            }
        }
        #endregion

        #region Attached properties methods
        public static void SetBoundDocument(DependencyObject dp, string value)
        {
        }

        /// <summary>
        /// Lazily yields one paragraph per log pair; a value that is not such a list yields
        /// nothing.
        /// </summary>
        public static IEnumerable<Block> GetBoundDocument(object value)
        {

            var logs = value as IList<Tuple<LogEventInfo, string>>;

            if (logs != null)
            {
                foreach (var log in logs)
                {
                    var block = GetBlock(log);
                    yield return block;
                }
            }
        }

        private static Block GetBlock(Tuple<LogEventInfo, string> log)
        {
            // A zero margin keeps entries on consecutive lines with no paragraph spacing.
            var paragraph = new Paragraph
            {
                Margin =  new Thickness(0, 0, 0, 0)
            };



            var inlineUIContainer = new InlineUIContainer();
            inlineUIContainer.BaselineAlignment = BaselineAlignment.TextTop;
            inlineUIContainer.BeginInit();
            inlineUIContainer.Child = GetLevelIcon(log.Item1);
            inlineUIContainer.EndInit();
            paragraph.Inlines.Add(inlineUIContainer);

            // "T" is the current culture's long time pattern, so the text reads like " 14:05:09
            // Connected".
            var run = new Run($" {log.Item1.TimeStamp:T} {log.Item2}");
            // NLog levels are ordered, so this matches both Trace and Debug.
            if (log.Item1.Level <= LogLevel.Debug)
            {
                run.FontStyle = FontStyles.Italic;
            }

            paragraph.Inlines.Add(run);

            return paragraph;
        }

        private static Image GetLevelIcon(LogEventInfo log)
        {
            _cachedIcons = new Dictionary<LogLevel, Image>();
            Image image;
            if (_cachedIcons.TryGetValue(log.Level, out image))
                return image;

            // Requests the 18×18 size of the system icon; the bitmap source and the Image use the
            // same size.
            Icon icon = new Icon(GetSysIcon(log.Level), 18, 18);
            using (MemoryStream iconStream = new MemoryStream())
            {
                using (var bitmap = icon.ToBitmap())
                {
                    // GetHbitmap creates an unmanaged GDI bitmap that the garbage collector does
                    // not free. The finally block deletes it even if the conversion throws.
                    var hBitmap = bitmap.GetHbitmap();
                    System.Windows.Media.Imaging.BitmapSource imageSource;
                    try
                    {
                        imageSource = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(18, 18));
                    }
                    finally
                    {
                        DeleteObject(hBitmap);
                    }

                    var imageIcon = new Image();
                    imageIcon.BeginInit();
                    imageIcon.Source = imageSource;
                    // Stretch.None with nearest-neighbor scaling keeps the small icon at pixel
                    // size without blurring.
                    imageIcon.Stretch = System.Windows.Media.Stretch.None;
                    imageIcon.Width = 18;
                    imageIcon.Height = 18;
                    RenderOptions.SetBitmapScalingMode(imageIcon, BitmapScalingMode.NearestNeighbor);
                    imageIcon.EndInit();

                    _cachedIcons.Add(log.Level, imageIcon);
                    return imageIcon;
                }
            }
        }

        /// <summary>
        /// Error and Fatal map to the Error icon, Warn to Warning, and Debug and Trace to
        /// Exclamation. Info, Off and any other level map to Information.
        /// </summary>
        public static Icon GetSysIcon(LogLevel level)
        {
            if (level == LogLevel.Error)
            {
                return SystemIcons.Error;
            }
            if (level == LogLevel.Debug)
            {
                return SystemIcons.Exclamation;
            }
            if (level == LogLevel.Fatal)
            {
                return SystemIcons.Error;
            }
            if (level == LogLevel.Info)
            {
                return SystemIcons.Information;
            }
            if (level == LogLevel.Warn)
            {
                return SystemIcons.Warning;
            }
            if (level == LogLevel.Trace)
            {
                return SystemIcons.Exclamation;
            }

            if (level == LogLevel.Off)
            {
                return SystemIcons.Information;
            }

            return SystemIcons.Information;
        }

        #endregion
    }
}
