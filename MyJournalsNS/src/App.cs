using System.Windows;

namespace MyJournalsNS
{
    /// <summary>
    /// The journal program's application. MainClass.Main creates it, calls InitializeComponent and
    /// runs it; there is no App.xaml, so Main stays the only entry point.
    /// </summary>
    public class App : Application
    {
        public void InitializeComponent()
        {
            // Closing the journal window ends the program.
            this.ShutdownMode = ShutdownMode.OnMainWindowClose;
            this.Startup += new StartupEventHandler(OnStartup);
        }

        private void OnStartup(object sender, StartupEventArgs e)
        {
            MyJournalWindow window = new MyJournalWindow();
            window.Show();
        }
    }
}
