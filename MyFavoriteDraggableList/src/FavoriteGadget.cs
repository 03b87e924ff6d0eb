/*
 * Implements one tile of a favorites grid that shows either a bookmark (URL) or a folder, and
 * turns drag-and-drop between tiles into static events for the hosting list. The constructors
 * store the title, path and URL, then SetType picks which visuals show, then InitialEvent wires
 * the mouse, drag and load handlers, in that order. During a drag, DragEnter compares the dragged
 * tile's m_Row and m_Column with this tile's to choose which separator to show. Drop turns the
 * drop into either a reorder request or a move into a folder. Because the events are static, every
 * tile raises into the same subscribers, and no tile changes its own position.
 */
using System;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Linq;
using PrireTro;

namespace MyFavoriteDraggableList
{
    /// <summary>
    /// Interaction logic for FavoriteGadget.xaml
    /// </summary>
    public partial class FavoriteGadget : UserControl
    {
        /// <summary>
        /// All eight events are static, so a subscriber attached once hears every tile; the class
        /// keeps that subscriber referenced until it detaches.
        /// </summary>
        public static event VisibleFavoriteGadgetDelegate VisibleFavoriteGadget;
        public static event VisibleFavoriteFileGadgetDelegate VisibleFavoriteFileGadget;
        public static event ChangeFavoriteOrderDelegate ChangeFavoriteOrder;
        public static event ChangeFavoriteOrderDelegate2 ChangeFavoriteOrder2;
        public static event ChangeFavoriteOrderRow1Delegate ChangeFavoriteOrder_Row_1;
        public static event HiddenAllSeparatePathCanvasDelegate HiddenAllSeparatePathCanvas;
        public static event AddFavoriteToFolderDelegate AddFavoriteToFolder;
        public static event DropActionBeginDelegate DropActionBegin;

        /// <summary>
        /// Numbered from 1, so the default value 0 is neither kind; m_Type is therefore initialised
        /// to FOLDER explicitly.
        /// </summary>
        public enum FAVORITE_PATH_TYPE
        {
            URL = 1,
            FOLDER = 2
        }
        public bool IsMyFavoriteMouseDown = false;
        public bool m_IsImageSourceChange = false;
        public bool m_IsMyWebImageMouseDown = false;
        public bool IsDeleteMyFavoriteImageMouseLeftButtonDown = false;
        public bool IsSetAsHomepageImageMouseLeftButtonDown = false;
        public bool m_IsFolderImageMouseLeftButtonDown = false;
        string FavoritesPath = Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
        /// <summary>
        /// A tile counts as a folder until SetType assigns the real kind.
        /// </summary>
        private FAVORITE_PATH_TYPE m_Type = FAVORITE_PATH_TYPE.FOLDER;
        public FAVORITE_PATH_TYPE m_MyFavoriteType
        {
            get { return m_Type; }
            set { m_Type = value; }
        }
        public string m_FavoriteTitle = "";
        public string m_FavoriteTitleNourl = "";
        public string m_FavoritePath = "";
        public string m_FavoriteURL = "";
        public string m_FavoriteImageURL = "";
        /// <summary>
        /// Grid position, assigned from outside this class. DragEnter and Drop test it with exact
        /// equality and with plus or minus 1, so it is meant to hold whole numbers such as 1.0 and
        /// 2.0.
        /// </summary>
        public double m_Row = 0;
        public double m_Column = 0;
        /// <summary>
        /// Scratch list reused by Drop. It is filled with the dragged tile and then the target,
        /// passed to ChangeFavoriteOrder, and cleared right after, so a subscriber that keeps the
        /// reference later finds it empty.
        /// </summary>
        List<FavoriteGadget> m_ChangeFavoriteOrderlist = new List<FavoriteGadget>();
        public bool m_bIsGoBackFolder = false;

        /// <summary>
        /// In every Point raised by this class, X holds a row and Y a column.
        /// </summary>
        public delegate void VisibleFavoriteGadgetDelegate(Point _FavoriteGadgetsPoint);
        public delegate void VisibleFavoriteFileGadgetDelegate(Point _VisibleFavoriteFileGadgetPoint);
        public delegate void ChangeFavoriteOrderDelegate(List<FavoriteGadget> _FavoriteGadgets);
        /// <summary>
        /// DropTo is the tile that was dropped on, and DropFrom is the dragged tile.
        /// </summary>
        public delegate void ChangeFavoriteOrderDelegate2(FavoriteGadget DropTo, FavoriteGadget DropFrom);
        public delegate void ChangeFavoriteOrderRow1Delegate(Point _FavoriteGadgetsPoint, FavoriteGadget _FavoriteGadget);
        public delegate void HiddenAllSeparatePathCanvasDelegate();
        public delegate void AddFavoriteToFolderDelegate(string m_FavoriteURL, string m_FavoriteTitleNourl, string m_FavoriteFolderPath, string m_FavoriteURLPath,string ImageURL);
        public delegate void DropActionBeginDelegate();

        public string m_homepageGUID = "";

        /// <summary>
        /// Builds a tile with m_bIsGoBackFolder left false. InitialSetting must come before
        /// SetType, because SetType copies the stored titles into the label.
        /// </summary>
        public FavoriteGadget(FAVORITE_PATH_TYPE FavoritePathState, string FavoriteTitle, string FavoritePath, string FavoriteURL, string _homepageGUID)
        {
            InitializeComponent();
            InitialSetting(FavoriteTitle, FavoritePath, FavoriteURL);
            SetType(FavoritePathState);
            InitialEvent();
            // Highlight the homepage button when this bookmark is the homepage
            m_homepageGUID = _homepageGUID;
            // The pressed image marks the homepage only for a URL tile whose URL equals
            // PrireTro.RegisterHelper.sFirstHomePage, and only while
            // PrireTro.WM_Win32.bEnableSetClipAsHomePage is false.
            if (this.m_MyFavoriteType == FAVORITE_PATH_TYPE.URL
                && PrireTro.WM_Win32.bEnableSetClipAsHomePage == false
                && PrireTro.RegisterHelper.sFirstHomePage.Equals(this.m_FavoriteURL))
                this.AddAsHomePageImage_Press.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Same as the other constructor, but sets m_bIsGoBackFolder before SetType, which reads it
        /// to show Path_35 on a folder tile. Setting it after SetType would leave that shape
        /// hidden.
        /// </summary>
        public FavoriteGadget(FAVORITE_PATH_TYPE FavoritePathState, string FavoriteTitle, string FavoritePath, string FavoriteURL, string _homepageGUID , bool bIsGoBackFolder)
        {
            InitializeComponent();
            InitialSetting(FavoriteTitle, FavoritePath, FavoriteURL);
            this.m_bIsGoBackFolder = bIsGoBackFolder;
            SetType(FavoritePathState);
            InitialEvent();
            m_homepageGUID = _homepageGUID;
            // Highlight the homepage button when this bookmark is the homepage
            if (this.m_MyFavoriteType == FAVORITE_PATH_TYPE.URL
                && PrireTro.WM_Win32.bEnableSetClipAsHomePage == false 
                && PrireTro.RegisterHelper.sFirstHomePage.Equals(this.m_FavoriteURL))
                this.AddAsHomePageImage_Press.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Keeps the title as given in m_FavoriteTitle. It derives m_FavoriteTitleNourl by cutting
        /// the last four characters whenever the lower-cased title contains ".url"; for example,
        /// "News.URL" becomes "News". FavoriteTitle must not be null, because ToLower is called on
        /// it.
        /// </summary>
        void InitialSetting(string FavoriteTitle, string FavoritePath, string FavoriteURL)
        {
            m_FavoriteTitle = FavoriteTitle;
            if ((FavoriteTitle.ToLower().Contains(".url")) && (FavoriteTitle.Length > 3))
            {
                for (int i = 0; i < 4; i++)
                {
                    FavoriteTitle = FavoriteTitle.Remove(FavoriteTitle.Length - 1);
                }

            }

            m_FavoriteTitleNourl = FavoriteTitle;

            m_FavoritePath = FavoritePath;
            m_FavoriteURL = FavoriteURL;
        }

        void InitialEvent()
        {
            m_File.MouseEnter += new MouseEventHandler(CustomPhotoRectangle_MouseEnter);
            m_File.MouseLeave += new MouseEventHandler(CustomPhotoRectangle_MouseLeave);

            // Drag feedback and drops are handled on the whole tile, not just on its image.
            this.DragEnter += new DragEventHandler(FavoriteGadget_DragEnter);
            this.DragLeave += new DragEventHandler(FavoriteGadget_DragLeave);
            // Handlers run in the order they are added, so on a URL tile Drop1 raises its event
            // before the lambda below raises its own.
            this.Drop += new DragEventHandler(FavoriteGadget_Drop1);
            // Drop1 raises ChangeFavoriteOrder2 (the list's one-step swap), Drop raises
            // ChangeFavoriteOrder and ChangeFavoriteOrder_Row_1 (the row and column reorder); each
            // list subscribes to one kind. A drop on a folder is moved into it by Drop1 alone.
            this.Drop += (s, e) => { if (m_MyFavoriteType != FAVORITE_PATH_TYPE.FOLDER) FavoriteGadget_Drop(s, e); };

            AddAsHomePageImage.MouseLeftButtonDown += new MouseButtonEventHandler(AddAsHomePageImage_MouseLeftButtonDown);
            AddAsHomePageImage.MouseLeftButtonUp += new MouseButtonEventHandler(AddAsHomePageImage_MouseLeftButtonUp);
            AddAsHomePageImage.MouseEnter += new MouseEventHandler(AddAsHomePageImage_MouseEnter);
            AddAsHomePageImage.MouseLeave += new MouseEventHandler(AddAsHomePageImage_MouseLeave);

            DeleteMyFavoriteImage.MouseLeftButtonDown += new MouseButtonEventHandler(DeleteMyFavoriteImage_MouseLeftButtonDown);
            DeleteMyFavoriteImage.MouseLeftButtonUp += new MouseButtonEventHandler(DeleteMyFavoriteImage_MouseLeftButtonUp);
            DeleteMyFavoriteImage.MouseEnter += new MouseEventHandler(DeleteMyFavoriteImage_MouseEnter);
            DeleteMyFavoriteImage.MouseLeave += new MouseEventHandler(DeleteMyFavoriteImage_MouseLeave);

            FolderImage.MouseLeftButtonDown += new MouseButtonEventHandler(FolderImage_MouseLeftButtonDown);
            FolderImage.MouseEnter += new MouseEventHandler(FolderImage_MouseEnter);
            FolderImage.MouseLeave += new MouseEventHandler(FolderImage_MouseLeave);
            FolderImage.DragEnter += new DragEventHandler(FolderImage_DragEnter);
            FolderImage.DragLeave += new DragEventHandler(FolderImage_DragLeave);

            // Loaded re-attaches the display-settings handler and Unloaded detaches it, so the
            // static SystemEvents event does not keep a removed tile alive.
            this.Loaded += new RoutedEventHandler(FavoriteGadget_Loaded);
            this.Unloaded += new RoutedEventHandler(FavoriteGadget_Unloaded);

            m_File.MouseLeftButtonDown += new MouseButtonEventHandler(m_File_MouseLeftButtonDown);
            // Attached to the whole tile rather than to m_File, so releasing the button anywhere
            // on the tile clears both press flags and the hover border.
            this.MouseLeftButtonUp += new MouseButtonEventHandler(m_File_MouseLeftButtonUp);
        }

        private void FavoriteGadget_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_IsFolderImageMouseLeftButtonDown = true;
        }

        private void initialImage_MouseLeave(object sender, MouseEventArgs e)
        {
            HoverBorder.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void initialImage_MouseEnter(object sender, MouseEventArgs e)
        {
            HoverBorder.Visibility = System.Windows.Visibility.Visible;
        }

        private void FolderImage_DragEnter(object sender, DragEventArgs e)
        {
            FolderImage_Hover.Visibility = System.Windows.Visibility.Visible;
            HoverBorder.Visibility = System.Windows.Visibility.Visible;
        }

        private void FolderImage_DragLeave(object sender, DragEventArgs e)
        {
            FolderImage_Hover.Visibility = System.Windows.Visibility.Collapsed;
            HoverBorder.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Sets the public press flag and shows the pressed folder look; m_File_MouseLeftButtonUp
        /// clears the flag again.
        /// </summary>
        private void FolderImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_IsFolderImageMouseLeftButtonDown = true;
            HoverBorder.Visibility = System.Windows.Visibility.Visible;
            FolderImage_Press.Visibility = System.Windows.Visibility.Visible;
        }

        private void FolderImage_MouseEnter(object sender, MouseEventArgs e)
        {
            HoverBorder.Visibility = System.Windows.Visibility.Visible;
            FolderImage_Hover.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Leaving also removes the pressed look, so a press that ends outside the folder image
        /// does not stay drawn.
        /// </summary>
        private void FolderImage_MouseLeave(object sender, MouseEventArgs e)
        {
            HoverBorder.Visibility = System.Windows.Visibility.Collapsed;
            FolderImage_Hover.Visibility = System.Windows.Visibility.Collapsed;
            FolderImage_Press.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Nothing here deletes anything; the handler only records the press in a public flag and
        /// shows the pressed image.
        /// </summary>
        private void DeleteMyFavoriteImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsDeleteMyFavoriteImageMouseLeftButtonDown = true;
            DeleteMyFavoriteImage_Press.Visibility = System.Windows.Visibility.Visible;
        }

        private void DeleteMyFavoriteImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            IsDeleteMyFavoriteImageMouseLeftButtonDown = false;
        }

        private void DeleteMyFavoriteImage_MouseEnter(object sender, MouseEventArgs e)
        {
            DeleteMyFavoriteImage_Hover.Visibility = System.Windows.Visibility.Visible;
        }

        private void DeleteMyFavoriteImage_MouseLeave(object sender, MouseEventArgs e)
        {
            DeleteMyFavoriteImage_Hover.Visibility = System.Windows.Visibility.Collapsed;
            DeleteMyFavoriteImage_Press.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void AddAsHomePageImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsSetAsHomepageImageMouseLeftButtonDown = true;
            AddAsHomePageImage_Press.Visibility = System.Windows.Visibility.Visible;
        }

        private void AddAsHomePageImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            IsSetAsHomepageImageMouseLeftButtonDown = false;
        }

        private void AddAsHomePageImage_MouseEnter(object sender, MouseEventArgs e)
        {
            AddAsHomePageImage_Hover.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Hides the pressed image on leave unless this tile passes the constructor's homepage
        /// test. That way the homepage highlight survives the mouse passing over it.
        /// </summary>
        private void AddAsHomePageImage_MouseLeave(object sender, MouseEventArgs e)
        {
            AddAsHomePageImage_Hover.Visibility = System.Windows.Visibility.Collapsed;
            if (PrireTro.WM_Win32.bEnableSetClipAsHomePage || (!this.m_FavoriteURL.Equals(PrireTro.RegisterHelper.sFirstHomePage)))
                AddAsHomePageImage_Press.Visibility = System.Windows.Visibility.Collapsed;            
        }

        void m_File_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_IsMyWebImageMouseDown = true;
        }

        void m_File_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            m_IsMyWebImageMouseDown = false;
            m_IsFolderImageMouseLeftButtonDown = false;
            HoverBorder.Visibility = System.Windows.Visibility.Collapsed;

        }

        /// <summary>
        /// The button hover appears only on URL tiles; folder tiles get just the border.
        /// </summary>
        void CustomPhotoRectangle_MouseEnter(object sender, MouseEventArgs e)
        {
            HoverBorder.Visibility = System.Windows.Visibility.Visible;
            if (m_MyFavoriteType == FAVORITE_PATH_TYPE.URL)
                {
                    Btn_Hover.Visibility = System.Windows.Visibility.Visible;
                }
            }

            void CustomPhotoRectangle_MouseLeave(object sender, MouseEventArgs e)
            {
                HoverBorder.Visibility = System.Windows.Visibility.Collapsed;
                Btn_Hover.Visibility = System.Windows.Visibility.Collapsed;
            }

            public void VisibleSeparatePathCanvas()
            {
                SeparatePathCanvas.Visibility = System.Windows.Visibility.Visible;
            }

            /// <summary>
            /// Reads the dragged tile from the drag data and ignores drags that carry no
            /// FavoriteGadget. Dropping a tile on itself or on its direct neighbour in the same
            /// column would not change the order, so those cases hide every separator instead of
            /// showing one.
            /// </summary>
            void FavoriteGadget_DragEnter(object sender, DragEventArgs e)
            {
                Point p;
                FavoriteGadget _FavoriteGadget = e.Data.GetData(typeof(FavoriteGadget)) as FavoriteGadget;
                if (_FavoriteGadget == null)
                    return;

                if (this.Equals(_FavoriteGadget))
                {
                    if (HiddenAllSeparatePathCanvas != null)
                    {
                        HiddenAllSeparatePathCanvas();
                    }
                    return;
                }
                else
                {

                    // For example, a tile dragged from row 2, column 3 onto this tile at row 1,
                    // column 3 matches here (2 - 1 == 1), so no separator appears.
                    if ((_FavoriteGadget.m_Column == this.m_Column) &&
                        (_FavoriteGadget.m_Row - 1 == this.m_Row))
                    {
                        if (HiddenAllSeparatePathCanvas != null)
                        {
                            HiddenAllSeparatePathCanvas();
                        }
                        return;
                    }
                    else if ((_FavoriteGadget.m_Column == this.m_Column) &&
                        (_FavoriteGadget.m_Row + 1 == this.m_Row))
                    {
                        if (HiddenAllSeparatePathCanvas != null)
                        {
                            HiddenAllSeparatePathCanvas();
                        }
                        return;
                    }
                    // A folder in row 0 raises VisibleFavoriteFileGadget for the row below, in the
                    // same column; column 2 gives (1, 2). A non-folder tile in row 0 falls through
                    // to the last branch and shows its own separator.
                    if (this.m_Row == 0 && this.m_MyFavoriteType == FAVORITE_PATH_TYPE.FOLDER)
                    {
                        p = new Point();
                        p.X = (this.m_Row + 1);
                        p.Y = this.m_Column;
                        if (VisibleFavoriteFileGadget != null)
                        {
                            VisibleFavoriteFileGadget(p);
                        }
                    }
                    else if (this.m_Row == 1)
                    {
                        // A tile in row 1 points at the row above: X = 0 and Y = this column.
                        p = new Point();
                        p.X = (this.m_Row - 1);
                        p.Y = this.m_Column;
                        if (VisibleFavoriteGadget != null)
                        {
                            VisibleFavoriteGadget(p);
                        }
                    }
                    else
                    {
                        SeparatePathCanvas.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }

            /// <summary>
            /// Attached only through the lambda in InitialEvent, which skips folder tiles. A target
            /// in row 1 raises ChangeFavoriteOrder_Row_1 with (0, column) and the dragged tile; any
            /// other row raises ChangeFavoriteOrder with the two-item list.
            /// </summary>
            void FavoriteGadget_Drop(object sender, DragEventArgs e)
            {
                // handling when dropping the bookmark above.
                FavoriteGadget _FavoriteGadget = e.Data.GetData(typeof(FavoriteGadget)) as FavoriteGadget;
                if (_FavoriteGadget == null)
                    return;

                if (this.m_MyFavoriteType == FAVORITE_PATH_TYPE.FOLDER)
                {
                    if (DropActionBegin != null)
                    {
                        DropActionBegin();
                    }
                    if (AddFavoriteToFolder != null)
                    {
                        AddFavoriteToFolder(_FavoriteGadget.m_FavoriteURL, _FavoriteGadget.m_FavoriteTitleNourl, this.m_FavoritePath, _FavoriteGadget.m_FavoritePath, _FavoriteGadget.m_FavoriteImageURL);
                    }
                }
                else
                {
                    if (this.m_Row == 1)
                    {
                        Point p;
                        p = new Point();
                        p.X = (this.m_Row - 1);
                        p.Y = this.m_Column;
                        if (ChangeFavoriteOrder_Row_1 != null)
                        {
                            ChangeFavoriteOrder_Row_1(p, _FavoriteGadget);
                        }
                    }
                    else
                    {
                        m_ChangeFavoriteOrderlist.Add(_FavoriteGadget);
                        m_ChangeFavoriteOrderlist.Add(this);
                        if (ChangeFavoriteOrder != null)
                        {
                            ChangeFavoriteOrder(m_ChangeFavoriteOrderlist);
                        }
                    }

                    // Cleared after the event returns, so each drop starts from an empty list and
                    // subscribers have the list only for the duration of the call.
                    m_ChangeFavoriteOrderlist.Clear();
                }
            }

            /// <summary>
            /// Attached directly to Drop, so it runs for both kinds of tile. On a folder,
            /// DropActionBegin is raised before AddFavoriteToFolder. Its arguments are the dragged
            /// tile's URL, its title without ".url", this folder's path, the dragged tile's own
            /// path, and its image URL.
            /// </summary>
            void FavoriteGadget_Drop1(object sender, DragEventArgs e)
            {
                // handling when dropping the bookmark above.
                FavoriteGadget _FavoriteGadget = e.Data.GetData(typeof(FavoriteGadget)) as FavoriteGadget;
                if (_FavoriteGadget == null)
                    return;

                if (this.m_MyFavoriteType == FAVORITE_PATH_TYPE.FOLDER)
                {
                    if (DropActionBegin != null)
                    {
                        DropActionBegin();
                    }
                    if (AddFavoriteToFolder != null)
                    {
                        AddFavoriteToFolder(_FavoriteGadget.m_FavoriteURL, _FavoriteGadget.m_FavoriteTitleNourl, this.m_FavoritePath, _FavoriteGadget.m_FavoritePath, _FavoriteGadget.m_FavoriteImageURL);
                    }
                }             
                else
                {
                    // The sender is this tile, because the handler is attached to this.Drop. It is
                    // passed as DropTo, and the dragged tile is passed as DropFrom.
                    FavoriteGadget SenderFavoriteGadget = sender as FavoriteGadget;
                    if (ChangeFavoriteOrder2 != null)
                        ChangeFavoriteOrder2(SenderFavoriteGadget, _FavoriteGadget);

                    m_ChangeFavoriteOrderlist.Clear();
                }
            }

            /// <summary>
            /// Hides only this tile's separator; separators shown on other tiles through the static
            /// events stay as they are.
            /// </summary>
            void FavoriteGadget_DragLeave(object sender, DragEventArgs e)
            {
                SeparatePathCanvas.Visibility = System.Windows.Visibility.Collapsed;
            }

            /// <summary>
            /// Portrait means the primary screen is narrower than it is tall; a square screen
            /// counts as landscape.
            /// </summary>
            bool m_IsPortrait
            {
                get
                {
                    return SystemParameters.PrimaryScreenWidth < SystemParameters.PrimaryScreenHeight;
                }
            }

            /// <summary>
            /// Runs on every display change, so rotating the screen switches the title between 20
            /// (portrait) and 10.
            /// </summary>
            void DisplaySettingsChanged(object sender, EventArgs e)
            {
                if (m_IsPortrait)
                {
                    MyFavoriteName.FontSize = 20;
                }
                else
                {
                    MyFavoriteName.FontSize = 10;
                }
            }

            /// <summary>
            /// Removing before adding keeps at most one subscription, even when SetType has already
            /// attached the handler or the tile is loaded again. The direct call then applies the
            /// current orientation at once.
            /// </summary>
            private void FavoriteGadget_Loaded(object sender, RoutedEventArgs e)
            {
                Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= new EventHandler(DisplaySettingsChanged);
                Microsoft.Win32.SystemEvents.DisplaySettingsChanged += new EventHandler(DisplaySettingsChanged);
                DisplaySettingsChanged(this, EventArgs.Empty);
            }

            private void FavoriteGadget_Unloaded(object sender, RoutedEventArgs e)
            {
                Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= new EventHandler(DisplaySettingsChanged);
            }

            private void SetType(FAVORITE_PATH_TYPE type)
            {
                // Remove anyway to avoid add more than one time.
                Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= new EventHandler(DisplaySettingsChanged);
                Microsoft.Win32.SystemEvents.DisplaySettingsChanged += new EventHandler(DisplaySettingsChanged);

                if(m_IsPortrait)
                {
                    MyFavoriteName.FontSize = 20;
                }
                else
                {
                    MyFavoriteName.FontSize = 10;
                }

                m_MyFavoriteType = type;

                // URL tiles show the image and the shortened title; folder tiles show the folder
                // image and the full title.
                switch (m_MyFavoriteType)
                {
                    case FAVORITE_PATH_TYPE.URL:
                        m_File.Visibility = Visibility.Visible;
                        FolderImage.Visibility = Visibility.Collapsed;
                        MyFavoriteName.Text = m_FavoriteTitleNourl;
                        MyFavoriteName.Visibility = Visibility.Visible;
                        break;
                    case FAVORITE_PATH_TYPE.FOLDER:
                        m_File.Visibility = Visibility.Collapsed;
                        FolderImage.Visibility = Visibility.Visible;

                        if (m_bIsGoBackFolder == true)
                        {
                            this.Path_35.Visibility = System.Windows.Visibility.Visible;
                        }


                        MyFavoriteName.Text = m_FavoriteTitle;
                        MyFavoriteName.Visibility = Visibility.Visible;
                        break;
                }
            }

            /// <summary>
            /// Decodes the image at 20 pixels less than CustomPhotoRectangle in each direction; a
            /// 120 by 100 rectangle, for example, decodes at 100 by 80. Height and Width must be
            /// set to numbers, because Convert.ToInt32 throws on NaN. OnLoad reads the whole image
            /// at EndInit, so the file is not held open afterwards.
            /// </summary>
            public void SetImageSource(string FavoriteImagePath)
            {
                BitmapImage Image;
                
                Image = new BitmapImage();
                Image.BeginInit();
                // Limit the decoded size to avoid "Overall image size is too large"
                Image.DecodePixelHeight = Convert.ToInt32((CustomPhotoRectangle.Height - 20));
                Image.DecodePixelWidth = Convert.ToInt32((CustomPhotoRectangle.Width - 20));
                Image.UriSource = new Uri(FavoriteImagePath, UriKind.RelativeOrAbsolute);
                Image.CacheOption = BitmapCacheOption.OnLoad;
                Image.EndInit();
                CustomPhotoRectangle.Source = Image;
            }

            /// <summary>
            /// Write-only switch between two title layouts. True places white, left-aligned text at
            /// left -60, top -34, 180.75 wide; false restores black, centred text at left -50, top
            /// -15, 159 wide. Both layouts use WrapWithOverflow.
            /// </summary>
            public bool bResetTitleLocation
            {
                set
                {
                    if (value)
                    {
                        Canvas.SetLeft(this.MyFavoriteName, -60);
                        Canvas.SetTop(this.MyFavoriteName, -34);
                        this.MyFavoriteName.Width = 180.75;
                        this.MyFavoriteName.Height = 21.4;
                        this.MyFavoriteName.Foreground = Brushes.White;
                        this.MyFavoriteName.TextAlignment = TextAlignment.Left;
                        this.MyFavoriteName.TextWrapping = TextWrapping.WrapWithOverflow;                        
                        
                    }
                    else
                    {
                        Canvas.SetLeft(this.MyFavoriteName, -50);
                        Canvas.SetTop(this.MyFavoriteName, -15);
                        this.MyFavoriteName.Width = 159;
                        this.MyFavoriteName.Height = 34.05;
                        this.MyFavoriteName.Foreground = Brushes.Black;
                        this.MyFavoriteName.TextAlignment = TextAlignment.Center;
                        this.MyFavoriteName.TextWrapping = TextWrapping.WrapWithOverflow;
                    }
                }
            }
        }
    }
