using System;
using System.Collections.Generic;
using System.Windows;
using GestureEventManager.Resources;

namespace GestureEventManager
{
    [Serializable]
    class MinimizeWindowsEventType : EventType
    {
      
        /// <summary>
        /// Name string of this event.
        /// </summary>
        public override string Name
        {
            get
            {
                return EventTypeResources.MinimizeWindowsName;
            }
        }

        /// <summary>
        /// Description string of this event.
        /// </summary>
        public override string Description
        {
            get
            {
                return EventTypeResources.MinimizeWindowsDescription;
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
                return Visibility.Hidden;
            }
        }

        /// <summary>
        /// Create a new event detail for this event type.
        /// </summary>
        /// <returns>A newly created event detail object.</returns>
        public override IEventDetail NewEventDetail()
        {
            // Win+M minimizes all windows.
            List<KeyboardEventKey> keys = new List<KeyboardEventKey>();
            keys.Add(KeyboardEventKey.VK_LWIN);
            keys.Add(KeyboardEventKey.VK_M);

            return new KeyboardEventDetail(keys);
        }
    }
}
