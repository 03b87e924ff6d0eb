using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace GestureEventManager
{
    /// <summary>
    /// Thin wrapper over the kernel32 private-profile calls; the Unicode charset matches the W
    /// variants.
    /// </summary>
    public class IniFile
    {
        public string _path;

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// The setter accepts only a path to an existing file; the default constructor leaves _path
        /// empty instead.
        /// </summary>
        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                if (File.Exists(value))
                {
                    _path = value;
                    return;
                }

                else
                {
                    throw new FileNotFoundException("The path to the specified INI file could not be found.", value);
                }
            }
        }

        /// <summary>
        /// Initilizes a new instance of the IniFile class.
        /// </summary>
        public IniFile() 
        {
            _path = string.Empty;
        }

        /// <summary>
        /// Initilizes a new instance of the IniFile class.
        /// </summary>
        /// <param name="path">Path to the file</param>
        public IniFile(string path) 
        {
            this.Path = path;
        }

        /// <summary>
        /// Writes data to the INI file.
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void IniWriteValue(string section, string key, string value)
        {
            // Writes to _path, so a default-constructed instance writes with an empty path unless
            // the path overload is used.
            IniWriteValue(section, key, value, _path);
        }

        /// <summary>
        /// Writes data to the INI file.
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <param name="path">The path.</param>
        public void IniWriteValue(string section, string key, string value, string path)
        {
            // The native return value is ignored, so a failed write goes unnoticed.
            WritePrivateProfileString(section, key, value, path);
        }

        /// <summary>
        /// Reads data from the INI file.
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public string IniReadValue(string section, string key)
        {
            return IniReadValue(section, key, _path);
        }

        /// <summary>
        /// Reads data from the INI file.
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="key">The key.</param>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public string IniReadValue(string section, string key, string path)
        {
            // Values longer than 254 characters are cut off by the 255-character buffer; a missing
            // key yields an empty string.
            StringBuilder sb = new StringBuilder(255);
            GetPrivateProfileString(section, key, "", sb, 255, path);
            return sb.ToString();
        }  
    }
}
