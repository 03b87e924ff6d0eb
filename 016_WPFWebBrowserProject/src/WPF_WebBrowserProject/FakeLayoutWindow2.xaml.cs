using System.Windows;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

using Microsoft.Win32;
using CropWindowControlLib;
using CWebBrowserLib;
using SnapShot;
using DownloadManager;

namespace WPF_WebBrowserProject {
    public partial class FakeLayoutWindow2 : Window {

        public FakeLayoutWindow2() {
            // Named elements from the XAML, such as the toolbars and tab controls, stay null until
            // this call builds them.
            InitializeComponent();
        }
    }
}
