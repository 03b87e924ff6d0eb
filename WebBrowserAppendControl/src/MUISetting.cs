/*
 * Loads localized UI strings for the favorites, history and add-to-favorites screens from an
 * embedded resource set and stores them in three shared static tables. BeginSettingMUI builds the
 * ResourceManager and hands it to SetText. SetText looks up each string for the culture chosen by
 * GetUICulture, then raises two static events so subscribers receive the auto-complete and
 * add-to-favorites tables along with the culture name. GetUICulture prefers a per-user registry
 * override and falls back to the current UI culture.
 */
using System;
using System.Text;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Microsoft.Win32;

namespace WebBrowserAppendControl
{
    /// <summary>
    /// Instances share all table and event state through static members, so every instance fills
    /// and publishes the same three tables.
    /// </summary>
    public class MUISetting
    {
        /// <summary>
        /// Holds the Edit, Done, Favorites and History strings plus a LanguageName entry;
        /// BeginSettingMUI returns this table.
        /// </summary>
        public static Hashtable m_MUIWordsHashTable = new Hashtable();//Storage MUI Words
        /// <summary>
        /// Holds only the Favorites and History strings and is passed to MUIAutoCompleteWords
        /// subscribers.
        /// </summary>
        public static Hashtable m_MUIAutoCompleteHashTable = new Hashtable();//Storage MUIAutoComplete Words
        /// <summary>
        /// Holds the add-to-favorites dialog strings and is passed to MUIAddFavoritesWords
        /// subscribers.
        /// </summary>
        public static Hashtable m_MUIAddFavoritesWordsHashTable = new Hashtable();//Storage MUIAddFavorites Words
        
        //show language words from Resource Manager --Add to Favorites
        private static String AddtoFavorites = "Add to Favorites";
        /// <summary>
        /// These English defaults are overwritten by the resource lookups in SetText before any of
        /// them is stored in a table.
        /// </summary>
        private static String CreateaFolder = "Create a Folder";
        private static String Createin = "Create in:";
        private static String FolderName = "Folder Name:";
        private static String Name = "Name:";
        private static String NewFolder = "New Folder";
        private static String OK = "OK";
        private static String Cancel = "Cancel";
        private static String Pleaseenteraname = "Please enter a name";
        private static String FileNameNotAccept = "A file name cannot contain any of the following characters: \\ / : * ? \" < > |";
        //show language words from Resource Manager --Favorites\History
        private static String Edit = "Edit";
        private static String Done = "Done";
        private static String Favorites = "Favorites";
        private static String History = "History";

        /// <summary>
        /// Set by BeginSettingMUI; stays null until that method runs.
        /// </summary>
        public ResourceManager xMultiLanguage;

        /// <summary>
        /// Written as a side effect of every GetUICulture call, so it holds the name of the last
        /// culture resolved.
        /// </summary>
        public String LanguageName = "";

        /// <summary>
        /// Raised by AddFavoriteWords at the end of SetText; static, so subscribers hear from any
        /// instance.
        /// </summary>
        public static event MUIAddFavoritesWordsDelegate MUIAddFavoritesWords = null;
        public delegate void MUIAddFavoritesWordsDelegate(Hashtable _MUIAddFavoritesWords, string _LanguageName);
        public static event MUIAutoCompleteWordsDelegate MUIAutoCompleteWords = null;
        public delegate void MUIAutoCompleteWordsDelegate(Hashtable MUIAutoCompleteWords, string _LanguageName);

        public MUISetting()
        {
            
        }

        /// <summary>
        /// BeginSettingMUI
        /// </summary>
        public Hashtable BeginSettingMUI()
        {
            // The base name must match the embedded .resources name, including the space, or every
            // GetString call fails to find the resource set.
            xMultiLanguage = new ResourceManager("WebBrowserAppendControl.LanguageResources.FavoriteHistory page", Assembly.GetExecutingAssembly());
            // Fills all three tables and raises both events before the words table is returned.
            SetText(xMultiLanguage);
            return m_MUIWordsHashTable;
        }

        /// <summary>
        /// Setting Text of Different Language
        /// </summary>
        public void SetText(ResourceManager inResourceManager)
        {
            // GetUICulture runs again for each lookup, so the registry is read once per string.
            // Keys are added only when absent because Hashtable.Add throws on a duplicate key. As
            // a result, a second call keeps the first stored entries even when the culture has
            // changed.
            Edit = inResourceManager.GetString("Edit", GetUICulture());
            if (!m_MUIWordsHashTable.Contains("Edit"))
                m_MUIWordsHashTable.Add("Edit", Edit);

            Done = inResourceManager.GetString("Done", GetUICulture());
            if (!m_MUIWordsHashTable.Contains("Done"))
                m_MUIWordsHashTable.Add("Done", Done);

            Favorites = inResourceManager.GetString("Favorites", GetUICulture());
            if (!m_MUIWordsHashTable.Contains("Favorites"))
                m_MUIWordsHashTable.Add("Favorites", Favorites);
            if (!m_MUIAutoCompleteHashTable.Contains("Favorites"))
                m_MUIAutoCompleteHashTable.Add("Favorites", Favorites);

            History = inResourceManager.GetString("History", GetUICulture());
            if (!m_MUIWordsHashTable.Contains("History"))
                m_MUIWordsHashTable.Add("History", History);
            if (!m_MUIAutoCompleteHashTable.Contains("History"))
                m_MUIAutoCompleteHashTable.Add("History", History);

            // On the first call this stores the culture name set by the earlier GetUICulture
            // calls, for example "zh-Hant" when the override is "zh-HK".
            if (!m_MUIWordsHashTable.Contains("LanguageName"))
                m_MUIWordsHashTable.Add("LanguageName", LanguageName);

            AddtoFavorites = inResourceManager.GetString("AddtoFavorites", GetUICulture());
            if (!m_MUIAddFavoritesWordsHashTable.Contains("AddtoFavorites"))
                m_MUIAddFavoritesWordsHashTable.Add("AddtoFavorites", AddtoFavorites);

            CreateaFolder = inResourceManager.GetString("CreateaFolder", GetUICulture());
            if (!m_MUIAddFavoritesWordsHashTable.Contains("CreateaFolder"))
                m_MUIAddFavoritesWordsHashTable.Add("CreateaFolder", CreateaFolder);

            Createin = inResourceManager.GetString("Createin", GetUICulture());
            if (!m_MUIAddFavoritesWordsHashTable.Contains("Createin"))
                m_MUIAddFavoritesWordsHashTable.Add("Createin", Createin);

            FolderName = inResourceManager.GetString("FolderName", GetUICulture());
            if (!m_MUIAddFavoritesWordsHashTable.Contains("FolderName"))
                m_MUIAddFavoritesWordsHashTable.Add("FolderName", FolderName);

            Name = inResourceManager.GetString("Name", GetUICulture());
            if (!m_MUIAddFavoritesWordsHashTable.Contains("Name"))
                m_MUIAddFavoritesWordsHashTable.Add("Name", Name);

            NewFolder = inResourceManager.GetString("NewFolder", GetUICulture());
            if (!m_MUIAddFavoritesWordsHashTable.Contains("NewFolder"))
                m_MUIAddFavoritesWordsHashTable.Add("NewFolder", NewFolder);

            OK = inResourceManager.GetString("OK", GetUICulture());
            if (!m_MUIAddFavoritesWordsHashTable.Contains("OK"))
                m_MUIAddFavoritesWordsHashTable.Add("OK", OK);

            Cancel = inResourceManager.GetString("Cancel", GetUICulture());
            if (!m_MUIAddFavoritesWordsHashTable.Contains("Cancel"))
                m_MUIAddFavoritesWordsHashTable.Add("Cancel", Cancel);

            Pleaseenteraname = inResourceManager.GetString("Pleaseenteraname", GetUICulture());
            if (!m_MUIAddFavoritesWordsHashTable.Contains("Pleaseenteraname"))
                m_MUIAddFavoritesWordsHashTable.Add("Pleaseenteraname", Pleaseenteraname);

            FileNameNotAccept = inResourceManager.GetString("FileNameNotAccept", GetUICulture());
            if (!m_MUIAddFavoritesWordsHashTable.Contains("FileNameNotAccept"))
                m_MUIAddFavoritesWordsHashTable.Add("FileNameNotAccept", FileNameNotAccept);

            // The add-to-favorites event fires before the auto-complete event; each one is sent
            // the LanguageName from this pass.
            AddFavoriteWords();

            AddAutoCompleteWords();

        }

        /// <summary>
        /// Add MUI Auto-Complete Words
        /// </summary>
        public void AddAutoCompleteWords()
        {
            // With no subscribers the event is null, so this returns without doing anything.
            if (MUIAutoCompleteWords != null)
                MUIAutoCompleteWords(m_MUIAutoCompleteHashTable, LanguageName);
        }

        /// <summary>
        /// Add MUI Favorite Words
        /// </summary>
        public void AddFavoriteWords()
        {
            // The null check skips the raise when nobody has subscribed.
            if (MUIAddFavoritesWords != null)
                MUIAddFavoritesWords(m_MUIAddFavoritesWordsHashTable, LanguageName);
        }

        /// <summary>
        /// Get UI Culture
        /// </summary>
        private System.Globalization.CultureInfo GetUICulture()
        {
            //1.LanguageOverride
            //LanguageOverride=en-GB
            //2. CurrentUICulture
            System.Globalization.CultureInfo SetCulture;

            // Any failure in this block, such as a registry access error or an override name that
            // GetCultureInfo rejects, drops to the catch and uses the current UI culture.
            try
            {
                RegistryKey key = Registry.CurrentUser;

                // Only the current user's hive is checked, and the subkey is reopened for each
                // test rather than cached.
                if (key.OpenSubKey("SOFTWARE\\OEM\\SRTouchEngineAndApplicationSuite") != null)
                {
                    if (key.OpenSubKey("SOFTWARE\\OEM\\SRTouchEngineAndApplicationSuite").GetValue("LanguageOverride") != null)
                    {
                        // The override value is treated as a culture name, for example "en-GB",
                        // and GetCultureInfo returns a read-only culture for it.
                        SetCulture = System.Globalization.CultureInfo.GetCultureInfo(key.OpenSubKey("SOFTWARE\\OEM\\SRTouchEngineAndApplicationSuite").GetValue("LanguageOverride").ToString());
                    }
                    else
                    {
                        SetCulture = System.Globalization.CultureInfo.CurrentUICulture;
                    }
                }
                else
                {
                    SetCulture = System.Globalization.CultureInfo.CurrentUICulture;
                }
            }
            catch
            {
                // With an unreadable key or an unknown culture name, the strings resolve as if
                // there were no override.
                SetCulture = System.Globalization.CultureInfo.CurrentUICulture;
            }

            //check if zh-TW , zh-HK , zh-MO
            if (SetCulture.Name == "zh-TW" ||
                SetCulture.Name == "zh-HK" ||
                SetCulture.Name == "zh-MO" ||
                SetCulture.Name == "zh-CHT")
            {
                // Traditional Chinese region names all map to the one neutral zh-Hant culture. An
                // override of "zh-TW" therefore makes the lookups use zh-Hant and sets
                // LanguageName to "zh-Hant".
                SetCulture = System.Globalization.CultureInfo.GetCultureInfo("zh-Hant");
            }
            
            // Tables that are filled later read LanguageName, so this assignment is what carries
            // the chosen culture to the events.
            LanguageName = SetCulture.Name;

            return SetCulture;
        }
    }
}
