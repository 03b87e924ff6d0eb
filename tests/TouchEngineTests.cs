/*
 * Checks that the COM shim, started over the in-process engine, turns a raw 64-int touch buffer
 * into a TouchPointList and a 24-int gesture report into a GestureReport, and hands both to its
 * handler. The Shim subclass only exposes the protected engine field, so the test can raise engine
 * events and then inspect what the recording handler kept.
 */
using System;
using System.Collections.Generic;
using Intel.TouchLib_Shim;
using TouchEngine_InProcLib;
using Xunit;

namespace FrontEnd.Tests
{
    public class TouchEngineTests
    {
        /// <summary>
        /// Keeps every list and report it receives. It answers ALL for touches and true for
        /// gestures, matching the ALL and 1 the raises report back.
        /// </summary>
        class Handler : ITouchCOMEventHandler
        {
            public List<TouchPointList> Points = new List<TouchPointList>();
            public List<GestureReport> Gestures = new List<GestureReport>();
            public void ReceiveNewFrame(bool bRaw, FrameData frame) { }
            public bool ReceiveGesture(GestureReport gesture) { Gestures.Add(gesture); return true; }
            public ProcessTPReturnValue ProcessTouchPoints(TouchPointList tplInput, ref TouchPointList tplRejected) { Points.Add(tplInput); return ProcessTPReturnValue.ALL; }
            public void BaselineComputed(bool bReady) { }
        }

        class Shim : TouchEngineCOMShim
        {
            public Shim(ITouchCOMEventHandler h) : base(h) { }
            public TouchEngineInProcClass Engine { get { return (TouchEngineInProcClass)m_TouchEngineServer; } }
        }

        [Fact]
        public void Shim_OnStandInEngine_DeliversTouchPointsAndGestureToHandler()
        {
            var handler = new Handler();
            var shim = new Shim(handler);
            Assert.True(shim.Init(TouchEngineCOMShim.TouchScreenMode.TMODE_ALLSURFACE, 0));
            shim.SetEventMode((int)(TouchEngineCOMShim.TEVENT_TOUCHPOINTS | TouchEngineCOMShim.TEVENT_GESTURES));
            Assert.True(shim.Start(true));

            int[] points = new int[64];
            // First slot: x 100, y 200, id 5, 1 in [4] coming out as ShapeTypes.Touch, and
            // intensity 40 in [6].
            points[0] = 100; points[1] = 200; points[2] = 5; points[4] = 1; points[6] = 40;
            // With [7] at 2, the four bytes of [8], read from low to high, become the centroid
            // points (3,4) and (6,7).
            points[7] = 2; points[8] = 3 | (4 << 8) | (6 << 16) | (7 << 24);
            // Second slot, starting at [32]: x 300, y 50, id 6, and 4 in its shape int, which
            // gives ShapeTypes.Thumb.
            points[32] = 300; points[33] = 50; points[34] = 6; points[36] = 4;
            int ret;
            Assert.True(shim.Engine.RaiseTouchPointsReceived(0, 1234, points, out ret));
            Assert.Equal((int)ProcessTPReturnValue.ALL, ret);

            int[] report = new int[24];
            report[0] = 11; report[1] = 22; report[8] = 1; report[9] = 4; report[10] = 3;
            // From these ints the handler sees x 11 and y 22 from [0] and [1], Shape and Circle
            // from [8] and [9], and End from [10]. It also gets confidence 0.95 from 950 in [11],
            // reportID 77, frameCount 9, and theta 45.5 from [22] and [23] together.
            report[11] = 950; report[12] = 77; report[13] = 9; report[14] = 3; report[22] = 45; report[23] = 50000;
            Assert.True(shim.Engine.RaiseGestureReceived(false, "Circle", report, out ret));
            Assert.Equal(1, ret);

            TouchPointList tpl = Assert.Single(handler.Points);
            // The second argument to the raise, 1234, arrives as the list's Timestamp.
            Assert.Equal(1234, tpl.Timestamp);
            Assert.Equal(2, tpl.Count);
            Assert.Equal(new[] { 100f, 200f, 5f, 40f }, new[] { tpl[0].x, tpl[0].y, tpl[0].id, tpl[0].intensity });
            Assert.Equal(TouchPoint.ShapeTypes.Touch, tpl[0].shapeType);
            Assert.Equal(new[] { "3,4", "6,7" }, tpl[0].centroid.points.ConvertAll(p => p.x + "," + p.y).ToArray());
            Assert.Equal(new[] { 300f, 50f, 6f }, new[] { tpl[1].x, tpl[1].y, tpl[1].id });
            Assert.Equal(TouchPoint.ShapeTypes.Thumb, tpl[1].shapeType);

            GestureReport g = Assert.Single(handler.Gestures);
            Assert.Equal("Circle", g.GestureAnalysis.name);
            Assert.Equal(GestureEventTypes.Shape, g.GestureAnalysis.gesture);
            Assert.Equal(GestureSubTypes.Circle, g.GestureAnalysis.gestureSubType);
            Assert.Equal(GestureAnalysisStateTypes.Identified, g.GestureAnalysis.analysisState);
            Assert.Equal(GestureReportStateTypes.End, g.ReportState);
            Assert.Equal(0.95, g.GestureAnalysis.confidence, 6);
            Assert.Equal(77u, g.reportID);
            Assert.Equal(9, g.frameCount);
            Assert.Equal(11f, g.KingPinCurrent.location.x);
            Assert.Equal(22f, g.KingPinCurrent.location.y);
            Assert.Equal(45.5, g.KingPinCurrent.theta, 6);
        }
    }
}
