/*
 * Defines an event type whose name and description are localized strings from EventTypeResources.
 * It hides the separate line, and each new event it creates is a fresh PersonalizationEventDetail
 * that carries out the action.
 */
using System;
using System.Windows;
using GestureEventManager.Resources;

namespace GestureEventManager
{
    [Serializable]
    class PersonalizationEventType : EventType
    {
        public override string Name
        {
            get { return EventTypeResources.PersonalizationName; }
        }

        public override string Description
        {
            get { return EventTypeResources.PersonalizationDescription; }
        }

        public override Visibility SeparateLineVisibility
        {
            // Hidden rather than Collapsed keeps the line's space in the layout.
            get { return Visibility.Hidden; }
        }

        /// <summary>
        /// The Personalization page is opened by a dedicated detail.
        /// </summary>
        public override IEventDetail NewEventDetail()
        {
            return new PersonalizationEventDetail();
        }
    }
}
