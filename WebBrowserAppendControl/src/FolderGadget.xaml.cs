/*
 * A folder row in the favorites list: shows its title indented by nesting level and raises static
 * events on click so other code can react.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WebBrowserAppendControl
{
    /// <summary>
    /// FolderGadget.xaml に対する相互作用ロジック
    /// </summary>

    public partial class FolderGadget : UserControl
    {
        int m_Level = 1;
        string m_FavoriteTitle = "";
        public string m_FavoritePath = "";
        public FolderGadget(int level, string favoriteTitle, string favoritePath)
        {
            this.InitializeComponent();

            this.m_Level = level;
            this.m_FavoriteTitle = favoriteTitle;
            this.m_FavoritePath = favoritePath;

            FolderTextBlock.Text = m_FavoriteTitle;

            // Level 1 moves the image 20 left of its XAML margin and each deeper level adds 30;
            // e.g. a XAML left of 20 at level 3 gives 20 - 20 + 60 = 60, and the text then sits at
            // 87.
            FolderGroupPathImage.Margin = new Thickness(
                FolderGroupPathImage.Margin.Left - 20 + 30 * (m_Level-1)
                , 0, 0, 0);
            FolderTextBlock.Margin = new Thickness(FolderGroupPathImage.Margin.Left + 27,3, 0, 0);

            this.MouseLeftButtonDown += new MouseButtonEventHandler(FolderGadget_MouseLeftButtonDown);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(FolderGadget_MouseLeftButtonUp);
        }

        public delegate void TransparentAllBackgroundDelegate(FolderGadget m_FolderGadget);
        public static event TransparentAllBackgroundDelegate TransparentAllBackground;
        public delegate void CloseHoldGridDelegate(FolderGadget m_FolderGadget);
        public static event CloseHoldGridDelegate CloseHoldGrid;

        /// <summary>
        /// The row is coloured after the event is raised, so LightBlue is applied after whatever
        /// the handlers change.
        /// </summary>
        void FolderGadget_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (TransparentAllBackground != null)
            {
                TransparentAllBackground(this);
            }
            this.Background = Brushes.LightBlue;
        }
        void FolderGadget_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // This compares against the shared Brushes.LightBlue instance, so CloseHoldGrid is
            // raised only when this row still carries the brush set on press.
            if (this.Background == Brushes.LightBlue)
            {
                if (CloseHoldGrid != null)
                {
                    CloseHoldGrid(this);
                }
            }
        }

    }
}
