/*
 * Declares the user32 calls and numbers the suite's programs use to find and signal each other's
 * windows, and carries strings between them as WM_COPYDATA. A sender calls SendMessageString,
 * which uses PackCopyData to build a COPYDATASTRUCT and its UTF-16 buffer in unmanaged memory. It
 * sends the message and frees both blocks through FreeCopyData, even when the send throws. The
 * receiver passes the message's lParam to ConvertMsgToString, which copies the string and event
 * out. It must do so before its window procedure returns, because the sender frees the memory as
 * soon as the call comes back.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MyWindowMessage
{
    // Window messages between the suite's programs.
    public static class Win32
    {
        public enum SHOW_WINDOW
        {
            SW_MAXIMIZE = 3,
            SW_RESTORE = 9,
        }

        [Flags]
        public enum SendMessageTimeoutFlags : uint
        {
            SMTO_NORMAL = 0x0,
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern uint RegisterWindowMessage(string lpString);

        /// <summary>
        /// uTimeout is in milliseconds; a zero return means the call failed or timed out, and
        /// lpdwResult then holds no reply.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr SendMessageTimeout(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam, SendMessageTimeoutFlags fuFlags, uint uTimeout, out IntPtr lpdwResult);

        /// <summary>
        /// The result is pointer sized, so the call goes through the IntPtr form and is narrowed.
        /// </summary>
        public static IntPtr SendMessageTimeout(IntPtr hWnd, int Msg, int wParam, int lParam, int fuFlags, int uTimeout, out int lpdwResult)
        {
            IntPtr result;
            IntPtr ret = SendMessageTimeout(hWnd, (uint)Msg, (IntPtr)wParam, (IntPtr)lParam, (SendMessageTimeoutFlags)fuFlags, (uint)uTimeout, out result);
            // Only the low 32 bits of the reply are kept: a result of 0x100000005 reads as 5.
            lpdwResult = (int)result.ToInt64();
            return ret;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, SHOW_WINDOW nCmdShow);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, int uFlags);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool PostMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);
    }

    // Strings sent by WM_COPYDATA, the kind of message travelling in dwData.
    public static class WindowsMessageClass
    {
        public const int WM_COPYDATA = 0x004A;

        public static class WindowsMessageFromWhere
        {
            /// <summary>
            /// These are WM_USER + 1 to WM_USER + 5.
            /// </summary>
            public const int MyFileName = 1025;
            public const int Ready = 1026;
            public const int GetMyFileName = 1027;
            public const int startup = 1028;
            public const int Quit = 1029;
        }

        public struct myWindoswMessage
        {
            public string sMessage;
            public int dwEvent;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct COPYDATASTRUCT
        {
            /// <summary>
            /// Sequential layout with a pointer-sized dwData keeps this struct matching the native
            /// COPYDATASTRUCT in both 32- and 64-bit processes.
            /// </summary>
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        /// <summary>
        /// Reads the COPYDATASTRUCT a WM_COPYDATA message points at: the UTF-16 string and the event
        /// in dwData.
        /// </summary>
        public static myWindoswMessage ConvertMsgToString(IntPtr lParam)
        {
            COPYDATASTRUCT cds = (COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
            myWindoswMessage message = new myWindoswMessage();
            message.dwEvent = (int)cds.dwData.ToInt64();
            // cbData counts bytes, so halving it gives UTF-16 characters. That count includes the
            // null terminator PackCopyData sends, which TrimEnd then drops. Example: "Hi" arrives
            // with cbData 6, reads three characters and trims to "Hi".
            message.sMessage = cds.lpData == IntPtr.Zero ? string.Empty : Marshal.PtrToStringUni(cds.lpData, cds.cbData / 2).TrimEnd('\0');
            return message;
        }

        public static IntPtr SendMessageString(IntPtr hwnd, int wParam, string sMessage, int dwEvent)
        {
            // lParam owns two unmanaged blocks until FreeCopyData runs.
            IntPtr lParam = PackCopyData(sMessage, dwEvent);
            try
            {
                // SendMessage returns only after the receiver has handled the message, so the
                // receiver has read the memory before the finally block frees it.
                return Win32.SendMessage(hwnd, WM_COPYDATA, (IntPtr)wParam, lParam);
            }
            finally
            {
                FreeCopyData(lParam);
            }
        }

        // The string goes with its terminating null, so a receiver may read it either way.
        internal static IntPtr PackCopyData(string sMessage, int dwEvent)
        {
            if (sMessage == null)
            {
                sMessage = string.Empty;
            }
            COPYDATASTRUCT cds = new COPYDATASTRUCT();
            cds.dwData = (IntPtr)dwEvent;
            // Length + 1 counts the null terminator StringToHGlobalUni writes: "Hi" gives 6 bytes.
            cds.cbData = (sMessage.Length + 1) * 2;
            cds.lpData = Marshal.StringToHGlobalUni(sMessage);
            IntPtr lParam = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(COPYDATASTRUCT)));
            // false, because the block was just allocated and holds no earlier structure to free.
            Marshal.StructureToPtr(cds, lParam, false);
            return lParam;
        }

        internal static void FreeCopyData(IntPtr lParam)
        {
            // The struct is read back to find the string buffer, which is freed before the block
            // holding its pointer.
            COPYDATASTRUCT cds = (COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
            Marshal.FreeHGlobal(cds.lpData);
            Marshal.FreeHGlobal(lParam);
        }
    }
}
