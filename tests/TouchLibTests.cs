/*
 * Tests the touch shim types using frames built from two-pixel blobs. The tests cover frame
 * debouncing in Cluster and TouchPointDebouncer, cloning of GestureReport, the figures from
 * PrincipleComponentAnalysis2D, Bitmask indexing, and the step prediction in TrackedTouchPoints.
 */
using System;
using System.Linq;
using Intel.TouchLib_Shim;
using Xunit;

namespace FrontEnd.Tests
{
    public class TouchLibTests
    {
        static TouchPoint Blob(int x, int y, int id)
        {
            CentroidData cd = new CentroidData();
            // The two pixels, of value 20 each, sit diagonally next to each other. The third
            // TouchPoint argument, 40, is their sum.
            cd.points.Add(new Point(x, y, 20));
            cd.points.Add(new Point(x + 1, y + 1, 20));
            return new TouchPoint(x, y, 40, id, cd);
        }

        static TouchPointList Frame(params TouchPoint[] tps)
        {
            TouchPointList tpl = new TouchPointList(0);
            foreach (TouchPoint tp in tps)
                tpl.Add(tp);
            return tpl;
        }

        [Fact]
        public void Cluster_PassesABlobOnlyOnItsFourthSteadyFrame_AndAnEmptyFrameStartsOver()
        {
            Cluster cluster = new Cluster();
            Assert.Empty(cluster.Debounce(Frame(Blob(5, 5, 1))));
            Assert.Empty(cluster.Debounce(Frame(Blob(5, 5, 1))));
            // The empty frame comes after two steady frames and resets the count. Four further
            // steady frames are then needed, and only the fourth yields one list holding id 1.
            Assert.Empty(cluster.Debounce(Frame()));
            Assert.Empty(cluster.Debounce(Frame(Blob(5, 5, 1))));
            Assert.Empty(cluster.Debounce(Frame(Blob(5, 5, 1))));
            Assert.Empty(cluster.Debounce(Frame(Blob(5, 5, 1))));
            TouchPointList debounced = Assert.Single(cluster.Debounce(Frame(Blob(5, 5, 1))));
            Assert.Equal(1, Assert.Single(debounced).id);
        }

        // A report made from a box moves by the box centre, and its clone, like the clone of a
        // report with no boxes, keeps values of its own.
        [Fact]
        public void GestureReport_FromABox_MovesByItsCentre_AndClonesApart()
        {
            GestureReport report = new GestureReport(1, 0, new BoundingBox(new TouchPoint(10, 4), new TouchPoint(2, 2), 0, 1, 1), GestureEventTypes.Grab, GestureAnalysisStateTypes.Identified, 1);
            // The clone is taken before Update. Its x delta staying 0 shows that it does not share
            // the centre with the original.
            GestureReport copy = report.Clone();
            // The box's first point moves from x 10 to 13 while its second point is unchanged, and
            // the test expects a centre delta of 3 in x and 0 in y.
            report.Update(1, new BoundingBox(new TouchPoint(13, 4), new TouchPoint(2, 2), 0, 1, 1));
            Assert.Equal(3f, report.CenterCurrent.delta.x);
            Assert.Equal(0f, report.CenterCurrent.delta.y);
            Assert.Equal(0f, copy.CenterCurrent.delta.x);

            // This report is built with no box, and its clone keeps a null box and a centre marked
            // invalid.
            GestureReport gestureOnly = new GestureReport(2, 0, GestureEventTypes.Grab, GestureAnalysisStateTypes.Identified, 1).Clone();
            Assert.Null(gestureOnly.BoundingBoxCurrent);
            Assert.False(gestureOnly.CenterCurrent.fieldsValid);
        }

        [Fact]
        public void PrincipleComponentAnalysis2D_GivesAxesBoxAndIntensityCentre()
        {
            CentroidData cd = new CentroidData();
            cd.points.Add(new Point(0, 0, 1));
            cd.points.Add(new Point(4, 0, 3));
            PrincipleComponentAnalysis2D pca = new PrincipleComponentAnalysis2D(cd);
            Assert.Equal(4.0, pca.BigLambda, 6);       // variance 4 along x
            Assert.Equal(0.0, pca.LittleLambda, 6);
            // The points span 4 in x and 0 in y, and the expected width and height are 5 and 1.
            // Squaredness 5 equals width over height.
            Assert.Equal(5.0, pca.Width);
            Assert.Equal(1.0, pca.Height);
            Assert.Equal(5.0, pca.Squaredness);
            Assert.Equal(3f, pca.CenterIntensity.x);   // (0*1 + 4*3) / 4
            // The plain mean of x 0 and 4 is 2, whereas the intensity-weighted centre above is 3.
            Assert.Equal(2f, pca.CenterMean.x);
        }

        [Fact]
        public void Bitmask_SetsAndReadsLowBitFirst_AndRejectsIndexPastLength()
        {
            // 0x05 sets bits 0 and 2, so index 0 and index 2 read true. Index 10 is still accepted
            // with length 10, and only 11 throws.
            Bitmask mask = new Bitmask(new byte[] { 0x05, 0x00 }, 10);
            Assert.True(mask[0]);
            Assert.False(mask[1]);
            Assert.True(mask[2]);
            mask[10] = true;
            mask[0] = false;
            // After these writes, only bits 2 and 10 are set.
            Assert.Equal(2, mask.countOnes());
            Assert.Equal("BitMask: 4, 4", mask.ToString());
            Assert.Throws<ArgumentException>(() => mask[11] = true);
        }

        [Fact]
        public void TouchPointDebouncer_ReportsACountOnlyAfterTwoFramesInARow()
        {
            TouchPointDebouncer debouncer = new TouchPointDebouncer();
            TouchPointList two = Frame(Blob(1, 1, 1), Blob(9, 9, 2));
            TouchPointList one = Frame(Blob(1, 1, 1));
            Assert.Equal(0, debouncer.Debounce(two));
            // A count is reported only once it repeats. The first frame of two gives 0 and the
            // repeat gives 2. The change to one point keeps 2 for a frame, and the repeat then
            // gives 1.
            Assert.Equal(2, debouncer.Debounce(two));
            Assert.Equal(2, debouncer.Debounce(one));
            Assert.Equal(1, debouncer.Debounce(one));
            // These checks compare against the last debounced count, which is 1.
            Assert.True(debouncer.DebouncedGreaterThan(0));
            Assert.False(debouncer.DebouncedGreaterThan(1));
        }

        [Fact]
        public void TrackedTouchPoints_PredictsNinetyPercentOfLastStep_AndSkipsLiftedSegments()
        {
            TrackedTouchPoints track = new TrackedTouchPoints(new TouchPoint(10, 10, 5), 7);
            track.Update(new TouchPoint(14, 10, 5, 7));
            // The step is 4 in x. Adding 90% of it, 3.6, to 14 gives 17.6.
            Assert.Equal(17.6f, track.PredictedPosition.x, 4);
            Assert.Equal(10f, track.PredictedPosition.y);
            Assert.Equal(180.0, track.Slope, 6);
            Assert.Equal(4.0, track.Length, 6);
            track.Update(new TouchPoint(14, 13, 0, 7));   // lifted: no length added
            Assert.Equal(4.0, track.Length, 6);
            // The lifted point still moves the prediction: the y step is 3, and 13 + 0.9 × 3 =
            // 15.7.
            Assert.Equal(15.7f, track.PredictedPosition.y, 4);
        }
    }
}
