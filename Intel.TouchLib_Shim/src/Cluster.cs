using System;
using System.Collections.Generic;
using System.Linq;

namespace Intel.TouchLib_Shim
{
    /// <summary>
    /// Groups one frame's touch points into proximity clusters, then passes a cluster on only once
    /// its bounding box has been matched across enough consecutive frames.
    /// </summary>
    public class Cluster
    {
        private List<TouchPointList> tplClusteredInComing = new List<TouchPointList>();
        /// <summary>
        /// Boxes still waiting to be debounced; matched boxes age down, unmatched ones age up until
        /// Dead, and both are removed from this list.
        /// </summary>
        public List<CentroidBox> cblBouncing = new List<CentroidBox>();
        private List<TouchPointList> tplDebounced = new List<TouchPointList>();
        public class CentroidBox
        {
            public enum CentroidBoxStateTypes{Bouncing, Debounced, Dead, Unknown};
            public CentroidBoxStateTypes State;
            /// <summary>
            /// Starts at 0. Age() adds 1 every frame and Update() takes 1 back off (never below 0),
            /// so a box matched each frame stays at 0.
            /// </summary>
            public int age; //number of frames that we didn't see this cblBouncing CentroidBox. increment age for each frame in cblBouncing list, reset to 0 on first instance, or subtract 1 on each frame subsequently
            public int updateCount; //no. of times we've seen this cblBouncing CentroidBox since its "debouncing". + 1 on subsequent instances

            CentroidData honkinTroid = new CentroidData();
            public int RightMost = Int32.MinValue;
            public int LeftMost = Int32.MaxValue;
            public int TopMost = Int32.MaxValue;
            public int BottomMost = Int32.MinValue;
            public Point TopRight = new Point(0, 0, 0);
            public Point TopLeft = new Point(0, 0, 0);
            public Point BottomLeft = new Point(0, 0, 0);
            public Point BottomRight = new Point(0, 0, 0);
            public float Area;
            public float Height;
            public float Width;
            public float Squaredness; //is the cblBouncing squarish (1.0) or more rectangular (above 1.0)?
            public float Diagonal;

            /// <summary>
            /// Copies the points of every centroid in the list into one merged set, skipping touch
            /// points with no centroid, and then takes the bounding box of that set.
            /// </summary>
            public CentroidBox(TouchPointList tpl)
            {
                foreach (TouchPoint tempTP in tpl)
                {
                    if (tempTP.centroid != null)
                    {
                        foreach (Point tempPT in tempTP.centroid.points)
                        {
                            honkinTroid.points.Add(new Point(tempPT.x, tempPT.y, tempPT.value));
                        }
                    }
                }
                CalcBoundingBox(honkinTroid);
            }
            /// <summary>
            /// If no point is copied, the extremes stay at their Int32 start values, so Height and
            /// Width come out negative and Squaredness comes out 1.
            /// </summary>
            private void CalcBoundingBox(CentroidData centroid)
            {
                foreach (Point touch in centroid.points)
                {
                    if (touch.x < this.LeftMost)
                    {
                        this.LeftMost = touch.x;
                    }
                    if (touch.x > this.RightMost)
                    {
                        this.RightMost = touch.x;
                    }
                    if (touch.y > this.BottomMost)
                    {
                        this.BottomMost = touch.y;
                    }
                    if (touch.y < this.TopMost)
                    {
                        this.TopMost = touch.y;
                    }
                }
                this.TopLeft = new Point(this.LeftMost, this.TopMost, 0);
                this.TopRight = new Point(this.RightMost, this.TopMost, 0);
                this.BottomLeft = new Point(this.LeftMost, this.BottomMost, 0);
                this.BottomRight = new Point(this.RightMost, this.BottomMost, 0);
                // The +1 counts pixels inclusively, so one point gives Height 1 and Width 1; x
                // from 3 to 5 gives Width 3.
                Height = (float)(this.BottomMost - this.TopMost + 1);
                Width = (float)(this.RightMost - this.LeftMost + 1);
                Area = Height * Width;
                //calculate how square the cblBouncing is
                if ((Height * Width) != 0)
                {
                    // Always 1 or more. For example, Height 2 and Width 6 give 3, and a square
                    // gives 1.
                    Squaredness = Height > Width ? Height / Width : Width / Height;
                }
                else
                {
                    Squaredness = 0;
                }
                Diagonal = (float)Math.Sqrt(Height * Height + Width * Width);
            }
            /// <summary>
            /// Called once per frame before matching. A box that misses three frames in a row
            /// reaches age 3 and is marked Dead.
            /// </summary>
            public void Age()
            {
                this.age++;
                if (this.age > 2)
                    this.State = CentroidBoxStateTypes.Dead;
            }
            /// <summary>
            /// Takes over the incoming box's geometry, so the next frame is compared with the
            /// newest position.
            /// </summary>
            public void Update(CentroidBox inComingCB)
            {
                this.honkinTroid = inComingCB.honkinTroid;
                this.age--;
                if (this.age < 0)
                    this.age = 0;
                this.State = CentroidBoxStateTypes.Bouncing;
                this.updateCount++;
                // The third match after the box was created sets the state to Debounced.
                if (this.updateCount > 2)
                    this.State = CentroidBoxStateTypes.Debounced;
                this.RightMost = inComingCB.RightMost;
                this.LeftMost = inComingCB.LeftMost;
                this.TopMost = inComingCB.TopMost;
                this.BottomMost = inComingCB.BottomMost;
                this.TopRight = inComingCB.TopRight;
                this.TopLeft = inComingCB.TopLeft;
                this.BottomLeft = inComingCB.BottomLeft;
                this.BottomRight = inComingCB.BottomRight;
                this.Area = inComingCB.Area;
                this.Height = inComingCB.Height;
                this.Width = inComingCB.Width;
                this.Squaredness = inComingCB.Squaredness;
                this.Diagonal = inComingCB.Diagonal;
            }
        }
        public Cluster()
        {
        }
        /// <summary>
        /// Returns the clusters that became debounced in this frame. An empty frame clears all
        /// stored state, so any box still bouncing has to start again from scratch.
        /// </summary>
        public List<TouchPointList> Debounce(TouchPointList tpsInComing)
        {
            //if we have points, cluster them together
            if (tpsInComing.Count() > 0)
            {
                //cluster the inComing touchpoints
                tplClusteredInComing = ProximityGathering(tpsInComing);
                //debounce them against the previously stored ones
                tplDebounced = DebounceCluster(tplClusteredInComing);
            }
            else
            {
                //reset clustered touchpoint list
                tplClusteredInComing.Clear();
                //reset cblBouncing list
                cblBouncing.Clear();
                //reset debounced touchpointlist
                tplDebounced.Clear();
            }

            return tplDebounced;
        }
        public void Reset()
        {
            tplDebounced.Clear();
            cblBouncing.Clear();
            tplClusteredInComing.Clear();
        }
        //take a list of Touchpoints, and array them out into a list of lists that are clustered together
        private List<TouchPointList> ProximityGathering(TouchPointList tplInComing)
        {
            List<TouchPointList> tempTouchPointArray = new List<TouchPointList>();
            TouchPointList unclusteredTouchPoints = tplInComing.Clone();
            TouchPointList proximityPointsList = new TouchPointList(0);
            TouchPoint currentTouchPoint = null;
            bool bPointInProximity = false;

            //proximity gathering loop (for each proximity cluster)
            while ((unclusteredTouchPoints != null) && (unclusteredTouchPoints.Count != 0))	// Flip through touchpoints 1 at a time until none remain
            {
                //init
                if (!bPointInProximity)
                {
                    //take next tp off of unclustered list
                    currentTouchPoint = unclusteredTouchPoints[0];
                    //start a new cluster of touchpoints in the cluster array
                    tempTouchPointArray.Add(new TouchPointList(tplInComing.Timestamp));
                    //add the unclustered TP to the first cluster
                    tempTouchPointArray[tempTouchPointArray.Count - 1].Add(currentTouchPoint);
                    //clip out it out of the initial list
                    unclusteredTouchPoints.Remove(currentTouchPoint);
                }

                // Collects this pass's matches so they can be taken off unclusteredTouchPoints
                // once the foreach over that list has finished.
                proximityPointsList.Clear();

                //add proximity touchpoints to the current cluster
                foreach (TouchPoint lastPoint in unclusteredTouchPoints)
                {
                    bPointInProximity = false;
                    //loop through last cluster of touches
                    foreach (TouchPoint currentProxPoint in tempTouchPointArray[tempTouchPointArray.Count - 1])
                    {
                        //skip if its the same point, otherwise compute distance
                        if ((currentProxPoint.centroid != lastPoint.centroid) && (EdgeDistanceFine(currentProxPoint.centroid, lastPoint.centroid) <= 15.0f))
                        {
                            //flag the point as having one close touchpoint in range
                            bPointInProximity = true;
                            break;	// <-- this requires that at least ONE other touchpoint exist within a 15 distance threshold for clustering
                            //proximityPointsList can't be removed from here because we're iterating based on it!!!!
                        }
                    }
                    if (bPointInProximity)
                    {
                        //this point is close to the cluster on one of its other elements
                        //add the close point to the cluster in the current cluster
                        tempTouchPointArray[tempTouchPointArray.Count - 1].Add(lastPoint);
                        //add the close point to the list of close points we're going to be removing later
                        proximityPointsList.Add(lastPoint);
                    }
                }

                // A true value makes the next loop pass keep growing the same cluster rather than
                // seed a new one.
                bPointInProximity = (proximityPointsList.Count > 0);

                //if we gathered some proximity-matched points, go remove the existing points from the unclustered list to iterate the next cluster cycle
                if (bPointInProximity)
                {
                    foreach (TouchPoint matchedPoint in proximityPointsList)
                    {
                        unclusteredTouchPoints.Remove(matchedPoint);
                    }
                }
            }
            return tempTouchPointArray;
        }
        /// <summary>
        /// Each incoming cluster updates the first stored box it matches, or it is stored as a new
        /// bouncing box. A box that reaches Debounced has its cluster returned and the box itself
        /// removed.
        /// </summary>
        private List<TouchPointList> DebounceCluster(List<TouchPointList> clustersInComing)
        {
            List<TouchPointList> tempDebouncedTPL = new List<TouchPointList>();
            List<CentroidBox> tempDeadPool = new List<CentroidBox>();
            bool bFoundMatch;
            // debounce = filter out short-lived signal changes (i.e., single contact point events)

            //init our stuff
            foreach (CentroidBox cb in cblBouncing)
            {
                //this ages the stored CentroidBox list, so that any incoming stuff sets it back to positive 0
                cb.Age();
            }

            //do all the compares
            foreach (TouchPointList tpl in clustersInComing)
            {
                CentroidBox tempCB = new CentroidBox(tpl);
                bFoundMatch = false;
                foreach (CentroidBox storedCB in cblBouncing)
                {
                    if (CompareBoxes(tempCB, storedCB))
                    {
                        bFoundMatch = true;
                        storedCB.Update(tempCB);
                        if (storedCB.State == CentroidBox.CentroidBoxStateTypes.Debounced)
                        {
                            tempDebouncedTPL.Add(tpl);
                            tempDeadPool.Add(storedCB);
                        }
                        break;
                    }
                }
                if (!bFoundMatch)
                {
                    cblBouncing.Add(tempCB);
                }
                // This dead sweep runs inside the per-cluster loop, so a box is dropped from the
                // list as soon as it has been emitted or is dead.
                foreach (CentroidBox cb in cblBouncing)
                {
                    if (cb.State == CentroidBox.CentroidBoxStateTypes.Dead)
                    {
                        tempDeadPool.Add(cb);
                    }
                }
                foreach (CentroidBox cb in tempDeadPool)
                {
                    cblBouncing.Remove(cb);
                }
            }
            return tempDebouncedTPL;
        }
        public double EdgeDistanceCoarse(CentroidData FromHere, CentroidData ToThere)
        {
            //find geometric mean of each cluster and calc the Euclidean distance
            TouchPoint FromCenter = FromHere.areaCenter();
            TouchPoint ToCenter = ToThere.areaCenter();
            double DeltaX = FromCenter.x - ToCenter.x;
            double DeltaY = FromCenter.y - ToCenter.y;
            return Math.Sqrt((DeltaX * DeltaX) + (DeltaY * DeltaY));
        }
        /// <summary>
        /// Single linkage: the smallest distance between any point of one set and any point of the
        /// other. It is O(n·m). If either set is empty the result is Double.MaxValue.
        /// </summary>
        public double EdgeDistanceFine(CentroidData FromHere, CentroidData ToThere)
        {
            //http://serc.carleton.edu/msu/nme/cluster/section3.html (single linkage)
            // this is a measure of the distance between the closest pixels from each cluster

            //along the lines of "shortest distance between two groups of points A and B"
            double distanceMin = Double.MaxValue;
            double DeltaX, DeltaY;
            //brute force it because we're not sure how contiguous point clusters are
            foreach (Point ptFromHere in FromHere.points)
            {
                foreach (Point ptToThere in ToThere.points)
                {
                    DeltaX = ptFromHere.x - ptToThere.x;
                    DeltaY = ptFromHere.y - ptToThere.y;
                    //save the smaller of the two
                    double NewDistance = Math.Sqrt((DeltaX * DeltaX) + (DeltaY * DeltaY));
                    distanceMin = NewDistance < distanceMin ? NewDistance : distanceMin;
                }
            }
            return distanceMin;
        }
        private CentroidData mergeCentroidList(CentroidList mergeList)
        {
            CentroidData tempCD = mergeList[0].Clone();
            //clear out old point list before merging
            tempCD.points.Clear();
            foreach (CentroidData cd in mergeList)
            {
                foreach (Point pt in cd.points)
                {
                    tempCD.points.Add(pt);
                }
            }
            return tempCD;
        }
        private double YetAnotherDistancesMeasurement(Point pHere, Point pThere)
        {
            //conventional, all-points-considered Pythagorean theorem
            double DeltaX = pHere.x - pThere.x;
            double DeltaY = pHere.y - pThere.y;
            return Math.Sqrt((DeltaX * DeltaX) + (DeltaY * DeltaY));
        }
        /// <summary>
        /// The corner tolerance is 2 × the stored box's age. A box with age 0 therefore has a
        /// tolerance of 0 and can never pass the `&lt;` test; the height and width must each differ
        /// by less than 2.
        /// </summary>
        private bool CompareBoxes(CentroidBox newCB, CentroidBox existingCB)
        {
            if (YetAnotherDistancesMeasurement(newCB.TopLeft, existingCB.TopLeft) < GFWConstants.CLUSTER_DEBOUNCE_TOPLEFT_THRESHOLD * existingCB.age)
            {
                if (Math.Abs(newCB.Height - existingCB.Height) < GFWConstants.CLUSTER_DEBOUNCE_HEIGHT_THRESHOLD)
                {
                    if (Math.Abs(newCB.Width - existingCB.Width) < GFWConstants.CLUSTER_DEBOUNCE_WIDTH_THRESHOLD)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
