/*
 * Manages one tab strip of a tabbed web browser window: it creates, selects and closes tabs that
 * each hold a CWebBrowser, and puts the selected tab's browser into a WindowsFormsHost. The owning
 * WPF_WebBrowser exposes three such helpers (xHostHelperMain, xHostHelperLeft, xHostHelperRight).
 * Many handlers act only when this helper's m_GridViewMode equals the window's
 * CurrentGridViewMode, so a command reaches just the strip in view. All UI event wiring is
 * switched on and off together through the bEnabletxtWebURLTextChange setter, while each tab item
 * wires itself when Loaded and unwires when Unloaded. Selection runs through the tab control's
 * tmpSelectItem: code sets it before changing SelectedItem, and tabs_SelectionChanged reverts a
 * change that doesn't match it. Timers debounce URL typing into an autocomplete window and delay
 * page snapshots, and text selected in a page can go to a pop-up smart panel for search,
 * translation or copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Input; // Contains UI events
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Threading;
using WPF_WebBrowserProject;
using Wpf.Controls;
using cswpf;
using System.Reflection;
using WebBrowserAppendControl;
using DraggableListGadgetControl;
using SmartPanel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms.Integration;

using System.Web;
using cswpf.WM;

using System.Runtime.Serialization;          // for Serialization (needed for jSon)
using System.Runtime.Serialization.Json;     // for Json (to be seperate and stand alone)
using SnapShot;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Timers;

using TabControl = Wpf.Controls.TabControl;
using TabItem = Wpf.Controls.TabItem;
using WebBrowserReadyState = System.Windows.Forms.WebBrowserReadyState;


namespace PrireTro
{
    public class HostHelper
    {
        

        /// <summary>
        /// Static, so every HostHelper shares one debounce timer. Its Tick handler is attached
        /// once, to the instance that first creates it in SetAutoCompleteTextChange; after that,
        /// each keystroke only stops and restarts the timer.
        /// </summary>
        public static DispatcherTimer m_AutoCompleteTextChangeTimer = null;
        public const int iMaxItemCount = 12;

        /// <summary>
        /// Named mutex that Add creates lazily, and waits on, when WM_Win32.bIsSR is set. It is
        /// static, so all helpers in the process share it. Its name is built from the current user
        /// name with a Global prefix, so other processes under the same user that open the same
        /// name also take turns adding tabs. Add releases it on each of its return paths.
        /// </summary>
        public static Mutex m_AddItemMutex;
        
        /// <summary>
        /// Delayed snapshot timer with a 5-second interval. SetCurrentTabBrowser restarts it on
        /// every tab switch, and its tick stops it and snapshots whichever tab is selected by then.
        /// A burst of quick switches therefore yields one snapshot of the tab the user settles on.
        /// </summary>
        private DispatcherTimer m_CheckSnapshpotTimer;

        public TabControl m_tabs;
        public WindowsFormsHost _FormsHost;
        public BtnClass m_Btn;
        public WPF_WebBrowser m_WPF_WebBrowser;
        public Grid m_HostGrid;
        public Grid m_gTabHost;

        public LittlePanel m_SmartlittlePanel;
        public Window1 m_SmartPanel;

        /// <summary>
        /// The trailing add-new-tab item (bIsAddNewTab). Add, AddTabItem and the selection handlers
        /// expect it to stay the last item and insert real tabs just before it.
        /// </summary>
        public TabItem m_AddItem;

        public delegate void ChangeToFavoriteDelegate();
        public event ChangeToFavoriteDelegate ChangeToFavoriteHandle;

        public delegate void ChangeToWebClipDelegate(ref CWebBrowser inWebBrowser);
        public event ChangeToWebClipDelegate ChangeToWebClipHandle;
        public delegate void ChangeToShowWebClipDelegate();
        public event ChangeToShowWebClipDelegate ChangeToShowWebClipHandle;

        public delegate void ChangeToMapDelegate();
       
        /// <summary>
        /// Only _TabID is used here. It records the tab last applied by tabs_SelectionChanged or
        /// tabs_TabItemClosed, so that selecting the same tab again is ignored.
        /// </summary>
        public CWebBrowserTag xCurrentBrowseInfo = new CWebBrowserTag();
        /// <summary>
        /// The view this strip belongs to. BtnEvent, DoWebBrowserFunction, UpdateInfoEvent,
        /// DoSearch, DoTranslate and the key handler compare it with the window's
        /// CurrentGridViewMode and return when they differ, so only the active strip responds.
        /// </summary>
        public GridViewNum m_GridViewMode = GridViewNum.None;
        String helpFilePath;

        /// <summary>
        /// Tab ID that UpdateInfoEvent queues for m_SnapshotTimer_Tick. The tick passes it to
        /// SnapshotHelper.UpdateCurrentWeb and then empties it.
        /// </summary>
        private string SnapShotWebID = "";
        /// <summary>
        /// Set on mouse-down over the add-new-tab item and checked on mouse-up, so a tab is added
        /// only when both halves of the click land on that item.
        /// </summary>
        bool bAddNewTabMouseDown = false;

        /// <summary>
        /// Makes the clip-as-home start-up path run once per helper. The first AddHomePage in None
        /// or DualScreen mode sets bReadyToShowClipMode, and later calls don't set it again.
        /// </summary>
        bool bFirstAddHomePage = false;
        /// <summary>
        /// One-shot flag. While it is true, the next SetCurrentTabBrowser that would swap a
        /// different browser into the host clears the flag instead of swapping, so the current host
        /// content stays.
        /// </summary>
        public bool bReadyToShowClipMode = false;

        /// <summary>
        /// Search and translation URL prefixes. DoSmartPanelCommand appends the selected text to
        /// one of them, lowercased and URL-encoded, and opens the result in a new tab.
        /// </summary>
        string sSearchBingURL = "http://www.bing.com/search?q=";
        string sTranslateURL = "http://www.microsofttranslator.com/default.aspx?ref=TThis&from=auto&to=auto&text=";
        /// <summary>
        /// Text selected in a page, captured when the context menu or pop-up is raised.
        /// DoSmartPanelCommand ignores an empty value, and Search, Translate and Copy reset it to
        /// empty after use.
        /// </summary>
        string sSmartPanelSelectString = "";
        /// <summary>
        /// When true, tabs_SelectionChanged returns at once, so callers can change SelectedItem
        /// without its redirect logic running.
        /// </summary>
        public bool bDisableSelectChangeEvent = false;

        public HostHelper()
        {
        }

        /// <summary>
        /// Stores the collaborators and adopts the tab control, but wires no events. Callers set
        /// bEnabletxtWebURLTextChange to true to connect the URL box, tab control, add item and
        /// buttons. m_tabs is still null here, so InitTabContorl only assigns inTabs.
        /// </summary>
        public HostHelper(WPF_WebBrowser inWPF_WebBrowser, TabControl inTabs, WindowsFormsHost inHost, BtnClass inBtnClass, GridViewNum inGVNum, TabItem inAddItem)
        {
            m_AddItem = inAddItem;
            m_GridViewMode = inGVNum;
            m_Btn = inBtnClass;
            m_WPF_WebBrowser = inWPF_WebBrowser;
            InitTabContorl(inTabs);
            _FormsHost = inHost;

            // Configures the shared unhandled-exception logger under this log name and turns it
            // on.
            UnHandleExceptionLog.myUnHandleExceptionLog.LogName = "GVCHClass";
            UnHandleExceptionLog.myUnHandleExceptionLog.bEnable = true;

            if (m_CheckSnapshpotTimer == null)
            {
                m_CheckSnapshpotTimer = new DispatcherTimer();
                m_CheckSnapshpotTimer.IsEnabled = false;
                m_CheckSnapshpotTimer.Interval = new TimeSpan(0, 0, 5);
                m_CheckSnapshpotTimer.Stop();
                // Setting IsEnabled to true after the interval starts the timer. The first
                // snapshot check therefore runs 5 seconds after construction, even before any tab
                // switch.
                m_CheckSnapshpotTimer.IsEnabled = true;

                m_CheckSnapshpotTimer.Tick += new EventHandler(m_CheckSnapshpotTimer_Tick);
            }


            
        }

        /// <summary>
        /// Only edits made while the URL box has keyboard focus count as typing. They switch the
        /// button strip to Go and start the autocomplete debounce. Text that code writes while
        /// focus is elsewhere changes neither.
        /// </summary>
        void txtWebURL_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (m_WPF_WebBrowser != null &&
                m_WPF_WebBrowser.txtWebControl != null &&
                m_WPF_WebBrowser.txtWebControl.txtWebURL.IsKeyboardFocusWithin)
            {
                m_WPF_WebBrowser.txtWebControl.Btn_Go.Visibility = System.Windows.Visibility.Visible;
                m_WPF_WebBrowser.txtWebControl.Btn_Refresh.Visibility = System.Windows.Visibility.Hidden;
                m_WPF_WebBrowser.txtWebControl.Btn_Stop.Visibility = System.Windows.Visibility.Hidden ;

                SetAutoCompleteTextChange();
            }
        }

        /// <summary>
        /// Each call stops and restarts the 300 ms timer, so EnterAutoCompleteText runs only after
        /// typing pauses for 300 ms. Typing "abc" quickly gives one lookup for "abc", not three.
        /// </summary>
        private void SetAutoCompleteTextChange()
        {
            if (m_AutoCompleteTextChangeTimer == null)
            {
                m_AutoCompleteTextChangeTimer = new DispatcherTimer();
                m_AutoCompleteTextChangeTimer.Tick += new EventHandler(m_AutoCompleteTextChangeTimer_Tick);
                m_AutoCompleteTextChangeTimer.Interval = new TimeSpan(0, 0, 0, 0, 300);
            }

            m_AutoCompleteTextChangeTimer.Stop();
            m_AutoCompleteTextChangeTimer.Start();
        }

        void m_AutoCompleteTextChangeTimer_Tick(object sender, EventArgs e)
        {
            // The lookup runs first and the timer stops afterwards, so each pause gives one lookup
            // rather than one every 300 ms.
            EnterAutoCompleteText();
            m_AutoCompleteTextChangeTimer.Stop();
        }

        void EnterAutoCompleteText()
        {
            // An empty box, or the internal "about:Tabs" page, hides the window by setting Opacity
            // to 0 instead of closing it. Any other text is handed to the window, which stays
            // transparent unless bHadSearchItem reports a match.
            if (!m_WPF_WebBrowser.txtWebControl.txtWebURL.Text.Equals("") && !m_WPF_WebBrowser.txtWebControl.txtWebURL.Text.Equals("about:Tabs"))
            {
                m_WPF_WebBrowser.m_AutoCompleteWindow.Opacity = 1.0;
                m_WPF_WebBrowser.m_AutoCompleteWindow.setTxtWebURL(m_WPF_WebBrowser.txtWebControl.txtWebURL.Text);
                if (!m_WPF_WebBrowser.m_AutoCompleteWindow.bHadSearchItem())
                {
                    m_WPF_WebBrowser.m_AutoCompleteWindow.Opacity = 0.0;
                    return;
                }
                try
                {
                    m_WPF_WebBrowser.m_AutoCompleteWindow.Show();
                }
                catch
                {
                    // If Show throws, for example because the window was already closed (WPF won't
                    // show a closed window again), a new AutoCompleteWindow is built. It is owned
                    // by the browser window, gets its word list and the current text, and is shown
                    // fully opaque.
                    m_WPF_WebBrowser.m_AutoCompleteWindow = new AutoCompleteWindow();
                    m_WPF_WebBrowser.m_AutoCompleteWindow.Owner = m_WPF_WebBrowser;
                    m_WPF_WebBrowser.m_AppendInterfaceControl.AddAutoCompleteWords();
                    m_WPF_WebBrowser.m_AutoCompleteWindow.setTxtWebURL(m_WPF_WebBrowser.txtWebControl.txtWebURL.Text);
                    m_WPF_WebBrowser.m_AutoCompleteWindow.Show();
                    m_WPF_WebBrowser.m_AutoCompleteWindow.Opacity = 1.0;
                }
            }
            else
            {
                m_WPF_WebBrowser.m_AutoCompleteWindow.Opacity = 0.0;
            }
        }

        /// <summary>
        /// Looks for a help page beside the running assembly and opens it in a new tab. Chinese
        /// cultures use the full culture name so that regional variants stay apart; other cultures
        /// use the two-letter code. zh-TW gives HelpFile-zh-TW.htm, and fr-FR gives
        /// HelpFile-fr.htm. A missing file falls back to HelpFile-En.htm, and if that is missing
        /// too, nothing opens.
        /// </summary>
        public void HelpFileFunction()
        {
            string ModulePath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            FileSystemInfo fileInfo = new FileInfo(ModulePath);
            // Keeps the directory part of the assembly path, everything before the last backslash.
            string PathName = fileInfo.FullName.Substring(0, fileInfo.FullName.LastIndexOf('\\'));

            System.Globalization.CultureInfo UiCulture = SharedUtilities.MUISetting.GetUICulture();

            if (UiCulture.TwoLetterISOLanguageName == "zh")
            {
                helpFilePath = PathName + "\\HelpFiles\\HelpFile-" + UiCulture.Name + ".htm";
            }
            else
            {
                helpFilePath = PathName + "\\HelpFiles\\HelpFile-" + UiCulture.TwoLetterISOLanguageName + ".htm";
            }

            if (!File.Exists(helpFilePath))
            {
                helpFilePath = PathName + "\\HelpFiles\\HelpFile-En.htm";
            }

            if (File.Exists(helpFilePath))
            {
                Add_From_WebBrowser(helpFilePath);
            }

        }

        /// <summary>
        /// Central handler for toolbar commands, which reach it through m_Btn.DoBtnEvent. The guard
        /// lets a strip act when it is the current view, and lets every strip act while the window
        /// is in DualScreen mode. Navigation commands are forwarded to DoWebBrowserFunction, whose
        /// own view check has no DualScreen exception.
        /// </summary>
        public void BtnEvent(WBCMD.WBCMDenum inBtnEnum, System.Windows.RoutedEventArgs e)
        {
            if (m_WPF_WebBrowser == null)
                return;

            if (m_GridViewMode != m_WPF_WebBrowser.CurrentGridViewMode && m_WPF_WebBrowser.CurrentGridViewMode != GridViewNum.DualScreen)
                return;

            switch (inBtnEnum)
            {
                // Close runs in this order: stop the snapshot timer so no tick fires during
                // teardown, take a final ring snapshot (only from the strip that is current),
                // detach the browsers from both hosts, stop every tab's browser, close the
                // temporary window, then call CloseFunction.
                case WBCMD.WBCMDenum.CMD_Browser_Close: // Close Touch Browser
                    if (Application.Current == null || m_WPF_WebBrowser == null)
                        return;

                    if (m_CheckSnapshpotTimer != null)
                    {
                        m_CheckSnapshpotTimer.Stop();
                    }

                    if (m_WPF_WebBrowser != null && m_WPF_WebBrowser.CurrentGridViewMode == this.m_GridViewMode)
                        m_WPF_WebBrowser.SnapshotWindowForRing();

                    // To prevent Getting WM_SIZE message later when browser is closed.
                    _FormsHost.Child = null;
                    m_WPF_WebBrowser.windowsFormsHost1.Child = null;
                    // Each tab's browser is told to stop loading. Items without a browser are
                    // skipped.
                    for (int i = 0; i < m_tabs.Items.Count; i++)
                    {
                        if ((m_tabs.Items[i] as TabItem)._CWebBrowser != null)
                            (m_tabs.Items[i] as TabItem)._CWebBrowser.Stop();
                    }

                    // The temporary window is closed only when bCheckWindowTitleIs matches this
                    // window's title and that window exists.
                    if (WPFStaticFunction.bCheckWindowTitleIs(m_WPF_WebBrowser, WPFStaticFunction.ProjectEnum.Alririo_RevoBrowser_) && WPFStaticFunction.tmpWindow != null)
                        WPFStaticFunction.tmpWindow.Close();

                    m_WPF_WebBrowser.CloseFunction();
                    break;

                case WBCMD.WBCMDenum.CMD_Browser_Min: // Minimize Touch Browser
                    if (m_WPF_WebBrowser != null)
                    {
                        m_WPF_WebBrowser.CheckMinimize();
                        m_WPF_WebBrowser.WindowState = WindowState.Minimized;
                    }

                    break;

                case WBCMD.WBCMDenum.CMD_Browser_Fav: // Change to Favorite Mode
                    if (this.ChangeToFavoriteHandle != null)
                    {
                        this.ChangeToFavoriteHandle();
                    }
                    break;

                case WBCMD.WBCMDenum.CMD_Browser_HOME: // Change to Web Mode
                    // With clip-as-home enabled, Home shows the clip view. Otherwise the window
                    // returns to normal mode and the selected tab runs CMD_Browser_HOME.
                    if (WM_Win32.bEnableSetClipAsHomePage)
                    {
                        m_WPF_WebBrowser.ChangeToShowWebClipHandle();
                    }
                    else
                    {
                        m_WPF_WebBrowser.ChangeToNormalMode();
                        DoWebBrowserFunction(inBtnEnum);
                    }
                     break;

                case WBCMD.WBCMDenum.CMD_Browser_AddFavorite: // Add URL to Favorite

                    AddToFavorite();
                 
                    break;

                case WBCMD.WBCMDenum.CMD_Browser_AddClip: 
                    // Add URL to Display by Grid View
                    if (Application.Current != null && m_WPF_WebBrowser != null)
                    {
                        // Errors from ClipFunction are swallowed, so a failed clip doesn't escape
                        // the button handler.
                        try
                        {
                            ClipFunction();
                        }
                        catch
                        {
                        }
                    }
                    break;

                case WBCMD.WBCMDenum.CMD_Browser_AddMap: // Show WebClip
                    if (this.ChangeToShowWebClipHandle != null)
                    {
                         this.ChangeToShowWebClipHandle();
                    }
                    break;

                case WBCMD.WBCMDenum.CMD_Browser_Help: // Show Help file
                    if (Application.Current != null && m_WPF_WebBrowser != null)
                    {
                        HelpFileFunction();
                    }
                    break;

                case WBCMD.WBCMDenum.CMD_Browser_Move:
                    // Move acts only under WM_Win32.bIsSR. Non-null event args clear
                    // bNeedChangeToDualScreenMode. In dual-screen mode the pending switch flag is
                    // cleared. In single-screen mode the last-dual flag is cleared, the keyboard
                    // is hidden and a switch to dual screen is requested.
                    if (m_WPF_WebBrowser != null && WM_Win32.bIsSR)
                    {
                        //if it's a single to double
                        if (e != null)
                        {
                            //no rotation effected
                            m_WPF_WebBrowser.bNeedChangeToDualScreenMode = false;

                        }
                        if (WM_Win32.bDualScreenMode)
                        {
                            m_WPF_WebBrowser.bChangeToDualScreen = false;
                        }
                        else
                        {
                            m_WPF_WebBrowser.bLastTimeIsDualScreen = false;
                            // Single screen mode, hide the keyboard
                            SRMessageHelper.SendMessageSR(SRMessageEnum.SRHideKeyboard);
                            m_WPF_WebBrowser.bChangeToDualScreen = true;
                        }

                    }
                    break;

                case WBCMD.WBCMDenum.CMD_Browser_Back:
                case WBCMD.WBCMDenum.CMD_Browser_Forward:
                case WBCMD.WBCMDenum.CMD_Browser_Go:
                case WBCMD.WBCMDenum.CMD_Browser_Refresh:
                case WBCMD.WBCMDenum.CMD_Browser_Stop:
                case WBCMD.WBCMDenum.CMD_Browser_DoubleScreen:
                case WBCMD.WBCMDenum.CMD_Browser_TxtURL_Leave:
                case WBCMD.WBCMDenum.CMD_Browse_txtTabSearch:
                case WBCMD.WBCMDenum.CMD_Browse_BtnSelctAll:
                case WBCMD.WBCMDenum.CMD_Browse_BtnCancel:
                    // These commands all act on the selected tab's browser through
                    // DoWebBrowserFunction.
                    DoWebBrowserFunction(inBtnEnum);
                    break;
            }
        }

        /// <summary>
        /// Leaves grid view first by calling the grid-view button handler with null arguments. It
        /// then hands the selected tab's browser, by reference, to ChangeToWebClipHandle
        /// subscribers. With no subscriber, or no browser in the selected tab, nothing more
        /// happens.
        /// </summary>
        public void ClipFunction()
        {
            if (m_WPF_WebBrowser.CurrentGridViewMode != GridViewNum.None)
            {
                m_WPF_WebBrowser.Btn_GV_Click(null, null);
            }

            if (this.ChangeToWebClipHandle != null)
            {
                TabItem tmp_item = (m_tabs.SelectedItem as TabItem);
                if (tmp_item != null && tmp_item._CWebBrowser != null)
                {
                    this.ChangeToWebClipHandle(ref tmp_item._CWebBrowser);
                }
            }

        }

        /// <summary>
        /// Opens one add-favorite window for the selected page. It needs a main window and a
        /// selected tab whose browser has a document. A non-null m_AddMyFavoriteWindow means a
        /// window is already open, so the call returns; the Closing handler clears that field
        /// again.
        /// </summary>
        public void AddToFavorite()
        {
            if (Application.Current == null || 
                Application.Current.MainWindow == null ||
                m_WPF_WebBrowser == null)
                return;

            if (m_WPF_WebBrowser == null ||
                !(m_tabs.SelectedItem is TabItem) ||
                (m_tabs.SelectedItem as TabItem)._CWebBrowser == null ||
                (m_tabs.SelectedItem as TabItem)._CWebBrowser.Document == null)
            {
                return;
            }

            try
            {
                if (m_WPF_WebBrowser.m_AddMyFavoriteWindow != null)
                    return;

                m_WPF_WebBrowser.m_AddMyFavoriteWindow = new AddMyFavoriteWindow2(System.Windows.SystemParameters.PrimaryScreenWidth, System.Windows.SystemParameters.PrimaryScreenHeight);
                m_WPF_WebBrowser.m_AddMyFavoriteWindow.Closing += new System.ComponentModel.CancelEventHandler(m_AddMyFavoriteWindow_Closing);

                string sImageURL = (m_tabs.SelectedItem as TabItem)._CWebBrowser.CTag.sImageURL;

                // BW_URL is refreshed from the browser's current Url when the two differ, so the
                // favorite records the page actually shown rather than stale URL text.
                if (m_tabs.SelectedItem is TabItem &&
                    (m_tabs.SelectedItem as TabItem)._CWebBrowser != null &&
                    (m_tabs.SelectedItem as TabItem)._CWebBrowser.Url != null &&
                    ((m_tabs.SelectedItem as TabItem)._CWebBrowser.Url.OriginalString != m_Btn.BW_URL))
                {
                    m_Btn.BW_URL = (m_tabs.SelectedItem as TabItem)._CWebBrowser.Url.OriginalString;
                }
                // Add Favorite Setting
                m_WPF_WebBrowser.m_AddMyFavoriteWindow.SetFavoritesInfo(m_Btn.BW_URL, (m_tabs.SelectedItem as TabItem)._CWebBrowser.GetTitle, sImageURL);
                // The window is owned by the browser window. It is made transparent, then shown,
                // activated and focused, and ChangeAddFavoriteLocation is called last. Any
                // exception in this sequence is swallowed.
                m_WPF_WebBrowser.m_AddMyFavoriteWindow.Owner = m_WPF_WebBrowser;
               

                // Pop OSK
                m_WPF_WebBrowser.m_AppendInterfaceControl.AddFavoriteWords();
                // Show Win1 and it's owner
                m_WPF_WebBrowser.m_AddMyFavoriteWindow.Opacity = 0;
                m_WPF_WebBrowser.m_AddMyFavoriteWindow.Show();
                m_WPF_WebBrowser.m_AddMyFavoriteWindow.Activate();
                m_WPF_WebBrowser.m_AddMyFavoriteWindow.FocusTextBox();
                // Window relocate
                m_WPF_WebBrowser.ChangeAddFavoriteLocation();
            }
            catch { }
        }

        /// <summary>
        /// Unsubscribes itself and clears m_AddMyFavoriteWindow, so AddToFavorite can open a new
        /// window next time. A companion m_FakeAddFavoriteWindow, if present, is closed together
        /// with it.
        /// </summary>
        void m_AddMyFavoriteWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (m_WPF_WebBrowser != null)
            {
                m_WPF_WebBrowser.m_AddMyFavoriteWindow.Closing -= new System.ComponentModel.CancelEventHandler(m_AddMyFavoriteWindow_Closing);
                // When Add Favorit Window close, set m_AddMyFavoriteWindow to null
                m_WPF_WebBrowser.m_AddMyFavoriteWindow = null;
                if (m_WPF_WebBrowser.m_FakeAddFavoriteWindow != null)
                {
                    m_WPF_WebBrowser.m_FakeAddFavoriteWindow.Close();
                    m_WPF_WebBrowser.m_FakeAddFavoriteWindow = null;
                }
            }
        }

        public void Show()
        {
            if (m_HostGrid != null)
            {
                m_HostGrid.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Show and Hide only toggle m_HostGrid, and do nothing while it is null. Hidden keeps the
        /// grid's layout space, unlike Collapsed.
        /// </summary>
        public void Hide()
        {
            if (m_HostGrid != null)
            {
                m_HostGrid.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Only unsubscribes this helper's tab-control handlers; the bEnabletxtWebURLTextChange
        /// setter does the subscribing. Removing a handler that isn't attached does nothing, so
        /// this is safe to call on a fresh control.
        /// </summary>
        private void InitTabContorl()
        {
            if (m_tabs != null)
            {
                m_tabs.SelectionChanged -= new SelectionChangedEventHandler(tabs_SelectionChanged);
                m_tabs.TabItemClosed -= new EventHandler<TabItemEventArgs>(tabs_TabItemClosed);

                m_tabs.NewTabItem -= new EventHandler<NewTabItemEventArgs>(tabs_NewTabItem);
            }




        }



        /// <summary>
        /// When mouse-down also landed on the add item, this strip becomes the window's current
        /// view, so that SetTabItemUI sizes for it. A home-page tab is then added. The press flag
        /// is reset after every release, whether or not a tab was added.
        /// </summary>
        void AddTab_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (bAddNewTabMouseDown == true)
            {
                if (Application.Current == null && Application.Current.MainWindow == null)
                    return;

                if (this !=null)
                {
                    if (m_WPF_WebBrowser != null)
                    {
                        m_WPF_WebBrowser.CurrentGridViewMode = m_GridViewMode;
                        m_WPF_WebBrowser.SetTabItemUI();
                    }
                    AddHomePage();
                    m_tabs.bEnableNewNextTabItem = true;
                }
            }

            bAddNewTabMouseDown = false;
        }

      

        void AddTab_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            bAddNewTabMouseDown = true;
        }

        /// <summary>
        /// Before a tab closes, its snapshot is removed by TabID and its handlers are unwired.
        /// Errors while unwiring are swallowed so the close still goes ahead.
        /// </summary>
        void tabs_TabItemClosing(object sender, TabItemCancelEventArgs e)
        {
            TabItem tmpItem = sender as TabItem;
            if (tmpItem != null)
            {
                SnapshotHelper.Remove(tmpItem.TabID);
                try
                {
                    RemoveEvent(sender as TabItem);
                }
                catch { }
            }
        }

     
        /// <summary>
        /// Wires a loaded tab to the helper whose tab control is its parent, which may be another
        /// strip if the item moved there; items parented elsewhere get nothing. Each -= before +=
        /// keeps a single subscription when a tab loads again. Loaded is removed here and re-added
        /// by RemoveEvent, so items cycle Loaded→AddEvent, Unloaded→RemoveEvent.
        /// </summary>
        void AddEvent(TabItem _TabItem)
        {
            try
            {
                if (_TabItem != null)
                {
                    HostHelper tmpHelper = null;
                    if (_TabItem.Parent == m_WPF_WebBrowser.xHostHelperLeft.m_tabs) // Left Browser
                    {
                        tmpHelper = m_WPF_WebBrowser.xHostHelperLeft;
                    }
                    else if (_TabItem.Parent == m_WPF_WebBrowser.xHostHelperRight.m_tabs) // Right Browser
                    {
                        tmpHelper = m_WPF_WebBrowser.xHostHelperRight;
                    }
                    else if (_TabItem.Parent == m_WPF_WebBrowser.xHostHelperMain.m_tabs) // Main Browser
                    {
                        tmpHelper = m_WPF_WebBrowser.xHostHelperMain;
                    }

                    if (tmpHelper == null)
                        return;

                    // Tag records which strip's tab control now owns the item.
                    _TabItem.Tag = tmpHelper.m_tabs;
                    _TabItem.Loaded -= new RoutedEventHandler(tmpItem_Loaded);
                    _TabItem.UpdateInfoEvent -= new UpdateDelegate(tmpHelper.UpdateInfoEvent);
                    _TabItem.SelectTab -= new RoutedEventHandler(tmpHelper.tmpItem_SelectTab);
                    _TabItem.Unloaded += new RoutedEventHandler(tmpHelper.tmpItem_Unloaded);
                    _TabItem.UpdateInfoEvent += new UpdateDelegate(tmpHelper.UpdateInfoEvent);
                    _TabItem.SelectTab += new RoutedEventHandler(tmpHelper.tmpItem_SelectTab);

                    // Tab-level Drop and DragEnter are removed, so drops are handled only by the
                    // tab control's handlers, which bEnabletxtWebURLTextChange attaches.
                    _TabItem.Drop -= Drop;
                    _TabItem.DragEnter -= DragEnter;

                    // Add Original Translate && Search event
                    try
                    {
                        // Translate, Search and the page context menu of the tab's browser are
                        // routed to the owning helper, so selected-text actions open tabs in the
                        // strip that holds the page.
                        if (_TabItem._CWebBrowser != null)
                        {
                            _TabItem._CWebBrowser.Translate -= tmpHelper.DoTranslate;
                            _TabItem._CWebBrowser.Search -= tmpHelper.DoSearch;
                            _TabItem._CWebBrowser.Translate += tmpHelper.DoTranslate;
                            _TabItem._CWebBrowser.Search += tmpHelper.DoSearch;
                            _TabItem._CWebBrowser.WebBrowserPopMenuEvent -= tmpHelper.WebBrowserPopMenuEvent;
                            _TabItem._CWebBrowser.WebBrowserPopMenuEvent += tmpHelper.WebBrowserPopMenuEvent;
                        }
                    }
                    catch
                    { }
                }
            }
            catch { }
        }

        /// <summary>
        /// Inverse of AddEvent, using this helper's handlers. At the end it subscribes Loaded again
        /// when the tab still has a browser, so if the tab is loaded again, for example in another
        /// strip, AddEvent wires it anew.
        /// </summary>
        void RemoveEvent(TabItem _TabItem)
        {
            try
            {
                if (_TabItem != null)
                {
                    
                    // If Drop is not reomve, SWITCH->WEB background will be no response 
                    _TabItem.Drop -= Drop;
                    _TabItem.DragEnter -= DragEnter;
                    _TabItem.Unloaded -= new RoutedEventHandler(tmpItem_Unloaded);
                    _TabItem.Loaded -= new RoutedEventHandler(tmpItem_Loaded);
                    _TabItem.UpdateInfoEvent -= new UpdateDelegate(UpdateInfoEvent);
                    _TabItem.SelectTab -= new RoutedEventHandler(tmpItem_SelectTab);
                    try
                    {
                        if (_TabItem._CWebBrowser != null)
                        {
                            _TabItem._CWebBrowser.Translate -= this.DoTranslate;
                            _TabItem._CWebBrowser.Search -= this.DoSearch;
                            _TabItem._CWebBrowser.WebBrowserPopMenuEvent -= this.WebBrowserPopMenuEvent;
                        }
                    }
                    catch
                    { }
                    if(_TabItem._CWebBrowser != null)
                   _TabItem.Loaded += new RoutedEventHandler(tmpItem_Loaded);
                }
            }
            catch 
            { }
            
        }

        /// <summary>
        /// Replaces the tab control. The old control loses its SelectionChanged and TabItemClosed
        /// handlers, and is removed from m_gTabHost when it is a child there; then inTabs is
        /// adopted. With a null inTabs, m_tabs ends up null. The final call leaves the new control
        /// with none of this helper's tab handlers attached.
        /// </summary>
        public void InitTabContorl(TabControl inTabs)
        {
            if (m_tabs != null)
            {
                m_tabs.SelectionChanged -= new SelectionChangedEventHandler(tabs_SelectionChanged);
                m_tabs.TabItemClosed -= new EventHandler<TabItemEventArgs>(tabs_TabItemClosed);

                if (m_gTabHost.Children.Contains(m_tabs))
                    m_gTabHost.Children.Remove(m_tabs);

                m_tabs = null;
            }

            if (m_tabs == null && inTabs != null)
            {
                m_tabs = inTabs;
            }

            InitTabContorl();
        }

        private void DragEnter(object sender, DragEventArgs e)
        {
            // Shows the link cursor over the tabs for any drag; Drop decides what is accepted.
            e.Effects = DragDropEffects.Link;
        }

        private void Drop(object sender, DragEventArgs e)
        {
            // Do not support drag to open file
            if (e.Data is System.Windows.DataObject)
            {
                if (((System.Windows.DataObject)e.Data).ContainsFileDropList())
                {
                    return;
                }
                else if (((System.Windows.DataObject)e.Data).ContainsText())
                {
                        string value = ((System.Windows.DataObject)e.Data).GetText();
                        Uri val;
                        if (Uri.TryCreate(value, UriKind.Absolute, out val) && !string.IsNullOrEmpty(val.Host))
                        {
                            e.Handled = true;
                            Add_From_WebBrowser(value);
                        }
                        return;
                    }
                }
            }

        private void tabs_NewTabItem(object sender, NewTabItemEventArgs e)
        {

        }

        /// <summary>
        /// Adds a tab with a fresh GUID as its ID and sends it home: bHome makes Add call GoHome
        /// instead of DoNavigate. With clip-as-home enabled in None or DualScreen mode, the first
        /// call sets bReadyToShowClipMode, so the next SetCurrentTabBrowser leaves the host content
        /// in place once.
        /// </summary>
        public void AddHomePage()
        {
            string sTabByGuid = Guid.NewGuid().ToString();
            if (WM_Win32.bEnableSetClipAsHomePage)
            {
                if ((m_GridViewMode == GridViewNum.None) || (m_GridViewMode == GridViewNum.DualScreen))
                {
                    if (!bFirstAddHomePage)
                    {
                        bFirstAddHomePage = true;
                        bReadyToShowClipMode = true;
                    }
                }
            }
            Add("", sTabByGuid, true, "", "", "", true);
        }

        /// <summary>
        /// Opens inURL in a new tab with a new GUID tab ID and no page IDs, and switches to it.
        /// </summary>
        public void Add_From_WebBrowser(string inURL)
        {
            string sTabByGuid = Guid.NewGuid().ToString();
            Add(inURL, sTabByGuid, false, "", "", "", true);
        }

        /// <summary>
        /// Navigates the selected tab in place. Nothing happens when the selected item isn't a
        /// TabItem.
        /// </summary>
        public void ChangeURL(string inURL)
        {
            TabItem tmp_item = (m_tabs.SelectedItem as TabItem);
            if (tmp_item != null)
            {
                tmp_item._CWebBrowser.DoNavigate(inURL);
            }
        }

        /// <summary>
        /// When the tag carries a tab ID, an existing tab with that ID is selected, takes the tag's
        /// old and current page IDs, and navigates to the tag URL; if no tab matches, a new tab
        /// gets the tag's IDs. Without a tab ID, tabs are matched on _CurPageID and only selected,
        /// with no navigation.
        /// </summary>
        public void Add_From_Map(CWebBrowserTag inTag)
        {
            if (!string.IsNullOrEmpty(inTag._TabID)) // Check memory && tag
            {
                for (int i = 0; i < m_tabs.Items.Count; i++)
                {
                    TabItem tmpItem = (m_tabs.Items[i] as TabItem);
                    if (tmpItem != null)
                    {
                        if (!tmpItem.bIsAddNewTab)
                        {
                            if (tmpItem._CWebBrowser != null)
                            {
                                if (tmpItem._CWebBrowser.CTag._TabID == inTag._TabID)
                                {
                                    // tmpSelectItem is set before SelectedItem so that
                                    // tabs_SelectionChanged accepts the change instead of
                                    // reverting it.
                                    m_tabs.tmpSelectItem = tmpItem;
                                    m_tabs.SelectedItem = tmpItem;
                                    SetCurrentTabBrowser();
                                 
                                        // Keep old; current page id
                                        tmpItem._CWebBrowser.CTag._OLDPageID = inTag._OLDPageID;
                                        tmpItem._CWebBrowser.CTag._CurPageID = inTag._CurPageID;
                                        tmpItem._CWebBrowser.DoNavigate(inTag._URL);
                                   
                                    return;
                                }
                            }
                        }
                    }
                }

                string sTabByGuid = Guid.NewGuid().ToString();
                Add(inTag._URL, sTabByGuid, false, inTag._CurPageID, inTag._OLDPageID, inTag._ROOTPageID, true);

            }
            else // Directly from Clip/Fav
            {
                
                    foreach (object obj in m_tabs.Items)
                    {
                        TabItem tmpItem = obj as TabItem;
                        if (tmpItem != null)
                        {
                            if (!tmpItem.bIsAddNewTab)
                            {
                                if (tmpItem._CWebBrowser.CTag._CurPageID == inTag._CurPageID)
                                {
                                    m_tabs.tmpSelectItem = tmpItem;
                                    m_tabs.SelectedItem = tmpItem;
                                    SetCurrentTabBrowser();
                                    return;
                                }
                            }
                        }
                    }

                    String sTabByGuid = Guid.NewGuid().ToString();
                    Add(inTag._URL, sTabByGuid, false, inTag._CurPageID, inTag._OLDPageID, inTag._ROOTPageID, true);
               
            }
        }

        /// <summary>
        /// These overloads pass the caller's old and root page IDs through with no current page ID.
        /// The four-argument one lets the caller open the tab in the background by passing
        /// bChangeTAB false.
        /// </summary>
        public void Add_From_WebBrowser(string inURL, string OldPageID,string ROOTPageID)
        {
            string sTabByGuid = Guid.NewGuid().ToString();
            Add(inURL, sTabByGuid, false, "" , OldPageID, ROOTPageID, true);
        }

        public void Add_From_WebBrowser(string inURL, string OldPageID, string ROOTPageID, bool bChangeTAB)
        {
            string sTabByGuid = Guid.NewGuid().ToString();
            Add(inURL, sTabByGuid, false, "" ,OldPageID, ROOTPageID, bChangeTAB);
        }

        public bool IsURL_Exits(string inURL)
        {
            if (!string.IsNullOrEmpty(inURL))
            {
                for (int i = 0; i < m_tabs.Items.Count; i++)
                {
                    TabItem tmpItem = (m_tabs.Items[i] as TabItem);
                    if (tmpItem != null)
                    {
                        if ((!tmpItem.bIsAddNewTab) && (tmpItem._CWebBrowser != null))
                        {
                            if (tmpItem._CWebBrowser.CTag._URL.Replace("file:///", "").Replace("/","\\") == inURL)
                            {
                                m_tabs.tmpSelectItem = tmpItem;
                                m_tabs.SelectedItem = tmpItem;
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Enter in the URL box, for the current-view strip only. If the favorites view is showing,
        /// the view radios switch to web and the favorite button is enabled again. Go then runs,
        /// and the autocomplete window is hidden. Its timer is stopped so that a pending tick
        /// doesn't reopen the window after navigation starts.
        /// </summary>
        private void txtWebControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (m_GridViewMode != m_WPF_WebBrowser.CurrentGridViewMode)
                return;

            if (e.Key == Key.Return)
            {
                e.Handled = true;
                // Check Current show window is favorite or not, user will use to add url via key in mode
                if (m_WPF_WebBrowser.m_rdFavUIHandle.IsChecked == true)
                {
                    m_WPF_WebBrowser.m_rdWebUIHandle.IsChecked = true;
                    m_WPF_WebBrowser.m_rdFavUIHandle.IsChecked = false;
                    m_WPF_WebBrowser.m_rdMapUIHandle.IsChecked = false;
                    m_WPF_WebBrowser.m_rdWebClipUIHandle.IsChecked = false;
                    m_WPF_WebBrowser.Btn_Favorite.IsEnabled = true;
                }

                DoWebBrowserFunction(WBCMD.WBCMDenum.CMD_Browser_Go);

                m_WPF_WebBrowser.m_AutoCompleteWindow.Opacity = 0.0;
                if (m_AutoCompleteTextChangeTimer != null)
                {
                    m_AutoCompleteTextChangeTimer.Stop();
                }
            }
        }

        /// <summary>
        /// Scroll overload: each scroll direction sets the browser's scrollOffset and then scrolls.
        /// Other commands are ignored.
        /// </summary>
        public void DoWebBrowserFunction(WBCMD.WBCMDenum inCMD, int Offset)
        {
            if (m_tabs == null ||!(m_tabs.SelectedItem is TabItem))
                return;

            TabItem tmpItem = m_tabs.SelectedItem as TabItem;
            if (tmpItem != null)
            {
                switch (inCMD)
                {
                    case WBCMD.WBCMDenum.CMD_Browser_ScrollDown:
                    case WBCMD.WBCMDenum.CMD_Browser_ScrollLeft:
                    case WBCMD.WBCMDenum.CMD_Browser_ScrollRight:
                    case WBCMD.WBCMDenum.CMD_Browser_ScrollUp:
                        tmpItem._CWebBrowser.scrollOffset = Offset;
                        tmpItem._CWebBrowser.ScrollDirection(inCMD);
                        break;
                }
            }
        }

        /// <summary>
        /// Runs a command on the selected tab's browser, for the current-view strip only.
        /// </summary>
        public void DoWebBrowserFunction(WBCMD.WBCMDenum inCMD)
        {
            if (m_GridViewMode != m_WPF_WebBrowser.CurrentGridViewMode)
                return;

            // First Visit
            if (((m_tabs.SelectedItem == null) && (m_Btn != null) && (!string.IsNullOrEmpty(m_Btn.BW_URL))))
            {
                ChangeURL(m_Btn.BW_URL); ;
            }

            if (m_tabs.SelectedItem == null || !(m_tabs.SelectedItem is TabItem) || m_Btn == null)
                return;

        
                // Keep Current URL for add history(::UpdateAPI) uase
                string sCurURLAddress = m_Btn.BW_URL;


                // Locking m_tabs makes this command sequence take turns with SwitchTab, which
                // locks the same object.
                lock (m_tabs)
                {   
                    TabItem tmpItem = m_tabs.SelectedItem as TabItem;
                    if (tmpItem != null)
                    {
                        if (tmpItem._CWebBrowser != null)
                        {
                            // For SnapShot
                            if (inCMD != WBCMD.WBCMDenum.CMD_Browser_DoubleScreen &&
                                inCMD != WBCMD.WBCMDenum.CMD_Browse_txtTabSearch)
                            {
                                 // Before every command except DoubleScreen and tab search, the
                                 // page's tag is added to snapshot history. Refresh is then turned
                                 // into Go, so the browser receives Go with sCurURLAddress instead
                                 // of Refresh.
                                 SnapshotHelper.AddToHistory(ref tmpItem._CWebBrowser.CTag);
                                if (inCMD == WBCMD.WBCMDenum.CMD_Browser_Refresh)
                                {
                                    inCMD = WBCMD.WBCMDenum.CMD_Browser_Go;
                                }
                            }
                            if (inCMD == WBCMD.WBCMDenum.CMD_Browser_Stop)
                            {
                                // Stop also sends CMD_Browser_Min through BtnEvent, which
                                // minimizes the window before the browser receives Stop.
                                BtnEvent(WBCMD.WBCMDenum.CMD_Browser_Min, null);
                            }
                            tmpItem._CWebBrowser.DoWebBrowserFunction(inCMD, sCurURLAddress);
                        }
                    }
                }
            
        }

        /// <summary>
        /// Only clears the selected tab's active flag; the selection itself is unchanged.
        /// </summary>
        public void SetNonTabItemSelect()
        {
            if (m_tabs.SelectedItem != null)
            {
                (m_tabs.SelectedItem as TabItem).bActiveTabItem = false;
            }
        }

        public void tmpItem_SelectTab(object sender, RoutedEventArgs e)
        {
            SelectTab(sender as TabItem);
        }

        /// <summary>
        /// Selecting a tab makes this strip the window's current view, resizes for it, and clears
        /// the old active flag. The tab is then selected through tmpSelectItem, and its browser is
        /// put into the host of the strip that owns it. When that host's child changes, the view
        /// radios are forced back to web.
        /// </summary>
        public void SelectTab(TabItem sender)
        {


            if (m_WPF_WebBrowser != null)
            {
                // Keep GVNum
                m_WPF_WebBrowser.CurrentGridViewMode = m_GridViewMode;
                // Resume size based on Grid GVNum
                m_WPF_WebBrowser.SetTabItemUI();

                if (m_tabs.SelectedItem != null)
                {
                    (m_tabs.SelectedItem as TabItem).bActiveTabItem = false;
                }

            }

            TabItem tmpItem = sender;
            if (tmpItem == null)
                return;

            m_tabs.tmpSelectItem = tmpItem;
            m_tabs.SelectedItem = tmpItem;
            WindowsFormsHost currentWindowsFormsHost = SelectHost(tmpItem);
            if (currentWindowsFormsHost.Child == null || currentWindowsFormsHost.Child != tmpItem._CWebBrowser)
            {
                currentWindowsFormsHost.Child = tmpItem._CWebBrowser;

                if (m_WPF_WebBrowser != null)
                {
                    // Force to return web mode
                    m_WPF_WebBrowser.m_rdWebUIHandle.IsChecked = true;
                    m_WPF_WebBrowser.m_rdFavUIHandle.IsChecked = false;
                    m_WPF_WebBrowser.m_rdMapUIHandle.IsChecked = false;
                    m_WPF_WebBrowser.m_rdWebClipUIHandle.IsChecked = false;
                }
            }

            if (m_WPF_WebBrowser != null && m_WPF_WebBrowser.txtWebControl.txtWebURL != null)
            {
                // TextChanged is detached around the BW_URL write, so a change raised by it
                // doesn't reach txtWebURL_TextChanged and restart autocomplete.
                m_WPF_WebBrowser.txtWebControl.txtWebURL.TextChanged -= new System.Windows.Controls.TextChangedEventHandler(txtWebURL_TextChanged);
                if (tmpItem._CWebBrowser != null)
                {
                    m_Btn.BW_URL = tmpItem._CWebBrowser.CTag._URL;
                }
                m_WPF_WebBrowser.txtWebControl.txtWebURL.TextChanged += new System.Windows.Controls.TextChangedEventHandler(txtWebURL_TextChanged);
            }
            
            // Back, Next, Stop, Go and Refresh are refreshed for the newly selected browser.
            UpdateBackNextBtnState();

        }

        /// <summary>
        /// Picks the host by comparing the item's parent with the three strips' tab controls, main
        /// first. An item with no parent, or one in any other control, falls back to this helper's
        /// own host.
        /// </summary>
        private WindowsFormsHost SelectHost(TabItem inItem)
        {
            if (inItem != null && inItem.Parent != null)
            {
                TabControl inTabs = inItem.Parent as TabControl;
                if (inTabs != null)
                {
                    if (inTabs == m_WPF_WebBrowser.xHostHelperMain.m_tabs) // Main Browser
                    {
                        return m_WPF_WebBrowser.xHostHelperMain._FormsHost;
                    }
                    else if (inTabs == m_WPF_WebBrowser.xHostHelperLeft.m_tabs) // Left Browser
                    {
                        return m_WPF_WebBrowser.xHostHelperLeft._FormsHost;
                    }
                    else if (inTabs == m_WPF_WebBrowser.xHostHelperRight.m_tabs) // Right Browser
                    {
                        return m_WPF_WebBrowser.xHostHelperRight._FormsHost;
                    }
                }
            }
            return _FormsHost;
        }

        /// <summary>
        /// Runs after a tab closes. When one item remains, the URL is cleared. If selection lands
        /// on the add-new-tab item and the item before it is real, selection moves back: [A, +]
        /// with + selected goes to A. tmpSelectItem and xCurrentBrowseInfo then follow, so the next
        /// SelectionChanged doesn't revert, and the host and close buttons are refreshed.
        /// </summary>
        private void tabs_TabItemClosed(object sender, TabItemEventArgs e)
        {
            if (Application.Current != null &&
                Application.Current.MainWindow != null &&
                this !=null &&
                m_Btn != null &&
                m_tabs != null)
            {
                // If tabs Count = 1, which means tabs only has one TabItem
                // After delete last Item, new Item will be *add new Item*
                if (m_tabs.Items.Count == 1)
                {
                    m_Btn.BW_URL = "";
                }

                if ((m_tabs.SelectedItem as TabItem)._CWebBrowser != null)
                {
                    if ((m_tabs.SelectedItem as TabItem)._CWebBrowser.CTag != null)
                        SetCurrentTabBrowser();
                }
            }
            if (m_tabs.SelectedItem != null &&
                m_tabs.SelectedItem is TabItem)
            {
                // When Tabs has two item, one is *add New Item*, other is a empty item. Tab select to empty item
                // Need change to another usable item.
                if (((m_tabs.SelectedItem as TabItem).bIsAddNewTab) &&
                    (m_tabs.Items.Count > 1 &&
                    m_tabs.SelectedIndex - 1 > -1 &&
                    m_tabs.Items[m_tabs.SelectedIndex - 1] is TabItem &&
                    !(m_tabs.Items[m_tabs.SelectedIndex - 1] as TabItem).bIsAddNewTab))
                {
                    m_tabs.SelectedItem = m_tabs.Items[m_tabs.SelectedIndex - 1];
                }

                m_tabs.tmpSelectItem = m_tabs.SelectedItem as TabItem;

                xCurrentBrowseInfo._TabID = m_tabs.tmpSelectItem.TabID;
                SetCurrentTabBrowser();
            }

            // Closing can drop the strip to one real tab, which disables the grid-view button.
            EnableShowGridViewButton();

            // Since move api's destory wpf event to work in other thread
            // which doecn't has Garbage Collector
            // All webbrowser(side scale) will IE6 while delete, memory used will over 200MB immediately
            // This doesn't matter because of normal life cycle, IE will decrease to ~150MB.
            // However, software need to take care this issue.
            GC.Collect();
            // Waiting for finalizers and collecting again also reclaims objects freed by those
            // finalizers. GetTotalMemory(true) forces another full collection before it returns.
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.GetTotalMemory(true);
        }

        /// <summary>
        /// Only the main strip (None) toggles the grid-view button. It is enabled with more than
        /// two items: two real tabs plus the add item (Count 3) enable it, and one tab plus the add
        /// item (Count 2) disables it.
        /// </summary>
        public void EnableShowGridViewButton()
        {

            if (
                this != null && 
                m_WPF_WebBrowser != null && 
                m_tabs != null && 
                m_GridViewMode == GridViewNum.None)
            {
                if (m_tabs.Items.Count > 2)
                {
                    m_WPF_WebBrowser.Btn_GV.IsEnabled = true;
                }
                else
                {
                    m_WPF_WebBrowser.Btn_GV.IsEnabled = false;
                }

            }
        }

        /// <summary>
        /// Selects the first TabItem whose TabID equals ID, through tmpSelectItem so the selection
        /// handler accepts it. With no match the selection is unchanged.
        /// </summary>
        public void SwitchTab(string ID)
        {
            lock (m_tabs)
            {
                TabItem tmpItem = null;
                for (int i = 0; i < m_tabs.Items.Count; i++)
                {
                    if (m_tabs.Items[i] is TabItem)
                    {
                        if ((m_tabs.Items[i] as TabItem).TabID.Equals(ID))
                        {
                            tmpItem = m_tabs.Items[i] as TabItem;
                            break;
                        }
                    }
                }
                if (tmpItem != null)
                {
                    m_tabs.tmpSelectItem = tmpItem;
                    m_tabs.SelectedItem = tmpItem;
                    SetCurrentTabBrowser();
                }
            }
        }

        /// <summary>
        /// Applies the current selection. It restarts the snapshot timer and puts the selected
        /// browser into the host, unless the one-shot clip flag is set or the web radio isn't
        /// checked. It hides the host when there are no items. For a real tab, it marks only that
        /// tab active, syncs BW_URL, and shows the host. Close buttons are refreshed in all cases.
        /// </summary>
        public void SetCurrentTabBrowser()
        {
            if (m_CheckSnapshpotTimer != null)
            {
                m_CheckSnapshpotTimer.Stop();
                m_CheckSnapshpotTimer.Start();
            }

            if (m_tabs.SelectedItem is TabItem && (m_tabs.SelectedItem as TabItem)._CWebBrowser != null)
            {
                if (_FormsHost.Child != (m_tabs.SelectedItem as TabItem)._CWebBrowser)
                {

                    // Consumes the flag set by AddHomePage: this one swap is skipped and the flag
                    // is cleared.
                    if (bReadyToShowClipMode)
                    {
                        bReadyToShowClipMode = false;
                    }
                    else
                    {


                        if ((m_tabs.SelectedItem as TabItem)._CWebBrowser != null && (m_tabs.SelectedItem as TabItem)._CWebBrowser.CTag != null)
                        {
                            if (m_WPF_WebBrowser.m_rdWebUIHandle.IsChecked == true)
                            {
                                _FormsHost.Child = (m_tabs.SelectedItem as TabItem)._CWebBrowser;
                            }
                        }
                    }
                }
            }

            if (m_tabs.Items.Count == 0)
            {
                _FormsHost.Visibility = Visibility.Hidden;
            }
            else if (m_tabs.SelectedItem is TabItem && !(m_tabs.SelectedItem as TabItem).bIsAddNewTab)
            {
                for (int i = 0; i < m_tabs.Items.Count; i++)
                {
                    (m_tabs.Items[i] as TabItem).bActiveTabItem = false;
                }
                // The selected tab is marked active only when this strip is the current view, so
                // an inactive strip shows no active tab.
                if (m_WPF_WebBrowser.CurrentGridViewMode == m_GridViewMode)
                {
                    (m_tabs.SelectedItem as TabItem).bActiveTabItem = true;
                }

                CWebBrowser tmpWebBrowser = (m_tabs.SelectedItem as TabItem)._CWebBrowser;
                if (tmpWebBrowser != null && tmpWebBrowser.Url != null)
                {
                    if (m_WPF_WebBrowser != null && m_WPF_WebBrowser.txtWebControl.txtWebURL != null)
                    {
                        m_WPF_WebBrowser.txtWebControl.txtWebURL.TextChanged -= new System.Windows.Controls.TextChangedEventHandler(txtWebURL_TextChanged);
                        m_Btn.BW_URL = tmpWebBrowser.Url.OriginalString;
                        m_WPF_WebBrowser.txtWebControl.txtWebURL.TextChanged += new System.Windows.Controls.TextChangedEventHandler(txtWebURL_TextChanged);
                    }
                }
                else
                {
                    // A tab whose browser has no Url yet clears the URL text.
                    m_Btn.BW_URL = "";
                }

                _FormsHost.Visibility = Visibility.Visible;
            }

            CheckLastItemCloseButton();
        }

        /// <summary>
        /// One-shot tick: it stops the timer, then snapshots the selected real tab with the flag
        /// false. UpdateInfoEvent's mouse-down path passes true instead.
        /// </summary>
        void m_CheckSnapshpotTimer_Tick(object sender, EventArgs e)
        {

            if (m_CheckSnapshpotTimer != null)
            {
                m_CheckSnapshpotTimer.Stop();
                if (m_tabs != null)
                {
                    TabItem sTabItem = m_tabs.SelectedItem as TabItem ;
                    if (sTabItem != null && 
                        !sTabItem.bIsAddNewTab && sTabItem._CWebBrowser != null &&
                        sTabItem._CWebBrowser.CTag != null)
                    {
                        SnapshotHelper.Add(ref sTabItem._CWebBrowser.CTag, false);
                    }
                }
            }
        }

        /// <summary>
        /// Selection changes take effect only through tmpSelectItem. Re-selecting the tab already
        /// recorded in xCurrentBrowseInfo returns early. A selection equal to tmpSelectItem is
        /// applied; any other is reset to tmpSelectItem. If the add item ends up selected,
        /// selection moves to the item before it: [A, B, +] with + selected goes to index 1, B.
        /// </summary>
        private void tabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
           
                if (bDisableSelectChangeEvent)
                {
                    return;
                }
                if (m_tabs == null || m_tabs.SelectedItem == null || m_tabs.tmpSelectItem == null)
                    return;

                if (!(this.m_tabs.SelectedItem is TabItem))
                    return;

                if (this.xCurrentBrowseInfo._TabID == (m_tabs.SelectedItem as TabItem).TabID) // Frequently Clean up
                    return;

                if (m_tabs.tmpSelectItem == (m_tabs.SelectedItem as TabItem))
                {
                    this.xCurrentBrowseInfo._TabID = (m_tabs.SelectedItem as TabItem).TabID;
                    SetCurrentTabBrowser();
                }
                else
                {
                    m_tabs.SelectedItem = m_tabs.tmpSelectItem;
                }

                if ((m_tabs.SelectedItem as TabItem).bIsAddNewTab) // Add In Action function
                {
                    if (m_tabs.Items.Count - 2 >= 0)
                    {
                        m_tabs.tmpSelectItem = m_tabs.Items[m_tabs.Items.Count - 2] as TabItem;
                        m_tabs.SelectedItem = m_tabs.tmpSelectItem;
                    }
                }

                UpdateBackNextBtnState();
         
        }

        /// <summary>
        /// Builds a tab with the given IDs and hooks Loaded. It isn't added to any control here;
        /// AddEvent wires it once it loads inside a tab control.
        /// </summary>
        public TabItem NewTabItem(string inTabID, string CurID, string OldPageID, string ROOTPageID)
        {
            TabItem tmpItem = new TabItem();
            tmpItem.Init(inTabID, CurID, OldPageID, ROOTPageID);
            tmpItem.Loaded += new RoutedEventHandler(tmpItem_Loaded);
            
            
            return tmpItem;
        }

        public void tmpItem_Loaded(object sender, RoutedEventArgs e)
        {
            TabItem tmpITem = sender as TabItem;
            if (tmpITem != null)
            {
                AddEvent(tmpITem);
            }
        }

        public void tmpItem_Unloaded(object sender, RoutedEventArgs e)
        {
            
            TabItem tmpItem = sender as TabItem;
            if (tmpItem !=null)
            {
                RemoveEvent(tmpItem);
            }
        }

        /// <summary>
        /// Write-only: unwires the given tab, then removes it from this strip's items.
        /// </summary>
        public TabItem RemoveTabItem { set { RemoveEvent(value); if (m_tabs != null) m_tabs.Items.Remove(value); } }

        /// <summary>
        /// Write-only switch for all UI wiring of this strip. It needs m_WPF_WebBrowser, m_tabs,
        /// m_AddItem and m_Btn, and does nothing while any of them is null. False removes the whole
        /// set and turns off AllowDrop on the tab control.
        /// </summary>
        public bool bEnabletxtWebURLTextChange // Include Smart Panel
        {
            set
            {
                if (value == true)
                {
                    if (m_WPF_WebBrowser != null && m_tabs != null && m_AddItem != null && m_Btn != null)
                    {
                        // Enabling first runs the disabling branch, so enabling twice still leaves
                        // one subscription per handler.
                        bEnabletxtWebURLTextChange = false;
                        m_WPF_WebBrowser.txtWebControl.txtWebURL.KeyDown += new KeyEventHandler(txtWebControl_KeyDown);
                        m_WPF_WebBrowser.txtWebControl.txtWebURL.TextChanged += new System.Windows.Controls.TextChangedEventHandler(txtWebURL_TextChanged);
                        m_tabs.SelectionChanged += new SelectionChangedEventHandler(tabs_SelectionChanged);
                        m_tabs.TabItemClosing += new EventHandler<TabItemCancelEventArgs>(tabs_TabItemClosing);
                        m_tabs.TabItemClosed += new EventHandler<TabItemEventArgs>(tabs_TabItemClosed);

                        m_tabs.AllowDrop = true;
                        m_tabs.Drop += Drop;
                        m_tabs.DragEnter += DragEnter;

                        m_AddItem.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(AddTab_PreviewMouseLeftButtonDown);
                        m_AddItem.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(AddTab_PreviewMouseLeftButtonUp);

                        m_Btn.DoBtnEvent += new BtnClass.BtnDelegate(BtnEvent);

                        // Commands from the little panel go through target, the same path as the
                        // pop-up panel.
                        if (m_SmartlittlePanel != null)
                            m_SmartlittlePanel.CallBackCommandHandler += new CallbackCommandEvent(target);
                    }
                }
                else
                {
                    if (m_WPF_WebBrowser != null && m_tabs != null && m_AddItem != null && m_Btn != null)
                    {
                        m_WPF_WebBrowser.txtWebControl.txtWebURL.KeyDown -= new KeyEventHandler(txtWebControl_KeyDown);
                        m_WPF_WebBrowser.txtWebControl.txtWebURL.TextChanged -= new System.Windows.Controls.TextChangedEventHandler(txtWebURL_TextChanged);
                        m_tabs.SelectionChanged -= new SelectionChangedEventHandler(tabs_SelectionChanged);
                        m_tabs.TabItemClosing -= new EventHandler<TabItemCancelEventArgs>(tabs_TabItemClosing);
                        m_tabs.TabItemClosed -= new EventHandler<TabItemEventArgs>(tabs_TabItemClosed);

                        m_tabs.AllowDrop = false;
                        m_tabs.Drop -= Drop;
                        m_tabs.DragEnter -= DragEnter;

                        m_AddItem.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(AddTab_PreviewMouseLeftButtonDown);
                        m_AddItem.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(AddTab_PreviewMouseLeftButtonUp);

                        m_Btn.DoBtnEvent -= new BtnClass.BtnDelegate(BtnEvent);

                        if (m_SmartlittlePanel != null)
                            m_SmartlittlePanel.CallBackCommandHandler -= new CallbackCommandEvent(target);
                    }
                }
            }
        }

        /// <summary>
        /// Write-only: hooks Loaded, inserts the tab before the last item (the add-new-tab item),
        /// and selects it through tmpSelectItem. With [A, B, +] (Count 3), the tab lands at index
        /// 2.
        /// </summary>
        public TabItem AddTabItem { set { value.Loaded += new RoutedEventHandler(tmpItem_Loaded); if (m_tabs != null) { m_tabs.tmpSelectItem = value; m_tabs.Items.Insert(m_tabs.Items.Count - 1, value); m_tabs.SelectedItem = value; } } }
        public void TouchEvent(bool bDoingTouch, System.Windows.Forms.HtmlElementEventArgs e, CWebBrowser _CWebBrowser)
        {
        }

        /// <summary>
        /// Handles notices from browsers in this strip, only while it is the current view. At the
        /// end, if the notice concerns the selected tab, the URL text follows the page unless the
        /// user is typing, and the buttons are refreshed.
        /// </summary>
        void UpdateInfoEvent(WBCMD.WBCMDenum _WBCMDenum, ref CWebBrowserTag _Tag)
        {
            if (m_WPF_WebBrowser == null ||
                m_GridViewMode != m_WPF_WebBrowser.CurrentGridViewMode)
            {
                return;
            }

            // Each G1ToG2 notice remembers the tab and restarts a 1-second timer. Rapid notices
            // therefore collapse into one UpdateCurrentWeb call for the last tab named.
            if (_WBCMDenum == WBCMD.WBCMDenum.WBWM_BrowserG1ToBrowserG2)
            {
                this.SnapShotWebID = _Tag._TabID;
                
                if (m_SnapshotTimer == null)
                {
                    m_SnapshotTimer = new DispatcherTimer();
                    m_SnapshotTimer.Interval = new TimeSpan(0, 0, 0, 1);
                    m_SnapshotTimer.Tick += new EventHandler(m_SnapshotTimer_Tick);
                }

                m_SnapshotTimer.Stop();
                m_SnapshotTimer.Start();
            }
            if (_WBCMDenum == WBCMD.WBCMDenum.WBWM_BrowserG1MouseDown)
            {
                // A mouse-down snapshots the page at once, with the flag true.
                SnapshotHelper.Add(ref _Tag, true);
            }

            if (_WBCMDenum .Equals (WBCMD.WBCMDenum.WBWM_BrowserG1SendMsg) && !string.IsNullOrEmpty(_Tag._NewURL)) // New URL for Intrest points
            {
                // A new URL from the page opens in a new tab that becomes selected. The
                // createnewtockwindow notice below opens it without switching tabs.
                Add_From_WebBrowser(_Tag._NewURL, _Tag._OLDPageID, _Tag._ROOTPageID);
            }
            if (_WBCMDenum.Equals(WBCMD.WBCMDenum.WBWM_BrowserG1ToBrowserG2createnewtockwindow) && !string.IsNullOrEmpty(_Tag._NewURL)) // New URL for Intrest points
            {
                Add_From_WebBrowser(_Tag._NewURL, _Tag._OLDPageID, _Tag._ROOTPageID ,false);

            }
            // A file the page leads to goes to the download strip.
            if (_WBCMDenum == WBCMD.WBCMDenum.DownloadBegin && !string.IsNullOrEmpty(_Tag._NewURL))
            {
                m_WPF_WebBrowser.AddDownload(_Tag._NewURL);
            }
            if (m_tabs.SelectedItem is TabItem && (m_tabs.SelectedItem as TabItem).TabID.Equals(_Tag._TabID))
            {
                if ((m_tabs.SelectedItem as TabItem)._CWebBrowser != null && !m_Btn.bIsUserKeying && (m_tabs.SelectedItem as TabItem)._CWebBrowser.Url != null)
                {
                    m_Btn.BW_URL = _Tag._URL;
                }
                // When snapshot shot is take, SetCurrent will be recall, button state may broken
                // Move here
                UpdateBackNextBtnState();

            }
        }

        /// <summary>
        /// Created lazily by UpdateInfoEvent. CloseSmartPanel detaches its tick and clears the
        /// field, and the next G1ToG2 notice creates a new timer.
        /// </summary>
        DispatcherTimer m_SnapshotTimer;
        void m_SnapshotTimer_Tick(object sender, EventArgs e)
        {
            m_SnapshotTimer.Stop();
            SnapshotHelper.UpdateCurrentWeb(this.SnapShotWebID);
            this.SnapShotWebID = "";
        }

        /// <summary>
        /// Browser that supplied the selected text for the smart panel; Copy acts on this browser.
        /// </summary>
        CWebBrowser m_PopWebBrowser;

        /// <summary>
        /// Back and Next follow the selected browser's history only once the browser has a parent.
        /// Stop is shown only while the page is loading, and Refresh only when it is complete.
        /// Other states, and no selected browser (none, or the placeholder), leave the buttons as
        /// they are.
        /// </summary>
        void UpdateBackNextBtnState()
        {
            if (m_WPF_WebBrowser != null)
            {
                TabItem currentItem = m_tabs.SelectedItem as TabItem;
                if (currentItem != null)
                {
                    if (!currentItem.bIsAddNewTab && (currentItem._CWebBrowser).Parent != null)
                    {
                        m_WPF_WebBrowser.Btn_Prev.IsEnabled = (m_tabs.SelectedItem as TabItem)._CWebBrowser.CanGoBack;
                        m_WPF_WebBrowser.Btn_Next.IsEnabled = (m_tabs.SelectedItem as TabItem)._CWebBrowser.CanGoForward;
                    }
                }

                if (currentItem == null || currentItem._CWebBrowser == null)
                    return;
                WebBrowserReadyState _state = (m_tabs.SelectedItem as TabItem)._CWebBrowser.ReadyState;
                switch (_state)
                {
                    case WebBrowserReadyState.Complete:
                        m_WPF_WebBrowser.txtWebControl.Btn_Stop.Visibility = System.Windows.Visibility.Hidden;
                        m_WPF_WebBrowser.txtWebControl.Btn_Go.Visibility = System.Windows.Visibility.Hidden;
                        m_WPF_WebBrowser.txtWebControl.Btn_Refresh.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case WebBrowserReadyState.Loading:
                        m_WPF_WebBrowser.txtWebControl.Btn_Stop.Visibility = System.Windows.Visibility.Visible;
                        m_WPF_WebBrowser.txtWebControl.Btn_Go.Visibility = System.Windows.Visibility.Hidden;
                        m_WPF_WebBrowser.txtWebControl.Btn_Refresh.Visibility = System.Windows.Visibility.Hidden;
                        break;
 
                }
            }
            
        }

        /// <summary>
        /// Inserts a new tab and loads its page. With bHome the tab goes home; otherwise it
        /// navigates to inUrl. With bChangeTab the new tab becomes selected and the host and URL
        /// follow it; otherwise the current tab stays selected.
        /// </summary>
        public void Add(string inUrl, string inTabID, bool bHome, string CurPageID, string OldPageID, string ROOTPageID, bool bChangeTab)
        {
            if (this == null || m_tabs == null)
                return;

            bool firstcreated = false;
            // A minimized window is restored first so the new tab can be seen.
            if (m_WPF_WebBrowser != null && m_WPF_WebBrowser.WindowState == WindowState.Minimized)
                m_WPF_WebBrowser.WindowState = WindowState.Normal;

            if (WM_Win32.bIsSR)
            {
                if (m_AddItemMutex == null)
                {
                    m_AddItemMutex = new Mutex(false, "Global\\" + Environment.UserName + " AlririoWebBrowserAdd "
                          , out firstcreated);

                }

                // WaitOne blocks until no other holder has the mutex. Each later return under
                // bIsSR releases it.
                m_AddItemMutex.WaitOne();



            }

            if (m_tabs.SelectedItem is TabItem)
                (m_tabs.SelectedItem as TabItem).bActiveTabItem = false;



            // The last item decides where the new tab goes. If the last item isn't a TabItem, the
            // method gives up.
            TabItem isAddItem = m_tabs.Items[m_tabs.Items.Count - 1] as TabItem;
            if (isAddItem == null)
            {
                if (WM_Win32.bIsSR)
                    m_AddItemMutex.ReleaseMutex();
                return;
            }

            int iIndex;
            // With the add item last, the tab is inserted just before it: [A, +] (Count 2) becomes
            // [A, new, +] with iIndex 1. Without one, [A] gets the tab appended at index 1.
            if (isAddItem.bIsAddNewTab)
            {
                iIndex = m_tabs.Items.Count - 1;
                m_tabs.Items.Insert(iIndex, NewTabItem(inTabID, CurPageID, OldPageID, ROOTPageID));
                EnableShowGridViewButton();
            }
            else
            {
                iIndex = m_tabs.Items.Count;
                
                m_tabs.Items.Add(NewTabItem(inTabID, CurPageID, OldPageID, ROOTPageID));
            }
            m_tabs.bEnableNewNextTabItem = true;

            if (m_tabs.Items[iIndex] is TabItem)
            {
                TabItem tmpItem = m_tabs.Items[iIndex] as TabItem;
                // tmpSelectItem is set before SelectedIndex so that tabs_SelectionChanged accepts
                // the change. With bChangeTab false, the current tab keeps the selection.
                if (bChangeTab)
                {
                    this.m_tabs.tmpSelectItem = tmpItem;
                }
            }

            if (bChangeTab)
            {
                this.m_tabs.SelectedIndex = iIndex;
            }

            if (m_tabs.Items.Count > 0)
            {
                m_tabs.Visibility = System.Windows.Visibility.Visible;
            }
           


            if (WM_Win32.bIsSR)
            {
                // Under bIsSR, the mutex is released after the title is set and before navigation
                // starts. This check makes sure iIndex still points at an item and something is
                // selected.
                if (m_tabs == null || m_tabs.SelectedItem == null || iIndex >= m_tabs.Items.Count)
                {
                    m_AddItemMutex.ReleaseMutex();
                    return;
                }

                if (m_WPF_WebBrowser != null)
                {
                    TabItem tmpItemTitle = m_tabs.Items[iIndex] as TabItem;
                    if (tmpItemTitle != null)
                        tmpItemTitle.SetTitle();
                }



                m_AddItemMutex.ReleaseMutex();
            }
            else
            {
                if (m_tabs == null || m_tabs.SelectedItem == null || iIndex >= m_tabs.Items.Count)
                    return;
            }

            if (m_WPF_WebBrowser != null)
            {
                TabItem tmpItemTitle = m_tabs.Items[iIndex] as TabItem;
                if (tmpItemTitle != null)
                    tmpItemTitle.SetTitle();
            }
            
            if (m_tabs.Items[iIndex] is TabItem)
            {
                if (!bHome)
                {
                    // if snapshot exist, AV will emerge while doing DoNavigate
                    bool bTakeSnapshot = false;
                    // Whether to snapshot is decided before DoNavigate, from the tag's _CurPageID.
                    // Tabs opened with a current page ID, such as from Add_From_Map, are
                    // snapshotted right after navigation starts; other tabs are not snapshotted
                    // here.
                    if  (!string.IsNullOrEmpty((m_tabs.Items[iIndex] as TabItem)._CWebBrowser.CTag._CurPageID))
                    {
                        bTakeSnapshot = true;
                    }

                    (m_tabs.Items[iIndex] as TabItem)._CWebBrowser.DoNavigate(inUrl);


                    if (bTakeSnapshot)
                    {
                        SnapshotHelper.Add(ref (m_tabs.Items[iIndex] as TabItem)._CWebBrowser.CTag, false);
                    }

                    
                }
                else
                {
                    (m_tabs.Items[iIndex] as TabItem).bActiveTabItem = true;
                    (m_tabs.Items[iIndex] as TabItem)._CWebBrowser.GoHome();
                }

                if (m_tabs.Items[iIndex] is TabItem)
                {
                    // Tab title text is drawn in semi-transparent white (alpha 0x4D of 0xFF), then
                    // the title is refreshed.
                    if ((m_tabs.Items[iIndex] as TabItem).m_TextBlock != null)
                    {
                        (m_tabs.Items[iIndex] as TabItem).m_TextBlock.Foreground = new SolidColorBrush(Color.FromArgb(0x4D, 0xff,0xff,0xff) );
                    }
                    (m_tabs.Items[iIndex] as TabItem).SetTitle();
                }
            }

            if (bChangeTab)
            {


                // Pushes the selection to the new tab: index Count-2 when the add item is last,
                // otherwise Count-1. For example, [A, B, new, +] (Count 4) gives index 2. Each
                // pass of the loops sets tmpSelectItem before SelectedIndex, so the selection
                // handler keeps it. SetCurrentTabBrowser then applies it, and BW_URL becomes
                // inUrl, which is empty for a home tab.
                if (m_tabs.Items.Count - 2 > -1)
                {
                    TabItem lastitem = m_tabs.Items[m_tabs.Items.Count - 1] as TabItem;
                    if (lastitem != null)
                    {
                        if (lastitem.bIsAddNewTab && m_tabs.Items.Count - 2 > -1)
                        {
                            TabItem nextitem = m_tabs.Items[m_tabs.Items.Count - 2] as TabItem;
                            while (nextitem != null && m_tabs.SelectedIndex != m_tabs.Items.Count - 2)
                            {
                                m_tabs.tmpSelectItem = nextitem;
                                m_tabs.SelectedIndex = m_tabs.Items.Count - 2;
                            }
                        }
                        else
                        {
                            while (m_tabs.SelectedIndex != m_tabs.Items.Count - 1)
                            {
                                m_tabs.tmpSelectItem = lastitem;
                                m_tabs.SelectedIndex = m_tabs.Items.Count - 1;
                            }
                        }
                    }
                }
                SetCurrentTabBrowser();
                m_Btn.BW_URL = inUrl;
            }

            // A background tab only refreshes the close buttons; the selection and host are
            // untouched.
            if (!bChangeTab)
            {
                CheckLastItemCloseButton();
            }
        }

        /// <summary>
        /// Search from a page's context menu. The selection is read from the sending browser, and
        /// that browser is remembered for Copy. A search tab is then opened for the selected text.
        /// </summary>
        private void DoSearch(object sender, EventArgs e)
        {
            if (m_WPF_WebBrowser != null && m_GridViewMode != m_WPF_WebBrowser.CurrentGridViewMode)
                return;

            CWebBrowser _CWebBrowser = sender as CWebBrowser;
            if (_CWebBrowser != null)
            {
                sSmartPanelSelectString = _CWebBrowser.GetSelectText;
                m_PopWebBrowser = _CWebBrowser;

                DoSmartPanelCommand(SmartPanel.COMMAND.Search, sSmartPanelSelectString);
            }
        }

        /// <summary>
        /// Same as DoSearch, but opens the translation URL for the selected text.
        /// </summary>
        private void DoTranslate(object sender, EventArgs e)
        {
            if (m_WPF_WebBrowser != null && m_GridViewMode != m_WPF_WebBrowser.CurrentGridViewMode)
                return;

            CWebBrowser _CWebBrowser = sender as CWebBrowser;
            if (_CWebBrowser != null)
            {
                sSmartPanelSelectString = _CWebBrowser.GetSelectText;
                m_PopWebBrowser = _CWebBrowser;

                DoSmartPanelCommand(SmartPanel.COMMAND.Translate, sSmartPanelSelectString);
            }
        }

        /// <summary>
        /// With a placeholder, a single real tab means Count 2; without one, it means Count 1. At
        /// that count, deleting is disabled and the only tab has no close button. With more tabs,
        /// only the selected tab shows a close button. With no items nothing changes.
        /// </summary>
        public void CheckLastItemCloseButton()
        {
            if (m_tabs != null && m_tabs.Items.Count > 0)
            {
                TabItem tmpItem = (m_tabs.Items[m_tabs.Items.Count - 1] as TabItem);

                int iItemCheckNumber = 2;

                if (tmpItem != null)
                {
                    if (!tmpItem.bIsAddNewTab)
                        iItemCheckNumber = 1;
                }

                if (m_tabs.Items.Count == iItemCheckNumber)
                {
                    m_tabs.AllowDelete = false;
                    if ((m_tabs.Items[0] != null) && (m_tabs.Items[0] is TabItem))
                    {
                        (m_tabs.Items[0] as TabItem).bDisableCloseBtn = true;
                    }
                }
                else if (m_tabs.Items.Count > iItemCheckNumber)
                {
                    m_tabs.AllowDelete = true;
                    for (int i = 0; i < m_tabs.Items.Count; i++)
                    {
                        if ((m_tabs.Items[i] != null) && (m_tabs.Items[i] is TabItem))
                        {
                            (m_tabs.Items[i] as TabItem).bDisableCloseBtn = true;
                        }
                    }

                    if (m_tabs.SelectedItem != null && m_tabs.SelectedItem is TabItem)
                    {
                        (m_tabs.SelectedItem as TabItem).bDisableCloseBtn = false;
                    }
                }
            }
        }

        /// <summary>
        /// Linear scan: true as soon as any item's TabID equals inTabID.
        /// </summary>
        public bool CheckIDExits(string inTabID)
        {
            for (int i = 0; i < m_tabs.Items.Count ; i ++)
            {
                if ((m_tabs.Items[i] as TabItem).TabID == inTabID)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Also drops m_SnapshotTimer. Setting IsEnabled to false before Close tells
        /// m_SmartPanel_Closing to let this close through instead of recreating the panel. Removing
        /// the handlers stops the closed window from calling back.
        /// </summary>
        public void CloseSmartPanel()
        {
            if (m_SnapshotTimer != null)
            {
                m_SnapshotTimer.Tick -= new EventHandler(m_SnapshotTimer_Tick);
                m_SnapshotTimer = null;
            }


           if (m_SmartPanel != null && m_WPF_WebBrowser != null)
            {
                m_SmartPanel.Opacity = 0.0;
                m_SmartPanel.Visibility = System.Windows.Visibility.Hidden;
                m_SmartPanel.IsEnabled = false;
                m_SmartPanel.Closing -= new System.ComponentModel.CancelEventHandler(m_SmartPanel_Closing);
                m_SmartPanel.CallBackCommandHandler -= new CallbackCommandEvent(target);
                m_SmartPanel.Close();
                m_SmartPanel = null;
            }
        }

        /// <summary>
        /// The panel references and bPin are ignored; the command runs on the stored selection.
        /// </summary>
        private void SmartPanelPinEvent(ref Window1 BigPanel, ref LittlePanel littlePanel, SmartPanel.COMMAND inCommand, bool bPin)
        {
            DoSmartPanelCommand(inCommand, sSmartPanelSelectString);
        }

        /// <summary>
        /// Search and Translate lowercase and URL-encode the text: "Hello World" becomes
        /// "hello+world", which is appended to the prefix and opened in a new tab. Copy asks the
        /// remembered browser to copy. Empty text, or a strip that isn't the current view, does
        /// nothing.
        /// </summary>
        private void DoSmartPanelCommand(SmartPanel.COMMAND inCommand, string sInString)
        {
            if (string.IsNullOrEmpty(sInString))
                return;

            if (m_WPF_WebBrowser != null && m_GridViewMode != m_WPF_WebBrowser.CurrentGridViewMode)
                return;

            switch ((int)inCommand)
            {
                case (int)SmartPanel.COMMAND.Search:
                    Add_From_WebBrowser(sSearchBingURL + HttpUtility.UrlEncode(sInString.ToLower()));
                    sSmartPanelSelectString = "";
                    break;

                case (int)SmartPanel.COMMAND.Translate:
                    Add_From_WebBrowser(sTranslateURL + HttpUtility.UrlEncode(sInString.ToLower()));
                    sSmartPanelSelectString = "";
                    break;

                case (int)SmartPanel.COMMAND.Copy:
                    if (m_PopWebBrowser != null)
                    {
                         m_PopWebBrowser.C_COPY();
                        sSmartPanelSelectString = "";
                    }
                    break;
            }
        }

        // The browser reports text selected at this screen point: the smart panel pops up there.
        void WebBrowserPopMenuEvent(int x, int y)
        {
            Win32Point pt = new Win32Point();
            pt.X = x;
            pt.Y = y;
            xPopMenu_WebBrowserPopMenuEvent(pt);
        }

        // xPop_向PopMenuDelegate註冊的function
        public void xPopMenu_WebBrowserPopMenuEvent(Win32Point _POINT)
        {
            if (m_WPF_WebBrowser == null)
                return;



            // When another strip is the current view, any pending selection is dropped and no
            // panel shows.
            if (m_GridViewMode != m_WPF_WebBrowser.CurrentGridViewMode)
            {
                sSmartPanelSelectString = "";
                m_PopWebBrowser = null;
                return;
            }

            if (m_tabs != null)
            {
                // The selection is read from this strip's selected tab, which may differ from the
                // browser that raised the event.
                sSmartPanelSelectString = (m_tabs.SelectedItem as TabItem)._CWebBrowser.GetSelectText;
                m_PopWebBrowser = (m_tabs.SelectedItem as TabItem)._CWebBrowser;
            }

            if (!string.IsNullOrEmpty(sSmartPanelSelectString))
            {
                // While pinned, the pop-up is closed instead of shown; the little panel, made
                // visible by Pin in target, takes the commands.
                if (bSmartPin)
                {

                    if (m_SmartPanel != null)
                    {
                        CloseSmartPanel();
                    }
                    return;
                }


                if (m_SmartPanel == null)
                {
                    SetSmartPanelEvent(m_WPF_WebBrowser);
                }

                m_SmartPanel.Opacity = 1;
                m_SmartPanel.Visibility = System.Windows.Visibility.Visible;
                // The panel is placed with its top-left corner at the reported point and shown.
                m_SmartPanel.Left = _POINT.X;
                m_SmartPanel.Top = _POINT.Y;
                m_SmartPanel.Show();

                // For Smart Panel select string action, Noactive control can make mouse move can do selection correct
                // But not binding last status webbrowser, to work this such to select test form webbrowser next need click it
                // In order to rebind(active) webbrowser status, call srupferfoucs function, .

                // When click smart pannel, m_CurrentRegion will not update, to set bWT1Focus will not successful
                // Since win7 mse, smart pannel rebinding funtion will not trigger, so there is no method to set bWT1Focus to true.
                // but keep true brings some function not working such as DOWNLOAD text, page can't scroll by scroll bar
                // Remove rebind function temporarily.

                if (m_PopWebBrowser != null && !WPFStaticFunction.bIsWT1)
                    m_PopWebBrowser.SuperFocus();
            }
        }

        /// <summary>
        /// Replaces any existing panel, ignoring errors when closing the old one, with a new
        /// hidden, transparent window owned by owner and wired to target. IsEnabled stays at its
        /// default of true, so a close from anywhere but CloseSmartPanel leads to recreation.
        /// </summary>
        public void SetSmartPanelEvent(Window owner)
        {
            // Create new memory
            if (m_SmartPanel != null)
            {
                try
                {
                    m_SmartPanel.Close();
                }
                catch { }
                m_SmartPanel = null;
            }

            m_SmartPanel = new Window1();
            m_SmartPanel.Closing += new System.ComponentModel.CancelEventHandler(m_SmartPanel_Closing);

            m_SmartPanel.Visibility = Visibility.Hidden;
            m_SmartPanel.Opacity = 0;
            m_SmartPanel.Owner = owner;
            m_SmartPanel.CallBackCommandHandler += new CallbackCommandEvent(target);
        }

        /// <summary>
        /// A close that did not come from CloseSmartPanel (IsEnabled is still true) is turned into
        /// close-and-recreate. This way a hidden panel is always ready for the next pop-up. A
        /// closing window can't be closed again, so that close is cancelled and the
        /// close-and-recreate runs once Closing has returned.
        /// </summary>
        void m_SmartPanel_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this != null && m_SmartPanel.IsEnabled)
            {
                e.Cancel = true;
                m_SmartPanel.Dispatcher.BeginInvoke(new Action(() =>
                {
                    CloseSmartPanel();
                    SetSmartPanelEvent(m_WPF_WebBrowser);
                }));
            }
        }

        /// <summary>
        /// Set by Pin and cleared by Unpin in target. While it is true,
        /// xPopMenu_WebBrowserPopMenuEvent closes the pop-up panel instead of showing it.
        /// </summary>
        public bool bSmartPin = false;

        /// <summary>
        /// Pin (from the pop-up panel) and Unpin (from the little panel) change the pin state; while
        /// pinned, the little panel shows. Search, Translate and Copy, from either panel, go to
        /// DoSmartPanelCommand through SmartPanelPinEvent.
        /// </summary>
        private void target(SmartPanel.COMMAND command)
        {
            switch ((int)command)
            {
                case (int)SmartPanel.COMMAND.Pin:
                    bSmartPin = true;
                    if (m_SmartlittlePanel != null)
                        m_SmartlittlePanel.Visibility = Visibility.Visible;
                    break;
                case (int)SmartPanel.COMMAND.Unpin:
                    bSmartPin = false;
                    if (m_SmartlittlePanel != null)
                        m_SmartlittlePanel.Visibility = Visibility.Collapsed;
                    break;
                case (int)SmartPanel.COMMAND.Search:
                case (int)SmartPanel.COMMAND.Translate:
                case (int)SmartPanel.COMMAND.Copy:
                    // bSmartPin is passed along, but SmartPanelPinEvent uses only the command.
                    SmartPanelPinEvent(ref m_SmartPanel, ref m_SmartlittlePanel, command, bSmartPin);
                    break;
            }
        }
    }
}
