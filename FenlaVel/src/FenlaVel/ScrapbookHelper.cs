/*
 * Drives a separate scrapbook program in two ways: it sends a message to the running window, found
 * by exact window title from the registry, or it starts the executable. The executable path is
 * built once from registry values in the static constructor. It also formats a DateTime as a digit
 * string that can be used as a file name.
 */
using System;
using System.Diagnostics;
using System.Windows.Interop;
using SharedUtilities;

#pragma warning disable 1591
#pragma warning disable 1573
#pragma warning disable 1570
#pragma warning disable 1572
#pragma warning disable 1658

namespace FenlaVel
{
    internal static class ScrapbookHelper
    {
        private static string exeFilePath;

        static ScrapbookHelper()
        {
            exeFilePath = ScrapbookRegistry.Installpath + ScrapbookRegistry.ExeFile;
        }

        /// <summary>
        /// Wrapper for Win32.SendMessage.
        /// </summary>
        private static IntPtr SendMessageWrapper(int msg, IntPtr wParam, IntPtr lParam)
        {
            // FindWindow matches the top-level window title exactly; when it returns zero, no
            // message is sent.
            IntPtr scrapbookHandle = MyWindowMessage.Win32.FindWindow(null, ScrapbookRegistry.WindowTitle);
            // Send only if it is find window.
            if (scrapbookHandle != IntPtr.Zero)
            {
                MyWindowMessage.Win32.SendMessage(scrapbookHandle, msg, wParam, lParam);
            }

            return scrapbookHandle;
        }

        public static void SendMsgSaveClipboard()
        {
            SendMessageWrapper((int)ScrapbookMessage.SaveClipboard, IntPtr.Zero, IntPtr.Zero);
        }

        
        
        public static bool LaunchSaveClipboard()
        {
            return Launch("SaveClipboard");
        }

        public static bool Launch()
        {
            // Passes null so the program is started with no command argument.
            return Launch(null);
        }

        private static bool Launch(string param)
        {
            try
            {
                // Start failures of any kind are caught and reported as false; true does not mean
                // the program acted on the argument.
                Process.Start(exeFilePath, param);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        #region Formate transform
        static int DateTime2Int(DateTime dt)
        {
            int result = 0;
            // Packs the date as yyyyMMdd digits: year times 10000, plus month times 100, plus day.
            result += dt.Year * 10000;
            result += dt.Month * 100;
            result += dt.Day;
            return result;
        }

        static int DateHMSTime2Int(DateTime dt)
        {
            int result = 0;
            // Packs the time as HHmmss digits, but an hour below 10 loses its leading zero, so
            // 9:05:07 gives 90507.
            result += dt.Hour * 10000;
            result += dt.Minute * 100;
            result += dt.Second;
            return result;
        }
		
		/// <summary>
        /// Convert a DateTime into a name-able string.
        /// </summary>
		public static string DateTime2FileString(DateTime dt)
        {
			string fileName = string.Empty;
            fileName += DateTime2Int(dt).ToString();
			string timeString = DateHMSTime2Int(dt).ToString();
			// Padding restores the lost zero, so 90507 becomes 090507; the result is the date
			// digits followed by six time digits, fourteen characters for four-digit years.
			fileName += timeString.PadLeft(6, '0');
			return fileName;
        }
        #endregion
    }
}
