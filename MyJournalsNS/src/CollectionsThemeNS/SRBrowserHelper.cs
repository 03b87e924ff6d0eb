/*
 * Finds the touch browser's top-level window by the title in TouchBrowserRegistry.WindowTitle,
 * then reports whether it exists, brings it forward, or posts it a registered message asking it to
 * show its cropping window. Each method repeats the lookup, so no window handle is kept between
 * calls.
 */
using MyWindowMessage;
using System;

namespace CollectionsThemeNS
{
    static class SRBrowserHelper
    {
        public const Int32 GW_HWNDFIRST = 0;
        public const Int32 GW_HWNDNEXT = 2;
        public const Int32 HWND_TOP = 0;
        public const Int32 HWND_TOPMOST = -1;
        public const Int32 SWP_NOSIZE = 0x1;
        public const Int32 SWP_SHOWWINDOW = 0x40;
        public const Int32 SW_RESTORE = 9;
        public const Int32 SW_MINIMIZE = 6;
        public const Int32 SW_MAXIMIZE = 3;
        /// <summary>
        /// RegisterWindowMessage returns the same id for the same string in every process of the
        /// session, so a window registering this identical string recognizes the posted message.
        /// </summary>
        static UInt32 iSRShowCropWin = Win32.RegisterWindowMessage("SRShowCroppingWindow");

        public static bool IsLaunched()
        {
            IntPtr hwnd = Win32.FindWindow(null, SharedUtilities.TouchBrowserRegistry.WindowTitle);
            if (hwnd == IntPtr.Zero)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        
        public static void Show()
        {
            IntPtr hwnd = Win32.FindWindow(null, SharedUtilities.TouchBrowserRegistry.WindowTitle);
            if (hwnd != IntPtr.Zero)
            {
                Win32.ShowWindow(hwnd, SW_RESTORE);
                // SWP_NOSIZE keeps the current width and height, so the zero size arguments are
                // ignored.
                Win32.SetWindowPos(hwnd, HWND_TOP, 0, 0, 0, 0, SWP_NOSIZE);
                Win32.SetForegroundWindow(hwnd);
            }
        }

        public static void DoWebClip()
        {
            IntPtr iHWND = Win32.FindWindow(null, SharedUtilities.TouchBrowserRegistry.WindowTitle);
            Win32.PostMessage(iHWND, (int)iSRShowCropWin, 0, 0);
        }
    }
}
