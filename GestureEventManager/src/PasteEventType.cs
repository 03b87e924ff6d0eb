/*
 * Paste event type: every new detail is a keyboard detail holding Control followed by V.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using GestureEventManager.Resources;

namespace GestureEventManager
{
    [Serializable]
    class PasteEventType : EventType
    {
        public override string Name
        {
            get { return EventTypeResources.PasteName; }
        }

        public override string Description
        {
            get { return EventTypeResources.PasteDescription; }
        }

        public override Visibility SeparateLineVisibility
        {
            get { return Visibility.Hidden; }
        }

        public override IEventDetail NewEventDetail()
        {
            // A fresh list is built on each call, so details created from this type never share
            // one key list.
            List<KeyboardEventKey> pasteKeys = new List<KeyboardEventKey>();
            pasteKeys.Add(KeyboardEventKey.VK_CONTROL);
            pasteKeys.Add(KeyboardEventKey.VK_V);

            return new KeyboardEventDetail(pasteKeys);
        }
    }
}
