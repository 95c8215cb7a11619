using System.Drawing;
using System.IO;

namespace Evtalix.SimpleAvatar
{
    /// <summary>
    /// Provides extending methods for manipulation of bytes and a Stream, when it's an image.
    /// </summary>
    public static class AvatarImageExtender
    {
        /// <summary>
        /// The returned Image keeps reading from a stream over the source bytes for its lifetime.
        /// </summary>
        public static Image ToImage(this byte[] source)
        {
            var ms = new MemoryStream(source);
            return Image.FromStream(ms);
        }

        /// <summary>
        /// The caller owns the returned stream and must dispose it.
        /// </summary>
        public static Stream ToStream(this byte[] source)
        {
            return new MemoryStream(source);
        }

        public static void SaveTo(this byte[] source, string fileName)
        {
            using (var image = source.ToImage())
            {
                image.Save(fileName);
            }
        }
    }
}
