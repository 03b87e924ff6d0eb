/*
 * Tracks one gesture across frames as a report that holds a center, a KingPin location, a box
 * around the touch and the gesture it is judged to be. Each location and box exists as both a
 * Current and an Original copy. Every constructor fills both copies from the same input and sets
 * the state to Begin. Each Update sets the state to Progress, records the frame count and changes
 * only the Current descriptors or the gesture analysis, so Original keeps the starting values. The
 * nested descriptors work out deltas by comparing new input with what they last stored, so each
 * value is the change since the previous Update, not since creation.
 */
using System;

namespace Intel.TouchLib_Shim
{
    public class GestureReport
    {
        public uint reportID;
        /// <summary>
        /// Stored as a long, but the constructors and Update methods take an int, and Clone passes
        /// it through an (int) cast before restoring the full value.
        /// </summary>
        public long frameCount;
        public long timeStamp;

        /// <summary>
        /// Every constructor sets this to Begin and every Update sets it to Progress; Clone copies
        /// whatever value it holds.
        /// </summary>
        public GestureReportStateTypes ReportState;

        /// <summary>
        /// Current and Original are built as two separate instances from the same input, so
        /// updating Current in place never moves Original.
        /// </summary>
        public LocationDescriptor CenterCurrent, CenterOriginal;
        public LocationDescriptor KingPinCurrent, KingPinOriginal;
        public BoxDescriptor BoundingBoxCurrent, BoundingBoxOriginal;
        public GestureDescriptor GestureAnalysis;

        /// <summary>
        /// fieldsValid is false only after the parameterless constructor. In that case delta and
        /// location are null, so Update() would throw.
        /// </summary>
        public class LocationDescriptor
        {
            public bool fieldsValid;
            /// <summary>
            /// Update writes into this object's x and y rather than replacing it, so the object has
            /// to exist beforehand; both argument-taking constructors create it as (0,0,0).
            /// </summary>
            public TouchPoint delta;
            public double deltaTheta;
            public double major;
            public double minor;
            public TouchPoint location;
            public double theta;

            public LocationDescriptor()
            {
                fieldsValid = false;
            }

            /// <summary>
            /// A single point has no extent or direction, so major, minor and both angles start at
            /// 0; location is a clone, so later changes to the caller's point do not move it.
            /// </summary>
            public LocationDescriptor(TouchPoint original)
            {
                fieldsValid = true;
                delta = new TouchPoint(0, 0, 0);
                deltaTheta = 0;
                major = 0;
                minor = 0;
                location = original.Clone();
                theta = 0;
            }

            /// <summary>
            /// Orientation and size come from the box: theta from BigLambdaVectorAngle, major from
            /// BigLambda and minor from LittleLambda.
            /// </summary>
            public LocationDescriptor(BoundingBox bb)
            {
                fieldsValid = true;
                location = bb.Center.Clone();
                delta = new TouchPoint(0, 0, 0);
                theta = bb.BigLambdaVectorAngle;
                deltaTheta = 0;
                major = bb.BigLambda;
                minor = bb.LittleLambda;
            }

            /// <summary>
            /// For example, a location of (5,5) followed by tp at (8,1) gives delta (3,-4). Both
            /// angles are reset to 0, and major, minor and delta.z are left as they were.
            /// </summary>
            public void Update(TouchPoint tp)
            {
                fieldsValid = true;
                delta.x = tp.x - location.x;
                delta.y = tp.y - location.y;
                deltaTheta = 0;
                theta = 0;
                location = tp.Clone();
            }

            /// <summary>
            /// Gives the offset from the previous location to bb.Center; for example, a center
            /// moving from (10,4) to (13,4) gives delta (3,0). Major and minor keep the values they
            /// had at construction.
            /// </summary>
            public void Update(BoundingBox bb)
            {
                fieldsValid = true;
                delta.x = bb.Center.x - location.x;
                delta.y = bb.Center.y - location.y;
                // deltaTheta is taken against the old theta before it is overwritten two lines
                // below, so this order matters; for example, an angle going from 30 to 45 gives
                // 15.
                deltaTheta = bb.BigLambdaVectorAngle - theta;
                location = bb.Center.Clone();
                theta = bb.BigLambdaVectorAngle;
            }

            /// <summary>
            /// Starts from the parameterless constructor and then overwrites every field, including
            /// fieldsValid. The null checks let an invalid descriptor be cloned without error.
            /// </summary>
            public LocationDescriptor Clone()
            {
                LocationDescriptor temp = new LocationDescriptor();
                temp.delta = (this.delta == null) ? null : this.delta.Clone();
                temp.deltaTheta = this.deltaTheta;
                temp.fieldsValid = this.fieldsValid;
                temp.location = (this.location == null) ? null : this.location.Clone();
                temp.major = this.major;
                temp.minor = this.minor;
                temp.theta = this.theta;
                return temp;
            }
        }

        public class BoxDescriptor
        {
            public bool fieldsValid;
            public TouchPoint size;
            /// <summary>
            /// deltaSize and size are changed in place by Update, so any outside reference to these
            /// objects sees each new value.
            /// </summary>
            public TouchPoint deltaSize;
            public TouchPoint upperLeft;
            public TouchPoint bottomRight;

            public BoxDescriptor()
            {
                fieldsValid = false;
            }

            /// <summary>
            /// Size is computed as BR minus UL with no +1, so UL (2,3) and BR (7,5) give size
            /// (5,2).
            /// </summary>
            public BoxDescriptor(TouchPoint UL, TouchPoint BR)
            {
                fieldsValid = true;
                size = new TouchPoint(BR.x - UL.x, BR.y - UL.y, 0);
                deltaSize = new TouchPoint(0, 0, 0);
                upperLeft = UL.Clone();
                bottomRight = BR.Clone();
            }

            /// <summary>
            /// deltaSize is the change in size since the last update or construction, for example
            /// from (5,2) to (6,2) it is (1,0).
            /// </summary>
            public void Update(TouchPoint UL, TouchPoint BR)
            {
                fieldsValid = true;
                // The new size goes into a temporary first, so the old size is still available to
                // compute deltaSize before it is overwritten in place.
                TouchPoint tempSize = new TouchPoint(BR.x - UL.x, BR.y - UL.y, 0);
                deltaSize.x = tempSize.x - size.x;
                deltaSize.y = tempSize.y - size.y;
                size.x = tempSize.x;
                size.y = tempSize.y;
                upperLeft = UL.Clone();
                bottomRight = BR.Clone();
            }

            /// <summary>
            /// Each of the four points is copied with its own Clone, so the copy shares no
            /// TouchPoint with this box.
            /// </summary>
            public BoxDescriptor Clone()
            {
                BoxDescriptor temp = new BoxDescriptor();
                temp.bottomRight = this.bottomRight.Clone();
                temp.deltaSize = this.deltaSize.Clone();
                temp.fieldsValid = this.fieldsValid;
                temp.size = this.size.Clone();
                temp.upperLeft = this.upperLeft.Clone();
                return temp;
            }
        }

        public class GestureDescriptor
        {
            public bool fieldsValid;
            /// <summary>
            /// These are the fields that the report's gesture Update changes; name and
            /// gestureSubType keep their constructor values.
            /// </summary>
            public GestureAnalysisStateTypes analysisState;
            public String name;
            public double confidence;
            public GestureEventTypes gesture;
            public GestureSubTypes gestureSubType;

            public GestureDescriptor()
            {
                fieldsValid = false;
            }

            /// <summary>
            /// The check is strictly above 0.9, so a confidence of exactly 0.9 is not counted as
            /// good.
            /// </summary>
            public bool ConfidenceGood()
            {
                return (confidence > 0.9);
            }

            /// <summary>
            /// name is the enum name of gestureType, and gestureSubType starts as Unknown; nothing
            /// in this class changes the subtype afterwards.
            /// </summary>
            public GestureDescriptor(GestureEventTypes gestureType, GestureAnalysisStateTypes state, double conf)
            {
                fieldsValid = true;
                analysisState = state;
                name = gestureType.ToString();
                confidence = conf;
                gesture = gestureType;
                gestureSubType = GestureSubTypes.Unknown;
            }

            public GestureDescriptor Clone()
            {
                GestureDescriptor temp = new GestureDescriptor();
                temp.analysisState = this.analysisState;
                temp.confidence = this.confidence;
                temp.fieldsValid = this.fieldsValid;
                temp.gesture = this.gesture;
                temp.gestureSubType = this.gestureSubType;
                temp.name = this.name;
                return temp;
            }
        }

        /// <summary>
        /// Center and KingPin each feed both a Current and an Original descriptor with zero deltas
        /// and angles, and the box uses the two given corners.
        /// </summary>
        public GestureReport(uint ID, int FrameCount, TouchPoint Center, TouchPoint KingPin, TouchPoint UpperLeft, TouchPoint BottomRight, GestureEventTypes GestureType, GestureAnalysisStateTypes GestureState, double conf)
        {
            reportID = ID;
            frameCount = FrameCount;
            ReportState = GestureReportStateTypes.Begin;
            CenterCurrent = new LocationDescriptor(Center);
            CenterOriginal = new LocationDescriptor(Center);
            KingPinCurrent = new LocationDescriptor(KingPin);
            KingPinOriginal = new LocationDescriptor(KingPin);
            BoundingBoxCurrent = new BoxDescriptor(UpperLeft, BottomRight);
            BoundingBoxOriginal = new BoxDescriptor(UpperLeft, BottomRight);
            GestureAnalysis = new GestureDescriptor(GestureType, GestureState, conf);
        }
        /// <summary>
        /// The bounding boxes stay null, and so do they in a Clone() of a report built this way.
        /// </summary>
        public GestureReport(uint ID, int FrameCount, GestureEventTypes GestureType, GestureAnalysisStateTypes GestureState, double conf)
        {
            reportID = ID;
            frameCount = FrameCount;
            ReportState = GestureReportStateTypes.Begin;
            CenterCurrent = new LocationDescriptor();
            CenterOriginal = new LocationDescriptor();
            KingPinCurrent = new LocationDescriptor();
            KingPinOriginal = new LocationDescriptor();
            GestureAnalysis = new GestureDescriptor(GestureType, GestureState, conf);
        }
        /// <summary>
        /// All four location descriptors come from the same bb, so KingPin starts equal to Center,
        /// with major and minor taken from the box's lambdas.
        /// </summary>
        public GestureReport(uint ID, int FrameCount, BoundingBox bb, GestureEventTypes GestureType, GestureAnalysisStateTypes GestureState, double conf)
        {
            reportID = ID;
            frameCount = FrameCount;
            ReportState = GestureReportStateTypes.Begin;
            CenterCurrent = new LocationDescriptor(bb);
            CenterOriginal = new LocationDescriptor(bb);
            KingPinCurrent = new LocationDescriptor(bb);
            KingPinOriginal = new LocationDescriptor(bb);
            BoundingBoxCurrent = new BoxDescriptor(bb.TopLeft, bb.BottomRight);
            BoundingBoxOriginal = new BoxDescriptor(bb.TopLeft, bb.BottomRight);
            GestureAnalysis = new GestureDescriptor(GestureType, GestureState, conf);
        }
        /// <summary>
        /// Only the Current descriptors change here; the Original descriptors keep the values from
        /// when the report was created.
        /// </summary>
        public void Update(int FrameCount, TouchPoint Center, TouchPoint KingPin, TouchPoint UpperLeft, TouchPoint BottomRight)
        {
            ReportState = GestureReportStateTypes.Progress;
            frameCount = FrameCount;
            CenterCurrent.Update(Center);
            KingPinCurrent.Update(KingPin);
            BoundingBoxCurrent.Update(UpperLeft, BottomRight);
        }
        /// <summary>
        /// KingPinCurrent gets the same box update as CenterCurrent, so for reports built from a
        /// BoundingBox the two stay equal.
        /// </summary>
        public void Update(int FrameCount, BoundingBox bb)
        {
            ReportState = GestureReportStateTypes.Progress;
            frameCount = FrameCount;
            CenterCurrent.Update(bb);
            KingPinCurrent.Update(bb);
            BoundingBoxCurrent.Update(bb.TopLeft, bb.BottomRight);
        }
        /// <summary>
        /// The name field is not updated, so it still shows the gesture type given at construction.
        /// </summary>
        public void Update(int FrameCount, GestureEventTypes GestureType, GestureAnalysisStateTypes GestureState, double confidence)
        {
            ReportState = GestureReportStateTypes.Progress;
            frameCount = FrameCount;
            GestureAnalysis.gesture = GestureType;
            GestureAnalysis.analysisState = GestureState;
            GestureAnalysis.confidence = confidence;
        }
        /// <summary>
        /// Builds the copy through the constructor without points, which makes placeholder location
        /// descriptors and a fresh analysis. The lines that follow then replace each of these with
        /// clones of this report's values.
        /// </summary>
        public GestureReport Clone()
        {
            GestureReport tempGR = new GestureReport(this.reportID, (int)this.frameCount, this.GestureAnalysis.gesture, this.GestureAnalysis.analysisState, this.GestureAnalysis.confidence);
            // Restores the full long value, because the constructor only received the (int) cast
            // of it.
            tempGR.frameCount = this.frameCount;
            tempGR.reportID = this.reportID;
            tempGR.ReportState = this.ReportState;
            // Reports built without points or a box have null bounding boxes, so these are copied
            // only when present.
            tempGR.BoundingBoxCurrent = (this.BoundingBoxCurrent == null) ? null : this.BoundingBoxCurrent.Clone();
            tempGR.BoundingBoxOriginal = (this.BoundingBoxOriginal == null) ? null : this.BoundingBoxOriginal.Clone();
            tempGR.CenterCurrent = this.CenterCurrent.Clone();
            tempGR.CenterOriginal = this.CenterOriginal.Clone();
            tempGR.KingPinCurrent = this.KingPinCurrent.Clone();
            tempGR.KingPinOriginal = this.KingPinOriginal.Clone();
            // The cloned analysis keeps this report's name string, replacing the one the
            // constructor rebuilt from the current gesture.
            tempGR.GestureAnalysis = this.GestureAnalysis.Clone();
            return tempGR;
        }
    }
}
