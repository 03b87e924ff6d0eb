using System;
using System.ComponentModel;
using Intel.TouchLib_Shim;

namespace GestureEventManager
{
    /// <summary>
    /// A gesture of the manager's list: its engine name, kind and shape, and the event it runs
    /// when recognized. Serializable so gestures can be saved with their events; the handlers of
    /// PropertyChanged are not saved.
    /// </summary>
    [Serializable]
    class Gesture : IGesture
    {
        private string id;
        private string name;
        private GestureEventTypes type;
        private DirectionType direction;
        private DateTime creationDate;
        private string geometry;
        private double recordedDPI;
        private IEvent executableEvent;
        private bool isNew = true;
        private bool hasChanges;

        [NonSerialized]
        private PropertyChangedEventHandler propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this.propertyChanged += value; }
            remove { this.propertyChanged -= value; }
        }

        public Gesture(string id)
        {
            this.id = id;
        }

        #region IGesture Members

        public bool IsNew
        {
            get { return this.isNew; }
        }

        public bool HasChanges
        {
            get { return this.hasChanges; }
        }

        public string Id
        {
            get { return this.id; }
        }

        public GestureEventTypes Type
        {
            get { return this.type; }
            set { this.type = value; RaisePropertyChanged("Type"); }
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; RaisePropertyChanged("Name"); }
        }

        public DateTime CreationDate
        {
            get { return this.creationDate; }
            set { this.creationDate = value; RaisePropertyChanged("CreationDate"); }
        }

        public string Geometry
        {
            get { return this.geometry; }
            set { this.geometry = value; RaisePropertyChanged("Geometry"); }
        }

        public double RecordedDPI
        {
            get { return this.recordedDPI; }
            set { this.recordedDPI = value; RaisePropertyChanged("RecordedDPI"); }
        }

        public IEvent ExecutableEvent
        {
            get { return this.executableEvent; }
            set
            {
                this.executableEvent = value;
                ChangeNotificationWireUp();
                RaisePropertyChanged("ExecutableEvent");
            }
        }

        public DirectionType Direction
        {
            get { return this.direction; }
            set { this.direction = value; RaisePropertyChanged("Direction"); }
        }

        /// <summary>
        /// Runs the gesture's event; a gesture with no event does nothing.
        /// </summary>
        public void Execute()
        {
            if (this.executableEvent != null)
            {
                this.executableEvent.Execute();
            }
        }

        public void AcceptChanges()
        {
            this.isNew = false;
            this.hasChanges = false;
        }

        /// <summary>
        /// Hooks the event's changes to this gesture again, as is needed after deserialization,
        /// which drops every handler.
        /// </summary>
        public void ChangeNotificationWireUp()
        {
            if (this.executableEvent != null)
            {
                this.executableEvent.PropertyChanged -= ExecutableEvent_PropertyChanged;
                this.executableEvent.PropertyChanged += ExecutableEvent_PropertyChanged;
                this.executableEvent.ChangeNotificationWireUp();
            }
        }

        #endregion

        private void ExecutableEvent_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("ExecutableEvent");
        }

        private void RaisePropertyChanged(string propertyName)
        {
            this.hasChanges = true;
            if (this.propertyChanged != null)
            {
                this.propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
