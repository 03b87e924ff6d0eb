/*
 * Defines the modes a touch engine can run in and the callback contract its host implements. The
 * engine reads the mode and the selected gesture, and asks whether a point should be handled. It
 * then reports when a gesture starts, progresses, is recorded, recognized, unrecognized, colliding
 * or invalid, and when a grab is recognized.
 */
using Intel.TouchLib_Shim;
using System.Windows;
using Point = System.Windows.Point;

namespace GestureEventManager
{
    public enum TouchEngineUserGestureMode
    {
        Custom,
        BuiltIn,
        Record,
        GrabOnly,
        RecognizeAndRecord,
        Branch
    }

    public interface ITouchEngineUser
    {
        TouchEngineUserGestureMode Mode { get; }
        GestureEventTypes SelectedGestureType { get; }
        IGesture SelectedGesture { get; }
        bool RecognizeSelectedGestureOnly { get; }
        bool EditorRingWindowStateMaximized { get; }

        bool CheckHandleGesture(Point location);

        void GestureStarted();
        void GestureProgress(Point location);
        void GestureStartedRecording();
        void GestureRecorded();
        void GestureRecognized(IGesture gesture);
        void GestureNotRecognized();
        void GestureCollision(IGesture gesture);
        void GestureInvalid();
        void GrabRecognized(Point location, bool bKeepEditor, bool bStart);

        void PathGestureEnabled();

        void CheckTouchOnPoseView(Point location);
    }
}
