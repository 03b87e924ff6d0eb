using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using GestureEventManager;
using Intel.TouchLib_Shim;
using System.Collections.Generic;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.IO;
using GestureManager.Resources;
using Point = System.Windows.Point;

namespace GestureManager
{
    /// <summary>
    /// Interaction logic for GestureRing.xaml
    /// </summary>
    public partial class GestureRing : UserControl, ITouchEngineUser
    {
        #region private fields

        //gesture text delay time
        private const double GestureTextDelay = 1000;

        //gesture ring timeout
        private const double RingTimeout = 10000;

        //ring positions
        private const int RingPositions = 6;

        //gesture text dispatcher
        private DispatcherTimer gestureTextTimer;

        //gesture ring timeout
        private DispatcherTimer ringTimeoutTimer;

        #endregion private fields

        #region branch ring

        /// <summary>
        /// Launch buttons in ring-slot order. After SpaceButtonsForRing pads it, it holds six
        /// entries, and an index here is the same sector index that DoHitTest returns and
        /// selectbutton uses.
        /// </summary>
        private List<LaunchButtonStackPanel> buttonList;
        /// <summary>
        /// Scratch flag: CheckHandleGesture clears it before each hit test and
        /// HitTestResultCallback sets it when an Ellipse is under the point.
        /// </summary>
        private bool isGestureHitTestSuccessful;
        /// <summary>
        /// Set to true when MakeCustomerConfiguredRingAppLaunchButtons runs.
        /// </summary>
        private bool areApplicationLaunchButtonsCreated;
        /// <summary>
        /// Holds the last answer CheckHandleGesture returned; it is false after a hit-test
        /// exception.
        /// </summary>
        private bool IsHandleGesture = false;
        /// <summary>
        /// Has a 1 ms interval, so it ticks on an early dispatcher pass after GestureStarted
        /// returns; its tick stops it and grows the overlay once.
        /// </summary>
        private DispatcherTimer ringpathoverlayTimer;
        /// <summary>
        /// Started by Ring_Loaded; 200 ms later its tick shows LayoutRoot and runs the startup
        /// animation once.
        /// </summary>
        private DispatcherTimer ringstartanimationTimer;
        /// <summary>
        /// RunStartupAnimations picks one of these two storyboards by the side of the control the
        /// ring centre is on. Each is null if its resource is not a Storyboard.
        /// </summary>
        private Storyboard _sb_startanimation;
        private Storyboard _sb_startanimation_counterclockwise;
        /// <summary>
        /// Gates stylus selection. It is false during the startup animation and while a gesture is
        /// traced, and true once the animation completes or a gesture result arrives. While it is
        /// false, stylus events only clear the highlight.
        /// </summary>
        private bool buttonsactive;
        /// <summary>
        /// Last ring centre fixed by SetRingCenter; RunStartupAnimations reads its X. It stays
        /// (0,0) until SetRingCenter is called.
        /// </summary>
        private Point center;
        #endregion

        #region constructor
        /// <summary>
        /// constructor
        /// </summary>
        public GestureRing()
        {
            // Must run before Reset and the resource lookups below, because they use named
            // elements and resources from the XAML.
            InitializeComponent();
            areApplicationLaunchButtonsCreated = false;

            // The number given is only the capacity. The list starts empty and is filled in
            // Ring_Loaded.
            buttonList = new List<LaunchButtonStackPanel>(RingPositions);
            // Adds one highlight flag for each sector 0 to 5, because selectbutton indexes this
            // list directly. The field initializer has already created the list before this body
            // runs.
            buttondownlist.Add(false);
            buttondownlist.Add(false);
            buttondownlist.Add(false);
            buttondownlist.Add(false);
            buttondownlist.Add(false);
            buttondownlist.Add(false);

            // Clears the path and sets the default status text so the ring starts blank.
            Reset();

            // This DispatcherTimer overload starts the timer at once. About one second after
            // construction, GestureTextTimer_Elapsed runs, stops the timer, shrinks the overlay
            // and resets; after that, each recognition result restarts the timer.
            gestureTextTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(GestureTextDelay),
                DispatcherPriority.Normal, GestureTextTimer_Elapsed, this.Dispatcher);
            // This timer is also started by its constructor overload; its tick handler only stops
            // it again.
            ringTimeoutTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(RingTimeout),
                DispatcherPriority.Normal, RingTimeoutTimer_Elapsed, this.Dispatcher);

            #region branch ring
            // Created disabled; GestureStarted starts it.
            ringpathoverlayTimer = new DispatcherTimer();
            ringpathoverlayTimer.Interval = TimeSpan.FromMilliseconds(1);
            ringpathoverlayTimer.Tick += RingPathOverlayTimer_Elapsed;
            ringpathoverlayTimer.IsEnabled = false;

            // Created disabled; Ring_Loaded starts it.
            ringstartanimationTimer = new DispatcherTimer();
            ringstartanimationTimer.Interval = TimeSpan.FromMilliseconds(200);
            ringstartanimationTimer.Tick += RingStartAnimationTimer_Elapsed;
            ringstartanimationTimer.IsEnabled = false;
            
            this._sb_startanimation = this.Resources["RingStartAnimationClockwise"] as Storyboard;
            this._sb_startanimation_counterclockwise = this.Resources["RingStartAnimationCounterClockwise"] as Storyboard;
            #endregion
        }
        #endregion

        #region constructor
        /// <summary>
        /// ring load
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void Ring_Loaded(object sender, RoutedEventArgs e)
        {
            // Reads the registry and fills buttonList to six entries, which selectbutton and the
            // stylus handlers index without checks.
            MakeCustomerConfiguredRingAppLaunchButtons();

            // The gesture area in the middle of the ring; CheckHandleGesture claims gestures that
            // start on it.
            GestureEllipse.Width = App.my_SettingClass.GestureRingEllipseHeightWidth;
            GestureEllipse.Height = App.my_SettingClass.GestureRingEllipseHeightWidth;

            GesturePathOutside.PathBackground.Stretch = Stretch.Fill;

            // Insets the outer path's stretched background by 20 device-independent pixels on
            // every side.
            GesturePathOutside.PathBackground.Margin = new Thickness(20);

            // Delays the reveal by 200 ms. The tick makes LayoutRoot visible and starts the
            // startup animation.
            ringstartanimationTimer.Start();
        }
        #endregion

        #region branch ring      

        /// <summary>
        /// Disables stylus selection, then spins the ring in from the side the centre is on. A
        /// centre left of half the control's width plays the clockwise storyboard; any other centre
        /// plays the counterclockwise one. Example: with ActualWidth 800, center.X 200 gives
        /// clockwise and center.X 400 gives counterclockwise.
        /// </summary>
        public void RunStartupAnimations()
        {
            buttonsactive = false;
            if (this.center.X < this.ActualWidth / 2)
            {
                this._sb_startanimation.Begin();
            }
            else
            {
                this._sb_startanimation_counterclockwise.Begin();
            } 
        }

        /// <summary>
        /// Re-enables stylus selection once the startup animation finishes.
        /// </summary>
        private void RingStartAnimation_Completed(object sender, EventArgs e)
        {
            buttonsactive = true;
        }
          

        /// <summary>
        /// Render the ring buttons for the configured application list. The list of applications, descriptions and bitmaps is read from the registry
        /// </summary>
        private void MakeCustomerConfiguredRingAppLaunchButtons()
        {
            // b counts only the buttons actually created, so a subkey that yields no button does
            // not use up a ring slot.
            int b = 0;
            areApplicationLaunchButtonsCreated = true;


            // Open Registry Loop.

            RegistryKey localMachineKey;
            RegistryKey AP_ReadKey;

            localMachineKey = Registry.LocalMachine;
            // Opened read-only. If the key is missing, the ring is built from six empty buttons.
            AP_ReadKey = localMachineKey.OpenSubKey(@"Software\OEM\SRTouchEngineAndApplicationSuite\Alririo Ring\AppList");

            if (AP_ReadKey != null)
            {
                LaunchButtonStackPanel button = null;

                // Subkeys are taken in the order GetSubKeyNames returns them. Once six buttons
                // exist, later subkeys are still enumerated but skipped.
                foreach (string AppName in AP_ReadKey.GetSubKeyNames())
                {

                    if (b < 6)
                    {

                        RegistryKey RK_AppName = AP_ReadKey.OpenSubKey(AppName);

                        // When this returns null, the subkey is passed over and b stays the same.
                        button = LaunchButtonStackPanel.MakeLaunchButtonStackPanel(RK_AppName);

                        if (button != null)
                        {
                            buttonList.Add(button);
                            // The b-th created button goes into GridButton0 to GridButton5 in
                            // creation order. Padding buttons added later are placed in no grid.
                            switch (b)
                            {
                                case 0:
                                    GridButton0.Children.Add(button);
                                    break;
                                case 1:
                                    GridButton1.Children.Add(button);
                                    break;
                                case 2:
                                    GridButton2.Children.Add(button);
                                    break;
                                case 3:
                                    GridButton3.Children.Add(button);
                                    break;
                                case 4:
                                    GridButton4.Children.Add(button);
                                    break;
                                case 5:
                                    GridButton5.Children.Add(button);
                                    break;
                            }
                            b++;
                        }
                        // Closed whether or not a button was made from it.
                        RK_AppName.Close();
                    }

                }
                AP_ReadKey.Close();
            }

            // Pads buttonList to exactly six entries, spreading the real buttons around the ring,
            // and numbers each slot.
            this.SpaceButtonsForRing(buttonList);
            b = 0;


            // Both offsets scale with the DPI ratio; at 1.5 they are 30 and 15.
            double lowerSectorOffset = 20 * TouchEngineManager.Instance.myDPIRatio;
            double upperSectorOffset = 10 * TouchEngineManager.Instance.myDPIRatio;

            // Slots 1 and 5 shift their description by the larger offset and slots 2 and 4 by the
            // smaller one, in opposite directions on the two sides. Slots 0 and 3 keep their
            // margin.
            for (; b < buttonList.Count; b++)
            {
                if (b == 1)
                {
                    buttonList[b].DescriptionGrid.Margin = new Thickness(lowerSectorOffset, 0, 0, 0);
                }
                if (b == 2)
                {
                    buttonList[b].DescriptionGrid.Margin = new Thickness(-1*upperSectorOffset, 0, 0, 0);
                }
                if (b == 4)
                {
                    buttonList[b].DescriptionGrid.Margin = new Thickness(upperSectorOffset, 0, 0, 0);
                }
                if (b == 5)
                {
                    buttonList[b].DescriptionGrid.Margin = new Thickness(-1 * lowerSectorOffset, 0, 0, 0);
                }

            }

            b = 0;
            // The list holds six entries here, so the step is 360 / 6 = 60 degrees.
            double angle_delta = 360d / buttonList.Count;
            // 5/6 of 108 is 90 degrees, and y grows downwards, so slot 0 sits straight below the
            // centre. The other slots follow at 150, 210, 270, 330 and 30 degrees.
            double angle = 5.0 / 6.0 * 108;
            // The radii come from the grid's current rendered size. Example: an ActualWidth of 540
            // gives an x_axis of 400.
            double x_axis = GRingGrid.ActualWidth / 1.35;
            double y_axis = GRingGrid.ActualHeight / 1.35;
            int i = 0;
            foreach (LaunchButtonStackPanel button in buttonList)
            {
                double theta = angle * (Math.PI / 180); // Convert to radians

                // Example: slot 1 at 150 degrees, with both axes 400, gives roughly (-346, 200).
                Point pt = new Point(Math.Cos(theta) * x_axis, Math.Sin(theta) * y_axis);
                button.UpdateLayout();
                
                button.HorizontalAlignment = HorizontalAlignment.Center;
                button.VerticalAlignment = VerticalAlignment.Center;
                // With centre alignment, WPF centres the button in the space left after the
                // margin, so the button moves by half of pt. In the example that is about 173 left
                // and 100 down.
                button.Margin = new Thickness(pt.X,pt.Y, 0, 0);
                angle = angle + angle_delta;
                i++;
                // Stops after six placements.
                if (i==6)
                {
                    break;
                }
            }

        }

        /// <summary>
        /// Method for spacing buttons for situations when there are less than 6 buttons to launch applications
        /// </summary>
        /// <param name="btns">List of buttons created from the configured application list</param>
        private void SpaceButtonsForRing(List<LaunchButtonStackPanel> btns)
        {
            // Reads the count from btns but pads the buttonList field; the one caller passes that
            // same list. With X for an empty button, two real buttons A,B end as A,X,X,B,X,X;
            // three as A,X,B,X,C,X; four as A,X,B,C,D,X; five as A,B,X,C,D,E.
            switch (btns.Count)
            {
                case 0:
                    {
                        for (int bb = 0; bb < RingPositions; bb++)
                            buttonList.Add(new LaunchButtonStackPanel());
                        break;
                    }
                case 1:
                    {
                        for (int bb = 0; bb < RingPositions - 1; bb++)
                            buttonList.Add(new LaunchButtonStackPanel());
                        break;
                    }
                case 2:
                    {
                        for (int bb = 0; bb < 2; bb++)
                            buttonList.Add(new LaunchButtonStackPanel());

                        for (int bb = 0; bb < 2; bb++)
                            buttonList.Insert(1, new LaunchButtonStackPanel());

                        break;
                    }
                case 3:
                    {
                        buttonList.Add(new LaunchButtonStackPanel());
                        buttonList.Insert(2, new LaunchButtonStackPanel());
                        buttonList.Insert(1, new LaunchButtonStackPanel());
                        break;
                    }
                case 4:
                    {
                        buttonList.Add(new LaunchButtonStackPanel());
                        buttonList.Insert(1, new LaunchButtonStackPanel());
                        break;
                    }
                case 5:
                    {
                        buttonList.Insert(2, new LaunchButtonStackPanel());
                        break;
                    }
                // Six real buttons need no padding, and one build adds at most six.
                case 6:
                    break;
            }


            // Requires six entries. Slot bb gets number bb+1, and the sector control passed is
            // always null here.
            for (int bb = 0; bb < RingPositions; bb++)
            {
                buttonList[bb].SetButtonNumberAndRingSectorControls(bb + 1, this.GetRingSectorNormalSizeControl(bb + 1));
            }
        }

        /// <summary>
        /// method to get the ring sector background control; the ring has none
        /// </summary>
        /// <param name="buttonNumber">button number</param>
        /// <returns>always null</returns>
        private System.Windows.Shapes.Path GetRingSectorNormalSizeControl(int buttonNumber)
        {
            return null;            
        }
        #endregion

        #region Event to be recognized

        /// <summary>
        /// Raised on the UI thread by GestureRecognized with the recognized gesture.
        /// </summary>
        public event Action<IGesture> RecognizedGesture;

        /// <summary>
        /// Grab recognition event
        /// </summary>
        public event Action<Point> RecognizedGrab;
        #endregion

        #region ITouchEngineUser

        /// <summary>
        /// ring mode 
        /// </summary>
        public TouchEngineUserGestureMode Mode
        {
            // Reports this user to the touch engine in Branch mode.
            get { return TouchEngineUserGestureMode.Branch; }
        }

        /// <summary>
        ///selected gesture
        /// </summary>
        public IGesture SelectedGesture
        {
            get { return null; }
        }

        /// <summary>
        /// Selected gesture type.
        /// </summary>
        public GestureEventTypes SelectedGestureType
        {
            get; set;
        }

        /// <summary>
        ///  gets a value indicating whether to recognize selected gesture only
        /// </summary>
        public bool RecognizeSelectedGestureOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether editor ring window state has been maximized in the UI
        /// </summary>
        public bool EditorRingWindowStateMaximized
        {
            get { return true; }
        }

        /// <summary>
        /// Check if ring will handle the specified gesture, if it begins at the specified location
        /// </summary>
        /// <param name="location">gesture begin location</param>
        /// <returns>true if ring will handle it</returns>
        public bool CheckHandleGesture(Point location)
        {
            // The touch engine may call this off the UI thread. In that case the method re-enters
            // itself through Invoke and returns the UI thread's answer.
            if (!this.Dispatcher.CheckAccess())
            {
                return (bool)this.Dispatcher.Invoke(new CheckHandleGestureDelegate(this.CheckHandleGesture), location);
            }

            try
            {
                // Cleared first, because the callback can only set it.
                this.isGestureHitTestSuccessful = false;
                // PointFromScreen turns the screen point into this control's coordinates. The
                // gesture is claimed when any Ellipse shape lies under the point, not only
                // GestureEllipse.
                VisualTreeHelper.HitTest(this, null, new HitTestResultCallback(this.HitTestResultCallback),
                    new PointHitTestParameters(this.PointFromScreen(location)));

                this.IsHandleGesture = this.isGestureHitTestSuccessful;
                return this.IsHandleGesture;
            }
            catch (InvalidOperationException) // catch exception due to change of ring size and position
            {
                // A failed conversion counts as not handling the gesture.
                this.IsHandleGesture = false;
                return false;
            }
        }

        /// <summary>
        /// Handle the ring gesture started event
        /// </summary>
        public void GestureStarted()
        {
            // Re-invoked on the UI thread, so the timers and elements below are touched only
            // there.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action(this.GestureStarted));
                return;
            }
            // Stylus selection stays off while the gesture is traced.
            this.buttonsactive = false;
            // The overlay grows on this timer's first tick rather than inside this call.
            ringpathoverlayTimer.Start();
            // Stops a pending text reset from the previous result, so it cannot clear the new path
            // partway through.
            this.gestureTextTimer.Stop();
            this.ringTimeoutTimer.Stop();
            // Clears the previous path before the started brush is applied.
            this.Reset();
            this.GesturePathOutside.
                Path.Stroke = this.FindResource("GestureStartedBrush") as SolidColorBrush;
            this.GesturePathOutside.
                Path.Effect = this.TryFindResource("GestureStartedBrushEffect") as Effect;
            this.StatusText.Text = GesturePadResources.StartedText;
        }

        /// <summary>
        ///  Handle the gesture progress event
        /// </summary>
        /// <param name="location">gest location</param>
        public void GestureProgress(Point location)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<Point>(this.GestureProgress), location);
                return;
            }

            // Appends the point to the path traced on GesturePathOutside.
            this.GesturePathOutside.AddPoint(location);
        }

        /// <summary>
        /// Handle the gesture started recording event
        /// </summary>
        public void GestureStartedRecording()
        {
        }

        /// <summary>
        /// Handle ring gesture recorded event
        /// </summary>
        public void GestureRecorded()
        {
        }

        /// <summary>
        /// Handle ring gesture recognized event
        /// </summary>
        /// <param name="gesture">recognized gesture</param>
        public void GestureRecognized(IGesture gesture)
        {
            // Stopped before the thread check, so this runs on the engine's calling thread and
            // again after the re-invoke.
            this.ringTimeoutTimer.Stop();

            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<IGesture>(this.GestureRecognized), gesture);
                return;
            }

            // One second later, GestureTextTimer_Elapsed shrinks the overlay and resets the path
            // and status text.
            this.gestureTextTimer.Start();
            this.GesturePathOutside.
                Path.Stroke = this.FindResource("GestureSuccessfulBrush") as SolidColorBrush;
            this.GesturePathOutside.
                Path.Effect = null;
            // Shows the name of the recognized event type.
            this.StatusText.Text = gesture.ExecutableEvent.EventType.Name;

            // Subscribers run on the UI thread, before stylus selection is re-enabled.
            if (this.RecognizedGesture != null)
            {
                this.RecognizedGesture(gesture);
            }
            this.buttonsactive = true;
        }

        /// <summary>
        /// Handle ring gesture not recognized event
        /// </summary>
        public void GestureNotRecognized()
        {
            this.ringTimeoutTimer.Stop();

            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action(this.GestureNotRecognized));
                return;
            }
            this.gestureTextTimer.Start();
            // The engine's bInvalidPath flag picks between the invalid and the failed brush and
            // two-line message.
            if (TouchEngineManager.Instance.bInvalidPath == true)
            {
                this.GesturePathOutside.Path.Stroke = this.FindResource("GestureInvalidBrush") as SolidColorBrush;
                this.GesturePathOutside.Path.Effect = null;
                this.StatusText.Text = GestureManager.Resources.GesturePadResources.InvalidText + "\r\n" + GestureManager.Resources.GesturePadResources.InvalidText2;
            }
            else
            {
                this.GesturePathOutside.Path.Stroke = this.FindResource("GestureFailedBrush") as SolidColorBrush;
                this.GesturePathOutside.Path.Effect = null;
                this.StatusText.Text = GestureManager.Resources.GesturePadResources.NotRecognizedText + "\r\n" + GestureManager.Resources.GesturePadResources.NotRecognizedText2;
            }
            // Restarted here; its tick only stops it.
            this.ringTimeoutTimer.Start();
            this.buttonsactive = true;
        }

        /// <summary>
        /// Ring gesture collision event
        /// </summary>
        /// <param name="gesture">the collided gesture.</param>
        public void GestureCollision(IGesture gesture)
        {
        }

        /// <summary>
        /// Ring gesture invalid event
        /// </summary>
        public void GestureInvalid()
        {
            // Shares the not-recognized display, so the invalid or failed look still depends on
            // bInvalidPath.
            GestureNotRecognized();
        }

        /// <summary>
        /// Grab recognized event.
        /// </summary>
        /// <param name="location">grab begin location</param>
        public void GrabRecognized(Point location, bool bKeepEditor, bool bStart)
        {
            // Only the start of a grab is forwarded. The check comes before thread marshalling, so
            // other calls return at once on any thread.
            if (bStart == false)
                return;

            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<Point, bool, bool>(this.GrabRecognized), location, bKeepEditor, bStart);
                return;
            }

            if (this.RecognizedGrab != null)
            {
                this.RecognizedGrab(location);
            }
        }

        /// <summary>
        /// ring path gesture enabled method.
        /// </summary>
        public void PathGestureEnabled()
        {
        }

        /// <summary>
        /// check location touch on pose view - disabled in this class
        /// </summary>
        /// <param name="location">location to check</param>
        public void CheckTouchOnPoseView(Point location)
        {
        }

        /// <summary>
        /// To expand overlay grid for project gesture.
        /// </summary>
        public void GrowOverlay()
        {
            // Makes expand visible before the expand storyboard plays, because
            // OverlayShrinkCompleted leaves it hidden.
            expand.Visibility = Visibility.Visible;
            // Get OverlayExpand
            Storyboard ExpandStoryBoard = this.Resources["OverlayExpand"] as Storyboard;
            // Begin in animation
            ExpandStoryBoard.Begin();
        }

        /// <summary>
        /// Called from GestureTextTimer_Elapsed. expand stays visible until OverlayShrinkCompleted
        /// hides it.
        /// </summary>
        public void ShrinkOverlay()
        {
            // Get OverlayShrink
            Storyboard ShrinkStoryBoard = this.Resources["OverlayShrink"] as Storyboard;
            // Begin in animation
            ShrinkStoryBoard.Begin();
        }

        /// <summary>
        /// reset the gesture pad
        /// </summary>
        public void Reset()
        {
            // Used at construction, when a gesture starts, and when the result text times out.
            this.GesturePathOutside.Reset();
            this.GesturePathOutside.Path.Stroke = this.FindResource("TransparentBrush") as SolidColorBrush;
            this.GesturePathOutside.Path.Effect = null;
            this.StatusText.Text = "Device Control";
        }

        /// <summary>
        /// hit test result call.
        /// </summary>
        /// <param name="result">hit test result</param>
        /// <returns>hit test result behavior</returns>
        private HitTestResultBehavior HitTestResultCallback(HitTestResult result)
        {
            // Stops the walk at the first Ellipse found. Any other visual lets the hit test go on
            // to the visuals behind it.
            if (result.VisualHit is System.Windows.Shapes.Ellipse)
            {
                this.isGestureHitTestSuccessful = true;
                return HitTestResultBehavior.Stop;
            }

            return HitTestResultBehavior.Continue;
        }

        /// <summary>
        ///  gesture text timer elapses.
        /// </summary>
        /// <param name="sender">Timer</param>
        /// <param name="e">eventargs.</param>
        private void GestureTextTimer_Elapsed(object sender, EventArgs e)
        {
            // Stopped first, so each result causes one shrink and one reset.
            gestureTextTimer.Stop();
            ShrinkOverlay();
            Reset();
        }

        /// <summary>
        /// ring timer timout method.
        /// </summary>
        /// <param name="sender">Timer</param>
        /// <param name="e">eventargs.</param>
        private void RingTimeoutTimer_Elapsed(object sender, EventArgs e)
        {
            // Its tick has no other effect.
            this.ringTimeoutTimer.Stop();
        }

        

        /// <summary>
        /// path overlay timer method.
        /// </summary>
        /// <param name="sender">Timer</param>
        /// <param name="e">eventargs.</param>
        private void RingPathOverlayTimer_Elapsed(object sender, EventArgs e)
        {
            // One-shot: stopped on its first tick.
            ringpathoverlayTimer.Stop();
            GrowOverlay();
        }

        /// <summary>
        /// ring start animation timer method.
        /// </summary>
        /// <param name="sender">Timer</param>
        /// <param name="e">eventargs.</param>
        private void RingStartAnimationTimer_Elapsed(object sender, EventArgs e)
        {
            // One-shot. LayoutRoot is shown before the animation plays.
            ringstartanimationTimer.Stop();
            LayoutRoot.Visibility = Visibility.Visible;
            RunStartupAnimations();
        }

        /// <summary>
        /// start ring timeout timer method; the ring does not start its timeout here.
        /// </summary>
        public void StartRingTimeoutTimer()
        {
        }

        /// <summary>
        /// stop ring timeout timer.
        /// </summary>
        public void StopRingTimeoutTimer()
        {
            this.ringTimeoutTimer.Stop();
        }

        /// <summary>
        /// GestureEllipse down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GestureEllipse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// GestureEllipse move
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GestureEllipse_MouseMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// GestureEllipse up
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GestureEllipse_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        ///  Set the ring center
        /// </summary>
        /// <param name="centerPoint">center point of ring</param>
        public void SetRingCenter(Point centerPoint)
        {

            // Gives this control the ring window's current size.
            Width = GestureRingWindow.Instance.Width;
            Height = GestureRingWindow.Instance.Height;

            Point pointtouse;

            // (0,0) means no centre was given, so the middle of the window is used. Example: a
            // 1200 by 800 window gives (600, 400).
            if (centerPoint.X == 0 && centerPoint.Y == 0)
            {
                centerPoint.X = GestureRingWindow.Instance.Width/2;
                centerPoint.Y = GestureRingWindow.Instance.Height/2;
                center = centerPoint;
                pointtouse = centerPoint;
            }
            else
            {
                // In a portrait window, any given point is replaced by a point a third of the way
                // across and halfway down. Example: Width 600 and Height 900 give (200, 450). In a
                // landscape window the given point is kept.
                if (Height > Width)
                {
                    centerPoint.X = Width / 3;
                    centerPoint.Y = Height / 2;
                }
                // Stored for RunStartupAnimations, which picks the spin direction from its X.
                center = centerPoint;
                pointtouse = centerPoint;
            }
            
            // Places the grid's top-left corner so that its middle lands on the centre. Example: a
            // 400-wide grid at centre X 200 gets Left 0. ActualWidth is 0 before the first layout
            // pass, which puts the corner on the centre itself.
            GRingGrid.SetValue(Canvas.LeftProperty, pointtouse.X - GRingGrid.ActualWidth / 2);
            GRingGrid.SetValue(Canvas.TopProperty, pointtouse.Y - GRingGrid.ActualHeight / 2);

            // The text grid uses GRingGrid's size rather than its own, so its top-left matches the
            // ring grid's.
            GRingTextGrid.SetValue(Canvas.LeftProperty, pointtouse.X - GRingGrid.ActualWidth / 2);
            GRingTextGrid.SetValue(Canvas.TopProperty, pointtouse.Y - GRingGrid.ActualHeight / 2);
            // The overlay grid is centred using its own size.
            expandGrid.SetValue(Canvas.LeftProperty, pointtouse.X - expandGrid.ActualWidth / 2);
            expandGrid.SetValue(Canvas.TopProperty, pointtouse.Y - expandGrid.ActualHeight / 2);

        }

        /// <summary>
        /// Maps a point in GRingGrid coordinates to a sector index and returns whether anything was
        /// hit. index is written only on a hit.
        /// </summary>
        private bool DoHitTest(Point pt, ref int index)
        {
            bool ret = false;
            // Moves the origin to the grid's middle.
            pt.X = pt.X - GRingGrid.ActualWidth / 2;
            pt.Y = pt.Y - GRingGrid.ActualHeight / 2;

            double lenth = Math.Sqrt(Math.Abs(Math.Pow(pt.X, 2)) + Math.Abs(Math.Pow(pt.Y, 2)));

            // Atan2 gives -180 to 180 degrees with y pointing down, and adding pi shifts the range
            // to 0 to 360. Straight below the middle gives atan2 90, so 270 and sector 0. Straight
            // above gives 90 and sector 3; straight right gives 180 and sector 4.
            double rad = (Math.Atan2(pt.Y, pt.X) + Math.PI);
            double angle = rad * (180 / Math.PI);

            // A sector is hit only strictly between innerradius and outerradius. Anything closer
            // than innerradius is the centre button (index 6). A distance equal to innerradius, or
            // at or beyond outerradius, hits nothing. With myDPIRatio 1.5 the band is 150 to 267.
            double innerradius = 100 * TouchEngineManager.Instance.myDPIRatio;
            double outerradius = 178 * TouchEngineManager.Instance.myDPIRatio;
            if (lenth > innerradius && lenth < outerradius  )
            {
                ret = true;
                // There are six 60-degree bands, each centred on the angle its slot was laid out
                // at: 240 to 300 holds slot 0, placed at 90 degrees. An angle exactly on a
                // boundary goes to the band tested first in this chain.
                if (angle <= 60)
                {
                    index = 2;
                }
                else if (angle <= 120)
                {
                    index = 3;
                }
                else if (angle <= 180)
                {
                    index = 4;
                }
                else if (angle <= 240)
                {
                    index = 5;
                }
                else if (angle <= 300)
                {
                    index = 0;
                }
                else
                {
                    index = 1;
                }
            }
            else if (lenth < innerradius)
            {
                ret = true;
                index = 6;
            }
            return ret;
        }
        /// <summary>
        /// Whether each sector 0 to 5 is highlighted. selectbutton flips the flag and calls
        /// Selected or Deselected only when it changes; the constructor adds the six entries.
        /// </summary>
        private List<bool> buttondownlist = new List<bool>(6);
        /// <summary>
        /// Position of the last stylus down, in GRingGrid coordinates.
        /// </summary>
        private Point touchdown_point = new Point();
        /// <summary>
        /// Sector where the current press began, or -1 for none. StylusUp compares the release
        /// sector with it.
        /// </summary>
        private int buttondown_index = -1;
        /// <summary>
        /// Id of the stylus whose down started the press; move and up events from other styluses
        /// are ignored. It is not cleared on up.
        /// </summary>
        private int deviceid_stylusdown = -1;

        /// <summary>
        /// Highlights at most one sector or the centre and clears the rest; -1 clears everything.
        /// For each sector 0 to 5, it shows or hides GridButtonNSel and notifies buttonList[N] only
        /// when the sector's flag changes, so repeated calls with the same index do not repeat
        /// Selected or Deselected. Index 6 shows CenterImg_P and deselects all six sectors.
        /// </summary>
        private void selectbutton(int index)
        {
            if (index == 0)
            {
                GridButton0Sel.Visibility = System.Windows.Visibility.Visible;
                if (buttondownlist[0] == false)
                {
                    buttondownlist[0] = true;
                    buttonList[0].LaunchButton_Selected();
                }
            }
            else
            {
                GridButton0Sel.Visibility = System.Windows.Visibility.Hidden;
                if (buttondownlist[0] == true)
                {
                    buttondownlist[0] = false;
                    buttonList[0].LaunchButton_Deselected();
                }
            }

            if (index == 1)
            {
                GridButton1Sel.Visibility = System.Windows.Visibility.Visible;
                if (buttondownlist[1] == false)
                {
                    buttondownlist[1] = true;
                    buttonList[1].LaunchButton_Selected();
                }
            }
            else
            {
                GridButton1Sel.Visibility = System.Windows.Visibility.Hidden;
                if (buttondownlist[1] == true)
                {
                    buttondownlist[1] = false;
                    buttonList[1].LaunchButton_Deselected();
                }
            }

            if (index == 2)
            {
                GridButton2Sel.Visibility = System.Windows.Visibility.Visible;
                if (buttondownlist[2] == false)
                {
                    buttondownlist[2] = true;
                    buttonList[2].LaunchButton_Selected();
                }
            }
            else
            {
                GridButton2Sel.Visibility = System.Windows.Visibility.Hidden;
                if (buttondownlist[2] == true)
                {
                    buttondownlist[2] = false;
                    buttonList[2].LaunchButton_Deselected();
                }
            }

            if (index == 3)
            {
                GridButton3Sel.Visibility = System.Windows.Visibility.Visible;
                if (buttondownlist[3] == false)
                {
                    buttondownlist[3] = true;
                    buttonList[3].LaunchButton_Selected();
                }
            }
            else
            {
                GridButton3Sel.Visibility = System.Windows.Visibility.Hidden;
                if (buttondownlist[3] == true)
                {
                    buttondownlist[3] = false;
                    buttonList[3].LaunchButton_Deselected();
                }
            }

            if (index == 4)
            {
                GridButton4Sel.Visibility = System.Windows.Visibility.Visible;
                if (buttondownlist[4] == false)
                {
                    buttondownlist[4] = true;
                    buttonList[4].LaunchButton_Selected();
                }
            }
            else
            {
                GridButton4Sel.Visibility = System.Windows.Visibility.Hidden;
                if (buttondownlist[4] == true)
                {
                    buttondownlist[4] = false;
                    buttonList[4].LaunchButton_Deselected();
                }
            }

            if (index == 5)
            {
                GridButton5Sel.Visibility = System.Windows.Visibility.Visible;
                if (buttondownlist[5] == false)
                {
                    buttondownlist[5] = true;
                    buttonList[5].LaunchButton_Selected();
                }
            }
            else
            {
                GridButton5Sel.Visibility = System.Windows.Visibility.Hidden;
                if (buttondownlist[5] == true)
                {
                    buttondownlist[5] = false;
                    buttonList[5].LaunchButton_Deselected();
                }
            }

            if (index == 6)
            {
                CenterImg_P.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                CenterImg_P.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void GRingGrid_StylusDown(object sender, System.Windows.Input.StylusDownEventArgs e)
        {
            if (this.buttonsactive == true)
            {
                // Recorded even when the down misses the ring, so later move and up events from
                // this stylus are still matched.
                deviceid_stylusdown = e.StylusDevice.Id;
                touchdown_point = e.GetPosition(this.GRingGrid);
                int index = 0;
                // A miss leaves buttondown_index unchanged, which is normally -1 after the
                // previous up.
                if (DoHitTest(touchdown_point, ref index))
                {
                    buttondown_index = index;
                    selectbutton(index);
                }
            }
            else
            {
                // While selection is inactive, any highlight is cleared.
                selectbutton(-1);
            }
        }

        private void GRingGrid_StylusLeave(object sender, System.Windows.Input.StylusEventArgs e)
        {
            // Leaving the grid clears the highlight. For sectors 0 to 5 this also cancels the
            // launch, because StylusUp checks the sector's flag.
            selectbutton(-1);
        }

        private void GRingGrid_StylusMove(object sender, System.Windows.Input.StylusEventArgs e)
        {
            if (this.buttonsactive == true)
            {
                if (deviceid_stylusdown == e.StylusDevice.Id)
                {
                    int index = 0;
                    Point curpoint = e.GetPosition(this.GRingGrid);
                    if (DoHitTest(curpoint, ref index))
                    {
                        // Moving to another sector or off the ring clears the highlight, and it is
                        // not restored when the stylus comes back. A sector button then no longer
                        // launches, but a centre press released on the centre still does.
                        if (index != buttondown_index)
                        {
                            selectbutton(-1);
                        }
                    }
                    else
                    {
                        selectbutton(-1);
                    }
                }
            }
            else
            {
                selectbutton(-1);
            }
        }

        private void GRingGrid_StylusUp(object sender, System.Windows.Input.StylusEventArgs e)
        {
            if (this.buttonsactive == true)
            {
                if (deviceid_stylusdown == e.StylusDevice.Id)
                {
                    int index = 0;
                    Point curpoint = e.GetPosition(this.GRingGrid);
                    if (DoHitTest(curpoint, ref index))
                    {
                        // Launches only when released on the sector where the press started.
                        if (index == buttondown_index)
                        {
                            try
                            {
                                
                                int counttemp = 0;
                                // The centre launches the application in the seventh subkey in
                                // enumeration order. Every subkey is counted, including ones that
                                // gave no ring button.
                                if (index == 6)
                                {
                                    RegistryKey localMachineKey;
                                    RegistryKey AP_ReadKey;

                                    localMachineKey = Microsoft.Win32.Registry.LocalMachine;
                                    AP_ReadKey = localMachineKey.OpenSubKey(@"Software\OEM\SRTouchEngineAndApplicationSuite\Alririo Ring\AppList");

                                    if (AP_ReadKey != null)
                                    {
                                        foreach (string AppName in AP_ReadKey.GetSubKeyNames())
                                        {

                                            if (counttemp == 6)
                                            {

                                                RegistryKey RK_AppName = AP_ReadKey.OpenSubKey(AppName);

                                                // A missing value makes GetValue return null and
                                                // ToString throw, and the outer catch reports it.
                                                string _ExeFile = RK_AppName.GetValue("InstallPath").ToString();
                                                string _RunParameter = RK_AppName.GetValue("RunParameter").ToString();
                                                // The executable path is InstallPath, plus a
                                                // backslash if it lacks one, then ExeFile.
                                                if (!_ExeFile.EndsWith(@"\"))
                                                    _ExeFile += @"\";
                                                _ExeFile += RK_AppName.GetValue("ExeFile").ToString();
                                                {
                                                    if (_ExeFile != null)
                                                    {
                                                        if (File.Exists(_ExeFile))
                                                        {
                                                            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                                                            startInfo.CreateNoWindow = true;
                                                            // Starts the file directly rather than through the
                                                            // shell, passing RunParameter as the arguments.
                                                            startInfo.UseShellExecute = false;

                                                            startInfo.FileName = _ExeFile;
                                                            startInfo.Arguments = _RunParameter;
                                                            System.Diagnostics.Process exeProcess = new System.Diagnostics.Process();
                                                            exeProcess.StartInfo = startInfo;
                                                            exeProcess.Start();
                                                            // Close releases this Process object's resources;
                                                            // the started program keeps running.
                                                            exeProcess.Close();
                                                            TrayController.Instance.Hide(true);
                                                        }
                                                        else
                                                            System.Windows.MessageBox.Show("File is not exist");
                                                    }

                                                }

                                                RK_AppName.Close();
                                            }
                                            counttemp++;
                                        }
                                        
                                    }
                                    
                                }               
                                else if (this.buttondownlist[index] == true)
                                {
                                    // A sector launches only if it is still highlighted, which
                                    // means the stylus never left it.
                                    this.buttonList[index].LaunchButton_Execute();
                                }
                            }
                            catch
                            {
                                // Any exception from the registry reads or the launch is reported
                                // with this one message.
                                System.Windows.MessageBox.Show("Launch Fail");
                            }
                        }
                    }
                }
            }
            // Runs on every up, including when selection is inactive or the stylus is a different
            // one, so the highlight is cleared and the press forgotten.
            selectbutton(-1);
            buttondown_index = -1;
        }
        #endregion

        /// <summary>
        /// Hides the overlay grid after the shrink storyboard, until GrowOverlay shows it again.
        /// </summary>
        private void OverlayShrinkCompleted(object sender, EventArgs e)
        {
            expand.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Lets CheckHandleGesture re-invoke itself through Dispatcher.Invoke and return its bool.
        /// </summary>
        private delegate bool CheckHandleGestureDelegate(Point location);
    }
}
