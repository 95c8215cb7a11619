/*
 * Renders text centred on a filled shape and returns it as PNG bytes. Each fluent method
 * overwrites one field or a group of fields and returns the same instance, so settings persist
 * across Draw calls on that instance. Draw reads every field at call time, then builds and
 * disposes its drawing objects within the call.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;

namespace Evtalix.SimpleAvatar
{
    /// <summary>
    /// Draws an avatar: text (usually initials) centred on a filled rectangle or ellipse, as PNG
    /// bytes. Set up fluently, e.g. new Avatar().AsRectangle().Fill(color).SetSize(35, 35).
    /// </summary>
    public class Avatar
    {
        /// <summary>
        /// Draw fills an ellipse only when this is AvatarType.Ellipse; any other value gives a
        /// rectangle.
        /// </summary>
        private AvatarType _type = AvatarType.Rectangle;
        private Color _fill = Color.Gray;
        private FontStyle _fontStyle = FontStyle.Regular;
        /// <summary>
        /// This size goes to the Font constructor that measures in points, not pixels.
        /// </summary>
        private int _fontSize = 10;
        private Color _fontColor = Color.White;
        /// <summary>
        /// This is the pixel size of the bitmap. Bitmap throws for a width or height of 0 or less,
        /// so SetSize needs positive values.
        /// </summary>
        private int _width = 32;
        private int _height = 32;

        /// <summary>
        /// Although this is a property, each read builds a new Avatar with the defaults above.
        /// </summary>
        public static Avatar NewAvatar => new Avatar();

        public Avatar AsRectangle()
        {
            _type = AvatarType.Rectangle;
            return this;
        }

        public Avatar Fill(Color color)
        {
            _fill = color;
            return this;
        }

        public Avatar WithFont(FontStyle style, int size, Color color)
        {
            _fontStyle = style;
            _fontSize = size;
            _fontColor = color;
            return this;
        }

        public Avatar SetSize(int width, int height)
        {
            _width = width;
            _height = height;
            return this;
        }

        /// <summary>
        /// The PNG of text passed through transform (for example to take the initials).
        /// </summary>
        public byte[] Draw(string text, Func<string, string> transform)
        {
            using (var bitmap = new Bitmap(_width, _height))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var brush = new SolidBrush(_fill))
            using (var font = new Font(FontFamily.GenericSansSerif, _fontSize, _fontStyle))
            using (var textBrush = new SolidBrush(_fontColor))
            using (var stream = new MemoryStream())
            {
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
                if (_type == AvatarType.Ellipse)
                    graphics.FillEllipse(brush, 0, 0, _width, _height);
                else
                    graphics.FillRectangle(brush, 0, 0, _width, _height);

                var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
                // transform runs once per Draw. Its result is centred both ways in the full bitmap
                // rectangle, and text wider than that rectangle is clipped.
                graphics.DrawString(transform(text), font, textBrush, new RectangleF(0, 0, _width, _height), format);
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
