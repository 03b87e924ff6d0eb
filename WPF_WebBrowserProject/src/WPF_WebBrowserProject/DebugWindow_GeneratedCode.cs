/*
 * Defines a WPF window whose constructor calls InitializeComponent to load its XAML-declared
 * content.
 */
using System.Windows;

namespace WPF_WebBrowserProject {
    
    
    /// <summary>
    /// DebugWindow
    /// </summary>
    public partial class DebugWindow : Window {
        
        public DebugWindow() {
            InitializeComponent();
        }
    }
}
