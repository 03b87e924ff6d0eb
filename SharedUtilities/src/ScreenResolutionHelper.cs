using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace SharedUtilities
{
    /// <summary>
    /// Screens and DPI for a machine with two screens one above the other: the upper screen is
    /// the one with the smallest top, the lower the one with the largest. With one screen both
    /// are that screen.
    /// </summary>
    public static class ScreenResolutionHelper
    {
        private const double DPI_BASE = 96.0;
        private const int LOGPIXELSX = 88;
        private const int LOGPIXELSY = 90;

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        /// <summary>
        /// Device pixels per WPF unit of the window's display, e.g. 1.25 at 120 DPI. A window not
        /// yet shown gives the system ratio.
        /// </summary>
        public static void GetDpiFactor(Window window, ref double dpiFactorX, ref double dpiFactorY)
        {
            PresentationSource source = window == null ? null : PresentationSource.FromVisual(window);
            if (source != null && source.CompositionTarget != null)
            {
                Matrix matrix = source.CompositionTarget.TransformToDevice;
                dpiFactorX = matrix.M11;
                dpiFactorY = matrix.M22;
            }
            else
            {
                GetDpiRatioWin32(out dpiFactorX, out dpiFactorY);
            }
        }

        /// <summary>
        /// The system DPI over 96, e.g. 1.5 at 144 DPI.
        /// </summary>
        public static void GetDpiRatioWin32(out double dpiRatioX, out double dpiRatioY)
        {
            IntPtr desktopDC = GetDC(IntPtr.Zero);
            dpiRatioX = GetDeviceCaps(desktopDC, LOGPIXELSX) / DPI_BASE;
            dpiRatioY = GetDeviceCaps(desktopDC, LOGPIXELSY) / DPI_BASE;
            ReleaseDC(IntPtr.Zero, desktopDC);
        }

        public static System.Windows.Forms.Screen GetUpperScreen()
        {
            return System.Windows.Forms.Screen.AllScreens.OrderBy(s => s.Bounds.Top).First();
        }

        public static System.Windows.Forms.Screen GetLowerScreen()
        {
            return System.Windows.Forms.Screen.AllScreens.OrderByDescending(s => s.Bounds.Top).First();
        }

        public static System.Drawing.Point LowerScreenLocation
        {
            get { return GetLowerScreen().Bounds.Location; }
        }
    }
}
