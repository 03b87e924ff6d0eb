/*
 * Contract for an executable event that pairs an event type with its detail and raises property
 * change notifications.
 */
using System.ComponentModel;

namespace GestureEventManager
{
    public interface IEvent : INotifyPropertyChanged
    {
        IEventType EventType { get; set; }
        IEventDetail EventDetail { get; }
        void Execute();
        void ChangeNotificationWireUp();
    }
}
