/*
 * Show and Hide broadcast private keyboard request ids through AppMsg, while the public activated
 * and hidden ids let receivers recognise the matching notifications; each id comes from
 * registering a fixed name, so every process using that name gets the same number.
 */
using System.Windows;
using CropWindowControlLib;

namespace MyJournalsNS
{
    public static class Keyboard
    {
        private static readonly uint hideKeyboard = MyWindowMessage.Win32.RegisterWindowMessage("SRHideKeyboard");
        private static readonly uint activateKeyboard = MyWindowMessage.Win32.RegisterWindowMessage("SRActivateKeyboard");
        public static readonly uint activated = MyWindowMessage.Win32.RegisterWindowMessage("SRKeyboardActivated");
        public static readonly uint hidden = MyWindowMessage.Win32.RegisterWindowMessage("SRKeyboardHidden");

        public static void Hide()
        {
            AppMsg.SendMsg(hideKeyboard);
        }
        public static void Show()
        {
            AppMsg.SendMsg(activateKeyboard);
        }
    }
}
