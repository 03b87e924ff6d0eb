using System.IO;
using System.Windows;
using PrireTro;

namespace WPF_WebBrowserProject
{
    /// <summary>
    /// The touch browser's start: its main window, which opens the home page in a first tab.
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The favourites and history controls open their files in this folder as they are made.
            Directory.CreateDirectory(WM_WINDOWNAME.APPDATA);
            WPF_WebBrowser browser = new WPF_WebBrowser();
            this.MainWindow = browser;
            browser.Show();
        }
    }
}
