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
        private class RecordingUser : ITouchEngineUser
        {
            public List<string> Calls = new List<string>();
            public IGesture Recognized;

            public TouchEngineUserGestureMode Mode { get { return TouchEngineUserGestureMode.Branch; } }
            public GestureEventTypes SelectedGestureType { get { return GestureEventTypes.Unknown; } }
            public IGesture SelectedGesture { get { return null; } }
            public bool RecognizeSelectedGestureOnly { get { return false; } }
            public bool EditorRingWindowStateMaximized { get { return true; } }
            public bool CheckHandleGesture(Point location) { return false; }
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
            TouchEngineManager.GestureDirectory = Path.Combine(Path.GetTempPath(), "h009_gestures_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(TouchEngineManager.GestureDirectory);
            SaveGesture();
            manager = new TouchEngineManager(false, true);
            manager.TouchEngineUser = user;
            manager.StartTouchEngine();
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
            Assert.True(engine.RaiseGestureReceived(false, name, report, out retval));
            return retval;
        }

        [Fact]
        public void NamedGestureReport_ReachesUserAsRecognized_AndRunsItsEvent()
        {
            RecordingEvent gestureEvent = new RecordingEvent();
            Gesture patUp = (Gesture)manager.Gestures.Single(g => g.Name == "PatUp");
            patUp.ExecutableEvent = gestureEvent;

            int taken = Raise("PatUp", 3, 3);

            Assert.Equal(1, taken);
            Assert.Equal(new[] { "Recognized" }, user.Calls);
            Assert.Same(patUp, user.Recognized);
            Assert.Equal(1, gestureEvent.Executed);
        }

        [Fact]
        public void GestureSavedWithItsEvent_IsReadAtStart_AndRecognized()
        {
            int before = SavedEvent.Executed;

            Raise("Circle", 1, 3);

            Assert.Equal(new[] { "Recognized" }, user.Calls);
            Assert.Equal("Circle", user.Recognized.Name);
            Assert.Equal(before + 1, SavedEvent.Executed);
            Assert.Equal(new[] { "Circle", "PatRight", "PatUp" }, manager.Gestures.Select(g => g.Name).ToArray());
        }

        [Fact]
        public void UnknownName_AndGestureWithoutEvent_AreNotRecognized()
        {
            Raise("NoSuchGesture", 3, 3);
            Raise("PatRight", 3, 3);

            Assert.Equal(new[] { "NotRecognized", "NotRecognized" }, user.Calls);
            Assert.False(manager.bInvalidPath);
        }

        [Fact]
        public void Grab_GivesGrabRecognized_StartFalseAtBeginTrueAtEnd()
        {
            manager.bgestureEditorOrRingWindowOn = true;

            Raise("Grab", 4, 1, 120, 80);
            Raise("Grab", 4, 3, 120, 80);

            Assert.Equal(new[] { "Grab 120,80 True False", "Grab 120,80 True True" }, user.Calls);
        }

        [Fact]
        public void InvalidPath_SetsFlag_AndGivesGestureInvalid()
        {
            Raise("", 11, 3);

            Assert.Equal(new[] { "Invalid" }, user.Calls);
            Assert.True(manager.bInvalidPath);
        }
    }
}
