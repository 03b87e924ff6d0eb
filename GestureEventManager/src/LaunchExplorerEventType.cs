/*
 * Event type that takes its name and description from the resources, keeps the separate line
 * hidden, and creates a LaunchExplorerEventDetail for each new event.
 */
using System;
using System.Windows;
using GestureEventManager.Resources;

namespace GestureEventManager
{
    [Serializable]
    internal class LaunchExplorerEventType : EventType
    {
        public override string Name
        {
            get
            {
                return EventTypeResources.LaunchExplorerName;
            }
        }

        public override string Description
        {
            get
            {
                return EventTypeResources.LaunchExplorerDescription;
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
            // Unlike the keyboard-based types, this detail is built with no preset keys, and a
            // fresh instance is returned on every call.
            return new LaunchExplorerEventDetail();
        }
    }
}
