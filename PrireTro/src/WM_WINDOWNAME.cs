/*
 * Static strings derived from one name: a per-user AppData folder path and a window title.
 */
using System;

namespace PrireTro
{
    public class WM_WINDOWNAME
    {
        public WM_WINDOWNAME()
        {

        }
        /// <summary>
        /// Keep this above its users, since static initializers run in textual order.
        /// </summary>
        public static string m_Name = "TouchBrowser";
        public static string APPDATA = Environment.GetEnvironmentVariable("APPDATA") + "\\" + m_Name + "\\";    //客戶端AppData路徑
        public static string WindowTitleName = m_Name + " ";
    }
}
