using System;
using System.Collections.Generic;
using System.Windows;
using GestureEventManager.Resources;

namespace GestureEventManager
{
    [Serializable]
    class MaximizeWindowsEventType : EventType                  
    {
      
        /// <summary>
        /// Name string of this event.
        /// </summary>
        public override string Name
        {
            get
            {
                return EventTypeResources.MaximizeWindowsName;
            }
        }

        /// <summary>
        /// Description string of this event.
        /// </summary>
        public override string Description
        {
            get
            {
                return EventTypeResources.MaximizeWindowsDescription;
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
                // Hidden because this event has no options UI of its own.
                return Visibility.Hidden;
            }
        }

        /// <summary>
        /// Create a new event detail for this event type.
        /// </summary>
        /// <returns>A newly created event detail object.</returns>
        public override IEventDetail NewEventDetail()
        {
            // Sends Win+Shift+M, which restores windows minimized by Win+M; keys are pressed in
            // list order.
            List<KeyboardEventKey> keys = new List<KeyboardEventKey>();
            keys.Add(KeyboardEventKey.VK_LWIN);
            keys.Add(KeyboardEventKey.VK_SHIFT);
            keys.Add(KeyboardEventKey.VK_M);
            // The key order is kept as given, so modifiers must come before the final key.
            return new KeyboardEventDetail(keys);
        }
    }
}
