/*
 * A tab that hosts a PrireTro.CWebBrowser created on its own STA thread, which runs its own
 * Dispatcher loop. Init must run before the other browser-related members, because it starts that
 * thread, waits for the browser, sets its tag IDs and wires the browser and mouse events. Browser
 * notifications arrive in UpdateEvent, which restyles the title, drives the template's progress
 * bar and records tag fields, then forwards the notification to UpdateInfoEvent subscribers. Close
 * unhooks these events, stops the browser, removes the tab from its parent TabControl and ends the
 * thread. Dispose clears the fields and disposes the browser. Template parts are looked up by name
 * on each use.
 */
namespace Wpf.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows.Threading;
    using Microsoft.Win32;

    /// <summary>
    /// The template may supply these parts. Every FindName lookup here casts with as, so a missing
    /// part gives null.
    /// </summary>
    [TemplatePart(Name = "PART_CloseButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_PINButton", Type = typeof(ButtonBase))]
    public class TabItem : System.Windows.Controls.TabItem , IDisposable
    {             

        public bool bIsAddNewTab = false;
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(object), typeof(TabItem), new UIPropertyMetadata(null));


        /// <summary>
        /// Tabs start out deletable. Close turns AllowDelete off on the parent TabControl, not on
        /// this item.
        /// </summary>
        public static readonly DependencyProperty AllowDeleteProperty =
             DependencyProperty.Register("AllowDelete", typeof(bool), typeof(TabItem), new UIPropertyMetadata(true));

        /// <summary>
        /// Keys the default style to this subclass, so the theme style written for it applies
        /// instead of the base TabItem style.
        /// </summary>
        static TabItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TabItem), new FrameworkPropertyMetadata(typeof(TabItem)));
        }

        public object Icon
        {
            get { return GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }
        public  bool AllowDelete
        {
            get { return (bool)GetValue(AllowDeleteProperty); }
            set { SetValue(AllowDeleteProperty, value); }
        }

        /// <summary>
        /// Keeps the tab and its buttons out of keyboard focus. The close button is wired to Close.
        /// The pin button is wired to Pin only when PrireTro.WM_Win32.bIsWT1 is false; otherwise it
        /// is collapsed.
        /// </summary>
        public override void OnApplyTemplate()
        {


            ButtonBase closebtn;
            base.OnApplyTemplate();
            
            Focusable = false;
            IsTabStop = false;
            closebtn =
                this.Template.FindName("PART_CloseButton", this) as ButtonBase;

            // Stays null when the template has no "_textBlock". GetTextBolck then hands out a
            // detached TextBlock.
            m_TextBlock =
                Template.FindName("_textBlock", this) as TextBlock;
            if (closebtn != null)
            {
                closebtn.Focusable = false;
                closebtn.IsTabStop = false;
                closebtn.Click += (d, e) => 
                {
                    this.Close();
                };
            }
            #region Pin
            ButtonBase closepinbtn =
                  this.Template.FindName("PART_PINButton", this) as ButtonBase;

            if (closepinbtn != null)
            {
                Helper.FindParentControl<TabControl>(this);

                if (!PrireTro.WM_Win32.bIsWT1)
                {
                    closepinbtn.Focusable = false;
                    closepinbtn.IsTabStop = false;
                    closepinbtn.Click += (d, e) =>
                    {
                        this.Pin();
                    };
                }
                else
                {
                    closepinbtn.Visibility = System.Windows.Visibility.Collapsed;
                }
            }

            #endregion
        }

        /// <summary>
        /// Which branch runs depends on _CWebBrowser.bDetectLinkClick, and Pin does not change that
        /// flag itself. When the flag is false, the button is marked IsCancel and link clicks are
        /// routed to _CWebBrowser_LinkClicked. Otherwise both steps are undone. The part is cast to
        /// Button, so a pin part of any other ButtonBase type is left untouched.
        /// </summary>
        public void Pin()
        {
            TabControl tb = Helper.FindParentControl<TabControl>(this);
            if (tb == null)
                return;
            System.Windows.Controls.Button btn = 
                this.Template.FindName("PART_PINButton", this) as Button;

            if (_CWebBrowser != null)
            {
                if (_CWebBrowser.bDetectLinkClick == false)
                {
                    if (btn != null)
                        btn.IsCancel = true;
                    _CWebBrowser.LinkClicked += new EventHandler<PrireTro.BrowserExtendedNavigatingEventArgs>(_CWebBrowser_LinkClicked);
                }
                else
                {
                    if (btn != null)
                        btn.IsCancel = false;

                    // Removing a freshly built delegate works because delegates compare equal by
                    // target and method.
                    _CWebBrowser.LinkClicked -= new EventHandler<PrireTro.BrowserExtendedNavigatingEventArgs>(_CWebBrowser_LinkClicked);
                }
            }
        }

        /// <summary>
        /// Asks the browser to start a new window for the clicked link. The final true argument is
        /// passed for every click, and bCancel is not read afterwards.
        /// </summary>
        void _CWebBrowser_LinkClicked(object sender, PrireTro.BrowserExtendedNavigatingEventArgs e)
        {
            bool bCancel = false;
            this._CWebBrowser.OnStartNewWindow(e, ref bCancel, true);                        
        }


        /// <summary>
        /// Does nothing when the tab has no TabControl ancestor. Event unhooking and stopping the
        /// browser come before RemoveTabItem. The item count is checked only after removal: two
        /// remaining items turn AllowDelete off on the control, and one remaining item closes the
        /// main window, with any exception from that swallowed.
        /// </summary>
        public  void Close()
        {
            TabControl tb = Helper.FindParentControl<TabControl>(this);
            if (tb == null)
                return;
            SystemEvents.DisplaySettingsChanged -= new EventHandler(SystemEvents_DisplaySettingsChanged);
            this.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(TabItem_MouseLeftButtonDown);
            if (_CWebBrowser != null)
            {
                _CWebBrowser.Quit -= new EventHandler(_CWebBrowser_Quit);
                _CWebBrowser.UpdateInfoEvent -= new PrireTro.UpdateDelegate(UpdateEvent);

                _CWebBrowser.C_Stop();
                _CWebBrowser.Visible = false;
                // Collect, wait for finalizers, then collect again, so that objects freed by
                // finalizers are also reclaimed.
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect();
            }            
            tb.RemoveTabItem(this);
            // Ends the browser thread started in Init, which also ends its Dispatcher loop.
            thread.Abort();
            thread = null;
            
            if (tb.Items.Count == 2)
                tb.AllowDelete = false;

            if (tb.Items.Count == 1)
            {
                if (System.Windows.Application.Current != null)
                    try {
                        System.Windows.Application.Current.MainWindow.Close();
                    }
                    catch { }
            }
            return;
        }


        /// <summary>
        /// Setter only. It does nothing when the template or the close part is missing. The title
        /// width is derived from the tab's current width: for ActualWidth 200, it is 157 with the
        /// button hidden and 114 with it shown.
        /// </summary>
        public bool bDisableCloseBtn
        {
            set
            {      
                ButtonBase closebtn = null;
                if (this.Template != null)
                {
                    closebtn = this.Template.FindName("PART_CloseButton", this) as ButtonBase;
                }
                if (value)
                {
                    if (closebtn != null)
                    {
                        closebtn.Visibility = System.Windows.Visibility.Collapsed;
                        GetTextBolck.Width = this.ActualWidth - 43;
                    }
                }
                else
                {
                    if (closebtn != null)
                    {
                        closebtn.Visibility = System.Windows.Visibility.Visible;
                        GetTextBolck.Width = this.ActualWidth - 86;
                    }
                }
            }
        }

        private bool bEnableRun = true;
        public string RootPageID;
        public string TabID;
        public IntPtr Handle;
        public string sURL;
        public PrireTro.CWebBrowser _CWebBrowser;

        private PrireTro.UpdateDelegate m_UpdateInfo;
        /// <summary>
        /// Synchronized accessors lock on this instance, so handlers can be added or removed from
        /// any thread without losing one.
        /// </summary>
        public event PrireTro.UpdateDelegate UpdateInfoEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_UpdateInfo += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_UpdateInfo -= value; }
        }

        public TextBlock m_TextBlock;
        #region Get  TextBlock

        /// <summary>
        /// When the template part is missing, each call returns a new TextBlock that is never
        /// displayed, so settings made through it are discarded.
        /// </summary>
        public TextBlock GetTextBolck
        {
            get
            {
                if (m_TextBlock != null)
                {
                    return m_TextBlock;
                }
                return new TextBlock();
            }
        }
        #endregion

        #region Init

        /// <summary>
        /// Written by the browser thread once it starts, and polled by Init until it is set.
        /// </summary>
        private System.Windows.Threading.Dispatcher m_BrowserDispatcher = null;
        private Thread thread;
        /// <summary>
        /// The thread creates its Dispatcher and the browser, hooks Quit, then blocks in
        /// Dispatcher.Run. The calling thread waits in 100 ms Join steps until both fields are
        /// non-null, and only then touches _CWebBrowser.
        /// </summary>
        public void Init(string inTabID , string CurID , string inOldPageID, string inROOTPageID)
        {

            thread = new Thread(new ThreadStart(() =>
            {
                m_BrowserDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                _CWebBrowser = new PrireTro.CWebBrowser();
                _CWebBrowser.Quit += new EventHandler(_CWebBrowser_Quit);
                System.Windows.Threading.Dispatcher.Run();
            })) { Name = "WebPageThread" + (this.GetHashCode() % 100) };
            thread.IsBackground = true;
            // Apartment state has to be set before Start; setting it later throws.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            while (m_BrowserDispatcher == null || _CWebBrowser == null)
            {
                thread.Join(TimeSpan.FromMilliseconds(100));
            }
            // The chained assignment stores the same ID in the browser tag and in this.TabID.
            this._CWebBrowser.CTag._TabID = TabID = inTabID;
            RootPageID = inROOTPageID;
            // CurID is applied only when it is non-empty; otherwise the tag keeps whatever
            // _CurPageID it already had.
            if (!String.IsNullOrEmpty(CurID))
                this._CWebBrowser.CTag._CurPageID = CurID;
            this._CWebBrowser.CTag._OLDPageID = inOldPageID;
            this._CWebBrowser.CTag._ROOTPageID = inROOTPageID;

            this._CWebBrowser.UpdateInfoEvent += new PrireTro.UpdateDelegate(UpdateEvent);

            // Sized to the primary screen. The values are in WPF device-independent units, rounded
            // to int by Convert.ToInt32.
            this._CWebBrowser.Width = Convert.ToInt32(System.Windows.SystemParameters.PrimaryScreenWidth);
            this._CWebBrowser.Height = Convert.ToInt32(System.Windows.SystemParameters.PrimaryScreenHeight);
            this._CWebBrowser.Dock = System.Windows.Forms.DockStyle.None;

            // A preview handler, so selection runs before child elements handle the click.
            this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(TabItem_MouseLeftButtonDown);

            Margin = new Thickness(3, 0, 3, 0);
            MinWidth = 150;
           SizeChanged += new SizeChangedEventHandler(TabItem_SizeChanged);
        }

        /// <summary>
        /// A Quit from the browser closes the tab the same way the close button does.
        /// </summary>
        void _CWebBrowser_Quit(object sender, EventArgs e)
        {
            this.Close();
        }

        void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
        }

        private void TabItem_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (GetTextBolck != null)
            { }
        }

        #endregion



        #region Set Title

        /// <summary>
        /// Copies the browser's GetTitle into the title block. UpdateEvent calls it for every
        /// notification.
        /// </summary>
        public void SetTitle()
        {
            {
                if (_CWebBrowser != null)
                {
                    this.GetTextBolck.Text = _CWebBrowser.GetTitle;
                }
            }
        }
        #endregion


        private int iCloseBtnWidth
        {
            get
            {
                ButtonBase closebtn =
                    this.Template.FindName("PART_CloseButton", this) as ButtonBase;

                ButtonBase closepinbtn =
                    this.Template.FindName("PART_PINButton", this) as ButtonBase;
                double Width = 0;
                if (closepinbtn != null && closebtn != null)
                {
                    if (closebtn.Visibility != Visibility.Collapsed)
                    {
                        Width = closebtn.ActualWidth;
                    }
                    Width = Width + closepinbtn.ActualWidth;
                }
                return (int)Width;
            }
        }

        /// <summary>
        /// Each branch forwards to UpdateInfoEvent only after its own work, so subscribers see the
        /// updated title, progress and tag. Commands not listed are not forwarded. Any exception,
        /// including one thrown by a subscriber, is swallowed and ends the remaining steps.
        /// </summary>
        void UpdateEvent(PrireTro.WBCMD.WBCMDenum _WBCMDenum, ref PrireTro.CWebBrowserTag _Tag)
        {
            try
            {
                SetTitle();
                switch (_WBCMDenum)
                {
                    case PrireTro.WBCMD.WBCMDenum.DocumentComplete:
                        GetTextBolck.FontSize = 22;
                        if (IsSelected)
                        {
                            // Only the selected tab's title turns white; unselected tabs keep
                            // their current foreground.
                            GetTextBolck.Foreground =
                               new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                        }

                        GetTextBolck.TextTrimming = TextTrimming.CharacterEllipsis;
                        GetTextBolck.TextWrapping = TextWrapping.WrapWithOverflow;
                        GetTextBolck.TextAlignment = TextAlignment.Center;                        

                        // Subscribers run after the title block is restyled.
                        if (m_UpdateInfo != null)
                            m_UpdateInfo(_WBCMDenum, ref _Tag);

                        break;
                    case PrireTro.WBCMD.WBCMDenum.ProgressChange:
                        UpdateProgressBar(_Tag.dMaxProgress, _Tag.dValueProgress);

                        if (m_UpdateInfo != null)
                            m_UpdateInfo(_WBCMDenum, ref _Tag);
                        break;
                    case PrireTro.WBCMD.WBCMDenum.CommandStateChange:
                    case PrireTro.WBCMD.WBCMDenum.NavigatedEnd:
                        // Records the save time and the title, falling back to the URL when
                        // DocumentTitle is empty. It derives the snapshot path as APPDATA +
                        // ConvertURLToString(URL) + ".jpg" and the icon address from the host,
                        // then passes each string through CheckStringNull.
                        string sAppDataPath = PrireTro.WM_WINDOWNAME.APPDATA;
                        _CWebBrowser.CTag.SaveTime = DateTime.Now;

                        if (!String.IsNullOrEmpty(_CWebBrowser.DocumentTitle))
                            _CWebBrowser.CTag.sWebTitle = _CWebBrowser.DocumentTitle;
                        else
                            _CWebBrowser.CTag.sWebTitle = _CWebBrowser.Url.OriginalString;

                        _CWebBrowser.CTag._URL = _CWebBrowser.Url.OriginalString;

                        _CWebBrowser.CTag.sImageURL = sAppDataPath + PrireTro.WBCMD.ConvertURLToString(_CWebBrowser.CTag._URL) + ".jpg";
                        // Always built with http and the host's root favicon, whatever the page's
                        // scheme or path.
                        _CWebBrowser.CTag.sICON_URL = "http://" + _CWebBrowser.Url.Host + "/favicon.ico";
                        PrireTro.WM_Win32.CheckStringNull(ref _CWebBrowser.CTag._URL);
                        PrireTro.WM_Win32.CheckStringNull(ref _CWebBrowser.CTag.sImageURL);
                        PrireTro.WM_Win32.CheckStringNull(ref _CWebBrowser.CTag.sWebTitle);
                        PrireTro.WM_Win32.CheckStringNull(ref _CWebBrowser.CTag.sICON_URL);


                        if (m_UpdateInfo != null)
                            m_UpdateInfo(_WBCMDenum, ref _Tag);

                        break;
                    // These commands only refresh the title and are passed on unchanged.
                    case PrireTro.WBCMD.WBCMDenum.DownloadBegin:
                    case PrireTro.WBCMD.WBCMDenum.DownloadComplete:
                    case PrireTro.WBCMD.WBCMDenum.NavigatingBegin:
                    case PrireTro.WBCMD.WBCMDenum.WBWM_BrowserG1MouseDown:
                    case PrireTro.WBCMD.WBCMDenum.WBWM_BrowserG1ToBrowserG2:
                    case PrireTro.WBCMD.WBCMDenum.WBWM_BrowserG1SendMsg:
                    case PrireTro.WBCMD.WBCMDenum.WBWM_BrowserG1ToBrowserG2createnewtockwindow:
                        if (m_UpdateInfo != null)
                            m_UpdateInfo(_WBCMDenum, ref _Tag);
                        break;
                    default:
                        break;

                }
            }
            catch
            { }
        }

        /// <summary>
        /// A press over the close or pin button returns early, so the button's Click runs without
        /// the tab being selected. Otherwise the handler raises the bubbling SelectTab event, shows
        /// the active border and scrolls the tab into view.
        /// </summary>
        private void TabItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ButtonBase closebtn =
                this.Template.FindName("PART_CloseButton", this) as ButtonBase;

            ButtonBase closepinbtn =
                this.Template.FindName("PART_PINButton", this) as ButtonBase;

            if (closebtn != null && closebtn.IsMouseOver)
            {

                return;
            }
            if (closepinbtn != null && closepinbtn.IsMouseOver)
            {

                return;
            }
            this.RaiseEvent(new RoutedEventArgs(TabItem.SelectTabEvent, this));
            bActiveTabItem = true;
            this.BringIntoView();
            this.BringIntoView();
            this.BringIntoView();
        }


        /// <summary>
        /// Does nothing without a "progressBar" template child. A value of zero or less hides the
        /// bar but keeps its layout space. For example, (100, 0) is hidden, and (100, 40) is shown
        /// at 40 of 100.
        /// </summary>
        public void UpdateProgressBar( double MaxValue,  double couurntValue)
        {

            ProgressBar progressBar = this.GetTemplateChild("progressBar") as ProgressBar;
            if (progressBar != null)
            {
                progressBar.Maximum = MaxValue;
                if (couurntValue <= 0)
                {
                    progressBar.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    progressBar.Visibility = System.Windows.Visibility.Visible;
                }
                progressBar.Value = couurntValue;
            }
        }

        /// <summary>
        /// Reads and writes the visibility of the "Activeborder" template child. Without that part,
        /// the getter returns false and the setter does nothing. Setting false collapses the
        /// border.
        /// </summary>
        public bool bActiveTabItem
        {
            get
            {
                DependencyObject activeBorder = this.GetTemplateChild("Activeborder");
                if (activeBorder != null)
                {
                    if ((activeBorder as FrameworkElement).Visibility == Visibility.Visible)
                        return true;
                    else
                        return false;
                }
                return false;
            }
            set
            {
                DependencyObject activeBorder = this.GetTemplateChild("Activeborder");
                if (activeBorder != null)
                {
                    if (value != false)
                        (activeBorder as FrameworkElement).Visibility = Visibility.Visible;
                    else
                        (activeBorder as FrameworkElement).Visibility = Visibility.Collapsed;
                }

            }
        }

        /// <summary>
        /// True only when the template's progress bar exists and is Visible. Hidden and Collapsed
        /// both count as false.
        /// </summary>
        public bool IsProgressVisable
        {
            get
            {
                ProgressBar progressBar = this.GetTemplateChild("progressBar") as ProgressBar;
                if (progressBar == null)
                    return false;
                if (progressBar.Visibility == Visibility.Visible)
                    return true;
                else
                    return false;

                
            }

        }

        /// <summary>
        /// Bubbles, so an ancestor such as the TabControl can handle the selection raised by the
        /// mouse handler.
        /// </summary>
        public static readonly RoutedEvent SelectTabEvent = EventManager.RegisterRoutedEvent(
                "SelectTab", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TabItem));
        public event RoutedEventHandler SelectTab
        {
            add { AddHandler(SelectTabEvent, value); }
            remove { RemoveHandler(SelectTabEvent, value); }
        }
        internal Dimension Dimension { get; set; }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            e.Handled = true;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // Any tooltip set while hovering is cleared when the pointer leaves.
            this.ToolTip = null;
            e.Handled = true;
        }
        
       

        #region IDisposable Members

        /// <summary>
        /// Resets the identifiers, drops all UpdateInfoEvent subscribers and the title reference,
        /// then unhooks, stops, hides and disposes the browser. Unlike Close, it leaves the tab in
        /// its TabControl and does not abort the browser thread.
        /// </summary>
        public void Dispose()
        {

            RootPageID = "";
            TabID = "";

            Handle = new IntPtr();
            sURL = "";

            m_UpdateInfo = null;

            m_TextBlock = null;
            if (_CWebBrowser != null)
            {
                _CWebBrowser.UpdateInfoEvent -= new PrireTro.UpdateDelegate(UpdateEvent);

                _CWebBrowser.C_Stop();                
                _CWebBrowser.Visible = false;
                _CWebBrowser.Dispose();

                _CWebBrowser = null;
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect();
            }
        }


        #endregion
    }
}
