/*
 * Event type built on the general KeyboardEventDetail, using the VK_VOLUME_MUTE virtual key. Its
 * name and description come from resources, and its separator line stays hidden.
 */
using GestureEventManager.Resources;
using System;
using System.Windows;

namespace GestureEventManager
{
    [Serializable]
    internal class VolumeMuteUnMuteEventType : EventType
    {
        #region IEventType Members

        public override string Name { get { return EventTypeResources.VolumeMuteUnMuteName; } }

        public override string Description { get { return EventTypeResources.VolumeMuteUnMuteDescription; } }

        public override Visibility SeparateLineVisibility { get { return Visibility.Hidden; } }

        /// <summary>
        /// A new KeyboardEventDetail is created on every call.
        /// </summary>
        public override IEventDetail NewEventDetail() { return new KeyboardEventDetail(KeyboardEventKey.VK_VOLUME_MUTE); }

        #endregion
    }
}
