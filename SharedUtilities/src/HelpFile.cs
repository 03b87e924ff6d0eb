using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace SharedUtilities
{
    public static class HelpFile
    {
        /// <summary>
        /// Opens HelpFiles\HelpFile-&lt;lang&gt;.htm beside the program: the full culture name for
        /// Chinese (e.g. zh-Hant), the two-letter name otherwise, and HelpFile-En.htm when that
        /// culture has none. Nothing opens when the English page is missing too.
        /// </summary>
        public static void Show()
        {
            string pathName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            CultureInfo uiCulture = MUISetting.GetUICulture();
            string lang = uiCulture.TwoLetterISOLanguageName == "zh" ? uiCulture.Name : uiCulture.TwoLetterISOLanguageName;

            string helpFilePath = Path.Combine(pathName, "HelpFiles", "HelpFile-" + lang + ".htm");
            if (!File.Exists(helpFilePath))
            {
                helpFilePath = Path.Combine(pathName, "HelpFiles", "HelpFile-En.htm");
            }
            if (File.Exists(helpFilePath))
            {
                Process.Start(helpFilePath);
            }
        }
    }
}
