using System;
using System.Text;

namespace PrireTro
{
    /// <summary>
    /// A browser notice or toolbar command, with the tab's tag it concerns.
    /// </summary>
    public delegate void UpdateDelegate(WBCMD.WBCMDenum _WBCMDenum, ref CWebBrowserTag _Tag);
    public delegate void WebBrowserPopMenuDelegate(int x, int y);

    public class WBCMD
    {
        public enum WBCMDenum
        {
            // Toolbar commands
            CMD_Browser_Close,
            CMD_Browser_Min,
            CMD_Browser_Fav,
            CMD_Browser_HOME,
            CMD_Browser_AddFavorite,
            CMD_Browser_AddClip,
            CMD_Browser_AddMap,
            CMD_Browser_Help,
            CMD_Browser_Move,
            CMD_Browser_Back,
            CMD_Browser_Forward,
            CMD_Browser_Go,
            CMD_Browser_Refresh,
            CMD_Browser_Stop,
            CMD_Browser_DoubleScreen,
            CMD_Browser_TxtURL_Leave,
            CMD_Browser_ScrollUp,
            CMD_Browser_ScrollDown,
            CMD_Browser_ScrollLeft,
            CMD_Browser_ScrollRight,
            CMD_Browse_txtTabSearch,
            CMD_Browse_BtnSelctAll,
            CMD_Browse_BtnCancel,

            // Notices of the browser control
            NavigatingBegin,
            NavigatedEnd,
            DocumentComplete,
            ProgressChange,
            CommandStateChange,
            DownloadBegin,
            DownloadComplete,

            // Notices to the host: a mouse down on the page, the page changed (snapshot),
            // a URL for a new tab (selected, or left in the background)
            WBWM_BrowserG1MouseDown,
            WBWM_BrowserG1ToBrowserG2,
            WBWM_BrowserG1SendMsg,
            WBWM_BrowserG1ToBrowserG2createnewtockwindow
        }

        /// <summary>
        /// Makes a URL usable as a file name: each character a Windows file name can't hold
        /// (\ / : * ? " &lt; &gt; | and control characters) becomes '_'.
        /// Example: "http://a.com/b?c=1" gives "http___a.com_b_c=1".
        /// </summary>
        public static string ConvertURLToString(string inURL)
        {
            StringBuilder sb = new StringBuilder(inURL);
            for (int i = 0; i < sb.Length; i++)
            {
                if (sb[i] < 32 || "\\/:*?\"<>|".IndexOf(sb[i]) >= 0)
                    sb[i] = '_';
            }
            return sb.ToString();
        }
    }
}
