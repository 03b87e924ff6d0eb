using System;
using System.ComponentModel;

namespace GestureEventManager
{
    /// <summary>
    /// Pairs an event type with its detail: choosing a type takes a new detail from that type, and
    /// Execute runs the detail. Serializable with the gesture that holds it.
    /// </summary>
    [Serializable]
    class Event : IEvent
    {
        private IEventType eventType;
        private IEventDetail eventDetail;

        [NonSerialized]
        private PropertyChangedEventHandler propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this.propertyChanged += value; }
            remove { this.propertyChanged -= value; }
        }

        public Event(IEventType eventType)
        {
            this.EventType = eventType;
        }

        #region IEvent Members

        public IEventType EventType
        {
            get { return this.eventType; }
            set
            {
                this.eventType = value;
                this.eventDetail = (value == null) ? null : value.NewEventDetail();
                ChangeNotificationWireUp();
                RaisePropertyChanged("EventType");
                RaisePropertyChanged("EventDetail");
            }
        }

        public IEventDetail EventDetail
        {
            get { return this.eventDetail; }
        }

        public void Execute()
        {
            if (this.eventDetail != null)
            {
                this.eventDetail.Execute();
            }
        }

        /// <summary>
        /// Passes the detail's changes on as changes of this event; needed again after
        /// deserialization.
        /// </summary>
        public void ChangeNotificationWireUp()
        {
            if (this.eventDetail != null)
            {
                this.eventDetail.PropertyChanged -= EventDetail_PropertyChanged;
                this.eventDetail.PropertyChanged += EventDetail_PropertyChanged;
            }
        }

        #endregion

        private void EventDetail_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("EventDetail");
        }

        private void RaisePropertyChanged(string propertyName)
        {
            if (this.propertyChanged != null)
            {
                this.propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
