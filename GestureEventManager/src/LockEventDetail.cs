using System;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using GestureEventManager.EventUI;
using GestureEventManager.Resources;
using System.Xml.Serialization;

namespace GestureEventManager
{
    [Serializable]
    class LockEventDetail : EventDetail
    {
        [DllImport("user32.dll")]
        private static extern void LockWorkStation();

        /// <summary>
        /// Description string of this event.
        /// </summary>
        public override string Description
        {
            // A null description marks this detail as needing no per-event text or settings UI.
            get { return null; }
        }

        /// <summary>
        /// Execute this event to lock the workstation.
        /// </summary>
        public override void Execute()
        {
            // Locks at once and does not wait for unlock; an import failure surfaces as an
            // exception from the call, not here.
            LockWorkStation();
        }
    }
}
