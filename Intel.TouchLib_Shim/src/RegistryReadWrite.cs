using System;
using System.ServiceProcess;
using Microsoft.Win32;

namespace Intel.TouchLib_Shim
{
	/// <summary>
	/// Reads and writes panel settings below the root key set in the constructor. Per-device values
	/// live in a subkey named after the device.
	/// </summary>
	public class RegistryReadwrite: OnScreenKeyboardRegistry
	{
        /// <summary>
        /// This method sets up refereces to the registry
        /// </summary>
        public RegistryReadwrite()
		{
            SetRootName("SOFTWARE\\OEM\\SRTouchEngineAndApplicationSuite\\MTTLoopBack");
		}
        /// <summary>
        /// This method cleans up the references to the registry
        /// </summary>
        ~RegistryReadwrite()
        {
                // Runs on the finalizer thread and closes the key without a null check.
                m_Key.Close();
        }

        #region GET METHODS
        /// <summary>
        /// This method gets the COM port for the device
        /// </summary>
        /// <returns>Returns the COM port name stored for the screen</returns>
        public string GetComName(string ScreenNumber)
        {
            string Key = m_strRootKeyName + @"\" + ScreenNumber;
            return this.ReadStrValue(Key, "COM", "");
        }
        /// <summary>
        /// This method writes the COM port name for the device
        /// </summary>
        /// <param name="DeviceName">Gets a string containing a string of devicenames used in Touch Stack.  Ex: hidproxy,usb,csurface,pcm,etc.</param>
        public void WriteComName(string DeviceName,string ComName)
        {
            string Key = m_strRootKeyName + @"\" + DeviceName;
            this.WriteStrValue(Key, "COM", ComName);
        }
        /// <summary>
        /// This method write the screen file used in StyleSim to the registry 
        /// </summary>
        /// <param name="Filename">Screen file saved by StyleSim</param>
        public void WriteScreenFilename(string Filename)
        {
            this.WriteStrValue(m_strRootKeyName, "ScreenFile", Filename);
        }
        /// <summary>
        /// This method gets the screen filename that StyleSim sets in the registry
        /// </summary>
        /// <returns>Returns the screen filename saved by StyleSim</returns>
        public string GetScreenFilename()
        {
            string Filename = this.ReadStrValue(m_strRootKeyName, "ScreenFile", "");

            return Filename;
        }

        public bool IsConfigured(string DeviceName)
        {
            string Key = m_strRootKeyName + @"\" + DeviceName;
            // OpenSubKey returns null for a missing device subkey, in which case the device
            // is reported as not configured. A non-integer IOMode value fails the cast.
            // The same pattern applies to the other getters that cast GetValue directly.
            RegistryKey KeyRH = m_Key.OpenSubKey(Key);
            if (KeyRH == null)
                return false;
            int IOMode = (int)KeyRH.GetValue("IOMode", -1);
            return IOMode!=-1;
        }

        public bool NonIntelGraphicsOK()
        {
            return ReadBoolValue("NonIntelGraphicsOK", false);
        }
        /// <summary>
        /// This method gets the IOMode for the COM Port.  This is a bit set to enable Polling and/or Events
        /// </summary>
        /// <param name="DeviceName">Gets a string containing a string of devicenames used in Touch Stack.  Ex: hidproxy,usb,csurface,pcm,etc.</param>
        /// <returns>Bit vector set for what the COM port deals with: events,polling</returns>
        public int GetIOMode(string DeviceName)
        {
            string Key = m_strRootKeyName + @"\" + DeviceName;
            RegistryKey KeyRH = m_Key.OpenSubKey(Key);
            if (KeyRH == null)
                return 1;
            int IOMod = (int)KeyRH.GetValue("IOMode", 1);

            return IOMod;
        }
        /// <summary>
        /// This method sets the IOMode for the COM Port.  This is a bit set to enable Polling and/or Events
        /// </summary>
        /// <param name="DeviceName">Gets a string containing a string of devicenames used in Touch Stack.  Ex: hidproxy,usb,csurface,pcm,etc.</param>
        /// <param name="iValue">Bit vector set for what the COM port deals with: events,polling</param>
        public void SetIOMode(string DeviceName, int iValue)
        {
            string Key = m_strRootKeyName + @"\" + DeviceName;
            RegistryKey KeyRH = m_Key.CreateSubKey(Key);

            if (KeyRH != null)
            {
                KeyRH.SetValue("IOMode", iValue);
                KeyRH.Close();
            }
        }
        /// <summary>
        /// This method gets a HID devices GUID.  This is the unique ID that Windows OS assings to each object.
        /// </summary>
        /// <param name="DeviceName">Gets a string containing a string of devicenames used in Touch Stack.  Ex: hidproxy,usb,csurface,pcm,etc.</param>
        /// <returns>Returns the GUID of a HID device.</returns>
        public string GetUSBDevname(string DeviceName)
        {
            string Key = m_strRootKeyName + @"\" + DeviceName;
            return this.ReadStrValue(Key, "USBDevName", "");
        }
        /// <summary>
        /// This method associates a HID device to our HID Proxy GUID
        /// </summary>
        /// <param name="DeviceName">Gets a string containing a string of devicenames used in Touch Stack.  Ex: hidproxy,usb,csurface,pcm,etc.</param>
        /// <param name="strUSBDevGUID">Gets a string containing the HID Proxy GUID</param>
        public void SetUSBDevname(string DeviceName,string strUSBDevGUID)
        {
            string Key = m_strRootKeyName + @"\" + DeviceName;
            this.WriteStrValue(Key, "USBDevName", strUSBDevGUID);
        }

        public string GetDataFilename(string DeviceName)
        {
            string Key = m_strRootKeyName + @"\" + DeviceName;
            string Datafile = this.ReadStrValue(Key,"Datafile","");

            return Datafile;
        }

        public void SetDataFilename(string DeviceName, string strFilename)
        {
            string Key = m_strRootKeyName + @"\" + DeviceName;
            WriteStrValue(Key, "Datafile", strFilename);
        }
        /// <summary>
        /// This method gets the HID device name stored for the device.
        /// </summary>
        /// <param name="DeviceName">Gets a string containing a string of devicenames used in Touch Stack.  Ex: hidproxy,usb,csurface,pcm,etc.</param>
        /// <returns>Returns the HID device name stored in the registry.</returns>
        public string GetHIDDevice(string DeviceName)
        {
            string Key = m_strRootKeyName + @"\" + DeviceName;
            string HIDDevice = this.ReadStrValue(Key,"HIDDevice", "");
            
            return (HIDDevice);
        }


        public bool GetGestureOverride()
        {
            return ReadIntValue("GestureOverride", 0) == 1;
        }
        public bool GetTouchInvert(string DeviceName)
        {
            string Key = m_strRootKeyName + @"\" + DeviceName;
            RegistryKey KeyRH = m_Key.OpenSubKey(Key);
            if (KeyRH == null)
                return false;
            int iValue = (int)KeyRH.GetValue("InvertTouches", 0);
            bool bInvert = iValue == 1;

            return bInvert;
        }

        public int GetDisplayScreenIndex(string DeviceName)
        {
            string Key = m_strRootKeyName + @"\" + DeviceName;
            RegistryKey KeyRH = m_Key.OpenSubKey(Key);
            int ScreenIndex = 0;
            // The CSURFACE default of 1 applies when the subkey or the ScreenIndex0Based value
            // is absent.
            if (DeviceName.ToUpper() == "CSURFACE")
                ScreenIndex = 1;

            if (KeyRH != null)
                ScreenIndex = (int)KeyRH.GetValue("ScreenIndex0Based", ScreenIndex);

            return ScreenIndex;
        }

        public int GetMaxTouchPoints(string DeviceName)
        {
            string Key = m_strRootKeyName + @"\" + DeviceName;
            RegistryKey KeyRH = m_Key.OpenSubKey(Key);
            if (KeyRH == null)
                return 3;
            int MaxTouchPoints = (int)KeyRH.GetValue("MaxTouchPoints", 3);

            return MaxTouchPoints;
        }
        public int GetTouchDepth(string DeviceName)
        {
            string Key = m_strRootKeyName + @"\" + DeviceName;
            RegistryKey KeyRH = m_Key.OpenSubKey(Key);
            if (KeyRH == null)
                return 0;
            int TouchDepth = (int)KeyRH.GetValue("TouchDepth", 0);

            return TouchDepth;
        }


        public int GetFrameRate(string DeviceName)
        {
            string Key = m_strRootKeyName + @"\" + DeviceName;
            RegistryKey KeyRH = m_Key.OpenSubKey(Key);
            if (KeyRH == null)
                return 30;
            int FrameRate = (int)KeyRH.GetValue("FrameRateHz", 30);

            return FrameRate;
        }
        #endregion

        #region SET METHODS
        /// <summary>
        /// This method writes the HID device name for the device
        /// </summary>
        /// <param name="DeviceName">Gets a string containing a string of devicenames used in Touch Stack.  Ex: hidproxy,usb,csurface,pcm,etc.</param>
        /// <param name="HIDDevice">Gets a string containing the HID device name</param>
        public void WriteHIDDevice1(string DeviceName, string HIDDevice)
        {
            string Key = m_strRootKeyName + @"\" + DeviceName;
            WriteStrValue(Key, "HIDDevice", HIDDevice);
        }
        public void SetTouchInvert(string DeviceName, bool bInvert)
        {
            string Key = m_strRootKeyName + @"\" + DeviceName;
            RegistryKey KeyRH = m_Key.CreateSubKey(Key);

            if (KeyRH != null)
            {
                int iValue = 0;

                if (bInvert == true)
                    iValue = 1;

                KeyRH.SetValue("InvertTouches", iValue);
                KeyRH.Close();
            }

        }

        public void SetDisplayScreenIndex(string DeviceName, int iIndex)
        {
            string Key = m_strRootKeyName + @"\" + DeviceName;
            RegistryKey KeyRH = m_Key.CreateSubKey(Key);

            if (KeyRH != null)
            {
                KeyRH.SetValue("ScreenIndex0Based", iIndex);
                KeyRH.Close();
            }
        }
        public void SetComPortName(string DeviceName, string strComName)
        {
            string Key = m_strRootKeyName + @"\" + DeviceName;
            RegistryKey KeyRH = m_Key.CreateSubKey(Key);

            if (KeyRH != null)
            {
                // Assumes a "COMn" name and stores both the parsed number and the full string; for
                // example, "COM7" stores ComPortNum 7 and COM "COM7".
                string Num = strComName.Substring(3);
                int iNum = int.Parse(Num, System.Globalization.CultureInfo.InvariantCulture);
                KeyRH.SetValue("ComPortNum", iNum);
                KeyRH.SetValue("COM", strComName);
                KeyRH.Close();
            }
        }
        public void SetHIDDevice(string DeviceName, string HIDName)
        {
            string Key = m_strRootKeyName + @"\" + DeviceName;
            RegistryKey KeyRH = m_Key.CreateSubKey(Key);

            if (KeyRH != null)
            {
                KeyRH.SetValue("HIDDevice", HIDName);
                KeyRH.Close();
            }
        }

        public bool GetPrompt4Service()
        {
            return ReadBoolValue("Prompt4Service", true);
        }

        public void SetPrompt4Service(bool bPrompt)
        {
            WriteBoolValue("Prompt4Service", bPrompt);
        }

        public string GetKeyboardPath()
        {
            return ReadStrValue(m_strRootKeyName, "KeyBoardPath", "");
            
        }

        #endregion
    }

	/// <summary>
	/// This class is very simple as it is only meant to contain
	/// X and Y values, which are of type int
	/// </summary>
	public class Point
	{
		public Point( int x, int y ) : this(x, y, 0) {}

		public Point( int x, int y, int value )
		{
			this.x = x;
			this.y = y;
			this.value = value;
		}

		public override string ToString()
		{
			return "[Point: " + x + ", " + y + ", " + value + "]";
		}
		public int x;
		public int y;
		public int value;
	}
}
