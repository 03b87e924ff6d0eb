/*
 * Gives a WPF window a DWM glass frame. When desktop composition is on, it clears the window's
 * composition background to transparent and calls DwmExtendFrameIntoClientArea with margins scaled
 * by the window's DPI.
 */
using System;

using System.Windows;
using System.Drawing;
using System.Windows.Interop;
using System.Windows.Media;

namespace WPF_WebBrowserProject
{
    class GlassWindow
    {
        public static void MakeWindowGlass(Window inWindow, FrameworkElement TargetObject)
        {
            try
            {
                // When composition is off, the window is left unchanged.
                if (NonClientRegionAPI.DwmIsCompositionEnabled()==false)
                {
                    return;
                }
                IntPtr mainWindowPtr = new WindowInteropHelper(inWindow).Handle;

                HwndSource mainWindowSrc = HwndSource.FromHwnd(mainWindowPtr);

                mainWindowSrc.CompositionTarget.BackgroundColor = System.Windows.Media.Color.FromArgb(0, 0, 0, 0);

                System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(mainWindowPtr);
                float dx = g.DpiX;
                float dy = g.DpiY;
                NonClientRegionAPI.MARGINS margins;

                margins = new NonClientRegionAPI.MARGINS();

                // Each margin multiplies 0 by the DPI scale, so every margin is 0 at any DPI; at
                // 144 DPI, 0 * 1.5 is still 0.
                margins.cxLeftWidth = Convert.ToInt32(0* (dx / 96));
                margins.cxRightWidth = Convert.ToInt32(0 * (dx / 96));
                margins.cyTopHeight = Convert.ToInt32(0 * (dx / 96));
                margins.cyBottomHeight = Convert.ToInt32(0 * (dx / 96));

                int hr = NonClientRegionAPI.DwmExtendFrameIntoClientArea(mainWindowSrc.Handle, ref margins);
            }
            catch (DllNotFoundException)
            {
                // If the DWM library cannot be loaded, the window falls back to a white
                // background.
                inWindow.Background = System.Windows.Media.Brushes.White;
            }
        }
    }
}
