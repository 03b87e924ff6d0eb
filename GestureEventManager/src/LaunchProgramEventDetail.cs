using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Controls;
using GestureEventManager.Resources;

namespace GestureEventManager
{
    /// <summary>
    /// Starts the program (or shortcut, or document) at Path through the shell.
    /// </summary>
    [Serializable]
    class LaunchProgramEventDetail : EventDetail
    {
        private string path;

        public string Path
        {
            get { return this.path; }

            set
            {
                this.path = value;
                // Description mirrors Path, so both properties are raised.
                RaisePropertyChanged("Path");
                RaisePropertyChanged("Description");
            }
        }

        public override string Description
        {
            get { return this.Path; }
        }

        public override bool IsDefinitionComplete
        {
            get { return !String.IsNullOrEmpty(this.Path) && this.Path.Trim().Length != 0; }
        }

        public override UserControl PropertiesControl
        {
            get
            {
                LaunchProgramEventUI ui = new LaunchProgramEventUI();
                ui.UpdatePath(this.Path);
                return ui;
            }
        }

        public override void Execute()
        {
            if (!this.IsDefinitionComplete)
            {
                throw new ApplicationException(LaunchProgramEventUIResources.EmptyProgramPathError);
            }

            try
            {
                Process.Start(this.Path.Trim());
            }
            catch (Win32Exception ex)
            {
                // Native error 2 means file not found; any other start failure is reported as a
                // problem of the program.
                if (ex.NativeErrorCode == 2)
                {
                    throw new ApplicationException
                        (LaunchProgramEventUIResources.InvalidProgramPathError, ex);
                }
                else
                {
                    throw new ApplicationException
                        (LaunchProgramEventUIResources.ProgramError, ex);
                }
            }
        }
    }
}
