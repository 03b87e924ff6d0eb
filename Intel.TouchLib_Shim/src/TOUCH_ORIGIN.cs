/*
 * Names the four corners usable as a coordinate origin.
 */
namespace Intel.TouchLib_Shim
{
    public enum TOUCH_ORIGIN {
        UpperLeft = 0, 
        UpperRight=1, 
        LowerLeft=2, 
        LowerRight=3}

}
