namespace Intel.TouchLib_Shim
{
    /// <summary>
    /// Tuning constants for tracking, debouncing and tap detection; the values are in frames, cells
    /// or millimetres as each name states.
    /// </summary>
    public class GFWConstants
    {
        //TrackedPoints Computation
        public const int GEO_POINT_COUNT = 10;
        //TrackedPoints Computation
        public const double GEO_POINT_SIGMA = 2.0;

        //TrackedPoints Computation
        public const double GEO_CONFIDENCE_THRESHOLD = 0.9;
        
        //TrackedPoints Computation
        public const int TRACKEDPOINTSLIST_MISSEDFRAME_REMOVAL_THRESHOLD = 2;
        
        //Box Convergence
        public const int BOX_EDGE_INCLUSION_ZONE = 5;
        
        //Box Convergence
        public const int BOX_VALUE_INCLUSION_THRESHOLD = 10;
        
        //Points Computation
        public const int INTERNAL_TOUCHPOINT_SCALE_FACTOR_DEFAULT = 1;
        
        //OCV Command Smoothing
        public const int CMD_SMOOTHING_KERNAL_SIZE = 3;
        
        //OCV Command Smoothing for detecting if fingers have been off the surface long enough to re-trigger a new TAP. As long as a TouchPointList has this many missed frames, it can trigger another TAP.
        public const int TAP_OFF_END_LIMIT = 9;
        
        /// <summary>
        /// Like TAP_OFF_END_LIMIT, this counts frames, here for the on side of a tap.
        /// </summary>
        public const int TAP_ON_END_LIMIT = 9;
        /// <summary>
        /// This is the initial dwell limit for a tap.
        /// </summary>
        public const int TAP_INITIAL_DWELL = 60;
        public const double TAP_POINT_SIGMA = 0.5;
        
        public const int POINTER_BOUNDING_BOX_Y = 3;
        public const int POINTER_BOUNDING_BOX_X = 7;
        public const int DEBOUNCE_THRESHOLD = 2;
        public const int DEBOUNCE_TOZERO_THRESHOLD = 1;
        
        //conversion for training din cell area to runtime din cell area. 
        public const int TRAINING_CELL_WIDTH_IN_MM = 8;
        public const int TRAINING_CELL_HEIGHT_IN_MM = 8;
        /// <summary>
        /// Both ratios are 1.0, so the training and runtime cell indexes match until these change;
        /// keep the two as reciprocals.
        /// </summary>
        public const double TRAINING_TO_RUNTIME_CELLINDEX_RATIO = 1.0;
        public const double RUNTIME_TO_TRAINING_CELLINDEX_RATIO = 1.0;
        //This line affects (among other places) the chance a finger willl be labeled a "seedless blob". It determines the threshold
        //  distance at which hotspots will combine together into a blob's data to fully define the blob.
        public const double CLUSTER2CLUSTER_THRESHOLD = 15;
        //An old blob finished debouncing based on how long ago it happened, and for how many frames. This is the slide that lets you 
        //  decide how much time is too much.
        public const int TOO_OLD_TO_DEBOUNCE = 2;
        /// <summary>
        /// With TOO_OLD_TO_DEBOUNCE, this caps debouncing at two frames.
        /// </summary>
        public const int DEBOUNCED_FRAME_COUNT = 2;
        public const int DEBOUNCE_SUBTYPE_THRESHOLD = 2;
        public const float CLUSTER_DEBOUNCE_TOPLEFT_THRESHOLD = 2.0f;
        public const float CLUSTER_DEBOUNCE_HEIGHT_THRESHOLD = 2.0f;
        public const float CLUSTER_DEBOUNCE_WIDTH_THRESHOLD = 2.0f;
        
        public const double DEFORMATION_MIN_THRESHOLD = 3;

        /// <summary>
        /// The edge zone is one cell wide at each border.
        /// </summary>
        public const int EDGE_EXCLUSION_ZONE = 1;
    }
}
