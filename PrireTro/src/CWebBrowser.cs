using System;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Threading;

namespace PrireTro
{
    /// <summary>
    /// The browser control of one tab. It runs on the tab's own STA thread; its notices
    /// (UpdateInfoEvent, Quit, WebBrowserPopMenuEvent) are raised on the thread that subscribed to
    /// UpdateInfoEvent (the tab's), LinkClicked on its own thread so a handler can cancel it.
    /// </summary>
    public class CWebBrowser : System.Windows.Forms.WebBrowser
    {
        private const int WM_PARENTNOTIFY = 0x0210;
        private const int WM_DESTROY = 0x0002;

        public CWebBrowserTag CTag = new CWebBrowserTag();

        /// <summary>
        /// Pixels one scroll command moves the page.
        /// </summary>
        public int scrollOffset = 100;

        public event EventHandler<BrowserExtendedNavigatingEventArgs> LinkClicked;
        public event EventHandler Quit;
        // HostHelper subscribes to these; the smart panel's Search and Translate reach it through
        // DoSmartPanelCommand, so nothing here raises them.
        public event EventHandler Search;
        public event EventHandler Translate;
        /// <summary>
        /// Raised on the host's thread when a press on the page ends with text selected, with the
        /// pointer's screen position: the smart panel pops up there.
        /// </summary>
        public event WebBrowserPopMenuDelegate WebBrowserPopMenuEvent;

        private UpdateDelegate m_UpdateInfo;
        private Dispatcher m_HostDispatcher;
        public event UpdateDelegate UpdateInfoEvent
        {
            add
            {
                // The subscriber's thread is where the notices are delivered.
                Dispatcher d = Dispatcher.FromThread(Thread.CurrentThread);
                if (d != null)
                    m_HostDispatcher = d;
                m_UpdateInfo += value;
            }
            remove { m_UpdateInfo -= value; }
        }

        // Set while a navigation is started by code, so Navigating doesn't take it for a link click.
        private bool m_bCodeNavigate = false;
        private string m_sNavigatingURL = "";
        private string m_sDownloadURL = "";
        private System.Windows.Forms.Timer m_DownloadTimer = new System.Windows.Forms.Timer();
        private HtmlDocument m_HookedDocument;

        public CWebBrowser()
        {
            // FileDownload comes for pages too; only one that no Navigated follows is a file.
            m_DownloadTimer.Interval = 1000;
            m_DownloadTimer.Tick += new EventHandler(m_DownloadTimer_Tick);

            Navigating += new WebBrowserNavigatingEventHandler(CWebBrowser_Navigating);
            Navigated += new WebBrowserNavigatedEventHandler(CWebBrowser_Navigated);
            DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(CWebBrowser_DocumentCompleted);
            ProgressChanged += new WebBrowserProgressChangedEventHandler(CWebBrowser_ProgressChanged);
            CanGoBackChanged += new EventHandler(CWebBrowser_CommandStateChanged);
            CanGoForwardChanged += new EventHandler(CWebBrowser_CommandStateChanged);
            NewWindow += new System.ComponentModel.CancelEventHandler(CWebBrowser_NewWindow);
            FileDownload += new EventHandler(CWebBrowser_FileDownload);
        }

        #region Notices

        private void RaiseOnHost(Action action)
        {
            if (m_HostDispatcher != null && !m_HostDispatcher.CheckAccess())
                m_HostDispatcher.BeginInvoke(action);
            else
                action();
        }

        private void RaiseUpdate(WBCMD.WBCMDenum inCMD)
        {
            RaiseOnHost(() =>
            {
                UpdateDelegate handler = m_UpdateInfo;
                if (handler != null)
                    handler(inCMD, ref CTag);
            });
        }

        void CWebBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // A navigation the user starts on a loaded page is a link click.
            if (!m_bCodeNavigate && LinkClicked != null && ReadyState == WebBrowserReadyState.Complete)
            {
                BrowserExtendedNavigatingEventArgs args = new BrowserExtendedNavigatingEventArgs(e.Url, e.TargetFrameName);
                LinkClicked(this, args);
                if (args.Cancel)
                {
                    e.Cancel = true;
                    return;
                }
            }
            m_bCodeNavigate = false;
            if (e.Url != null)
                m_sNavigatingURL = e.Url.OriginalString;
            RaiseUpdate(WBCMD.WBCMDenum.NavigatingBegin);
        }

        void CWebBrowser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            m_sDownloadURL = "";
            RaiseUpdate(WBCMD.WBCMDenum.NavigatedEnd);
        }

        void CWebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            HtmlDocument doc = Document;
            if (doc != null && doc != m_HookedDocument)
            {
                m_HookedDocument = doc;
                doc.MouseDown += new HtmlElementEventHandler(Document_MouseDown);
                doc.MouseUp += new HtmlElementEventHandler(Document_MouseUp);
            }
            RaiseUpdate(WBCMD.WBCMDenum.DocumentComplete);
            RaiseUpdate(WBCMD.WBCMDenum.WBWM_BrowserG1ToBrowserG2);
        }

        void Document_MouseDown(object sender, HtmlElementEventArgs e)
        {
            RaiseUpdate(WBCMD.WBCMDenum.WBWM_BrowserG1MouseDown);
        }

        void Document_MouseUp(object sender, HtmlElementEventArgs e)
        {
            if (WebBrowserPopMenuEvent != null && !string.IsNullOrEmpty(GetSelectText))
            {
                System.Drawing.Point pt = Control.MousePosition;
                RaiseOnHost(() => { if (WebBrowserPopMenuEvent != null) WebBrowserPopMenuEvent(pt.X, pt.Y); });
            }
        }

        void CWebBrowser_ProgressChanged(object sender, WebBrowserProgressChangedEventArgs e)
        {
            CTag.dMaxProgress = e.MaximumProgress;
            CTag.dValueProgress = e.CurrentProgress;
            RaiseUpdate(WBCMD.WBCMDenum.ProgressChange);
            // -1 tells the download has completed.
            if (e.CurrentProgress < 0)
                RaiseUpdate(WBCMD.WBCMDenum.DownloadComplete);
        }

        void CWebBrowser_CommandStateChanged(object sender, EventArgs e)
        {
            RaiseUpdate(WBCMD.WBCMDenum.CommandStateChange);
        }

        /// <summary>
        /// A new window opens as a new tab: its address is the link the user activated (or the
        /// one the status bar shows). Without an address, the window opens as the page asks.
        /// </summary>
        void CWebBrowser_NewWindow(object sender, System.ComponentModel.CancelEventArgs e)
        {
            string sURL = "";
            try
            {
                if (Document != null && Document.ActiveElement != null)
                    sURL = Document.ActiveElement.GetAttribute("href");
            }
            catch
            { }
            if (string.IsNullOrEmpty(sURL))
                sURL = StatusText;

            Uri uri;
            if (string.IsNullOrEmpty(sURL) || !Uri.TryCreate(Url, sURL, out uri))
                return;

            bool bCancel = false;
            OnStartNewWindow(new BrowserExtendedNavigatingEventArgs(uri, ""), ref bCancel, false);
            e.Cancel = bCancel;
        }

        void CWebBrowser_FileDownload(object sender, EventArgs e)
        {
            m_sDownloadURL = m_sNavigatingURL;
            m_DownloadTimer.Stop();
            m_DownloadTimer.Start();
        }

        /// <summary>
        /// No page followed the FileDownload: the address is a file, handed on in CTag._NewURL.
        /// </summary>
        void m_DownloadTimer_Tick(object sender, EventArgs e)
        {
            m_DownloadTimer.Stop();
            if (string.IsNullOrEmpty(m_sDownloadURL))
                return;
            CTag._NewURL = m_sDownloadURL;
            m_sDownloadURL = "";
            RaiseUpdate(WBCMD.WBCMDenum.DownloadBegin);
        }

        /// <summary>
        /// The page's script closed the window: the control's child window is destroyed.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_PARENTNOTIFY && ((int)(long)m.WParam & 0xFFFF) == WM_DESTROY)
            {
                RaiseOnHost(() => { if (Quit != null) Quit(this, EventArgs.Empty); });
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Hands the address on for a new tab (selected, or in the background) and cancels the
        /// navigation here.
        /// </summary>
        public void OnStartNewWindow(BrowserExtendedNavigatingEventArgs e, ref bool cancel, bool bBackground)
        {
            if (e == null || e.Url == null)
                return;
            CTag._NewURL = e.Url.OriginalString;
            e.Cancel = true;
            cancel = true;
            RaiseUpdate(bBackground ? WBCMD.WBCMDenum.WBWM_BrowserG1ToBrowserG2createnewtockwindow : WBCMD.WBCMDenum.WBWM_BrowserG1SendMsg);
        }

        #endregion

        #region Commands

        /// <summary>
        /// True while link clicks are handed to LinkClicked (a pinned tab).
        /// </summary>
        public bool bDetectLinkClick
        {
            get { return LinkClicked != null; }
        }

        public void DoNavigate(string inURL)
        {
            if (string.IsNullOrEmpty(inURL))
                return;
            m_bCodeNavigate = true;
            Navigate(inURL);
        }

        /// <summary>
        /// Opens RegisterHelper.sFirstHomePage, or the system's home page when none is set.
        /// </summary>
        public new void GoHome()
        {
            if (!string.IsNullOrEmpty(RegisterHelper.sFirstHomePage))
            {
                DoNavigate(RegisterHelper.sFirstHomePage);
            }
            else
            {
                m_bCodeNavigate = true;
                base.GoHome();
            }
        }

        public void C_Stop()
        {
            Stop();
        }

        public void C_COPY()
        {
            if (Document != null)
                Document.ExecCommand("Copy", false, null);
        }

        public void DoWebBrowserFunction(WBCMD.WBCMDenum inCMD, string curUrl)
        {
            switch (inCMD)
            {
                case WBCMD.WBCMDenum.CMD_Browser_Back:
                    m_bCodeNavigate = true;
                    if (!GoBack())
                        m_bCodeNavigate = false;
                    break;
                case WBCMD.WBCMDenum.CMD_Browser_Forward:
                    m_bCodeNavigate = true;
                    if (!GoForward())
                        m_bCodeNavigate = false;
                    break;
                case WBCMD.WBCMDenum.CMD_Browser_Go:
                    DoNavigate(curUrl);
                    break;
                case WBCMD.WBCMDenum.CMD_Browser_Refresh:
                    Refresh();
                    break;
                case WBCMD.WBCMDenum.CMD_Browser_Stop:
                    Stop();
                    break;
                case WBCMD.WBCMDenum.CMD_Browser_HOME:
                    GoHome();
                    break;
                case WBCMD.WBCMDenum.CMD_Browse_BtnSelctAll:
                    if (Document != null)
                        Document.ExecCommand("SelectAll", false, null);
                    break;
                case WBCMD.WBCMDenum.CMD_Browse_BtnCancel:
                    if (Document != null)
                        Document.ExecCommand("Unselect", false, null);
                    break;
            }
        }

        public void ScrollDirection(WBCMD.WBCMDenum inCMD)
        {
            if (Document == null)
                return;
            int x = 0, y = 0;
            switch (inCMD)
            {
                case WBCMD.WBCMDenum.CMD_Browser_ScrollUp: y = -scrollOffset; break;
                case WBCMD.WBCMDenum.CMD_Browser_ScrollDown: y = scrollOffset; break;
                case WBCMD.WBCMDenum.CMD_Browser_ScrollLeft: x = -scrollOffset; break;
                case WBCMD.WBCMDenum.CMD_Browser_ScrollRight: x = scrollOffset; break;
                default: return;
            }
            Document.Window.ScrollTo(ScrollPosition.X + x, ScrollPosition.Y + y);
        }

        private System.Drawing.Point ScrollPosition
        {
            get
            {
                HtmlElement root = Document.GetElementsByTagName("HTML").Count > 0 ? Document.GetElementsByTagName("HTML")[0] : null;
                int x = Document.Body != null ? Document.Body.ScrollLeft : 0;
                int y = Document.Body != null ? Document.Body.ScrollTop : 0;
                // Standards mode scrolls the root element, quirks mode the body.
                if (root != null)
                {
                    x = Math.Max(x, root.ScrollLeft);
                    y = Math.Max(y, root.ScrollTop);
                }
                return new System.Drawing.Point(x, y);
            }
        }

        /// <summary>
        /// Gives the page the keyboard focus again.
        /// </summary>
        public void SuperFocus()
        {
            Focus();
            if (Document != null && Document.Body != null)
                Document.Body.Focus();
        }

        /// <summary>
        /// The page's selected text; "" when none.
        /// </summary>
        public string GetSelectText
        {
            get
            {
                try
                {
                    if (Document == null)
                        return "";
                    object o = Document.InvokeScript("eval", new object[] {
                        "(window.getSelection ? window.getSelection().toString() : document.selection.createRange().text)" });
                    return o == null ? "" : o.ToString();
                }
                catch
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// The page's title, or its address while it has none; never null.
        /// </summary>
        public string GetTitle
        {
            get
            {
                string sTitle = DocumentTitle;
                if (string.IsNullOrEmpty(sTitle) && Url != null)
                    sTitle = Url.OriginalString;
                return sTitle ?? "";
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_DownloadTimer.Dispose();
            base.Dispose(disposing);
        }
    }
}
