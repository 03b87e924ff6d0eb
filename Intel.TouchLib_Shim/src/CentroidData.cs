/*
 * Holds one touch blob as a list of cell points, each with x, y and an intensity value, plus two
 * ratios used to scale its mass. mass and areaCenter reduce the blob to one intensity and a
 * rounded center. tightenCentroidForShape drops weak cells, and isMerged uses that tightened shape
 * to test whether this blob shares a cell with another touch point's blob in the same frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Intel.TouchLib_Shim
{
    public class CentroidData
    {
        public List<Point> points = new List<Point>(); // offets are in cell index

        public int mass()
        {
            int m = 0;
            foreach (Point p in points)
                m += p.value;

            // The int sum is divided by a double, so the division is floating point before
            // rounding: values 10, 20 and 30 with Cell2PanelRatio 2 and XY2PanelRatio 1 give 60 /
            // 2 = 30.
            return (int)Math.Round(m / (cell2PanelRatio * xy2PanelRatio));
        }

        public TouchPoint areaCenter()
        {
            float x = 0, y = 0;
            TouchPoint p = new TouchPoint(0, 0, 0);

            foreach (Point pt in points)
            {
                x += pt.x;
                y += pt.y;
            }
            // This is a plain unweighted average of the coordinates; point values affect only the
            // intensity, through mass.
            x /= points.Count();
            y /= points.Count();

            // Math.Round rounds half to even, so points at x 1 and 4 average 2.5 and round to 2,
            // not 3.
            p.x = (float)Math.Round((double)x);
            p.y = (float)Math.Round((double)y);
            p.intensity = mass();
            return p;
        }

        //  XY-2Frame rate ratio
        private int xy2PanelRatio = 1; // for 2040, Integer value
        /// <summary>
        /// XY RatioProperty
        /// </summary>
        public int XY2PanelRatio
        {
            get { return this.xy2PanelRatio; }
            set { this.xy2PanelRatio = value; }
        }

        // Cell2PanelRatio
        private double cell2PanelRatio = 1; // for 2040, Integer value
        /// <summary>
        /// Frame2CellRatio Property
        /// </summary>
        public double Cell2PanelRatio
        {
            get { return this.cell2PanelRatio; }
            set { this.cell2PanelRatio = value; }
        }

        public int size()
        {
            return points.Count();
        }

        public CentroidData Clone()
        {
            CentroidData newcd = new CentroidData();
            newcd.xy2PanelRatio = this.xy2PanelRatio;
            newcd.cell2PanelRatio = this.cell2PanelRatio;
            foreach (Point pt in points)
            {
                newcd.points.Add(pt);
            }
            return newcd;
        }

        public CentroidData tightenCentroidForShape()
        {
            // The result starts with default ratios of 1; this object's ratios are not carried
            // over.
            CentroidData newcdCentroid = new CentroidData();
            // Both factors are rounded to integers first: the constant 14 with a ratio of 1.5
            // gives 14 * 2 = 28.
            int TOUCH_WIDTH_VALUE_THRESHOLD = ((int)Math.Round(TouchLibConstants.CD_SHAPE_CENTROID_NOISE_THRESHOLD) * (int)Math.Round(this.Cell2PanelRatio));
            foreach (Point pt in points)
            {
                if (pt.value >= TOUCH_WIDTH_VALUE_THRESHOLD)  // reject low intensity points
                    newcdCentroid.points.Add(pt);
            }
            return (newcdCentroid);
        }

        public bool isMerged(TouchPointList TouchPointsInFrame)
        {
            CentroidData thisTouchPoint = this;
            CentroidData thisCentroid = thisTouchPoint.tightenCentroidForShape();
            foreach (TouchPoint TouchPoint in TouchPointsInFrame)
            {
                CentroidData otherCentroid = TouchPoint.centroid;
                if (thisTouchPoint != otherCentroid) // NOTE: Pointer Comparison-Not value. Object must be the same instance, not another object with same contents
                {
                    // Each other blob is tightened the same way, so only cells at or above the
                    // threshold in both blobs count as overlap; the first shared x,y pair ends the
                    // search with true.
                    CentroidData otherTouchPoint = otherCentroid.tightenCentroidForShape();
                    foreach (Point p1 in thisCentroid.points)
                        foreach (Point p2 in otherTouchPoint.points)
                            if (p1.x == p2.x && p1.y == p2.y)
                            {
                                return true;
                            }
                }
            }
            return (false);
        }
    }
}
