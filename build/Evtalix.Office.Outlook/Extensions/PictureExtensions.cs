using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using stdole;
using Application = Microsoft.Office.Interop.Outlook.Application;
using Exception = System.Exception;

namespace Evtalix.Office.Outlook.Extensions
{
	public static class PictureExtensions
	{
		/// <summary>
		/// Converts an <see cref="System.Drawing.Image"/> into a <see cref="stdole.StdPicture"/>.
		/// </summary>
		/// <param name="image">The image to be converted.</param>
		/// <returns>The converted <paramref name="image"/>.</returns>
		public static StdPicture ToPicture(this Image image)
		{
			// Throws InvalidCastException if the returned picture does not implement StdPicture.
			return (StdPicture) image.ToPictureDisp();
		}

		/// <summary>
		/// Converts an <see cref="System.Drawing.Image"/> into a <see cref="stdole.IPictureDisp"/>.
		/// </summary>
		/// <param name="image">The image to be converted.</param>
		/// <returns>The converted <paramref name="image"/>.</returns>
		public static IPictureDisp ToPictureDisp(this Image image)
		{
			return PictureConverter.ImageToPictureDisp(image);
		}

		/// <summary>
		/// Converts an <see cref="stdole.IPictureDisp"/> into a <see cref="System.Drawing.Image"/>.
		/// </summary>
		/// <param name="pic">The <see cref="stdole.IPictureDisp"/> to be converted.</param>
		/// <returns>The converted object.</returns>
		/// <remarks>
		/// See http://social.msdn.microsoft.com/Forums/en/csharpgeneral/thread/835b752c-6ca1-410e-8eef-1967b28a27aa
		/// </remarks>
		public static Bitmap ToImage(this IPictureDisp pic)
		{
			return IPictureDispConverter.ConvertPixelByPixel(pic);
		}

        /// <summary>
        ///     Convert the IPictureDisp to an icon.
        /// </summary>
        /// <param name="pic">The IPictureDisp to convert.</param>
        /// <returns>The converted IPictureDisp as Icon</returns>
        public static Icon ToIcon(this IPictureDisp pic)
		{
			using (var bitmap = pic.ToImage())
			{
				// GetHicon creates a separate icon handle, so the icon stays usable after the
				// bitmap is disposed here.
				return Icon.FromHandle(bitmap.GetHicon());
			}
		}

		/// <summary>
		/// Converts an <see cref="System.Drawing.Icon"/> into a <see cref="stdole.StdPicture"/>.
		/// </summary>
		/// <param name="icon">The icon to be converted.</param>
		/// <returns>The converted <paramref name="icon"/>.</returns>
		public static StdPicture ToPicture(this Icon icon)
		{
			return (StdPicture) icon.ToPictureDisp();
		}

		/// <summary>
		/// Converts an <see cref="System.Drawing.Icon"/> into a <see cref="stdole.IPictureDisp"/>.
		/// </summary>
		/// <param name="icon">The icon to be converted.</param>
		/// <returns>The converted <paramref name="icon"/>.</returns>
		public static IPictureDisp ToPictureDisp(this Icon icon)
		{
			return icon.ToBitmap().ToPictureDisp();
		}

		/// <summary>
		/// Returns exactly what GetImageMso returns.
		/// </summary>
		public static Image GetImageMsoWithLogo(Application application, string imageMso)
		{
			return GetImageMso(application, imageMso);
		}

		/// <summary>
		/// Retrieve an image from an MSO Document
		/// </summary>
		/// <param name="application"></param>
		/// <param name="imageMso"></param>
		/// <remarks>
		/// http://www.msofficeforums.com/vba-code-customization-ribbons/35466-extracting-imagemso-icons-used-custom-ribbon-controls.html
		/// Please ensure your document object exists, and is of the type your are trying to get the image mso from.
		/// </remarks>
		/// <returns>Image from IPictureDisp</returns>
		public static Image GetImageMso(Application application, string imageMso)
		{
			// The picture is copied pixel by pixel through ToImage, so the result is a Bitmap
			// rather than the COM picture.
			return OlApplicationWrapper.GetImageMsoAsIPictureDisp(application, imageMso).ToImage();
		}

		#region Converting Image - IPictureDisp
		/// <summary>
		/// Helperclass to convert an Image (bitmap) into an IPictureDisp
		/// </summary>
		private class PictureConverter : AxHost
		{
			/// <summary>
			/// The base constructor needs a class id string, but the private constructor means this
			/// class is never instantiated. It is used only through its static methods.
			/// </summary>
			private PictureConverter()
				: base(string.Empty) /* Dummy value for the parameter*/
			{
			}

			/// <summary>
			/// Inheriting AxHost is what makes its protected static GetIPictureDispFromPicture and
			/// GetPictureFromIPicture callable from here.
			/// </summary>
			public static IPictureDisp ImageToPictureDisp(Image image)
			{
				return (IPictureDisp) GetIPictureDispFromPicture(image);
			}

			public static Image PictureDispToImage(IPictureDisp picture)
			{
				return GetPictureFromIPicture(picture);
			}
		}
		#endregion
	}
}
