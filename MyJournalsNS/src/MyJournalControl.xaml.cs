/*
 * Hosts the journal tabs and manages the floating clip windows of the active journal, placing them
 * over the main window's area below the tab header. On load it wires the buttons and tab title
 * boxes, then a short timer starts a background worker that loads journals through
 * MyJournalManager2, binds tab titles, selects the last-viewed journal and shows its clips. A clip
 * window is created only when its ClipData has none. Downloads are chained: one starts, and each
 * completion re-arms a one-second timer that starts the next clip not yet downloaded. Tab
 * switches, closing and minimizing save clip geometry into ClipData before windows are closed or
 * hidden; close and minimize first pass through a 100 ms timer that takes a snapshot. The methods
 * share contentRegion (set by GetBoundary), activeTab, isEditMode and the active journal held by
 * MyJournalManager2.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Net.NetworkInformation;
using System.Windows.Threading;
using SharedUtilities;
using System.Windows.Input;
using System.Windows.Interop;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Windows.Automation;
using Microsoft.Win32;

namespace MyJournalsNS
{
    public partial class MyJournalControl : System.Windows.Controls.UserControl
    {
        #region Constants

        public const double DEFAULT_SCREEN_HEIGHT = 768;

        #endregion

        #region Private Members

        private bool isMouseMoved = false;
        private List<ClipWindow> currentTabclipWindowList = new List<ClipWindow>();
        private System.Windows.Threading.DispatcherTimer createBrowserTimer = new System.Windows.Threading.DispatcherTimer();

        private bool closeWindow = false;
        private bool switchJournal = false;
        /// <summary>
        /// mjAppDataDir and basePath both resolve in the constructor to a WebClip folder under the
        /// roaming application data directory, ending in a backslash so names can be appended
        /// directly; mjThumbnailDir appends a folder name to it.
        /// </summary>
        private string mjAppDataDir;
        private string mjThumbnailDir;
        private string basePath;
        /// <summary>
        /// One-shot 100 ms timer armed by the close and minimize buttons; its tick reads sstPostOpt
        /// to decide what follows the snapshot.
        /// </summary>
        private DispatcherTimer screenShotTimer;
        /// <summary>
        /// One-shot one-second timer armed whenever a clip window finishes downloading; its tick
        /// starts the next clip that has not downloaded, so downloads run one at a time.
        /// </summary>
        private DispatcherTimer delayDownloadTimer;
        System.Collections.Generic.List<ClipData> clipBuffer = new System.Collections.Generic.List<ClipData>();
        /// <summary>
        /// Screen rectangle in device-independent units covering the main window below the tab
        /// header; recomputed by GetBoundary and used to place, clamp and save clip positions
        /// relative to it.
        /// </summary>
        Rect contentRegion;
        /// <summary>
        /// Action the screenshot timer performs after capturing; with None a tick only disarms the
        /// timer.
        /// </summary>
        enum ScreenShotTimerPostOperation { Close, None, Minimize };
        ScreenShotTimerPostOperation sstPostOpt = ScreenShotTimerPostOperation.None;
        private BackgroundWorker phase2InitWorker = null;
        private JournalData targetJournal = null;

        /// <summary>
        /// Device pixels per device-independent unit, filled in OnLoaded; they start at 1.0 so
        /// GetBoundary works unscaled until then.
        /// </summary>
        private double dpiFactorX = 1.0;
        private double dpiFactorY = 1.0;

        /// <summary>
        /// Tab whose journal's clips are shown; set from the last-viewed journal during phase-two
        /// init and on tab clicks.
        /// </summary>
        private TabItem activeTab = null;
        /// <summary>
        /// Main window, used as Owner of every clip window this control creates.
        /// </summary>
        private Window containerWindow = null;
        private Rectangle headerPanelRef = null;

        /// <summary>
        /// Localized strings read once in the constructor; the first five are passed to
        /// MyJournalManager2.Load as journal theme names, and muiDone labels the Done button.
        /// </summary>
        public readonly string muiTech;
        public readonly string muiSports;
        public readonly string muiEnter;
        public readonly string muiPolitics;
        public readonly string muiBusiness;
        public readonly string muiDone;

        /// <summary>
        /// Checked before showing the on-screen keyboard when a tab title box gains focus.
        /// </summary>
        public bool isKbdVisible = false;
        /// <summary>
        /// Changed only through SetEditMode when an active journal exists; tab switches and
        /// ShowActiveJournalClips reapply it to the new tab and to new clip windows.
        /// </summary>
        bool isEditMode = false;

        /// <summary>
        /// WinForms message filter registered with the application message loop in the constructor;
        /// its static whiteList is cleared whenever clip windows are closed.
        /// </summary>
        private MyMessageFilter browserGestureFilter = null;

        /// <summary>
        /// When true, main window state changes leave clip windows as they are.
        /// </summary>
        public bool doNotChangeClipWindowState = false;
        #endregion

        #region Public Members
        /// <summary>
        /// Signature for callbacks carrying a journal and a new thumbnail image for it.
        /// </summary>
        public delegate void UpdateJournalThumbnailHandler(JournalData journal, BitmapSource bs);

        #endregion

        #region Constructor
        /// <summary>
        /// Sets up paths, both timers and localized strings, registers the message filter and hooks
        /// main window closing; Application.Current.MainWindow must already exist when the control
        /// is constructed, since it is dereferenced here.
        /// </summary>
        public MyJournalControl()
        {
            InitializeComponent();
            basePath = Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\WebClip\\";
            mjAppDataDir = Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\WebClip\\";
            mjThumbnailDir = mjAppDataDir + "MyJournalThumbnail";

            this.screenShotTimer = new DispatcherTimer();
            // Both timers are created disabled; setting IsEnabled to true starts one, and each
            // tick handler turns its timer off first, so every arm yields a single tick.
            this.screenShotTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            this.screenShotTimer.IsEnabled = false;
            this.screenShotTimer.Tick += new System.EventHandler(OnScreenShotTimerTick);

            this.delayDownloadTimer = new DispatcherTimer();
            this.delayDownloadTimer.Interval = new TimeSpan(0, 0, 0, 1);
            this.delayDownloadTimer.IsEnabled = false;
            this.delayDownloadTimer.Tick += new EventHandler(OnDelayDownloadTimerTick);

            // Each lookup reads the MyJournalsNS/MyJournal section; the keys differ only in the
            // last argument.
            muiTech = SharedUtilities.MUISetting.GetMUIString(null,
                "MyJournalsNS",
                "MyJournal",
                "TechText");

            muiSports = SharedUtilities.MUISetting.GetMUIString(null,
                "MyJournalsNS",
                "MyJournal",
                "SportsText");

            muiEnter = SharedUtilities.MUISetting.GetMUIString(null,
                "MyJournalsNS",
                "MyJournal",
                "EnterText");

            muiPolitics = SharedUtilities.MUISetting.GetMUIString(null,
                "MyJournalsNS",
                "MyJournal",
                "PoliticsText");

            muiBusiness = SharedUtilities.MUISetting.GetMUIString(null,
                "MyJournalsNS",
                "MyJournal",
                "BusinessText");

            muiDone = SharedUtilities.MUISetting.GetMUIString(null,
                "MyJournalsNS",
                "MyJournal",
                "DoneText");

            // The field initializer leaves browserGestureFilter null, so each control instance
            // creates its own filter here.
            if (browserGestureFilter == null)
            {
                browserGestureFilter = new MyMessageFilter();
            }
            // The filter is added to the WinForms Application, so it sees messages passing through
            // the WinForms message loop.
            System.Windows.Forms.Application.AddMessageFilter(browserGestureFilter);

            // Setup that needs template parts and screen positions waits for Loaded.
            this.Loaded += new RoutedEventHandler(OnLoaded);
            // Attached before OnMainWindowClosing (added in OnLoaded), so on close clip geometry
            // is saved here before that handler saves the journals again.
            Application.Current.MainWindow.Closing += new System.ComponentModel.CancelEventHandler(MainWindow_Closing);
        }

        void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            SaveActiveJournalClips();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Starts at most one download per tick: the first clip window in list order whose
        /// HasDownloaded is false. When that download completes, OnClipWindowDownloadComplete
        /// re-arms the timer, so the chain continues until every clip window reports downloaded.
        /// </summary>
        private void OnDelayDownloadTimerTick(object sender, EventArgs e)
        {
            // Disarm first so the timer acts as a one-shot.
            this.delayDownloadTimer.IsEnabled = false;

            foreach (ClipData clip in MyJournalManager2.activeJournal.clipList)
            {
                ClipWindow clipWindow = clip.clipWindow as ClipWindow;
                if (clipWindow != null)
                {
                    if (!clipWindow.HasDownloaded)
                    {
                        clipWindow.StartDownload();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Computes the screen rectangle under the tab header in device-independent units and
        /// caches it in contentRegion. Left is the main window's client origin; top adds the
        /// distance from the window's Top to Head's bottom edge; width is the window width; height
        /// is the window height minus that distance. Example at factor 1.0: client origin y 100,
        /// Top 100, Head bottom at screen y 160 gives headTopDistance 60, top 160, and with height
        /// 700 a region 640 high. Returns an empty rect, leaving contentRegion unchanged, when
        /// there is no main window or the size is not positive.
        /// </summary>
        public Rect GetBoundary()
        {
            if (Application.Current != null && Application.Current.MainWindow != null)
            {
                // The distance of MyJournalControl from screen
                double margin = 0.0;
                Window mainWindow = Application.Current.MainWindow;
                // The distance of MyJournalControl Head to MyJournal bottom
                Point headBody = Head.PointToScreen(new Point(0, Head.ActualHeight));
                // PointToScreen yields device pixels, so dividing by dpiFactorY converts to the
                // device-independent units of mainWindow.Top.
                double headTopDistance = (headBody.Y / dpiFactorY) - mainWindow.Top;
                // MyJournalControl screen location
                Point contentLocation = mainWindow.PointToScreen(new Point(0, 0));
                double contentLeft = contentLocation.X / dpiFactorX;
                double contentTop = ((contentLocation.Y / dpiFactorY) + headTopDistance) - margin;
                double contentWidth = 0, contentHeight = 0;
                // Width and Height are NaN when the window is not explicitly sized; NaN fails the
                // > 0 test and the rendered ActualWidth/ActualHeight are used instead.
                if (mainWindow.Width > 0 && mainWindow.Height > 0)
                {
                    contentWidth = mainWindow.Width + margin;
                    contentHeight = mainWindow.Height - headTopDistance + margin + margin;
                }
                else
                {
                    contentWidth = mainWindow.ActualWidth + margin;
                    contentHeight = mainWindow.ActualHeight - headTopDistance + margin + margin;
                }
                // A window no taller than the header gives a non-positive height; the cached
                // contentRegion then keeps its previous value.
                if (contentWidth > 0 && contentHeight > 0)
                {
                    contentRegion = new Rect(contentLeft, contentTop, contentWidth, contentHeight);
                }
                else
                {
                    return new Rect(0, 0, 0, 0);
                }
                return contentRegion;
            }
            else
            {
                return new Rect(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Reads DPI factors before GetBoundary so contentRegion is in the right units, wires the
        /// toolbar buttons and tab title boxes, localizes the Done button, sets up tab width
        /// fitting, and finally arms a 250 ms timer that starts phase-two initialization on a
        /// worker thread.
        /// </summary>
        void OnLoaded(object sender, RoutedEventArgs e)
        {
            Window mainWindow = Application.Current.MainWindow;
            // Must precede GetBoundary, which divides screen coordinates by these factors.
            SharedUtilities.ScreenResolutionHelper.GetDpiFactor(mainWindow, ref dpiFactorX, ref dpiFactorY);
            GetBoundary();
            this.containerWindow = mainWindow;

            this.BtnClose.Click += new System.Windows.RoutedEventHandler(OnBtnCloseClick);
            this.BtnCrop.Click += new System.Windows.RoutedEventHandler(OnBtnCropClick);
            this.BtnHelp.Click += new System.Windows.RoutedEventHandler(OnBtnHelpClick);
            this.BtnEdit.Click += new System.Windows.RoutedEventHandler(OnBtnEditClick);
            this.BtnDone.Click += new System.Windows.RoutedEventHandler(OnBtnDoneClick);
            this.BtnMin.Click += new System.Windows.RoutedEventHandler(OnBtnMinClick);

            Application.Current.MainWindow.StateChanged += new EventHandler(OnMainWindowStateChanged);
            Application.Current.MainWindow.Closing += new System.ComponentModel.CancelEventHandler(OnMainWindowClosing);

            this.MouseLeftButtonDown += new MouseButtonEventHandler(MyJournalControl_MouseLeftButtonDown);

            // Title boxes live in each tab's control template, so FindName needs the tab as
            // templated parent; a tab whose template has no Title box still gets the click
            // handler.
            foreach (TabItem tabItem in MJTab.Items)
            {
                tabItem.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(tab_PreviewMouseLeftButtonDown);
                TextBox title = tabItem.Template.FindName("Title", tabItem) as TextBox;
                if (title != null)
                {
                    title.KeyUp += new KeyEventHandler(this.OnTabTitleKeyUp);
                    title.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(tb_LostKeyboardFocus);
                    title.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(tb_GotKeyboardFocus);
                }
            }

            // ApplyTemplate builds the button's template now so FindName can reach both text
            // blocks, which each get the same localized text.
            BtnDone.ApplyTemplate();
            TextBlock tbkDoneN = BtnDone.Template.FindName("tbkDone_N", BtnDone) as TextBlock;
            if (tbkDoneN != null)
            {
                tbkDoneN.Text = muiDone;
            }
            TextBlock tbkDoneP = BtnDone.Template.FindName("tbkDone_P", BtnDone) as TextBlock;
            if (tbkDoneP != null)
            {
                tbkDoneP.Text = muiDone;
            }

            // handle auto sizing for tabitems
            headerPanelRef = MJTab.Template.FindName("HeaderPanelRef", MJTab) as Rectangle;
            if (headerPanelRef != null)
            {
                headerPanelRef.SizeChanged += new SizeChangedEventHandler(HeaderPanelRefSizeChanged);
                AdjustTabWidth();
            }

            // The timer is only a local; OnPhase2InitTimerTick disarms it and removes its handler
            // on the first tick, so it fires once.
            System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 0, 0, 250);
            timer.Tick += new EventHandler(OnPhase2InitTimerTick);
            timer.IsEnabled = true;
        }

        private void HeaderPanelRefSizeChanged(object sender, SizeChangedEventArgs e)
        {
            AdjustTabWidth();
        }

        /// <summary>
        /// Shrinks or grows every tab by the same amount so the tabs' total width matches the
        /// header panel. Example: three tabs of 200 (total 600) in a 540 panel give OverWidth 20,
        /// so each tab becomes 180; a negative OverWidth widens them. ChangeRatio is recomputed per
        /// tab and the last tab's value is passed to AdjustBGTextWidth; with equal tabs that is 180
        /// / 200 = 0.9.
        /// </summary>
        public void AdjustTabWidth()
        {
            double TotalActualWidth = 0.0;
            double OverWidth = 0.0;
            double ChangeRatio = 0.0;
            double headerPanelWidth = 0.0;

            if (headerPanelRef != null && MJTab != null)
            {
                headerPanelWidth = headerPanelRef.ActualWidth;
                foreach (TabItem item in MJTab.Items)
                {
                    TotalActualWidth += item.ActualWidth;
                }

                OverWidth = (TotalActualWidth - headerPanelWidth) / MJTab.Items.Count;

                // Exact equality means the tabs already fill the panel, and then neither the tabs
                // nor BGText are changed.
                if (OverWidth != 0)
                {
                    foreach (TabItem item in MJTab.Items)
                    {
                        ChangeRatio = (item.ActualWidth - OverWidth) / item.ActualWidth;
                        item.Width = item.ActualWidth - OverWidth;
                    }
                    AdjustBGTextWidth(ChangeRatio);
                }
            }
        }
        /// <summary>
        /// Scales the background title text by the tabs' ratio; Math.Abs keeps the width
        /// non-negative when a tab's new width came out below zero and the ratio is negative.
        /// </summary>
        private void AdjustBGTextWidth(double ratio)
        {
            ratio = Math.Abs(ratio);
            this.BGText.Width = this.BGText.ActualWidth * ratio;
        }

        /// <summary>
        /// Calls Keyboard.Show when a tab title box takes focus, unless isKbdVisible is set.
        /// </summary>
        void tb_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox editBox = sender as TextBox;
            if (editBox != null)
            {
                if (!isKbdVisible)
                {
                    Keyboard.Show();
                }
            }
        }
        /// <summary>
        /// Moves focus to this control when a left click reaches it.
        /// </summary>
        void MyJournalControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Focus();
        }

        /// <summary>
        /// Switches journals when a different tab is clicked. Order matters: clip geometry is saved
        /// and the old clip windows closed while activeJournal still points at the old journal;
        /// only then is the manager's active journal changed to the tab's index and the new
        /// journal's clips shown. Tabs and journalList are matched by index, so tab order must
        /// follow journal order. Clicking the active tab, or clicking before any journal is loaded,
        /// does nothing.
        /// </summary>
        void tab_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TabItem tabDown = sender as TabItem;
            Point pt = e.GetPosition(tabDown);
            // The hit test confirms the press lands on a visible part of the tab.
            HitTestResult hitTestResult = VisualTreeHelper.HitTest(tabDown, pt);

            if (hitTestResult != null && MyJournalManager2.journalList.Count > 0 && this.activeTab != tabDown)
            {
                this.SaveActiveJournalClips();

                // close all active journal clips
                this.CloseActiveJournalClips();

                // Edit mode carries over: the old tab's title becomes read-only and the new tab's
                // title editable.
                if (this.isEditMode)
                {
                    this.SetTabEditMode(this.activeTab, false);
                    this.SetTabEditMode(tabDown, true);
                }

                activeTab = tabDown;
                activeTab.IsSelected = true;

                int index = MJTab.Items.IndexOf(tabDown);
                MyJournalManager2.ActivateJournal(index);

                this.ShowActiveJournalClips();
                // BGText mirrors the name of whichever journal is active.
                BGText.Text = MyJournalManager2.activeJournal.NameProperty;
            }
        }

        /// <summary>
        /// Copies the edited title into BGText and puts the caret back at the start; the keyboard
        /// is hidden even when the sender is not a TextBox.
        /// </summary>
        void tb_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox editBox = sender as System.Windows.Controls.TextBox;
            if (editBox != null)
            {
                BGText.Text = editBox.Text;
                editBox.CaretIndex = 0;
            }

            Keyboard.Hide();
        }

        /// <summary>
        /// NetworkAvailabilityChanged can arrive on a non-UI thread, so the handler re-posts itself
        /// to this control's dispatcher and returns. When the network comes back, clips still
        /// loading are stopped and marked Offline, every Offline clip gets HasDownloaded cleared,
        /// and the first of them in list order starts downloading; the rest follow through the
        /// download-complete timer chain. Losing the network does nothing here.
        /// </summary>
        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new NetworkAvailabilityChangedEventHandler(NetworkChange_NetworkAvailabilityChanged), sender, e);
                return;
            }
            if (e.IsAvailable)
            {
                ClipWindow firstClipWindow = null;
                foreach (ClipData clipData in MyJournalManager2.activeJournal.clipList)
                {
                    ClipWindow clipWindow = clipData.clipWindow as ClipWindow;
                    if (clipWindow != null)
                    {
                        if (clipWindow.clipContentState == ClipWindow.ClipContentState.Loading)
                        {
                            clipWindow.webBrowser.Stop();
                            clipWindow.clipContentState = ClipWindow.ClipContentState.Offline;
                        }
                        if (clipWindow.clipContentState == ClipWindow.ClipContentState.Offline)
                        {
                            clipWindow.HasDownloaded = false;
                            if (firstClipWindow == null)
                            {
                                firstClipWindow = clipWindow;
                            }
                        }
                    }
                }
                if (firstClipWindow != null)
                {
                    // StartDownload is queued on the clip window's own dispatcher rather than
                    // called inline.
                    ThreadStart ts = delegate
                    {
                        firstClipWindow.StartDownload();
                    };
                    firstClipWindow.Dispatcher.BeginInvoke(ts);
                }
            }
        }

        private void OnMainWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            MyJournalManager2.SaveJournals();
        }

        /// <summary>
        /// Runs once: disarms the timer and removes its handler, then starts a BackgroundWorker
        /// running Phase2InitWorker_DoWork, so loading begins 250 ms after Loaded.
        /// </summary>
        void OnPhase2InitTimerTick(object sender, EventArgs e)
        {
            DispatcherTimer timer = sender as DispatcherTimer;
            if (timer != null)
            {
                timer.IsEnabled = false;
                timer.Tick -= new EventHandler(OnPhase2InitTimerTick);

                phase2InitWorker = new BackgroundWorker();
                phase2InitWorker.DoWork += new DoWorkEventHandler(Phase2InitWorker_DoWork);
                phase2InitWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(phase2InitWorker_RunWorkerCompleted);
                phase2InitWorker.RunWorkerAsync();
            }
        }
        /// <summary>
        /// Unhooks both handlers and drops the worker reference; BackgroundWorker raises
        /// RunWorkerCompleted even when DoWork throws, so the worker is released either way.
        /// </summary>
        void phase2InitWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            phase2InitWorker.DoWork -= new System.ComponentModel.DoWorkEventHandler(Phase2InitWorker_DoWork);
            phase2InitWorker.RunWorkerCompleted -= new System.ComponentModel.RunWorkerCompletedEventHandler(phase2InitWorker_RunWorkerCompleted);
            phase2InitWorker = null;
        }

        /// <summary>
        /// Runs on a worker thread. Journal loading happens here, while everything touching
        /// controls goes to the UI thread through Dispatcher.Invoke, which blocks until done, so
        /// tab binding finishes before clips are shown. Load is skipped when the manager already
        /// reports IsLoaded; the theme names go in the order muiTech, muiSports, muiEnter,
        /// muiPolitics, muiBusiness.
        /// </summary>
        void Phase2InitWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            SRRingHelper.ReadyToShow();

            string[] ThemeMUIs = new string[] { muiTech, muiSports, muiEnter, muiPolitics, muiBusiness };
            if (!MyJournalManager2.IsLoaded)
            {
                MyJournalManager2.Load(ThemeMUIs);
            }

            ThreadStart ts = delegate
            {
                // Journal i is bound to tab i, and each title box gets a two-way binding, so
                // editing a title writes NameProperty back to the journal. If several journals
                // have lastViewed set, the last one in the list ends up selected.
                for (int i = 0; i < MyJournalManager2.journalList.Count; i++)
                {
                    JournalData journal = MyJournalManager2.journalList[i];
                    TabItem tabItem = MJTab.Items[i] as TabItem;
                    if (tabItem != null)
                    {
                        TextBox title = tabItem.Template.FindName("Title", tabItem) as TextBox;
                        if (title != null)
                        {
                            System.Windows.Data.Binding b = new System.Windows.Data.Binding("NameProperty");
                            b.Mode = System.Windows.Data.BindingMode.TwoWay;
                            b.Source = journal;
                            title.SetBinding(TextBox.TextProperty, b);
                        }
                    }
                    if (journal.lastViewed)
                    {
                        BGText.Text = journal.NameProperty;

                        tabItem.IsSelected = true;
                        activeTab = tabItem;
                    }
                }
            };
            this.Dispatcher.Invoke(ts, null);

            // Edit mode is entered before clips are shown; windows created by
            // ShowActiveJournalClips then pick it up through its closing SetEditMode call.
            ts = delegate
            {
                if (InitParameter.editMode)
                {
                    OnBtnEditClick(null, null);
                }

                // show active journal clips
                this.ShowActiveJournalClips();
            };
            this.Dispatcher.Invoke(ts, null);

            // Subscribed last, so network events only start after the active journal's clips
            // exist; any exception from subscribing is swallowed, and network recovery is then not
            // handled.
            try
            {
                NetworkChange.NetworkAvailabilityChanged += new NetworkAvailabilityChangedEventHandler(this.NetworkChange_NetworkAvailabilityChanged);
            }
            catch (Exception)
            {
                // ignore exception
            }
        }

        /// <summary>
        /// Raised by each clip window when its download finishes; arming the timer starts the next
        /// download one second later rather than inline.
        /// </summary>
        private void OnClipWindowDownloadComplete()
        {
            this.delayDownloadTimer.IsEnabled = true;
        }

        /// <summary>
        /// Mirrors the main window state onto clip windows unless doNotChangeClipWindowState is
        /// set. On return to Normal, contentRegion is recomputed and, when non-empty, clips are
        /// pulled back inside it before being shown; on minimize they are hidden. Maximized changes
        /// nothing here.
        /// </summary>
        private void OnMainWindowStateChanged(object sender, EventArgs e)
        {
            if (!doNotChangeClipWindowState)
            {
                if (Application.Current.MainWindow.WindowState == WindowState.Normal)
                {
                    // GetBoundary also updates the contentRegion field, which
                    // AdjustActiveJournalClipsPosition reads; this local only gates the call.
                    Rect contentRegion = GetBoundary();
                    if (contentRegion.Width > 0 && contentRegion.Height > 0)
                    {
                        AdjustActiveJournalClipsPosition();
                    }
                    ShowActiveJournalClips();
                }
                else if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                {
                    HideActiveJournalClips();
                }
            }
        }

        /// <summary>
        /// Switches a tab's title box between an editable white box and a transparent read-only
        /// label that ignores hit testing, so outside edit mode clicks fall through to the tab.
        /// Does nothing if the template has no Title box.
        /// </summary>
        private void SetTabEditMode(TabItem tab, bool editMode)
        {
            TextBox title = tab.Template.FindName("Title", tab) as TextBox;
            if (title != null)
            {
                if (editMode)
                {
                    title.IsHitTestVisible = true;
                    title.IsReadOnly = false;
                    title.Background = Brushes.White;
                    title.Foreground = Brushes.Black;
                }
                else
                {
                    title.Background = Brushes.Transparent;
                    title.Foreground = Brushes.White;
                    title.IsReadOnly = true;
                    title.IsHitTestVisible = false;
                }
            }
        }

        /// <summary>
        /// Enter ends a title edit: caret reset, keyboard hidden, focus moved to the Done button,
        /// and BGText updated; moving focus also raises LostKeyboardFocus, which sets BGText the
        /// same way.
        /// </summary>
        void OnTabTitleKeyUp(object sender, KeyEventArgs e)
        {
            TextBox editBox = sender as TextBox;
            if (editBox != null)
            {
                if (e.Key == Key.Return)
                {
                    editBox.CaretIndex = 0;
                    Keyboard.Hide();
                    BtnDone.Focus();
                    BGText.Text = editBox.Text;
                }
            }
        }

        private void OnBtnHelpClick(object sender, RoutedEventArgs e)
        {
            SharedUtilities.HelpFile.Show();
        }

        /// <summary>
        /// Minimize and close do not act at once; they record the follow-up action and arm the 100
        /// ms screenshot timer, whose tick takes the snapshot first.
        /// </summary>
        private void OnBtnMinClick(object sender, RoutedEventArgs e)
        {
            sstPostOpt = ScreenShotTimerPostOperation.Minimize;
            this.screenShotTimer.IsEnabled = true;
        }

        private void OnBtnCropClick(object sender, RoutedEventArgs e)
        {
            DoWebClipHelper.DoWebClip(false);
        }

        public void OnBtnCloseClick(object sender, RoutedEventArgs e)
        {
            sstPostOpt = ScreenShotTimerPostOperation.Close;
            this.screenShotTimer.IsEnabled = true;
        }

        /// <summary>
        /// Swaps Edit for Done, shows the edit background, makes the active tab's title editable,
        /// and puts clip windows and tab titles into edit mode; also called with null arguments
        /// from phase-two init and SaveShowNewClip.
        /// </summary>
        private void OnBtnEditClick(object sender, RoutedEventArgs e)
        {
            this.BtnEdit.Visibility = Visibility.Collapsed;
            this.BtnDone.Visibility = Visibility.Visible;
            this.EditModeBG.Visibility = Visibility.Visible;

            this.SetTabEditMode(this.activeTab, true);

            this.SetEditMode(true);
        }

        /// <summary>
        /// Leaves edit mode, then copies clip geometry into the active journal's ClipData and
        /// writes the journals; SaveJournals runs inside SaveActiveJournalClips when a journal is
        /// active and again here.
        /// </summary>
        private void OnBtnDoneClick(object sender, RoutedEventArgs e)
        {
            this.BtnEdit.Visibility = Visibility.Visible;
            this.BtnDone.Visibility = Visibility.Collapsed;
            this.EditModeBG.Visibility = Visibility.Hidden;

            this.SetTabEditMode(this.activeTab, false);

            this.SetEditMode(false);

            // save active journal clip info
            this.SaveActiveJournalClips();

            MyJournalManager2.SaveJournals();
        }

        /// <summary>
        /// Records the switch and its target, then runs the Done path, which ends edit mode and
        /// saves.
        /// </summary>
        private void SwitchToJournal(JournalData targetJournal)
        {
            switchJournal = true;
            this.targetJournal = targetJournal;
            this.OnBtnDoneClick(null, null);

        }

        /// <summary>
        /// Performs the action chosen by the close or minimize button. Close: snapshot, save clip
        /// geometry and journals, close clip windows, notify SRRingHelper, then close the main
        /// window, whose Closing handlers save once more. Minimize: snapshot, hide clip windows,
        /// notify, minimize. In both, the snapshot is taken before clip windows are hidden or
        /// closed.
        /// </summary>
        private void OnScreenShotTimerTick(object sender, EventArgs e)
        {
            screenShotTimer.IsEnabled = false;
            switch (sstPostOpt)
            {
                case ScreenShotTimerPostOperation.Close:
                    SnapshotMJ();

                    this.SaveActiveJournalClips();

                    MyJournalManager2.SaveJournals();

                    // close all active journal clips
                    this.CloseActiveJournalClips();

                    SRRingHelper.SnapShotComplete();

                    Application.Current.MainWindow.Close();
                    break;

                case ScreenShotTimerPostOperation.Minimize:
                    SnapshotMJ();

                    // hide all active journal clips
                    this.HideActiveJournalClips();

                    SRRingHelper.SnapShotComplete();

                    // Setting Minimized also raises StateChanged, whose handler hides the clips
                    // again unless doNotChangeClipWindowState is set.
                    Application.Current.MainWindow.WindowState = WindowState.Minimized;
                    break;
            }
            // Reset so a later tick with no new request does nothing.
            sstPostOpt = ScreenShotTimerPostOperation.None;
        }

        /// <summary>
        /// Captures the control's on-screen area as a JPEG at MyJournalRegistryTheme.SnapshotPath,
        /// relative to WCConstant.AppDir, creating the folder if needed. Skipped when the control
        /// is not visible or no path is set; capture errors are swallowed so closing and minimizing
        /// still go ahead.
        /// </summary>
        public void SnapshotMJ()
        {
            if (!this.IsVisible)
            {
                return;
            }
            if (String.IsNullOrEmpty(MyJournalRegistryTheme.SnapshotPath))
            {
                return;
            }
            string snapshotFullName = WCConstant.AppDir + "\\" + MyJournalRegistryTheme.SnapshotPath;
            string theDirectory = System.IO.Path.GetDirectoryName(snapshotFullName);

            try
            {
                if (!Directory.Exists(theDirectory))
                {
                    Directory.CreateDirectory(theDirectory);
                }

                Point startPoint = this.PointToScreen(new Point(0, 0));
                SharedUtilities.ImageHelper.CaptureSaveScreenImage(snapshotFullName, startPoint, (int)this.ActualWidth, (int)this.ActualHeight, 
                    SharedUtilities.ImageHelper.EncoderType.Jpeg);
            }
            catch
            {
                // ignore any exception
            }
        }

        /// <summary>
        /// Stores the clip data through the manager, shows the active journal's clips (creating
        /// windows for any clip without one) and enters edit mode.
        /// </summary>
        public void SaveShowNewClip(string data)
        {
            MyJournalManager2.SaveNewClip(data);
            this.ShowActiveJournalClips();
            this.OnBtnEditClick(null, null);
        }

        /// <summary>
        /// Moves the clip shown in cw from the active journal to the journal at targetJournalIndex.
        /// Returns false when the active journal is not in the list, the target is the current
        /// journal or negative, or no clip of the active journal owns cw. The loop breaks right
        /// after MoveClip, so the list is not enumerated again after being changed.
        /// </summary>
        public bool RearrangeClip(ClipWindow cw, int targetJournalIndex)
        {
            int currentJournalIndex = MyJournalManager2.journalList.IndexOf(MyJournalManager2.activeJournal);
            if (currentJournalIndex < 0 || currentJournalIndex >= MyJournalManager2.journalList.Count || currentJournalIndex == targetJournalIndex || targetJournalIndex < 0)
            {
                return false;
            }

            bool result = false;
            foreach (ClipData clip in MyJournalManager2.activeJournal.clipList)
            {
                if (clip.clipWindow == cw)
                {
                    int clipIndex = MyJournalManager2.activeJournal.clipList.IndexOf(clip);
                    MyJournalManager2.MoveClip(clipIndex, targetJournalIndex);
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a clip window placed against the cached contentRegion, owned by the main window,
        /// with CreateIE as its handler for opening links.
        /// </summary>
        ClipWindow _CreateClipWindow(ClipData clip)
        {
            ClipWindow clipWindow = new ClipWindow(clip, this.contentRegion, this)
            {
                ID = clip.id,
                Owner = this.containerWindow,
                createIEDelegator = CreateIE
            };
            return clipWindow;
        }

        /// <summary>
        /// Hands the URL to Process.Start, which opens it with the shell's default handler; any
        /// failure is swallowed.
        /// </summary>
        void CreateIE(string url)
        {
            try
            {
                Process.Start(url);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Links the window back into clip.clipWindow, which the other methods use to tell whether
        /// a clip already has a window, and subscribes to its delete request.
        /// </summary>
        private ClipWindow CreateClipWindow(ClipData clip)
        {
            ClipWindow clipWindow = _CreateClipWindow(clip);
            clip.clipWindow = clipWindow;

            clipWindow.DeleteClip += new ClipWindow.DeletClipHandler(clipWindow_DeleteClip);

            return clipWindow;
        }

        /// <summary>
        /// Moves each clip window and its cover one unit right and back, so each ends where it
        /// started after two position changes.
        /// </summary>
        public void RefreshActiveJournalClips()
        {
            if (MyJournalManager2.activeJournal != null)
            {
                foreach (ClipData clip in MyJournalManager2.activeJournal.clipList)
                {
                    if (clip.clipWindow != null)
                    {
                        ClipWindow clipWindow = clip.clipWindow as ClipWindow;
                        clipWindow.Left += 1;
                        clipWindow.Left -= 1;
                        if (clipWindow.coverWindow != null)
                        {
                            clipWindow.coverWindow.Left += 1;
                            clipWindow.coverWindow.Left -= 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies one WindowState to every clip window of the active journal and to its cover
        /// window.
        /// </summary>
        public void ChangeActiveJournalClipsWindowState(WindowState state)
        {
            if (MyJournalManager2.activeJournal != null)
            {
                foreach (ClipData clip in MyJournalManager2.activeJournal.clipList)
                {
                    if (clip.clipWindow != null)
                    {
                        ClipWindow clipWindow = clip.clipWindow as ClipWindow;
                        if (clipWindow != null)
                        {
                            clipWindow.WindowState = state;
                            ClipWindowCover clipWindowCover = clipWindow.coverWindow;
                            if (clipWindowCover != null)
                            {
                                clipWindowCover.WindowState = state;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets each clip and cover width to its rendered ActualWidth minus one and then adds one
        /// back, so Width ends equal to the current ActualWidth.
        /// </summary>
        public void ChangeActiveJournalClipsWindowSize()
        {
            if (MyJournalManager2.activeJournal != null)
            {
                foreach (ClipData clip in MyJournalManager2.activeJournal.clipList)
                {
                    if (clip.clipWindow != null)
                    {
                        ClipWindow clipWindow = clip.clipWindow as ClipWindow;
                        if (clipWindow != null)
                        {
                            clipWindow.Width = clipWindow.ActualWidth - 1;
                            clipWindow.Width += 1;
                            ClipWindowCover clipWindowCover = clipWindow.coverWindow;
                            if (clipWindowCover != null)
                            {
                                clipWindowCover.Width = clipWindowCover.ActualWidth - 1;
                                clipWindowCover.Width += 1;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates windows for clips that lack one, shows each unless the main window is minimized,
        /// and starts one download: the first clip in list order not yet downloaded. Later
        /// downloads continue through DownloadComplete and delayDownloadTimer. Existing windows are
        /// reused, so repeated calls do not attach DownloadComplete twice.
        /// </summary>
        public void ShowActiveJournalClips()
        {
            ClipWindow stdDownloadClipWindow = null;
            if (MyJournalManager2.activeJournal != null)
            {
                // Refreshes the contentRegion field before new clip windows read it; this local
                // copy is not used further.
                Rect contentRegion = GetBoundary();
                foreach (ClipData clip in MyJournalManager2.activeJournal.clipList)
                {
                    ClipWindow clipWindow = null;
                    if (clip.clipWindow != null)
                    {
                        clipWindow = clip.clipWindow as ClipWindow;
                    }
                    else
                    {
                        clipWindow = CreateClipWindow(clip);
                        clipWindow.DownloadComplete += new ClipWindow.DownloadCompleteHandler(OnClipWindowDownloadComplete);
                    }

                    if (clipWindow != null)
                    {
                        if (stdDownloadClipWindow == null && !clipWindow.HasDownloaded)
                        {
                            stdDownloadClipWindow = clipWindow;
                        }
                        if (Application.Current.MainWindow.WindowState != WindowState.Minimized)
                        {
                            clipWindow.ShowWindow();
                        }
                    }
                }
            }
            // If every clip has already downloaded, nothing starts.
            if (stdDownloadClipWindow != null)
            {
                stdDownloadClipWindow.StartDownload();
            }
            // Reapplied last so windows created above match the current mode.
            if (this.isEditMode)
            {
                this.SetEditMode(true);
            }
        }

        /// <summary>
        /// Hides windows but keeps them linked to their ClipData, so ShowActiveJournalClips can
        /// show them again without recreating them.
        /// </summary>
        public void HideActiveJournalClips()
        {
            if (MyJournalManager2.activeJournal != null)
            {
                foreach (ClipData clip in MyJournalManager2.activeJournal.clipList)
                {
                    if (clip.clipWindow != null)
                    {
                        ClipWindow clipWindow = clip.clipWindow as ClipWindow;
                        clipWindow.HideWindow();
                    }
                }
            }
        }

        /// <summary>
        /// Clears Owner, closes and unlinks each window; with clipWindow null, the next
        /// ShowActiveJournalClips for this journal builds new windows. Also clears the message
        /// filter's shared whiteList and forces a garbage collection.
        /// </summary>
        public void CloseActiveJournalClips()
        {
            if (MyJournalManager2.activeJournal != null)
            {
                foreach (ClipData clip in MyJournalManager2.activeJournal.clipList)
                {
                    if (clip.clipWindow != null)
                    {
                        clip.clipWindow.Owner = null;
                        ClipWindow clipWindow = clip.clipWindow as ClipWindow;
                        clipWindow.CloseWindow();
                        clip.clipWindow = null;
                    }
                }
            }

            MyMessageFilter.whiteList.Clear();
            GC.Collect();
        }

        /// <summary>
        /// isEditMode and the clip windows change only when a journal is active, but the tab title
        /// swap below always runs: in edit mode each tab shows its Title box and hides tbkTitle,
        /// and the reverse otherwise.
        /// </summary>
        public void SetEditMode(bool mode)
        {
            if (MyJournalManager2.activeJournal != null)
            {
                this.isEditMode = mode;
                foreach (ClipData clip in MyJournalManager2.activeJournal.clipList)
                {
                    ClipWindow clipWindow = clip.clipWindow as ClipWindow;
                    if (clipWindow != null)
                    {
                        clipWindow.SetEditMode(mode);
                    }
                }
            }

            foreach (TabItem tabItem in MJTab.Items)
            {
                TextBox title = tabItem.Template.FindName("Title", tabItem) as TextBox;
                TextBlock tbkTitle = tabItem.Template.FindName("tbkTitle", tabItem) as TextBlock;
                if (title != null && tbkTitle != null)
                {
                    title.Visibility = mode ? Visibility.Visible : Visibility.Hidden;
                    tbkTitle.Visibility = mode ? Visibility.Hidden : Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Clip window awaiting delete confirmation; set by clipWindow_DeleteClip before the dialog
        /// opens and cleared after a confirmed delete.
        /// </summary>
        private ClipWindow deletingClipWindow;
        /// <summary>
        /// On yes, removes the clip from the active journal by ID, detaches the window's owner,
        /// link delegate and delete handler, then closes it. Either way ImgFullSnapshot is hidden
        /// and clips are shown again, which also starts the next pending download, if any.
        /// </summary>
        private void DlgDelete_Finish(bool yes)
        {
            if (yes)
            {
                MyJournalManager2.DeleteActiveJournalClip(deletingClipWindow.ID.ToString());
                deletingClipWindow.Owner = null;
                deletingClipWindow.createIEDelegator = null;
                deletingClipWindow.DeleteClip -= new ClipWindow.DeletClipHandler(clipWindow_DeleteClip);
                deletingClipWindow.CloseWindow();
                deletingClipWindow = null;
            }
            this.ImgFullSnapshot.Visibility = Visibility.Hidden;
            this.ShowActiveJournalClips();
        }

        /// <summary>
        /// ShowDialog blocks until the dialog closes, so Finish fires while the handler is
        /// attached; it is removed and the dialog closed afterwards.
        /// </summary>
        void clipWindow_DeleteClip(ClipWindow cw)
        {
            deletingClipWindow = cw;
            DelDialog dlgDel = new DelDialog();
            dlgDel.Finish += new DelDialog.FinishHandler(DlgDelete_Finish);
            dlgDel.ShowDialog();
            dlgDel.Finish -= new DelDialog.FinishHandler(DlgDelete_Finish);
            dlgDel.Close();
        }

        /// <summary>
        /// Deletes the pending clip on yes like DlgDelete_Finish, but without hiding
        /// ImgFullSnapshot or reshowing clips; deletingClipWindow must be set first.
        /// </summary>
        void OnDelDialogFinish(bool yes)
        {
            if (yes)
            {
                MyJournalManager2.DeleteActiveJournalClip(deletingClipWindow.ID.ToString());
                deletingClipWindow.Owner = null;
                deletingClipWindow.createIEDelegator = null;
                deletingClipWindow.DeleteClip -= new ClipWindow.DeletClipHandler(clipWindow_DeleteClip);
                deletingClipWindow.CloseWindow();
                deletingClipWindow = null;
            }
        }

        /// <summary>
        /// Copies each open clip window's geometry into its ClipData, then saves all journals.
        /// Sizes, scroll, zoom and scale come straight from the window's fields; only the offset
        /// from contentRegion is converted from device-independent units to device pixels via the
        /// main window's transform. Example: at M11 1.5, a window 100 units right of
        /// contentRegion.Left is stored as 150. Clips without a window keep earlier values, and
        /// firstDisplay is cleared only for clips that have one.
        /// </summary>
        public void SaveActiveJournalClips()
        {
            if (MyJournalManager2.activeJournal != null)
            {
                foreach (ClipData clip in MyJournalManager2.activeJournal.clipList)
                {
                    ClipWindow cw = clip.clipWindow as ClipWindow;
                    if (cw != null)
                    {
                        // Get the resolution zoom ratio (matrix.M11: horizon, matrix.M22: vertical) and lt correction ratio 
                        PresentationSource source = PresentationSource.FromVisual(Application.Current.MainWindow);
                        // PresentationSource.FromVisual returns null while the main window has no
                        // window handle, so this needs the main window to be shown.
                        Matrix matrix = source.CompositionTarget.TransformToDevice;
                        double resMxM11 = matrix.M11;
                        double resMxM22 = matrix.M22;

                        clip.browserContorlWidth = cw.orgBrowserWidth;
                        clip.browserControlHeight = cw.orgBrowserHeight;
                        clip.browserControlLeft = cw.orgBrowserLeft;
                        clip.browserControlTop = cw.orgBrowserTop;

                        System.Drawing.Point lowerScreenLocation = SharedUtilities.ScreenResolutionHelper.LowerScreenLocation;
                        int ltCorrectX = lowerScreenLocation.X;
                        int ltCorrectY = SharedUtilities.ScreenResolutionHelper.LowerScreenLocation.Y;

                        // The cast truncates, so fractional pixel offsets are dropped; the offset
                        // relies on contentRegion being current.
                        clip.windowLeftToControl = (int)((cw.Left - this.contentRegion.Left) * resMxM11);
                        clip.windowTopToControl = (int)((cw.Top - this.contentRegion.Top) * resMxM22);
                        clip.windowWidth = cw.orgWindowWidth;
                        clip.windowHeight = cw.orgWindowHeight;
                        clip.scrollLeft = cw.scrollLeft;
                        clip.scrollTop = cw.scrollTop;
                        clip.zoomLevel = cw.orgZoomLevel;
                        clip.scaleRatio = cw.scaleRatio;

                        clip.firstDisplay = false;
                    }
                }

                MyJournalManager2.SaveJournals();
            }
        }

        /// <summary>
        /// Pulls each clip's cover window back inside contentRegion, then moves the clip window to
        /// the cover's position. A cover larger than the region in either dimension is pinned to
        /// the region's left and/or top edge and zoomed through Zoom and EndZoom; otherwise each
        /// edge is clamped on its own. scaleRatio is then recomputed. Uses the cached
        /// contentRegion, so GetBoundary should run first, as OnMainWindowStateChanged does.
        /// </summary>
        public void AdjustActiveJournalClipsPosition()
        {
            if (MyJournalManager2.activeJournal != null)
            {
                // Get current active screen handle
                double resMxM11, resMxM22;
                SharedUtilities.ScreenResolutionHelper.GetDpiRatioWin32(out resMxM11, out resMxM22);
                System.Windows.Forms.Screen upperScreen = SharedUtilities.ScreenResolutionHelper.GetUpperScreen();
                System.Drawing.Rectangle upperScreenBounds = upperScreen.Bounds;
                // Screen bounds are converted from pixels to device-independent units by dividing
                // by the DPI ratios.
                upperScreenBounds.X = (int)(upperScreenBounds.X / resMxM11);
                upperScreenBounds.Y = (int)(upperScreenBounds.Y / resMxM22);
                upperScreenBounds.Width = (int)(upperScreenBounds.Width / resMxM11);
                upperScreenBounds.Height = (int)(upperScreenBounds.Height / resMxM22);

                foreach (ClipData clip in MyJournalManager2.activeJournal.clipList)
                {
                    ClipWindow clipWindow = clip.clipWindow as ClipWindow;
                    if (clipWindow != null)
                    {
                        ClipWindowCover clipWindowCover = clipWindow.coverWindow;
                        if (clipWindowCover != null)
                        {
                            clipWindowCover.canMoveClipWindow = true; // temparary turn on flag

                            // Example: region 1000 wide, cover 1200 wide and 300 high: only the
                            // width exceeds, so Left snaps to the region's left, Top stays, and
                            // the cover is zoomed.
                            if (clipWindowCover.Width > contentRegion.Width || clipWindowCover.Height > contentRegion.Height)
                            {
                                if (clipWindowCover.Width > contentRegion.Width)
                                {
                                    clipWindowCover.Left = contentRegion.Left;
                                }
                                if (clipWindowCover.Height > contentRegion.Height)
                                {
                                    clipWindowCover.Top = contentRegion.Top;
                                }
                                clipWindowCover.Zoom(clipWindow.Width);
                                clipWindowCover.EndZoom();
                            }
                            else
                            {
                                // Adjust MyJournal window to screen
                                if (clipWindowCover.Left < contentRegion.Left)
                                {
                                    clipWindowCover.Left = contentRegion.Left;
                                }
                                // Example: region Right 1000, cover Left 900 and width 200 give a
                                // right edge of 1100, so Left becomes 1000 - 200 - 5 = 795. The
                                // left clamp runs first, and since the cover fits in this branch
                                // the two clamps cannot conflict.
                                if ((clipWindowCover.Left + clipWindowCover.Width) > contentRegion.Right)
                                {
                                    clipWindowCover.Left = contentRegion.Right - clipWindowCover.Width - 5; // -5 due to slightly move to left, padding space and window border
                                }
                                if (clipWindowCover.Top < contentRegion.Top)
                                {
                                    clipWindowCover.Top = contentRegion.Top;
                                }
                                if ((clipWindowCover.Top + clipWindowCover.Height) > contentRegion.Bottom)
                                {
                                    clipWindowCover.Top = contentRegion.Bottom - clipWindowCover.Height - 5; // -5 due to slightly move up, padding space and window border
                                }
                            }

                            // Touch Width property for refresh width in view
                            clipWindow.Width += 1;
                            clipWindow.Width -= 1;
                            clipWindowCover.Width += 1;
                            clipWindowCover.Width -= 1;

                            // The clip window takes its position from the cover's GetClipLeft and
                            // GetClipTop so it follows the cover, with windowLeft and windowTop
                            // kept equal to Left and Top.
                            clipWindow.windowLeft = clipWindowCover.GetClipLeft();
                            clipWindow.windowTop = clipWindowCover.GetClipTop();
                            clipWindow.Left = clipWindowCover.GetClipLeft();
                            clipWindow.Top = clipWindowCover.GetClipTop();

                            // Example: cover image rendered 300 wide over an original window width
                            // of 600 gives scaleRatio 0.5.
                            clipWindow.scaleRatio = clipWindowCover.CoverImage.ActualWidth / clipWindow.orgWindowWidth;

                            clipWindowCover.canMoveClipWindow = false; // restore
                        }
                    }
                }
            }
        }
        #endregion
    }
}
