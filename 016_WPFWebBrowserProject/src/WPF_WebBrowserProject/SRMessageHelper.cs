using System;

namespace cswpf.WM
{
    public enum SRMessageEnum
    {
        SRHideKeyboard
    }

    /// <summary>
    /// Broadcasts the suite's registered window messages, as the journals' keyboard helper does.
    /// The message is registered under the enum member's name.
    /// </summary>
    public static class SRMessageHelper
    {
        public static void SendMessageSR(SRMessageEnum inMessage)
        {
            uint msg = MyWindowMessage.Win32.RegisterWindowMessage(inMessage.ToString());
            int result = 0;
            IntPtr HWND_BROADCAST = new IntPtr(0xffff);
            // Every top-level window gets it, waiting up to 10 ms on each; the result is ignored.
            MyWindowMessage.Win32.SendMessageTimeout(HWND_BROADCAST, (int)msg, 0, 0, 0, 10, out result);
        }
    }
}
