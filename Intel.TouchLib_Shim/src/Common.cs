using System;
using System.Text;
using System.Linq;

/// <summary>
/// The declarations in this file were taken from
/// DeviceObjects.h, TouchLibConstants.h, TouchLibStructs.h, TouchLibEnums.h
/// </summary>
namespace Intel.TouchLib_Shim
{
    /// <summary>
    /// Firmware/Hardware data processing vis-a-vis training data processing
    /// conversion ratios.
    /// </summary>
    public class TouchLibConstants
    {
        // Training | Framework data analytics time-space processing gemetry constants
        public const int TRAINING_CELL_WIDTH_IN_MM = 8; // New Panel edge cells have data values about triple interior cells
        public const int TRAINING_CELL_HEIGHT_IN_MM = 8; // New Panel edge cells have data values about triple interior cells
        public const int TRAINING_FRAME_RATE_HZ = 30; // New Panel 952 circa 2012 all produced 30Hz training data

        // Training | Framework data analytics conversion ratios
        public const double TRAINING_TO_RUNTIME_CELLINDEX_RATIO = 1.0;
        public const double TRAINING_TO_RUNTIME_CELLSIZE_RATIO = 1.0;
        /// <summary>
        /// Squared cell-size ratio for scaling area-based quantities.
        /// </summary>
        public const double TRAINING_TO_RUNTIME_CELLSIZE_RATIO_SQR = TRAINING_TO_RUNTIME_CELLSIZE_RATIO * TRAINING_TO_RUNTIME_CELLSIZE_RATIO;
        public const double TRAINING_TO_RUNTIME_FRAMERATE_RATIO = 1.0;

        // PacketProcessor ConsolidateCentroids_ Constants.
        public const double CD_THRESHOLD_NOISE = 9; // was 6 : Anything > N cell-value is > 14% of Mean[50] should be signal to interpolate | Longboard:9
        public const int CD_THRESHOLD_SMOOTHING = 15; // Filter Gain = this THRESHOLD * 4
        /// <summary>
        /// Multiplied by Cell2PanelRatio in CentroidData.tightenCentroidForShape to drop weak cells
        /// before shape and merge tests.
        /// </summary>
        public const double CD_SHAPE_CENTROID_NOISE_THRESHOLD = 14; // raise noise floor to this level to create shape planes.
        public const int CD_MEDIAN_SMOOTHING_FILTER_LEN = 3; // 3rd order odd number filter for external algorithm analysis

        // Noise Manager :: External Algorithm call frequencies
        public const int NM_DEFAULT_BLIP_SIZE_THRESHOLD = 2; // 2 cell size super fingernail tip blip, 3 is minimal robust touch area.
        public const int NM_DEFAULT_BLIP_MASS_THRESHOLD = 0;// 0 because height and length both implicitly inspect cell values
        // ClassificationItems
        public const double CI_BLIP_PEAK_THRESHOLD = 5;
        public const double CI_BLIP_COUNT_THRESHOLD = 1;
        public const int CI_BLOB_COUNT_THRESHOLD = 11;
        public const double CI_BLOB_MAJOR_THRESHOLD = 2.8; // 2.9 works for an 8 inch taper, but something bigger for others and scary to single palms.
        public const int CI_THUMB_COUNT_THRESHOLD = 7; // parabolic fit breaks at smaller values
        public const double CI_THUMB_MAJOR_THRESHOLD = 2; // tightest radius thumb
        public const float TRK_DYNAMIC_ID_TYPE_CLASSIFICATION_THRESHOLD = 0.1F;

        /// <summary>
        /// ulong, so comparisons against it need unsigned frame counters.
        /// </summary>
        public const ulong TRK_MISSEDFRAME_REMOVAL_THRESHOLD = 1;
        public const int TRK_DEFAULT_MAX_TRACKING_DISTANCE = 5; //in cell index
        public const double TRK_COMMAND_BIGLAMBDA_ANGLE_THRESHOLD = 60.0; /* was 30 : Zoom/Scroll and Command Signal threshold */
        public const int TRK_COMMAND_TOUCHPOINT_COUNT_LIMIT = 3; /* No Zoom/Scroll or Command beyond this point count limit */
        public const double TRK_COMMAND_FILLLEVEL = 0.75;                           /* Fill level count of PALM/GRAB */
        public const double TRK_COMMAND_BIGLAMBDA_THRESHOLD_UL = 10.0;              /* was 8 : UL Spike Threshold of Zoom/Scroll, Command Signal biglambda */
        /// <summary>
        /// Lower bound paired with the _UL value above; Zoom/Scroll and Command use the biglambda
        /// band between them.
        /// </summary>
        public const double TRK_COMMAND_BIGLAMBDA_THRESHOLD_LL = 3;				    /* LL of Zoom/Scroll, Command Signal biglambda, it must be placed before 3 by set*/
        public const double TRK_COMMAND_LITTLELAMBDA_THRESHOLD = 2.2;                 /* was 1.2 : close to the threshold of Zoom/Scroll, Command Signal littlebda */
        /// <summary>
        /// 0.033 s matches one frame at 30 Hz, agreeing with TRK_TOUCH_UP_DOWN_DEBOUNCE_FRAMES = 1;
        /// likewise 0.167 s is about 5 frames.
        /// </summary>
        public const double TRK_TOUCH_UP_DOWN_DEBOUNCE_SECS = 0.033;
        public const double TRK_MAX_DEBOUNCE_SECS = 0.167;
        public const int TRK_TOUCH_UP_DOWN_DEBOUNCE_FRAMES = 1;
        public const int TRK_MAX_DEBOUNCE_FRAMES = 5;
        public const float TRK_TOUCH_UP_DOWN_DEBOUNCE_DISTANCE_THRESHOLD = 1.0F; // 1 Cell index units for 2040

        public const float STB_DEFAULT_SENSITIVITY_VALUE = 2.0F;
        public const float STB_MILLIMETERS_PER_INCH = 25.4F;
        /// <summary>
        /// Used with STB_MILLIMETERS_PER_INCH for conversions between cell indices and physical
        /// distance.
        /// </summary>
        public const float STB_DEFAULT_INDEX_PER_INCH = 3.0F;

        public enum TouchPointMode
        {
            ACCURACY = 0,       // sets int ival = 0; bool bval = true; 
            SPEED = 1,          // sets int ival = 1; bool bval = false;
            UNKNOWN = 2,        // sets int ival = 2; bool bval = false;
        }

        public const int FB_PANEL_NOISE_CALIBRATION_COUNT_END = 60;
        public const int FB_ABNOXIOUS_SPIKE_LEVEL = 1500;
        public const double FB_BASELINE_EXPECTEDVALUE_ALPHA = 0.7; // orginally 0.5.  Latest tuned 20120112
        public const int FB_FRAME_DATA_SCALING_FACTOR = 10;

    }

    /// <summary>
    /// Hardware data processing vis-a-vis frameworkas global constants
    /// </summary>
    public class HardwareConstants
    {
        /// <summary>
        //  Maximum mm/taxel in all axes
        /// </summary>
        public const int CELL_HEIGHT_IN_MM = 8;
        public const int CELL_WIDTH_IN_MM = 8;
        public const int CELL_INTENSITY_VALUE_MAX = 50; // Implies Byte Encoding
        public const int CELL_INTENSITY_TRIGGER_VALUE = 14; // Was 12. Changed to 14 due to high level noise

        public const int PANEL_WIDTH_IN_CELLS = 38; // for TH1 0.345 panel /z1plus /z1_5
        public const int PANEL_HEIGHT_IN_CELLS = 24; // for TH1 0.345 panel /z1plus /z1_5

        public const int FRAMES_PER_SECOND = 30; // for TH1 0.345 panel /z1plus /z1_5
        public const int FRAMES_TRAILING_TOUCHUP = 90; // for TH1 0.345 panel /z1plus /z1_5

        /// <summary>
        /// Tolerance for double comparisons near zero, much larger than double.Epsilon.
        /// </summary>
        public const double EPSILON = 0.0000000001;

        public const int FIRMWARE_ENCODING_INTENSITY_THRESHOLD = 9;    // Was 12 changed to 9 for low noise panels
    }


    /// <summary>
    /// Lib enumerated Types
    /// </summary>

    public enum FingerEventTypes
    {
        // Order must match order in CBL file
        Singleton = 0,
        Pen,
        Grab,
        Cmd,
        Sweep,
        Smile,
        Palm,
        Hand,
        InCracks,
        Win7Gesture,
        Vanished,
        Unknown,
        Last,
        PathTracking,
    }

    /// <summary>
    /// Values are fixed explicitly; insert new shapes between NotOn and Last so that Last stays the
    /// count sentinel.
    /// </summary>
    public enum GestureShapeTypes
    {
        /* Used so as not use NoShape==0, and to keep the numbering of the rest of the shapes the same. */
        PanZoomCtrl = 0,
        Circle = 1,
        Rectangle = 2,
        Triangle = 3,
        Apple = 4,
        Question = 5,
        Smile = 6,
        X = 7,
        RightClickDown = 8,
        RightClickUp = 9,
        UserDefined = 10,	// Single State Gesture
        GestureHelp = 11,
        KeyBoard = 12,
        GeeBoard = 13,
        Unknown = 14,
        NotOn = 15,
        /** ADD NEW GESTURES BEFORE THIS COMMENT AND AFTER 'NotOn' */
        Last,
    }

    public enum GestureSubTypes
    {
        Reply, 		// Reply to sender of the email
        Forward,
        UserDefined,
        Circle,	 // Insert gesture will recognized as this subtype
        Square,
        Google,
        Enter,
        TwoDown,
        Recording,
        LowScore,
        Pen,	 	// Pen Event SubType
        Open,
        Closed,
        Singleton,
        Ended,
        Start,
        End,
        TickLeft,	// Left Multimedia Button
        TickRight,	// Right Multimedia Button
        TickUp,		// Up Multimedia Button
        TickDown,	// Down Multimedia Button
        RightClickUp,		// Up Multimedia Button
        RightClickDown,	// Down Multimedia Button

        // Generic types
        LeftClickUp,
        LeftClickDown,
        DoubleTap,
        TripleTap,
        SingleTap,
        ManyTap,
        Spouse,

        // For Grab and others, now we need Unknown type
        Unknown,

        // sub type used only for InitializeMessageHandlers() to avoid executing default behavior 
        NoneDebounced,
        Up,
        Down,
        Left,
        Right,
        Static,
        Long,

        /// <summary>
        /// Last is a count sentinel; members placed after it in any enum here fall outside ranges
        /// bounded by Last.
        /// </summary>
        Last,
    }

    public enum GestureEventTypes
    {
        Shape,
        Singleton,
        Pat,
        Grab,
        Sweep,
        Palm,
        Smile,
        CtrlAltDel,
        Idle,
        PathTracking,
        Invalid,
        Unknown,
        DISCRETE,
        GESTURE_EVENT_TYPE_POSE
    }

    public enum GestureRecognitionTypes
    {
        Geo,
        HMM,
        Blob,
    }

    public enum GestureReportStateTypes
    {
        Begin,
        Progress,
        End,
        Unknown,
    }

    public enum GestureStateTypes
    {
        Idle,
        Singleton,
        SingletonRightClick,
        PairWise,
        Palm,
        Tri,
        Quad,
        Penta,
        Grab,
        GrabEnd,
        Cmd,
        CmdTap,
        CmdEnd,
        Pen,
        PenEnd,
        Drag,
        Smile,
        Brush,
        Sweep,
        ForeGroundFired,	// Foreground fired of 1 raw input, no shape gesture
        Win7Filter,			// win7 filter fired { pan, double tap, zoom }
        Completed,			// Completed in reporting all shape gestures(1 sec/1 spouse) 

        Last,
        PathTracking
    }


    public enum GestureAnalysisStateTypes
    {
        Analyzing,
        Recording,
        Identified,
        Unknown,
        Abandoned,
        Idle
    }


    // Display constants
    /// <summary>
    /// Enum for Display Background Types.
    /// </summary>
    public enum DisplayBackGroundTypes 
    {
        raw = 0,
        contours,
        images,
        off
    }
    public enum DisplayBoxModeTypes 
    {
        centroid = 0,
        touchpoints,
        off
    }
    public enum DisplayTraceModeTypes 
    {
        history = 0,
        instantaneous,
        off
    }
    public enum DisplayStateModeTypes 
    {
        instantaneous = 0, 
        statemachine,
        off
    }

    /// <summary>
    /// Report IDs partition: 0 is reserved for the foreground touch, region-of-interest IDs start
    /// at 1.
    /// </summary>
    public enum ReportIDPartition 
    {
        UniqueForeGroundID = 0x0,
        ROIStartID = 0x1,
    };
    /// <summary>
    /// Internal Classification Enum
    /// </summary>
    public enum DTClassTypes
    {
        Win7Pair, Win7Pinched, Win7Singleton,
        TwoFingerPinch2ZoomRight, TwoFingerPinch2ZoomLeft,
        HandTightRight, HandTightLeft,
        HandRelaxedRight, HandRelaxedLeft,
        HandSplayedRight, HandSplayedLeft,
        GrabOpenRight, GrabOpenLeft,
        GrabClosedRight, GrabClosedLeft,
        GrabPinchedRight, GrabPinchedLeft,
        FingerTipsRelaxedRight, FingerTipsRelaxedLeft,
        FingerTipInRowRight, FingerTipInRowLeft,
        EdgeStraightRight, EdgeStraightLeft,
        EdgeRelaxedRight, EdgeRelaxedLeft,
        ThumbAndPadRight, ThumbAndPadLeft,
        PalmHeelRight, PalmHeelLeft,
        CmdNot,
        FourSome,
        HoleInData,
        PadUnknown,
        FingersPat,
        PalmDouble,

        /* Noisy classes */
        CmdNotLeft,
        CmdNotRight,
        SweepNotLeft,
        SweepNotRight,
        LightPalmLeft,
        LightPalmRight,


        Unknown,
    }

}
