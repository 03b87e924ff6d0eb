/*
 * Turns the display back to landscape through the Win32 display settings API: RotateToDefault
 * reads the current mode into one shared DEVMODE, rewrites its orientation and, for portrait
 * modes, its resolution, then applies the result and stores it in the registry.
 */
using System;
using System.Runtime.InteropServices;

namespace MyJournalsNS
{
    internal class NativeMethods
    {
        public const int ENUM_CURRENT_SETTINGS = -1;
        public const int DMDO_DEFAULT = 0;         // 橫向
        public const int DMDO_90 = 1;              // 直向
        public const int DMDO_180 = 2;             // 倒橫向
        public const int DMDO_270 = 3;             // 倒直向
        public const int CDS_UPDATEREGISTRY = 0x00000001;
        public const int CDS_TEST = 0x00000002;
        public const int DISP_CHANGE_SUCCESSFUL = 0;
        public const int DISP_CHANGE_RESTART = 1;
        public const int DISP_CHANGE_FAILED = -1;

        [DllImport("user32.dll")]
        public static extern int EnumDisplaySettings(string lpszDeviceName, int iModeNum, ref DEVMODE lpDevMode);

        [DllImport("user32.dll")]
        public static extern int ChangeDisplaySettings(ref DEVMODE lpDevMode, int dwFlags);
    }

    public static class ScreenRotation
    {
        static DEVMODE dm = new DEVMODE();
        static ScreenRotation()
        {
            // DEVMODE must carry its own size in dmSize before EnumDisplaySettings will fill it;
            // the name fields start as 32 NUL characters.
            dm.dmDeviceName = new String(new char[32]);
            dm.dmFormName = new String(new char[32]);
            dm.dmSize = (short)Marshal.SizeOf(dm);
        }

        public static void RotateToDefault()
        {
            // A null device name reads the current display's mode; a zero return leaves the
            // settings untouched.
            if (NativeMethods.EnumDisplaySettings(null, NativeMethods.ENUM_CURRENT_SETTINGS, ref dm) != 0)
            {

                switch (dm.dmDisplayOrientation)
                {
                    // Upside-down landscape needs only its orientation reset, since its size
                    // already matches; any other orientation value passes through unchanged.
                    case NativeMethods.DMDO_DEFAULT:
                    case NativeMethods.DMDO_180:
                        dm.dmDisplayOrientation = NativeMethods.DMDO_DEFAULT;
                        break;
                    case NativeMethods.DMDO_90:
                    case NativeMethods.DMDO_270:
                        // Portrait modes report swapped dimensions, so they are exchanged back:
                        // 1080 by 1920 at 90 degrees becomes 1920 by 1080 at the default
                        // orientation.
                        int temp = dm.dmPelsHeight;
                        dm.dmPelsHeight = dm.dmPelsWidth;
                        dm.dmPelsWidth = temp;
                        dm.dmDisplayOrientation = NativeMethods.DMDO_DEFAULT;
                        break;
                }
                try
                {
                    NativeMethods.ChangeDisplaySettings(ref dm, NativeMethods.CDS_UPDATEREGISTRY);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
