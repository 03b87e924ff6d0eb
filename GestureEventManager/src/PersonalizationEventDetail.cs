using System;
using System.Diagnostics;
using System.Windows.Controls;
using GestureEventManager.EventUI;
using GestureEventManager.Resources;
using System.Xml.Serialization;

namespace GestureEventManager
{
    [Serializable]
    class PersonalizationEventDetail : EventDetail
    {
        /// <summary>
        /// Description string of this event.
        /// </summary>
        public override string Description
        {
            get { return null; }
        }

        /// <summary>
        /// Execute this event to open personalization.
        /// </summary>
        public override void Execute()
        {
            try
            {
                // Built from SystemRoot so control.exe is found even if PATH is changed.
                string fileName = Environment.GetEnvironmentVariable("SystemRoot") + @"\system32\control.exe";
                // The canonical name opens the Personalization page of Control Panel.
                string arguments = "/name Microsoft.Personalization";

                Process.Start(fileName, arguments);
            }
            catch (Exception ex) // Cannot be tested in automation
            {
                // The cause is kept as the inner exception for diagnosis.
                throw new ApplicationException("Cannot open Personalization", ex);
            }
        }
    }
}
