using System.Resources;
using System.Windows;
using System;
using System.Reflection;
using System.Globalization;

namespace SharedUtilities
{
    // Get the MUI,by File + Key
    // File
    //      *.resx, if the file name is CommonUI.resx, the input is CommonUI
    // Key
    //      XML attribute, e.g. <data name="LiveName" xml:space="preserve"><value>Live 名稱:</value></data> 
    //      The 'name' attribute is the key, 
    //      in this sample the key is LiveName
    public static class MUISetting
    {
        /// <summary> 
        /// Specifies the culture that is used when looking up a string resource.
        /// </summary> 
        public static CultureInfo UICulture;

        /// <summary> 
        /// Specifies the Resource Manager of this software.
        /// </summary> 
        public static ResourceManager multiLanguage;

        /// <summary> 
        /// Loads the resources into the MUI resources.
        /// </summary> 
        /// <param name="source">the resources, it could be resx tag in sample screen location XAML file. </param>
        /// <param name="Source">*.resx</param>
        /// <param name="sKeyWord">the XML attribute <data name="LiveName" xml:space="preserve"><value>Live 名稱:</value></data> in this sample the key is LiveName.</param>
        /// <returns>A string which the Language Key specified</returns>
        public static string GetMUIString(this UIElement source, string sSpaceName, string Source, string sKeyWord)
        {
            //Specify the UICulture when getting the corresponding MUI.
            UICulture = GetUICulture();
            // The base name is namespace + ".LanguageResources." + file name. GetExecutingAssembly
            // is this library, so the resx must be embedded here, not in the caller. Each call
            // replaces the shared manager.
            multiLanguage = new ResourceManager(sSpaceName + ".LanguageResources." + Source, Assembly.GetExecutingAssembly());
            // Returns null when no culture in the fallback chain has the key. Throws when the base
            // resources are missing.
            string sValue = multiLanguage.GetString(sKeyWord, UICulture);

            return sValue;
        }

        public static void UpdateUICulture(this UIElement source)
        {
            UICulture = GetUICulture();
        }

        /// <summary>
        /// An HKCU LanguageOverride value takes priority over the thread UI culture. An invalid
        /// culture name or a registry error falls back to CurrentUICulture.
        /// </summary>
        public static CultureInfo GetUICulture()
        {
            CultureInfo cultureInfo;
            try
            {   // Make sure the UIApplication could work on the Windows Environment
                // SR Touch App suite C# could use Registry class like C++/CLI
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser;
                // Read the System.Globalization.CurrentUICulture (GUI Language)
                if (key.OpenSubKey(@"SOFTWARE\OEM\SRTouchEngineAndApplicationSuite") != null)
                {// Check whether the SRTouch UI Language exists or not
                    if (key.OpenSubKey(@"SOFTWARE\OEM\SRTouchEngineAndApplicationSuite").GetValue("LanguageOverride") != null)
                    {//ENG as default, CHT as std
                        cultureInfo = CultureInfo.GetCultureInfo(key.OpenSubKey(@"SOFTWARE\OEM\SRTouchEngineAndApplicationSuite").GetValue("LanguageOverride").ToString());
                    }
                    else
                    {
                        cultureInfo = System.Globalization.CultureInfo.CurrentUICulture;
                    }
                }
                else
                {
                    cultureInfo = System.Globalization.CultureInfo.CurrentUICulture;
                }
            }
            catch
            {
                cultureInfo = System.Globalization.CultureInfo.CurrentUICulture;
            }

            // Traditional Chinese regional names, including the legacy zh-CHT, collapse to zh-Hant
            // so one resource set serves them all. Only these exact names match.
            if (cultureInfo.Name == "zh-TW" || cultureInfo.Name == "zh-HK" || cultureInfo.Name == "zh-MO" || cultureInfo.Name == "zh-CHT")
            {
                cultureInfo = CultureInfo.GetCultureInfo("zh-Hant");
            }
            return cultureInfo;
        }
    }
}
