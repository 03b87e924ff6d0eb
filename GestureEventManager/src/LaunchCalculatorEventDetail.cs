using System;
using System.Windows.Controls;
using GestureEventManager.EventUI;
using GestureEventManager.Resources;
using System.Xml.Serialization;

namespace GestureEventManager
{
    [Serializable]
    class LaunchCalculatorEventDetail : EventDetail
    {
        /// <summary>
        /// Description string of this event.
        /// </summary>
        public override string Description
        {
            get { return null; }
        }

        /// <summary>
        /// Execute this event to launch system calculator.
        /// </summary>
        public override void Execute()
        {
            // Reuses the launch-program path so calculator launching shares its error handling.
            LaunchProgramEventDetail detail = new LaunchProgramEventDetail();
            // A bare file name, resolved through the system search path rather than a fixed
            // folder.
            detail.Path = "calc.exe";
            detail.Execute();
        }
    }
}
