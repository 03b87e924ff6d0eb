using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Intel.TouchLib_Shim;
using Point = System.Windows.Point;

namespace GestureEventManager
{
    /// <summary>
    /// Hosts the touch engine for the gesture ring: starts it, keeps the screen geometry of the
    /// touch screen, holds the gesture list, and hands touch points and gesture reports to the
    /// current ITouchEngineUser (the tray while the ring is hidden, the ring while it is shown).
    /// </summary>
    public class TouchEngineManager : IDisposable
    {
        public enum ConfidenceLevel
        {
            eHighConfidenceLevel,
            eMediumConfidenceLevel,
            eLowConfidenceLevel
        }

        /// <summary>
        /// The gestures saved with their events: one BinaryFormatter file in the gesture directory.
        /// </summary>
        private const string GESTURE_FILE_NAME = "Gestures.dat";

        /// <summary>
        /// Where the engine keeps its gesture files and the manager its saved gestures.
        /// </summary>
        internal static string GestureDirectory = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GestureManager", "Gestures");

        public static TouchEngineManager Instance { get; private set; }

        /// <summary>
        /// The layout settings the program fills at start and the event panels read.
        /// </summary>
        public static MySettingClass my_SettingClass;

        // Geometry of the touch screen in device-independent units, and the DPI ratio (1.0 at 96 DPI).
        public double myDPIRatio = 1.0;
        public double myWidth;
        public double myHeight;
        public double myLeft;
        public double myTop;

        public bool bARShown;
        public bool bgestureEditorOrRingWindowOn;
        /// <summary>
        /// Set when the last gesture ended as an invalid path, cleared when a gesture starts or
        /// ends otherwise.
        /// </summary>
        public bool bInvalidPath;

        public ScreenHelper myScreenHelper;

        internal SortableObservableCollection<IGesture> Gestures = new SortableObservableCollection<IGesture>();

        private TouchEngineCOMShim touchEngine;
        private bool bUseService;
        private bool bUseOS;
        private ITouchEngineUser touchEngineUser;
        private ITouchEngineUser traycontrollerUser;
        /// <summary>
        /// For each touch id on the panel, whether the user took it when it first came down.
        /// </summary>
        private Dictionary<int, bool> handledTouches = new Dictionary<int, bool>();

        public TouchEngineManager(bool bUseService, bool bUseOS)
        {
            this.bUseService = bUseService;
            this.bUseOS = bUseOS;
            myScreenHelper = new ScreenHelper();
            touchEngine = new TouchEngineCOMShim(new TouchCOMEventHandler(this));
            touchEngine.UseService = bUseService;
            Instance = this;
        }

        /// <summary>
        /// The user that gets touch points and gesture reports; the tray controller when no other
        /// user is set.
        /// </summary>
        public ITouchEngineUser TouchEngineUser
        {
            get { return touchEngineUser ?? traycontrollerUser; }
            set { touchEngineUser = value; }
        }

        public ITouchEngineUser traycontroller_ITouchEngineUser
        {
            set { traycontrollerUser = value; }
        }

        public static void ShowKeyboard()
        {
            CropWindowControlLib.AppMsg.SendMsg(MyWindowMessage.Win32.RegisterWindowMessage("SRActivateKeyboard"));
        }

        public static void HideKeyboard()
        {
            CropWindowControlLib.AppMsg.SendMsg(MyWindowMessage.Win32.RegisterWindowMessage("SRHideKeyboard"));
        }

        /// <summary>
        /// Gesture reports only while the tray waits for a grab (true); touch points too while the
        /// ring is up (false), so the ring can claim the touches that start on it.
        /// </summary>
        public void SetEventMode(bool bGestureOnly)
        {
            uint mask = TouchEngineCOMShim.TEVENT_GESTURES;
            if (!bGestureOnly)
            {
                mask |= TouchEngineCOMShim.TEVENT_TOUCHPOINTS;
            }
            touchEngine.SetEventMode((int)mask);
        }

        /// <summary>
        /// Reads the DPI ratio and the bounds of the touch screen (the C surface when the graphics
        /// helper names no touch screen).
        /// </summary>
        public void GetScreen()
        {
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                myDPIRatio = graphics.DpiX / 96.0;
            }

            myScreenHelper.Compute();
            System.Drawing.Rectangle area = myScreenHelper.touch_area.IsEmpty ? myScreenHelper.bottom_area : myScreenHelper.touch_area;
            myLeft = area.Left / myDPIRatio;
            myTop = area.Top / myDPIRatio;
            myWidth = area.Width / myDPIRatio;
            myHeight = area.Height / myDPIRatio;
        }

        /// <summary>
        /// True when the screens include the C surface (the bottom display), the one the ring
        /// works on.
        /// </summary>
        public bool GetCSurface()
        {
            GetScreen();
            return myScreenHelper.foundbottom;
        }

        public void StartTouchEngine()
        {
            Directory.CreateDirectory(GestureDirectory);
            if (!touchEngine.Init(TouchEngineCOMShim.TouchScreenMode.TMODE_CSURFACE, 0))
            {
                Logger.Instance.Info("The touch engine could not be initialized.");
            }
            SetEventMode(true);
            touchEngine.SetGestureDirectory(GestureDirectory);
            touchEngine.LoadAll();
            // Path tracking reports feed the ring's GestureStarted and GestureProgress.
            touchEngine.EnablePathGesture();
            touchEngine.Start(bUseOS);
            LoadGestures();
        }

        /// <summary>
        /// Unloads the engine's gestures; unless bUnloadOnly, loads them and the gesture list again.
        /// </summary>
        public void UnloadAllandReload(bool bUnloadOnly)
        {
            touchEngine.UnLoad();
            if (!bUnloadOnly)
            {
                touchEngine.LoadAll();
                LoadGestures();
            }
        }

        public void Dispose()
        {
            touchEngine.Dispose();
            myScreenHelper.ShutDownGfx();
        }

        /// <summary>
        /// For each new touch the user says whether it handles a gesture starting there; the
        /// touches it does not handle go back to the engine in tplRejected.
        /// </summary>
        public ProcessTPReturnValue ProcessTouchPoints(TouchPointList tplInput, ref TouchPointList tplRejected)
        {
            ITouchEngineUser user = TouchEngineUser;
            Dictionary<int, bool> touches = new Dictionary<int, bool>();
            int iHandled = 0;

            foreach (TouchPoint tp in tplInput)
            {
                bool bHandle;
                if (!handledTouches.TryGetValue(tp.id, out bHandle))
                {
                    bHandle = (user != null) && user.CheckHandleGesture(new Point(tp.x, tp.y));
                }
                touches[tp.id] = bHandle;

                if (bHandle)
                {
                    iHandled++;
                }
                else
                {
                    tplRejected.Add(tp);
                }
            }
            handledTouches = touches;

            if (iHandled == 0)
            {
                return ProcessTPReturnValue.NONE;
            }
            if (iHandled == tplInput.Count)
            {
                return ProcessTPReturnValue.ALL;
            }
            return ProcessTPReturnValue.SOME;
        }

        /// <summary>
        /// Hands a gesture report to the current user: a grab, path tracking, and at the end of a
        /// gesture its outcome. A gesture named in the list runs its event after the user is told.
        /// Returns whether the report was consumed.
        /// </summary>
        internal bool ReceiveGesture(GestureReport report)
        {
            ITouchEngineUser user = TouchEngineUser;
            if (user == null)
            {
                return false;
            }

            Point location = new Point(report.KingPinCurrent.location.x, report.KingPinCurrent.location.y);
            GestureEventTypes type = report.GestureAnalysis.gesture;

            if (type == GestureEventTypes.Grab)
            {
                // The start of a grab comes with bStart false; its end with bStart true.
                if (report.ReportState == GestureReportStateTypes.Progress)
                {
                    return true;
                }
                // The ring is placed at a grab in the coordinates of the ring window, which lies
                // over the touch screen (device-independent units from its top left corner).
                Point windowLocation = new Point(location.X / myDPIRatio - myLeft, location.Y / myDPIRatio - myTop);
                user.GrabRecognized(windowLocation, bgestureEditorOrRingWindowOn, report.ReportState == GestureReportStateTypes.End);
                return true;
            }

            // While neither the ring nor the editor is up, every report but a grab is discarded.
            if (!bgestureEditorOrRingWindowOn)
            {
                return false;
            }

            if (type == GestureEventTypes.PathTracking && report.ReportState == GestureReportStateTypes.Begin)
            {
                bInvalidPath = false;
                user.GestureStarted();
                return true;
            }

            if (type == GestureEventTypes.PathTracking && report.ReportState == GestureReportStateTypes.Progress)
            {
                user.GestureProgress(location);
                return true;
            }

            if (report.ReportState != GestureReportStateTypes.End)
            {
                return false;
            }

            if (type == GestureEventTypes.Invalid)
            {
                bInvalidPath = true;
                user.GestureInvalid();
                return true;
            }

            bInvalidPath = false;
            IGesture gesture = FindGesture(report.GestureAnalysis.name);
            if (gesture == null)
            {
                user.GestureNotRecognized();
                return true;
            }

            user.GestureRecognized(gesture);
            try
            {
                gesture.Execute();
            }
            catch (Exception e)
            {
                Logger.Instance.Error("The event of gesture " + gesture.Name + " failed.", e);
            }
            return true;
        }

        /// <summary>
        /// The gesture of the list with this name; a gesture with no event is not recognized.
        /// </summary>
        private IGesture FindGesture(string name)
        {
            return Gestures.FirstOrDefault(g => g.Name == name && g.ExecutableEvent != null);
        }

        /// <summary>
        /// Fills the list with the built-in gestures and the saved ones; a saved gesture takes the
        /// place of the built-in gesture with its Id.
        /// </summary>
        private void LoadGestures()
        {
            Gestures.Clear();
            Gestures.Add(new PatUp());
            Gestures.Add(new PatRight());

            string file = Path.Combine(GestureDirectory, GESTURE_FILE_NAME);
            if (File.Exists(file))
            {
                try
                {
                    using (FileStream stream = File.OpenRead(file))
                    {
                        SortableObservableCollection<IGesture> saved = (SortableObservableCollection<IGesture>)new BinaryFormatter().Deserialize(stream);
                        foreach (IGesture gesture in saved)
                        {
                            gesture.ChangeNotificationWireUp();
                            IGesture builtIn = Gestures.FirstOrDefault(g => g.Id == gesture.Id);
                            if (builtIn != null)
                            {
                                Gestures.Remove(builtIn);
                            }
                            Gestures.Add(gesture);
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Instance.Error("The saved gestures could not be read.", e);
                }
            }

            Gestures.Sort(new GestureComparer());
        }
    }
}
