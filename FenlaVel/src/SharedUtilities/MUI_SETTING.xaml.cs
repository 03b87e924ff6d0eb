using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Resources;
using System.Globalization;
using System.Reflection;
 using Microsoft.Win32;

#pragma warning disable 1591
#pragma warning disable 1573
#pragma warning disable 1570
#pragma warning disable 1572
#pragma warning disable 1658

namespace SharedUtilities
{
    /// <summary>
    /// Global  Class to Support Multi Language.
    /// </summary>
    public static class MUISetting
    {
        /// <summary>
        /// Determine what language source
        /// </summary>
        public static CultureInfo UICulture;
        /// <summary>
        /// Suport Multi-Language resource manager resource 
        /// </summary>
        public static ResourceManager multiLanguage;

        /// <summary>
        /// Get CHS Contents in Language Source File
        /// </summary>
        /// <param name="source">Source UI Interface</param>
        /// <param name="sSpaceName"> Project Name\\\\Language Source Directory\\\\File name in there  Ex:LanguageResources(Directory)\\Browser(file Name)</param>
        /// <param name="sKeyWord"> String ID </param>
        /// <returns> Return the string String </returns>
        public static string GetMUIString(this UIElement source, string sSpaceName, string Source, string sKeyWord)
        {
            // Every call re-reads the culture, so a registry override changed while the program
            // runs takes effect on the next lookup.
            UICulture = GetUICulture();

            
            // The base name is "<sSpaceName>.LanguageResources.<Source>", e.g.
            // "App.LanguageResources.Browser", looked up in the executing assembly; a missing key
            // gives null.
            multiLanguage = new ResourceManager(sSpaceName + ".LanguageResources." + Source, Assembly.GetExecutingAssembly());
            string detailMessage = multiLanguage.GetString(sKeyWord, UICulture);
            return detailMessage;
        }
        /// <summary>
        /// Update For Langauge Source
        /// </summary>
        /// <param name="source">Source UI </param>
        public static void UpdateUICulture(this UIElement source)
        {
            // Refreshes the shared culture only; strings already shown are not reloaded.
            UICulture = GetUICulture();


        }
        /// <summary>
        /// GetUI Language 
        /// Read from Reg CurrentUserSOFTWARE\\\\OEM\\\\SRTouchEngineAndApplicationSuite  = LanguageOverride
        /// </summary>
        /// <returns>Return the language </returns>
        public static CultureInfo GetUICulture()
        {
            CultureInfo cultureInfo;
            try
            {

                
                

                // A LanguageOverride value under the current user's key wins over the system UI
                // language.
                RegistryKey rootKey = Registry.CurrentUser;
                if (rootKey.OpenSubKey("SOFTWARE\\OEM\\SRTouchEngineAndApplicationSuite") != null)
                {
                    if (rootKey.OpenSubKey("SOFTWARE\\OEM\\SRTouchEngineAndApplicationSuite").GetValue("LanguageOverride") != null)
                    {
                        // An unknown culture name throws here and the catch falls back to the
                        // current UI culture.
                        cultureInfo = CultureInfo.GetCultureInfo(rootKey.OpenSubKey("SOFTWARE\\OEM\\SRTouchEngineAndApplicationSuite").GetValue("LanguageOverride").ToString());

                    }
                    else
                    {
                        cultureInfo = CultureInfo.CurrentUICulture;
                    }

                }
                else
                {
                    cultureInfo = CultureInfo.CurrentUICulture;
                }
            }
            catch
            {
                // Any registry or culture failure ends on the current UI culture rather than
                // failing the string lookup.
                cultureInfo = CultureInfo.CurrentUICulture;
            }


            // Traditional Chinese locales use the zh-Hant resources.
            if ((cultureInfo.Name == "zh-TW") ||
                (cultureInfo.Name == "zh-HK") ||
                (cultureInfo.Name == "zh-MO") ||
                (cultureInfo.Name == "zh-CHT"))
            {
                // Several Traditional Chinese names map to one neutral culture, so a single
                // zh-Hant resource set serves them all.
                cultureInfo = CultureInfo.GetCultureInfo("zh-Hant");
            }
            return cultureInfo;
        }
    }
}
