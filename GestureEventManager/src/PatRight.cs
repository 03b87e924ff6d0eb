/*
 * Describes a discrete, rightward gesture named PatRight, setting all its properties once in the
 * constructor.
 */
namespace GestureEventManager
{
    using System;
    using Intel.TouchLib_Shim;

    internal class PatRight : Gesture
    {
        public PatRight()
            : base("PatRight")
        {
            Name = "PatRight";
            Type = GestureEventTypes.DISCRETE;
            Direction = DirectionType.right;
            // Uses the earliest DateTime value rather than the current time.
            CreationDate = DateTime.MinValue;
            Geometry = string.Empty;
        }
    }
}
