/*
 * Event type whose name and description come from the resources and whose separate line stays
 * hidden; each new keyboard detail it creates starts with the left Windows key alone.
 */
using System;
using System.Windows;
using GestureEventManager.Resources;

namespace GestureEventManager
{
    [Serializable]
    internal class KeystrokesEventType : EventType
    {
        public override string Name
        {
            get
            {
                return EventTypeResources.KeystrokesName;
            }
        }

        public override string Description
        {
            get
            {
                return EventTypeResources.KeystrokesDescription;
            }
        }

        public override Visibility SeparateLineVisibility
        {
            get
            {
                return Visibility.Hidden;
            }
        }

        public override IEventDetail NewEventDetail()
        {
            // Every call returns a new detail holding only VK_LWIN as its key.
            return new KeyboardEventDetail(KeyboardEventKey.VK_LWIN);
        }
    }
}
