/*
 * Turns an IPictureDisp picture, read as a 32-bit DIB section with per-pixel alpha, into a GDI+
 * ARGB Bitmap. Both methods call GetObjectDIBSection to get the size and pixel address, then read
 * the bits as RGBQUAD values. ConvertWithAlphaBlend blanks fully transparent pixels in place and
 * has GDI AlphaBlend draw the picture into the new bitmap. ConvertPixelByPixel copies each visible
 * pixel itself with SetPixel. Each method disposes the new bitmap and returns null if filling it
 * throws.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Media.TextFormatting;

namespace Evtalix.Office.Outlook.Extensions
{
    internal class IPictureDispConverter
    {
        /// <summary>
        /// BlendOp value for AlphaBlend; source-over is the only operation that function defines.
        /// </summary>
        public const Byte AC_SRC_OVER = 0;
        /// <summary>
        /// AlphaFormat flag telling AlphaBlend to use the alpha byte of each source pixel, which it
        /// expects to be premultiplied into the color bytes.
        /// </summary>
        public const Byte AC_SRC_ALPHA = 1;

        // http://msdn.microsoft.com/library/default.asp?url=/library/en-us/gdi/bitmaps_9used.asp
        [DllImport("gdi32.dll", EntryPoint = "GdiAlphaBlend")]
        public static extern bool AlphaBlend(
            IntPtr hdcDest,
            int nXOriginDest,
            int nYOriginDest,
            int nWidthDest,
            int nHeightDest,
            IntPtr hdcSrc,
            int nXOriginSrc,
            int nYOriginSrc,
            int nWidthSrc,
            int nHeightSrc,
            BLENDFUNCTION blendFunction

        );

        // http://msdn.microsoft.com/library/default.asp?url=/library/en-us/gdi/bitmaps_4ewb.asp		
        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern bool DeleteDC(IntPtr hdc);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern bool DeleteObject(IntPtr hObject);

        // http://msdn.microsoft.com/library/default.asp?url=/library/en-us/gdicpp/GDIPlus/GDIPlusReference/Functions/GdipCreateBitmapFromHBITMAP.asp
        [DllImport("gdiplus.dll", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern int GdipCreateBitmapFromHBITMAP(
            IntPtr hbitmap,
            IntPtr hpalette, // Use Zero if no palette
            out IntPtr bitmap);

        // from wingdi.h
        public struct BLENDFUNCTION
        {
            public byte BlendOp;
            public byte BlendFlags;
            public byte SourceConstantAlpha;
            public byte AlphaFormat;

            public BLENDFUNCTION(byte op, byte flags, byte alpha, byte format)
            {
                BlendOp = op;
                BlendFlags = flags;
                SourceConstantAlpha = alpha;
                AlphaFormat = format;
            }
        }

        // from wingdi.h
        public struct BITMAP
        {
            public int bmType;
            public int bmWidth;
            public int bmHeight;
            public int bmWidthBytes;
            public short bmPlanes;
            public short bmBitsPixel;
            public IntPtr bmBits;
        }

        /// <summary>
        /// Matches the blue, green, red, alpha byte order of one 32-bit DIB pixel; the methods
        /// below read rgbReserved as the alpha channel.
        /// </summary>
        public struct RGBQUAD
        {
            public byte rgbBlue;
            public byte rgbGreen;
            public byte rgbRed;
            public byte rgbReserved;
        }

        public struct BITMAPINFOHEADER
        {
            public int biSize;
            public int biWidth;
            public int biHeight;
            public short biPlanes;
            public short biBitCount;
            public int biCompression;
            public int biSizeImage;
            public int biXPelsPerMeter;
            public int biYPelsPerMeter;
            public int biClrUsed;
            public int bitClrImportant;
        }

        public struct DIBSECTION
        {
            public BITMAP dsBm;
            public BITMAPINFOHEADER dsBmih;
            public int dsBitField1;
            public int dsBitField2;
            public int dsBitField3;
            public IntPtr dshSection;
            public int dsOffset;
        }

        /// <summary>
        /// Passing the marshaled size of DIBSECTION as nCount asks GDI for the full DIB section
        /// description rather than only the BITMAP part.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "GetObject")]
        public static extern int GetObjectDIBSection(IntPtr hObject, int nCount, ref DIBSECTION lpObject);

        public static unsafe Bitmap ConvertWithAlphaBlend(stdole.IPictureDisp ipd)
        {
            DIBSECTION dib = new DIBSECTION();
            GetObjectDIBSection((IntPtr)ipd.Handle, Marshal.SizeOf(dib), ref dib);

            int width = dib.dsBm.bmWidth;
            int height = dib.dsBm.bmHeight;

            // Writes go straight into the picture's own pixel memory, so the zeroing below changes
            // the source picture itself.
            RGBQUAD* prgb = (RGBQUAD*)dib.dsBm.bmBits;
            for (int x = 0; x < dib.dsBmih.biWidth; x++)
            {
                for (int y = 0; y < dib.dsBmih.biHeight; y++)
                {
                    // Rows are packed with no padding because each pixel is 4 bytes; for a width
                    // of 16, x = 3 and y = 2 give offset 35.
                    int offset = y * dib.dsBmih.biWidth + x;
                    // A fully transparent pixel gets black color bytes, so premultiplied blending
                    // adds nothing from it to the destination.
                    if (prgb[offset].rgbReserved == 0) // alpha
                    {
                        prgb[offset].rgbRed = 0;
                        prgb[offset].rgbGreen = 0;
                        prgb[offset].rgbBlue = 0;
                    }
                }
            }

            Bitmap bmp = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                using (Graphics screenGraphics = Graphics.FromImage(bmp))
                {
                    // This HDC is the blend target and must be released with ReleaseHdc before the
                    // Graphics object is disposed.
                    IntPtr screenGraphicsHDC = screenGraphics.GetHdc();
                    IntPtr sourceHDC = CreateCompatibleDC(screenGraphicsHDC);
                    // The picture's bitmap is selected into a memory DC so it can serve as the
                    // AlphaBlend source; the returned handle is the DC's previous bitmap.
                    IntPtr sourceBitmapHandle = SelectObject(sourceHDC, (IntPtr)ipd.Handle);

                    // Constant alpha 255 leaves the per-pixel alpha as the only weighting;
                    // BlendFlags must be zero.
                    BLENDFUNCTION blend = new BLENDFUNCTION(AC_SRC_OVER, 0, 255, AC_SRC_ALPHA);
                    // GDI reads the DIB in its stored row order, so no vertical flip is done here,
                    // unlike in ConvertPixelByPixel.
                    AlphaBlend(screenGraphicsHDC, 0, 0, width, height, sourceHDC, 0, 0, width, height, blend);

                    // Restoring the previous bitmap before DeleteDC keeps the picture's bitmap
                    // from being left selected into a deleted DC.
                    SelectObject(sourceHDC, sourceBitmapHandle);
                    DeleteDC(sourceHDC);
                    screenGraphics.ReleaseHdc(screenGraphicsHDC);
                }
            }
            catch
            {
                bmp.Dispose();
                return null;
            }

            return bmp;
        }

        public static unsafe Bitmap ConvertPixelByPixel(stdole.IPictureDisp ipd)
        {
            DIBSECTION dib = new DIBSECTION();
            GetObjectDIBSection((IntPtr)ipd.Handle, Marshal.SizeOf(dib), ref dib);

            int width = dib.dsBm.bmWidth;
            int height = dib.dsBm.bmHeight;

            Bitmap bmp = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                RGBQUAD* prgb = (RGBQUAD*)dib.dsBm.bmBits;

                for (int x = 0; x < dib.dsBmih.biWidth; x++)
                {
                    for (int y = 0; y < dib.dsBmih.biHeight; y++)
                    {
                        // The row index is mirrored because a positive biHeight means the bits are
                        // stored bottom row first; with a height of 16, y = 0 reads stored row 15.
                        int offset = (dib.dsBmih.biHeight - 1 - y) * dib.dsBmih.biWidth + x;
                        // Pixels with zero alpha are skipped and keep whatever the new bitmap
                        // already holds.
                        if (prgb[offset].rgbReserved != 0) // alpha
                        {
                            // Color.FromArgb takes alpha, red, green, blue, so the stored BGRA
                            // bytes are reordered here.
                            bmp.SetPixel(
                                x,
                                y,
                                System.Drawing.Color.FromArgb(
                                    prgb[offset].rgbReserved,
                                    prgb[offset].rgbRed,
                                    prgb[offset].rgbGreen,
                                    prgb[offset].rgbBlue));
                        }
                    }
                }
            }
            catch
            {
                bmp.Dispose();
                return null;
            }

            return bmp;
        }
    }
}
