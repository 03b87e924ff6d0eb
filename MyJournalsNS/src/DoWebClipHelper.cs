using CollectionsThemeNS;

namespace MyJournalsNS
{
    public static class DoWebClipHelper
    {
        /// <summary>
        /// Brings the browser forward and asks it for its cropping window. With no browser running,
        /// the NoBrowserDialog says so. Main passes modal true: no message loop runs there, so the
        /// dialog runs its own until it closes. The board passes false and its loop keeps the
        /// dialog going.
        /// </summary>
        public static void DoWebClip(bool modal)
        {
            if (SRBrowserHelper.IsLaunched())
            {
                SRBrowserHelper.Show();
                SRBrowserHelper.DoWebClip();
            }
            else
            {
                NoBrowserDialog dialog = new NoBrowserDialog();
                // Nothing here can start the browser, so only the OK button shows.
                dialog.set_launch_button_visible(false);
                if (modal)
                {
                    dialog.ShowDialog();
                }
                else
                {
                    dialog.Show();
                }
            }
        }
    }
}
