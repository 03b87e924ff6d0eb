/*
 * A full-screen prompt that covers the upper screen, shows localized info text with a confirm
 * button and an optional launch button, and closes on either button or on the broadcast close
 * request. The text setters must be called before the window loads, because OnLoaded copies the
 * stored strings into the controls once. ScaleRelocation sizes the window to the upper screen and
 * scales the canvas from a 1366 by 768 design; it runs directly on moves and on icon or desktop
 * preference changes, and through a timer on display setting changes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace MyJournalsNS
{
    public partial class NoBrowserDialog : Window
    {
        /// <summary>
        /// Raised just before the dialog closes when the launch button is pressed; with no
        /// subscribers the dialog simply closes.
        /// </summary>
        public delegate void LaunchDelegate();
        public event LaunchDelegate LaunchEvent;

        public delegate void ConfirmDelegate();
        public event ConfirmDelegate ConfirmEvent;

        /// <summary>
        /// Read only in OnLoaded; while null the launch button keeps its template text.
        /// </summary>
        private string LaunchText;
        public string InfoText;

        /// <summary>
        /// Screen bounds are in physical pixels and are divided by these to get WPF units: 1920
        /// pixels at a ratio of 1.5 become 1280.
        /// </summary>
        private double dpiRatioX;
        private double dpiRatioY;

        uint uMID_SRRequestToClose;

        /// <summary>
        /// Delays the rescale after a display settings change; the tick turns the timer off, so
        /// each enablement leads to one ScaleRelocation about 1.5 seconds later.
        /// </summary>
        private DispatcherTimer DisplaySettingsChangedTimer;

        public NoBrowserDialog()
        {
            InitializeComponent();

            SharedUtilities.ScreenResolutionHelper.GetDpiRatioWin32(out this.dpiRatioX, out this.dpiRatioY);

            System.Windows.Forms.Screen screen = SharedUtilities.ScreenResolutionHelper.GetLowerScreen();
            Top = ((double)screen.Bounds.Top) / dpiRatioY;

            ScaleRelocation();

            // Same name as AlririoRing.close, so every broadcast of that message also closes this
            // dialog.
            uMID_SRRequestToClose = MyWindowMessage.Win32.RegisterWindowMessage("SRRequestToClose");

            DisplaySettingsChangedTimer = new DispatcherTimer();
            DisplaySettingsChangedTimer.Interval = new TimeSpan(0, 0, 0, 0, 1500);
            DisplaySettingsChangedTimer.Tick += new EventHandler(DisplaySettingsChangedTimer_Tick);
            DisplaySettingsChangedTimer.IsEnabled = false;

            Loaded += OnLoaded;
        }

        private void DisplaySettingsChangedTimer_Tick(object sender, EventArgs e)
        {
            DisplaySettingsChangedTimer.IsEnabled = false;
            ScaleRelocation();
        }

        private void SystemEvents_DisplaySettingsChanged(object s, EventArgs ev)
        {
            DisplaySettingsChangedTimer.IsEnabled = true;
        }

        private void SystemEvents_UserPreferenceChanged(object s2, Microsoft.Win32.UserPreferenceChangedEventArgs e2)
        {
            // Only icon and desktop preference changes rescale, and they do so at once without the
            // timer.
            if (e2.Category == Microsoft.Win32.UserPreferenceCategory.Icon ||
                e2.Category == Microsoft.Win32.UserPreferenceCategory.Desktop)
            {
                ScaleRelocation();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // 這些事件如果註冊在建構子的時候，
            // 會發生在Browser Target啟動後此視窗重新拉到第1個螢幕最上面，
            // 原因不可知，所以才註冊在此
            LocationChanged += (object s, EventArgs ev) => { ScaleRelocation(); };
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
            Microsoft.Win32.SystemEvents.UserPreferenceChanged += SystemEvents_UserPreferenceChanged;
            // SystemEvents are static, so these handlers are removed on close or they would keep
            // the closed window reachable and still receiving notifications.
            Closed += (object s3, EventArgs e3) =>
            {
                Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
                Microsoft.Win32.SystemEvents.UserPreferenceChanged -= SystemEvents_UserPreferenceChanged;
                DisplaySettingsChangedTimer.IsEnabled = false;
            };

            string TargetAppHint = SharedUtilities.MUISetting.GetMUIString(null, "MyJournalsNS", "MyJournal", "NoBrowserText");
            string TargetAppConfirm = SharedUtilities.MUISetting.GetMUIString(null, "MyJournalsNS", "MyJournal", "OKText");

            // A text given by set_information_text before the window loads is kept.
            if (InfoText == null)
            {
                InfoText = TargetAppHint;
            }
            // The template must be applied before FindName can reach the named parts inside it;
            // otherwise the lookup returns null and setting Text throws.
            confirm_btn.ApplyTemplate();
            confirm_btn.Template.FindName("RunOK", confirm_btn);
            TextBlock confirm = confirm_btn.Template.FindName("btn_text", confirm_btn) as TextBlock;
            confirm.Text = TargetAppConfirm;

            if (this.LaunchText != null)
            {
                TextBlock launch = launch_btn.Template.FindName("btn_text", launch_btn) as TextBlock;
                launch.Text = this.LaunchText;
            }
            if (this.InfoText != null)
            {
                info_text.Text = InfoText;
            }

            confirm_btn.Click += new RoutedEventHandler(confirm_btn_Click);
            launch_btn.Click += new RoutedEventHandler(launch_btn_Click);

            // for No decoration to hide from Task Switcher 
            System.Windows.Interop.WindowInteropHelper wih = new System.Windows.Interop.WindowInteropHelper(this);
            SharedUtilities.DesktopHelper.HideWindowFromTaskSwitcher(wih.Handle);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The HwndSource exists only once the native window is created, so the hook is added
            // here rather than in the constructor.
            System.Windows.Interop.HwndSource source = PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource;
            if (source != null)
            {
                source.AddHook(this.WndProc);
            }
        }

        public virtual IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Close is queued through the dispatcher rather than called inside the hook, so the
            // window is torn down after message handling returns; handled stays false, so other
            // hooks still see the message.
            if (msg == uMID_SRRequestToClose)
            {
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() =>
                {
                    Close();
                }), null);
            }
            return IntPtr.Zero;
        }

        private void ScaleRelocation()
        {
            double x, y;
            double newWidth = 0, newHeight = 0;

            System.Windows.Forms.Screen screen = SharedUtilities.ScreenResolutionHelper.GetUpperScreen();

            x = ((double)screen.Bounds.Left) / dpiRatioX;
            y = ((double)screen.Bounds.Top) / dpiRatioY;

            Left = x;
            Top = y;

            newWidth = ((double)screen.Bounds.Width) / dpiRatioX;
            newHeight = ((double)screen.Bounds.Height) / dpiRatioY;

            this.Width = newWidth;
            this.Height = newHeight;

            // The longer side sets X and the shorter sets Y, so orientation does not change the
            // factors: 1920 by 1080 units gives about 1.41 for both, and a 1080 by 1920 screen
            // gives the same.
            System.Windows.Media.ScaleTransform trans = new System.Windows.Media.ScaleTransform(System.Math.Max(newWidth, newHeight) / 1366,
                                                                                                 System.Math.Min(newWidth, newHeight) / 768,
                                                                                                 newWidth / 2.0, newHeight / 2.0);
            mainCanvas.LayoutTransform = trans;

            Left = Double.NaN;
            Top = Double.NaN;
        }

        private bool IsOnTop()
        {
            if (Left < 1 && Left >= 0 && Top < 1 && Top >= 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private void confirm_btn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void launch_btn_Click(object sender, RoutedEventArgs e)
        {
            if (LaunchEvent != null)
            {
                LaunchEvent();
            }
            this.Close();
        }

        public void set_launch_button_visible(bool visible)
        {
            if (!visible)
            {
                // Hidden keeps the button's layout space, so the other elements do not shift.
                launch_btn.Visibility = Visibility.Hidden;
            }
            else
            {
                launch_btn.Visibility = Visibility.Visible;
            }
        }

        public void set_launch_button_text(string text)
        {
            // A null text is ignored and any earlier value stays; the text reaches the button only
            // when the window loads.
            if (text == null)
            {
                return;
            }
            this.LaunchText = text;
        }

        public void set_information_text(string text)
        {
            // Null is ignored; a value set after loading is stored but not shown, since info_text
            // is filled only in OnLoaded.
            if (text == null)
            {
                return;
            }
            this.InfoText = text;
        }
    }
}
