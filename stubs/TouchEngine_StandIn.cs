// Stand-in for the touch engine behind the COM libraries TouchEngine_InProcLib (in-process engine)
// and TouchEngine_ATLServiceLib (the same engine run by a Windows service), which can't be had.
// This file holds the part both libraries share: a plain engine for one touch panel that keeps
// its settings and the gesture files of its gesture directory, and managed connection points
// (IConnectionPointContainer/IConnectionPoint) for the event sinks. It reads no device: its
// caller hands it the data to report (see the Raise... methods of the two engine classes).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace TouchEngine_StandIn
{
    /// <summary>
    /// One event interface of an engine: sinks advised here get that interface's callbacks.
    /// </summary>
    public class TouchEngineConnectionPoint : IConnectionPoint
    {
        private const int CONNECT_E_NOCONNECTION = unchecked((int)0x80040200);
        private const int CONNECT_E_CANNOTCONNECT = unchecked((int)0x80040202);

        private readonly Type m_EventInterface;
        private readonly IConnectionPointContainer m_Container;
        private readonly Dictionary<int, object> m_Sinks = new Dictionary<int, object>();
        private int m_iNextCookie = 1;

        public TouchEngineConnectionPoint(Type eventInterface, IConnectionPointContainer container)
        {
            m_EventInterface = eventInterface;
            m_Container = container;
        }

        public Type EventInterface { get { return m_EventInterface; } }

        /// <summary>
        /// Snapshot of the advised sinks, so a sink may unadvise while being called.
        /// </summary>
        public List<object> Sinks
        {
            get
            {
                lock (m_Sinks)
                {
                    return m_Sinks.Values.ToList();
                }
            }
        }

        public void Advise(object pUnkSink, out int pdwCookie)
        {
            if (!m_EventInterface.IsInstanceOfType(pUnkSink))
            {
                throw new COMException("The sink does not implement " + m_EventInterface.Name, CONNECT_E_CANNOTCONNECT);
            }
            lock (m_Sinks)
            {
                pdwCookie = m_iNextCookie++;
                m_Sinks.Add(pdwCookie, pUnkSink);
            }
        }

        public void Unadvise(int dwCookie)
        {
            lock (m_Sinks)
            {
                if (!m_Sinks.Remove(dwCookie))
                {
                    throw new COMException("No connection for this cookie", CONNECT_E_NOCONNECTION);
                }
            }
        }

        public void GetConnectionInterface(out Guid pIID)
        {
            pIID = m_EventInterface.GUID;
        }

        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC)
        {
            ppCPC = m_Container;
        }

        public void EnumConnections(out IEnumConnections ppEnum)
        {
            throw new NotImplementedException();  // E_NOTIMPL: no caller enumerates
        }
    }

    /// <summary>
    /// The connection points of one engine object, one per event interface.
    /// </summary>
    public class TouchEngineConnectionPoints
    {
        private readonly List<TouchEngineConnectionPoint> m_Points = new List<TouchEngineConnectionPoint>();

        public TouchEngineConnectionPoints(IConnectionPointContainer container, params Type[] eventInterfaces)
        {
            foreach (Type t in eventInterfaces)
            {
                m_Points.Add(new TouchEngineConnectionPoint(t, container));
            }
        }

        /// <summary>
        /// The point for riid, or null when the engine has no such event interface.
        /// </summary>
        public IConnectionPoint Find(Guid riid)
        {
            return m_Points.FirstOrDefault(cp => cp.EventInterface.GUID == riid);
        }

        /// <summary>
        /// Every sink advised for event interface T.
        /// </summary>
        public List<T> SinksOf<T>()
        {
            return m_Points.Where(cp => cp.EventInterface == typeof(T)).SelectMany(cp => cp.Sinks).Cast<T>().ToList();
        }
    }

    /// <summary>
    /// State and rules of the engine. Events go out only while the engine runs (Init and Start
    /// done, not stopped, not paused unless a step is allowed) and only for the kinds its event
    /// mask asks for.
    /// </summary>
    internal class TouchEngineCore
    {
        // panel of the engine (rows x columns of cells)
        public const int PANEL_ROWS = 24;
        public const int PANEL_COLUMNS = 38;
        // ints per touch point and per gesture report in the event arrays
        public const int TOUCHPOINT_LONGS = 32;
        public const int GESTURE_LONGS = 24;
        private const int GESTURE_TYPE_INDEX = 8;
        private const int GESTURE_TYPE_PATHTRACKING = 10;

        // event mask bits (SetEventMode)
        private const uint EM_TOUCH = 0x00000001;
        private const uint EM_RAW = 0x00000002;
        private const uint EM_GESTURE = 0x00000008;
        private const uint EM_RAWFRAME = 0x00000010;
        private const uint EM_BASEFRAME = 0x00000020;

        private const string GESTURE_FILE_EXT = ".gesture";

        private bool m_bInited;
        private bool m_bStarted;
        private int m_iScreenID;
        private int m_iMode;
        private int m_iParam;
        private int m_iUseOS;
        private uint m_uEventMask;
        private int m_iFrameCount;
        private Stopwatch m_RunTime = new Stopwatch();
        private Dictionary<int, int> m_TouchModes = new Dictionary<int, int>();
        private Dictionary<int, bool> m_Unhooked = new Dictionary<int, bool>();

        // debug input and stepping
        private string m_strInputFilename;
        private int m_iInputIOMode;
        private bool m_bPaused;
        private int m_iStepsAllowed;

        // session (service only)
        private int m_iSessionID = -1;
        private bool m_bGlobalToSessZero;

        // gestures
        private string m_strGestureDirectory;
        private List<string> m_LoadedGestures = new List<string>();
        private Dictionary<string, string> m_GeoGestureFiles = new Dictionary<string, string>();
        private bool m_bPathGestureEnabled;
        private int m_iRecognitionMethod;
        private string m_strRecordName;
        private List<string> m_RecordedPath = new List<string>();
        private string m_strFeatureFile;
        private string m_strFeatureClassList;
        private string m_strFeatureClassName;
        private string m_strValidationFile;

        #region engine
        public void Init(int iScreenID, int iMode, int iParam)
        {
            m_iScreenID = iScreenID;
            m_iMode = iMode;
            m_iParam = iParam;
            m_bInited = true;
        }

        public void GetDimensions(int iScreenID, ref int iRows, ref int iColumns)
        {
            iRows = PANEL_ROWS;
            iColumns = PANEL_COLUMNS;
        }

        public void Start(int iUseOS)
        {
            if (!m_bInited)
            {
                throw new COMException("Start before Init", unchecked((int)0x8000FFFF)); // E_UNEXPECTED
            }
            m_iUseOS = iUseOS;
            m_bStarted = true;
            m_RunTime.Restart();
        }

        public void Stop()
        {
            m_bStarted = false;
            m_bInited = false;
            m_RunTime.Stop();
        }

        public void GetState(int iScreenID, ref int iFrameCount, ref int iFrameRate, ref int iQueueLen)
        {
            iFrameCount = m_iFrameCount;
            double dSecs = m_RunTime.Elapsed.TotalSeconds;
            iFrameRate = dSecs > 0 ? (int)Math.Round(m_iFrameCount / dSecs) : 0;
            iQueueLen = 0;  // events are handed to the sinks at once, nothing waits
        }

        public void GetScreenNumber(ref int iScreenNumber)
        {
            iScreenNumber = m_iScreenID;
        }

        public void SetTouchMode(int iScreenID, int iMode)
        {
            m_TouchModes[iScreenID] = iMode;
        }

        public void UnhookGestureFramework(int iScreenID, int lUnhook)
        {
            m_Unhooked[iScreenID] = lUnhook != 0;
        }

        public void SetEventMode(int iEventMask)
        {
            m_uEventMask = (uint)iEventMask;
        }

        public void Reset(int iScreenID)
        {
            m_iFrameCount = 0;
            if (m_bStarted)
            {
                m_RunTime.Restart();
            }
        }

        public void SetThisToSessZero(int iSessionID)
        {
            m_iSessionID = iSessionID;
        }

        public void SetGlobalToSessZero(int iReset)
        {
            m_bGlobalToSessZero = iReset == 0;
        }
        #endregion

        #region debug
        public void SetFilename(int iScreenID, string strFilename, int iIOMode)
        {
            m_strInputFilename = strFilename;
            m_iInputIOMode = iIOMode;
        }

        public void Pause()
        {
            m_bPaused = true;
        }

        public void Advance()
        {
            if (m_bPaused)
            {
                m_iStepsAllowed++;
            }
        }

        /// <summary>
        /// Runs the engine one frame at a time: each Advance lets one more frame out.
        /// </summary>
        public void StartSingleFrame()
        {
            if (!m_bStarted)
            {
                Start(0);
            }
            m_bPaused = true;
            m_iStepsAllowed = 0;
        }
        #endregion

        #region raising
        private bool Running { get { return m_bInited && m_bStarted; } }

        private bool Wants(uint uBits)
        {
            return Running && (m_uEventMask & uBits) != 0;
        }

        public bool CanSendBaseline()
        {
            return Running;
        }

        /// <summary>
        /// True when points may go out; the path being recorded takes the first point.
        /// </summary>
        public bool TakeTouchPoints(int[] points)
        {
            if (points.Length % TOUCHPOINT_LONGS != 0)
            {
                throw new ArgumentException("touch point array must hold " + TOUCHPOINT_LONGS + " ints a point");
            }
            if (!Wants(EM_TOUCH | EM_RAW))
            {
                return false;
            }
            if (m_strRecordName != null && points.Length > 0)
            {
                m_RecordedPath.Add(points[0] + "," + points[1]);
            }
            return true;
        }

        /// <summary>
        /// Counts the frame and gives its number when it may go out, else -1.
        /// </summary>
        public int TakeFrame(bool bRaw, short[] frame)
        {
            if (frame.Length != PANEL_ROWS * PANEL_COLUMNS)
            {
                throw new ArgumentException("frame must hold " + PANEL_ROWS + " x " + PANEL_COLUMNS + " cells");
            }
            if (!Wants(bRaw ? EM_RAWFRAME : EM_BASEFRAME))
            {
                return -1;
            }
            if (m_bPaused)
            {
                if (m_iStepsAllowed == 0)
                {
                    return -1;
                }
                m_iStepsAllowed--;
            }
            return ++m_iFrameCount;
        }

        public bool TakeGesture(string strGestureName, int[] report)
        {
            if (report.Length < GESTURE_LONGS)
            {
                throw new ArgumentException("gesture report must hold " + GESTURE_LONGS + " ints");
            }
            if (!Wants(EM_GESTURE) || (m_Unhooked.ContainsKey(m_iScreenID) && m_Unhooked[m_iScreenID]))
            {
                return false;
            }
            if (report[GESTURE_TYPE_INDEX] == GESTURE_TYPE_PATHTRACKING && !m_bPathGestureEnabled)
            {
                return false;
            }
            if (m_strFeatureFile != null)
            {
                File.AppendAllText(m_strFeatureFile, m_strFeatureClassName + "," + strGestureName + "," + string.Join(",", report) + Environment.NewLine);
            }
            if (m_strValidationFile != null)
            {
                File.AppendAllText(m_strValidationFile, strGestureName + Environment.NewLine);
            }
            return true;
        }
        #endregion

        #region gesture files
        // A gesture is the file <name>.gesture in the gesture directory (or the file set for it by
        // SetGeoGestureFileName); each line of it is one recorded path "x,y x,y ...".
        private string GestureFile(string strName)
        {
            string strFile;
            if (m_GeoGestureFiles.TryGetValue(strName, out strFile))
            {
                return strFile;
            }
            if (m_strGestureDirectory == null)
            {
                return null;
            }
            return Path.Combine(m_strGestureDirectory, strName + GESTURE_FILE_EXT);
        }

        private List<string> ReadPaths(string strName)
        {
            string strFile = GestureFile(strName);
            if (strFile == null || !File.Exists(strFile))
            {
                return new List<string>();
            }
            return File.ReadAllLines(strFile).Where(l => l.Trim().Length > 0).ToList();
        }

        public void SetGestureDirectory(string strDirectory, ref int iRetval)
        {
            iRetval = 0;
            if (Directory.Exists(strDirectory))
            {
                m_strGestureDirectory = strDirectory;
                iRetval = 1;
            }
        }

        public void GetNumGestures(ref int iNumGestures)
        {
            iNumGestures = m_LoadedGestures.Count;
        }

        public void GetGestureName(int iIndex, ref string strGestureName)
        {
            if (iIndex >= 0 && iIndex < m_LoadedGestures.Count)
            {
                strGestureName = m_LoadedGestures[iIndex];
            }
        }

        public void DoesGestureNameExist(string strName, ref int iRetval)
        {
            string strFile = GestureFile(strName);
            iRetval = (strFile != null && File.Exists(strFile)) ? 1 : 0;
        }

        public void IsGestureLoaded(string strName, ref int iRetval)
        {
            iRetval = m_LoadedGestures.Contains(strName) ? 1 : 0;
        }

        public void Load(string strName, ref int iRetval)
        {
            DoesGestureNameExist(strName, ref iRetval);
            if (iRetval != 0 && !m_LoadedGestures.Contains(strName))
            {
                m_LoadedGestures.Add(strName);
            }
        }

        public void LoadAll(ref int iRetval)
        {
            iRetval = 0;
            if (m_strGestureDirectory == null)
            {
                return;
            }
            foreach (string strFile in Directory.GetFiles(m_strGestureDirectory, "*" + GESTURE_FILE_EXT).OrderBy(f => f))
            {
                string strName = Path.GetFileNameWithoutExtension(strFile);
                if (!m_LoadedGestures.Contains(strName))
                {
                    m_LoadedGestures.Add(strName);
                }
                iRetval = 1;
            }
        }

        public void Unload(string strName, ref int iRetval)
        {
            iRetval = m_LoadedGestures.Remove(strName) ? 1 : 0;
        }

        public void UnloadAll(ref int iRetval)
        {
            iRetval = m_LoadedGestures.Count > 0 ? 1 : 0;
            m_LoadedGestures.Clear();
        }

        public void EnablePathGesture()
        {
            m_bPathGestureEnabled = true;
        }

        public void EnableRegionInformation()
        {
            // the region fields of a report come with the report the caller raises
        }

        /// <summary>
        /// The stand-in has no path recognizer: it names no gesture the path could be confused with.
        /// </summary>
        public void GetPathAcceptanceReport(string strPathFilename, ref string strSameConfusionName, ref string strOtherConfusionName,
                                            int iSameThreshold, int iOthersThreshold)
        {
            strSameConfusionName = "";
            strOtherConfusionName = "";
        }
        #endregion

        #region learning
        public void IsGestureNameValid(string strName, ref int iRetval)
        {
            iRetval = (!string.IsNullOrEmpty(strName) && strName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0) ? 1 : 0;
        }

        public void StartRecord(string strName, ref int iRetval)
        {
            IsGestureNameValid(strName, ref iRetval);
            if (iRetval != 0 && GestureFile(strName) != null)
            {
                m_strRecordName = strName;
                m_RecordedPath.Clear();
            }
            else
            {
                iRetval = 0;
            }
        }

        /// <summary>
        /// Ends the recording and appends the recorded path to the gesture's file.
        /// </summary>
        public void StopRecord()
        {
            if (m_strRecordName == null)
            {
                return;
            }
            if (m_RecordedPath.Count > 0)
            {
                File.AppendAllText(GestureFile(m_strRecordName), string.Join(" ", m_RecordedPath) + Environment.NewLine);
            }
            m_strRecordName = null;
            m_RecordedPath.Clear();
        }

        public void GetLastGestureNameOrdinal(string strName, ref int iRetval)
        {
            iRetval = ReadPaths(strName).Count;
        }

        public void DeleteLast(string strName, ref int iRetval)
        {
            List<string> paths = ReadPaths(strName);
            iRetval = 0;
            if (paths.Count > 0)
            {
                paths.RemoveAt(paths.Count - 1);
                File.WriteAllLines(GestureFile(strName), paths);
                iRetval = 1;
            }
        }

        /// <summary>
        /// The path recorded as number ordinal (1 = first) in the touch point layout.
        /// </summary>
        public void GetGestureDisplayPoints(string strName, int iOrdinal, ref int iNumPoints, ref Array arrPoints)
        {
            List<string> paths = ReadPaths(strName);
            iNumPoints = 0;
            if (iOrdinal < 1 || iOrdinal > paths.Count)
            {
                return;
            }
            string[] pts = paths[iOrdinal - 1].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int[] result = new int[pts.Length * TOUCHPOINT_LONGS];
            for (int i = 0; i < pts.Length; i++)
            {
                string[] xy = pts[i].Split(',');
                result[i * TOUCHPOINT_LONGS] = int.Parse(xy[0]);
                result[i * TOUCHPOINT_LONGS + 1] = int.Parse(xy[1]);
                result[i * TOUCHPOINT_LONGS + 2] = i;  // id
            }
            iNumPoints = pts.Length;
            arrPoints = result;
        }

        public void SetGestureRecognitionMethod(int iMethod)
        {
            m_iRecognitionMethod = iMethod;
        }

        public void SetFeatureFileLogging(string strOutputFilename, int iOnOff, string strPoseClassList)
        {
            m_strFeatureFile = iOnOff != 0 ? strOutputFilename : null;
            m_strFeatureClassList = strPoseClassList;
        }

        public void SetFeatureClassName(string strName)
        {
            m_strFeatureClassName = strName;
        }

        public void SetPoseRecoValidationLogging(string strOutputFilename, int iOnOff)
        {
            m_strValidationFile = iOnOff != 0 ? strOutputFilename : null;
        }

        public void SetGeoGestureFileName(string strName, string strFilename)
        {
            m_GeoGestureFiles[strName] = strFilename;
        }
        #endregion
    }
}
