/*
 * Holds a box description built around a center point and a pointer point, with two lambda values
 * and a vector angle. The constructor stores clones of both points. The four corner points start
 * at (0, 0, 0), and the constructor never sets them.
 */
namespace Intel.TouchLib_Shim
{
    public class BoundingBox
    {
        public TouchPoint TopRight = new TouchPoint(0, 0, 0);
        public TouchPoint TopLeft = new TouchPoint(0, 0, 0);
        public TouchPoint BottomLeft = new TouchPoint(0, 0, 0);
        public TouchPoint BottomRight = new TouchPoint(0, 0, 0);
        public TouchPoint Center;
        public TouchPoint Pointer;
        public float BigLambdaVectorAngle;
        public float BigLambda;
        public float LittleLambda;

        public BoundingBox(TouchPoint tpCenter, TouchPoint tpPointer, float BLVectorAngle, float BL, float LL)
        {
            Center = tpCenter.Clone();
            Pointer = tpPointer.Clone();
            BigLambda = BL;
            BigLambdaVectorAngle = BLVectorAngle;
            LittleLambda = LL;
        }
    }
}
