using System;
using System.Collections.Generic;
using System.Windows;
using GestureEventManager.Resources;

namespace GestureEventManager
{
    [Serializable]
    class OpenTaskManagerEventType : EventType
    {
        /// <summary>
        /// Name string of this event.
        /// </summary>
        public override string Name
        {
            get
            {
                return EventTypeResources.OpenTaskManagerName;
            }
        }

        /// <summary>
        /// Description string of this event.
        /// </summary>
        public override string Description
        {
            get
            {
                return EventTypeResources.OpenTaskManagerDescription;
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
                // Hidden because the shortcut needs no user settings.
                return Visibility.Hidden;
            }
        }

        /// <summary>
        /// Create a new event detail for this event type.
        /// </summary>
        /// <returns>A newly created event detail object.</returns>
        public override IEventDetail NewEventDetail()
        {
 
            // Ctrl+Shift+Esc opens Task Manager directly; modifiers are listed first so they are
            // held when Esc is sent.
            List<KeyboardEventKey> keys = new List<KeyboardEventKey>();
            keys.Add(KeyboardEventKey.VK_CONTROL);
            keys.Add(KeyboardEventKey.VK_SHIFT);
            keys.Add(KeyboardEventKey.VK_ESCAPE);

            // Each call builds a fresh key list, so details do not share state.
            return new KeyboardEventDetail(keys);
        }
    }
}
