/*
 * Plain data holder for one touch panel's settings; every field starts at zero, false or null. The
 * DEFAULT_ constants alongside give a default panel size, sensitivity threshold and stability.
 */
namespace Intel.TouchLib_Shim
{
    public class TouchConfigStruct
    {
        /// <summary>
        /// These constants are compile-time values, and none of the fields below are initialised
        /// from them.
        /// </summary>
        public const int DEFAULT_PANEL_WIDTH = 38;
        public const int DEFAULT_PANEL_HEIGHT = 24;
        public const bool DEFAULT_MIRROR_STATE = false;
        public const int DEFAULT_SENSITIVITY_THRESHOLD = 8;
        public const float DEFAULT_PANEL_STABILITY = 1.0F;

        public string ScreenName = null;
        public int Columns =0;
        public int Rows = 0;
        public TOUCH_ORIGIN Origin = 0;
        public bool bMirror = false;
        public int iNoiseLevel = 0;
        public float fMaxCol = 0.0F;
        public float fMinCol = 0.0F;
        public float fMaxRow = 0.0F;
        public float fMinRow = 0.0F;
        public bool bFlipHorizontal = false;
        public bool bFlipVertical = false;
        public bool bTransposeXY = false;
    }
}
