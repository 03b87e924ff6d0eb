/*
 * Runs the shell's file browser on a folder path when its gesture fires. Description simply echoes
 * Path, and completeness means the path has some non-blank text. The properties panel is rebuilt
 * on every read and seeded with the current path.
 */
using System;
using System.Diagnostics;
using System.Windows.Controls;

namespace GestureEventManager
{
    /// <summary>
    /// Opens the folder at Path in Explorer.
    /// </summary>
    [Serializable]
    class LaunchExplorerEventDetail : EventDetail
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
            // A path of only spaces counts as incomplete, just like null or empty.
            get { return !String.IsNullOrEmpty(this.Path) && this.Path.Trim().Length != 0; }
        }

        public override UserControl PropertiesControl
        {
            get
            {
                // Each read builds a new control, so edits there reach this detail only through
                // whatever the control writes back to Path.
                LaunchExplorerEventUI ui = new LaunchExplorerEventUI();
                ui.UpdatePath(this.Path);
                return ui;
            }
        }

        public override void Execute()
        {
            try
            {
                // The executable is taken from the SystemRoot environment variable rather than the
                // search path.
                string fileName = Environment.GetEnvironmentVariable("SystemRoot") + @"\explorer.exe";
                // The quotes keep a path with spaces as one argument.
                string arguments = "\"" + this.Path + "\"";

                Process.Start(fileName, arguments);
            }
            catch (Exception ex)
            {
                // Every failure, including a bad path, is wrapped with its cause as the inner
                // exception.
                throw new ApplicationException("Cannot open Explorer", ex);
            }
        }
    }
}
