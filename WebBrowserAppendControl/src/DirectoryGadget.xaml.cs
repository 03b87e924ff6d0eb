/*
 * A WPF user control that shows a title with an icon, indented by nesting level, and stores a path
 * for event handlers to read. Two static events are shared by every instance. A left press first
 * raises TransparentAllBackground with the pressed gadget, then paints it light blue. A left
 * release raises CloseHoldGrid only while that light blue highlight is still in place.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WebBrowserAppendControl
{
    /// <summary>
    /// DirectoryGadget.xaml の相互作用ロジック
    /// </summary>
    public partial class DirectoryGadget : UserControl
    {
        public DirectoryGadget(int level, string favoriteTitle, string favoritePath)
        {
            InitializeComponent();
            m_Level = level;
            m_FavoriteTitle = favoriteTitle;
            m_FavoritePath = favoritePath;
            FolderTextBlock.Text = m_FavoriteTitle;
            // Indents 20 units per level, starting 20 units left of the XAML margin; with a XAML
            // left of 20, level 1 gives 0 and level 3 gives 40.
            this.FolderGroupPathImage.Margin = new Thickness(this.FolderGroupPathImage.Margin.Left - 20 + 20 * (m_Level - 1), 0, 0, 0);
            // Uses the image's newly computed left, so the text stays 27 units to its right at
            // every level.
            this.FolderTextBlock.Margin = new Thickness(this.FolderGroupPathImage.Margin.Left + 27, 3, 0, 0);
            this.MouseLeftButtonDown += new MouseButtonEventHandler(DirectoryGadget_MouseLeftButtonDown);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(DirectoryGadget_MouseLeftButtonUp);
        }
        public delegate void TransparentAllBackgroundDelegate(DirectoryGadget m_FolderGadget);
        /// <summary>
        /// Static, so one invocation list receives the presses of every gadget.
        /// </summary>
        private static DirectoryGadget.TransparentAllBackgroundDelegate s_TransparentAllBackground;
        public static event DirectoryGadget.TransparentAllBackgroundDelegate TransparentAllBackground
        {
            // On static accessors, Synchronized locks on the type, so subscribing from several
            // threads does not lose handlers.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                DirectoryGadget.s_TransparentAllBackground += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                DirectoryGadget.s_TransparentAllBackground -= value;
            }
        }

        public delegate void CloseHoldGridDelegate(DirectoryGadget m_FolderGadget);
        private static DirectoryGadget.CloseHoldGridDelegate s_CloseHoldGrid;
        public static event DirectoryGadget.CloseHoldGridDelegate CloseHoldGrid
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                DirectoryGadget.s_CloseHoldGrid += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                DirectoryGadget.s_CloseHoldGrid -= value;
            }
        }
        private void DirectoryGadget_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (DirectoryGadget.s_TransparentAllBackground != null)
            {
                DirectoryGadget.s_TransparentAllBackground(this);
            }
            // Set after raising the event, so a handler that resets backgrounds cannot undo this
            // highlight.
            this.Background = Brushes.LightBlue;
        }
        private void DirectoryGadget_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Compared by reference to the brush set on press, so release acts only if the press
            // was on this gadget and nothing has reset its background since.
            if (this.Background == Brushes.LightBlue && DirectoryGadget.s_CloseHoldGrid != null)
            {
                DirectoryGadget.s_CloseHoldGrid(this);
            }
        }





        private int m_Level = 1;
        private string m_FavoriteTitle = "";
        /// <summary>
        /// Public and unused within this class, so handlers can read it from the gadget they
        /// receive.
        /// </summary>
        public string m_FavoritePath = "";
    }
}
