/*
 * Puts a notification-area icon in place whose menu shows the gesture ring window, hides it
 * together with any window titled "Gesture Editor", or shuts the application down, and serves as
 * the idle touch-engine user while the ring is not up. Showing the ring sizes GestureRingWindow to
 * the screen bounds held by TouchEngineManager, hands the engine's TouchEngineUser slot to the
 * ring and sets bARShown. Hiding hands the slot back to this controller. Grab notifications enter
 * through GrabRecognized. Two dispatcher timers follow display changes and keep the Hide item
 * enabled only while something is open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Interop;
using GestureEventManager;
using Intel.TouchLib_Shim;
using System.Windows.Input;
using System.Runtime.CompilerServices;

using System.Windows.Shell;

namespace GestureManager
{
    using System.Windows.Forms;

    using GestureManager.Resources;
    using MyWindowMessage;
    using Point = System.Windows.Point;

    public class TrayController : DispatcherObject, IDisposable, GestureEventManager.ITouchEngineUser
    {

        /// <summary>
        /// Built on first read of Instance, with no locking; every later read returns this object.
        /// </summary>
        private static TrayController instance;
        private NotifyIcon notifyIcon;
        private ToolStripMenuItem showGestureRingMenuItem;
        /// <summary>
        /// These stay null until the first IsVisible assignment builds the menu, which is why the
        /// timers and the show and hide paths test them before use.
        /// </summary>
        private ToolStripMenuItem hideMenuItem, exitMenuItem;

        /// <summary>
        /// Created stopped; each UserPreferenceChanged event starts it, and its tick stops it, so
        /// it runs once per change, 2.5 seconds later.
        /// </summary>
        DispatcherTimer checkWHTimer;
        /// <summary>
        /// Starts ticking at construction, but its tick does nothing until bStartCheckWindow is
        /// set.
        /// </summary>
        DispatcherTimer checkKBTimer;
        
        /// <summary>
        /// Set by the first ShowGestureRingWindow call; nothing in this class clears it, so polling
        /// continues from then on.
        /// </summary>
        bool bStartCheckWindow = false;

        /// <summary>
        /// Holds the id RegisterWindowMessage returns for "SRHideKeyboard"; any process registering
        /// that string gets the same id.
        /// </summary>
        private static uint iSRRequestToHideKeyboard;

        /// <summary>
        /// Private, so construction only happens through Instance. The ring window is initialised
        /// before this object takes the TouchEngineUser slot and before either timer exists.
        /// </summary>
        private TrayController()
        {

            // The ring is set up before this object registers with the engine.
            GestureRingWindow.Instance.GestureRingWindowInitial();

            TouchEngineManager.Instance.TouchEngineUser = this;
            TouchEngineManager.Instance.traycontroller_ITouchEngineUser = this;

            this.checkWHTimer = new System.Windows.Threading.DispatcherTimer();
            this.checkWHTimer.Interval = System.TimeSpan.FromSeconds(2.5);
            this.checkWHTimer.Tick += new System.EventHandler(this.checkWHTimer_Tick);
            Microsoft.Win32.SystemEvents.UserPreferenceChanged += SystemEvents_UserPreferenceChanged;

            this.checkKBTimer = new System.Windows.Threading.DispatcherTimer();
            this.checkKBTimer.Interval = System.TimeSpan.FromSeconds(1);
            this.checkKBTimer.Tick += new System.EventHandler(this.checkKBTimer_Tick);
            this.checkKBTimer.Start();
        }

        public static TrayController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TrayController();
                }
                return instance;
            }
        }

        /// <summary>
        /// The getter reports true whatever was last assigned; only the setter affects the icon.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return true;
            }
            set
            {
                // The tray icon and its menu are made on the first assignment.
                if (notifyIcon == null)
                {
                    SetUpContextMenu();
                }
                notifyIcon.Visible = value;
            }
        }

        #region ITouchEngineUser
        /// <summary>
        /// The tray controller is the engine user only while the ring is hidden; apart from
        /// GrabRecognized, these members answer with fixed values or ignore the call.
        /// </summary>
        public TouchEngineUserGestureMode Mode
        {
            get
            {
                return TouchEngineUserGestureMode.RecognizeAndRecord;
            }
            set
            {
            }
        }

        public IGesture SelectedGesture
        {
            get
            {
                return null;
            }
        }

        public GestureEventTypes SelectedGestureType
        {
            get;
            set;
        }

        public bool RecognizeSelectedGestureOnly
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public bool EditorRingWindowStateMaximized
        {
            get
            {
                return true;
            }
        }

        public bool CheckHandleGesture(Point location)
        {
            return false;
        }

        public void GestureStarted()
        {
        }

        public void GestureProgress(Point location)
        {
        }

        public void GestureStartedRecording()
        {
        }

        public void GestureRecorded()
        {
        }

        public void GestureRecognized(IGesture gesture)
        {
        }

        public void GestureNotRecognized()
        {
        }

        public void GestureCollision(IGesture gesture)
        {
        }

        public void GestureInvalid()
        {
        }

        /// <summary>
        /// The call is re-sent to the dispatcher thread with Invoke, which blocks the calling
        /// thread until the UI work is done. With bStart false, only the grab start time is
        /// recorded. With bStart true and bKeepEditor true, nothing happens whether or not the ring
        /// is hidden. With bKeepEditor false, the ring is shown at the grab point.
        /// </summary>
        public void GrabRecognized(Point location, bool bKeepEditor, bool bStart)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(
                      new Action<Point, bool, bool>(GrabRecognized), new object[] { location, bKeepEditor, bStart });
                return;
            }

            if (bStart == false)
            {
                GestureRingWindow.Instance.GrabStartTime = DateTime.Now;
                return;
            }

            if (bKeepEditor == true)
            {                            
                if (GestureRingWindow.Instance.Visibility == Visibility.Hidden)
                {
                    return;
                }                
            }   
            else            
                ShowGestureRingWindow(location);
        }

        public void PathGestureEnabled()
        {            
        }


        public void CheckTouchOnPoseView(Point location)
        {
        }
        #endregion


        /// <summary>
        /// Compares the width cached by TouchEngineManager with the primary screen width. On a
        /// mismatch it re-reads the screen, then force-shows the ring with the (-1, -1) marker so
        /// the bARShown guard is bypassed.
        /// </summary>
        private void checkWHTimer_Tick(object sender, EventArgs e)
        {
            checkWHTimer.Stop();

            if (TouchEngineManager.Instance.myWidth != SystemParameters.PrimaryScreenWidth)
            {
                TouchEngineManager.Instance.GetScreen();

                ShowGestureRingWindow(new Point(-1, -1));
                
                GestureRingWindow.Instance.Width += 1; //width changed, event happen again
            }
        }

        /// <summary>
        /// A location of (-1, -1) means a forced show at the origin; any other point is refused
        /// while bARShown is true, so a second grab cannot restart the ring. When the window is
        /// taller than wide, the point is recomputed. For example, width 1080, height 1920 and DPI
        /// ratio 1.5 give X = 1080 / 4.5 = 240 and Y = 1920 / 3 = 640.
        /// </summary>
        public void ShowGestureRingWindow(Point location)
        {
            if (location.X == -1 && location.Y == -1)
            {
                location.X = 0;
                location.Y = 0;
            }
            else
            {
                if (TouchEngineManager.Instance.bARShown == true)
                {                    
                    return;
                }
            }
         
            GestureRingWindow.Instance.Left = TouchEngineManager.Instance.myLeft;
            GestureRingWindow.Instance.Top = TouchEngineManager.Instance.myTop;
            GestureRingWindow.Instance.Width = TouchEngineManager.Instance.myWidth;
            GestureRingWindow.Instance.Height = TouchEngineManager.Instance.myHeight;

            if (GestureRingWindow.Instance.Height > GestureRingWindow.Instance.Width)
            {
                location.X = TouchEngineManager.Instance.myWidth / (TouchEngineManager.Instance.myDPIRatio * 3);
                location.Y = TouchEngineManager.Instance.myHeight / (TouchEngineManager.Instance.myDPIRatio * 2);
            }

            // The TouchEngineUser slot goes to the ring before Show, so gestures during the
            // startup animation reach the ring rather than this controller.
            TouchEngineManager.Instance.SetEventMode(false);
            GestureRingWindow.Instance.SliderAppList.ScaleSliderList(TouchEngineManager.Instance.myDPIRatio);
            // The slider list is kept transparent while the window is shown, then made opaque.
            GestureRingWindow.Instance.SliderAppList.SetOpacity(0);
            TouchEngineManager.Instance.TouchEngineUser = GestureRingWindow.Instance.GestureRing;
            GestureRingWindow.Instance.GestureRing.Reset();
            
            GestureRingWindow.Instance.CheckExclusiveApp();            

            GestureRingWindow.Instance.Show();
            GestureRingWindow.Instance._visRecord = Visibility.Visible;
            // Reset the opacity to 1. This allows the Pathway background
            // to show when Background is collapsed out.
            GestureRingWindow.Instance.SliderAppList.SetOpacity(1);
            // The ring centre and slider position take the final location, including the portrait
            // recalculation above.
            GestureRingWindow.Instance.GestureRing.SetRingCenter(location);
            GestureRingWindow.Instance.SliderAppList.SetPosition(location, GestureRingWindow.Instance.Left, GestureRingWindow.Instance.Top, GestureRingWindow.Instance.Width, GestureRingWindow.Instance.Height);
            GestureRingWindow.Instance.GestureRing.RunStartupAnimations();

            // Let the user have some time to play around and then remove the Liquid Ring
            GestureRingWindow.Instance.GestureRing.StartRingTimeoutTimer();
            

            // Let TouchEngineManager know that we're active and need gestures to come back to us.
            TouchEngineManager.Instance.bgestureEditorOrRingWindowOn = true;
            TouchEngineManager.Instance.bARShown = true;

            // Enables the Hide item and switches on the once-a-second polling in
            // checkKBTimer_Tick.
            CheckWindowOpsForHideMenuItem();
        }

        private void SystemEvents_UserPreferenceChanged(object sender, Microsoft.Win32.UserPreferenceChangedEventArgs e)
        {
            // A resize or rotation is checked once the display has settled.
            checkWHTimer.Start();
        }

        /// <summary>
        /// Undoes ShowGestureRingWindow: it stops the ring timeout timer, hides the window, and
        /// returns the TouchEngineUser slot to this controller. It does not clear bARShown; Hide
        /// does that.
        /// </summary>
        public void HideGestureRingWindow()
        {        
            if (showGestureRingMenuItem != null)
            {
                showGestureRingMenuItem.Enabled = true;
            }
            GestureRingWindow.Instance.SliderAppList.HideSliderBackground();
            GestureRingWindow.Instance.GestureRing.ShrinkOverlay();
            GestureRingWindow.Instance.GestureRing.Reset();
            GestureRingWindow.Instance.GestureRing.StopRingTimeoutTimer();
            GestureRingWindow.Instance.Visibility = Visibility.Hidden;
            GestureRingWindow.Instance._visRecord = Visibility.Hidden;

            TouchEngineManager.Instance.TouchEngineUser = this;
            TouchEngineManager.Instance.SetEventMode(true);
        }

        /// <summary>
        /// bgestureEditorOrRingWindowOn is cleared before the ring is hidden, and bARShown only
        /// afterwards. With bOnlyRing false, message 0x10 is also posted to the first top-level
        /// window titled "Gesture Editor"; if there is none, that step is skipped.
        /// </summary>
        public void Hide(Boolean bOnlyRing)
        {            
            // Let TouchEngineManager know that we're no longer active and gestures should be discarded until we turn them
            TouchEngineManager.Instance.bgestureEditorOrRingWindowOn = false;

            HideGestureRingWindow();

            if (bOnlyRing == false)
            {
                IntPtr hwnd = App.FindWindow(null, "Gesture Editor");
                if (hwnd != IntPtr.Zero)
                {
                    App.PostMessage(hwnd, 0x10, 0, 0);
                }
            }
            TouchEngineManager.Instance.bARShown = false;

            GestureRingWindow.Instance.loadingwindow_display = false;
        }

        /// <summary>
        /// (0, 0) is not the (-1, -1) marker, so this is ignored while bARShown is set. The
        /// broadcast that follows still goes out either way.
        /// </summary>
        private void GestureRing_Click(object sender, EventArgs e)
        {       
            ShowGestureRingWindow(new Point(0, 0));            
          
            iSRRequestToHideKeyboard = Win32.RegisterWindowMessage("SRHideKeyboard");           

            IntPtr result;
            IntPtr HWND_BROADCAST = new IntPtr(0xFFFF);
            // Each top-level window gets up to 10 ms to answer, so a hung window cannot stall the
            // menu click for long.
            Win32.SendMessageTimeout(HWND_BROADCAST, iSRRequestToHideKeyboard,
                    IntPtr.Zero, IntPtr.Zero, Win32.SendMessageTimeoutFlags.SMTO_NORMAL, 10,
                    out result);           
        }
         
        /// <summary>
        /// Runs only once, from the IsVisible setter. The icon is loaded from an application pack
        /// resource. Hide starts disabled until the ring is first shown.
        /// </summary>
        private void SetUpContextMenu()
        {

            this.notifyIcon = new NotifyIcon();
            this.notifyIcon.Text = TrayControllerResources.GestureManagerText;
            var uri = new Uri("pack://application:,,,/Images/AlririoRing.ico");
            var sri = System.Windows.Application.GetResourceStream(uri);
            this.notifyIcon.Icon = new System.Drawing.Icon(sri.Stream);

            this.notifyIcon.MouseUp += NotifyIcon_MouseUp;
            this.notifyIcon.ContextMenuStrip = new ContextMenuStrip();
            this.showGestureRingMenuItem = new ToolStripMenuItem(TrayControllerResources.ShowGestureRingText, null, GestureRing_Click);                        
            this.hideMenuItem = new ToolStripMenuItem(TrayControllerResources.HideAllText, null, Hide_Click);
            this.exitMenuItem = new ToolStripMenuItem(TrayControllerResources.ExitText, null, Exit_Click);
            this.hideMenuItem.Enabled = false;
            this.notifyIcon.ContextMenuStrip.Items.AddRange(new ToolStripItem[] { this.showGestureRingMenuItem, this.hideMenuItem, this.exitMenuItem });

        }

        private void Hide_Click(object sender, EventArgs e)
        {
            Hide(false);
        }

        private void Exit_Click(object sender, EventArgs e)
        {
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// Left clicks call NotifyIcon's non-public ShowContextMenu through reflection, so a left
        /// click opens the same menu as a right click.
        /// </summary>
        private void NotifyIcon_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                System.Reflection.MethodInfo mi = typeof(NotifyIcon).GetMethod("ShowContextMenu", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                mi.Invoke(notifyIcon, null);
            }
        }
        #region IDisposable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the icon and the three menu items only when called from Dispose; each is
        /// null-checked because the menu may never have been built.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (notifyIcon != null)
                {
                    notifyIcon.Dispose();
                }
                if (showGestureRingMenuItem != null)
                {
                    showGestureRingMenuItem.Dispose();
                }
                if (hideMenuItem != null)
                {
                    hideMenuItem.Dispose();
                }
                if (exitMenuItem != null)
                {
                    exitMenuItem.Dispose();
                }
            }
        }
        #endregion     

        private void CheckWindowOpsForHideMenuItem()
        {
            if (hideMenuItem != null)
            {
                hideMenuItem.Enabled = true;
            }

            bStartCheckWindow = true;

        }

        /// <summary>
        /// Once polling is on, Hide is enabled while the ring is visible or a "Gesture Editor"
        /// window exists, and disabled when neither is present. Before the menu exists, it does
        /// nothing.
        /// </summary>
        private void checkKBTimer_Tick(object sender, EventArgs e)
        {            
            if (hideMenuItem != null && bStartCheckWindow == true)
            {
                IntPtr hwnd = IntPtr.Zero;

                if (GestureRingWindow.Instance.Visibility == Visibility.Hidden)
                {
                    hwnd = App.FindWindow(null, "Gesture Editor");
                    if (hwnd == IntPtr.Zero)
                    {
                        hideMenuItem.Enabled = false;
                        return;
                    }   
                    else
                    {
                        hideMenuItem.Enabled = true;                        
                    }            
                }
                else
                {
                    hideMenuItem.Enabled = true;        
                }
            }
        }

        /// <summary>
        /// Copies the engine's cached bounds onto the ring window only when myScreenHelper is set.
        /// It returns true in both cases, so the result says nothing about whether the bounds were
        /// copied.
        /// </summary>
        public bool CheckAndSetScreen()
        {
            if (TouchEngineManager.Instance.myScreenHelper != null)
            {
                GestureRingWindow.Instance.Left = TouchEngineManager.Instance.myLeft;
                GestureRingWindow.Instance.Top = TouchEngineManager.Instance.myTop;
                GestureRingWindow.Instance.Width = TouchEngineManager.Instance.myWidth;
                GestureRingWindow.Instance.Height = TouchEngineManager.Instance.myHeight;
            }
            return true;
        }

    }
}
