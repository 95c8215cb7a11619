using System.Drawing;

namespace Evtalix.SimpleAvatar
{
    /// <summary>
    /// Provides extending methods for converting character to color.
    /// </summary>
    public static class CharToColorTranslator
    {
        /// <summary>
        /// Scales the char code into an OLE (0x00BBGGRR) value: 'A' (65) gives 84500, so R=20,
        /// G=74, B=1.
        /// </summary>
        public static Color ToColor(this char symbol)
        {
            return ColorTranslator.FromOle(symbol * 1300);
        }
    }
}
