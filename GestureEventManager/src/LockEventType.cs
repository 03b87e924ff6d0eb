/*
 * Defines an event type whose name and description are localized strings from EventTypeResources.
 * It hides the separate line in its list entry, and each new event it creates is a fresh
 * LockEventDetail.
 */
using System;
using System.Windows;
using GestureEventManager.Resources;

namespace GestureEventManager
{
    [Serializable]
    class LockEventType : EventType
    {
        public override string Name
        {
            get { return EventTypeResources.LockName; }
        }

        public override string Description
        {
            get { return EventTypeResources.LockDescription; }
        }

        /// <summary>
        /// Hidden rather than Collapsed, so the line keeps its layout space.
        /// </summary>
        public override Visibility SeparateLineVisibility
        {
            get { return Visibility.Hidden; }
        }

        /// <summary>
        /// Locking is done by a dedicated detail, not a key press.
        /// </summary>
        public override IEventDetail NewEventDetail()
        {
            return new LockEventDetail();
        }
    }
}
