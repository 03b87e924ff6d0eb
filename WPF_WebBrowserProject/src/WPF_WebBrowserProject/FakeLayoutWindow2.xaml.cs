using System;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;

using Microsoft.Win32;
using CropWindowControlLib;
using SnapShot;
using DownloadManager;
using PrireTro;
using WebBrowserAppendControl;
using MyFavoriteDraggableList;
using DraggableListGadgetControl;
using ExtendedWebBrowser2;

using TabItem = Wpf.Controls.TabItem;

namespace WPF_WebBrowserProject {
    /// <summary>
    /// The touch browser's main window: the toolbar and URL box, the main tab area, the grid view's
    /// left and right areas, and the favourites view. Each area has its own HostHelper.
    /// </summary>
    public partial class WPF_WebBrowser : Window {

        public HostHelper xHostHelperMain;
        public HostHelper xHostHelperLeft;
        public HostHelper xHostHelperRight;
        public BtnClass m_Btn;

        /// <summary>
        /// The area toolbar commands go to.
        /// </summary>
        public GridViewNum CurrentGridViewMode = GridViewNum.None;

        public bool bNeedChangeToDualScreenMode = false;
        public bool bLastTimeIsDualScreen = false;

        public AddMyFavoriteWindow2 m_AddMyFavoriteWindow = null;
        public FakeAddFavoriteWindow m_FakeAddFavoriteWindow = null;
        public WebBrowserAppendControl.MUISetting m_AppendInterfaceControl;
        public AutoCompleteWindow m_AutoCompleteWindow;

        /// <summary>
        /// Called by HostHelper for Home while a clip is the home page.
        /// </summary>
        public HostHelper.ChangeToShowWebClipDelegate ChangeToShowWebClipHandle;

        private MyFavoriteDraggableListControl m_FavoriteControl;
        private MyHistoryDraggableListControl m_HistoryControl;
        private AddToMyFavorite m_AddToMyFavorite;
        private FileDownloadMainWindow m_FileDownloadWindow;
        private bool bGridView = false;
        private bool m_bChangeToDualScreen = false;

        public WPF_WebBrowser() {
            // Named elements from the XAML, such as the toolbars and tab controls, stay null until
            // this call builds them.
            InitializeComponent();

            this.Title = WM_WINDOWNAME.WindowTitleName;
            this.WindowStyle = WindowStyle.None;
            this.ChangeToShowWebClipHandle = new HostHelper.ChangeToShowWebClipDelegate(ShowWebClip);

            AddTab.bIsAddNewTab = true;
            AddTab1.bIsAddNewTab = true;
            AddTab2.bIsAddNewTab = true;

            m_Btn = new BtnClass(this);
            xHostHelperMain = NewHostHelper(myTabControl, windowsFormsHost1, GridViewNum.None, AddTab);
            xHostHelperLeft = NewHostHelper(myTabControl1, windowsFormsHostLeft, GridViewNum.Left, AddTab1);
            xHostHelperRight = NewHostHelper(myTabControl2, windowsFormsHostRight, GridViewNum.Right, AddTab2);
            Btn_GV.Click += new RoutedEventHandler(Btn_GV_Click);

            // Favourites view: the favourites browser (MyFavoriteDraggableListControl) over the recent pages (MyHistoryDraggableListControl).
            m_FavoriteControl = new MyFavoriteDraggableListControl();
            m_FavoriteControl.m_Window = this;
            m_FavoriteControl.bChangeToPortrait = true;
            m_FavoriteControl.GetFavoriteWebURL(Environment.GetFolderPath(Environment.SpecialFolder.Favorites));
            m_HistoryControl = new MyHistoryDraggableListControl();
            m_HistoryControl.bChangeToPortrait = true;
            // A Viewport3D has no height of its own: two rows of tiles on the 1850-wide strips
            // need about 800.
            m_FavoriteControl.Height = m_HistoryControl.Height = 800;
            StackPanel favoriteStack = new StackPanel();
            favoriteStack.Children.Add(m_FavoriteControl);
            favoriteStack.Children.Add(m_HistoryControl);
            gFavoriteArea.Children.Add(new Viewbox() { Child = favoriteStack, VerticalAlignment = VerticalAlignment.Top });
            SnapshotHelper.m_HistoryControl = m_HistoryControl;

            // A favourite added in the browser joins the favourites the URL box searches.
            m_AddToMyFavorite = new AddToMyFavorite();
            AddToMyFavorite.AddFavoritesForAutoComplete += m_FavoriteControl.AddFavoriteByBrowser;
            // A drop into a folder ends once the moved shortcut is written: the tiles drag again.
            AddToMyFavorite.AddFavoritesForAutoComplete += (url, title, sImageURL) => m_FavoriteControl.FavoriteGadget_DropActionOver();

            MyFavoriteDraggableListControl.LaunchWebBrowser += LaunchWebBrowser;
            MyHistoryDraggableListControl.LaunchWebBrowser += LaunchWebBrowser;
            MyFavoriteAutoCompleteControl2.LaunchWebBrowser += LaunchAutoCompleteURL;
            HistoryAutoCompleteControl2.LaunchWebBrowser += LaunchAutoCompleteURL;

            m_rdWebUIHandle.Checked += (d, e) => ChangeToNormalMode();
            m_rdFavUIHandle.Checked += (d, e) => ChangeToFavoriteMode();

            Loaded += new RoutedEventHandler(WPF_WebBrowser_Loaded);
            SizeChanged += (d, e) => SetTabItemUI();
            StateChanged += new EventHandler(WPF_WebBrowser_StateChanged);
            PreviewKeyDown += new System.Windows.Input.KeyEventHandler(WPF_WebBrowser_PreviewKeyDown);
            Closed += new EventHandler(WPF_WebBrowser_Closed);
        }

        private HostHelper NewHostHelper(Wpf.Controls.TabControl inTabs, System.Windows.Forms.Integration.WindowsFormsHost inHost, GridViewNum inGVNum, TabItem inAddItem) {
            HostHelper helper = new HostHelper(this, inTabs, inHost, m_Btn, inGVNum, inAddItem);
            helper.m_SmartlittlePanel = m_SmartlittlePanel;
            helper.bEnabletxtWebURLTextChange = true;
            helper.ChangeToFavoriteHandle += new HostHelper.ChangeToFavoriteDelegate(ShowFavorite);
            helper.ChangeToWebClipHandle += new HostHelper.ChangeToWebClipDelegate(WebClip);
            helper.ChangeToShowWebClipHandle += new HostHelper.ChangeToShowWebClipDelegate(ShowWebClip);
            return helper;
        }

        /// <summary>
        /// The tab controls select their first item only once laid out, and a new tab needs a
        /// selected item, so the home page opens here.
        /// </summary>
        void WPF_WebBrowser_Loaded(object sender, RoutedEventArgs e) {
            SetWindowBounds();

            m_AutoCompleteWindow = new AutoCompleteWindow();
            m_AutoCompleteWindow.Owner = this;
            m_AppendInterfaceControl = new WebBrowserAppendControl.MUISetting();
            m_AppendInterfaceControl.BeginSettingMUI();
            m_FavoriteControl.StartEditMyFavoriteButton.Content = WebBrowserAppendControl.MUISetting.m_MUIWordsHashTable["Edit"];
            m_FavoriteControl.StopEditMyFavoriteButton.Content = WebBrowserAppendControl.MUISetting.m_MUIWordsHashTable["Done"];

            m_FileDownloadWindow = new FileDownloadMainWindow();
            m_FileDownloadWindow.Show();
            m_FileDownloadWindow.MyVisible(false);

            SetTabItemUI();
            if (myTabControl.SelectedItem == null)
                myTabControl.SelectedIndex = 0;
            xHostHelperMain.AddHomePage();
        }

        private HostHelper CurrentHostHelper {
            get {
                switch (CurrentGridViewMode) {
                    case GridViewNum.Left:
                        return xHostHelperLeft;
                    case GridViewNum.Right:
                        return xHostHelperRight;
                    default:
                        return xHostHelperMain;
                }
            }
        }

        #region Favourites and web modes

        void ShowFavorite() {
            m_rdFavUIHandle.IsChecked = true;
        }

        /// <summary>
        /// The browser control would cover the favourites (a hosted window is always on top), so
        /// it is hidden while they show. The favourites live in the main area.
        /// </summary>
        private void ChangeToFavoriteMode() {
            if (bGridView)
                Btn_GV_Click(null, null);
            if (m_AutoCompleteWindow != null)
                m_AutoCompleteWindow.Opacity = 0.0;
            windowsFormsHost1.Visibility = Visibility.Collapsed;
            gFavoriteArea.Visibility = Visibility.Visible;
            Btn_Favorite.IsEnabled = false;
        }

        /// <summary>
        /// Back to the web view: checking the web toggle calls this again, which shows the current
        /// area's selected page.
        /// </summary>
        public void ChangeToNormalMode() {
            if (m_rdWebUIHandle.IsChecked != true) {
                m_rdWebUIHandle.IsChecked = true;
                return;
            }
            gFavoriteArea.Visibility = Visibility.Collapsed;
            windowsFormsHost1.Visibility = Visibility.Visible;
            Btn_Favorite.IsEnabled = true;
            CurrentHostHelper.SetCurrentTabBrowser();
        }

        /// <summary>
        /// A favourite or recent page opens in a new tab of the current area.
        /// </summary>
        void LaunchWebBrowser(string _WebURL) {
            if (string.IsNullOrEmpty(_WebURL))
                return;
            ChangeToNormalMode();
            CurrentHostHelper.Add_From_WebBrowser(_WebURL);
        }

        /// <summary>
        /// A suggestion under the URL box opens in the current tab.
        /// </summary>
        void LaunchAutoCompleteURL(string _WebURL) {
            if (string.IsNullOrEmpty(_WebURL))
                return;
            m_AutoCompleteWindow.Opacity = 0.0;
            ChangeToNormalMode();
            CurrentHostHelper.ChangeURL(_WebURL);
        }

        /// <summary>
        /// The web-clip crop window is not in this code base: the page stays in web mode.
        /// </summary>
        void WebClip(ref CWebBrowser inWebBrowser) {
        }

        /// <summary>
        /// The web-clip view is not in this code base: the page stays in web mode.
        /// </summary>
        void ShowWebClip() {
        }

        #endregion

        #region Grid view and dual screen

        /// <summary>
        /// Splits the current tab and the next one into the left and right areas, or brings every
        /// tab of both areas back to the main area. Only the single area can be split, and it
        /// needs two pages.
        /// </summary>
        public void Btn_GV_Click(object sender, RoutedEventArgs e) {
            if (bGridView) {
                windowsFormsHostLeft.Child = null;
                windowsFormsHostRight.Child = null;
                MoveTabs(xHostHelperLeft, xHostHelperMain);
                MoveTabs(xHostHelperRight, xHostHelperMain);
                bGridView = false;
                CurrentGridViewMode = GridViewNum.None;
            }
            else {
                if (CurrentGridViewMode != GridViewNum.None || m_rdWebUIHandle.IsChecked != true)
                    return;
                int iSelected = myTabControl.SelectedIndex;
                int iOther = iSelected + 1 < myTabControl.Items.Count && !(myTabControl.Items[iSelected + 1] as TabItem).bIsAddNewTab ? iSelected + 1 : iSelected - 1;
                if (iSelected < 0 || iOther < 0 || (myTabControl.Items[iSelected] as TabItem).bIsAddNewTab)
                    return;
                TabItem leftItem = myTabControl.Items[iSelected] as TabItem;
                TabItem rightItem = myTabControl.Items[iOther] as TabItem;

                windowsFormsHost1.Child = null;
                xHostHelperMain.bDisableSelectChangeEvent = true;
                xHostHelperMain.RemoveTabItem = leftItem;
                xHostHelperMain.RemoveTabItem = rightItem;
                SelectFirstTab(xHostHelperMain);
                xHostHelperMain.bDisableSelectChangeEvent = false;

                bGridView = true;
                SetTabItemUI();
                xHostHelperRight.AddTabItem = rightItem;
                xHostHelperLeft.AddTabItem = leftItem;
                CurrentGridViewMode = GridViewNum.Left;
            }
            SetTabItemUI();
            CurrentHostHelper.SetCurrentTabBrowser();
            xHostHelperMain.EnableShowGridViewButton();
        }

        /// <summary>
        /// Moves every real tab of one area into another; the tab that was selected there stays
        /// selected in the new area.
        /// </summary>
        private void MoveTabs(HostHelper inFrom, HostHelper inTo) {
            TabItem selected = inFrom.m_tabs.SelectedItem as TabItem;
            inFrom.bDisableSelectChangeEvent = true;
            for (int i = inFrom.m_tabs.Items.Count - 1; i >= 0; i--) {
                TabItem item = inFrom.m_tabs.Items[i] as TabItem;
                if (item == null || item.bIsAddNewTab || item == selected)
                    continue;
                inFrom.RemoveTabItem = item;
                inTo.AddTabItem = item;
            }
            if (selected != null && !selected.bIsAddNewTab) {
                inFrom.RemoveTabItem = selected;
                inTo.AddTabItem = selected;
            }
            inFrom.bDisableSelectChangeEvent = false;
        }

        private void SelectFirstTab(HostHelper inHelper) {
            if (inHelper.m_tabs.Items.Count > 0) {
                inHelper.m_tabs.tmpSelectItem = inHelper.m_tabs.Items[0] as TabItem;
                inHelper.m_tabs.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Lays the areas out for the single or split view. In the split view the current area's
        /// tabs are shown full and the other's dimmed.
        /// </summary>
        public void SetTabItemUI() {
            gFakeLayout.RowDefinitions[1].Height = bGridView ? new GridLength(0) : new GridLength(1, GridUnitType.Star);
            gFakeLayout.RowDefinitions[3].Height = bGridView ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
            TabDock.Visibility = bGridView ? Visibility.Collapsed : Visibility.Visible;
            TabDock1.Visibility = TabDock2.Visibility = bGridView ? Visibility.Visible : Visibility.Collapsed;
            TabDock1.Width = TabDock2.Width = Math.Max(0, gFakeLayout.ActualWidth / 2);
            myTabControl1.Opacity = (CurrentGridViewMode == GridViewNum.Right) ? 0.6 : 1.0;
            myTabControl2.Opacity = (CurrentGridViewMode == GridViewNum.Left) ? 0.6 : 1.0;
        }

        /// <summary>
        /// Set by HostHelper's Move command: true spreads the main area over both screens, false
        /// brings it back to the primary screen.
        /// </summary>
        public bool bChangeToDualScreen {
            get { return m_bChangeToDualScreen; }
            set {
                m_bChangeToDualScreen = value;
                if (value && bGridView)
                    Btn_GV_Click(null, null);
                WM_Win32.bDualScreenMode = value;
                bLastTimeIsDualScreen = value;
                xHostHelperMain.m_GridViewMode = value ? GridViewNum.DualScreen : GridViewNum.None;
                CurrentGridViewMode = xHostHelperMain.m_GridViewMode;
                Btn_GV.IsEnabled = !value;
                SetWindowBounds();
            }
        }

        private void SetWindowBounds() {
            Rect bounds = SystemParameters.WorkArea;
            if (WM_Win32.bDualScreenMode)
                bounds = new Rect(SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop, SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);
            this.WindowState = WindowState.Normal;
            this.Left = bounds.Left;
            this.Top = bounds.Top;
            this.Width = bounds.Width;
            this.Height = bounds.Height;
        }

        #endregion

        /// <summary>
        /// While the page itself has no keyboard focus, the arrow and page keys scroll the current
        /// area's page: an arrow by 100 pixels, a page key by the page's height.
        /// </summary>
        void WPF_WebBrowser_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            if (txtWebControl.txtWebURL.IsKeyboardFocusWithin)
                return;

            int iOffset = 100;
            WBCMD.WBCMDenum cmd;
            switch (e.Key) {
                case System.Windows.Input.Key.Up: cmd = WBCMD.WBCMDenum.CMD_Browser_ScrollUp; break;
                case System.Windows.Input.Key.Down: cmd = WBCMD.WBCMDenum.CMD_Browser_ScrollDown; break;
                case System.Windows.Input.Key.Left: cmd = WBCMD.WBCMDenum.CMD_Browser_ScrollLeft; break;
                case System.Windows.Input.Key.Right: cmd = WBCMD.WBCMDenum.CMD_Browser_ScrollRight; break;
                case System.Windows.Input.Key.PageUp: cmd = WBCMD.WBCMDenum.CMD_Browser_ScrollUp; iOffset = (int)CurrentHostHelper._FormsHost.ActualHeight; break;
                case System.Windows.Input.Key.PageDown: cmd = WBCMD.WBCMDenum.CMD_Browser_ScrollDown; iOffset = (int)CurrentHostHelper._FormsHost.ActualHeight; break;
                default: return;
            }
            e.Handled = true;
            CurrentHostHelper.DoWebBrowserFunction(cmd, iOffset);
        }

        #region Add favourite, downloads, minimize and close

        /// <summary>
        /// HostHelper shows the add-favourite dialog transparent; it is placed over the primary
        /// screen, above a shade that covers this window (the browser control can't be drawn
        /// over), and then made visible.
        /// </summary>
        public void ChangeAddFavoriteLocation() {
            if (m_AddMyFavoriteWindow == null)
                return;

            if (m_FakeAddFavoriteWindow == null) {
                m_FakeAddFavoriteWindow = new FakeAddFavoriteWindow();
                m_FakeAddFavoriteWindow.WindowStyle = WindowStyle.None;
                m_FakeAddFavoriteWindow.AllowsTransparency = true;
                m_FakeAddFavoriteWindow.ResizeMode = ResizeMode.NoResize;
                m_FakeAddFavoriteWindow.ShowInTaskbar = false;
                m_FakeAddFavoriteWindow.Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0));
                m_FakeAddFavoriteWindow.Left = this.Left;
                m_FakeAddFavoriteWindow.Top = this.Top;
                m_FakeAddFavoriteWindow.Width = this.ActualWidth;
                m_FakeAddFavoriteWindow.Height = this.ActualHeight;
                m_FakeAddFavoriteWindow.Owner = this;
                m_FakeAddFavoriteWindow.Show();
                m_AddMyFavoriteWindow.Owner = m_FakeAddFavoriteWindow;
            }

            m_AddMyFavoriteWindow.Left = 0;
            m_AddMyFavoriteWindow.Top = 0;
            m_AddMyFavoriteWindow.Opacity = 1;
            m_AddMyFavoriteWindow.Activate();
            m_AddMyFavoriteWindow.FocusTextBox();
        }

        /// <summary>
        /// A file a page leads to is downloaded in the strip at the bottom of the screen.
        /// </summary>
        public void AddDownload(string inURL) {
            if (m_FileDownloadWindow == null)
                return;
            m_FileDownloadWindow.AddItem(inURL);
            m_FileDownloadWindow.MyVisible(true);
        }

        /// <summary>
        /// The suggestions and the download strip go with the window.
        /// </summary>
        public void CheckMinimize() {
            if (m_AutoCompleteWindow != null)
                m_AutoCompleteWindow.Opacity = 0.0;
            if (m_FileDownloadWindow != null)
                m_FileDownloadWindow.MyVisible(false);
        }

        void WPF_WebBrowser_StateChanged(object sender, EventArgs e) {
            if (this.WindowState != WindowState.Minimized && m_FileDownloadWindow != null)
                m_FileDownloadWindow.MyVisible(true);
        }

        public void CloseFunction() {
            this.Close();
        }

        /// <summary>
        /// The download strip is a Windows Forms window, which the application does not close by
        /// itself.
        /// </summary>
        void WPF_WebBrowser_Closed(object sender, EventArgs e) {
            if (m_FileDownloadWindow != null) {
                m_FileDownloadWindow.bClose = true;
                m_FileDownloadWindow.Close();
                m_FileDownloadWindow = null;
            }
        }

        /// <summary>
        /// The picture of the window that the ring shows for the browser, saved as it closes.
        /// </summary>
        public static string sRingSnapshotPath = WM_WINDOWNAME.APPDATA + "TouchBrowserSnapshot.jpg";

        public void SnapshotWindowForRing() {
            try {
                Point startPoint = this.PointToScreen(new Point(0, 0));
                Matrix toDevice = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
                int width = (int)(this.ActualWidth * toDevice.M11);
                int height = (int)(this.ActualHeight * toDevice.M22);
                Directory.CreateDirectory(Path.GetDirectoryName(sRingSnapshotPath));
                SharedUtilities.ImageHelper.CaptureSaveScreenImage(sRingSnapshotPath, startPoint, width, height, SharedUtilities.ImageHelper.EncoderType.Jpeg);
            }
            catch {
                // Closing goes on without a picture.
            }
        }

        #endregion
    }
}
