/*
 * Code-behind for a panel where the user types a folder path or browses to one. Browse opens a
 * Windows Forms folder picker rooted at My Computer and seeded with the current text, and the
 * chosen folder replaces the text only when the dialog returns OK. Other code reads and sets the
 * path through GetPath and UpdatePath, and can lock the panel with EnableComponents. A stylus lift
 * on the text box asks TouchEngineManager to show the on-screen keyboard, and releasing Return
 * asks it to hide the keyboard.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GestureEventManager.Resources;

namespace GestureEventManager
{
    /// <summary>
    /// Interaction logic for LaunchExplorerEventUI.xaml
    /// </summary>
    public partial class LaunchExplorerEventUI
    {
        /// <summary>
        /// Set when the path box gains keyboard focus and cleared when it loses focus; it is
        /// public, so outside code can read it.
        /// </summary>
        public bool _bGotFocus;
        /// <summary>
        /// True only while Browse_Click has the folder dialog open.
        /// </summary>
        public bool InBrowsing;

        public LaunchExplorerEventUI()
        {
            this.InitializeComponent();
            this.TextBlock_Bookmark.FontSize = TouchEngineManager.my_SettingClass.FontSize2;
            this.TextBox_Path.FontSize = TouchEngineManager.my_SettingClass.FontSize6;
        }

        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            InBrowsing = true;
            // The using block disposes the dialog before InBrowsing is set back to false.
            using (System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                folderBrowserDialog.Description = LaunchExplorerEventUIResources.FolderBrowserDescription;
                folderBrowserDialog.RootFolder = Environment.SpecialFolder.MyComputer;
                folderBrowserDialog.SelectedPath = TextBox_Path.Text;
                if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    TextBox_Path.Text = folderBrowserDialog.SelectedPath;
                }
            }
            InBrowsing = false;
        }

        private void Path_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            _bGotFocus = true;
        }

        private void Path_LostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            _bGotFocus = false;
        }

        private void Path_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
        }

        private void Path_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateTextBoxCursor();
        }

        public void UpdatePath(string text)
        {
            TextBox_Path.Text = text;
        }

        public string GetPath()
        {
            return TextBox_Path.Text;
        }

        public void UpdateTextBoxCursor()
        {
            // Puts the caret after the last character and scrolls there, so a long path shows its
            // end rather than its start.
            TextBox_Path.Select(TextBox_Path.Text.Length, 0);
            TextBox_Path.ScrollToEnd();
        }

        public void EnableComponents(bool bEnable)
        {
            // Disabling shows the Mask element and turns off both the Browse button and the text
            // box; enabling hides the mask and turns both back on.
            if (bEnable)
            {
                this.Mask.Visibility = Visibility.Hidden;
            }
            else
            {
                this.Mask.Visibility = Visibility.Visible;
            }

            this.Browse.IsEnabled = bEnable;
            this.TextBox_Path.IsEnabled = bEnable;
        }

        private void TextBox_Path_StylusUp(object sender, StylusEventArgs e)
        {
            TouchEngineManager.ShowKeyboard();
        }

        private void TextBox_Path_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TouchEngineManager.HideKeyboard();
            }
        }
    }
}
