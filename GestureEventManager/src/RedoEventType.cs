using System;
using System.Collections.Generic;
using System.Windows;
using GestureEventManager.Resources;

namespace GestureEventManager
{
    [Serializable]
    class RedoEventType : EventType
    {
      
        /// <summary>
        /// Name string of this event.
        /// </summary>
        public override string Name
        {
            get
            {
                return EventTypeResources.RedoName;
            }
        }

        /// <summary>
        /// Description string of this event.
        /// </summary>
        public override string Description
        {
            get
            {
                return EventTypeResources.RedoDescription;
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
            // Ctrl+Y is sent to whichever window has focus; applications without that binding
            // ignore it.
            List<KeyboardEventKey> keys = new List<KeyboardEventKey>();
            keys.Add(KeyboardEventKey.VK_CONTROL);
            keys.Add(KeyboardEventKey.VK_Y);

            // The modifier must stay first in the list so it is down when Y is pressed.
            return new KeyboardEventDetail(keys);
        }
    }
}
