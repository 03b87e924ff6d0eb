/*
 * A delete confirmation dialog that reports the user's answer through the Finish event (true or
 * false) and then hides itself rather than closing. The constructor reads the DPI ratios, wires
 * the Yes and No button helpers and prepares a paused timer. OnLoaded subscribes to move and
 * system display events, hides the window from the task switcher and fills in the localized texts.
 * ScaleRelocation is the shared step: it fits the window to the upper screen and scales the canvas
 * from a 1366x768 layout.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MyJournalsNS
{
    /// <summary>
    /// Interaction logic for DelDialog.xaml
    /// </summary>
    public partial class DelDialog : Window
    {
        /// <summary>
        /// These divide physical screen pixels into WPF units. They are set only in the constructor
        /// and reused by every ScaleRelocation call.
        /// </summary>
        double dpiRatioX;
        double dpiRatioY;
        /// <summary>
        /// Debounces DisplaySettingsChanged: each event re-enables the timer, and after 1.5 seconds
        /// the tick relocates the window once.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer DisplaySettingsChangedTimer;
        public DelDialog()
        {
            InitializeComponent();
            SharedUtilities.ScreenResolutionHelper.GetDpiRatioWin32(out dpiRatioX, out dpiRatioY);
            System.Windows.Forms.Screen WorkScreen = SharedUtilities.ScreenResolutionHelper.GetLowerScreen();
            // The first Top comes from the lower screen, but ScaleRelocation on the next line
            // moves the window to the upper screen.
            this.Top = WorkScreen.Bounds.Top / dpiRatioY;
            ScaleRelocation();
            SharedUtilities.CommonButtonHelper btn1 = new SharedUtilities.CommonButtonHelper(YesBtn,YesBtn_N,YesBtn_P);
            btn1.Click += OnYesBtnClick;

            SharedUtilities.CommonButtonHelper btn2 = new SharedUtilities.CommonButtonHelper(NoBtn, NoBtn_N, NoBtn_P);
            btn2.Click += OnNoBtnClick;

            DisplaySettingsChangedTimer = new System.Windows.Threading.DispatcherTimer();
            DisplaySettingsChangedTimer.Interval = new TimeSpan(0, 0, 0, 0, 1500);
            DisplaySettingsChangedTimer.Tick += DisplaySettingsChangedTimer_Tick;
            DisplaySettingsChangedTimer.IsEnabled = false;
            this.Loaded += new RoutedEventHandler(OnLoaded);
        }
        void DisplaySettingsChangedTimer_Tick(object sender, EventArgs e)
        {
            // Disabling the timer first makes each tick one-shot until the next display change
            // re-arms it.
            DisplaySettingsChangedTimer.IsEnabled = false;
            ScaleRelocation();
        }
        void OnLoaded(Object sender, RoutedEventArgs e)
        {
            this.LocationChanged += (s, e2) => { ScaleRelocation(); };
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += (s, e2) => {
                DisplaySettingsChangedTimer.IsEnabled = true;
            };
            Microsoft.Win32.SystemEvents.UserPreferenceChanged += (s2, e2) =>
            {
                // Only icon and desktop preference changes trigger a re-layout; all other
                // categories are ignored.
                if (e2.Category == Microsoft.Win32.UserPreferenceCategory.Icon ||
                    e2.Category == Microsoft.Win32.UserPreferenceCategory.Desktop)
                {
                    ScaleRelocation();
                }
            };

            // The window handle exists by the time Loaded fires, so it is read here rather than in
            // the constructor.
            var interopHelper = new System.Windows.Interop.WindowInteropHelper(this);
            // Hide from Alt-Tab
            SharedUtilities.DesktopHelper.HideWindowFromTaskSwitcher(interopHelper.Handle);

            string MUIClipText = SharedUtilities.MUISetting.GetMUIString(null, @"MyJournalsNS", @"MyJournal", @"DeleteClipText");
            string MUIYesText = SharedUtilities.MUISetting.GetMUIString(null, @"MyJournalsNS", @"MyJournal", @"YesText");
            string MUINoText = SharedUtilities.MUISetting.GetMUIString(null, @"MyJournalsNS", @"MyJournal", @"NoText");
            DisplayMsg.Text = MUIClipText;
            // Each button label has two text blocks, and both get the same string.
            YesText1.Text = MUIYesText;
            YesText2.Text = MUIYesText;
            NoText1.Text = MUINoText;
            NoText2.Text = MUINoText;

        }
        private void ScaleRelocation()
        {
            double X = 0, Y = 0, WinWidth = 0, WinHeight = 0;
            System.Windows.Forms.Screen WorkScreen = SharedUtilities.ScreenResolutionHelper.GetUpperScreen();

            X = WorkScreen.Bounds.Left / dpiRatioX;
            Y = WorkScreen.Bounds.Top / dpiRatioY;
            WinWidth = WorkScreen.Bounds.Width / dpiRatioX;
            WinHeight = WorkScreen.Bounds.Height / dpiRatioY;
            this.Left = X;
            this.Top = Y;
            this.Width = WinWidth;
            this.Height = WinHeight;
            // The longer side is measured against 1366 and the shorter against 768. For example,
            // 1920x1080 at ratio 1 gives 1920/1366 ≈ 1.41 and 1080/768 ≈ 1.41, and a 1080x1920
            // screen gives the same factors.
            double ScaleX = Math.Max(WinWidth, WinHeight) / 1366;
            double ScaleY = Math.Min(WinWidth, WinHeight) / 768;
            ScaleTransform myScaleTransform = new ScaleTransform(ScaleX, ScaleY, WinWidth / 2, WinHeight / 2);
            this.mainCanvas.LayoutTransform = myScaleTransform;
            this.Left = Double.NaN;
            this.Top = Double.NaN;
        }
        private bool IsOnTop()
        {
            // Returns true only when both Left and Top lie in [0, 1); a NaN position fails every
            // comparison and returns false.
            if (this.Left < 1 && this.Left >= 0 && this.Top < 1 && this.Top >= 0)
                return true;
            else
                return false;
        }
        private void OnYesBtnClick()
        {
            // Finish is raised before the dialog hides; with no subscriber, the dialog only hides.
            if (Finish != null)
                Finish(true);
            this.Visibility = System.Windows.Visibility.Hidden;
        }
        private void OnNoBtnClick()
        {
            if (Finish != null)
                Finish(false);
            this.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// The handler receives true for Yes and false for No.
        /// </summary>
        public delegate void FinishHandler(bool yes);
        public event FinishHandler Finish;
    }
}
