/*
 * Persists touch-screen settings in the Windows registry under a settable root path below
 * HKEY_LOCAL_MACHINE. Typed helpers open the root key, read or write one value and close it,
 * falling back to a default when the key or value is absent. Each subkey of the root other than
 * three excluded names is one screen configuration. HasScreenConfigs loads each one through
 * ReadScreenConfig into a shared ScreenConfigList, and WriteScreenConfig stores one back together
 * with an attached monitor's geometry. SetRootName redirects every later read and write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;


namespace Intel.TouchLib_Shim
{
    /// <summary>
    /// Ordered list of loaded configurations; GetAt returns null at or past the end, while a
    /// negative index reaches the List indexer and throws.
    /// </summary>
    public class ScreenConfigList
    {
        protected List<TouchConfigStruct> m_ScreenList = new List<TouchConfigStruct>();

        public int GetCount()
        {
            return m_ScreenList.Count;
        }

        public TouchConfigStruct GetAt(int i)
        {
            if (i >= m_ScreenList.Count)
                return null;
            return m_ScreenList[i];
        }

        public void Add(TouchConfigStruct config)
        {
            m_ScreenList.Add(config);
        }

        public void Clear()
        {
            m_ScreenList.Clear();
        }
    }


    public class OnScreenKeyboardRegistry
    {
        public const string INTEL_MACAIR = "Intel MacAir Tablet";
        public const string INTEL_IPHONE = "iPhone TouchScreen";
        public const string INTEL_PDA = "Intel PDA screen";
        public const string INTEL_8IN = "Intel 8in screen";
        public const string INTEL_15IN = "Intel 15in screen";
        public const string INTEL_15IN_38x23 = "Intel 15 in (38x23) screen";
        public const string INTEL_15IN_SUBSCAN = "Intel 15in SubScan";


        protected Microsoft.Win32.RegistryKey m_Key = Microsoft.Win32.Registry.LocalMachine;
        /// <summary>
        /// Path relative to m_Key; every helper without an explicit path resolves against it, and
        /// SetRootName replaces it.
        /// </summary>
        protected string m_strRootKeyName = @"SOFTWARE\OEM\Other";

        protected ScreenConfigList m_ScreenConfigs = new ScreenConfigList();

        public OnScreenKeyboardRegistry()
        {

        }
        ~OnScreenKeyboardRegistry()
        {
            m_Key.Close();
        }

        /// <summary>
        /// Returns iDefault when the root key or the value is missing. The value must be a DWORD:
        /// another stored type makes the cast throw, and nothing here catches it.
        /// </summary>
        protected int ReadIntValue(string KeyName, int iDefault)
        {
            Microsoft.Win32.RegistryKey regKey = null;
            int iValue = iDefault;

            regKey = m_Key.OpenSubKey(m_strRootKeyName);
            if (regKey != null)
            {
                iValue = (int)regKey.GetValue(KeyName, iDefault);
                regKey.Close();
            }

            return iValue;
        }

        /// <summary>
        /// CreateSubKey opens the root path or creates it when missing, so the first write creates
        /// the key; an int value is stored as a DWORD.
        /// </summary>
        protected void WriteIntValue(string KeyName, int iValue)
        {
            Microsoft.Win32.RegistryKey regKey = null;

            regKey = m_Key.CreateSubKey(m_strRootKeyName);

            if (regKey != null)
            {
                regKey.SetValue(KeyName, iValue);
                regKey.Close();
            }

        }

        /// <summary>
        /// Unlike the int and bool helpers, the key path is passed in, relative to m_Key, instead
        /// of using the root name.
        /// </summary>
        protected string ReadStrValue(string KeyRoot, string KeyName, string strDefault)
        {
            Microsoft.Win32.RegistryKey regKey = null;
            string strValue = strDefault;

            regKey = m_Key.OpenSubKey(KeyRoot);
            if (regKey != null)
            {
                strValue = (string)regKey.GetValue(KeyName, strDefault);
                regKey.Close();
            }

            return strValue;
        }

        protected void WriteStrValue(string KeyRoot, string KeyName, string strValue)
        {
            Microsoft.Win32.RegistryKey regKey = null;

            regKey = m_Key.CreateSubKey(KeyRoot);

            if (regKey != null)
            {
                regKey.SetValue(KeyName, strValue);
                regKey.Close();
            }

        }

        /// <summary>
        /// Booleans are stored as DWORDs and any nonzero value reads true. The default is turned
        /// into 0 or 1 first, so a value missing inside an existing key still yields bDefault.
        /// </summary>
        protected bool ReadBoolValue(string KeyName, bool bDefault)
        {
            Microsoft.Win32.RegistryKey regKey = null;
            bool bValue = bDefault;
            int iValue = 0;

            if (bDefault == true)
                iValue = 1;

            regKey = m_Key.OpenSubKey(m_strRootKeyName);
            if (regKey != null)
            {
                iValue = (int)regKey.GetValue(KeyName, iValue);
                bValue = true;
                if (iValue == 0)
                    bValue = false;
                regKey.Close();
            }

            return bValue;
        }

        /// <summary>
        /// Writes 1 for true and 0 for false, the form ReadBoolValue reads.
        /// </summary>
        protected void WriteBoolValue(string KeyName, bool bValue)
        {
            Microsoft.Win32.RegistryKey regKey = null;
            int iValue = 0;

            regKey = m_Key.CreateSubKey(m_strRootKeyName);

            if (bValue == true)
                iValue = 1;

            if (regKey != null)
            {
                regKey.SetValue(KeyName, iValue);
                regKey.Close();
            }

        }

        /// <summary>
        /// Takes effect on the next call; nothing is reopened or checked here.
        /// </summary>
        public void SetRootName(string cstrNewRoot)
        {
            m_strRootKeyName = cstrNewRoot;
        }

        public int GetKeyRepeatTime()
        {
            int itimeout = 75;

            return ReadIntValue("KeyRepeatMsec", itimeout);

        }
        /// <summary>
        /// Falls back to 1 when ScreenIndex0Based is absent.
        /// </summary>
        public int GetDisplayScreenIndex()
        {
            return ReadIntValue("ScreenIndex0Based", 1);

        }
        public void SetDisplayScreenIndex(int iIndex)
        {
            WriteIntValue("ScreenIndex0Based", iIndex);

        }

        /// <summary>
        /// Defaults to true; only a stored 0 turns it off.
        /// </summary>
        public bool GetAdaptiveMode()
        {
            return ReadBoolValue("UseAdaptiveMode", true);

        }

        public ScreenConfigList GetConfigs()
        {
            // The list is cleared first, so each call returns every screen config once.
            m_ScreenConfigs.Clear();
            HasScreenConfigs();
            return m_ScreenConfigs;
        }

        /// <summary>
        /// Appends one entry per subkey of the root, skipping BSurface, CSurface and TestSurface,
        /// each read with screen index 0 so its bounds come from Screen0. It does not clear the
        /// list first. Returns true if at least one entry was added, and false when none was or the
        /// root key is missing.
        /// </summary>
        public bool HasScreenConfigs()
        {
            TouchConfigStruct csConfig;

            bool bReturn = false;

            Microsoft.Win32.RegistryKey rkAppRoot = m_Key.OpenSubKey(m_strRootKeyName);

            if (rkAppRoot == null)
                return false;

            // get a list of the subkeys
            string[] arrstrKeys = rkAppRoot.GetSubKeyNames();

            foreach (string s in arrstrKeys)
            {
                if ((s != "BSurface") && (s != "CSurface") && (s != "TestSurface"))
                { 
                csConfig = new TouchConfigStruct();

                // The entry is added even when ReadScreenConfig returns false, keeping whatever
                // fields were set before it stopped.
                ReadScreenConfig(s, 0, ref csConfig);
                m_ScreenConfigs.Add(csConfig);
                bReturn = true;
                }
            }

            rkAppRoot.Close();

            return bReturn;
        }

        /// <summary>
        /// The root path itself is the key opened; the stored value is returned through ToString,
        /// so a non-string value becomes its text.
        /// </summary>
        public string GetModifierClick()
        {
            string value = m_strRootKeyName;
            Microsoft.Win32.RegistryKey rkAppRoot = m_Key.OpenSubKey(value);
            
            // A missing root key gives the default, because OpenSubKey then returns null.
            if (rkAppRoot == null)
                return "u1_shortest_8k.wav";
            value = rkAppRoot.GetValue("ModClick", "u1_shortest_8k.wav").ToString();

            rkAppRoot.Close();

            return value;
        }

        public string GetKeyClick()
        {
            string value = m_strRootKeyName;
            Microsoft.Win32.RegistryKey rkAppRoot = m_Key.OpenSubKey(value);

            if (rkAppRoot == null)
                return "click_short.wav";
            value = rkAppRoot.GetValue("KeyClick", "click_short.wav").ToString();

            rkAppRoot.Close();

            return value;
        }

        /// <summary>
        /// Creates the root key if needed and records the name that GetCurrentConfigName returns.
        /// </summary>
        public void SetCurrentConfigName(string strConfigName)
        {
            Microsoft.Win32.RegistryKey regKey = null;

            regKey = m_Key.CreateSubKey(m_strRootKeyName);

            if (regKey != null)
            {
                regKey.SetValue("CurrentScreen", strConfigName);
                regKey.Close();
            }
        }

        /// <summary>
        /// The default comes back both when the root key is missing and when it lacks a
        /// CurrentScreen value.
        /// </summary>
        public string GetCurrentConfigName()
        {
            string value = m_strRootKeyName;
            Microsoft.Win32.RegistryKey rkAppRoot = m_Key.OpenSubKey(value);
            if (rkAppRoot == null)
                return "Intel MacAir";
            value = rkAppRoot.GetValue("CurrentScreen", "Intel MacAir").ToString();

            rkAppRoot.Close();

            return value;
        }

        /// <summary>
        /// Fills csConfig in two layers: config-level values from the named subkey, then bounds and
        /// optional flip overrides from its Screen&lt;N&gt; subkey, or from the same key when
        /// iScreenNum is -1. Returns false when the config key is missing or any read throws, such
        /// as on a value of the wrong type. It returns true even when Screen&lt;N&gt; is absent, in
        /// which case the bounds keep csConfig's earlier values.
        /// </summary>
        public bool ReadScreenConfig(string strConfigName, int iScreenNum, ref TouchConfigStruct csConfig)
        {
            //load a screen's values
            string strKey;
            bool bReturn = false;
            
            strKey = m_strRootKeyName + "\\" + strConfigName;

            Microsoft.Win32.RegistryKey regKey = m_Key.OpenSubKey(strKey);

            if (regKey == null)
                return false;

            try
            {
                csConfig.ScreenName = strConfigName;

                csConfig.iNoiseLevel = (int)regKey.GetValue("NoiseLevel", 0);

                csConfig.Rows = (int)regKey.GetValue("Rows", 0);
                csConfig.Columns = (int)regKey.GetValue("Columns", 0);
                csConfig.Origin = (TOUCH_ORIGIN)regKey.GetValue("Origin", (int)TOUCH_ORIGIN.UpperLeft);
                int iValue = 0;
                iValue = (int)regKey.GetValue("Mirror", 0);
                if (iValue != 0)
                    csConfig.bMirror = true;
                else
                    csConfig.bMirror = false;
                iValue = (int)regKey.GetValue("FlipHorizontal", 0);

                if (iValue != 0)
                    csConfig.bFlipHorizontal = true;
                else
                    csConfig.bFlipHorizontal = false;
                iValue = (int)regKey.GetValue("FlipVertical", 0);
                if (iValue != 0)
                    csConfig.bFlipVertical = true;
                else
                    csConfig.bFlipVertical = false;
                iValue = (int)regKey.GetValue("TransposeXY", 0);

                if (iValue != 0)
                    csConfig.bTransposeXY = true;
                else
                    csConfig.bTransposeXY = false;

                Microsoft.Win32.RegistryKey regKey2 = null;

                if (iScreenNum != -1)
                {
                    //since the values are no longer stored here, 
                    //we go get the keys
                    strKey = m_strRootKeyName + "\\" + strConfigName + @"\Screen" + iScreenNum;

                    regKey2 = m_Key.OpenSubKey(strKey);

                }
                else
                {
                    // With -1 the bounds and flip overrides come from the config key itself, so
                    // regKey2 and regKey are the same object.
                    regKey2 = regKey;
                }

                if (regKey2 != null)
                {
                    // Bounds are stored as text; parsing with the invariant culture reads "12.5"
                    // the same under any locale, and Convert.ToSingle also accepts a numeric
                    // value. A MaxCol of 0 or an absent one falls back to the column count, so
                    // Columns 40 gives fMaxCol 40; MaxRow does the same with Rows.
                    float fValue = Convert.ToSingle(regKey2.GetValue("MaxCol", "0.0"), CultureInfo.InvariantCulture);
                    strKey = fValue.ToString(CultureInfo.InvariantCulture);
                    csConfig.fMaxCol = float.Parse(strKey, CultureInfo.InvariantCulture);
                    if (csConfig.fMaxCol == 0)
                        csConfig.fMaxCol = csConfig.Columns;

                    fValue = Convert.ToSingle(regKey2.GetValue("MinCol", "0.0"), CultureInfo.InvariantCulture);
                    strKey = fValue.ToString(CultureInfo.InvariantCulture);
                    csConfig.fMinCol = float.Parse(strKey, CultureInfo.InvariantCulture);

                    fValue = Convert.ToSingle(regKey2.GetValue("MaxRow", "0.0"), CultureInfo.InvariantCulture);
                    strKey = fValue.ToString(CultureInfo.InvariantCulture);
                    csConfig.fMaxRow = float.Parse(strKey, CultureInfo.InvariantCulture);

                    if (csConfig.fMaxRow == 0)
                        csConfig.fMaxRow = csConfig.Rows;

                    fValue = Convert.ToSingle(regKey2.GetValue("MinRow", "0.0"), CultureInfo.InvariantCulture);
                    strKey = fValue.ToString(CultureInfo.InvariantCulture);
                    csConfig.fMinRow = float.Parse(strKey, CultureInfo.InvariantCulture);

                    // 100 marks an absent value, so only a FlipVertical present at this level
                    // replaces the config-level flag; 1 means true and any other value false.
                    // Config FlipVertical 1 with Screen0 FlipVertical 0 gives false.
                    iValue = (int)regKey2.GetValue("FlipVertical", 100);
                    if (iValue != 100)
                    {
                        if (iValue == 1)
                            csConfig.bFlipVertical = true;
                        else
                            csConfig.bFlipVertical = false;
                    }

                    iValue = (int)regKey2.GetValue("FlipHorizontal", 100);
                    if (iValue != 100)
                    {
                        if (iValue == 1)
                            csConfig.bFlipHorizontal = true;
                        else
                            csConfig.bFlipHorizontal = false;
                    }
                    regKey2.Close();
                }
                bReturn = true;

                regKey.Close();
            }
            catch (Exception caughtEx)
            {
                bReturn = false;
            }

            return bReturn;
        }
        /// <summary>
        /// Counterpart of ReadScreenConfig: writes config-level values to the named subkey and
        /// bounds to Screen&lt;N&gt;, or to that same key for -1, creating keys as needed. An empty
        /// ScreenName writes nothing. Any exception is swallowed, so a write that stops partway
        /// leaves some values stored and others not, and the caller is not told.
        /// </summary>
        public void WriteScreenConfig(int iScreenNum, ref TouchConfigStruct csConfig)
        {
            if (csConfig.ScreenName == "")
                return;

            string strKey;



            strKey = m_strRootKeyName + "\\" + csConfig.ScreenName;
            Microsoft.Win32.RegistryKey regKey = null;

            regKey = m_Key.CreateSubKey(strKey);
            try
            {
                regKey.SetValue("NoiseLevel", csConfig.iNoiseLevel);

                regKey.SetValue("Rows", csConfig.Rows);
                regKey.SetValue("Columns", csConfig.Columns);
                regKey.SetValue("Origin", (int)csConfig.Origin);
                // Booleans go out as 0/1 DWORDs, the form the nonzero tests in ReadScreenConfig
                // expect.
                int iTemp = 0;
                if (csConfig.bMirror == true)
                    iTemp = 1;

                regKey.SetValue("Mirror", iTemp);

                iTemp = 0;
                if (csConfig.bFlipHorizontal == true)
                    iTemp = 1;

                regKey.SetValue("FlipHorizontal", iTemp);

                iTemp = 0;
                if (csConfig.bFlipVertical == true)
                    iTemp = 1;

                regKey.SetValue("FlipVertical", iTemp);

                iTemp = 0;
                if (csConfig.bTransposeXY == true)
                    iTemp = 1;

                regKey.SetValue("TransposeXY", iTemp);

                Microsoft.Win32.RegistryKey regKey2 = null;

                if (iScreenNum != -1)
                {
                    // The subkey name uses the index as passed, while the clamping below only
                    // picks which monitor's bounds are recorded: index 5 on two monitors writes
                    // Screen5 with the second monitor's geometry.
                    strKey = m_strRootKeyName + "\\" + csConfig.ScreenName + @"\Screen" + iScreenNum;

                    regKey2 = m_Key.CreateSubKey(strKey);
                }
                else
                {
                    regKey2 = regKey;
                }

                if (regKey2 != null)
                {
                    regKey2.SetValue("Name", csConfig.ScreenName.ToString());
                    // Written as invariant-culture text, the form ReadScreenConfig parses.
                    regKey2.SetValue("MaxCol", csConfig.fMaxCol.ToString(CultureInfo.InvariantCulture));
                    regKey2.SetValue("MinCol", csConfig.fMinCol.ToString(CultureInfo.InvariantCulture));
                    regKey2.SetValue("MaxRow", csConfig.fMaxRow.ToString(CultureInfo.InvariantCulture));
                    regKey2.SetValue("MinRow", csConfig.fMinRow.ToString(CultureInfo.InvariantCulture));

                    // An index past the attached monitors is clamped to the last one; -1 takes
                    // the first one.
                    if (iScreenNum > System.Windows.Forms.Screen.AllScreens.Length - 1)
                        iScreenNum = System.Windows.Forms.Screen.AllScreens.Length - 1;
                    if (iScreenNum < 0)
                        iScreenNum = 0;

                    System.Windows.Forms.Screen s = System.Windows.Forms.Screen.AllScreens[iScreenNum];
                    // The chosen monitor's pixel bounds from Screen.Bounds, stored as DWORDs.
                    regKey2.SetValue("DisplayWidth", s.Bounds.Width, Microsoft.Win32.RegistryValueKind.DWord);
                    regKey2.SetValue("DisplayHeight", s.Bounds.Height, Microsoft.Win32.RegistryValueKind.DWord);
                    regKey2.SetValue("DisplayULx", s.Bounds.Left, Microsoft.Win32.RegistryValueKind.DWord);
                    regKey2.SetValue("DisplayULy", s.Bounds.Top, Microsoft.Win32.RegistryValueKind.DWord);


                    regKey2.Close();
                }
                regKey.Close();
            }
            catch
            {
            }
        }
    }
}
