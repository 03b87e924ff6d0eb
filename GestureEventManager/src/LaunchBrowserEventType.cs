using System;
using System.Windows;
using GestureEventManager.Resources;

namespace GestureEventManager
{
    [Serializable]
    class LaunchBrowserEventType : EventType
    {
        /// <summary>
        /// Name string of this event.
        /// </summary>
        public override string Name
        {
            get
            {
                return EventTypeResources.LaunchBrowserName;
            }
        }

        /// <summary>
        /// Description string of this event.
        /// </summary>
        public override string Description
        {
            get
            {
                return EventTypeResources.LaunchBrowserDescription;
            }
        }

        /// <summary>
        /// Decide whether the radio button is hidden or not.
        /// The radio button should be visible when there is a UI for this event.
        /// </summary>
        public override Visibility SeparateLineVisibility
        {
            get
            {
                // Visible because the browser event has its own settings UI.
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Create a new event detail for this event type.
        /// </summary>
        /// <returns>A newly created event detail object.</returns>
        public override IEventDetail NewEventDetail()
        {
            // A new detail per call so each gesture binding keeps its own browser settings.
            return new LaunchBrowserEventDetail();
        }
    }
}
