using System.Windows;

namespace WPF_WebBrowserProject
{
    /// <summary>
    /// The touch browser's start: its main window, which opens the home page in a first tab.
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            WPF_WebBrowser browser = new WPF_WebBrowser();
            this.MainWindow = browser;
            browser.Show();
        }
    }
}
