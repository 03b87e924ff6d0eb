using CropWindowControlLib;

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
            AppMsg.SendMsg(MyWindowMessage.Win32.RegisterWindowMessage(inMessage.ToString()));
        }
    }
}
