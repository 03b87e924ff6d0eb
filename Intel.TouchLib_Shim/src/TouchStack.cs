/*
 * Wraps a TouchEngineCOMShim engine behind touch, frame and gesture interfaces. The engine hands
 * back touch point lists, frames, gestures and baseline status through the Receive and
 * BaselineComputed methods, which pass them on to subscribers through event properties backed by
 * internal delegate fields. The engine is created only by reset with panel arguments, so that call
 * must come before StartNoOS, SetEventMode, SetTouchPointMode and frame delivery, which use it
 * directly. Stop and Pause drop the engine, so reset has to run again before a restart. Static
 * helpers look for the TouchEngineService process and start or stop it through ServiceController.
 */
using System.ServiceProcess;
using System.Windows.Forms;
using Microsoft.Win32.SafeHandles;
using Intel.TouchLib_Shim;

namespace Intel.TouchLib_Shim
{
    public class TouchStack : ITouchPointsReceiver, IFrameReceiver, ITouchCOMEventHandler, IGestureLearn, IGestureManage, IGestureReceiver, ITouchPoints2Process
    {
        private bool DebugOn = false;

        /// <summary>
        /// Each public event property further down only adds to or removes from one of these
        /// delegate fields, and the matching Receive or BaselineComputed method invokes it.
        /// </summary>
        internal event TouchPointsReceivedHandler m_stablizedTPReceiver;
        internal event TouchPointsReceivedHandler m_rawTPReceiver;
        internal event TouchPoints2ProcessHandler m_processTPReceiver;

        internal event FrameReceivedHandler m_baselinedFrameReceiver;
        internal event FrameReceivedHandler m_rawFrameReceiver;

        internal event GestureReportReceivedHandler m_gestureReceiver;
        internal event TouchPanelReadyHandler m_touchPanelReadyReceiver;

        /// <summary>
        /// Set by StartNoOS and passed to every engine state query.
        /// </summary>
        protected int m_iScreenIndex = 0;
        /// <summary>
        /// Panel size comes from the constructor or reset with panel arguments and is returned by
        /// PanelColumns, PanelRows, FrameWidth and FrameHeight.
        /// </summary>
        protected int m_iPanelWidth = 0;
        protected int m_iPanelHeight = 0;
        protected int m_iThreshold = 0;
        protected float m_fStability = 1.0F;

        protected bool needFullFrame = true;

        /// <summary>
        /// Holds the result of the last StartNoOS start call, is cleared by Stop and Pause, and
        /// gates Advance.
        /// </summary>
        private bool m_bIsRunning = false;

        /// <summary>
        /// Null until reset with panel arguments creates it and hands it this instance; null again
        /// after Stop or Pause.
        /// </summary>
        private TouchEngineCOMShim m_TouchCOMEngine = null;

        public int PanelColumns()
        {
            return m_iPanelWidth;
        }
        public int PanelRows()
        {
            return m_iPanelHeight;
        }
        // constructor
        public TouchStack(int panelWidth, int panelHeight, bool mirror, int sensitivity, float stability)
        {
            m_iPanelWidth = panelWidth;
            m_iPanelHeight = panelHeight;
            m_iThreshold = sensitivity;
            m_fStability = stability;
        }

        public bool IsRunning()
        {
            return m_bIsRunning;
        }


        /// <summary>
        /// Initialises the engine for the port, sets the event mask, then starts either a single
        /// frame or continuous running; the return value reports whether both the init and the
        /// start succeeded.
        /// </summary>
        public bool StartNoOS(string strCOMPort, int iScreenIndex, uint EventMask, bool bSingleFrame)
        {
            m_iScreenIndex = iScreenIndex;

            // The port number is whatever follows the first three characters, parsed with the
            // invariant culture: "COM7" gives 7 and "COM12" gives 12. Names shorter than three
            // characters, or with non-digits after them, throw.
            int iCOM = int.Parse(strCOMPort.Substring(3), System.Globalization.CultureInfo.InvariantCulture);

            // If Init fails, the method returns false without touching the running flag.
            bool bStarted = m_TouchCOMEngine.Init(TouchEngineCOMShim.TouchScreenMode.TMODE_TESTSURFACE, iCOM);
            if (bStarted == false)
                return bStarted;

            // The event mode is applied after Init succeeds and before the engine is started.
            m_TouchCOMEngine.SetEventMode((int)EventMask);

            if (bSingleFrame == true)
                bStarted = m_TouchCOMEngine.StartSingleFrame();
            else
                bStarted = m_TouchCOMEngine.Start(false);

            // The running flag mirrors whichever start call was made.
            m_bIsRunning = bStarted;
            return bStarted;
        }

        public void Stop()
        {
            // After the engine is stopped its reference is dropped, so later engine-dependent
            // calls need reset with panel arguments first.
            if (m_TouchCOMEngine != null)
            {
                m_TouchCOMEngine.Stop();
                m_TouchCOMEngine = null;
            }
            m_bIsRunning = false;
        }

        public void Advance()
        {
            // Has no effect unless a start succeeded and the engine still exists.
            if (m_bIsRunning == true)
            {
                if (m_TouchCOMEngine != null)
                    m_TouchCOMEngine.Advance();

            }
        }
        public void Pause()
        {
            // Pause releases the engine the same way Stop does; only the call made on the engine
            // differs.
            if (m_TouchCOMEngine != null)
            {
                m_TouchCOMEngine.Pause();
                m_TouchCOMEngine = null;
            }
            m_bIsRunning = false;
        }

        public void SetEventMode(int iEventMask)
        {
            m_TouchCOMEngine.SetEventMode(iEventMask);
        }

        public void SetTouchPointMode(TouchLibConstants.TouchPointMode mode)
        {
            m_TouchCOMEngine.SetTouchMode(-1, mode);
        }

        public void SetDebug(bool debugState)
        {
            DebugOn = debugState;
        }

        /// <summary>
        /// Affects only an engine that already exists. reset with panel arguments sets this itself
        /// when the service process is found.
        /// </summary>
        public void UseService(bool bUseIt)
        {
            if (m_TouchCOMEngine != null)
                m_TouchCOMEngine.UseService = bUseIt;
        }

        public static bool IsServiceRunning()
        {
            bool bRunning = false;
            // Looks through the local machine's processes for an exact, case-sensitive name match
            // and stops at the first hit.
            System.Diagnostics.Process[] ListOfProcesses = System.Diagnostics.Process.GetProcesses(".");

            // loop through all processes looking for Touch Data Service
            foreach (System.Diagnostics.Process process in ListOfProcesses)
            {
                if (process.ProcessName == "TouchEngineService")
                {
                    bRunning = true;
                    break;
                }
            }
            return bRunning;
        }
        // --- true == start touch service
        // --- false == stop touch service
        public static void RunService(bool bStart)
        {
            ServiceController oTouchService = new ServiceController();
            oTouchService.ServiceName = "TouchEngineService";

            if (bStart == true)
            {
                // Only a Stopped service is started. Any other status, pending states included,
                // takes the "already running" branch.
                if (oTouchService.Status == ServiceControllerStatus.Stopped)
                {
                    // try to start the service - can fail if service is marked as disabled and if we don't have the privilege to start it
                    try
                    {
                        oTouchService.Start();
                        // WaitForStatus has no timeout here, so the call blocks until the service
                        // reports Running.
                        oTouchService.WaitForStatus(ServiceControllerStatus.Running);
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
                // A service that is Stopped or StopPending is left alone, and a message is written
                // instead.
                if ((oTouchService.Status != ServiceControllerStatus.Stopped) && (oTouchService.Status != ServiceControllerStatus.StopPending))
                {
                    // try to stop the service - can fail if we don't have the privilege to stop it
                    try
                    {
                        oTouchService.Stop(); // stop the service
                        oTouchService.WaitForStatus(ServiceControllerStatus.Stopped);// wait for it to stop
                    }
                    catch (System.InvalidOperationException)
                    {
                        System.Console.WriteLine("Could not stop the TouchService.");
                    }
                }
                else
                {
                    System.Console.WriteLine("TouchStack::RunService(false) - The TouchService is not running");
                    return;
                }
            }
        }

        #region TOUCHSTACK_EVENTS

        public event TouchPanelReadyHandler TouchPanelReady
        {
            add { m_touchPanelReadyReceiver += value; }
            remove { m_touchPanelReadyReceiver -= value; }
        }
        
        public event TouchPointsReceivedHandler TouchPointsReceived
        {
            add { m_stablizedTPReceiver += value; }
            remove { m_stablizedTPReceiver -= value; }
        }
        
        public event TouchPointsReceivedHandler TouchPointsReceivedRaw
        {
            add { m_rawTPReceiver += value; }
            remove { m_rawTPReceiver -= value; }
        }

        public event TouchPoints2ProcessHandler TouchPoints2Process
        {
            add { m_processTPReceiver += value; }
            remove { m_processTPReceiver -= value; }
        }

        /// <summary>
        /// Forwards the ready flag to TouchPanelReady subscribers; with none subscribed it does
        /// nothing.
        /// </summary>
        public void BaselineComputed(bool bReady)
        {
            if (m_touchPanelReadyReceiver != null)
            {
                m_touchPanelReadyReceiver.Invoke(bReady);
            }
        }

        /// <summary>
        /// Only width and height are stored; mirror and sensitivity are not. The engine is created
        /// once, so later calls keep the existing engine and do not re-check the service.
        /// </summary>
        public void reset(int panelWidth, int panelHeight, bool mirror, int sensitivity)
        {
            m_iPanelHeight = panelHeight;
            m_iPanelWidth = panelWidth;

            if (m_TouchCOMEngine == null)
            {
                m_TouchCOMEngine = new TouchEngineCOMShim(this);
                if (TouchStack.IsServiceRunning() == true)
                    m_TouchCOMEngine.UseService = true;
            }
            reset();
        }

        public void reset()
        {
        }

        #endregion

        #region ITOUCHSCREEN_STATUS_MEMBERS

        /// <summary>
        /// Each read queries the engine, which also refreshes the frame rate and queue length
        /// fields. Without an engine the cached count is returned.
        /// </summary>
        public int FrameCount
        {
            get { return GetFrameCount(); }
        }

        protected int m_iFrameCount = 0;

        private int m_iQueueLength = 0;
        /// <summary>
        /// Cached value, refreshed only by UpdateState, FrameCount reads and ReceiveNewFrame.
        /// </summary>
        public int QueueLen
        {
            get { return m_iQueueLength; }
        }

        protected int iBytesPerFrame = 0;
        public int bytesPerFrame
        {
            get
            {
                return iBytesPerFrame;
            }
        }

        public int FrameRate
        {
            get { return m_iFrameRate; }
            // A value set here is overwritten by the next engine state query.
            set { m_iFrameRate = value; }
        }

        private int m_iFrameRate = 0;

        public bool UseVirtualTime
        {
            get { return m_bUseVrtualTime; }
            set { m_bUseVrtualTime = value; }
        }
        protected bool m_bUseVrtualTime = false;

        /// <summary>
        /// Uses the engine's forced state query rather than GetState. Returns true exactly when an
        /// engine exists to query.
        /// </summary>
        public bool UpdateState()
        {
            bool bOK = false;
            if (m_TouchCOMEngine != null)
            {
                m_TouchCOMEngine.GetStateForced(m_iScreenIndex, ref m_iFrameCount, ref m_iFrameRate, ref m_iQueueLength);
                bOK = true;
            }

            return bOK;
        }
        protected int GetFrameCount()
        {
            if (m_TouchCOMEngine != null)
            {
                m_TouchCOMEngine.GetState(m_iScreenIndex, ref m_iFrameCount, ref m_iFrameRate, ref m_iQueueLength);
            }
            
            return m_iFrameCount;
        }
        #endregion

        public event GestureReportReceivedHandler GestureReceived
        {
            add { m_gestureReceiver += value; }
            remove { m_gestureReceiver -= value; }
        }

        public bool ReceiveGesture(GestureReport gesture)
        {
            bool ret = false;
            // Gestures reach GestureReceived subscribers only; with none subscribed the report is
            // dropped.
            if (m_gestureReceiver != null)
                m_gestureReceiver.Invoke(gesture);

            return ret;
        }

        #region IFRAME_METHODS

        public event FrameReceivedHandler FrameReceived
        {
            add { m_baselinedFrameReceiver += value; }
            remove { m_baselinedFrameReceiver -= value; }
        }
        
        public event FrameReceivedHandler NonBaselinedFrameReceived
        {
            add { m_rawFrameReceiver += value; }
            remove { m_rawFrameReceiver -= value; }
        }

        public void ReceiveTouchPoints(bool bRaw, TouchPointList tpl)
        {
            // bRaw selects between TouchPointsReceivedRaw and TouchPointsReceived subscribers.
            if (bRaw == true)
            {
                if (m_rawTPReceiver != null)
                    m_rawTPReceiver.Invoke(tpl);
            }
            else
            {
                if (m_stablizedTPReceiver != null)
                    m_stablizedTPReceiver.Invoke(tpl);
            }
        }

        /// <summary>
        /// The result comes from comparing the rejected list after the TouchPoints2Process
        /// subscribers have run. For example, with 5 input points, 0 rejected gives ALL, 5 rejected
        /// gives NONE and 2 rejected gives SOME.
        /// </summary>
        public ProcessTPReturnValue ProcessTouchPoints(TouchPointList tplInput, ref TouchPointList tplRejected)
        {
            ProcessTPReturnValue rValue = ProcessTPReturnValue.NONE;
            if (m_processTPReceiver != null)
            {
                m_processTPReceiver.Invoke(tplInput, ref tplRejected);
                // The empty check comes first, so an empty input with an empty rejected list
                // reports ALL.
                if (tplRejected.Count == 0)
                    rValue = ProcessTPReturnValue.ALL;
                else if (tplInput.Count == tplRejected.Count)
                    rValue = ProcessTPReturnValue.NONE;
                else
                    rValue = ProcessTPReturnValue.SOME;
            }
            else
            {
                // No 1 subscribed to the method...send the touch points to subscribers of the other method
                if (m_stablizedTPReceiver != null)
                    m_stablizedTPReceiver.Invoke(tplInput);
                
                rValue = ProcessTPReturnValue.ALL;
            }
            
            return rValue;               
        }

        public void ReceiveNewFrame(bool bRaw, FrameData frame)
        {
            // State is refreshed before dispatch, so a subscriber reading QueueLen during the
            // callback sees this frame's value. This line needs an existing engine.
            m_TouchCOMEngine.GetState(m_iScreenIndex, ref m_iFrameCount, ref m_iFrameRate, ref m_iQueueLength);

            if (bRaw == true)
            {
                if (m_rawFrameReceiver != null)
                    m_rawFrameReceiver.Invoke(frame);
            }
            else
            {
                if (m_baselinedFrameReceiver != null)
                    m_baselinedFrameReceiver.Invoke(frame);
            }
        }
        #endregion

  

        #region IGESTURE_MANAGE_METHODS

        public void SetRecognitionMethod(GestureRecognitionTypes recType)
        {
        }
        public void SetFeatureFileLogging(string outputfilename, bool OnOff)
        {
        }
        public void SetFeatureClassName(string name)
        {
        }

        public bool StartRecord(string gestureName)
        {
            return false;
        }
        public void StopRecord()
        {
        }
        #endregion

        #region IGestureRecognition members
        public int FrameWidth
        {
            get
            {
                // FrameWidth and FrameHeight return the same stored panel size as PanelColumns and
                // PanelRows.
                return m_iPanelWidth;
            }
        }

        public int FrameHeight
        {
            get
            {
                return m_iPanelHeight;
            }
        }
        #endregion IGestureRecognition

        #region IGESTURE_MANAGE_LOAD_WRITE_METHODS
        
        public bool SetGestureDirectory(string gestureDirectoryName)
        {
            if (m_TouchCOMEngine != null)
                m_TouchCOMEngine.SetGestureDirectory(gestureDirectoryName);

            return false;

        }
        /// <summary>
        /// These gesture queries and commands forward to the engine when one exists. Otherwise the
        /// bool forms return false, the ordinal query returns 0 and the display-point query returns
        /// null.
        /// </summary>
        public bool IsGestureNameValid(string gestureName)
        {
            if (m_TouchCOMEngine != null)
                return m_TouchCOMEngine.IsGestureNameValid(gestureName);

            return false;
        }

        public bool DoesGestureNameExist(string gestureName)
        {
            if (m_TouchCOMEngine != null)
                return m_TouchCOMEngine.DoesGestureNameExist(gestureName);
            
            return false;
        }

        public bool IsGestureLoaded(string gestureName)
        {
            if (m_TouchCOMEngine != null)
                return m_TouchCOMEngine.IsGestureLoaded(gestureName);

            return false;
        }

        public int GetLastGestureNameOrdinal(string gestureName)
        {
            int iOrdinal = 0;
            if (m_TouchCOMEngine != null)
                iOrdinal = m_TouchCOMEngine.GetLastGestureNameOrdinal(gestureName);

            return iOrdinal;
        }
        // --- removes last gesture of this name that was recorded
        public bool DeleteLast(string gestureName)
        {
            if (m_TouchCOMEngine != null)
                return m_TouchCOMEngine.DeleteLast(gestureName);

            return false;
        }
        public bool Load(string gestureName)
        {
            if (m_TouchCOMEngine != null)
                return m_TouchCOMEngine.Load(gestureName);

            return false;
        }
        /// <summary>
        /// This method loads all of the gestures in the directory for the operating system
        /// </summary>
        public bool LoadAll()
        {
            if (m_TouchCOMEngine != null)
                return m_TouchCOMEngine.LoadAll();

            return false;
        }

        public bool UnLoad()
        {
            if (m_TouchCOMEngine != null)
                return m_TouchCOMEngine.UnLoad();

            return false;
        }
        /// <summary>
        /// This overload names a single gesture; the parameterless UnLoad makes a separate engine
        /// call.
        /// </summary>
        public bool UnLoad(string gestureName)
        {
            if (m_TouchCOMEngine != null)
                return m_TouchCOMEngine.UnLoad(gestureName);

            return false;
        }

        /// <summary>
        /// Each TouchPointList in the result comes from the engine for the given gesture name and
        /// recorded ordinal.
        /// </summary>
        public System.Collections.Generic.List<TouchPointList> GetGestureDisplayPoints(string gestureName, int ordinal)
        {
            if (m_TouchCOMEngine != null)
                return m_TouchCOMEngine.GetGestureDisplayPoints(gestureName, ordinal);
            
            return null;
        }


        public void GetPathAcceptanceReport(string strPathFilename,
        ref string strSameConfusionName,
        ref string strOtherConfusionName,
        int percentage_PATH_MATCH_SAME_ACCEPTANCE_THRESHOLD, // Percentage
        int percentage_PATH_MATCH_OTHERS_REJECTION_THRESHOLD)
        {
            // Without an engine, both ref strings come back unchanged.
            if (m_TouchCOMEngine != null)
            {
                m_TouchCOMEngine.GetPathAcceptanceReport(strPathFilename,
                       ref strSameConfusionName,
                       ref strOtherConfusionName,
                        percentage_PATH_MATCH_SAME_ACCEPTANCE_THRESHOLD, // Percentage
                        percentage_PATH_MATCH_OTHERS_REJECTION_THRESHOLD);
            }
        }

        public void EnablePathGesture()
        {
            // Like the other gesture members, this does nothing until reset with panel arguments
            // has created an engine.
            if (m_TouchCOMEngine != null)
                m_TouchCOMEngine.EnablePathGesture();

        }
        #endregion
    }
}
