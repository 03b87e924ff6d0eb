using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using PrireTro;
using DraggableListGadgetControl;
using WPF_WebBrowserProject;

using TabItem = Wpf.Controls.TabItem;

namespace SnapShot
{
    /// <summary>
    /// Saves each tab's page picture to its tag's sImageURL and hands pages to the recent-pages
    /// strip. Tags are kept by tab ID, so a later UpdateCurrentWeb can re-take the picture.
    /// </summary>
    public static class SnapshotHelper
    {
        /// <summary>
        /// The recent-pages strip that AddToHistory feeds; the browser window sets it.
        /// </summary>
        public static MyHistoryDraggableListControl m_HistoryControl = null;

        private static Dictionary<string, CWebBrowserTag> m_TabTags = new Dictionary<string, CWebBrowserTag>();

        /// <summary>
        /// With bOverwrite the picture is taken again even if the file exists (a touch on the
        /// page); otherwise only a page without a picture yet gets one.
        /// </summary>
        public static void Add(ref CWebBrowserTag inTag, bool bOverwrite)
        {
            if (inTag == null || string.IsNullOrEmpty(inTag._TabID))
                return;

            m_TabTags[inTag._TabID] = inTag;

            if (bOverwrite || string.IsNullOrEmpty(inTag.sImageURL) || !File.Exists(inTag.sImageURL))
                TakeSnapshot(inTag);
        }

        public static void AddToHistory(ref CWebBrowserTag inTag)
        {
            if (inTag == null || string.IsNullOrEmpty(inTag.sImageURL))
                return;

            Add(ref inTag, false);

            if (m_HistoryControl != null)
                m_HistoryControl.AddHistoryItem(ref inTag);
        }

        public static void UpdateCurrentWeb(string inTabID)
        {
            CWebBrowserTag tag;
            if (!string.IsNullOrEmpty(inTabID) && m_TabTags.TryGetValue(inTabID, out tag))
                TakeSnapshot(tag);
        }

        public static void Remove(string inTabID)
        {
            if (!string.IsNullOrEmpty(inTabID))
                m_TabTags.Remove(inTabID);
        }

        /// <summary>
        /// The tab's browser lives on its own thread, so it is drawn there.
        /// </summary>
        private static void TakeSnapshot(CWebBrowserTag inTag)
        {
            CWebBrowser browser = FindBrowser(inTag._TabID);
            if (browser == null || string.IsNullOrEmpty(inTag.sImageURL))
                return;

            try
            {
                string sPath = inTag.sImageURL;
                System.Windows.Forms.MethodInvoker draw = delegate
                {
                    if (browser.IsDisposed || browser.Width <= 0 || browser.Height <= 0)
                        return;
                    using (Bitmap bmp = new Bitmap(browser.Width, browser.Height))
                    {
                        browser.DrawToBitmap(bmp, new Rectangle(0, 0, browser.Width, browser.Height));
                        Directory.CreateDirectory(Path.GetDirectoryName(sPath));
                        bmp.Save(sPath, ImageFormat.Jpeg);
                    }
                };
                if (browser.InvokeRequired)
                    browser.Invoke(draw);
                else
                    draw();
            }
            catch
            {
                // A page that can't be drawn keeps its old picture, or none.
            }
        }

        private static CWebBrowser FindBrowser(string inTabID)
        {
            WPF_WebBrowser window = Application.Current == null ? null : Application.Current.MainWindow as WPF_WebBrowser;
            if (window == null)
                return null;

            foreach (HostHelper helper in new HostHelper[] { window.xHostHelperMain, window.xHostHelperLeft, window.xHostHelperRight })
            {
                if (helper == null || helper.m_tabs == null)
                    continue;
                foreach (object obj in helper.m_tabs.Items)
                {
                    TabItem item = obj as TabItem;
                    if (item != null && !item.bIsAddNewTab && item.TabID == inTabID)
                        return item._CWebBrowser;
                }
            }
            return null;
        }
    }
}
