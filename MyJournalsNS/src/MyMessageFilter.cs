using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MyJournalsNS
{
    /// <summary>
    /// Keeps touch gestures from the clip browsers: a pan would scroll a clip off the page region
    /// it shows. Only the windows in whiteList still get them.
    /// </summary>
    public class MyMessageFilter : IMessageFilter
    {
        private const int WM_GESTURE = 0x0119;

        public static List<IntPtr> whiteList = new List<IntPtr>();

        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg == WM_GESTURE)
            {
                // True drops the message before it is dispatched.
                return !whiteList.Contains(m.HWnd);
            }
            return false;
        }
    }
}
