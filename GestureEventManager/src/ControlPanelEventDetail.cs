/*
 * Event detail that runs the Windows Control Panel program when executed and reports no
 * description text.
 */
using System;
using System.Diagnostics;

namespace GestureEventManager
{
    [Serializable]
    internal class ControlPanelEventDetail : EventDetail
    {
        public override string Description
        {
            get
            {
                return null;
            }
        }

        public override void Execute()
        {
            try
            {
                // The path is built from the SystemRoot environment variable, and the program is
                // started with no arguments.
                string command = Environment.GetEnvironmentVariable("SystemRoot") + @"\system32\control.exe";
                string arguments = "";
                Process.Start(command, arguments);
            }
            catch (Exception e)
            {
                // Any launch failure reaches callers as an ApplicationException, with the original
                // exception kept as the inner one.
                throw new ApplicationException("Cannot open Control Panel", e);
            }
        }
    }
}
