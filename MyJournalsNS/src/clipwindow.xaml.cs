using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using SHDocVw;
using System.Windows.Forms;

using SharedUtilities;
using System.IO;

namespace MyJournalsNS
{
    /// <summary>
    /// Interaction logic for ClipWindow.xaml
    /// </summary>
    public partial class ClipWindow : Window
    {
        private const int WEBBROWSER_HEIGHT_ADJUSTMENT = 0;

        // 通常情况下，5s能下载到一个完整的页面。
        private const int CHECKING_PERIOD = 5000;

        /// <summary>
        /// 检查的频率，每500ms检查一次
        /// </summary>
        private const int CHECKING_INTERVAL = 500;

        /// <summary>
        /// CHECKING_PERIOD(5000ms) / CHECKING_INTERVAL(500ms) = 10
        /// </summary>
        private const int MAX_CHECKING_NUMBER = 10;

        /// <summary>
        /// A page not complete after 30 s is stopped and shown as offline.
        /// </summary>
        private const int NAVIGATION_TIMEOUT = 30000;

        public enum ClipContentState
        {
            Offline,
            Login,
            Loading,
            Complete
        }

        public delegate void DeletClipHandler(ClipWindow clipWindow);
        /// <summary>
        /// handle the delete clip event from ClipWindowCover
        /// </summary>
        public event DeletClipHandler DeleteClip;

        public delegate void CreateIEDelegate(string url);

        /// <summary>
        /// the function pointer to the one in MyJournalControl to create new IE
        /// </summary>
        public CreateIEDelegate createIEDelegator;
        public delegate void DownloadCompleteHandler();

        public event DownloadCompleteHandler DownloadComplete;
        public bool  HasDownloaded;

        /// <summary>
        /// the guid id of the clip data
        /// </summary>
        private Guid id;
        public Guid ID
        {
            get { return id; }
            set { id = value; }
        }

        public System.Windows.Forms.WebBrowser WebBrowser
        {
            get { return webBrowser; }
        }

        public System.Windows.Forms.Integration.WindowsFormsHost WebBrowserHost
        {
            get { return webBrowserHost; }
        }

        /// <summary>
        /// Timer to get the web page download completion state. 
        /// </summary>
        private DispatcherTimer webPageInfoCheckTimer;

        /// <summary>
        /// Timer to control the navigation timaout.
        /// </summary>
        private DispatcherTimer navigationTimoutTimer;

        private DispatcherTimer adjustBrowserLocTimer;

        private string originalURL;

        /// <summary>
        /// The content state indicates if it is "Loading..", or "Need Login",...
        /// </summary>
        public ClipContentState clipContentState = ClipContentState.Loading;

        /// <summary>
        /// the helper of web browser
        /// </summary>
        public WebBrowserHelper webBrowserHelper;

        private SHDocVw.WebBrowser axBrowser;

        /// <summary>
        /// the cover window of clip window
        /// </summary>
        public ClipWindowCover coverWindow;

        private MyJournalControl mjCtrl;

        private bool firstDisplay;

        /// <summary>
        /// pixel to adjust the position of the browser
        /// </summary>
        private int browserTop = 0;
        private double magicBrowserHostOffset = 5;

        private Rect myJournalWindowBound;

        /// <summary>
        /// the clip window's orginal zoom level
        /// </summary>
        public int orgZoomLevel;

        /// <summary>
        /// the web browser's orginal scroll left
        /// </summary>
        public int scrollLeft;

        /// <summary>
        /// the web browser's orginal scroll top
        /// </summary>
        public int scrollTop;

        /// <summary>
        /// the clip window's orginal width
        /// </summary>
        public int orgWindowWidth;

        /// <summary>
        /// the clip window's orginal height
        /// </summary>
        public int orgWindowHeight;

        /// <summary>
        /// the web browser's orginal left
        /// </summary>
        public int orgBrowserLeft;

        /// <summary>
        /// the web browser's orginal top
        /// </summary>
        public int orgBrowserTop;

        /// <summary>
        /// the web browser's orginal width
        /// </summary>
        public int orgBrowserWidth;

        /// <summary>
        /// the web browser's orginal height
        /// </summary>
        public int orgBrowserHeight;

        /// <summary>
        /// Indicate the original clip window's  ratio to the size of the webpage.
        /// </summary>
        public double scaleRatio;

        public ClipData clipData;

        public double windowLeft;

        public double windowTop;

        /// <summary>
        /// These stay at 1.0 until ClipWindow_Loaded reads the real factors, so sizing done earlier
        /// ignores dpi.
        /// </summary>
        private double dpiFactorX = 1.0;
        private double dpiFactorY = 1.0;

        private string beforeNavigatedEventURL;
        private bool shiftWebBrowserTop = true;

        private bool isIframe;
        bool navigateAndRefresh;

        public ClipWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A clip window for clip, placed inside bound, the board's clip region.
        /// </summary>
        public ClipWindow(ClipData clip, Rect bound, MyJournalControl mjCtrl)
            : this()
        {
            this.clipData = clip;
            this.myJournalWindowBound = bound;
            this.mjCtrl = mjCtrl;
            this.id = clip.id;
            this.originalURL = clip.url;
            this.firstDisplay = clip.firstDisplay;
            this.orgWindowWidth = clip.windowWidth;
            this.orgWindowHeight = clip.windowHeight;
            this.orgBrowserLeft = clip.browserControlLeft;
            this.orgBrowserTop = clip.browserControlTop;
            this.orgBrowserWidth = clip.browserContorlWidth;
            this.orgBrowserHeight = clip.browserControlHeight;
            this.scrollLeft = clip.scrollLeft;
            this.scrollTop = clip.scrollTop;
            this.orgZoomLevel = clip.zoomLevel;
            this.scaleRatio = clip.scaleRatio;

            // A bare window: its cover gives it the frame, the title and the buttons.
            this.WindowStyle = WindowStyle.None;
            this.ResizeMode = ResizeMode.NoResize;
            this.ShowInTaskbar = false;

            webPageInfoCheckTimer = new DispatcherTimer();
            webPageInfoCheckTimer.Interval = TimeSpan.FromMilliseconds(CHECKING_INTERVAL);
            webPageInfoCheckTimer.Tick += new EventHandler(OnWebPageInfoCheckTimerTick);

            navigationTimoutTimer = new DispatcherTimer();
            navigationTimoutTimer.Interval = TimeSpan.FromMilliseconds(NAVIGATION_TIMEOUT);
            navigationTimoutTimer.Tick += new EventHandler(OnNavigationTimoutTimerTick);

            adjustBrowserLocTimer = new DispatcherTimer();
            adjustBrowserLocTimer.Interval = TimeSpan.FromMilliseconds(CHECKING_INTERVAL);
            adjustBrowserLocTimer.Tick += new EventHandler(OnAdjustBrowserLocTimerTick);

            this.Loaded += new RoutedEventHandler(ClipWindow_Loaded);
            webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(OnDocumentCompleted);

            // Every page brings its own script window, so the error handler goes onto each one.
            WindowErrorHandler = new HtmlElementErrorEventHandler(OnWindowError);
            webBrowser.Navigated += delegate
            {
                if (webBrowser.Document != null && webBrowser.Document.Window != null)
                {
                    webBrowser.Document.Window.Error += WindowErrorHandler;
                }
            };

            // The ActiveX browser exists only once the control is created. Without its SHDocVw
            // interface the clip still shows; only its links to new windows are not redirected.
            webBrowser.CreateControl();
            axBrowser = webBrowser.ActiveXInstance as SHDocVw.WebBrowser;
            if (axBrowser != null)
            {
                axBrowser.NewWindow3 += new DWebBrowserEvents2_NewWindow3EventHandler(xBrowser_NewWindow3);
                axBrowser.BeforeNavigate2 += new DWebBrowserEvents2_BeforeNavigate2EventHandler(xBrowser_BeforeNavigate2);
            }
        }

        #region Event Handlers

        HtmlElementEventHandler ClickEventHandler;
        HtmlElementErrorEventHandler WindowErrorHandler;
        private int checkCount;

        private bool adjustWidthComplete;
        private bool adjustHeightComplete;
        private bool isEditMode;

        /// <summary>
        /// the handler of Clip Window Load event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClipWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ScreenResolutionHelper.GetDpiFactor(System.Windows.Application.Current.MainWindow, ref dpiFactorX, ref dpiFactorY);
            // left to control. And ... we'll deal with top every time, in order to take the toolbar into consideration....
            this.Left = myJournalWindowBound.Left + (clipData.windowLeftToControl / dpiFactorX);
            if (this.Left < myJournalWindowBound.Left)
            {
                this.Left = myJournalWindowBound.Left;
            }
            this.Top = myJournalWindowBound.Top + (clipData.windowTopToControl / dpiFactorY);
            if (this.Top < myJournalWindowBound.Top)
            {
                this.Top = myJournalWindowBound.Top;
            }

            // Sizing has to come before the right and bottom clamps, which read Width and Height.
            SetClipSize(scaleRatio);

            if (Left + Width > myJournalWindowBound.Right)
            {
                this.Left = myJournalWindowBound.Right - Width;
            }

            if (Top + Height > myJournalWindowBound.Bottom)
            {
                this.Top = myJournalWindowBound.Bottom - Height;
            }

            // Clamped again after the right and bottom checks. A clip larger than the bound then
            // sticks to the left and top edges.
            if (Left < myJournalWindowBound.Left)
            {
                this.Left = myJournalWindowBound.Left;
            }
            if (Top < myJournalWindowBound.Top)
            {
                this.Top = myJournalWindowBound.Top;
            }
            clipData.windowLeftToControl = (int)((Left - myJournalWindowBound.Left) * dpiFactorX);
            clipData.windowTopToControl = (int)((Top - myJournalWindowBound.Top) * dpiFactorY);
            windowLeft = Left;
            windowTop = Top;

            CreateShowCoverWindow();

            // Subscribed last, once windowLeft, windowTop and coverWindow are set. Otherwise the
            // snap-back would use stale values or a missing cover.
            this.LocationChanged += new EventHandler(ClipWindow_LocationChanged);
        }

        private void ClipWindow_LocationChanged(object sender, EventArgs e)
        {
            // Unless the cover permits a move, any move is reverted to the stored position.
            if(!coverWindow.canMoveClipWindow)
            {
                Left = windowLeft;
                Top = windowTop;
            }
        }
        
        /// <summary>
        /// create and show the cover window for the clip window
        /// </summary>
        private void CreateShowCoverWindow()
        {
            coverWindow = new ClipWindowCover(myJournalWindowBound, this, mjCtrl);

            // set the title..
            coverWindow.SetClipTitle(clipData.TitleProperty);

            coverWindow.DeleteClipEventHandler += new ClipWindowCover.DeleteClipEvent(coverWindow_DeleteClip);
            coverWindow.HomeEventHandler += new ClipWindowCover.HomeEvent(coverWindow_HomeEventHandler);
            coverWindow.OnZoom += new ClipWindowCover.ZoomEventHandler(coverWindow_OnZoom);

            string targetFile = WCConstant.AppDirWebClip + clipData.id.ToString() + ".jpg";
            if (System.IO.File.Exists(targetFile))
            {
                // cover image is cached, so we just set that as source.
                BitmapImage biLoading = ImageHelper.CreateBitmapImage(targetFile, UriKind.Absolute, (int)(coverWindow.ActualWidth));
                coverWindow.CoverImage.Source = biLoading;
            }
            
            // Re-applies the state on the new cover, since SetContentState cannot update a cover
            // that did not exist earlier.
            if (HasDownloaded)
            {
                SetContentState(ClipWindow.ClipContentState.Complete);
            }
            else
            {
                SetContentState(ClipWindow.ClipContentState.Loading);
            }

            // display the cover window
            coverWindow.Show();
            coverWindow.SetEditMode(isEditMode);
        }

        /// <summary>
        /// adjust the browser size to the size of the website's size directly after the navigation
        /// </summary>
        private void OnAdjustBrowserLocTimerTick(object sender, EventArgs e)
        {
            // One-shot correction after SetClipSize. Example: orgZoomLevel 80 gives orgRatio 0.8.
            // With orgBrowserWidth 800, expectedWidth is 1000. A ClientWidth of 1010 gives diff
            // 10, so at a dpi factor of 1.0 the host shrinks by 10 * 0.8 = 8. orgZoomLevel must be
            // non-zero.
            adjustBrowserLocTimer.IsEnabled = false;
            if (webBrowserHelper != null)
            {
                double dpiRatio = dpiFactorX;
                double orgRatio = orgZoomLevel / 100.0;

                double expectedWidth = orgBrowserWidth / orgRatio;
                if (webBrowserHelper.ClientWidth != (int)expectedWidth)
                {
                    // The cast truncates toward zero, so a gap of less than one pixel is left
                    // alone.
                    int diff = (int)(webBrowserHelper.ClientWidth - expectedWidth);
                    if (diff != 0)
                    {
                        webBrowserHost.Width = webBrowserHost.Width - diff * orgRatio / dpiRatio;
                    }
                    adjustWidthComplete = true;
                }

                double expectedHeight = orgBrowserHeight / orgRatio;
                if (webBrowserHelper.ClientHeight != (int)expectedHeight)
                {
                    int diff = (int)(webBrowserHelper.ClientHeight - expectedHeight);
                    if (diff != 0)
                    {
                        webBrowserHost.Height = webBrowserHost.Height - diff * orgRatio / dpiRatio;
                    }
                    adjustHeightComplete = true;
                }
            }
        }

        public void SetClipSize(double ratio)
        {
            // Turning the timer off and on again at the end restarts its interval, so the
            // correction tick runs after the latest resize rather than an earlier one.
            adjustBrowserLocTimer.IsEnabled = false;

            // the size of web browser host
            double ratioCompand = ratio / dpiFactorX;
            webBrowserHost.Width = orgBrowserWidth * ratioCompand;
            webBrowserHost.Height = orgBrowserHeight * ratioCompand;
            int zoomLevel = (int)(orgZoomLevel * ratio * dpiFactorX);
            if (webBrowserHelper != null)
            {
                webBrowserHelper.SetZoomLevel(zoomLevel);
                webBrowserHelper.ScrollTo(scrollLeft, scrollTop);
            }

            // the size of clip window.
            double windowWidth = orgWindowWidth * ratioCompand;
            double windowHeight = orgWindowHeight * ratioCompand;

            this.Width = windowWidth;
            this.Height = windowHeight;

            if (coverWindow != null)
            {
                coverWindow.Width = coverWindow.Clip2CoverWidth(windowWidth);
                coverWindow.Height = coverWindow.Clip2CoverHeight(windowHeight);
                // When a cover exists, its layout decides where the clip window sits.
                this.Left = coverWindow.GetClipLeft();
                this.Top = coverWindow.GetClipTop();
            }

            // since the ActualWidth of browser is smaller than the expected width of web page
            // in the browser sometimes, so we set a litter larger width for that.
            magicBrowserHostOffset = 5;
            // The host is shifted up and left by 5 original pixels, scaled. With orgBrowserLeft 20
            // and ratioCompand 0.4, that is (20 - 5) * 0.4 = 6.
            double browserLeft = (orgBrowserLeft - magicBrowserHostOffset) * ratioCompand;
            double browserTop = (orgBrowserTop - magicBrowserHostOffset) * ratioCompand;
            Canvas.SetLeft(webBrowserHost, browserLeft);
            Canvas.SetTop(webBrowserHost, browserTop);

            adjustBrowserLocTimer.IsEnabled = true;
        }

        /// <summary>
        /// the handler of navigation timeout
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnNavigationTimoutTimerTick(object sender, EventArgs e)
        {
            // One-shot: the page is stopped and shown as Offline.
            navigationTimoutTimer.IsEnabled = false;

            // stop the browser
            webBrowser.Stop();

            // show the page in "Offline" state. 
            SetContentState(ClipContentState.Offline);
            HasDownloaded = true;
            if (DownloadComplete != null)
            {
                DownloadComplete();
            }
        }

        /// <summary>
        /// set the content state of the clip window.
        /// Uses Loading animation.
        /// </summary>
        public void SetContentState(ClipContentState state)
        {
            this.clipContentState = state;
            // Without a cover only the field is set. CreateShowCoverWindow applies the state to
            // the cover once it exists.
            if (coverWindow != null)
            {
                switch (state)
                {
                    case ClipContentState.Complete://normally
                        // 此时隐藏the cover image and the Exception mask.
                        coverWindow.ExceptionStateMask.Visibility = Visibility.Collapsed;
                        coverWindow.Offline.Visibility = Visibility.Collapsed;
                        coverWindow.Login.Visibility = Visibility.Collapsed;
                        coverWindow.CoverImage.Visibility = Visibility.Collapsed;
                        // loading animation should be Invisible.
                        coverWindow.UCLoadingAnimation.Visibility = Visibility.Collapsed;
                        coverWindow.UCLoadingAnimation.StopTurning();

                        // 隐藏Clip Grid
                        coverWindow.ClipGrid.Visibility = Visibility.Collapsed;
                        break;

                    case ClipContentState.Loading:
                        // show the loading images. this all indicates that we should *NOT* show the "Exception mask",
                        // but make sure it is still showing the cover image.
                        coverWindow.ExceptionStateMask.Visibility = Visibility.Collapsed;
                        coverWindow.Offline.Visibility = Visibility.Collapsed;
                        coverWindow.Login.Visibility = Visibility.Collapsed;
                        coverWindow.CoverImage.Visibility = Visibility.Visible;
                        // loading animation should be Visible.
                        coverWindow.UCLoadingAnimation.Visibility = Visibility.Visible;
                        // The Loading state shows the animation without turning it. StartDownload
                        // starts turning it right after.
                        coverWindow.UCLoadingAnimation.StopTurning();
                        break;

                    case ClipContentState.Login://need login
                        // Stop the loading animation
                        coverWindow.UCLoadingAnimation.StopTurning();
                        coverWindow.UCLoadingAnimation.Visibility = Visibility.Collapsed;
                        // show the cover image as obscure
                        coverWindow.ExceptionStateMask.Visibility = Visibility.Visible;
                        coverWindow.CoverImage.Visibility = Visibility.Visible;
                        // show the "Check again" "Need login..."
                        coverWindow.Offline.Visibility = Visibility.Collapsed;
                        coverWindow.Login.Visibility = Visibility.Visible;
                        break;

                    case ClipContentState.Offline: // Offline
                        // Stop the loading animation
                        coverWindow.UCLoadingAnimation.StopTurning();
                        coverWindow.UCLoadingAnimation.Visibility = Visibility.Collapsed;
                        // show the cover image as obscure
                        coverWindow.ExceptionStateMask.Visibility = Visibility.Visible;
                        coverWindow.CoverImage.Visibility = Visibility.Visible;
                        // show the "Check again" "Need login..."
                        coverWindow.Offline.Visibility = Visibility.Visible;
                        coverWindow.Login.Visibility = Visibility.Collapsed;
                        break;
                }
            }
        }

        /// <summary>
        /// startDownload is different from Refresh, 
        /// webBrowser.Navigate(url) can cause javascript executing again, that means, javascript maybe executed twice. 
        /// while webBrowser.Refresh() cann't download the imgs and stylesheets.
        /// </summary>
        public void StartDownload()
        {
            // Cleared first so OnDocumentCompleted will process the coming completion.
            HasDownloaded = false;

            if (coverWindow != null)
            {
                SetContentState(ClipContentState.Loading);
                coverWindow.UCLoadingAnimation.StartTurning("");
            }

            bool isOnline = HttpHelper.IsURLAvaliable(clipData.url);
            if (isOnline)
            {
                webBrowser.Navigate(clipData.url);
                // Armed only once navigation starts. It is disarmed by the first qualifying
                // DocumentCompleted or by its own tick.
                navigationTimoutTimer.IsEnabled = true;
            }
            else
            {
                SetContentState(ClipContentState.Offline);
                HasDownloaded = true;
                if (DownloadComplete != null)
                {
                    DownloadComplete();
                }
            }
        }

        private void xBrowser_NewWindow3(ref object ppDisp, ref bool Cancel, uint dwFlags, string bstrUrlContext, string bstrUrl)
        {
            // cancel the new window which is invoked with javaxcrip.
            Cancel = true;
            if (createIEDelegator != null)
            {
                createIEDelegator(bstrUrl);
            }
        }

        void OnWindowError(object sender, HtmlElementErrorEventArgs e)
        {
            // Script errors are swallowed only on pages whose URL contains "about:Tabs", which is
            // a case-sensitive match. Other errors are left to the browser.
            if (webBrowser.Url.OriginalString.Contains("about:Tabs"))
            {
                e.Handled = true;
            }
        }

        private void xBrowser_BeforeNavigate2(object pDisp, ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers, ref bool Cancel)
        {
            // Cases:
            // 1. Banner of ads. 
            //     The event is fired that the active element's tag is "iframe" while the Flags value is 64.
            //     and the URL maybe "javascript:false/void;".
            //     But it is not trustful, since we have confirmed that it is not able to get the active element
            //     from document when the ad banner is realy opened.
            // 2. The links on the popup ad window.
            //     The active element is null becase there is no document object.
            //     Then maybe it is impossible to set cancel true.(we have not found a solution yet). 
            //     in this case, the web browser navigate as normal, and we need to do some recovery work.

            // after the page loaded, when meeting some error on the page there is only one case with 
            // Flags set to 64 while active element is "PLAINTEXT".

            try
            {
                // Without an active element there is nothing to decide on, so the navigation
                // proceeds untouched.
                if (webBrowser.Document == null ||
                    webBrowser.Document.ActiveElement == null ||
                    string.IsNullOrEmpty(webBrowser.Document.ActiveElement.TagName))
                {
                    return;
                }

                if ((int)Flags == 64 && URL.ToString() != "about:blank")
                {
                    // Set by the recovery in OnDocumentCompleted. It lets exactly one flagged
                    // navigation pass (for example "javascript:false;") and is then cleared.
                    if (navigateAndRefresh)
                    {
                        // This case is to cover the error after executing the above "recovery work".
                        // For example, if the url is javascript:false;/void;, we'll avoid to navigate it 
                        // again by checking navigateAndRefresh.
                        navigateAndRefresh = false;
                    }
                    else
                    {
                        string tagName = webBrowser.Document.ActiveElement.TagName.ToLower();
                        // Recorded in both branches. OnDocumentCompleted treats a non-null value
                        // as a sign that the page left originalURL through this path and navigates
                        // back.
                        beforeNavigatedEventURL = URL.ToString();

                        // For an iframe, Cancel stays false, so the clip browser also follows the
                        // link. The recovery in OnDocumentCompleted then returns it to
                        // originalURL.
                        if (tagName == "iframe")
                        {
                            if (createIEDelegator != null)
                            {
                                createIEDelegator(beforeNavigatedEventURL);
                            }
                        }
                        else
                        {
                            // if the source targert of link is in other window..
                            Cancel = true;
                            // stop  the new window loading and do some recovery work
                            axBrowser.Stop();
                            string targetUrl = URL.ToString();
                            // no Header be defined, let's take the host of current url...
                            if (!targetUrl.Contains("http://") &&
                                !targetUrl.Contains("https://") &&
                                !targetUrl.Contains("www") &&
                                targetUrl.Contains("javascript:"))
                            {
                                // the current webBrowser urls like this: javascript:void...
                                targetUrl = webBrowser.Url.ToString();
                            }
                            if (createIEDelegator != null)
                            {
                                createIEDelegator(targetUrl);
                            }
                        }
                    }
                }
            }
            catch (Exception ee)
            {
            }
        }

        private bool IsWebPageNavigated()
        {
            // Exact, case-sensitive comparison, so a redirect or any change in URL text counts as
            // navigated.
            return (this.webBrowser.Url.OriginalString != this.originalURL);
        }

        /// <summary>
        /// 判断是否是登录页面。依据：HTML是否包含带Password属性的input.
        /// </summary>
        /// <returns>是则返回true, 否则返回false.</returns>
        private bool IsLoginPage()
        {
            // Any input whose type is "password", in any letter case, marks a login page. Inputs
            // without a type never match, and an exception while walking the inputs yields false.
            HtmlElementCollection inputs = webBrowser.Document.GetElementsByTagName("input");
            if (inputs != null)
            {
                try
                {
                    for (int i = 0; i < inputs.Count; i++)
                    {
                        HtmlElement ie = inputs[i];
                        string type = ie.GetAttribute("type");
                        if (!string.IsNullOrEmpty(type))
                        {
                            type = type.ToLower();
                        }
                        if (type == "password")
                        {
                            return true;
                        }
                    }
                }
                catch (Exception ee)
                {
                }
            }
            return false;
        }

        private void DocumentCompleteHelper()
        {
            // Resizing comes before the capture, so the snapshot shows the clip as it will appear.
            AdjustWebBrowserSize();

            // set the clip title
            string title = string.IsNullOrEmpty(this.webBrowser.DocumentTitle) ? this.webBrowser.Url.OriginalString : this.webBrowser.DocumentTitle;
            clipData.TitleProperty = title;
            if (coverWindow != null)
            {
                coverWindow.SetClipTitle(title);
            }

            //capture the screen image of the clip window.
            BitmapImage bi = new BitmapImage();
            WindowInteropHelper winHelper = new WindowInteropHelper(this);
            ImageHelper.CaptureWindow(winHelper.Handle, null, System.Drawing.Imaging.ImageFormat.Jpeg, ref bi);
            // This is the same path CreateShowCoverWindow loads, so the next opening shows this
            // snapshot while loading.
            String file = WCConstant.AppDirWebClip + clipData.id.ToString() + ".jpg";
            ImageHelper.SaveScreenImage(file, bi, ImageHelper.EncoderType.JPGEncoder);

            // set clip content state to Normal.
            SetContentState(ClipWindow.ClipContentState.Complete);
        }

        void OnDocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e) 
        {
            if (webBrowser.Document == null || webBrowser.Document.Body == null)
            {
                return;
            }
            // Interactive is accepted as well as Complete, so the clip can be shown before every
            // resource has arrived.
            if (webBrowser.ReadyState == WebBrowserReadyState.Interactive || webBrowser.ReadyState == WebBrowserReadyState.Complete)
            {
                // 6/2 Waiting for the completion of everything
                navigationTimoutTimer.IsEnabled = false;

                // DocumentCompleted fires once per frame. This flag makes only the first
                // qualifying completion per download run the detection below.
                if (!HasDownloaded)
                {
                    HasDownloaded = true;

                    if (IsOffline())
                    {
                        SetContentState(ClipContentState.Offline);
                    }
                    else if (IsWebPageNavigated())
                    {
                        if (beforeNavigatedEventURL != null)
                        {
                            // set the "recovery flag"
                            beforeNavigatedEventURL = null;
                            navigateAndRefresh = true;
                            // Recovery after a stray navigation: the flag makes
                            // xBrowser_BeforeNavigate2 let the next navigation it flags through
                            // once. Navigate followed by Refresh reloads the original page with
                            // its images and stylesheets, as the StartDownload summary describes.
                            webBrowser.Navigate(originalURL);
                            webBrowser.Refresh();
                            // wait the "recovery"
                            HasDownloaded = false;
                        }
                        else if (IsLoginPage())
                        {
                            SetContentState(ClipContentState.Login);
                        }
                        else
                        {
                            DocumentCompleteHelper();
                        }
                    }
                    else
                    {
                        DocumentCompleteHelper();
                    }

                    // raise the download complete event
                    if (HasDownloaded)
                    {
                        if (coverWindow != null)
                        {
                            coverWindow.SetEditMode(isEditMode);
                        }
                        if (DownloadComplete != null)
                        {
                            DownloadComplete();
                        }
                    }
                }
            }
        }

        private bool IsOffline()
        {
            string desUrl = this.webBrowser.Document.Url.ToString();
            if (desUrl.ToLower().Contains("res://") 
                || webBrowser.IsOffline)
            {
                return true;
            }
            return false;
        }

        private void OnWebPageInfoCheckTimerTick(object sender, EventArgs e)
        {
            // checkCount starts at 0, so nine ticks re-apply the scroll and the tenth stops the
            // timer. At 500 ms per tick that is about CHECKING_PERIOD.
            if (checkCount < MAX_CHECKING_NUMBER - 1)
            {
                checkCount++;
                if (webBrowserHelper != null)
                {
                    webBrowserHelper.ScrollTo(scrollLeft, scrollTop);
                }
            }
            else
            {
                webPageInfoCheckTimer.IsEnabled = false;
            }
        }

        /// <summary>
        /// Get the browser's initial zoom level which is equal to 100% normally and
        /// adjust the webbrowser size relative to the actual size of the document,
        /// so that there is no scrollbar in the webbrowser.
        /// </summary>
        private void AdjustWebBrowserSize()
        {
            if (webBrowser.Document == null ||
                webBrowser.Document.Window == null ||
                webBrowser.Document.Body == null ||
                webBrowser.IsDisposed)
            {
                webPageInfoCheckTimer.IsEnabled = false;
                return;
            }

            // The helper is created once. The scroll check timer starts only on that first
            // creation.
            if (webBrowserHelper == null)
            {
                webBrowserHelper = new WebBrowserHelper(webBrowser);
                webBrowserHelper.OnScroll += new WebBrowserHelper.OnScrollEventHandler(webBrowserHelper_OnScroll);
                webPageInfoCheckTimer.IsEnabled = true;
            }

            SetClipSize(scaleRatio);
        }

        void webBrowserHelper_OnScroll(int scrollLeft, int scrollTop, int offsetX, int offsetY)
        {
            // Resets only on a real change, so the ScrollTo call does not keep re-triggering
            // itself through equal values.
            if (scrollLeft != this.scrollLeft || scrollTop != this.scrollTop)
            {
                webBrowserHelper.ScrollTo(this.scrollLeft, this.scrollTop);
            }
        }

        public void SetEditMode(bool mode)
        {
            if (coverWindow != null)
            {
                coverWindow.SetEditMode(mode);
            }
            isEditMode = mode;
        }

        private void SetCoverWindowHeight(ClipWindowCover cwc, double height)
        {
            cwc.Height = height + 4 + 60 + cwc.tbkClipTitle.ActualHeight;
        }

        private void coverWindow_OnZoom()
        {
            double coverWidth = coverWindow.CoverImage.ActualWidth;
            // Example: a cover image 300 wide over an orgWindowWidth of 600 gives a scaleRatio of
            // 0.5. orgWindowWidth must be non-zero.
            scaleRatio = coverWidth / orgWindowWidth;
            // drag trick: must set SetClipSize twice, or sometimes the size of the clip window can't be set at once.
            SetClipSize(scaleRatio);
            SetClipSize(scaleRatio);
        }

        private void coverWindow_HomeEventHandler()
        {
            // HasDownloaded is not reset here. If it is already true, the completion handler skips
            // state detection and the snapshot for this reload.
            webBrowser.Navigate(originalURL);
            webBrowser.Refresh();
        }

        //when the DeleteClipEvent be invoked in ClipWindowCover class,
        //invoke the DeleteClip event of ClipWindow class.
        //made the ClipWindow class te handler of DeleteClipEvent
        private void coverWindow_DeleteClip()
        {
            if (DeleteClip != null)
            {
                // The window passes itself so the owner can tell which clip to delete.
                DeleteClip(this);
            }
        }

        #endregion
        public void ShowWindow()
        {
            // The cover is a separate window and must be shown and hidden together with the clip.
            this.Show();
            if (coverWindow != null)
            {
                coverWindow.Show();
            }
        }
        public void HideWindow()
        {
            this.Hide();
            if (coverWindow != null)
            {
                coverWindow.Hide();
            }
        }

        /// <summary>
        /// Closes the clip for good: its timers, its cover, its browser and the window.
        /// </summary>
        public void CloseWindow()
        {
            webPageInfoCheckTimer.IsEnabled = false;
            navigationTimoutTimer.IsEnabled = false;
            adjustBrowserLocTimer.IsEnabled = false;
            if (coverWindow != null)
            {
                coverWindow.Close();
            }
            if (webBrowserHelper != null)
            {
                webBrowserHelper.Dispose();
                webBrowserHelper = null;
            }
            webBrowser.Dispose();
            this.Close();
        }
    }

    internal static class SRRingHelper
    {
        
        public static uint SRReadyToShow;
        public static uint SRRequestToCloseTheme;
        public static uint SRSnapshotComplete;

        /// <summary>
        /// RegisterWindowMessage returns the same id for the same string in every process, so other
        /// applications can recognise these messages.
        /// </summary>
        static SRRingHelper()
        {
            SRReadyToShow = MyWindowMessage.Win32.RegisterWindowMessage("SRReadyToShow");
            SRRequestToCloseTheme = MyWindowMessage.Win32.RegisterWindowMessage("SRRequestToCloseTheme");
            SRSnapshotComplete = MyWindowMessage.Win32.RegisterWindowMessage("SRSnapshotComplete");
        }

        public static void ReadyToShow()
        {
            int result = 0;
            const int HWND_BROADCAST = 0xffff;
            IntPtr hWnd = new IntPtr(HWND_BROADCAST);
            // Broadcast to all top-level windows. SendMessageTimeout keeps a hung receiver from
            // blocking the caller for long.
            MyWindowMessage.Win32.SendMessageTimeout(hWnd, (int)SRReadyToShow, 0, 0, 0, 10, out result);
        }

        public static void RequestToCloseTheme()
        {
            int result = 0;
            const int HWND_BROADCAST = 0xffff;
            IntPtr hWnd = new IntPtr(HWND_BROADCAST);
            MyWindowMessage.Win32.SendMessageTimeout(hWnd, (int)SRRequestToCloseTheme, 0, 0, 0, 10, out result);
        }

        public static void SnapShotComplete()
        {
            int result = 0;
            const int HWND_BROADCAST = 0xffff;
            IntPtr hWnd = new IntPtr(HWND_BROADCAST);
            MyWindowMessage.Win32.SendMessageTimeout(hWnd, (int)SRSnapshotComplete, 0, 0, 0, 10, out result);
        }
    }
}
