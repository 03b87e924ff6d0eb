/*
 * Presents one touch-engine API over two COM implementations: an in-process engine, or one hosted
 * by a Windows service, chosen through UseService before Init. Init creates the engine and
 * connects a nested event sink to its main and debug connection points. The sink turns the integer
 * arrays the engine raises into TouchPoint lists, FrameData and GestureReport objects for an
 * ITouchCOMEventHandler. Most other methods forward to whichever engine interface is non-null,
 * testing the in-process one first, and swallow exceptions. Configuration calls also record their
 * arguments in m_RestartState. In service mode a two-second timer probes the engine; once the
 * connection drops and the service runs again, it replays those calls in the order Init, event
 * mode, session binding, gesture directory and loads, touch modes, Start.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TouchEngine_InProcLib;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.ServiceProcess;
using System.Timers;

namespace Intel.TouchLib_Shim
{
    /// <summary>
    /// Init fills either the service fields or the in-process fields, depending on m_bUseService at
    /// that moment. The forwarding methods check the in-process field first, so when both are
    /// non-null the in-process engine receives the call.
    /// </summary>
    public class TouchEngineCOMShim : IGestureLearn, IGestureManage
    {
        /// <summary>
        /// Values are passed to the engine's Init as int. TMODE_HWND is handled here instead: Init
        /// checks that iParam is a window handle, gives the engine TMODE_ALLSURFACE and stores the
        /// handle in the event sink, which then filters touch points and gestures to that window.
        /// </summary>
        public enum TouchScreenMode
        {
            TMODE_TESTSURFACE = 0,
            TMODE_BSURFACE    = 1,
            TMODE_CSURFACE    = 2, 
            TMODE_ALLSURFACE  = 3,
            TMODE_HWND        = 4,
        }

        /// <summary>
        /// Cast to Int32 and given to the debug interface's SetFilename as its third argument.
        /// </summary>
        public enum TouchScreenIOMode
        {
            COM_PORT = 0,
            USB = 1,
            FILE = 2
        }

        /// <summary>
        /// Flag values meant to be OR'd together and passed to SetEventMode as an int. The touch
        /// point, raw and gesture members alias the TEVENT constants below, so EMODE_RAW sets
        /// exactly the bit SetEventMode tests to switch touch-point parsing to raw coordinates.
        /// </summary>
        public enum TouchEventMode : uint
        {
            EMODE_NONE       = 0x00000000,
            EMODE_TOUCHPOINT = TEVENT_TOUCHPOINTS,
            EMODE_RAW        = TEVENT_RAWTOUCHPOINTS,
            EMODE_STATUS     = 0x00000004,
            EMODE_GESTURE    = TEVENT_GESTURES,
            EMODE_ABS        = 0x00000040,
        }

        /// <summary>
        /// Holds the last arguments of each configuration call, plus a flag saying whether it was
        /// made; Timer_Elapsed reads them to rebuild the engine after a service reconnection.
        /// Because it is a struct held in a field, its members are updated in place through
        /// m_RestartState. A copy taken into a local would not write back its bools, though it
        /// would share the list and dictionary.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RestartState
        {
            /// <summary>
            /// True only while Timer_Elapsed replays the recorded calls; Init and Start test it to
            /// bypass their once-only guards.
            /// </summary>
            public bool bRestarting;
            /// <summary>
            /// Set together with bRestarting when a replay begins; Timer_Elapsed leaves it set
            /// afterwards.
            /// </summary>
            public bool bRestarted;
            /// <summary>
            /// Set by a successful service-mode Init and cleared by Stop; Timer_Elapsed does
            /// nothing while it is false.
            /// </summary>
            public bool bInited;
            public TouchScreenMode Init_Mode;
            /// <summary>
            /// Window handle in TMODE_HWND, otherwise passed straight to the engine's Init.
            /// </summary>
            public Int32 Init_iParam;
            public bool bDoneSetEventMode;
            public Int32 SetEventMode_iEventMask;
            public bool bDoneStart;
            /// <summary>
            /// Session id given to SetThisToSessZero; a per-session reconnection waits until the
            /// active console session equals this value.
            /// </summary>
            public uint uSessionID;
            /// <summary>
            /// Set by SetGlobalToSessZero(false), not by a reset call. When set, it takes priority
            /// over bDoneSetThisSessionID in choosing how Timer_Elapsed reconnects.
            /// </summary>
            public bool bDoneSetGlobalToSessZero;
            public bool bDoneSetThisSessionID;
            public bool Start_bUseOS;
            public bool bDoneSetGestureDirectory;
            public string SetGestureDirectory_gestureDirectoryName;
            /// <summary>
            /// Set by LoadAll and cleared by UnLoad(). While set, replay calls LoadAll and ignores
            /// strListGestureName.
            /// </summary>
            public bool bLoadAll;
            /// <summary>
            /// Names passed to Load, kept without duplicates; UnLoad(name) removes one and UnLoad()
            /// clears them all.
            /// </summary>
            public List<string> strListGestureName;
            public bool bSetTouchMode;
            /// <summary>
            /// Last TouchPointMode per screen id; a later SetTouchMode for the same screen replaces
            /// the entry.
            /// </summary>
            public Dictionary<Int32, TouchLibConstants.TouchPointMode> SetTouchMode_Screen_TouchMode;
        }

        #region WindowsServicesCode
        // Windows Services Code
        private const uint READ_CONTROL         = 0x00020000;
        /// <summary>
        /// Together with READ_CONTROL, the access IsUserDesktop requests when opening the input
        /// desktop, which only needs to read the desktop's name.
        /// </summary>
        private const uint DESKTOP_READOBJECTS  = 0x00000001;

        /// <summary>
        /// Id of the session attached to the physical console. Init binds the service engine to it,
        /// and Timer_Elapsed compares it with the recorded session.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern uint WTSGetActiveConsoleSessionId();

        /// <summary>
        /// Called twice in IsUserDesktop: first with a null buffer to learn the needed length, then
        /// with a buffer of that length to receive the name.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool GetUserObjectInformation(IntPtr hObj, int nIndex, [Out] byte[] pvInfo, uint nLength, ref int lpnLengthNeeded);

        // Must be 2 for UOI_NAME.
        private const int UOI_NAME = 2;

        /// <summary>
        /// Returns the desktop that currently receives user input, or IntPtr.Zero on failure; a
        /// non-zero handle must be closed with CloseDesktop.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr OpenInputDesktop(
               uint dwFlags,
               bool fInherit,
               uint dwDesiredAccess);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool CloseDesktop(IntPtr hDesktop);
        #endregion


        /// <summary>
        /// Looked up through ServiceController to start, stop or query the engine service. The
        /// monitor name on the next line is also compared with process names in
        /// IsMonitorServiceRunning.
        /// </summary>
        public const string TOUCHSERVICE_NAME = "TouchEngineService";
        public const string TOUCHMONITORSERVICE_NAME = "TouchMonitorService";

        // Constants for SetEventMode
        public const uint TEVENT_TOUCHPOINTS = 0x00000001;    // EM_TOUCH
        public const uint TEVENT_RAWTOUCHPOINTS = 0x00000002; // EM_RAW
        public const uint TEVENT_RAWFRAMES = 0x00000010;      // EM_RAWFRAME
        public const uint TEVENT_BASEFRAMES = 0x00000020;     // EM_BASEFRAME
        public const uint TEVENT_GESTURES = 0x00000008;       // EM_GESTURE
        /// <summary>
        /// Bits 8 to 11 of the event mask. SetEventMode passes the whole mask to the engine
        /// unchanged, so these bits reach it exactly as the caller set them.
        /// </summary>
        public const uint TEVENT_FRAMESKIP_MASK = 0x00000F00;
        /// <summary>
        /// Bits 12 to 15, the field holding TEVENT_BSURFACE (bit 12) and TEVENT_CSURFACE (bit 13).
        /// </summary>
        public const uint TEVENT_DEVICEMASK = 0x0000F000;
        public const uint TEVENT_BSURFACE = 0x00001000;
        public const uint TEVENT_CSURFACE = 0x00002000;

        /// <summary>
        /// Timer interval in milliseconds. With the suspend counter, the first reconnection check
        /// after a resume runs on the third tick, 4 to 6 seconds later.
        /// </summary>
        private const int TIMERPERIOD = 2000;

        /// <summary>
        /// Started only by a service-mode Init and stopped by Dispose. With no SynchronizingObject
        /// set, System.Timers.Timer raises Elapsed on thread-pool threads, so Timer_Elapsed runs
        /// alongside calls made on the caller's thread.
        /// </summary>
        private System.Timers.Timer m_Timer = new System.Timers.Timer();
        public RestartState m_RestartState = new RestartState();
        protected RegistryReadwrite m_RegReadWrite = new RegistryReadwrite();
        /// <summary>
        /// Panel-size defaults, kept until Init overwrites both with GetDimensions for screen 0;
        /// the event sink sizes every FrameData from them.
        /// </summary>
        protected int m_Rows = 24;
        protected int m_Columns = 38;

        /// <summary>
        /// Receives in-process engine events; created in Init and passed to both Advise calls.
        /// </summary>
        protected TouchEngineEventSink m_EventSink;  // event sink from convAX
        protected TouchEngineInProc m_TouchEngineServer;  // convAX DLL engine COM object
        /// <summary>
        /// This and the next three fields are extra interfaces obtained by casting
        /// m_TouchEngineServer, which performs a COM QueryInterface. They stay null until an
        /// in-process Init reaches those casts.
        /// </summary>
        protected ITouchEngineDbg m_ITouchEngineServerDbg;
        protected ICOMGestureLearnPath m_IGestureLearn;
        protected ICOMGestureLearnPose m_IGestureLearnPose;
        protected ICOMGestureManage m_IGestureManage;

        /// <summary>
        /// Receives service engine events; created in a service-mode Init and advised on both
        /// connection points.
        /// </summary>
        protected ServiceTouchEngineEventSink m_ServiceEventSink;  // event sink from convAX
        protected TouchEngine_ATLServiceLib.TouchEngineServiceClass m_ServiceTouchEngine;  // convAX service engine COM object
        /// <summary>
        /// Service-side counterparts of the in-process interface fields, cast from
        /// m_ServiceTouchEngine in a service-mode Init.
        /// </summary>
        protected TouchEngine_ATLServiceLib.ICOMGestureLearnPath m_IServiceGestureLearn;
        protected TouchEngine_ATLServiceLib.ICOMGestureLearnPose m_IServiceGestureLearnPose;
        protected TouchEngine_ATLServiceLib.ICOMGestureManage m_IServiceGestureManage;
        protected TouchEngine_ATLServiceLib.ITouchEngineServiceDbg m_IServiceTouchEngineDbg;

        /// <summary>
        /// Connection point for the main event interface of whichever engine Init created; Unadvise
        /// needs it together with m_iAdviseCookie.
        /// </summary>
        protected System.Runtime.InteropServices.ComTypes.IConnectionPoint m_icp;  // here and in convAX
        /// <summary>
        /// The engine object itself viewed as a connection point container, used in Init to find
        /// both connection points.
        /// </summary>
        protected System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_icpc;

        /// <summary>
        /// Connection point for the debug event interface, advised with the same sink object as the
        /// main one.
        /// </summary>
        protected System.Runtime.InteropServices.ComTypes.IConnectionPoint m_icpDbg;  // just here

        /// <summary>
        /// Cookie returned by Advise. Zero means no advice is active, which Stop and COMCleanup
        /// test before calling Unadvise.
        /// </summary>
        protected int m_iAdviseCookie;  // link to convAX counter part
        protected int m_iAdviseDbgCookie;  // link to convAX counter part

        /// <summary>
        /// Handler given to each event sink; receives the converted touch points, frames, gestures
        /// and baseline notices.
        /// </summary>
        private ITouchCOMEventHandler m_TouchStack;
        /// <summary>
        /// True after the sink reports a frame through SetFrameCount. While true, GetState returns
        /// m_iFrameCount without asking the engine; Start sets it back to false.
        /// </summary>
        protected bool m_bStackStateCached;

        /// <summary>
        /// Set when Start's engine call returns, and cleared when a service call throws.
        /// Timer_Elapsed probes the engine while it is true and tries to reconnect while it is
        /// false.
        /// </summary>
        protected bool m_bEngineConnected;

        /// <summary>
        /// Last frame count, taken from a frame event or an engine GetState call; both GetState
        /// methods return it.
        /// </summary>
        protected Int32 m_iFrameCount;
        /// <summary>
        /// Counts the timer ticks since a disconnection on which the service reported Running; it
        /// is reset to zero when the probe in Timer_Elapsed fails.
        /// </summary>
        protected Int32 m_iTicksWithServiceRunning;

        /// <summary>
        /// Must be set before Init, since it decides which engine Init creates. Timer_Elapsed,
        /// SetThisToSessZero and SetGlobalToSessZero act only when it is true.
        /// </summary>
        protected bool m_bUseService;
        /// <summary>
        /// Switched on by SetEventMode when the mask contains TEVENT_RAWTOUCHPOINTS, and
        /// SetEventMode never switches it off. While on, the parser divides x and y by 1000.
        /// </summary>
        protected bool m_bUseRawTPCoords;

        public int PanelRows { get { return m_Rows; } }

        public int PanelColumns { get { return m_Columns; } }

        public bool UseService
        {
            get { return m_bUseService; }
            set { m_bUseService = value; }
        }

        public bool UseRawTPCoords { get { return m_bUseRawTPCoords; } }

        /// <summary>
        /// Asks the service control manager for the engine service's state; any state other than
        /// Running, including StartPending, gives false. Reading Status throws
        /// InvalidOperationException when no service of that name exists, and this method lets that
        /// exception propagate.
        /// </summary>
        public static bool IsServiceRunning()
        {
            ServiceController sc = new ServiceController(TOUCHSERVICE_NAME);
            if (sc.Status.Equals(ServiceControllerStatus.Running))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks for a running process whose name equals the monitor name exactly, without asking
        /// the service control manager. It stops at the first match and returns false when there is
        /// none.
        /// </summary>
        public static bool IsMonitorServiceRunning()
        {
            bool bReturn = false;
            Process[] processlist = Process.GetProcesses(".");
            foreach (Process process in processlist)
            {
                if (process.ProcessName == TOUCHMONITORSERVICE_NAME)
                {
                    bReturn = true;
                    break;
                }
            }
            return bReturn;
        }

        /// <summary>
        /// Starts the monitor service only when it is Stopped, then blocks with no timeout until it
        /// reports Running. Any other state, StartPending or Paused included, is reported as
        /// already running. A start failure arrives as InvalidOperationException and is only
        /// written to the console.
        /// </summary>
        public static void RunMonitorService()
        {
            ServiceController sc = new ServiceController();
            sc.ServiceName = TOUCHMONITORSERVICE_NAME;

            if (sc.Status == ServiceControllerStatus.Stopped)
            {
                try
                {
                    sc.Start();
                    sc.WaitForStatus(ServiceControllerStatus.Running);
                }
                catch (System.InvalidOperationException)
                {
                    System.Console.WriteLine("Could not start the TouchMonitorService.");
                }
            }
            else
            {
                System.Console.WriteLine("TouchStack::RunMonitorService(true) - The TouchMonitorService already running");
            }

        }

        /// <summary>
        /// With bStart true, starts the engine service from Stopped and waits without a timeout for
        /// Running; any other state is logged and the method returns. With bStart false, stops the
        /// service unless it is already Stopped or StopPending, and waits without a timeout for
        /// Stopped. Failures are caught as InvalidOperationException and written to the console.
        /// </summary>
        public static void RunService(bool bStart)
        {
            ServiceController sc = new ServiceController();
            sc.ServiceName = TOUCHSERVICE_NAME;
            if (bStart)
            {
                if (sc.Status == ServiceControllerStatus.Stopped)
                {
                    try
                    {
                        sc.Start();
                        sc.WaitForStatus(ServiceControllerStatus.Running);
                    }
                    catch (System.InvalidOperationException)
                    {
                        System.Console.WriteLine("Could not start the TouchService.");
                    }
                }
                else
                {
                    System.Console.WriteLine("TouchStack::RunService(true) - The TouchService already running");
                    return;
                }
            }
            else
            {
                if (sc.Status != ServiceControllerStatus.Stopped && sc.Status != ServiceControllerStatus.StopPending)
                {
                    try
                    {
                        sc.Stop();
                        sc.WaitForStatus(ServiceControllerStatus.Stopped);
                    }
                    catch (System.InvalidOperationException)
                    {
                        System.Console.WriteLine("Could not stop the TouchService.");
                    }
                }
                else
                {
                    System.Console.WriteLine("TouchStack::RunService(false) - The TouchService is not running");
                }
            }
        }

        /// <summary>
        /// Wires the timer without starting it, since only a service-mode Init starts it.
        /// </summary>
        public TouchEngineCOMShim(ITouchCOMEventHandler pStack)
        {
            m_TouchStack = pStack;
            m_Timer.Elapsed += new ElapsedEventHandler(Timer_Elapsed);
            m_Timer.Interval = TIMERPERIOD; //2 seconds

            m_RestartState.bRestarting = false;
            m_RestartState.bRestarted = false;
            m_RestartState.bInited = false;
            m_RestartState.bDoneSetEventMode = false;
            m_RestartState.uSessionID = 0;
            m_RestartState.bDoneSetGestureDirectory = false;
            m_RestartState.bLoadAll = false;
            m_RestartState.bDoneSetGlobalToSessZero = false;
            m_RestartState.bDoneSetThisSessionID = false;
            m_RestartState.bSetTouchMode = false;
            // The list and dictionary are allocated here because Load and SetTouchMode add to them
            // without checking for null.
            m_RestartState.SetTouchMode_Screen_TouchMode = new Dictionary<Int32,TouchLibConstants.TouchPointMode>();
            m_RestartState.strListGestureName = new List<string>();
            m_RestartState.bDoneStart = false;
        }

        /// <summary>
        /// Called by the event sink for each frame that passes its frame mask. From then on,
        /// GetState reports this count instead of querying the engine, until Start clears the flag.
        /// </summary>
        public void SetFrameCount(Int32 iFrameCount)
        {
            m_bStackStateCached = true;
            m_iFrameCount = iFrameCount;
        }

        /// <summary>
        /// Acts only in service mode. The session id is recorded before the engine call, even when
        /// no engine exists, so Timer_Elapsed can bind the same session later. Example:
        /// SetThisToSessZero(1) records uSessionID 1 and sets bDoneSetThisSessionID. If the call
        /// throws, the engine is marked disconnected so the timer reconnects.
        /// </summary>
        public void SetThisToSessZero(Int32 UnSignedSessID)
        {
            if (m_bUseService)
            {
                m_RestartState.bDoneSetThisSessionID = true;
                m_RestartState.uSessionID = (uint) UnSignedSessID;
                if (m_ServiceTouchEngine != null)
                {
                    try
                    {
                        m_ServiceTouchEngine.SetThisToSessZero(UnSignedSessID);
                    }
                    catch (System.Exception)
                    {
                        m_bEngineConnected = false;
                    }
                }
            }
        }

        /// <summary>
        /// With bReset false, the global binding is recorded for replay; with bReset true, 1 is
        /// sent to the engine but the record is not cleared. If the call throws, the engine is
        /// marked disconnected.
        /// </summary>
        public void SetGlobalToSessZero(bool bReset)
        {
            if (m_bUseService)
            {
                if (!bReset)
                {
                    m_RestartState.bDoneSetGlobalToSessZero = true;
                }
                if (m_ServiceTouchEngine != null)
                {
                    int iReset = 0;
                    if (bReset)
                    {
                        iReset = 1;
                    }
                    try
                    {
                        m_ServiceTouchEngine.SetGlobalToSessZero(iReset);
                    }
                    catch (System.Exception)
                    {
                        m_bEngineConnected = false;
                    }
                }
            }
        }

        /// <summary>
        /// With bCalledByException true, it only drops references and makes no call on the COM
        /// objects; Timer_Elapsed passes true right after a call into the service engine threw.
        /// With false, each advised connection point is unadvised before it is released, and the
        /// service-side objects go through Marshal.ReleaseComObject. Exceptions are swallowed, and
        /// true is returned on every path.
        /// </summary>
        protected bool COMCleanup(bool bCalledByException)
        {
            try
            {
                if (bCalledByException)
                {
                    m_iAdviseCookie = 0;
                    m_icp = null;
                    m_icpc = null;
                    m_ServiceEventSink = null;
                    m_IServiceGestureLearn = null;
                    m_IServiceGestureManage = null;
                    m_IServiceTouchEngineDbg = null;
                    m_ServiceTouchEngine = null;
                    m_iAdviseDbgCookie = 0;
                    m_icpDbg = null;
                    m_EventSink = null;
                    m_IGestureManage = null;
                    m_IGestureLearn = null;
                    m_IGestureLearnPose = null;
                    m_ITouchEngineServerDbg = null;
                    m_TouchEngineServer = null;
                    return true;
                }
                if (m_icp != null)
                {
                    if (m_iAdviseCookie != 0)
                    {
                        // Unadvise must precede the release because the cookie belongs to this
                        // connection point. The cookie is zeroed so later Stop or cleanup calls
                        // skip it.
                        m_icp.Unadvise(m_iAdviseCookie);
                        m_iAdviseCookie = 0;
                    }
                    Marshal.ReleaseComObject(m_icp);
                    m_icp = null;
                }

                if (m_icpc != null)
                {
                    Marshal.ReleaseComObject(m_icpc);
                    m_icpc = null;
                }
                // The sink is a managed object, so dropping the reference is enough.
                m_ServiceEventSink = null;

                if (m_IServiceGestureLearn != null)
                {
                    Marshal.ReleaseComObject(m_IServiceGestureLearn);
                    m_IServiceGestureLearn = null;
                }
                if (m_IServiceGestureManage != null)
                {
                    Marshal.ReleaseComObject(m_IServiceGestureManage);
                    m_IServiceGestureManage = null;
                }
                if (m_IServiceTouchEngineDbg != null)
                {
                    Marshal.ReleaseComObject(m_IServiceTouchEngineDbg);
                    m_IServiceTouchEngineDbg = null;
                }
                if (m_ServiceTouchEngine != null)
                {
                    Marshal.ReleaseComObject(m_ServiceTouchEngine);
                    m_ServiceTouchEngine = null;
                }

                if (m_icpDbg != null)
                {
                    if (m_iAdviseDbgCookie != 0)
                    {
                        m_icpDbg.Unadvise(m_iAdviseDbgCookie);
                        m_iAdviseDbgCookie = 0;
                    }
                }
                m_icpDbg = null;

                m_EventSink = null;
                m_IGestureManage = null;
                m_IGestureLearn = null;
                m_IGestureLearnPose = null;

                m_ITouchEngineServerDbg = null;
                m_TouchEngineServer = null;
            }
            catch (System.Exception)
            {
            }
            return true;
        }

        /// <summary>
        /// Runs once per connection: after a successful service Init, a second call returns false
        /// unless Timer_Elapsed is replaying. Earlier COM objects are dropped first. Each branch
        /// then creates the engine, wires a sink to the main and debug connection points,
        /// initialises screen 0 and reads its dimensions. Returns false when a connection point is
        /// missing, the TMODE_HWND window is invalid, or any step throws.
        /// </summary>
        public bool Init(TouchScreenMode Mode, Int32 iParam)
        {
            // Init sets bInited only in service mode, so repeated in-process Init calls are not
            // blocked here.
            if (m_RestartState.bInited && !m_RestartState.bRestarting)
            {
                return false;
            }
            bool returnValue = false;
            try
            {
                COMCleanup(false);
                // In TMODE_HWND, iParam carries a window handle; an invalid one fails before any
                // engine is created.
                if (Mode == TouchScreenMode.TMODE_HWND)
                {
                    if (!TouchEngineEventTools.IsWindow((IntPtr)iParam))
                    {
                        return false;
                    }
                }
                if (m_bUseService)
                {
                    // Create the service touchengine - We're using the service, so we don't care
                    // about the desktop issues & need not detect or instantiate on a separate thread
                    m_ServiceTouchEngine = new TouchEngine_ATLServiceLib.TouchEngineServiceClass();

                    // The sink keeps a reference back to this shim so it can read the panel size
                    // and the raw-coordinate flag while parsing events.
                    m_ServiceEventSink = new ServiceTouchEngineEventSink(this);
                    m_ServiceEventSink.SetTouchCOMEventHandler(m_TouchStack);

                    // hookup to callbacks (events)
                    m_icpc = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)m_ServiceTouchEngine;
                    // Connection points are looked up by the GUID of the event interface that the
                    // sink implements.
                    Guid g = typeof(TouchEngine_ATLServiceLib._ITouchEngineServiceEvents).GUID;
                    m_icpc.FindConnectionPoint(ref g, out m_icp);
                    if (m_icp == null)
                    {
                        return false;
                    }
                    // From here on, the engine may raise events into the sink, which is why the
                    // sink and its handler are set up before Advise.
                    m_icp.Advise(m_ServiceEventSink, out m_iAdviseCookie);

                    Guid gDbg = typeof(TouchEngine_ATLServiceLib._ITouchEngineServiceDbgEvents).GUID;
                    m_icpc.FindConnectionPoint(ref gDbg, out m_icpDbg);
                    if (m_icpDbg == null)
                    {
                        return false;
                    }
                    m_icpDbg.Advise(m_ServiceEventSink, out m_iAdviseDbgCookie);

                    // Example: Init(TMODE_HWND, h) calls the engine's Init(0, 3, h), 3 being
                    // TMODE_ALLSURFACE, and the sink filters events against h. Any other mode is
                    // passed as its own number, with no filtering.
                    if (Mode == TouchScreenMode.TMODE_HWND)
                    {
                        if (!TouchEngineEventTools.IsWindow((IntPtr)iParam))
                        {
                            m_ServiceEventSink.m_hWnd = IntPtr.Zero;
                            return false;
                        }
                        m_ServiceEventSink.m_hWnd = (IntPtr)iParam;
                        m_ServiceTouchEngine.Init(0, (int)TouchScreenMode.TMODE_ALLSURFACE, iParam);
                    }
                    else
                    {
                        m_ServiceEventSink.m_hWnd = IntPtr.Zero;
                        m_ServiceTouchEngine.Init(0, (int)Mode, iParam);
                    }

                    // Overwrites the 24 x 38 defaults; FrameData allocation and frame parsing use
                    // these values.
                    m_ServiceTouchEngine.GetDimensions(0, ref m_Rows, ref m_Columns); // query ScreenID 0

                    m_IServiceGestureManage = (TouchEngine_ATLServiceLib.ICOMGestureManage)m_ServiceTouchEngine;
                    m_IServiceGestureLearn = (TouchEngine_ATLServiceLib.ICOMGestureLearnPath)m_ServiceTouchEngine;
                    m_IServiceGestureLearnPose = (TouchEngine_ATLServiceLib.ICOMGestureLearnPose)m_ServiceTouchEngine;

                    m_IServiceTouchEngineDbg = (TouchEngine_ATLServiceLib.ITouchEngineServiceDbg)m_ServiceTouchEngine;

                    // Only the service branch starts the reconnection timer.
                    m_Timer.Start();

                    // Recorded only after every earlier step succeeded, so a failed Init leaves
                    // bInited false and can be retried.
                    m_RestartState.bInited = true;
                    m_RestartState.Init_Mode = Mode;
                    m_RestartState.Init_iParam = iParam;

                    // Binds the service engine to the console session. SetThisToSessZero also
                    // records that binding, so every successful service-mode Init leads the timer
                    // to reconnect per session unless SetGlobalToSessZero(false) was called.
                    uint uSessionId = WTSGetActiveConsoleSessionId();
                    SetThisToSessZero((int)uSessionId);
                    returnValue = true;
                }
                else
                {
                    // Create the touchengine
                    m_TouchEngineServer = new TouchEngine_InProcLib.TouchEngineInProcClass();

                    // Same sink wiring as the service branch, against the in-process library's
                    // event interfaces.
                    m_EventSink = new TouchEngineEventSink(this);
                    m_EventSink.SetTouchCOMEventHandler(m_TouchStack);

                    // hookup to callbacks (events)
                    m_icpc = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)m_TouchEngineServer;
                    Guid g = typeof(TouchEngine_InProcLib._ITouchEngineEvents).GUID;
                    m_icpc.FindConnectionPoint(ref g, out m_icp);
                    if (m_icp == null)
                    {
                        return false;
                    }
                    m_icp.Advise(m_EventSink, out m_iAdviseCookie);

                    Guid gDbg = typeof(TouchEngine_InProcLib._ITouchEngineDbgEvents).GUID;
                    m_icpc.FindConnectionPoint(ref gDbg, out m_icpDbg);
                    if (m_icpDbg == null)
                    {
                        return false;
                    }
                    m_icpDbg.Advise(m_EventSink, out m_iAdviseDbgCookie);

                    if (Mode == TouchScreenMode.TMODE_HWND)
                    {
                        if (!TouchEngineEventTools.IsWindow((IntPtr)iParam))
                        {
                            m_EventSink.m_hWnd = IntPtr.Zero;
                            return false;
                        }
                        m_EventSink.m_hWnd = (IntPtr)iParam;
                        m_TouchEngineServer.Init(0, (int)TouchScreenMode.TMODE_ALLSURFACE, iParam);
                    }
                    else
                    {
                        m_EventSink.m_hWnd = IntPtr.Zero;
                        m_TouchEngineServer.Init(0, (int)Mode, iParam);
                    }
                    // Screen 0 dimensions replace the defaults here as well.
                    m_TouchEngineServer.GetDimensions(0, ref m_Rows, ref m_Columns); // query ScreenID 0

                    // Debug and gesture interfaces come from casts of the engine. A cast throws if
                    // the object lacks the interface, and the catch turns that into false.
                    m_ITouchEngineServerDbg = (ITouchEngineDbg)m_TouchEngineServer;

                    m_IGestureManage = (TouchEngine_InProcLib.ICOMGestureManage) m_TouchEngineServer;
                    m_IGestureLearn = (TouchEngine_InProcLib.ICOMGestureLearnPath) m_TouchEngineServer;
                    m_IGestureLearnPose = (TouchEngine_InProcLib.ICOMGestureLearnPose)m_TouchEngineServer;

                    returnValue = true;
                }
            }
            catch (System.Exception)
            {
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// Stopping the timer first ends the reconnection checks. Stop alone would leave the timer
        /// ticking, though each tick would return early because Stop clears bInited.
        /// </summary>
        public void Dispose()
        {
            m_Timer.Stop();
            Stop();
        }

        /// <summary>
        /// Clearing bInited and bDoneStart first lets a later Init and Start pass their guards, and
        /// makes timer ticks return early. Advice is removed before the engine's Stop; the zeroed
        /// cookies make the COMCleanup that follows skip a second Unadvise. An exception ends the
        /// sequence silently.
        /// </summary>
        public void Stop()
        {
            m_RestartState.bInited = false;
            m_RestartState.bDoneStart = false;
            try
            {
                if (m_iAdviseCookie != 0)
                {
                    m_icp.Unadvise(m_iAdviseCookie);
                    m_iAdviseCookie = 0;
                }
                if (m_iAdviseDbgCookie != 0)
                {
                    m_icpDbg.Unadvise(m_iAdviseDbgCookie);
                    m_iAdviseDbgCookie = 0;
                }
                if (m_TouchEngineServer != null)
                {
                    m_TouchEngineServer.Stop();
                }
                if (m_ServiceTouchEngine != null)
                {
                    m_ServiceTouchEngine.Stop();
                }
                COMCleanup(false);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Runs once until Stop, except during replay, and bUseOS is sent to the engine as 1 or 0.
        /// m_bEngineConnected is set only when the engine call returns. The call is recorded even
        /// when it throws, or when no engine exists, in which case nothing is called and true is
        /// returned. Clearing m_bStackStateCached makes GetState query the engine again.
        /// </summary>
        public bool Start(bool bUseOS)
        {
            if (m_RestartState.bDoneStart && !m_RestartState.bRestarting)
            {
                return false;
            }
            Int32 iUseOS = 1;
            bool retVal = true;
            if (!bUseOS)
            {
                iUseOS = 0;
            }
            try
            {
                if (m_TouchEngineServer != null)
                {
                    m_TouchEngineServer.Start(iUseOS);
                    m_bEngineConnected = true;
                }
                else if (m_ServiceTouchEngine != null)
                {
                    m_ServiceTouchEngine.Start(iUseOS);
                    m_bEngineConnected = true;
                }
            }
            catch (System.Exception)
            {
                retVal = false;
            }

            m_RestartState.bDoneStart = true;
            m_RestartState.Start_bUseOS = bUseOS;
            m_bStackStateCached = false;

            return retVal;
        }

        /// <summary>
        /// Always queries the engine, ignoring the cached frame count, and stores the result in
        /// m_iFrameCount so later cached reads see it. On failure or with no engine, FrameCount
        /// gets the previous count, and FrameRate and QueueLen stay as passed.
        /// </summary>
        public void GetStateForced(Int32 lScreenID, ref Int32 FrameCount, ref Int32 FrameRate, ref Int32 QueueLen)
        {
            try
            {
                if (m_TouchEngineServer != null)
                {
                    m_TouchEngineServer.GetState(lScreenID, ref m_iFrameCount, ref FrameRate, ref QueueLen);
                }
                else if (m_ServiceTouchEngine != null)
                {
                    m_ServiceTouchEngine.GetState(lScreenID, ref m_iFrameCount, ref FrameRate, ref QueueLen);
                }
            }
            catch (System.Exception)
            {
            }
            FrameCount = m_iFrameCount;
        } // GetState

        /// <summary>
        /// ScreenNumber is left unchanged when no engine exists or the call throws.
        /// </summary>
        public void GetScreenNumber(ref Int32 ScreenNumber)
        {
            try
            {
                if (m_TouchEngineServer != null)
                {
                    m_TouchEngineServer.GetScreenNumber(ref ScreenNumber);
                }
                else if (m_ServiceTouchEngine != null)
                {
                    m_ServiceTouchEngine.GetScreenNumber(ref ScreenNumber);
                }
            }
            catch (System.Exception)
            {
            }
        } // GetScreenNumber

        /// <summary>
        /// Reads the screen index for the named surface through the registry helper; that call's
        /// result always replaces the initial -1.
        /// </summary>
        public Int32 GetScreenNumberForSurface(bool bBSurface)
        {
            Int32 iScreenNumber = -1;
            if (bBSurface)
            {
                iScreenNumber = m_RegReadWrite.GetDisplayScreenIndex("BSurface");
            }
            else
            {
                iScreenNumber = m_RegReadWrite.GetDisplayScreenIndex("CSurface");
            }
            return iScreenNumber;
        }

        /// <summary>
        /// Once a frame event has set the cache, returns the stored count without a COM call.
        /// Example: after SetFrameCount(120), GetState gives FrameCount 120 and leaves FrameRate
        /// and QueueLen untouched.
        /// </summary>
        public void GetState(Int32 lScreenID, ref Int32 FrameCount, ref Int32 FrameRate,ref Int32 QueueLen)
        {
            try
            {
                if (!m_bStackStateCached)
                {
                    if (m_TouchEngineServer != null)
                    {
                        m_TouchEngineServer.GetState(lScreenID, ref m_iFrameCount, ref FrameRate, ref QueueLen);
                    }
                    else if (m_ServiceTouchEngine != null)
                    {
                        m_ServiceTouchEngine.GetState(lScreenID, ref m_iFrameCount, ref FrameRate, ref QueueLen);
                    }
                }
            }
            catch (System.Exception)
            {
            }
            FrameCount = m_iFrameCount;
        }

        /// <summary>
        /// Records the mode per screen before applying it, the last call winning, so replay
        /// restores each screen's latest mode. Replay goes through SetTouchMode_Utility, because
        /// calling this method while enumerating the dictionary would write to it and invalidate
        /// the enumerator.
        /// </summary>
        public void SetTouchMode(Int32 iScreenID, TouchLibConstants.TouchPointMode TouchMode)
        {
            m_RestartState.bSetTouchMode = true;
            if (m_RestartState.SetTouchMode_Screen_TouchMode.ContainsKey(iScreenID))
            {
                m_RestartState.SetTouchMode_Screen_TouchMode[iScreenID] = TouchMode;
            }
            else
            {
                m_RestartState.SetTouchMode_Screen_TouchMode.Add(iScreenID, TouchMode);
            }
            SetTouchMode_Utility(iScreenID, TouchMode);
        }

        /// <summary>
        /// SPEED is sent as 1 and every other mode as 0.
        /// </summary>
        private void SetTouchMode_Utility(Int32 iScreenID, TouchLibConstants.TouchPointMode TouchMode)
        {
            Int32 iMode = 0;
            if (TouchMode == TouchLibConstants.TouchPointMode.SPEED)
            {
                iMode = 1;
            }
            try
            {
                if (m_TouchEngineServer != null)
                {
                    m_TouchEngineServer.SetTouchMode(iScreenID, iMode);
                }
                else if (m_ServiceTouchEngine != null)
                {
                    m_ServiceTouchEngine.SetTouchMode(iScreenID, iMode);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Not recorded in m_RestartState, so a reconnection does not repeat it; bUnhook is sent as
        /// 1 or 0.
        /// </summary>
        public void UnhookGestureFramework(Int32 iScreenID, bool bUnhook)
        {
            try
            {
                Int32 lVal = 0;
                if (bUnhook)
                {
                    lVal = 1;
                }
                if (m_TouchEngineServer != null)
                {
                    m_TouchEngineServer.UnhookGestureFramework(iScreenID, lVal);
                }
                else if (m_ServiceTouchEngine != null)
                {
                    m_ServiceTouchEngine.UnhookGestureFramework(iScreenID, lVal);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Only the service engine receives Reset; with the in-process engine this does nothing.
        /// </summary>
        public void Reset(Int32 iScreenID)
        {
            try
            {
                if (m_ServiceTouchEngine != null)
                {
                    m_ServiceTouchEngine.Reset(iScreenID);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Records the mask for replay, then forwards it unchanged. Example: mask 0x0A
        /// (TEVENT_RAWTOUCHPOINTS | TEVENT_GESTURES) turns raw coordinates on, and a later mask
        /// 0x01 leaves them on.
        /// </summary>
        public void SetEventMode(Int32 iEventMask)
        {
            m_RestartState.bDoneSetEventMode = true;
            m_RestartState.SetEventMode_iEventMask = iEventMask;
            if (0 != ((uint)iEventMask & TEVENT_RAWTOUCHPOINTS))
            {
                m_bUseRawTPCoords = true;
            }

            UInt32 myEventMask = (uint)iEventMask;
            try
            {
                if (m_TouchEngineServer != null)
                {
                    m_TouchEngineServer.SetEventMode((Int32)myEventMask);
                }
                else if (m_ServiceTouchEngine != null)
                {
                    m_ServiceTouchEngine.SetEventMode((Int32)myEventMask);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// True when the input desktop can be opened and its lowercased name does not contain
        /// "winlogon". False when the desktop cannot be opened or the name length comes back as
        /// zero. Timer_Elapsed uses it to hold off a per-session reconnection and to decide whether
        /// to resend the global binding.
        /// </summary>
        protected bool IsUserDesktop()
        {
            bool bReturn = false;
            IntPtr hDesktop = IntPtr.Zero;
            hDesktop = OpenInputDesktop(0, false, READ_CONTROL | DESKTOP_READOBJECTS);
            if (hDesktop != IntPtr.Zero)
            {
                int nLengthNeeded = 0;

                // Request the size of the active desktop name.
                GetUserObjectInformation(hDesktop, UOI_NAME, null, 0, ref nLengthNeeded);
                if (nLengthNeeded != 0)
                {
                    byte[] bytes = new byte[nLengthNeeded];

                    // Request the name of the active desktop.
                    GetUserObjectInformation(hDesktop, UOI_NAME, bytes, (uint)nLengthNeeded, ref nLengthNeeded);

                    // Follow the desktop naming scheme and set our desktop path.
                    string hDesktopName = System.Text.Encoding.UTF8.GetString(bytes);

                    // Check for winlogon desktop
                    string lowerStr = hDesktopName.ToLower();
                    if (!lowerStr.Contains("winlogon"))
                        bReturn = true;
                }
                CloseDesktop(hDesktop);
            }
            return bReturn;
        }

        /// <summary>
        /// -1 means no post-resume countdown is running; 0 to 2 count the ticks since a resume.
        /// </summary>
        Int32 _iSuspendCount = -1;
        bool _bSuspendEnter = false;

        /// <summary>
        /// Both directions reset the count to 0. While entered, every tick returns at once. After
        /// exit, the first two ticks only raise the count to 1 and 2; the third sets it back to -1
        /// and runs the checks.
        /// </summary>
        public void EnterExitSuspend(bool bEnter)
        {
            if (bEnter)
            {
                _bSuspendEnter = true;
                _iSuspendCount = 0;
            }
            else
            {
                _bSuspendEnter = false;
                _iSuspendCount = 0;
            }
        }

        /// <summary>
        /// Runs on each timer tick, but only in service mode after Init. It first probes the
        /// connection with GetState on screen 0; on failure it drops all COM references without
        /// calling them. While disconnected, it waits for the service to report Running and for the
        /// session conditions, then sets bRestarting and replays the recorded configuration through
        /// the public methods.
        /// </summary>
        protected void Timer_Elapsed(object source, System.Timers.ElapsedEventArgs e)
        {
            if (_bSuspendEnter)
            {
                return;
            }
            else if ((_iSuspendCount >= 0) && (_iSuspendCount <= 1))
            {
                _iSuspendCount++;
                return;
            }
            else if (_iSuspendCount > 1)
            {
                // Third tick after a resume: the countdown ends and this tick goes on to the
                // checks.
                _iSuspendCount = -1;
            }

            if (!m_bUseService)
            {
                return;
            }
            if (!m_RestartState.bInited)
            {
                return;
            }
            int iScreenID;
            int iFrameCount = 0;
            int iFrameRate = 0;
            int iQueueLen = 0;
            if (m_bEngineConnected)
            {
                // See if we are still connected
                try
                {
                    // Any call that returns counts as alive; the values it returns are discarded.
                    iScreenID = 0;
                    m_ServiceTouchEngine.GetState(iScreenID, ref iFrameCount, ref iFrameRate, ref iQueueLen);
                }
                catch (System.Exception)
                {
                    m_bEngineConnected = false;
                    m_iTicksWithServiceRunning = 0;
                    // The flag and tick count are reset before cleanup, so the reconnection block
                    // below runs and starts counting on this same tick.
                    COMCleanup(true);
                }
            }
            if (!m_bEngineConnected)
            {
                bool bSetEngine = false;
                // See if the service is up and running
                bool bServiceRunning = IsServiceRunning();
                uint uSessionId = WTSGetActiveConsoleSessionId();
                if (!m_bEngineConnected && bServiceRunning)
                {
                    ++m_iTicksWithServiceRunning;
                    // Global binding: reconnect once the service has been seen Running on more
                    // than two ticks. For example, ticks 1 and 2 wait and tick 3 reconnects, about
                    // six seconds later. Per-session binding: reconnect on the first tick where
                    // the console session matches and a user desktop is active. With neither
                    // recorded, bSetEngine stays false.
                    if (m_RestartState.bDoneSetGlobalToSessZero)
                    {
                        if (m_iTicksWithServiceRunning > 2)
                        {
                            bSetEngine = true;
                        }
                    }
                    else if (m_RestartState.bDoneSetThisSessionID)
                    {
                        if ((uSessionId == m_RestartState.uSessionID) && IsUserDesktop())
                        {
                            bSetEngine = true;
                        }
                    }
                }

                if (bSetEngine)
                {
                    // Session to bind after Init: 0 for the global binding, otherwise the current
                    // console session.
                    int iSessionID = -1;
                    if (m_RestartState.bDoneSetGlobalToSessZero)
                    {
                        iSessionID = 0;
                    }
                    else if (m_RestartState.bDoneSetThisSessionID)
                    {
                        iSessionID = (int)uSessionId;
                    }

                    // bRestarting lets Init and Start pass their once-only guards for the duration
                    // of the replay.
                    m_RestartState.bRestarting = true;
                    m_RestartState.bRestarted = true;

                    // Init comes first because every later call needs the engine fields it sets;
                    // it also binds the current console session. If Init fails, the later calls
                    // find no engine, m_bEngineConnected stays false and the next tick tries
                    // again.
                    Init(m_RestartState.Init_Mode, m_RestartState.Init_iParam);
                    if (m_RestartState.bDoneSetEventMode)
                    {
                        SetEventMode(m_RestartState.SetEventMode_iEventMask);
                    }
                    if (m_RestartState.bDoneSetGlobalToSessZero)
                    {
                        // The global binding is sent again only when the input desktop is not a
                        // user desktop, such as when its name contains "winlogon".
                        if (!IsUserDesktop())
                        {
                            SetGlobalToSessZero(false);
                        }
                    }
                    // Example: global mode calls SetThisToSessZero(0); per-session mode with
                    // console session 2 calls SetThisToSessZero(2).
                    if ((iSessionID != -1) || m_RestartState.bDoneSetGlobalToSessZero)
                    {
                        SetThisToSessZero(iSessionID);
                    }
                    if (m_RestartState.bDoneSetGestureDirectory)
                    {
                        SetGestureDirectory(m_RestartState.SetGestureDirectory_gestureDirectoryName);
                    }
                    // Names are replayed through Load. Each name is already in the list, so Load
                    // does not add to the list being enumerated.
                    if (m_RestartState.bLoadAll)
                    {
                        LoadAll();
                    }
                    else if (m_RestartState.strListGestureName.Count > 0)
                    {
                        foreach (string strGestureName in m_RestartState.strListGestureName)
                        {
                            Load(strGestureName);
                        }
                    }
                    if (m_RestartState.bSetTouchMode)
                    {
                        // Applied through SetTouchMode_Utility, so the dictionary is not modified
                        // while it is enumerated.
                        foreach (KeyValuePair<int, TouchLibConstants.TouchPointMode> kvp in m_RestartState.SetTouchMode_Screen_TouchMode)
                        {
                            SetTouchMode_Utility(kvp.Key, kvp.Value);                            
                        }
                    }
                    // bRestarting bypasses Start's guard. A successful Start sets
                    // m_bEngineConnected, which ends the reconnection attempts.
                    if(m_RestartState.bDoneStart)
                    {
                        Start(m_RestartState.Start_bUseOS);
                    }

                    // From here on, the once-only guards in Init and Start apply again.
                    m_RestartState.bRestarting = false;
                }
            }
        }

        /// <summary>
        /// Unlike the other forwarders, this tries both debug interfaces rather than only the first
        /// non-null one.
        /// </summary>
        public void SetFilename(Int32 iScreenID, string strFilename, TouchScreenIOMode IOMode)
        {
            try
            {
                if (m_ITouchEngineServerDbg != null)
                {
                    m_ITouchEngineServerDbg.SetFilename(iScreenID, strFilename, (Int32)IOMode);
                }
                if (m_IServiceTouchEngineDbg != null)
                {
                    m_IServiceTouchEngineDbg.SetFilename(iScreenID, strFilename, (Int32)IOMode);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Only the in-process debug interface is used; with the service engine this does nothing.
        /// </summary>
        public void Pause()
        {
            try
            {
                if (m_ITouchEngineServerDbg != null)
                {
                    m_ITouchEngineServerDbg.Pause();
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// In-process debug interface only, like Pause.
        /// </summary>
        public void Advance()
        {
            try
            {
                if (m_ITouchEngineServerDbg != null)
                {
                    m_ITouchEngineServerDbg.Advance();
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// True only when the in-process debug call returned; false when no such interface exists
        /// or the call throws.
        /// </summary>
        public bool StartSingleFrame()
        {
            bool bReturn = false;
            try
            {
                if (m_ITouchEngineServerDbg != null)
                {
                    m_ITouchEngineServerDbg.StartSingleFrame();
                    bReturn = true;
                }
            }
            catch (System.Exception)
            {
            }
            return bReturn;
        }

        /// <summary>
        /// Set the gesture recognition method to be used
        /// </summary>
        /// <param name="recType"></param>
        public void SetRecognitionMethod(GestureRecognitionTypes recType)
        {
            try
            {
                if (m_IGestureLearnPose != null)
                {
                    m_IGestureLearnPose.SetGestureRecognitionMethod((int)recType);
                }
                else if (m_IServiceGestureLearnPose != null)
                {
                    m_IServiceGestureLearnPose.SetGestureRecognitionMethod((int) recType);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// The engine reports success through iRetval, and any non-zero value gives true. With no
        /// engine, or on an exception, the result is false.
        /// </summary>
        public bool StartRecord(string gestureName)
        {
            Int32 iRetval = 0;
            bool bRecordOccurred = false;
            try
            {
                if (m_IGestureLearn != null)
                {
                    m_IGestureLearn.StartRecord(gestureName, ref iRetval);
                }
                else if (m_IServiceGestureLearn != null)
                {
                    m_IServiceGestureLearn.StartRecord(gestureName, ref iRetval);
                }
                if (iRetval != 0)
                {
                    bRecordOccurred = true;
                }
            }
            catch (System.Exception)
            {
                bRecordOccurred = false;
            }
            return bRecordOccurred;
        }

        public void StopRecord()
        {
            try
            {
                if (m_IGestureLearn != null)
                {
                    m_IGestureLearn.StopRecord();
                }
                else if (m_IServiceGestureLearn != null)
                {
                    m_IServiceGestureLearn.StopRecord();
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// OnOff is sent as 1 or 0; poseclasslist passes through unchanged.
        /// </summary>
        public void SetFeatureFileLogging(string outputfilename, bool OnOff, string poseclasslist)
        {
            Int32 iOnOff = 0;
            if (OnOff)
            {
                iOnOff = 1;
            }
            try
            {
                if (m_IGestureLearnPose != null)
                {
                    m_IGestureLearnPose.SetFeatureFileLogging(outputfilename, iOnOff, poseclasslist);
                }
                else if (m_IServiceGestureLearnPose != null)
                {
                    m_IServiceGestureLearnPose.SetFeatureFileLogging(outputfilename, iOnOff, poseclasslist);
                }
            }
            catch (System.Exception)
            {
            }
        }

        public void SetFeatureClassName(string name)
        {
            try
            {
                if (m_IGestureLearnPose != null)
                {
                    m_IGestureLearnPose.SetFeatureClassName(name);
                }
                else if (m_IServiceGestureLearnPose != null)
                {
                    m_IServiceGestureLearnPose.SetFeatureClassName(name);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Only the in-process pose interface is used, with no service fallback.
        /// </summary>
        public void SetPoseRecoValidationLogging(string outputfilename, bool OnOff)
        {
            Int32 iOnOff = 0;
            if (OnOff)
            {
                iOnOff = 1;
            }
            try
            {
                if (m_IGestureLearnPose != null)
                {
                    m_IGestureLearnPose.SetPoseRecoValidationLogging(outputfilename, iOnOff);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// In-process pose interface only, with no service fallback.
        /// </summary>
        public void SetGeoGestureFileName(string name, string filename)
        {
            try
            {
                if (m_IGestureLearnPose != null)
                {
                    m_IGestureLearnPose.SetGeoGestureFileName(name, filename);
                }
            }
            catch (System.Exception)
            {
            }
        }

        // Gesture API support
        public Int32 FrameWidth { get { return m_Columns; } }
        /// <summary>
        /// FrameWidth maps to columns and FrameHeight to rows; Init sets both from screen 0.
        /// </summary>
        public Int32 FrameHeight { get { return m_Rows; } }

        /// <summary>
        /// The directory is recorded before the call, even if the call fails, so a reconnection
        /// repeats it before loading any gestures. Returns true only when the engine reports a
        /// non-zero value.
        /// </summary>
        public bool SetGestureDirectory(string gestureDirectoryName)
        {
            m_RestartState.bDoneSetGestureDirectory = true;
            m_RestartState.SetGestureDirectory_gestureDirectoryName = gestureDirectoryName;

            Int32 iRetval = 0;
            bool bReturnValue = false;

            try
            {

                if (m_IGestureManage != null)
                {
                    m_IGestureManage.SetGestureDirectory(gestureDirectoryName, ref iRetval);
                }
                else if (m_IServiceGestureManage != null)
                {
                    m_IServiceGestureManage.SetGestureDirectory(gestureDirectoryName, ref iRetval);
                }
                if (iRetval != 0)
                {
                    bReturnValue = true;
                }
            }
            catch (System.Exception)
            {
                bReturnValue = false;
            }
            return bReturnValue;
        }

        /// <summary>
        /// strGestureName keeps its incoming value when no engine exists or the call throws.
        /// </summary>
        public void GetGestureName(Int32 iIndex, ref string strGestureName)
        {
            try
            {
                if (m_IGestureManage != null)
                {
                    m_IGestureManage.GetGestureName(iIndex, ref strGestureName);
                }
                else if (m_IServiceGestureManage != null)
                {
                    m_IServiceGestureManage.GetGestureName(iIndex, ref strGestureName);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Both thresholds pass through unchanged. The two confusion names come back through ref
        /// and keep their incoming values on failure.
        /// </summary>
        public void GetPathAcceptanceReport(string strPathFilename, ref string strSameConfusionName,
                                            ref string strOtherConfusionName, int percentage_PATH_MATCH_SAME_ACCEPTANCE_THRESHOLD,
                                            int percentage_PATH_MATCH_OTHERS_REJECTION_THRESHOLD)
        {
            try
            {
                if (m_IGestureManage != null)
                {
                    m_IGestureManage.GetPathAcceptanceReport(strPathFilename, ref strSameConfusionName,
                                                        ref strOtherConfusionName, percentage_PATH_MATCH_SAME_ACCEPTANCE_THRESHOLD,
                                                        percentage_PATH_MATCH_OTHERS_REJECTION_THRESHOLD);
                }
                else if (m_IServiceGestureManage != null)
                {
                    m_IServiceGestureManage.GetPathAcceptanceReport(strPathFilename, ref strSameConfusionName,
                                                         ref strOtherConfusionName, percentage_PATH_MATCH_SAME_ACCEPTANCE_THRESHOLD,
                                                         percentage_PATH_MATCH_OTHERS_REJECTION_THRESHOLD);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Not recorded for replay, so a reconnection does not re-enable path gestures.
        /// </summary>
        public void EnablePathGesture()
        {
            try
            {
                if (m_IGestureManage != null)
                {
                    m_IGestureManage.EnablePathGesture();
                }
                else if (m_IServiceGestureManage != null)
                {
                    m_IServiceGestureManage.EnablePathGesture();
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Only the in-process manage interface is used.
        /// </summary>
        public void EnableRegionInformation()
        {
            try
            {
                if (m_IGestureManage != null)
                {
                    m_IGestureManage.EnableRegionInformation();
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// 0 when no engine exists or the call throws.
        /// </summary>
        public Int32 GetNumGestures()
        {
            Int32 iNumGestures = 0;
            try
            {
                if (m_IGestureManage != null)
                {
                    m_IGestureManage.GetNumGestures(ref iNumGestures);
                }
                else if (m_IServiceGestureManage != null)
                {
                    m_IServiceGestureManage.GetNumGestures(ref iNumGestures);
                }
            }
            catch (System.Exception)
            {
            }
            return iNumGestures;
        }

        /// <summary>
        /// A non-zero iRetval gives true. This check uses the learn interface, while the next two
        /// use the manage interface.
        /// </summary>
        public bool IsGestureNameValid(string gestureName)
        {
            Int32 iRetval = 0;
            bool bReturnValue = false;

            try
            {

                if (m_IGestureLearn != null)
                {
                    m_IGestureLearn.IsGestureNameValid(gestureName, ref iRetval);
                }
                else if (m_IServiceGestureLearn != null)
                {
                    m_IServiceGestureLearn.IsGestureNameValid(gestureName, ref iRetval);
                }
                if (iRetval != 0)
                {
                    bReturnValue = true;
                }
            }
            catch (System.Exception)
            {
                bReturnValue = false;
            }
            return bReturnValue;
        }

        public bool DoesGestureNameExist(string gestureName)
        {
            Int32 iRetval = 0;
            bool bReturnValue = false;

            try
            {

                if (m_IGestureManage != null)
                {
                    m_IGestureManage.DoesGestureNameExist(gestureName, ref iRetval);
                }
                else if (m_IServiceGestureManage != null)
                {
                    m_IServiceGestureManage.DoesGestureNameExist(gestureName, ref iRetval);
                }
                if (iRetval != 0)
                {
                    bReturnValue = true;
                }
            }
            catch (System.Exception)
            {
                bReturnValue = false;
            }
            return bReturnValue;
        }

        public bool IsGestureLoaded(string gestureName)
        {
            Int32 iRetval = 0;
            bool bReturnValue = false;

            try
            {

                if (m_IGestureManage != null)
                {
                    m_IGestureManage.IsGestureLoaded(gestureName, ref iRetval);
                }
                else if (m_IServiceGestureManage != null)
                {
                    m_IServiceGestureManage.IsGestureLoaded(gestureName, ref iRetval);
                }
                if (iRetval != 0)
                {
                    bReturnValue = true;
                }
            }
            catch (System.Exception)
            {
                bReturnValue = false;
            }
            return bReturnValue;
        }

        /// <summary>
        /// Returns the engine's value as is, or 0 with no engine or on failure.
        /// </summary>
        public Int32 GetLastGestureNameOrdinal(string gestureName)
        {
            Int32 iRetval = 0;

            try
            {

                if (m_IGestureLearn != null)
                {
                    m_IGestureLearn.GetLastGestureNameOrdinal(gestureName, ref iRetval);
                }
                else if (m_IServiceGestureLearn != null)
                {
                    m_IServiceGestureLearn.GetLastGestureNameOrdinal(gestureName, ref iRetval);
                }
            }
            catch (System.Exception)
            {
            }
            return iRetval;
        }

        /// <summary>
        /// A non-zero value from the engine gives true; no engine or an exception gives false.
        /// </summary>
        public bool DeleteLast(string gestureName)
        {
            Int32 iRetval = 0;
            bool bReturnValue = false;

            try
            {

                if (m_IGestureLearn != null)
                {
                    m_IGestureLearn.DeleteLast(gestureName, ref iRetval);
                }
                else if (m_IServiceGestureLearn != null)
                {
                    m_IServiceGestureLearn.DeleteLast(gestureName, ref iRetval);
                }
            }
            catch (System.Exception)
            {
            }
            if (iRetval != 0)
            {
                bReturnValue = true;
            }

            return bReturnValue;
        }

        /// <summary>
        /// The name is recorded once, before the call and whatever its result, so replay loads it
        /// again. Example: calling Load("a") twice leaves one "a" in the list.
        /// </summary>
        public bool Load(string gestureName)
        {

            if (false == m_RestartState.strListGestureName.Contains(gestureName))
            {
                m_RestartState.strListGestureName.Add(gestureName);
            }
            Int32 iRetval = 0;
            bool bReturnValue = false;

            try
            {

                if (m_IGestureManage != null)
                {
                    m_IGestureManage.Load(gestureName, ref iRetval);
                }
                else if (m_IServiceGestureManage != null)
                {
                    m_IServiceGestureManage.Load(gestureName, ref iRetval);
                }
            }
            catch (System.Exception)
            {
            }
            if (iRetval != 0)
            {
                bReturnValue = true;
            }

            return bReturnValue;
        }

        /// <summary>
        /// The flag makes replay call LoadAll instead of loading names one by one; UnLoad() clears
        /// it.
        /// </summary>
        public bool LoadAll()
        {
            m_RestartState.bLoadAll = true;
            Int32 iRetval = 0;
            bool bReturnValue = false;

            try
            {

                if (m_IGestureManage != null)
                {
                    m_IGestureManage.LoadAll(ref iRetval);
                }
                else if (m_IServiceGestureManage != null)
                {
                    m_IServiceGestureManage.LoadAll(ref iRetval);
                }
            }
            catch (System.Exception)
            {
            }
            if (iRetval != 0)
            {
                bReturnValue = true;
            }

            return bReturnValue;
        }

        /// <summary>
        /// Clears both load records, so a later reconnection restores no gestures.
        /// </summary>
        public bool UnLoad()
        {
            m_RestartState.strListGestureName.Clear();
            m_RestartState.bLoadAll = false;
            Int32 iRetval = 0;
            bool bReturnValue = false;

            try
            {

                if (m_IGestureManage != null)
                {
                    m_IGestureManage.UnloadAll(ref iRetval);
                }
                else if (m_IServiceGestureManage != null)
                {
                    m_IServiceGestureManage.UnloadAll(ref iRetval);
                }
            }
            catch (System.Exception)
            {
            }
            if (iRetval != 0)
            {
                bReturnValue = true;
            }

            return bReturnValue;
        }

        /// <summary>
        /// Removes the first matching name, or nothing if it is absent. bLoadAll is left as it is,
        /// so after LoadAll a replay still loads every gesture.
        /// </summary>
        public bool UnLoad(string gestureName)
        {
            m_RestartState.strListGestureName.Remove(gestureName);
            Int32 iRetval = 0;
            bool bReturnValue = false;

            try
            {
                if (m_IGestureManage != null)
                {
                    m_IGestureManage.Unload(gestureName, ref iRetval);
                }
                else if (m_IServiceGestureManage != null)
                {
                    m_IServiceGestureManage.Unload(gestureName, ref iRetval);
                }
            }
            catch (System.Exception)
            {
            }
            if (iRetval != 0)
            {
                bReturnValue = true;
            }

            return bReturnValue;
        }

        /// <summary>
        /// Always returns a list holding one TouchPointList, which is empty when no engine exists
        /// or anything fails. arrOut starts as a one-element int array and is replaced through ref
        /// by the engine's array. That array is parsed with the same 32-int record layout as touch
        /// events, using the sink created by the same Init.
        /// </summary>
        public List<TouchPointList> GetGestureDisplayPoints(string gestureName, Int32 ordinal)
        {
            TouchPointList tpl = new TouchPointList(0);
            Int32 iNumPoints = 0;
            int[] intOut = new int[1];
            Array arrOut = intOut;
            try
            {

                if (m_IGestureLearn != null)
                {
                    m_IGestureLearn.GetGestureDisplayPoints(gestureName, ordinal, ref iNumPoints, ref arrOut);

                    int[] intReference = (int[])arrOut;
                    m_EventSink.IntArray2TouchPointList(intReference, iNumPoints, ref tpl);

                }
                else if (m_IServiceGestureLearn != null)
                {
                    m_IServiceGestureLearn.GetGestureDisplayPoints(gestureName, ordinal, ref iNumPoints, ref arrOut);

                    int[] intReference = (int[])arrOut;
                    m_ServiceEventSink.IntArray2TouchPointList(intReference, iNumPoints, ref tpl);

                }
            }
            catch (System.Exception)
            {
            }
            List<TouchPointList> listTPL = new List<TouchPointList>();
            listTPL.Add(tpl);
            return listTPL;
        }

        #region EventSink Definitions
        /// <summary>
        /// Conversion and filtering shared by both event sinks: it decodes the engine's int and
        /// short arrays and passes the results to the ITouchCOMEventHandler, filtering by window
        /// when m_hWnd is set. The parent reference supplies the panel size, the raw-coordinate
        /// flag and the frame cache.
        /// </summary>
        public class TouchEngineEventTools
        {
            public struct WindowsPoint
            {
                public int x;
                public int y;
            }

            private const uint GA_ROOT = 2;  // from WinUser.h
            /// <summary>
            /// Each touch point occupies 32 ints in the engine's array, so record n starts at n *
            /// 32.
            /// </summary>
            private const int MIN_TOUCHPOINT_LONGS = 32;
            /// <summary>
            /// Used as the index of theta's integer part in a gesture array; the fractional part
            /// follows at index 23.
            /// </summary>
            private const int MIN_GESTURE_LONGS = 22;
            /// <summary>
            /// Offset of the touch id inside a record; MyTouchPointsReceived writes new ids back at
            /// this offset.
            /// </summary>
            private const int TOUCHPOINT_ID_OFFSET = 2;

            [DllImport("user32.dll", SetLastError = true)]
            public static extern bool IsWindow(IntPtr hWnd);

            [DllImport("user32.dll", SetLastError = true)]
            private static extern IntPtr WindowFromPoint(WindowsPoint lpPoint);

            [DllImport("user32.dll", SetLastError = true)]
            private static extern IntPtr GetAncestor(IntPtr hWnd, UInt32 Flags);

            protected ITouchCOMEventHandler m_TouchPointProcessor;
            protected TouchEngineCOMShim m_pParent;
            /// <summary>
            /// Frames are passed on only when the frame count is a multiple of this value: 1 passes
            /// every frame, and 3 passes counts 0, 3, 6 and so on. A value of 0 would make the
            /// modulo throw DivideByZeroException.
            /// </summary>
            protected int m_iFrameMask = 0x1;
            /// <summary>
            /// True after a touch event delivered in-window points. The handler then still receives
            /// the next event, even with an empty in-window list, after those points leave the
            /// window.
            /// </summary>
            protected bool m_bNeedToClear = false;

            /// <summary>
            /// IntPtr.Zero disables window filtering; Init sets a handle only for TMODE_HWND.
            /// </summary>
            public IntPtr m_hWnd; // to support OWnerwindow mode
            public int FrameMask { set { m_iFrameMask = value; } }

            public TouchEngineEventTools(TouchEngineCOMShim pParent)
            {
                m_pParent = pParent;
            }

            public void SetTouchCOMEventHandler(ITouchCOMEventHandler pProcessor)
            {
                m_TouchPointProcessor = pProcessor;
            }

            /// <summary>
            /// Truncates the point to integer screen coordinates, finds the window under it and
            /// compares that window's root ancestor with m_hWnd. A point over any child of m_hWnd
            /// therefore counts, and only a top-level handle in m_hWnd can match.
            /// </summary>
            protected bool TouchPointInWindow(TouchPoint tp)
            {
                WindowsPoint wp;
                wp.x = (int)tp.x;
                wp.y = (int)tp.y;
                IntPtr hWnd = WindowFromPoint(wp);
                IntPtr hWndParent = GetAncestor(hWnd, GA_ROOT);
                bool bInWindow = false;
                if (m_hWnd == hWndParent)
                {
                    bInWindow = true;
                }
                return bInWindow;
            }

            /// <summary>
            /// Decodes one gesture array by fixed positions: 0-1 first vector, 4-5 theta pair, 8
            /// gesture type, 9 subtype, 10 report state, 11 duration in ms, 12 session, 13 event
            /// id, 14 analysis state, 15-18 two more pairs, and 22-23 theta. Codes not listed in a
            /// switch leave Unknown. The array needs at least 24 ints, and a shorter one throws
            /// IndexOutOfRangeException.
            /// </summary>
            protected bool IntArray2GestureReport(int[] intArray, ref GestureReport grReport)
            {
                TouchPoint theta = new TouchPoint((float)intArray[4], (float)intArray[5]);	// angle from Right SP to Left SP
                TouchPoint first = new TouchPoint((float)intArray[0], (float)intArray[1]);	// touch point 1 movement vector
                TouchPoint we = new TouchPoint((float)intArray[15], (float)intArray[16]);   // wegiht, duration [seconds]
                TouchPoint distance = new TouchPoint((float)intArray[17], (float)intArray[18]);	// distance of two points, circle radius

                GestureEventTypes gestureType = GestureEventTypes.Unknown;
                switch (intArray[8])
                {
                    case 1:
                        gestureType = GestureEventTypes.Shape;
                        break;
                    case 2:
                        gestureType = GestureEventTypes.Singleton;
                        break;
                    case 3:
                        gestureType = GestureEventTypes.Pat;
                        break;
                    case 4:
                        gestureType = GestureEventTypes.Grab;
                        break;
                    case 5:
                        gestureType = GestureEventTypes.Sweep;
                        break;
                    case 6:
                        gestureType = GestureEventTypes.Palm;
                        break;
                    case 7:
                        gestureType = GestureEventTypes.Smile;
                        break;
                    case 8:
                        gestureType = GestureEventTypes.CtrlAltDel;
                        break;
                    case 9:
                        gestureType = GestureEventTypes.Idle;
                        break;
                    case 10:
                        gestureType = GestureEventTypes.PathTracking;
                        break;
                    case 11:
                        gestureType = GestureEventTypes.Invalid;
                        break;
                }

                // Milliseconds to seconds; for example, 1500 becomes 1.5.
                float duration = (float)(intArray[11] / 1000.0);				// duration in seconds

                GestureAnalysisStateTypes stateType = GestureAnalysisStateTypes.Unknown;
                switch (intArray[14])
                {
                    case 1:
                        stateType = GestureAnalysisStateTypes.Analyzing;
                        break;
                    case 2:
                        stateType = GestureAnalysisStateTypes.Recording;
                        break;
                    case 3:
                        stateType = GestureAnalysisStateTypes.Identified;
                        break;
                    case 4:
                        stateType = GestureAnalysisStateTypes.Abandoned;
                        break;
                    case 5:
                        stateType = GestureAnalysisStateTypes.Idle;
                        break;
                }

                int eventId = intArray[13];
                uint sessionId = (uint)intArray[12];
                // The report is built from the values decoded so far; report state, subtype and
                // theta are set on it afterwards.
                grReport = new GestureReport(sessionId, eventId, theta, first, we, distance, gestureType, stateType, duration);

                // this is unused in desktop shim, but still pass
                GestureReportStateTypes repStateType = GestureReportStateTypes.Unknown;
                switch (intArray[10])
                {
                    case 1:
                        repStateType = GestureReportStateTypes.Begin;
                        break;
                    case 2:
                        repStateType = GestureReportStateTypes.Progress;
                        break;
                    case 3:
                        repStateType = GestureReportStateTypes.End;
                        break;
                }
                grReport.ReportState = repStateType;

                GestureSubTypes gestureSubType = GestureSubTypes.Unknown;
                switch (intArray[9])
                {
                    case 1:
                        gestureSubType = GestureSubTypes.Reply;
                        break;
                    case 2:
                        gestureSubType = GestureSubTypes.Forward;
                        break;
                    case 3:
                        gestureSubType = GestureSubTypes.UserDefined;
                        break;
                    case 4:
                        gestureSubType = GestureSubTypes.Circle;
                        break;
                    case 5:
                        gestureSubType = GestureSubTypes.Square;
                        break;
                    case 6:
                        gestureSubType = GestureSubTypes.Google;
                        break;
                    case 7:
                        gestureSubType = GestureSubTypes.Enter;
                        break;
                    case 8:
                        gestureSubType = GestureSubTypes.TwoDown;
                        break;
                    case 9:
                        gestureSubType = GestureSubTypes.Recording;
                        break;
                    case 10:
                        gestureSubType = GestureSubTypes.LowScore;
                        break;
                    case 11:
                        gestureSubType = GestureSubTypes.Pen;
                        break;
                    case 12:
                        gestureSubType = GestureSubTypes.Open;
                        break;
                    case 13:
                        gestureSubType = GestureSubTypes.Closed;
                        break;
                    case 14:
                        gestureSubType = GestureSubTypes.Singleton;
                        break;
                    case 15:
                        gestureSubType = GestureSubTypes.Ended;
                        break;
                    case 16:
                        gestureSubType = GestureSubTypes.Start;
                        break;
                    case 17:
                        gestureSubType = GestureSubTypes.End;
                        break;
                    case 18:
                        gestureSubType = GestureSubTypes.TickLeft;
                        break;
                    case 19:
                        gestureSubType = GestureSubTypes.TickRight;
                        break;
                    case 20:
                        gestureSubType = GestureSubTypes.TickUp;
                        break;
                    case 21:
                        gestureSubType = GestureSubTypes.TickDown;
                        break;
                    case 22:
                        gestureSubType = GestureSubTypes.RightClickUp;
                        break;
                    case 23:
                        gestureSubType = GestureSubTypes.RightClickDown;
                        break;
                    case 24:
                        gestureSubType = GestureSubTypes.LeftClickUp;
                        break;
                    case 25:
                        gestureSubType = GestureSubTypes.LeftClickDown;
                        break;
                    case 26:
                        gestureSubType = GestureSubTypes.DoubleTap;
                        break;
                    case 27:
                        gestureSubType = GestureSubTypes.SingleTap;
                        break;
                    case 28:
                        gestureSubType = GestureSubTypes.ManyTap;
                        break;
                    case 29:
                        gestureSubType = GestureSubTypes.Spouse;
                        break;
                    case 30:
                        gestureSubType = GestureSubTypes.NoneDebounced;
                        break;
                    case 31:
                        gestureSubType = GestureSubTypes.Up;
                        break;
                    case 32:
                        gestureSubType = GestureSubTypes.Down;
                        break;
                    case 33:
                        gestureSubType = GestureSubTypes.Left;
                        break;
                    case 34:
                        gestureSubType = GestureSubTypes.Right;
                        break;
                    case 35:
                        gestureSubType = GestureSubTypes.Static;
                        break;
                    case 36:
                        gestureSubType = GestureSubTypes.Long;
                        break;
                    case 37:
                        gestureSubType = GestureSubTypes.Last;
                        break;
                }
                // Theta below is an integer part plus a fraction in units of 1/100000; for
                // example, 45 and 50000 give 45.5.
                grReport.GestureAnalysis.gestureSubType = gestureSubType;
                // theta, integer part
                grReport.KingPinCurrent.theta = intArray[MIN_GESTURE_LONGS];
                // add fractional part
                grReport.KingPinCurrent.theta += intArray[23] / 100000.0;

                return true;
            }

            /// <summary>
            /// Returns true in every case. A length mismatch is only logged, and the check is
            /// skipped for a single point. Parsing stops at the first record that would run past
            /// the array. Example: iNumPoints 3 with a 64-int array logs a mismatch, adds two
            /// points, then stops.
            /// </summary>
            public bool IntArray2TouchPointList(int[] intArray, int iNumPoints, ref TouchPointList tpl)
            {
                int iStartIndex = 0;
                int iEndIndex = 0;
                TouchPoint tp = null;
                if (iNumPoints > 1)
                {
                    int iLen = intArray.Length / MIN_TOUCHPOINT_LONGS;
                    if (iNumPoints != iLen)
                    {
                        Console.WriteLine("Int array does not match # of touchpoints: " + intArray.Length + " vs " + iNumPoints);
                    }
                    iStartIndex = 0;
                }
                for (int ii = 0; ii < iNumPoints; ii++)
                {
                    if (!ParseIntArray4TouchPoint(intArray, iStartIndex, ref iEndIndex, ref tp))
                    {
                        break;
                    }
                    tpl.Add(tp);
                    iStartIndex = iEndIndex;
                }
                return true;
            }

            /// <summary>
            /// Decodes the 32-int record at iStartIndex: 0-1 x and y, 2 id, 3 seenWith, 4 shape
            /// code, 5 proximity code, 6 third constructor value, 7 centroid point count, 8 onward
            /// packed centroid points. Returns false without reading when the record would not fit.
            /// iNextIndex is always the start plus 32, whatever the centroid count.
            /// </summary>
            protected bool ParseIntArray4TouchPoint(int[] intArray, int iStartIndex, ref int iNextIndex, ref TouchPoint tp)
            {
                int iArrayLen = intArray.Length;
                if (iStartIndex + MIN_TOUCHPOINT_LONGS > iArrayLen)
                {
                    return false;
                }
                // In raw mode, 12345 becomes 12.345; otherwise the value is used as is.
                if (m_pParent.UseRawTPCoords)
                {
                    tp = new TouchPoint(intArray[iStartIndex] / 1000f, intArray[iStartIndex + 1] / 1000f, intArray[iStartIndex + 6]);
                }
                else
                {
                    tp = new TouchPoint((float)intArray[iStartIndex], (float)intArray[iStartIndex + 1], intArray[iStartIndex + 6]);
                }
                tp.id = intArray[iStartIndex + TOUCHPOINT_ID_OFFSET];
                tp.seenWith = intArray[iStartIndex + 3];

                switch (intArray[iStartIndex + 4])
                {
                    case 1:
                        tp.shapeType = TouchPoint.ShapeTypes.Touch;
                        break;
                    case 2:
                        tp.shapeType = TouchPoint.ShapeTypes.Blob;
                        break;
                    case 3:
                        tp.shapeType = TouchPoint.ShapeTypes.Blip;
                        break;
                    case 4:
                        tp.shapeType = TouchPoint.ShapeTypes.Thumb;
                        break;
                    default:
                        tp.shapeType = TouchPoint.ShapeTypes.Unknown;
                        break;
                }
                switch (intArray[iStartIndex + 5])
                {
                    case 1:
                        tp.proximityType = TouchPoint.ProximityTypes.BornNearBlob;
                        break;
                    case 2:
                        tp.proximityType = TouchPoint.ProximityTypes.SeenNearBlob;
                        break;
                    case 3:
                        tp.proximityType = TouchPoint.ProximityTypes.BornIsolated;
                        break;
                    case 4:
                        tp.proximityType = TouchPoint.ProximityTypes.SeenIsolated;
                        break;
                    case 5:
                        tp.proximityType = TouchPoint.ProximityTypes.SeenNearTouch;
                        break;
                    case 6:
                        tp.proximityType = TouchPoint.ProximityTypes.SeenNearThumb;
                        break;
                    default:
                        tp.proximityType = TouchPoint.ProximityTypes.Unknown;
                        break;
                }

                tp.centroid = new CentroidData();

                int iPointsCnt = intArray[iStartIndex + 7];
                int iStartIndexCentroid = iStartIndex + 8;
                tp.centroid.points = new List<Point>();
                Point p = null;
                // Each int packs two points, one byte per coordinate, low byte first, and i
                // advances an extra step for the second point. Example: 0x04030201 with count 2
                // gives (1,2) and (3,4); with count 1 it gives only (1,2). Reading stops at the
                // array end.
                for (int i = 0; i < iPointsCnt; i++)
                {
                    if (iStartIndexCentroid > iArrayLen - 1)
                    {
                        break;
                    }
                    int iComplexPoint = intArray[iStartIndexCentroid];
                    Int16 x0 = (Int16)(iComplexPoint & 0xff);
                    Int16 y0 = (Int16)((iComplexPoint & 0xff00) >> 8);
                    p = new Point(x0, y0);
                    tp.centroid.points.Add(p);
                    if (++i < iPointsCnt)
                    {
                        Int16 x1 = (Int16)((iComplexPoint & 0xff0000) >> 16);
                        // int & uint is computed as long, so the top byte comes out as 0 to 255
                        // with no sign extension.
                        Int16 y1 = (Int16)((iComplexPoint & 0xff000000) >> 24);
                        p = new Point(x1, y1);
                        tp.centroid.points.Add(p);
                    }
                    iStartIndexCentroid++;
                }

                iNextIndex = iStartIndex + MIN_TOUCHPOINT_LONGS;

                return true;
            }

            /// <summary>
            /// Row-major: the shorts fill each row's columns before moving to the next row, stored
            /// as frame[column, row]. A row is marked active if any of its values is non-zero.
            /// Example: 24 rows and 38 columns need 912 entries, and row 1 starts at index 38.
            /// </summary>
            protected bool IntArray2FrameData(short[] intArray, ref FrameData frame)
            {
                Int32 iRows = m_pParent.PanelRows;
                Int32 iColumns = m_pParent.PanelColumns;
                bool bActiveRow = false;
                for (int iRow = 0, i = 0; iRow < iRows; iRow++)
                {
                    bActiveRow = false;
                    for (int iColumn = 0; iColumn < iColumns; iColumn++)
                    {
                        frame[iColumn, iRow] = intArray[i];
                        if (intArray[i] != 0)
                        {
                            bActiveRow = true;
                        }
                        i++;
                    }
                    frame.SetActiveRow(iRow, bActiveRow);
                }
                return true;
            }

            /// <summary>
            /// Any non-zero lReady reports a finished baseline; the screen number is not passed on.
            /// </summary>
            public void MyBaselineComputed(Int32 iScreenNum, Int32 lReady)
            {
                bool bBaselineComplete = false;
                if (lReady != 0)
                {
                    bBaselineComplete = true;
                }
                m_TouchPointProcessor.BaselineComputed(bBaselineComplete);
            }

            /// <summary>
            /// Parses the touch points, passes them to the handler and returns its verdict to the
            /// engine. In owner-window mode, out-of-window points move to a separate list and only
            /// in-window points are processed. The handler is skipped when there are no in-window
            /// points, unless the previous event had some. If m_hWnd no longer names a window,
            /// nothing is processed and NONE is returned.
            /// </summary>
            public void MyTouchPointsReceived(Int32 iScreenNum, Int32 iNumPoints, Int32 lTimeStamp, ref Array longSysArray, out Int32 retVal)
            {
                int[] intArrayPoints = (int[])longSysArray;

                TouchPointList tplIn = new TouchPointList(lTimeStamp);
                IntArray2TouchPointList(intArrayPoints, iNumPoints, ref tplIn);
                TouchPointList tplOut = new TouchPointList(lTimeStamp);

                retVal = (int)ProcessTPReturnValue.NONE;
                if (m_TouchPointProcessor != null)
                {
                    ProcessTPReturnValue prVal = ProcessTPReturnValue.NONE;
                    if (m_hWnd != IntPtr.Zero) // OWnerwindow mode
                    {
                        if (IsWindow(m_hWnd))
                        {
                            // filter out the TPs that are not in the window
                            TouchPointList tplNotInWindow = new TouchPointList(lTimeStamp);
                            int index = 0;
                            // index moves on only for kept points; removed points are taken out of
                            // tplIn by id.
                            while (index < tplIn.Count)
                            {
                                TouchPoint tp = tplIn[index];
                                if (!TouchPointInWindow(tp))
                                {
                                    // move out of window TPs
                                    tplIn.RemoveID(tp.id);
                                    tplNotInWindow.Add(tp);
                                }
                                else
                                {
                                    ++index;
                                }
                            }
                            if ((tplIn.Count != 0) || m_bNeedToClear)
                            {
                                // only pass on the TouchPoints inside the window
                                prVal = m_TouchPointProcessor.ProcessTouchPoints(tplIn, ref tplOut);

                                if (tplNotInWindow.Count != 0)
                                {
                                    // Out-of-window points are added to tplOut: after ALL, tplOut
                                    // is replaced by them and the verdict becomes SOME; after
                                    // SOME, they are appended.
                                    switch (prVal)
                                    {
                                        case ProcessTPReturnValue.ALL:
                                            prVal = ProcessTPReturnValue.SOME;
                                            tplOut = tplNotInWindow.Clone();
                                            break;

                                        case ProcessTPReturnValue.SOME:
                                            foreach (TouchPoint tp in tplNotInWindow)
                                            {
                                                tplOut.Add(tp);
                                            }
                                            break;
                                    }
                                }
                                if (tplIn.Count != 0)
                                {
                                    m_bNeedToClear = true;
                                }
                                else
                                {
                                    m_bNeedToClear = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        prVal = m_TouchPointProcessor.ProcessTouchPoints(tplIn, ref tplOut);
                    }
                    retVal = (int)prVal;
                    // For SOME, the ids from tplOut are written into the received array at each
                    // record's id offset, and the point count replaces the enum value. Example:
                    // two points with ids 7 and 9 are written at indexes 2 and 34, and 2 is
                    // returned.
                    if (prVal == ProcessTPReturnValue.SOME)
                    {
                        // update the touch id table
                        // update intArray with new src ids !!!!
                        int index = 0;
                        foreach (TouchPoint tp in tplOut)
                        {
                            intArrayPoints[index * MIN_TOUCHPOINT_LONGS + TOUCHPOINT_ID_OFFSET] = tp.id;
                            ++index;
                        }
                        retVal = index;
                    }
                }
            }

            /// <summary>
            /// A FrameData is built on every call but filled only for frames that pass the mask.
            /// For those frames, the parent caches the frame count for GetState, and the handler
            /// receives the frame, flagged raw when iRaw is non-zero.
            /// </summary>
            public void MyFrameReceived(Int32 iRaw, Int32 iFrameCount, ref Array sysArray)
            {
                FrameData fd = new FrameData(0,
                                                m_pParent.PanelColumns,
                                                m_pParent.PanelRows);
                short[] shortFrameArray = (short[])sysArray;
                if ((iFrameCount % m_iFrameMask) == 0)
                {
                    IntArray2FrameData(shortFrameArray, ref fd);
                    m_pParent.SetFrameCount(iFrameCount);

                    bool bRaw = true;
                    if (iRaw == 0)
                    {
                        bRaw = false;
                    }
                    m_TouchPointProcessor.ReceiveNewFrame(bRaw, fd);
                }
            }

            /// <summary>
            /// Decodes the gesture, attaches its name and offers it to the handler. In owner-window
            /// mode this happens only when m_hWnd still names a window and KingPinCurrent.location
            /// lies inside it. retval is 1 when the handler accepted the gesture, otherwise 0.
            /// </summary>
            public void MyGestureReceived(Int32 iRaw, string strGestureName, ref Array sysArray, out Int32 retval)
            {
                GestureReport greport = null;
                int[] gestureArray = (int[])sysArray;

                IntArray2GestureReport(gestureArray, ref greport);

                greport.GestureAnalysis.name = strGestureName;
                bool bProcessedGesture = false;

                if (m_hWnd != IntPtr.Zero) // OWnerwindow mode
                {
                    if (IsWindow(m_hWnd))
                    {
                        if (TouchPointInWindow(greport.KingPinCurrent.location))
                        {
                            bProcessedGesture = m_TouchPointProcessor.ReceiveGesture(greport);
                        }
                    }
                }
                else
                {
                    bProcessedGesture = m_TouchPointProcessor.ReceiveGesture(greport);
                }

                retval = 0;
                if (bProcessedGesture)
                {
                    retval = 1;
                }
            }

        } // TouchEngineEventTools class

        /// <summary>
        /// COM event sink for the service engine: implements that library's two event interfaces
        /// and forwards each callback to the shared handlers, so both engines are processed the
        /// same way.
        /// </summary>
        public class ServiceTouchEngineEventSink : TouchEngineEventTools, TouchEngine_ATLServiceLib._ITouchEngineServiceDbgEvents, TouchEngine_ATLServiceLib._ITouchEngineServiceEvents
        {
            public ServiceTouchEngineEventSink(TouchEngineCOMShim pParent)
                : base(pParent)
            {

            }

            public void BaselineComputed(int iScreenNum, int lReady)
            {
                MyBaselineComputed(iScreenNum, lReady);
            }

            public void TouchPointsReceived(Int32 iScreenNum, Int32 iNumPoints, Int32 lTimeStamp, ref Array longSysArray, out Int32 retVal)
            {
                MyTouchPointsReceived(iScreenNum, iNumPoints, lTimeStamp, ref longSysArray, out retVal);
            }

            public void FrameReceived(Int32 iRaw, Int32 iFrameCount, ref Array sysArray)
            {
                MyFrameReceived(iRaw, iFrameCount, ref sysArray);
            }

            public void GestureReceived(Int32 iRaw, string strGestureName, ref Array sysArray, out Int32 retval)
            {
                MyGestureReceived(iRaw, strGestureName, ref sysArray, out retval);
            }
        }


        /// <summary>
        /// The same forwarding sink, for the in-process engine's event interfaces.
        /// </summary>
        public class TouchEngineEventSink : TouchEngineEventTools, TouchEngine_InProcLib._ITouchEngineDbgEvents, TouchEngine_InProcLib._ITouchEngineEvents
        {
            public TouchEngineEventSink(TouchEngineCOMShim pParent)
                : base(pParent)
            {

            }
            public void BaselineComputed(int iScreenNum, int lReady)
            {
                MyBaselineComputed(iScreenNum, lReady);
            }

            public void TouchPointsReceived(Int32 iScreenNum, Int32 iNumPoints, Int32 lTimeStamp, ref Array longSysArray, out Int32 retVal)
            {
                MyTouchPointsReceived(iScreenNum, iNumPoints, lTimeStamp, ref longSysArray, out retVal);
            }


            public void FrameReceived(Int32 iRaw, Int32 iFrameCount, ref Array sysArray)
            {
                MyFrameReceived(iRaw, iFrameCount, ref sysArray);
            }


            public void GestureReceived(Int32 iRaw, string strGestureName, ref Array sysArray, out Int32 retval)
            {
                MyGestureReceived(iRaw, strGestureName, ref sysArray, out retval);
            }
        }



        #endregion
    }
}
