/*
 * Declares two dwmapi calls and the MARGINS struct that the frame call takes, laid out
 * sequentially to match the native field order.
 */
using System;
using System.Runtime.InteropServices;

namespace WPF_WebBrowserProject
{
    /// <summary>
    /// The desktop window manager calls GlassWindow uses (dwmapi.dll).
    /// </summary>
    class NonClientRegionAPI
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct MARGINS
        {
            public int cxLeftWidth;
            public int cxRightWidth;
            public int cyTopHeight;
            public int cyBottomHeight;
        }

        /// <summary>
        /// PreserveSig false turns a failing HRESULT into an exception and returns the native out
        /// value as the bool.
        /// </summary>
        [DllImport("dwmapi.dll", PreserveSig = false)]
        public static extern bool DwmIsCompositionEnabled();

        [DllImport("dwmapi.dll")]
        public static extern int DwmExtendFrameIntoClientArea(IntPtr hwnd, ref MARGINS pMarInset);
    }
}
