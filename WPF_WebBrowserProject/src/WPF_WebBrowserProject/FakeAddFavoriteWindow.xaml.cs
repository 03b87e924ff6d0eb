/*
 * Window code-behind that only loads its XAML layout and adds no behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace WPF_WebBrowserProject
{
    public partial class FakeAddFavoriteWindow : Window
    {
        public FakeAddFavoriteWindow()
        {
            this.InitializeComponent();
            return;
        }
    }
}
