/*
 * Registers one named window message when the type is first used and exposes its ID for comparison
 * with messages received.
 */
namespace FenlaVel
{
    internal static class TouchBrowserHelper
    {
        public static readonly uint touchBrowserScrolled;

        static TouchBrowserHelper()
        {
            touchBrowserScrolled = MyWindowMessage.Win32.RegisterWindowMessage("TouchBrowserScrolled");
        }
    }
}
