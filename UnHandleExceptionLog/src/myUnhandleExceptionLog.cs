/*
 * Records unhandled-exception reports and caller messages in a per-application text file under the
 * Public folder's OEM\SmartTouch\Log directory, using the Windows INI-file API. Setting bEnable
 * attaches or detaches the domain-wide unhandled-exception handler. Both writers share LogName,
 * which serves as both the INI section and the file name. Each entry is stored as a key holding
 * the timestamp, milliseconds and message, with a single space as its value.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;


namespace UnHandleExceptionLog
{
    public static class myUnHandleExceptionLog
    {
        /// <summary>
        /// Set before the first write to choose the section and file name; if left empty, the first
        /// write fills it in.
        /// </summary>
        public static string LogName;
        #region function
            [DllImport("kernel32.dll")]
            private static extern bool WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);
        #endregion
        #region property
            /// <summary>
            /// Write-only switch: true subscribes the handler, false removes one matching
            /// subscription.
            /// </summary>
            public static bool bEnable
            {
                set
                {
                    if (value)
                        AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
                    else
                    {
                        try
                        {
                            AppDomain.CurrentDomain.UnhandledException -= new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
                        }
                        catch
                        {
                        }
                        
                    }   
                }
            }      
        #endregion
        #region
            private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
            {
                string LogPath = Environment.GetEnvironmentVariable("public") + @"\OEM\SmartTouch\Log";
                string LogFilePath = "";
                if (string.IsNullOrEmpty(LogName))
                {
                    // Once filled here, LogName stays set, so later writes reuse it.
                    LogName = AppDomain.CurrentDomain.FriendlyName;
                }
                if (!Directory.Exists(LogPath))
                    Directory.CreateDirectory(LogPath);
                try
                {
                    LogFilePath = (LogPath + @"\\" + LogName + ".txt");
                    DateTime NowTimer = DateTime.Now;//紀錄現在時間
                    Exception ex = e.ExceptionObject as Exception;

                    // The whole entry becomes the key name under section [LogName], e.g.
                    // "(date;123)Unhandle exception: ;<ex text>". Any failure is swallowed so the
                    // handler itself never throws.
                    WritePrivateProfileString(LogName, "(" + NowTimer.ToString() + ";" + NowTimer.Millisecond.ToString() + ")" + "Unhandle exception: ;" + ex.ToString(), " ", LogFilePath);
                }
                catch
                {
                }
            }

            /// <summary>
            /// Builds the same path and entry format as the exception handler, tagged "User Log".
            /// It works whether or not bEnable was set.
            /// </summary>
            public static void WriteLog(string inMessage)
            {
                string LogPath = Environment.GetEnvironmentVariable("public") + @"\OEM\SmartTouch\Log";
                string LogFilePath = "";
                if (string.IsNullOrEmpty(LogName))
                {
                    LogName = AppDomain.CurrentDomain.FriendlyName;
                }
                if (!Directory.Exists(LogPath))
                    Directory.CreateDirectory(LogPath);
                try
                {
                    LogFilePath = (LogPath + @"\\" + LogName + ".txt");
                    DateTime NowTimer = DateTime.Now;//紀錄現在時間
                    WritePrivateProfileString(LogName, "(" + NowTimer.ToString() + ";" + NowTimer.Millisecond.ToString() + ")" + "User Log : ;" + inMessage, " ", LogFilePath);
                }
                catch
                {
                }
            }
        #endregion
    }
}
