using System;
using System.Windows;
using GestureEventManager.Resources;

namespace GestureEventManager
{
    [Serializable]
    class ControlPanelEventType : EventType
    {
        public override string Name
        {
            get { return EventTypeResources.ControlPanelName; }
        }

        public override string Description
        {
            get { return EventTypeResources.ControlPanelDescription; }
        }

        public override Visibility SeparateLineVisibility
        {
            // Hidden keeps the separator's space in the layout, unlike Collapsed.
            get { return Visibility.Hidden; }
        }

        /// <summary>
        /// Control Panel is opened by a dedicated detail.
        /// </summary>
        public override IEventDetail NewEventDetail()
        {
            return new ControlPanelEventDetail();
        }
    }
}
