/*
 * Event type for the media play/pause key, with a localized name and description and the separate
 * line hidden.
 */
using System;
using System.Windows;
using GestureEventManager.Resources;

namespace GestureEventManager
{
    [Serializable]
    class PlayPauseEventType : EventType
    {
        public override string Name
        {
            get { return EventTypeResources.PlayPauseName; }
        }

        public override string Description
        {
            get { return EventTypeResources.PlayPauseDescription; }
        }

        public override Visibility SeparateLineVisibility
        {
            get { return Visibility.Hidden; }
        }

        /// <summary>
        /// Each call yields a new keyboard detail holding only the play/pause media key.
        /// </summary>
        public override IEventDetail NewEventDetail()
        {
            return new KeyboardEventDetail
                (KeyboardEventKey.VK_MEDIA_PLAY_PAUSE);
        }
    }
}
