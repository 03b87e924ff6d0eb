/*
 * Event type for a copy action that takes its name and description from the resources and keeps
 * the separate line hidden. Each new event detail it creates is a keyboard detail whose key list
 * holds Control followed by C.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using GestureEventManager.Resources;

namespace GestureEventManager
{
    [Serializable]
    internal class CopyEventType : EventType
    {
        public override string Name
        {
            get
            {
                return EventTypeResources.CopyName;
            }
        }

        public override string Description
        {
            get
            {
                return EventTypeResources.CopyDescription;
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
            // A new list is built on every call, so each detail gets its own list holding Control
            // first and C second.
            List<KeyboardEventKey> keyPress = new List<KeyboardEventKey>();
            keyPress.Add(KeyboardEventKey.VK_CONTROL);
            keyPress.Add(KeyboardEventKey.VK_C);
            return new KeyboardEventDetail(keyPress);
        }
    }
}
