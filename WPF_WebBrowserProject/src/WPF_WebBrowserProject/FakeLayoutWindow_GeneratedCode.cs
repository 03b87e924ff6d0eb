/*
 * Defines another WPF window whose constructor calls InitializeComponent, so XAML-declared
 * elements exist before other code touches them.
 */
using System.Windows;

namespace WPF_WebBrowserProject {
    
    
    /// <summary>
    /// FakeLayoutWindow
    /// </summary>
    public partial class FakeLayoutWindow : Window {
        
        public FakeLayoutWindow() {
            InitializeComponent();
        }
    }
}
