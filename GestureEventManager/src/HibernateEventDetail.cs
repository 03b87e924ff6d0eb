using System;
using System.Windows.Controls;
using GestureEventManager.EventUI;
using GestureEventManager.Resources;
using System.Windows.Forms;
using System.Xml.Serialization;


namespace GestureEventManager
{
    [Serializable]
    class HibernateEventDetail : EventDetail
    {
        /// <summary>
        /// Description string of this event.
        /// </summary>
        public override string Description
        {
            get { return null; }
        }

        /// <summary>
        /// Execute this event to launch hibernate.
        /// </summary>
        public override void Execute()
        {
            try
            {
                // The two false arguments request hibernation without forcing it and without
                // disabling wake events.
                Application.SetSuspendState(PowerState.Hibernate, false, false);
            }
            catch (Exception ex) // Cannot be tested in automation
            {
                // Wrapped with a resource message so callers can show one localized error; the
                // cause stays as the inner exception.
                throw new ApplicationException(EventDetailResources.CannotSleepError, ex);
            }
        }
    }
}
