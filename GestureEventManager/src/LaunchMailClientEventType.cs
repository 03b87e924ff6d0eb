/*
 * Event type that takes its name and description from the resources, keeps the separate line
 * hidden, and makes each new detail a keyboard event holding only the launch-mail virtual key.
 */
using System;
using System.Windows;
using GestureEventManager.Resources;

namespace GestureEventManager
{
    [Serializable]
    internal class LaunchMailClientEventType : EventType
    {
        public override string Name
        {
            get
            {
                return EventTypeResources.LaunchMailClientName;
            }
        }

        public override string Description
        {
            get
            {
                return EventTypeResources.LaunchMailClientDescription;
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
            // A new detail is returned on every call, with VK_LAUNCH_MAIL as its single key.
            return new KeyboardEventDetail(KeyboardEventKey.VK_LAUNCH_MAIL);
        }
    }
}
