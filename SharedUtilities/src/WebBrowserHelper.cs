/*
 * Wraps an Internet Explorer browser, either the SHDocVw ActiveX object or the WinForms
 * WebBrowser, together with its MSHTML document. It reads page geometry, zoom, DPI, scroll
 * position and title, and scrolls the page. Each constructor keeps the browser, casts its document
 * to HTMLDocument and then calls InitMemberVariableHelper, and the members here read the document
 * interfaces held in the fields. Most getters swallow COM errors and return 0 or false. The scroll
 * members share scrollWindow: the first window, top-level or a frame, found to be scrolled is
 * cached, and later calls go straight to it.
 */
using System;
using System.Linq;

namespace SharedUtilities
{
    using System.Runtime.InteropServices;
    using mshtml;
    using SHDocVw;
    using System.Windows.Forms;
    using System.Windows;

    // 封裝網頁控制項 ActiveX 操作
    public partial class WebBrowserHelper : IDisposable
    {
        /// <summary>
        /// 96 DPI is the Windows logical DPI at 100% scaling and is used as the divisor for
        /// deviceXDPI.
        /// </summary>
        private const double DPI_BASE = 96.0;
        /// <summary>
        /// GetDeviceCaps indexes for logical pixels per inch horizontally and vertically.
        /// </summary>
        private const int LOGPIXELSX = 88;
        private const int LOGPIXELSY = 90;

        /// <summary>
        /// doc and the other document fields refer to one page under different MSHTML interfaces,
        /// each chosen for the members it exposes.
        /// </summary>
        HTMLDocument doc;
        IHTMLElement2 doc2;
        IHTMLDocument5 doc5; // for QuirksMode
        HTMLBody body;
        IHTMLWindow2 win2;
        IHTMLWindow3 win3; // for screenLeft, screenTop
        IHTMLScreen screen; // for colorDepth
        IHTMLScreen2 screen2; // for deviceXDPI

        SHDocVw.WebBrowser shdocWB;
        System.Windows.Controls.WebBrowser controlWB;
        System.Windows.Forms.WebBrowser formWB;
        bool frameSetMode; // frameset 框架
        /// <summary>
        /// Used instead of body for client size whenever frameSetMode is true.
        /// </summary>
        HTMLFrameSetSiteClass frameBody;
        /// <summary>
        /// Cache of the window whose scroll offsets are read and set; it stays null until some
        /// window is seen scrolled.
        /// </summary>
        IHTMLWindow2 scrollWindow;

        [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps")]
        private static extern int GetDeviceCaps(IntPtr hdc, int Index);

        [DllImport("user32.dll", EntryPoint = "GetDC")]
        private static extern IntPtr GetDC(IntPtr Hwnd);

        /// <summary>
        /// compatMode is "BackCompat" for quirks rendering and "CSS1Compat" for standards
        /// rendering; doc5 must be set or this throws.
        /// </summary>
        public bool QuirksMode
        {
            get
            {
                return this.doc5.compatMode.Contains("BackCompat");
            }
        }
        /// <summary>
        /// The WPF control's Source is preferred, then the SHDocVw URL; string.Empty is returned
        /// when neither browser field is set.
        /// </summary>
        public string LocationURL
        {
            get
            {
                if (this.controlWB != null)
                {
                    return this.controlWB.Source.OriginalString;
                }
                else if (this.shdocWB != null)
                {
                    return this.shdocWB.LocationURL;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        /// <summary>
        /// In frameset pages the frameset body supplies the size; otherwise the documentElement
        /// width is used, with the body width as a fallback whenever the former is 0. Any COM error
        /// yields 0.
        /// </summary>
        public int ClientWidth
        {
            get
            {
                try
                {
                    if (this.frameSetMode)
                    {
                        return this.frameBody.clientWidth;
                    }
                    return this.doc2.clientWidth != 0 ? this.doc2.clientWidth : this.body.clientWidth;
                }
                catch
                {
                }
                return 0;
            }
        }
        public int ClientHeight
        {
            get
            {
                try
                {
                    if (this.frameSetMode)
                    {
                        return this.frameBody.clientHeight;
                    }
                    return this.doc2.clientHeight != 0 ? this.doc2.clientHeight : this.body.clientHeight;
                }
                catch
                {
                }
                return 0;
            }
        }

        /// <summary>
        /// Gets or sets the scrollbar visible.
        /// </summary>
        /// <value>The scrollbar visible.</value>
        public bool IsScrollbarVisible
        {
            // Decided from the body's inline overflow style only: "scroll" gives true, "hidden" or
            // "visible" give false, and null or "auto" compare heights, e.g. clientHeight 600 <
            // scrollHeight 1500 gives true. An empty or any other value gives false.
            get
            {
                try
                {
                    if (this.body != null)
                    {
                        string overflow = this.body.style.overflow;
                        if (!string.IsNullOrEmpty(overflow))
                        {
                            overflow = overflow.ToLower();
                        }
                        if (overflow == "scroll")
                        {
                            return true;
                        }
                        else if (overflow == "hidden" || overflow == "visible")
                        {
                            return false;
                        }
                        else if (overflow == null || overflow.ToLower() == "auto")
                        {
                            if (this.doc2.clientHeight < this.body.scrollHeight)
                            {
                                return true;
                            }
                            return false;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    return false;
                }
                catch
                {
                }
                return false;
            }
            // false writes "hidden" rather than restoring "auto", so the getter afterwards reports
            // false whatever the content height.
            set
            {
                try
                {
                    if (value)
                    {
                        this.body.style.overflow = "scroll";
                    }
                    else
                    {
                        this.body.style.overflow = "hidden";
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Raw documentElement value with no body fallback, unlike ClientWidth; 0 when doc2 is
        /// null.
        /// </summary>
        public int Doc2ClientWidth
        {
            get
            {
                if (this.doc2 == null)
                {
                    return 0;
                }
                return doc2.clientWidth;
            }
        }
        public int Doc2ClientHeight
        {
            get
            {
                if (this.doc2 == null)
                {
                    return 0;
                }
                return doc2.clientHeight;
            }
        }
        public string Title
        {
            get
            {
                if (this.doc != null)
                {
                    return this.doc.title;
                }
                return null;
            }
        }

        /// <summary>
        /// Pixels added to the screen position in GetIEClientAreaBoundary; the constructors taking
        /// isBHO set it to 0 when isBHO is false.
        /// </summary>
        private int IE_BORDER = 2;
        private double dpiRatio = 1.0; // 用來解決螢幕 125% 或 150% dpi 下的顯示問題。

        /// <summary>
        /// The cast throws InvalidCastException if the loaded document is not an HTML document.
        /// </summary>
        public WebBrowserHelper(SHDocVw.WebBrowser wb)
        {
            this.shdocWB = wb;
            this.doc = (HTMLDocument)this.shdocWB.Document;
            this.InitMemberVariableHelper();
        }

        /// <summary>
        /// formWB.Document is dereferenced directly, so the control must already hold a document.
        /// </summary>
        public WebBrowserHelper(System.Windows.Forms.WebBrowser wb)
        {
            this.formWB = wb;
            this.doc = (HTMLDocument)this.formWB.Document.DomDocument;
            this.InitMemberVariableHelper();
        }

        public WebBrowserHelper(SHDocVw.WebBrowser wb, bool isBHO)
        {
            if (!isBHO)
            {
                this.IE_BORDER = 0;
            }
            this.shdocWB = wb;
            this.doc = (HTMLDocument)this.shdocWB.Document;
            this.InitMemberVariableHelper();
        }

        public WebBrowserHelper(System.Windows.Forms.WebBrowser wb, bool isBHO)
        {
            if (!isBHO)
            {
                this.IE_BORDER = 0;
            }
            this.formWB = wb;
            this.doc = (HTMLDocument)this.formWB.Document.DomDocument;
            this.InitMemberVariableHelper();
        }

        /// <summary>
        /// Builds a screen rectangle from the window's screen position and the client size, both
        /// scaled by zoom over dpiRatio. Example: zoom 125 gives zl 1.25, so with screenLeft 100,
        /// dpiRatio 1 and IE_BORDER 2, X = 127, and a client width of 800 becomes 1000. On failure
        /// it returns false, and boundary may already be partly written.
        /// </summary>
        public bool GetIEClientAreaBoundary(ref System.Windows.Rect boundary)
        {
            try
            {
                double zl = this.GetZoomLevel() / 100.0;
                if (zl <= 0)
                {
                    return false;
                }
                if (win3 == null)
                {
                    return false;
                }
                boundary.X = win3.screenLeft * zl / this.dpiRatio + (double)this.IE_BORDER;
                boundary.Y = win3.screenTop * zl / this.dpiRatio + (double)this.IE_BORDER;
                if (this.frameSetMode)
                {
                    if (this.frameBody == null)
                    {
                        return false;
                    }
                    boundary.Width = frameBody.clientWidth;
                }
                else
                {
                    boundary.Width = doc2.clientWidth != 0 ? doc2.clientWidth : body.clientWidth;
                }
                boundary.Width *= zl / this.dpiRatio;
                if (this.frameSetMode)
                {
                    boundary.Height = frameBody.clientHeight;
                }
                else
                {
                    boundary.Height = doc2.clientHeight != 0 ? doc2.clientHeight : body.clientHeight;
                }
                boundary.Height *= zl / this.dpiRatio;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only the SHDocVw browser exposes this; for other hosts the getter returns false and the
        /// setter does nothing.
        /// </summary>
        public bool StatusBar
        {
            get
            {
                if (this.shdocWB != null)
                {
                    return this.shdocWB.StatusBar;
                }
                return false;
            }
            set
            {
                if (this.shdocWB != null)
                {
                    this.shdocWB.StatusBar = value;
                }
            }
        }
        /// <summary>
        /// zl is a percentage passed to OLECMDID_OPTICAL_ZOOM without a prompt; for WinForms the
        /// command goes through its ActiveX instance, and every failure is ignored.
        /// </summary>
        public void SetZoomLevel(int zl)
        {
            try
            {
                SHDocVw.WebBrowser wb = null;
                if (this.shdocWB != null)
                {
                    wb = this.shdocWB;
                }
                else if (this.formWB != null)
                {
                    wb = this.formWB.ActiveXInstance as SHDocVw.WebBrowser;
                }
                if (wb != null)
                {
                    object pvaIn = zl;
                    object pvaOut = new object();
                    wb.ExecWB(SHDocVw.OLECMDID.OLECMDID_OPTICAL_ZOOM, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DONTPROMPTUSER, ref pvaIn, ref pvaOut);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Queries the optical zoom through the document's command target into a native VARIANT
        /// buffer, then in a WPF application divides the result by the DPI scale. Example: 150 at
        /// 144 DPI gives zx 1.5 and a result of 100. If the query fails or returns a non-Int32, the
        /// starting value 5 goes through the same division. A doc that is null makes the cast null
        /// and the result 0.
        /// </summary>
        public double GetZoomLevel()
        {
            IOleCommandTarget2 olecmdTarget = (IOleCommandTarget2)doc;
            if (olecmdTarget != null)
            {
                object level = new object();
                IntPtr p = IntPtr.Zero;
                int zoomLevelPercent = 5;
                try
                {
                    p = Marshal.AllocCoTaskMem(1024);
                    Marshal.GetNativeVariantForObject(level, p);
                    olecmdTarget.Exec(IntPtr.Zero, (uint)SHDocVw.OLECMDID.OLECMDID_OPTICAL_ZOOM, (uint)SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT, IntPtr.Zero, p);
                    level = Marshal.GetObjectForNativeVariant(p);
                    // Freed here and zeroed so the finally block does not free the same buffer
                    // again; finally frees it only when an exception skipped this.
                    Marshal.FreeCoTaskMem(p);
                    p = IntPtr.Zero;
                    if (Type.GetTypeCode(level.GetType()) == TypeCode.Int32)
                    {
                        zoomLevelPercent = int.Parse(level.ToString());
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    if (p != IntPtr.Zero)
                    {
                        Marshal.FreeCoTaskMem(p);
                    }
                }
                if (System.Windows.Application.Current != null)
                {
                    double zx = this.screen2.deviceXDPI / WebBrowserHelper.DPI_BASE;
                    if (zoomLevelPercent > 0 && zoomLevelPercent <= 400)
                    {
                        zoomLevelPercent = (int)(zoomLevelPercent / zx);
                    }
                }
                return zoomLevelPercent;
            }
            return 0.0;
        }

        /// <summary>
        /// 0 when screen2 is null, so callers can tell that no screen information is available.
        /// </summary>
        public double WebBrowserDpiX
        {
            get
            {
                if (this.screen2 != null)
                {
                    return this.screen2.deviceXDPI;
                }
                return 0.0;
            }
        }
        public double WebBrowserDpiY
        {
            get
            {
                if (this.screen2 != null)
                {
                    return this.screen2.deviceYDPI;
                }
                return 0.0;
            }
        }

        /// <summary>
        /// Gets the scroll offset.
        /// </summary>
        /// <param name="scrollLeft">The scroll left.</param>
        /// <param name="scrollTop">The scroll top.</param>
        public void GetScrollOffset(ref int scrollLeft, ref int scrollTop)
        {
            // Results are combined with Math.Max against the incoming values, so callers should
            // pass 0 for both. If the top window and every frame report 0,0, nothing is cached and
            // the next call searches again.
            if (this.scrollWindow != null)
            {
                this.GetScrollOffset(this.scrollWindow, ref scrollLeft, ref scrollTop);
                return;
            }
            this.GetScrollOffset(this.win2, ref scrollLeft, ref scrollTop);
            if (scrollLeft != 0 || scrollTop != 0)
            {
                this.scrollWindow = this.win2;
            }
            else
            {
                for (int i = 0; i < this.doc.frames.length; i++)
                {
                    object pvarindex = i;
                    IHTMLWindow2 item = this.doc.frames.item(ref pvarindex) as IHTMLWindow2;
                    this.GetScrollOffset(item, ref scrollLeft, ref scrollTop);
                    if (scrollLeft != 0 || scrollTop != 0)
                    {
                        this.scrollWindow = item;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Takes the largest of documentElement, body and frameset offsets, because the element
        /// that reports the scroll varies with the page; e.g. documentElement 300 and body 0 give
        /// 300. If an error is thrown, the values already gathered are kept.
        /// </summary>
        private void GetScrollOffset(IHTMLWindow2 win2, ref int scrollLeft, ref int scrollTop)
        {
            try
            {
                if (win2 != null)
                {
                    HTMLDocumentClass doc = win2.document as HTMLDocumentClass;
                    if (doc != null)
                    {
                        IHTMLElement2 docElement = doc.documentElement as IHTMLElement2;
                        HTMLBody body = doc.body as HTMLBody;
                        HTMLFrameSetSiteClass body2 = doc.body as HTMLFrameSetSiteClass;
                        if (docElement != null)
                        {
                            scrollLeft = Math.Max(scrollLeft, docElement.scrollLeft);
                            scrollTop = Math.Max(scrollTop, docElement.scrollTop);
                        }
                        if (body != null)
                        {
                            scrollLeft = Math.Max(scrollLeft, body.scrollLeft);
                            scrollTop = Math.Max(scrollTop, body.scrollTop);
                        }
                        if (body2 != null)
                        {
                            scrollLeft = Math.Max(scrollLeft, body2.scrollLeft);
                            scrollTop = Math.Max(scrollTop, body2.scrollTop);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Gives the absolute scroll position plus the change since the previous scroll event.
        /// </summary>
        public delegate void OnScrollEventHandler(int scrollLeft, int scrollTop, int offsetX, int offsetY);
        public event OnScrollEventHandler OnScroll;
        /// <summary>
        /// Last reported position; both start at 0, so the first event's offset equals the whole
        /// position.
        /// </summary>
        private int orgScrollLeft;
        private int orgScrollTop;
        /// <summary>
        /// Finds and caches the scrolled window the same way GetScrollOffset does, then reports the
        /// change. Example: previous top 100, now 160 gives offsetY 60, and 160 is stored for the
        /// next event.
        /// </summary>
        void win2evt_onscroll(IHTMLEventObj pEvtObj)
        {
            int scrollLeft = 0;
            int scrollTop = 0;
            if (this.scrollWindow != null)
            {
                GetScrollOffset(this.scrollWindow, ref scrollLeft, ref scrollTop);
            }
            else
            {
                GetScrollOffset(this.win2, ref scrollLeft, ref scrollTop);
                if (scrollLeft != 0 || scrollTop != 0)
                {
                    this.scrollWindow = this.win2;
                }
                else
                {
                    for (int i = 0; i < this.doc.frames.length; i++)
                    {
                        object pvarindex = i;
                        IHTMLWindow2 item = this.doc.frames.item(ref pvarindex) as IHTMLWindow2;
                        GetScrollOffset(item, ref scrollLeft, ref scrollTop);
                        if (scrollLeft != 0 || scrollTop != 0)
                        {
                            this.scrollWindow = item;
                            break;
                        }
                    }
                }
            }
            int offsetX = scrollLeft - this.orgScrollLeft;
            int offsetY = scrollTop - this.orgScrollTop;
            this.orgScrollLeft = scrollLeft;
            this.orgScrollTop = scrollTop;
            if (OnScroll != null)
            {
                OnScroll(scrollLeft, scrollTop, offsetX, offsetY);
            }
        }

        /// <summary>
        /// Builds a multi-line text of body and documentElement sizes, scroll values, window
        /// position and screen metrics, then shows it in a modal WinForms MessageBox. Nothing is
        /// caught, so every field it reads must be set.
        /// </summary>
        public void GetWebPageInfo()
        {
            string msg = "";
            msg = msg + " 網頁可見區域寬：" + this.body.clientWidth + "\n";
            msg = msg + " 網頁可見區域高：" + this.body.clientHeight + "\n";
            msg = msg + " 網頁可見區域寬2：" + this.doc2.clientWidth + "\n";
            msg = msg + " 網頁可見區域高2：" + this.doc2.clientHeight + "\n";
            msg = msg + " 網頁可見區域寬：" + this.doc.body.offsetWidth + " (包括邊線和捲軸的寬)\n";
            msg = msg + " 網頁可見區域高：" + this.doc.body.offsetHeight + " (包括邊線的寬)\n";
            msg = msg + " 網頁正文全文寬：" + this.body.scrollWidth + "\n";
            msg = msg + " 網頁正文全文高：" + this.body.scrollHeight + "\n";
            msg = msg + " 網頁被捲去的高(ff)：" + this.body.scrollTop + "\n";
            msg = msg + " 網頁被捲去的高(ie)：" + this.doc2.scrollTop + "\n";
            msg = msg + " 網頁正文部分上：" + this.win3.screenTop + "\n";
            msg = msg + " 網頁正文部分左：" + this.win3.screenLeft + "\n";
            msg = msg + " 螢幕解析度的高：" + this.screen.height + "\n";
            msg = msg + " 螢幕解析度的寬：" + this.screen.width + "\n";
            msg = msg + " 螢幕可用工作區高度：" + this.screen.availHeight + "\n";
            msg = msg + " 螢幕可用工作區寬度：" + this.screen.availWidth + "\n";
            msg = msg + " 你的螢幕設置是 " + this.screen.colorDepth + " 位元彩色\n";
            msg = msg + " 你的螢幕設置 " + this.screen2.deviceXDPI + " 圖元/英寸\n";
            msg = msg + " Scrollbar Visible: " + this.IsScrollbarVisible + "\n";
            msg = msg + " compatMode: " + this.doc5.compatMode + "\n";
            if (this.formWB != null)
            {
                msg += " Version: " + this.formWB.Version;
            }
            System.Windows.Forms.MessageBox.Show(msg);
        }
        /// <summary>
        /// Measures the scrollbar by placing a hidden 200x150 div around a full-width paragraph and
        /// reading the paragraph's width first with overflow hidden and then with scroll; e.g. 200
        /// and 183 give 17. If both widths match, the div's clientWidth is used as the second
        /// value. The div is removed before returning, and an error gives 0.
        /// </summary>
        public int ScrollBarWidth
        {
            get
            {
                try
                {

                    IHTMLElement p = (IHTMLElement)this.doc.createElement("p");
                    p.style.width = "100%";
                    p.style.height = "200px";

                    // Use a container div with 'position: absolute;' attribute to make offsetWidth returns the integer value not zero.
                    IHTMLElement d = this.doc.createElement("<div style=position: absolute;\">");

                    HTMLDivElement dive = (HTMLDivElement)d;
                    dive.style.top = "0px";
                    dive.style.left = "0px";
                    dive.style.visibility = "hidden";
                    dive.style.width = "200px";
                    dive.style.height = "150px";
                    dive.style.overflow = "hidden";
                    dive.appendChild((IHTMLDOMNode)p);
                    this.body.appendChild((IHTMLDOMNode)d);
                    int w1 = p.offsetWidth;
                    dive.style.overflow = "scroll";
                    int w2 = p.offsetWidth;
                    if (w1 == w2)
                    {
                        w2 = dive.clientWidth;
                    }
                    this.body.removeChild((IHTMLDOMNode)d);
                    return (w1 - w2);
                }
                catch
                {
                }
                return 0;
            }
        }

        /// <summary>
        /// With no cached window, it scrolls the top window and caches it only if the read-back
        /// offsets equal (x, y) exactly; otherwise it tries each frame the same way. Example:
        /// ScrollTo(0, 0) on an unscrolled top window matches at once and caches it, while a target
        /// past the page end is clamped, never matches and caches nothing.
        /// </summary>
        public void ScrollTo(int x, int y)
        {
            int scrollLeft = 0;
            int scrollTop = 0;
            if (this.scrollWindow != null)
            {
                this.scrollWindow.scrollTo(x, y);
            }
            else
            {
                this.win2.scrollTo(x, y);
                this.GetScrollOffset(this.win2, ref scrollLeft, ref scrollTop);
                if (x == scrollLeft && y == scrollTop)
                {
                    this.scrollWindow = this.win2;
                }
                else
                {
                    for (int i = 0; i < this.doc.frames.length; i++)
                    {
                        try
                        {
                            object pvarindex = i;
                            IHTMLWindow2 item = this.doc.frames.item(ref pvarindex) as IHTMLWindow2;
                            item.scrollTo(x, y);
                            GetScrollOffset(item, ref scrollLeft, ref scrollTop);
                            if (x == scrollLeft && y == scrollTop)
                            {
                                this.scrollWindow = item;
                                break;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Always scrolls win2 and does not use the cached scrollWindow.
        /// </summary>
        public void ScrollBy(int x, int y)
        {
            this.win2.scrollBy(x, y);
        }

        /// <summary>
        /// GetDC with a zero handle returns the whole-screen DC, and the two indexes give its
        /// logical pixels per inch, e.g. 96 at 100% scaling or 120 at 125%.
        /// </summary>
        private void GetDpiSetting(out double DpiX, out double DpiY)
        {
            IntPtr desktopDC = GetDC(IntPtr.Zero);
            DpiX = GetDeviceCaps(desktopDC, LOGPIXELSX);
            DpiY = GetDeviceCaps(desktopDC, LOGPIXELSY);
        }
    }
}
