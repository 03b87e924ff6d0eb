/*
 * Declares the callback contracts and delegate types that pass frames, touch point lists, centroid
 * lists and gesture reports between stages, along with container activation and browser hook
 * callbacks. Only signatures are defined here, and implementers supply the behavior. Touch point
 * processing pairs a ProcessTPReturnValue or int result with a rejected list passed by ref, so the
 * callee can fill or replace the list the caller sees.
 */
using System;
using System.Collections.Generic;

namespace Intel.TouchLib_Shim
{
    public interface IFrameReceiver
    {
        void ReceiveNewFrame(bool bRaw, FrameData data);
    }
    public interface IGestureReceiver
    {
        bool ReceiveGesture(GestureReport gesture);
    }
    public interface ITouchPointsReceiver
    {
        void ReceiveTouchPoints(bool bRaw, TouchPointList tpl);
    }

    /// <summary>
    /// tplRejected is passed by ref, so an implementation may assign a new list that the caller
    /// then holds; the result is one of ALL, NONE or SOME.
    /// </summary>
    public interface ITouchPoints2Process
    {
        //* Return value of the api below.
        ProcessTPReturnValue ProcessTouchPoints(TouchPointList tplInput, ref TouchPointList tplRejected);
    }

    public interface IGestureManage
    {
        bool SetGestureDirectory(string gestureDirectoryName);
        int FrameWidth { get; }
        int FrameHeight { get; }

        bool DoesGestureNameExist(string gestureName);
        bool IsGestureLoaded(string gestureName);

        bool Load(string gesturesName);
        bool LoadAll();

        bool UnLoad();
        bool UnLoad(string gestureName);
        void GetPathAcceptanceReport(string strPathFilename, ref string strSameConfusionName, ref string strOtherConfusionName
                                    ,int percentage_PATH_MATCH_SAME_ACCEPTANCE_THRESHOLD, int percentage_PATH_MATCH_OTHERS_REJECTION_THRESHOLD);
        void EnablePathGesture();
    }

    /// <summary>
    /// Combines the frame, gesture and touch point signatures of IFrameReceiver, IGestureReceiver
    /// and ITouchPoints2Process into one interface, and adds BaselineComputed as an extra
    /// notification.
    /// </summary>
    public interface ITouchCOMEventHandler
    {
        // Event Handling
        void ReceiveNewFrame(bool bRaw, FrameData frame);
        bool ReceiveGesture(GestureReport gesture);
        ProcessTPReturnValue ProcessTouchPoints(TouchPointList tplInput, ref TouchPointList tplRejected);
        void BaselineComputed(bool bReady);
    }

    public interface IGestureLearn
    {
        bool IsGestureNameValid(string gestureName);
        int GetLastGestureNameOrdinal(string gestureName);
        bool StartRecord(string gestureName);
        void StopRecord();
        List<TouchPointList> GetGestureDisplayPoints(string gestureName, int ordinal);
        bool DeleteLast(string gestureName);
    }

    /// <summary>
    /// Takes a single TouchPoint, while TouchPointsReceivedHandler takes a whole TouchPointList.
    /// </summary>
    public delegate void GestureRawCollectionReceivedHandler(TouchPoint tp); // Copy of TouchPointsReceivedHandler
    public delegate void GestureRecordingEndedReceiverHandler();
    public delegate void TouchPointsReceivedHandler(TouchPointList touchPoints);
    public delegate void TouchPanelReadyHandler(bool bReady);
    public delegate void CentroidsReceivedHandler(CentroidList cents);
    public delegate void FrameReceivedHandler(FrameData frame);
    public delegate bool GestureReportReceivedHandler(GestureReport gesture);
    /// <summary>
    /// Has the same parameters as ITouchPoints2Process.ProcessTouchPoints but returns a plain int;
    /// casting a ProcessTPReturnValue to int gives -1, 0 or 1.
    /// </summary>
    public delegate int TouchPoints2ProcessHandler(TouchPointList tplReceived, ref TouchPointList tplRejected);
    public enum ProcessTPReturnValue {ALL = -1, NONE = 0, SOME = 1};

    public interface IContainerCallback
    {
        bool IsActiveContainer();
        void ActivateContainer(bool bActive, bool bKeyboard);
        void TouchPanelReady(bool bReady);
        /// <summary>
        /// Here the second list is a ref named tplDiscarded, and there is no return value, unlike
        /// ProcessTouchPoints.
        /// </summary>
        void TouchPointsReceived(TouchPointList tplReceived, ref TouchPointList tplDiscarded);
        bool GestureReceived(GestureReport report);
    }

    public interface IHookBrowserCallback
    {
        void OnBrowserRegister(IntPtr hWndClient, IntPtr hWndBrowser);
        void OnBrowserUnregister(IntPtr hWndClient, IntPtr hWndBrowser);
        void OnURLBlocked(IntPtr hWndClient, IntPtr hWndBrowser);
        void OnURLBlockRequest(UInt32 iBlock, Int32 iSurface);
    }

    public interface IHookBrowserMethods
    {
        void HookNavigate(Int32 iSurface, bool bHook);
        bool IsBrowserActive(Int32 iSurface);
        IntPtr GetServerWnd();
    }
}
