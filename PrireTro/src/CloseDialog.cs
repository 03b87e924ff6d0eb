using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace PrireTro
{
    /// <summary>
    /// A borderless, see-through window over the whole screen, shown behind the download strip's
    /// open panel: a touch or click anywhere outside the panel hides it and asks the panel to close.
    /// </summary>
    public class CloseDialog : Window
    {
        public delegate void dlClosePanel();
        public event dlClosePanel dlClosePanelHandler;

        public CloseDialog()
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            // Nearly transparent rather than transparent, so the window still gets the input.
            Background = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
            PreviewMouseDown += new MouseButtonEventHandler(CloseDialog_PreviewMouseDown);
        }

        void CloseDialog_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Hide();
            if (dlClosePanelHandler != null)
                dlClosePanelHandler();
        }
    }
}
