/*
 * Event type with a localized name and description that hides the separate line and creates
 * HibernateEventDetail instances.
 */
using System;
using System.Windows;
using GestureEventManager.Resources;

namespace GestureEventManager
{
    [Serializable]
    class HibernateEventType : EventType
    {
        public override string Name
        {
            get { return EventTypeResources.HibernateName; }
        }

        public override string Description
        {
            get { return EventTypeResources.HibernateDescription; }
        }

        public override Visibility SeparateLineVisibility
        {
            get { return Visibility.Hidden; }
        }

        /// <summary>
        /// Every call returns a new detail, so each configured gesture owns its own instance.
        /// </summary>
        public override IEventDetail NewEventDetail()
        {
            return new HibernateEventDetail();
        }
    }
}
