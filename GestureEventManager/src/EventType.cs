/*
 * Base for serializable event kinds. Each kind is a factory whose NewEventDetail makes a fresh
 * IEventDetail.
 */
using System;
using System.Windows;

namespace GestureEventManager
{
    [Serializable]
    abstract class EventType : IEventType
    {
        #region IEventType Members

        public abstract string Name { get; }

        public abstract string Description { get; }

        public abstract Visibility SeparateLineVisibility { get; }

        public abstract IEventDetail NewEventDetail();
        #endregion
         /// <summary>
         /// Two event types are equal when their Names match under current-culture comparison,
         /// whatever their concrete classes. GetHashCode hashes that same Name.
         /// </summary>
         public override bool Equals(object obj)
        {
            IEventType other = obj as IEventType;

            return (other != null) &&
                this.Name.Equals(other.Name, StringComparison.CurrentCulture);
        }

        public override int GetHashCode()
        {
            return this.Name.GetHashCode();
        }
    }
}
