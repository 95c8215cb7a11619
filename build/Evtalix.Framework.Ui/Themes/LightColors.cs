using System.Windows.Media;

namespace Evtalix.Framework.Ui.Themes
{
    /// <summary>Defines the <see cref="LightColors" /> stock colors.</summary>
    public static class LightColors
    {
        #region Fields

        /// <summary>The Background color.</summary>
        public static readonly Color Background = Color.FromArgb(255, 255, 255, 255);

        /// <summary>The Contrast color.</summary>
        public static readonly Color Contrast = Color.FromArgb(255, 255, 255, 255);

        /// <summary>The Disabled color.</summary>
        public static readonly Color Disabled = Color.FromArgb(255, 178, 178, 178);

        /// <summary>The Foreground color.</summary>
        public static readonly Color Foreground = Color.FromArgb(255, 33, 33, 33);

        /// <summary>The Highlight color.</summary>
        public static readonly Color Highlight = Color.FromArgb(255, 224, 224, 224);

        /// <summary>The Lowlight color.</summary>
        public static readonly Color Lowlight = Color.FromArgb(255, 64, 64, 64);

        /// <summary>The MiddleLight color.</summary>
        public static readonly Color MiddleLight = Color.FromArgb(255, 119, 119, 119);

        /// <summary>The Semitransparent color.</summary>
        public static readonly Color Semitransparent = Color.FromArgb(170, 255, 255, 255);

        /// <summary>The Transparent color.</summary>
        public static readonly Color Transparent = Color.FromArgb(0, 255, 255, 255);

        #endregion Fields
    }
}
