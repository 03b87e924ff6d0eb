/*
 * Looks up localized UI strings from embedded resource sets, taking the culture from a per-user
 * registry override when one is set and from the thread's current UI culture otherwise.
 * GetMUIString resolves the culture on every call. It then stores that culture and a freshly built
 * ResourceManager in the shared static fields before reading the key. Traditional Chinese regional
 * cultures are folded into one neutral culture.
 */
using System.Text;
using Microsoft.Win32;
using System.Globalization;
using System.Resources;
using System.Reflection;

namespace SmartPanel
{
    public static class MUISetting
    {
        /// <summary>
        /// Rewritten by both GetMUIString and UpdateUICulture, so the last caller's result is what
        /// the field holds.
        /// </summary>
        public static CultureInfo UICulture;        //多語系語系
        public static ResourceManager multiLanguage;  //多語系物件

        /// <summary>
        /// The base name is namespace plus LanguageResources plus the set name, so (SmartPanel,
        /// SmartMenu) reads SmartPanel.LanguageResources.SmartMenu from the executing assembly; a
        /// key absent from the set yields null from GetString.
        /// </summary>
        public static string GetMUIString(this System.Windows.UIElement source, string sSpaceName, string Source, string sKeyWord)
        {
            UICulture = GetUICulture();
            multiLanguage = new ResourceManager(sSpaceName + ".LanguageResources."+Source, Assembly.GetExecutingAssembly());

            string szResult = multiLanguage.GetString(sKeyWord, UICulture);
            return szResult;
        }

        /// <summary>
        /// Update mui setting in registry. Call this function while system setting on multi-language is changed.
        /// </summary>
        public static void UpdateUICulture(this System.Windows.UIElement source)
        {
            UICulture = GetUICulture();
        }


        private static CultureInfo GetUICulture()
        {
            CultureInfo ulngCurrentLanguage = null;

            try
            {
                RegistryKey oRegistryKey = Registry.CurrentUser;
                // Any failure in this block, including a LanguageOverride value that is not a
                // valid culture name, lands in the catch and falls back to CurrentUICulture.
                if (oRegistryKey.OpenSubKey("SOFTWARE\\OEM\\SRTouchEngineAndApplicationSuite") != null)
                {
                    if (oRegistryKey.OpenSubKey("SOFTWARE\\OEM\\SRTouchEngineAndApplicationSuite").GetValue("LanguageOverride") != null)
                    {
                        ulngCurrentLanguage = System.Globalization.CultureInfo.GetCultureInfo(oRegistryKey.OpenSubKey("SOFTWARE\\OEM\\SRTouchEngineAndApplicationSuite").GetValue("LanguageOverride").ToString());
                    }
                    else
                    {
                        ulngCurrentLanguage = System.Globalization.CultureInfo.CurrentUICulture;
                    }
                }
                else
                {
                    ulngCurrentLanguage = System.Globalization.CultureInfo.CurrentUICulture;
                }

            }
            catch
            {
                ulngCurrentLanguage = System.Globalization.CultureInfo.CurrentUICulture;
            }

            //TW賦值問題
            if (ulngCurrentLanguage.Name == "zh-TW"
                || ulngCurrentLanguage.Name == "zh-HK"
                || ulngCurrentLanguage.Name == "zh-MO"
                || ulngCurrentLanguage.Name == "zh-CHT")
            {
                // zh-TW, zh-HK, zh-MO and zh-CHT all become zh-Hant, so for example a zh-HK system
                // reads the same resource set as zh-TW.
                ulngCurrentLanguage = CultureInfo.GetCultureInfo("zh-Hant");
            }

            return ulngCurrentLanguage;
        }
    }
}
