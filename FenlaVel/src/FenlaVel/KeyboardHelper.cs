/*
 * Obtains four system-wide message IDs from named strings once, in the static constructor, so
 * every process that registers the same string gets the same ID. Hide and Show send two of them
 * through AppMsg.SendMsg, while activated and hidden are exposed for matching incoming messages.
 */
using System.Windows.Interop;

namespace FenlaVel
{
    internal static class KeyboardHelper
    {
        private static readonly uint hideKeyboard;
        private static readonly uint activateKeyboard;
        public static readonly uint activated;
        public static readonly uint hidden;

        static KeyboardHelper()
        {
            // Use RegisterWindowMessage to define system message.
            hideKeyboard = MyWindowMessage.Win32.RegisterWindowMessage("SRHideKeyboard");
            activateKeyboard = MyWindowMessage.Win32.RegisterWindowMessage("SRActivateKeyboard");
            activated = MyWindowMessage.Win32.RegisterWindowMessage("SRKeyboardActivated");
            hidden = MyWindowMessage.Win32.RegisterWindowMessage("SRKeyboardHidden");
        }

        public static void Hide() { CropWindowControlLib.AppMsg.SendMsg(hideKeyboard); }
        public static void Show() { CropWindowControlLib.AppMsg.SendMsg(activateKeyboard); }
    }
}
