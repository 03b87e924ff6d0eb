/*
 * Changes a window's extended style so task switching leaves it out. It reads the current style
 * with GetWindowLong, sets the tool-window bit, clears the app-window bit and writes the result
 * back with SetWindowLong, leaving all other bits as they were.
 */
using System;
using System.Runtime.InteropServices;

namespace SharedUtilities
{
    public static class DesktopHelper
    {
        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_TOOLWINDOW = 0x00000080;
        private const int WS_EX_APPWINDOW = 0x00040000;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Makes the window a tool window, which Alt-Tab and the taskbar leave out.
        /// </summary>
        public static void HideWindowFromTaskSwitcher(IntPtr hWnd)
        {
            int exStyle = GetWindowLong(hWnd, GWL_EXSTYLE);
            // Clearing WS_EX_APPWINDOW matters because that bit puts a window on the taskbar even
            // when it is a tool window. Example: 0x00040100 becomes 0x00000180.
            SetWindowLong(hWnd, GWL_EXSTYLE, (exStyle | WS_EX_TOOLWINDOW) & ~WS_EX_APPWINDOW);
        }
    }
}
