/*
 * Models touch contacts and their histories. TouchPoint holds one contact's position, intensity,
 * id, optional centroid and classification tags. TrackedTouchPoints keeps clones of successive
 * points for one contact, along with its first, latest and extrapolated next position, an angle
 * and a path length. TouchPointList groups one frame's points under a timestamp and finds or
 * removes them by id. TrackedTouchPoints copies every point it receives, but TouchPointList.Add
 * keeps the caller's instance, and only its Clone makes independent copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Intel.TouchLib_Shim
{
    /// <summary>
    /// One contact sample with public, mutable fields; TrackedTouchPoints rewrites id on its own
    /// copies, so share an instance only where edits should show in both holders.
    /// </summary>
    public class TouchPoint
    {
        public float x;
        public float y;

        public int id;
        public int intensity;

        public int seenWith;

        public CentroidData centroid;

        public ShapeTypes shapeType;
        public IDType idType;
        public ProximityTypes proximityType;

        /// <summary>
        /// Computed on every read from the centroid's size; a point without a centroid has area 0.
        /// </summary>
        public int area { get { return (centroid == null) ? 0 : centroid.size(); } }



        /// <summary>
        /// The shorter constructors delegate down to the seven-argument one, filling id 0, no
        /// centroid and Unknown proximity and shape.
        /// </summary>
        public TouchPoint(float x, float y)
            : this(x, y, 0)
        {

        }

        public TouchPoint(float x, float y, int intensity)
            : this(x, y, intensity, 0, null, ProximityTypes.Unknown, ShapeTypes.Unknown)
        {

        }

        public TouchPoint(float x, float y, int intensity, int id)
            : this(x, y, intensity, id, null, ProximityTypes.Unknown, ShapeTypes.Unknown)
        {

        }

        /// <summary>
        /// Keeps the caller's centroid object itself, so later edits to it show in this point; the
        /// five-argument overload below clones it instead.
        /// </summary>
        public TouchPoint(float x, float y, int intensity, CentroidData centroid)
            : this(x, y, intensity, 0, centroid, ProximityTypes.Unknown, ShapeTypes.Unknown)
        {

        }

        public TouchPoint(float x, float y, int intensity, int id, CentroidData centroid)
            : this(x, y, intensity, id, (centroid == null) ? null : centroid.Clone(), ProximityTypes.Unknown, ShapeTypes.Unknown)
        {

        }
        /// <summary>
        /// Every construction path except the nine-argument constructor ends here, which sets
        /// idType to Static and seenWith to 0.
        /// </summary>
        public TouchPoint(float x, float y, int intensity, int id, CentroidData centroid, ProximityTypes prox, ShapeTypes shape)
        {
            this.x = x;
            this.y = y;
            this.intensity = intensity;
            this.id = id;
            this.centroid = centroid;

            this.proximityType = prox;
            this.shapeType = shape;

            idType = IDType.Static;
            seenWith = 0;
        }

        /// <summary>
        /// Used by Clone so idType and seenWith survive copying; the centroid is stored exactly as
        /// passed, so Clone hands it an already cloned one.
        /// </summary>
        public TouchPoint(float x, float y, int intensity, int id, CentroidData centroid,
            ProximityTypes prox, ShapeTypes shape, IDType idType, int seenWith)
        {
            this.x = x;
            this.y = y;
            this.intensity = intensity;
            this.id = id;
            this.centroid = centroid;
            this.proximityType = prox;
            this.shapeType = shape;
            this.idType = idType;

            this.seenWith = seenWith;
        }



        /// <summary>
        /// Plain Euclidean distance in x and y, ignoring intensity; (0,0) to (3,4) gives 5.
        /// </summary>
        public double distance(TouchPoint other)
        {
            double dx = this.x - other.x;
            double dy = this.y - other.y;

            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Deep copy: the centroid is cloned as well, so either copy can be changed without
        /// touching the other.
        /// </summary>
        public TouchPoint Clone()
        {
            return new TouchPoint(x, y, intensity, id, (centroid == null) ? null : centroid.Clone(), proximityType, shapeType, idType, seenWith);
        }

        public enum IDType
        {
            Static,
            Dynamic
        };

        public enum ProximityTypes
        {
            BornNearBlob,
            SeenNearBlob,
            BornIsolated,
            SeenIsolated,
            SeenNearTouch,
            SeenNearThumb,
            Unknown
        }

        public enum ShapeTypes
        {
            Touch,
            Blob,
            Blip,
            Thumb,
            Unknown
        }
    }

    /// <summary>
    /// History of one tracked contact. Update appends a clone and replaces the current point, then
    /// recomputes prediction, slope and length in that order: prediction reads the list including
    /// the new point, and slope reads the current point just set.
    /// </summary>
    public class TrackedTouchPoints : IEnumerable<TouchPoint>
    {
        protected List<TouchPoint> TouchPointsList = new List<TouchPoint>();
        private ulong mAge;
        private TouchPoint mPredicted;
        private TouchPoint mCurrent;
        private TouchPoint mInitial;
        private double mSlope;
        private int mID;
        private double mHeading;
        private double mSpeed;
        private double mLength;
        /// <summary>
        /// Step between the two newest points; only CalcPredicted writes these, and only when at
        /// least two points are stored.
        /// </summary>
        private float mDeltaX, mDeltaY;

        public TrackedTouchPoints()
        {
            Clear();
        }

        /// <summary>
        /// Seeds the history with a clone of the first point; initial, current and predicted are
        /// separate copies renumbered to initialID, while the list entry keeps the point's own id.
        /// </summary>
        public TrackedTouchPoints(TouchPoint initialPoint, int initialID)
        {
            Clear();
            ID = initialID;

            TouchPointsList.Add(initialPoint.Clone());

            mInitial = initialPoint.Clone();
            mInitial.id = initialID;

            mCurrent = initialPoint.Clone();
            if (mCurrent.centroid != null)
            {
                mCurrent.centroid = initialPoint.centroid.Clone();
            }
            mCurrent.id = initialID;

            mPredicted = initialPoint.Clone();
            mPredicted.id = initialID;
            if (mPredicted.centroid != null)
            {
                mPredicted.centroid = initialPoint.centroid.Clone();
            }
            mDeltaX = 0;
            mDeltaY = 0;
        }

        /// <summary>
        /// Nothing in this class advances Age; Clear resets it to 0 and callers set it.
        /// </summary>
        public ulong Age
        {
            get { return mAge; }
            set { mAge = value; }
        }



        /// <summary>
        /// Spread of the history: the mean distance of the stored points from their average
        /// position. Points (0,0) and (4,0) average to (2,0), giving 2.
        /// </summary>
        public double SigmaDistance()
        {
            TouchPoint CPosition = new TouchPoint(0, 0, 0);
            double sumDistance = 0.0;
            foreach (TouchPoint tpt in TouchPointsList)
            {
                CPosition.x += tpt.x;
                CPosition.y += tpt.y;
                CPosition.intensity += tpt.intensity;
            }
            CPosition.x /= TouchPointsList.Count();
            CPosition.y /= TouchPointsList.Count();
            if (TouchPointsList.Count() > 0)
                CPosition.intensity /= TouchPointsList.Count();

            foreach (TouchPoint tpt in TouchPointsList)
            {
                sumDistance += CPosition.distance(tpt);
            }

            sumDistance /= TouchPointsList.Count();

            return sumDistance;
        }
        /// <summary>
        /// Average position and intensity of the stored points; an empty history gives (0,0) with
        /// intensity 0. Intensity uses integer division, so 3 and 4 average to 3.
        /// </summary>
        public TouchPoint CentralPosition()
        {
            TouchPoint CPosition = new TouchPoint(0, 0, 0);

            if (TouchPointsList.Count() == 0)
                return CPosition;

            foreach (TouchPoint tpt in TouchPointsList)
            {
                CPosition.x += tpt.x;
                CPosition.y += tpt.y;
                CPosition.intensity += tpt.intensity;
            }

            CPosition.x /= TouchPointsList.Count();
            CPosition.y /= TouchPointsList.Count();
            CPosition.intensity /= TouchPointsList.Count();

            return CPosition.Clone();
        }

        /// <summary>
        /// These return the stored objects, not copies, so a caller editing them changes the
        /// tracker's state.
        /// </summary>
        public TouchPoint InitialPosition { get { return mInitial; } }
        public TouchPoint CurrentPosition { get { return mCurrent; } }
        public TouchPoint PredictedPosition
        {
            get { return mPredicted; }
            set { mPredicted = value; }
        }

        public double Slope
        {
            get { return mSlope; }
            set { mSlope = value; }
        }
        public double Heading 
        { 
            get{ return mHeading; } 
            set { mHeading = value; } 
        }
        public double Speed 
        { 
            get { return mSpeed; }
            set { mSpeed = value;} 
        }
        public double Length
        {
            get { return mLength; }
        }
        /// <summary>
        /// CalcPredicted stamps this ID on its result; Update then overwrites the predicted id with
        /// the new point's id.
        /// </summary>
        public int ID 
        { 
            get { return mID; }
            set { mID = value; } 
        }
        public int Count { get { return TouchPointsList.Count; } }
        public double DeltaX { get { return mDeltaX; } }
        public double DeltaY { get { return mDeltaY; } }

        /// <summary>
        /// Indexes the history in arrival order, 0 being the first point.
        /// </summary>
        public TouchPoint this[int i]
        {
            get { return TouchPointsList[i]; }

        }

        /// <summary>
        /// Call once per frame for this contact; the list grows by one clone per call and is only
        /// emptied by Clear.
        /// </summary>
        public void Update(TouchPoint newPoint)
        {
            TouchPointsList.Add(newPoint.Clone());
            mCurrent = newPoint.Clone();
            if( newPoint.centroid != null ) {
                mCurrent.centroid = newPoint.centroid.Clone();
            }
            else {
                mCurrent.centroid = null;
            }
            mCurrent.id = newPoint.id;

            mPredicted = CalcPredicted();
            mPredicted.id = newPoint.id;

            mSlope = CalcSlope();
            mLength = CalcLength();
        }
        /// <summary>
        /// Recomputes the prediction from the stored history without adding a point, so the result
        /// keeps the tracker's ID rather than the newest point's id.
        /// </summary>
        public void PredictionUpdate(long TimeStamp)
        {
            mPredicted = CalcPredicted();

        }
        /// <summary>
        /// Returns the tracker to an empty state with origin points, null centroids, ID 0 and
        /// zeroed derived values.
        /// </summary>
        public void Clear()
        {
            TouchPointsList.Clear();
            mAge = 0;
            mCurrent = new TouchPoint(0, 0, 0);
            mCurrent.centroid = null;
            mInitial = new TouchPoint(0, 0, 0);
            mInitial.centroid = null;
            mPredicted = new TouchPoint(0, 0, 0);
            mPredicted.centroid = null;
            mSlope = 0.0;
            mLength = 0.0;
            mID = 0;
            mSpeed = 0.0;
            mHeading = 0.0;
        }

        System.Collections.Generic.IEnumerator<TouchPoint> IEnumerable<TouchPoint>.GetEnumerator()
        {
            return TouchPointsList.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return TouchPointsList.GetEnumerator();
        }

        #region PRIVATE
        //calculate the slope between the first and last points
        private double CalcSlope()
        {
            // Angle in degrees from the initial to the current point, shifted by 180 so it lies in
            // (0, 360]: a move along +x gives 180, along +y 270, along -x 360.
            return (180.0 / Math.PI) * (Math.PI + Math.Atan2(mCurrent.y - mInitial.y, mCurrent.x - mInitial.x));
        }

        /// <summary>
        /// Sums segment lengths along the history, skipping any segment with an end of intensity 0.
        /// The first entry only starts the walk from mInitial, so the second entry is measured from
        /// the initial point. With intensities 5,5,0,5 at (0,0),(3,4),(3,4),(6,8) the length is 5 +
        /// 0 + 0 = 5.
        /// </summary>
        private double CalcLength()
        {
            double lLength = 0.0;
            bool needFirst = true;

            TouchPoint rTouchPtMinusOne = mInitial;

            foreach (TouchPoint rTouchPt in TouchPointsList)
            {
                if (needFirst)
                {
                    rTouchPtMinusOne = mInitial;
                    needFirst = false;
                }
                else
                {

                    if ((rTouchPt.intensity != 0) && (rTouchPtMinusOne.intensity != 0))
                    {
                        lLength += rTouchPt.distance(rTouchPtMinusOne);
                    }
                    rTouchPtMinusOne = rTouchPt;
                }
            }



            return lLength;
        }

        private TouchPoint CalcHeading()
        {
            return new TouchPoint(0, 0, 0);
        }

        private double CalcSpeed()
        {
            return 0.0;
        }

        /// <summary>
        /// Extrapolates 0.9 of the last step past the newest point: after (10,10) then (14,7) the
        /// step is (4,-3) and the prediction (17.6,4.3). One point gives a copy of it; none gives
        /// the origin.
        /// </summary>
        private TouchPoint CalcPredicted()
        {
            if (TouchPointsList.Count == 0)
            {
                return new TouchPoint(0, 0, 0);
            }
            else if (TouchPointsList.Count == 1)
            {
                return TouchPointsList[0].Clone();
            }
            else
            {
                int last_index = TouchPointsList.Count - 1;
                float alpha = 0.9f;
                mDeltaX = (TouchPointsList[last_index].x - TouchPointsList[last_index - 1].x);
                mDeltaY = (TouchPointsList[last_index].y - TouchPointsList[last_index - 1].y);
                float xp = TouchPointsList[last_index].x + alpha * mDeltaX;
                float yp = TouchPointsList[last_index].y + alpha * mDeltaY;

                // Keeps predictions non-negative: x 2 with step -5 would give -2.5 and becomes 0.
                xp = (xp < 0) ? 0 : xp;
                yp = (yp < 0) ? 0 : yp;

                // The prediction carries no centroid, takes the newest point's intensity, and is
                // stamped with the tracker's ID.
                return new TouchPoint(xp, yp, TouchPointsList[last_index].intensity, ID);
            }
        }

        #endregion PRIVATE

    }

    /// <summary>
    /// Points of one frame with a timestamp. Add neither copies nor checks for duplicate ids, so
    /// two points may share an id.
    /// </summary>
    public class TouchPointList : IEnumerable<TouchPoint>
    {
        #region Properties


        protected List<TouchPoint> tps = new List<TouchPoint>();

        private int lookAheadCount;
        /// <summary>
        /// Only stored here and carried over by Clone.
        /// </summary>
        public int LookAheadCount
        {
            get
            {
                return lookAheadCount;
            }
            set
            {
                lookAheadCount = value;
            }
        }


        #endregion Properties

        #region Overrides Of Hit

        protected long timestamp;
        public long Timestamp
        {
            get { return timestamp; }
        }
        public void SetTimestamp(long lNewTS)
        {
            timestamp = lNewTS;
        }

        #endregion

        #region Constructor
        public TouchPointList(long timestamp)
        {
            this.timestamp = timestamp;
            this.lookAheadCount = 0;
        }
        #endregion Constructor

        public int Count
        {
            get { return tps.Count; }
        }

        public void Add(TouchPoint item)
        {
            tps.Add(item);
        }

        public void Remove(TouchPoint item)
        {
            tps.Remove(item);
        }

        /// <summary>
        /// Scans the whole list and removes only the last point with this id; earlier duplicates
        /// stay. An unknown id changes nothing.
        /// </summary>
        public void RemoveID(int id)
        {
            TouchPoint killme = null;
            foreach (TouchPoint tp in tps)
            {
                if (tp.id == id)
                {
                    killme = tp;
                }
            }

            if (killme != null)
            {
                tps.Remove(killme);
            }


        }

        public bool ContainsID(int id)
        {
            foreach (TouchPoint tp in tps)
            {
                if (id == tp.id)
                {
                    return true;
                }
            }
            return false;
        }

        //returns index of point found, if not return -1;
        public int GetIndexFromID(int id)
        {

            // Returns the first match's index, whereas RemoveID acts on the last match.
            int found = 0;
            foreach (TouchPoint tp in tps)
            {
                if (id == tp.id)
                {
                    return found;
                }
                found++;
            }
            return -1;

        }

        public TouchPoint this[int i]
        {
            get
            {
                return tps[i];
            }
        }


        public void Clear()
        {
            tps.Clear();
        }


        /// <summary>
        /// Deep copy: each point is cloned, and timestamp and LookAheadCount are carried over.
        /// </summary>
        public TouchPointList Clone()
        {
            TouchPointList c = new TouchPointList(this.timestamp);
            c.LookAheadCount = this.LookAheadCount;

            foreach (TouchPoint p in this.tps)
            {
                c.Add(p.Clone());
            }

            return c;
        }


        #region IEnumerable<TouchPoint> Members

        IEnumerator<TouchPoint> IEnumerable<TouchPoint>.GetEnumerator()
        {
            return tps.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return tps.GetEnumerator();
        }

        #endregion


    }
}
