using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace PrireTro
{
    public class WM_WINDOW_MESSAGE
    {
        /// <summary>
        /// Posted to the browser window when the download strip is shown (wParam 1) or hidden
        /// (wParam 0); WM_USER + 301.
        /// </summary>
        public const uint WM_DL_WINDOW_VIS = 1325;
    }

    /// <summary>
    /// The user32 calls the browser parts share, and the browser's settings.
    /// </summary>
    public class WM_Win32
    {
        [DllImport("user32.dll", EntryPoint = "FindWindow", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", EntryPoint = "PostMessage", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool PostMessage(IntPtr hWnd, uint Msg, UInt32 wParam, UInt32 lParam);

        [DllImport("user32.dll", EntryPoint = "RegisterWindowMessage", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern uint RegisterWindowMessage(string lpString);

        [DllImport("user32")]
        public static extern bool SetProp(IntPtr hWnd, string lpString, IntPtr hData);

        /// <summary>
        /// The full-screen dialog the download strip shows behind its panels.
        /// </summary>
        public static CloseDialog m_CloseDialog = null;

        // Settings, kept with the suite's others under HKCU\SOFTWARE\OEM\SRTouchEngineAndApplicationSuite.
        public const string SettingKey = @"SOFTWARE\OEM\SRTouchEngineAndApplicationSuite\" + "TouchBrowser";
        public static bool bIsSR = false;
        public static bool bIsEmbedded = false;
        public static bool bIsWT1 = false;
        public static bool bDualScreenMode = false;
        public static bool bEnableSetClipAsHomePage = false;

        static WM_Win32()
        {
            LoadSetting();
        }

        /// <summary>
        /// null becomes "".
        /// </summary>
        public static void CheckStringNull(ref string inString)
        {
            if (inString == null)
                inString = "";
        }

        /// <summary>
        /// Makes sure a WPF Application exists, so WPF windows (CloseDialog) can be shown from a
        /// Windows Forms host; it stays until the process ends.
        /// </summary>
        public static void CallHostInit()
        {
            if (System.Windows.Application.Current == null)
            {
                new System.Windows.Application().ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;
            }
        }

        /// <summary>
        /// Sets whether the clip (rather than a URL) is the home page, and with bSave writes the
        /// settings and the home page to the registry.
        /// </summary>
        public static void SaveSetting(bool bSave, bool bClipAsHomePage)
        {
            bEnableSetClipAsHomePage = bClipAsHomePage;
            if (!bSave)
                return;
            try
            {
                RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingKey);
                if (key == null)
                    return;
                key.SetValue("IsSR", bIsSR ? 1 : 0, RegistryValueKind.DWord);
                key.SetValue("IsEmbedded", bIsEmbedded ? 1 : 0, RegistryValueKind.DWord);
                key.SetValue("IsWT1", bIsWT1 ? 1 : 0, RegistryValueKind.DWord);
                key.SetValue("DualScreenMode", bDualScreenMode ? 1 : 0, RegistryValueKind.DWord);
                key.SetValue("EnableSetClipAsHomePage", bEnableSetClipAsHomePage ? 1 : 0, RegistryValueKind.DWord);
                key.SetValue("FirstHomePage", RegisterHelper.sFirstHomePage);
                key.Close();
            }
            catch
            { }
        }

        /// <summary>
        /// Reads the settings; a missing key or value leaves the default (false).
        /// </summary>
        private static void LoadSetting()
        {
            try
            {
                RegistryKey key = Registry.CurrentUser.OpenSubKey(SettingKey);
                if (key == null)
                    return;
                bIsSR = ReadBool(key, "IsSR");
                bIsEmbedded = ReadBool(key, "IsEmbedded");
                bIsWT1 = ReadBool(key, "IsWT1");
                bDualScreenMode = ReadBool(key, "DualScreenMode");
                bEnableSetClipAsHomePage = ReadBool(key, "EnableSetClipAsHomePage");
                key.Close();
            }
            catch
            { }
        }

        private static bool ReadBool(RegistryKey key, string name)
        {
            object o = key.GetValue(name);
            return o != null && Convert.ToInt32(o) != 0;
        }
    }

    public class RegisterHelper
    {
        private static string m_sFirstHomePage = "";

        static RegisterHelper()
        {
            try
            {
                RegistryKey key = Registry.CurrentUser.OpenSubKey(WM_Win32.SettingKey);
                if (key != null)
                {
                    object oHome = key.GetValue("FirstHomePage");
                    if (oHome != null)
                        m_sFirstHomePage = oHome.ToString();
                    key.Close();
                }
            }
            catch
            { }
        }

        /// <summary>
        /// The home page the browser opens; never null. Setting it writes it to the registry
        /// with the other settings.
        /// </summary>
        public static string sFirstHomePage
        {
            get { return m_sFirstHomePage; }
            set
            {
                m_sFirstHomePage = value ?? "";
                WM_Win32.SaveSetting(true, WM_Win32.bEnableSetClipAsHomePage);
            }
        }
    }
}
