/*
 * Event type whose name and description come from localized resources. It keeps its separator line
 * hidden and creates a LaunchCalculatorEventDetail for each new detail.
 */
using GestureEventManager.Resources;
using System.Windows;
using System;

namespace GestureEventManager
{
    [Serializable]
    internal class LaunchCalculatorEventType : EventType
    {
        #region IEventType Members

        public override string Name { get { return EventTypeResources.LaunchCalculatorName; } }

        public override string Description { get { return EventTypeResources.LaunchCalculatorDescription; } }

        public override Visibility SeparateLineVisibility { get { return Visibility.Hidden; } }

        public override IEventDetail NewEventDetail()
        {
            // Each call returns a new instance rather than a cached one.
            return new LaunchCalculatorEventDetail();
        }

        #endregion
    }
}
