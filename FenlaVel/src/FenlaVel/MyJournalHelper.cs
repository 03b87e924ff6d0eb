/*
 * Controls a separate journal program in two ways. It can send numbered window messages to the
 * program's running window, whose handle comes from the registry and is accepted only if the
 * window has title text. It can also start the program's executable with a one-word command,
 * optionally followed by a quoted text argument or a window handle. The executable path is built
 * once from registry values in the static constructor. Launch methods report only whether a
 * process could be started, and the send methods discard any result.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows.Interop;
using System.Windows.Forms;

namespace FenlaVel
{
    internal static class MyJournalHelper
    {
        private static string exeFilePath;

        static MyJournalHelper()
        {
            // The two registry values are joined directly, with no separator added between them.
            exeFilePath = SharedUtilities.MyJournalRegistryTheme.InstallPath + SharedUtilities.MyJournalRegistryTheme.ExeFile;
        }

        /// <summary>
        /// Get MyJournal Theme HWND
        /// </summary>
        private static IntPtr GetCollectionsThemeHWND()
        {
            IntPtr hWnd = SharedUtilities.WebClipRegistry.GetCollectionsThemeHWND();

            int iReturn = 0;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // GetWindowText returns the number of characters copied into the default-capacity
            // buffer. A zero result, from an invalid handle or a window with no title, makes the
            // handle count as not found.
            iReturn = MyWindowMessage.Win32.GetWindowText(hWnd, sb, sb.Capacity);

            if (iReturn != 0)
                return hWnd;
            else
                return IntPtr.Zero;
        }

        /// <summary>
        /// Wrapper for Win32.SendMessage.
        /// </summary>
        private static IntPtr SendMessageWrapper(int msg, IntPtr wParam, IntPtr lParam)
        {
            // The handle is looked up again on every send, so no window handle is kept between
            // calls.
            IntPtr myJournalHWND = GetCollectionsThemeHWND();
            // Send only if it is find window.
            if (myJournalHWND != IntPtr.Zero)
            {
                MyWindowMessage.Win32.SendMessage(myJournalHWND, msg, wParam, lParam);
            }

            // A returned zero means no message was sent; the public senders here ignore the value.
            return myJournalHWND;
        }

        public static void SendMsgShowMyJournal()
        {
            SendMessageWrapper(1280, IntPtr.Zero, IntPtr.Zero);
        }

        public static void SendMsgShowCollections()
        {
            SendMessageWrapper(1281, IntPtr.Zero, IntPtr.Zero);
        }

        public static void SendMsgSaveWebClip(IntPtr myHandle, string param)
        {
            IntPtr jHwnd = GetCollectionsThemeHWND();

            // Passes the caller's handle cast to int, the text, and message ID 1285 to
            // SendMessageString.
            MyWindowMessage.WindowsMessageClass.SendMessageString(jHwnd, (int)myHandle, param, 1285);
        }
        
        public static bool LaunchMyJournal()
        {
            return Launch("ShowMyJournal");
        }

        public static bool LaunchEditMode()
        {
            string param = "EditMode";
            return Launch(param);
        }

        public static bool LaunchSaveWebClip(string param, IntPtr cropWindowHWND)
        {
            // Escaping plus the surrounding quotes keep the text as one argument even with spaces,
            // and the handle follows as a decimal number; for text a"b the arguments become
            // SaveWebClip "a\"b" and then the handle.
            param = "SaveWebClip \"" + EscapeArgument(param) + "\" " + cropWindowHWND.ToString();

            return Launch(param);
        }

        public static bool LaunchShowHelpFile()
        {
            string param = "ShowHelpFile";
            return Launch(param);
        }

        public static bool LaunchHideKeyboard()
        {
            string param = "HideKeyboard";
            return Launch(param);
        }

        public static bool LaunchMaxIE(IntPtr ieHWND)
        {
            string param = "MaxIE " + ieHWND.ToString();
            return Launch(param);
        }

        public static bool LaunchRestoreIE(IntPtr ieHWND)
        {
            string param = "RestoreIE " + ieHWND.ToString();
            return Launch(param);
        }

        /// <summary>
        /// Escape a value so it stays a single quoted command line argument.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            // Null or empty input is returned unchanged.
            if (string.IsNullOrEmpty(value))
                return value;
            // Every quote gets a backslash, and any backslashes right before it are doubled, so a
            // backslash followed by a quote becomes three backslashes and a quote.
            value = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            // Trailing backslashes are doubled so they do not escape the closing quote added by
            // the caller: dir\ becomes dir\\.
            return Regex.Replace(value, @"(\\+)$", @"$1$1");
        }

        private static bool Launch(string param)
        {
            try
            {
                // Any exception, such as a missing executable, becomes false; true only means the
                // process started, not that it handled the command.
                Process.Start(exeFilePath, param);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
    }
}
