using System;
using System.IO;
using Microsoft.Win32;

namespace SharedUtilities
{
    /// <summary>
    /// Values the suite's programs keep under HKCU\SOFTWARE\OEM\SRTouchEngineAndApplicationSuite\
    /// &lt;program&gt;. A missing key or value, or a registry error, gives the default, as
    /// MUISetting does for LanguageOverride.
    /// </summary>
    internal static class SuiteRegistry
    {
        private const string RootKey = @"SOFTWARE\OEM\SRTouchEngineAndApplicationSuite\";

        public static string GetString(string program, string name, string defaultValue)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RootKey + program))
                {
                    object value = key == null ? null : key.GetValue(name);
                    if (value != null)
                    {
                        return value.ToString();
                    }
                }
            }
            catch
            {
            }
            return defaultValue;
        }

        // An install folder from the registry may lack its trailing separator; callers append the
        // file name directly.
        public static string GetFolder(string program, string name)
        {
            string folder = GetString(program, name, AppDomain.CurrentDomain.BaseDirectory);
            if (!folder.EndsWith(@"\") && !folder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                folder += @"\";
            }
            return folder;
        }
    }

    public static class MyJournalRegistryTheme
    {
        private const string Program = "MyJournal";

        public static string WindowTitle
        {
            get { return SuiteRegistry.GetString(Program, "WindowTitle", "MyJournal"); }
        }

        /// <summary>
        /// The scale a new clip starts at, as a percentage: 100 is full size.
        /// </summary>
        public static int DefaultScaleRatio
        {
            get
            {
                int ratio;
                return int.TryParse(SuiteRegistry.GetString(Program, "DefaultScaleRatio", "100"), out ratio) ? ratio : 100;
            }
        }

        /// <summary>
        /// The journal's snapshot file, relative to WCConstant.AppDir; empty takes no snapshot.
        /// </summary>
        public static string SnapshotPath
        {
            get { return SuiteRegistry.GetString(Program, "SnapshotPath", @"Snapshot\MyJournal.jpg"); }
        }

        public static string InstallPath
        {
            get { return SuiteRegistry.GetFolder(Program, "InstallPath"); }
        }

        public static string ExeFile
        {
            get { return SuiteRegistry.GetString(Program, "ExeFile", "MyJournalsNS.exe"); }
        }
    }

    public static class TouchBrowserRegistry
    {
        /// <summary>
        /// The browser's window title, the one PrireTro.WM_WINDOWNAME.WindowTitleName gives it.
        /// </summary>
        public static string WindowTitle
        {
            get { return SuiteRegistry.GetString("TouchBrowser", "WindowTitle", "TouchBrowser "); }
        }
    }

    public static class WebClipRegistry
    {
        /// <summary>
        /// The journal ("collections theme") window's handle, which the journal leaves in the
        /// registry while it runs; zero when it is not there.
        /// </summary>
        public static IntPtr GetCollectionsThemeHWND()
        {
            long hwnd;
            long.TryParse(SuiteRegistry.GetString("MyJournal", "CollectionsThemeHWND", "0"), out hwnd);
            return new IntPtr(hwnd);
        }
    }

    public static class ScrapbookRegistry
    {
        private const string Program = "Scrapbook";

        public static string Installpath
        {
            get { return SuiteRegistry.GetFolder(Program, "InstallPath"); }
        }

        public static string ExeFile
        {
            get { return SuiteRegistry.GetString(Program, "ExeFile", "Scrapbook.exe"); }
        }

        public static string WindowTitle
        {
            get { return SuiteRegistry.GetString(Program, "WindowTitle", "Scrapbook"); }
        }
    }

    // Messages the scrapbook window handles, numbered from WM_USER + 0x100 as the journal's are.
    public enum ScrapbookMessage
    {
        SaveClipboard = 0x0500,
    }
}
