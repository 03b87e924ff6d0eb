/*
 * Base class for serializable actions. Subclasses supply Description and Execute.
 * PropertiesControl defaults to null (no editor) and IsDefinitionComplete defaults to true, and
 * either can be overridden. Setters call RaisePropertyChanged so bound views refresh.
 */
using System;
using System.Windows.Controls;
using System.ComponentModel;

namespace GestureEventManager
{
    [Serializable]
    abstract class EventDetail : IEventDetail, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members
        /// <summary>
        /// Kept out of serialization so that subscribers are not written out with the detail. After
        /// deserialization the field is null until a handler is added again.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this.propertyChanged += value;
            }

            remove
            {
                this.propertyChanged -= value;
            }
        }
        #endregion
        #region IEventDetail Members

        public abstract string Description { get; }

        public abstract void Execute();

        public virtual UserControl PropertiesControl
        {
            get { return null; }
        }

        public virtual bool IsDefinitionComplete
        {
            get { return true; }
        }
        #endregion

        protected void RaisePropertyChanged(string name)
        {
            // Nothing is raised when no one has subscribed, which includes a freshly deserialized
            // instance.
            if (this.propertyChanged != null)
            {
                this.propertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
