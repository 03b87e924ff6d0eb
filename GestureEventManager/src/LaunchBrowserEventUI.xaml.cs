using System.Windows;
using System.Windows.Controls;

namespace GestureEventManager
{
    /// <summary>
    /// Interaction logic for LaunchBrowserEventUI.xaml: the URL box binds to the Url of the
    /// LaunchBrowserEventDetail set as DataContext, and the favourites button fills it from the
    /// user's Internet favourites.
    /// </summary>
    public partial class LaunchBrowserEventUI : UserControl
    {
        public LaunchBrowserEventUI()
        {
            InitializeComponent();
            TextBox_Url.FontSize = TouchEngineManager.my_SettingClass.FontSize6;
        }

        /// <summary>
        /// Opens the favourites browser at the touch screen's corner; a chosen link replaces the
        /// URL, a cancelled browser leaves it.
        /// </summary>
        private void Favorites_Click(object sender, RoutedEventArgs e)
        {
            URLBrowser browser = new URLBrowser();
            browser.Owner = Window.GetWindow(this);
            browser.Init(TouchEngineManager.Instance.myLeft, TouchEngineManager.Instance.myTop);

            bool? result = browser.ShowDialog();
            if (result.HasValue && result.Value)
            {
                TextBox_Url.Text = browser.SelectedURL;
            }
        }
    }
}
