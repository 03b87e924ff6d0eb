using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;

namespace GestureEventManager
{
    /// <summary>
    /// Interaction logic for LaunchProgramEventUI.xaml
    /// </summary>
    public partial class LaunchProgramEventUI : UserControl
    {
        /// <summary>
        /// Set by the TextBox focus handlers so callers can tell whether the path box is being
        /// edited.
        /// </summary>
        public bool _bGotFocus;
        /// <summary>
        /// True only while the file dialog is open, so focus changes caused by the dialog can be
        /// told apart from user navigation.
        /// </summary>
        public bool InBrowsing;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public LaunchProgramEventUI()
        {
            InitializeComponent();
            //Font size for "bookmark", and should contain "all users program shortcut" only
            TextBlock_Bookmark.FontSize = TouchEngineManager.my_SettingClass.FontSize2;
            TextBox_Path.FontSize = TouchEngineManager.my_SettingClass.FontSize6;
        }

        /// <summary>
        /// Handler method when the user clicks "Browse..." button to launch a file dialog and let the user specify a file path.
        /// </summary>
        /// <param name="sender">The event sender,</param>
        /// <param name="e">The event args.</param>
        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            InBrowsing = true;
            // Launch an OpenFileDialog for selecting a file.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = false;

            //Get "All Users" profile
            string all_users_profile = Environment.GetEnvironmentVariable("ALLUSERSPROFILE");
            //Set the initial directory to show programs
            all_users_profile += @"\Microsoft\Windows\Start Menu\Programs";
            // Open by navigating to the programs directory. If user traverses links, return the link rather than the link target i.e. resolve .lnk to good file path
            openFileDialog.InitialDirectory = all_users_profile;            
            // Keeps a picked shortcut as its .lnk path instead of the target file it points to.
            openFileDialog.DereferenceLinks = false;
            bool? result = openFileDialog.ShowDialog();
            // ShowDialog returns null or false on cancel; the existing path is then left
            // unchanged.
            if (result.HasValue && result.Value)
            {
                TextBox_Path.Text = openFileDialog.FileName;
            }
            // Cleared after the modal dialog returns, whether or not a file was chosen.
            InBrowsing = false;
        }

        /// <summary>
        /// When textbox for par path got keyboardFocus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Path_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            _bGotFocus = true;
        }

        /// <summary>
        /// When textbox for programpath losses focus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Path_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            _bGotFocus = false;
        }

        private void Path_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// This event handler is needed to update the caret
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Path_Loaded(object sender, RoutedEventArgs e)
        {
            //bring the end of the text to user visible view
            UpdateTextBoxCursor();
        }

        /// <summary>
        /// Update the path
        /// </summary>
        /// <param name="text"></param>
        public void UpdatePath(string text)
        {
            TextBox_Path.Text = text;
        }

        /// <summary>
        /// Return the path
        /// </summary>
        /// <returns></returns>
        public string GetPath()
        { 
            return TextBox_Path.Text;
        }

        /// <summary>
        /// Move the caret to the end of the TextBox and make sure it's visible
        /// </summary>
        public void UpdateTextBoxCursor()
        {
            // Caret goes after the last character so a long path shows its file name rather than
            // its drive prefix.
            TextBox_Path.Select(TextBox_Path.Text.Length, 0);
            TextBox_Path.ScrollToEnd();
        }

        /// <summary>
        /// Disabling shows the semi-transparent Mask over the whole control as well as disabling
        /// the inputs.
        /// </summary>
        public void EnableComponents(bool bEnable)
        {
            if (bEnable)
                Mask.Visibility = Visibility.Hidden;
            else
                Mask.Visibility = Visibility.Visible;
            Browse.IsEnabled = bEnable;
            TextBox_Path.IsEnabled = bEnable;
        }

        private void TextBox_Path_StylusUp(object sender, StylusEventArgs e)
        {
            // Lifting a stylus on the path box brings up the on-screen keyboard for touch entry.
            TouchEngineManager.ShowKeyboard();
        }

        private void TextBox_Path_KeyUp(object sender, KeyEventArgs e)
        {
            // Return ends entry by hiding the on-screen keyboard; the text is not otherwise
            // committed here.
            if (e.Key == Key.Return)
            {
                TouchEngineManager.HideKeyboard();
            }
        }
    }
}
