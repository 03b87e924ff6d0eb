/*
 * Drives the touch-engine manager end to end. Each test instance writes a saved gesture file into
 * its own temp directory, then builds and starts the manager over it. It then reaches the
 * in-process engine by reflection and raises gesture reports and touch-point buffers on it
 * directly. A recording user logs callbacks as strings, so assertions compare the exact call
 * sequence, while counters on the gesture events show whether recognition also ran the event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using GestureEventManager;
using Intel.TouchLib_Shim;
using TouchEngine_InProcLib;
using Xunit;
using Point = System.Windows.Point;

namespace FrontEnd.Tests
{
    /// <summary>
    /// The manager on the stand-in engine: gesture reports raised by the engine reach the user.
    /// </summary>
    public class TouchEngineManagerTests : IDisposable
    {
        /// <summary>
        /// Logs each callback it cares about as a string in Calls. CheckHandleGesture answers
        /// through Handles, which by default claims no touch; a test overrides it to make the user
        /// take some points.
        /// </summary>
        private class RecordingUser : ITouchEngineUser
        {
            public List<string> Calls = new List<string>();
            public IGesture Recognized;

            public TouchEngineUserGestureMode Mode { get { return TouchEngineUserGestureMode.Branch; } }
            public GestureEventTypes SelectedGestureType { get { return GestureEventTypes.Unknown; } }
            public IGesture SelectedGesture { get { return null; } }
            public bool RecognizeSelectedGestureOnly { get { return false; } }
            public bool EditorRingWindowStateMaximized { get { return true; } }
            public Func<Point, bool> Handles = p => false;
            public bool CheckHandleGesture(Point location) { Calls.Add("Check " + location); return Handles(location); }
            public void GestureStarted() { Calls.Add("Started"); }
            public void GestureProgress(Point location) { Calls.Add("Progress"); }
            public void GestureStartedRecording() { }
            public void GestureRecorded() { }
            public void GestureRecognized(IGesture gesture) { Recognized = gesture; Calls.Add("Recognized"); }
            public void GestureNotRecognized() { Calls.Add("NotRecognized"); }
            public void GestureCollision(IGesture gesture) { }
            public void GestureInvalid() { Calls.Add("Invalid"); }
            public void GrabRecognized(Point location, bool bKeepEditor, bool bStart) { Calls.Add("Grab " + location + " " + bKeepEditor + " " + bStart); }
            public void PathGestureEnabled() { }
            public void CheckTouchOnPoseView(Point location) { }
        }

        // The event the gesture runs, recorded one level above the details (which need the WPF
        // facade's UserControl to load under Mono).
        private class RecordingEvent : IEvent
        {
            public int Executed;
            public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
            public IEventType EventType { get; set; }
            public IEventDetail EventDetail { get { return null; } }
            public void Execute() { Executed++; }
            public void ChangeNotificationWireUp() { }
        }

        /// <summary>
        /// Serializable so BinaryFormatter can write it inside the saved gesture, with
        /// PropertyChanged kept out of the stream. Executed is static because the instance the
        /// manager reads back from the file is a new object the test never holds.
        /// </summary>
        [Serializable]
        private class SavedEvent : IEvent
        {
            public static int Executed;
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;
            public IEventType EventType { get; set; }
            public IEventDetail EventDetail { get { return null; } }
            public void Execute() { Executed++; }
            public void ChangeNotificationWireUp() { }
        }

        private readonly TouchEngineManager manager;
        private readonly RecordingUser user = new RecordingUser();
        private readonly TouchEngineInProcClass engine;

        public TouchEngineManagerTests()
        {
            // A fresh directory per test instance keeps each Gestures.dat apart. The file must be
            // written before the manager is built, since the saved gesture is read at start.
            TouchEngineManager.GestureDirectory = Path.Combine(Path.GetTempPath(), "touchengine_gestures_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(TouchEngineManager.GestureDirectory);
            SaveGesture();
            manager = new TouchEngineManager(false, true);
            manager.TouchEngineUser = user;
            manager.bgestureEditorOrRingWindowOn = true;
            manager.StartTouchEngine();
            // Reflection walks from the manager's private touchEngine field to the shim's
            // m_TouchEngineServer, so tests can raise the engine's events themselves.
            object shim = typeof(TouchEngineManager).GetField("touchEngine", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
            engine = (TouchEngineInProcClass)typeof(TouchEngineCOMShim).GetField("m_TouchEngineServer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(shim);
        }

        public void Dispose()
        {
            manager.Dispose();
            Directory.Delete(TouchEngineManager.GestureDirectory, true);
        }

        // the file a session of the program saves: a gesture named Circle with its event
        private static void SaveGesture()
        {
            Gesture circle = new Gesture("Circle1");
            circle.Name = "Circle";
            circle.ExecutableEvent = new SavedEvent();
            SortableObservableCollection<IGesture> saved = new SortableObservableCollection<IGesture>();
            saved.Add(circle);
            using (FileStream stream = File.Create(Path.Combine(TouchEngineManager.GestureDirectory, "Gestures.dat")))
            {
                new BinaryFormatter().Serialize(stream, saved);
            }
        }

        // 24-int report: [0],[1] location, [8] gesture type, [10] report state (1 begin, 3 end)
        private int Raise(string name, int type, int state, int x = 0, int y = 0)
        {
            int[] report = new int[24];
            report[0] = x;
            report[1] = y;
            report[8] = type;
            report[10] = state;
            report[14] = 3;
            int retval;
            // The engine call itself must succeed. retval is what the manager answered: 1 when it
            // took the report in the first test.
            Assert.True(engine.RaiseGestureReceived(false, name, report, out retval));
            return retval;
        }

        [Fact]
        public void NamedGestureReport_RunsItsEventOnlyWhileTheRingIsUp()
        {
            RecordingEvent gestureEvent = new RecordingEvent();
            Gesture patUp = (Gesture)manager.Gestures.Single(g => g.Name == "PatUp");
            patUp.ExecutableEvent = gestureEvent;

            // With the ring up, the report named PatUp is matched to the gesture of that name,
            // which is recognized and has its event run once.
            int taken = Raise("PatUp", 3, 3);

            Assert.Equal(1, taken);
            Assert.Equal(new[] { "Recognized" }, user.Calls);
            Assert.Same(patUp, user.Recognized);
            Assert.Equal(1, gestureEvent.Executed);

            // With the ring hidden the gesture runs nothing; a grab still reaches the user.
            manager.bgestureEditorOrRingWindowOn = false;
            Raise("PatUp", 3, 3);
            Raise("Grab", 4, 3);

            // The PatUp raised while the ring is hidden adds no call at all, not even
            // NotRecognized. bKeepEditor reads False here, where the ring-up grab test sees True.
            Assert.Equal(new[] { "Recognized", "Grab 0,0 False True" }, user.Calls);
            Assert.Equal(1, gestureEvent.Executed);
        }

        [Fact]
        public void GestureSavedWithItsEvent_IsReadAtStart_AndRecognized()
        {
            // Executed is static and outlives the test instance, so only the increase over this
            // snapshot counts.
            int before = SavedEvent.Executed;

            Raise("Circle", 1, 3);

            Assert.Equal(new[] { "Recognized" }, user.Calls);
            Assert.Equal("Circle", user.Recognized.Name);
            Assert.Equal(before + 1, SavedEvent.Executed);
            // Circle, read from the file, joins PatRight and PatUp, which this test never saves;
            // the list holds them in this order.
            Assert.Equal(new[] { "Circle", "PatRight", "PatUp" }, manager.Gestures.Select(g => g.Name).ToArray());
        }

        [Fact]
        public void UnknownName_AndGestureWithoutEvent_AreNotRecognized()
        {
            Raise("NoSuchGesture", 3, 3);
            // PatRight exists but has no event, so it gets NotRecognized like the unknown name,
            // and neither report sets bInvalidPath.
            Raise("PatRight", 3, 3);

            Assert.Equal(new[] { "NotRecognized", "NotRecognized" }, user.Calls);
            Assert.False(manager.bInvalidPath);
        }

        // The ring window lies over the touch screen: a grab at a screen pixel reaches the tray
        // in that window's device-independent units, bStart false at its begin, true at its end.
        [Fact]
        public void Grab_GivesGrabRecognized_InRingWindowUnits_StartFalseAtBeginTrueAtEnd()
        {
            // The expected 200,200 follows from these values: x is 300 / 1.5 = 200, and y is 1500
            // / 1.5 = 1000, less myTop 800, giving 200.
            manager.myDPIRatio = 1.5;
            manager.myLeft = 0;
            manager.myTop = 800;
            manager.bgestureEditorOrRingWindowOn = true;

            // State 1 is the begin report and state 3 the end, which gives bStart False and then
            // True. bKeepEditor is True here with the ring flag on, where it was False with the
            // flag off.
            Raise("Grab", 4, 1, 300, 1500);
            Raise("Grab", 4, 3, 300, 1500);

            Assert.Equal(new[] { "Grab 200,200 True False", "Grab 200,200 True True" }, user.Calls);
        }

        // While the ring is up the manager asks its user once per new touch, at the touch's screen
        // point, and hands the touches it does not take back to the engine by id.
        [Fact]
        public void NewTouches_AreOfferedToTheUserOnce_AndTheRestGoBackToTheEngine()
        {
            // The user claims only touches left of x 200, so of the two touches below it takes id
            // 7 at 100,50 and leaves id 8 at 300,60.
            user.Handles = p => p.X < 200;
            manager.SetEventMode(false);
            int[] points = new int[64];
            // Each touch takes a 32-int slot in the 64-int buffer, with x, y and id in the slot's
            // first three ints.
            points[0] = 100; points[1] = 50; points[2] = 7;
            points[32] = 300; points[33] = 60; points[34] = 8;

            // The copy is taken before the first raise, since that call rewrites points. The
            // second raise sends the same touches again and must bring no new Check.
            int[] next = (int[])points.Clone();
            int ret1, ret2;
            engine.RaiseTouchPointsReceived(0, 1, points, out ret1);
            engine.RaiseTouchPointsReceived(0, 2, next, out ret2);

            Assert.Equal(new[] { "Check 100,50", "Check 300,60" }, user.Calls);
            Assert.Equal(1, ret1);
            Assert.Equal(1, ret2);
            // After the first raise, the buffer's first slot holds id 8, the touch the user left,
            // which goes back to the engine.
            Assert.Equal(8, points[2]);
        }

        [Fact]
        public void InvalidPath_SetsFlag_AndGivesGestureInvalid()
        {
            // An empty name with type 11 counts as an invalid path: the user gets GestureInvalid
            // and bInvalidPath is set.
            Raise("", 11, 3);

            Assert.Equal(new[] { "Invalid" }, user.Calls);
            Assert.True(manager.bInvalidPath);
        }
    }
}
