// Stand-in for the COM library TouchEngine_ATLServiceLib (the touch engine run by the Windows
// service TouchEngineService), which can't be had. Only what TouchEngineCOMShim calls. The engine itself is the plain stand-in in
// TouchEngine_StandIn.cs; the Raise... methods let its caller hand it the touch points, frames,
// gestures and baseline state that a panel would give, in the array layout of the real events.
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using TouchEngine_StandIn;

namespace TouchEngine_ATLServiceLib
{
    [Guid("a3de06f3-ef0e-4df2-a016-c8675768829b")]
    public interface _ITouchEngineServiceEvents
    {
        void BaselineComputed(int iScreenNum, int lReady);
        void TouchPointsReceived(Int32 iScreenNum, Int32 iNumPoints, Int32 lTimeStamp, ref Array longSysArray, out Int32 retVal);
        void GestureReceived(Int32 iRaw, string strGestureName, ref Array sysArray, out Int32 retval);
    }

    [Guid("c35e52bd-aff2-4023-a2d5-66ec78fb506f")]
    public interface _ITouchEngineServiceDbgEvents
    {
        void FrameReceived(Int32 iRaw, Int32 iFrameCount, ref Array sysArray);
    }

    public interface ITouchEngineServiceDbg
    {
        void SetFilename(int iScreenID, string strFilename, int iIOMode);
    }

    public interface ICOMGestureManage
    {
        void SetGestureDirectory(string strDirectory, ref int iRetval);
        void GetGestureName(int iIndex, ref string strGestureName);
        void GetPathAcceptanceReport(string strPathFilename, ref string strSameConfusionName, ref string strOtherConfusionName,
                                     int percentage_PATH_MATCH_SAME_ACCEPTANCE_THRESHOLD, int percentage_PATH_MATCH_OTHERS_REJECTION_THRESHOLD);
        void EnablePathGesture();
        void GetNumGestures(ref int iNumGestures);
        void DoesGestureNameExist(string strName, ref int iRetval);
        void IsGestureLoaded(string strName, ref int iRetval);
        void Load(string strName, ref int iRetval);
        void LoadAll(ref int iRetval);
        void UnloadAll(ref int iRetval);
        void Unload(string strName, ref int iRetval);
    }

    public interface ICOMGestureLearnPath
    {
        void StartRecord(string strName, ref int iRetval);
        void StopRecord();
        void IsGestureNameValid(string strName, ref int iRetval);
        void GetLastGestureNameOrdinal(string strName, ref int iRetval);
        void DeleteLast(string strName, ref int iRetval);
        void GetGestureDisplayPoints(string strName, int iOrdinal, ref int iNumPoints, ref Array arrPoints);
    }

    public interface ICOMGestureLearnPose
    {
        void SetGestureRecognitionMethod(int iMethod);
        void SetFeatureFileLogging(string strOutputFilename, int iOnOff, string strPoseClassList);
        void SetFeatureClassName(string strName);
    }

    public class TouchEngineServiceClass : ITouchEngineServiceDbg, ICOMGestureManage, ICOMGestureLearnPath, ICOMGestureLearnPose, IConnectionPointContainer
    {
        private TouchEngineCore m_Core = new TouchEngineCore();
        private TouchEngineConnectionPoints m_Points;

        public TouchEngineServiceClass()
        {
            m_Points = new TouchEngineConnectionPoints(this, typeof(_ITouchEngineServiceEvents), typeof(_ITouchEngineServiceDbgEvents));
        }

        #region events raised for the caller
        /// <summary>
        /// Tells the sinks whether the panel baseline is ready; false while the engine is not running.
        /// </summary>
        public bool RaiseBaselineComputed(int iScreenNum, bool bReady)
        {
            if (!m_Core.CanSendBaseline())
            {
                return false;
            }
            foreach (_ITouchEngineServiceEvents sink in m_Points.SinksOf<_ITouchEngineServiceEvents>())
            {
                sink.BaselineComputed(iScreenNum, bReady ? 1 : 0);
            }
            return true;
        }

        /// <summary>
        /// Sends touch points, 32 ints each (x, y, id, seenWith, shape, proximity, intensity, count
        /// of centroid cells, packed cells). retVal is what the sinks answer: -1 all taken, 0 none,
        /// else the count of points handed back, their ids written into points.
        /// </summary>
        public bool RaiseTouchPointsReceived(int iScreenNum, int lTimeStamp, int[] points, out int retVal)
        {
            retVal = 0;
            if (!m_Core.TakeTouchPoints(points))
            {
                return false;
            }
            Array arr = points;
            foreach (_ITouchEngineServiceEvents sink in m_Points.SinksOf<_ITouchEngineServiceEvents>())
            {
                sink.TouchPointsReceived(iScreenNum, points.Length / TouchEngineCore.TOUCHPOINT_LONGS, lTimeStamp, ref arr, out retVal);
            }
            return true;
        }

        /// <summary>
        /// Sends one frame of rows x columns cells, row by row.
        /// </summary>
        public bool RaiseFrameReceived(bool bRaw, short[] frame)
        {
            int iFrameCount = m_Core.TakeFrame(bRaw, frame);
            if (iFrameCount < 0)
            {
                return false;
            }
            Array arr = frame;
            foreach (_ITouchEngineServiceDbgEvents sink in m_Points.SinksOf<_ITouchEngineServiceDbgEvents>())
            {
                sink.FrameReceived(bRaw ? 1 : 0, iFrameCount, ref arr);
            }
            return true;
        }

        /// <summary>
        /// Sends a gesture report of 24 ints; retval is 1 when a sink took the gesture.
        /// </summary>
        public bool RaiseGestureReceived(bool bRaw, string strGestureName, int[] report, out int retval)
        {
            retval = 0;
            if (!m_Core.TakeGesture(strGestureName, report))
            {
                return false;
            }
            Array arr = report;
            foreach (_ITouchEngineServiceEvents sink in m_Points.SinksOf<_ITouchEngineServiceEvents>())
            {
                int iTaken;
                sink.GestureReceived(bRaw ? 1 : 0, strGestureName, ref arr, out iTaken);
                retval |= iTaken;
            }
            return true;
        }
        #endregion

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            // An unknown riid gives a null ppCP and no error in this stub, whereas the COM
            // contract of FindConnectionPoint returns CONNECT_E_NOCONNECTION.
            ppCP = m_Points.Find(riid);
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
        {
            throw new NotImplementedException();  // E_NOTIMPL: no caller enumerates
        }

        public void Init(int iScreenID, int iMode, int iParam) { m_Core.Init(iScreenID, iMode, iParam); }
        public void GetDimensions(int iScreenID, ref int iRows, ref int iColumns) { m_Core.GetDimensions(iScreenID, ref iRows, ref iColumns); }
        public void Start(int iUseOS) { m_Core.Start(iUseOS); }
        public void Stop() { m_Core.Stop(); }
        public void GetState(int iScreenID, ref int iFrameCount, ref int iFrameRate, ref int iQueueLen) { m_Core.GetState(iScreenID, ref iFrameCount, ref iFrameRate, ref iQueueLen); }
        public void GetScreenNumber(ref int iScreenNumber) { m_Core.GetScreenNumber(ref iScreenNumber); }
        public void SetTouchMode(int iScreenID, int iMode) { m_Core.SetTouchMode(iScreenID, iMode); }
        public void UnhookGestureFramework(int iScreenID, int lUnhook) { m_Core.UnhookGestureFramework(iScreenID, lUnhook); }
        public void SetEventMode(int iEventMask) { m_Core.SetEventMode(iEventMask); }
        public void Reset(int iScreenID) { m_Core.Reset(iScreenID); }
        public void SetThisToSessZero(int iSessionID) { m_Core.SetThisToSessZero(iSessionID); }
        public void SetGlobalToSessZero(int iReset) { m_Core.SetGlobalToSessZero(iReset); }

        public void SetFilename(int iScreenID, string strFilename, int iIOMode) { m_Core.SetFilename(iScreenID, strFilename, iIOMode); }

        public void SetGestureDirectory(string strDirectory, ref int iRetval) { m_Core.SetGestureDirectory(strDirectory, ref iRetval); }
        public void GetGestureName(int iIndex, ref string strGestureName) { m_Core.GetGestureName(iIndex, ref strGestureName); }
        public void GetPathAcceptanceReport(string strPathFilename, ref string strSameConfusionName, ref string strOtherConfusionName,
                                            int percentage_PATH_MATCH_SAME_ACCEPTANCE_THRESHOLD, int percentage_PATH_MATCH_OTHERS_REJECTION_THRESHOLD)
        {
            m_Core.GetPathAcceptanceReport(strPathFilename, ref strSameConfusionName, ref strOtherConfusionName,
                                           percentage_PATH_MATCH_SAME_ACCEPTANCE_THRESHOLD, percentage_PATH_MATCH_OTHERS_REJECTION_THRESHOLD);
        }
        public void EnablePathGesture() { m_Core.EnablePathGesture(); }
        public void GetNumGestures(ref int iNumGestures) { m_Core.GetNumGestures(ref iNumGestures); }
        public void DoesGestureNameExist(string strName, ref int iRetval) { m_Core.DoesGestureNameExist(strName, ref iRetval); }
        public void IsGestureLoaded(string strName, ref int iRetval) { m_Core.IsGestureLoaded(strName, ref iRetval); }
        public void Load(string strName, ref int iRetval) { m_Core.Load(strName, ref iRetval); }
        public void LoadAll(ref int iRetval) { m_Core.LoadAll(ref iRetval); }
        public void UnloadAll(ref int iRetval) { m_Core.UnloadAll(ref iRetval); }
        public void Unload(string strName, ref int iRetval) { m_Core.Unload(strName, ref iRetval); }

        public void StartRecord(string strName, ref int iRetval) { m_Core.StartRecord(strName, ref iRetval); }
        public void StopRecord() { m_Core.StopRecord(); }
        public void IsGestureNameValid(string strName, ref int iRetval) { m_Core.IsGestureNameValid(strName, ref iRetval); }
        public void GetLastGestureNameOrdinal(string strName, ref int iRetval) { m_Core.GetLastGestureNameOrdinal(strName, ref iRetval); }
        public void DeleteLast(string strName, ref int iRetval) { m_Core.DeleteLast(strName, ref iRetval); }
        public void GetGestureDisplayPoints(string strName, int iOrdinal, ref int iNumPoints, ref Array arrPoints) { m_Core.GetGestureDisplayPoints(strName, iOrdinal, ref iNumPoints, ref arrPoints); }

        public void SetGestureRecognitionMethod(int iMethod) { m_Core.SetGestureRecognitionMethod(iMethod); }
        public void SetFeatureFileLogging(string strOutputFilename, int iOnOff, string strPoseClassList) { m_Core.SetFeatureFileLogging(strOutputFilename, iOnOff, strPoseClassList); }
        public void SetFeatureClassName(string strName) { m_Core.SetFeatureClassName(strName); }
    }
}
