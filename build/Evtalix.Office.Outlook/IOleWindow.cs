/*
 * Declares the COM IOleWindow interface so a COM object can be cast to it for its native window
 * handle.
 */
using System;
using System.Runtime.InteropServices;


namespace Evtalix.Office.Outlook
{
    [ComImport]
    [Guid("00000114-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleWindow
    {
        /// <summary>
        /// Order must follow the COM vtable after IUnknown.
        /// </summary>
        void GetWindow(out IntPtr phwnd);

        void ContextSensitiveHelp([In, MarshalAs(UnmanagedType.Bool)] bool fEnterMode);
    }
}
