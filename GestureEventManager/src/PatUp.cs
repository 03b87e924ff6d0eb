/*
 * Defines a built-in pose gesture named PatUp. The constructor fixes its type, upward direction,
 * minimum creation date and empty geometry after the base constructor runs.
 */
using System;
using Intel.TouchLib_Shim;

namespace GestureEventManager
{
    class PatUp : Gesture
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public PatUp() 
            : base("PatUp")
        {
            this.Name = "PatUp";
            this.Type = GestureEventTypes.GESTURE_EVENT_TYPE_POSE;
            this.Direction = DirectionType.up;
            this.CreationDate = DateTime.MinValue;
            this.Geometry = string.Empty;
        }
    }
}
