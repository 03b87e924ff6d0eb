/*
 * Shows the Windows Favorites folder as a scrolling strip of tiles in a ListBox3D_H, with one tile
 * per subfolder and one per file that yields a link. It lets the user open folders, launch links,
 * delete entries, set a homepage and drag tiles into a new order. GetFavoriteWebURL rebuilds the
 * strip for one folder: AddDirIntoBrowser adds folder tiles first, then file tiles follow in the
 * order saved in a per-folder XML file, and files not in that file are appended in sorted order.
 * Custom tile images live in a second XML file, which ReadFavoritePage loads into m_MyFavoritelist
 * and RecordFavoriteInXML rewrites, each behind a per-user named mutex. Gadget events arrive
 * through static FavoriteGadget events hooked in InitialEvent, and a FileSystemWatcher queues full
 * rebuilds on the dispatcher when the tree changes. m_FavoriteOrder must mirror the slider's item
 * order, because the row and column lookups and the saved order both read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.IO;
using System.Xml;
using System.Collections;
using System.Threading;
using ListBoxControl3D;
using PrireTro;

namespace MyFavoriteDraggableList
{
    public partial class MyFavoriteDraggableListControl : UserControl
    {
        /// <summary>
        /// Raised by target whenever the slider scrolls, with the slider's offset rate as the
        /// position; every raise in this class passes 0 as FavoriteOrHistory.
        /// </summary>
        public delegate void SetScrollBarPositionDelegate(double ScrollBarPosition, int FavoriteOrHistory);
        public event SetScrollBarPositionDelegate SetScrollBarPosition;

        /// <summary>
        /// Raised by SetFadeOutLeftAndRights after each rebuild: true when the strip holds more
        /// tiles than iMaxItemCount, false otherwise. The second argument is always 0 here.
        /// </summary>
        public delegate void SetFadeOutLeftAndRightDelegate(bool SetFadeOutLeftAndRight, int FavoriteOrHistory);
        public event SetFadeOutLeftAndRightDelegate SetFadeOutLeftAndRight;

        public enum MYFAVORITE_TYPE
        {
            Normal = 0,
            EditMode
        }

        /// <summary>
        /// Extensions accepted by IsSupportedExtension; the path's extension is lower-cased before
        /// the comparison, so an upper-case extension matches too.
        /// </summary>
        private string[] m_szExtNames = {".url"};

        /// <summary>
        /// Backing field of m_FavoriteType. EditMode allows dragging, reveals the delete and
        /// homepage buttons, and stops tile clicks from launching links.
        /// </summary>
        private MYFAVORITE_TYPE m_Type;
        /// <summary>
        /// sGetURL and sGetWebID are shared out-parameters for ReadWebURL, which assigns sGetURL
        /// only when it finds and parses a "URL=" line. After a failed read the field still holds
        /// the link from the previous call.
        /// </summary>
        private string sGetURL = "";
        private string sGetWebID = "";
        private string FavoriteTitle = "";
        /// <summary>
        /// Root of the Favorites tree. GetFavoriteTitle strips this prefix, GetAllFavoriteURL
        /// starts its recursion here, and EditMyFavoriteData treats it as the top level that cannot
        /// be left.
        /// </summary>
        private string FavoritesPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Favorites);
        private const string FAVORITEPATHTITLE = @"目前路徑: ";
        /// <summary>
        /// Stack of earlier path-block texts: a folder click pushes the current text, and
        /// EditMyFavoriteData pops the last one to go back up a level.
        /// </summary>
        public List<string> m_StoreMyFavoriteTitlePathBlockList = new List<string>();
        private Point m_pMouseStartPoint = new Point();
        public ListBox3D_H pictureSlider;

        /// <summary>
        /// Folder the strip is currently showing. RecordFavoriteNewOrderInXML names its order file
        /// after this path, so it has to be updated before GetFavoriteWebURL runs for a new folder.
        /// </summary>
        private string m_CurrentFavoritesPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Favorites);
        /// <summary>
        /// Folder and file paths placed on the strip. UpdateFavoriteFile queues a rebuild only when
        /// a renamed item's old path appears in this list.
        /// </summary>
        public List<string> m_CurrentFavoritePathList = new List<string>();
                
        /// <summary>
        /// Gadgets in the same order as the slider's items, kept aligned by appending in step with
        /// pictureSlider.add. The reorder handlers, the row and column lookups and
        /// RecordFavoriteNewOrderInXML all depend on that alignment.
        /// </summary>
        public List<FavoriteGadget> m_FavoriteOrder = new List<FavoriteGadget>();
        /// <summary>
        /// Scratch copy used by FavoriteLayerGadget_ChangeFavoriteOrder to hold the new order while
        /// the strip is cleared and refilled; it is emptied again straight after.
        /// </summary>
        public List<FavoriteGadget> m_FavoriteOrderTMP = new List<FavoriteGadget>();
        /// <summary>
        /// Set to false by FavoriteGadget_DropActionBegin and back to true by
        /// FavoriteGadget_DropActionOver. m_MyFavoriteGadget_MouseMove starts no new drag while it
        /// is false.
        /// </summary>
        private bool m_IsDropOver = true;

        /// <summary>
        /// Tile count above which the strip counts as overflowing, used by SetFadeOutLeftAndRights
        /// and GetpictureSliderCount. The sized constructor lowers it to 4.
        /// </summary>
        public int iMaxItemCount = 8;

        /// <summary>
        /// Every gadget created for the current strip. It is used for bulk state changes such as
        /// resetting press flags, toggling edit buttons and applying new images.
        /// </summary>
        public List<FavoriteGadget> m_FavoriteGadgetTmp = new List<FavoriteGadget>();

        /// <summary>
        /// Entries read from the tile-image XML by ReadFavoritePage; a lookup by URL gives a tile
        /// its saved picture. It is cleared and reread after each RecordFavoriteInXML so it matches
        /// the file.
        /// </summary>
        private List<CWebBrowserTag> m_MyFavoritelist = new List<CWebBrowserTag>();
        /// <summary>
        /// Entries read by ReadFavoriteNewOrder from the current folder's order file, in saved
        /// order.
        /// </summary>
        private List<CWebBrowserTag> m_FavoriteNewOrderlist = new List<CWebBrowserTag>();

        /// <summary>
        /// Tile-image XML under WM_WINDOWNAME.APPDATA. Every access strips a "file:\" prefix from
        /// the path before opening the file.
        /// </summary>
        private static string sWebHistoryXMLFilePath = WM_WINDOWNAME.APPDATA + "AlririoBrowserFavorite.xml";
        private static int HistoryItemCount = 0;
        /// <summary>
        /// Static list of every link found anywhere under the Favorites tree. It is shared by all
        /// instances and filled asynchronously by SetAllFavoriteInfoList.
        /// </summary>
        public static List<CWebBrowserTag> m_AllFavoriteInfoList = new List<CWebBrowserTag>();

        /// <summary>
        /// True only in the sized constructor; copied into each new gadget's bResetTitleLocation.
        /// </summary>
        private bool bNeedSetTitleLocation = false;
        private Point positionNow = new Point();
        public delegate void LaunchWebBrowserDelegate(string _WebURL);
        public static event LaunchWebBrowserDelegate LaunchWebBrowser;
        public delegate void StoreCurrentFavoritePathDelegate(string CurrentFavoritePath);
        public static event StoreCurrentFavoritePathDelegate StoreCurrentFavoritePath;
        public FavoriteGadget gadget;
        public FrameworkElement DragScope;
        private DragAdorner _adorner;
        private AdornerLayer _layer;
        public string m_fullpathtmp = "";
        public string m_webtitletmp = "";

        /// <summary>
        /// Static cache from a link URL to the image last applied by UpdateInitialPicture;
        /// GetFavoriteWebURL reapplies these images after each rebuild. A URL is only added when
        /// absent, so a later image for the same URL does not replace the cached one.
        /// </summary>
        public static Dictionary<string, System.Windows.Media.ImageSource> m_FavoritePathImageSource = new Dictionary<string, ImageSource>();

        /// <summary>
        /// Window whose content becomes the drag scope. StartDragInProcAdorner needs this, or an
        /// already set DragScope, before it can start a drag.
        /// </summary>
        public Window m_Window = null;
        private bool bException = false;

        /// <summary>
        /// Shared holder for the sorted enumerations that several methods reuse; it is set back to
        /// null when they finish.
        /// </summary>
        private IEnumerable<string> sorted;
        /// <summary>
        /// Each read or write of the XML files opens a new Mutex on the same per-user name and
        /// stores it here before waiting on it.
        /// </summary>
        public static System.Threading.Mutex mWebHistoryXMLMutex;
        public static System.Threading.Mutex mWebBrowserFavoriteNewOrderXMLMutex;
        /// <summary>
        /// Builds the default control. ReadFavoritePage runs first so that m_MyFavoritelist can
        /// supply saved images to later scans. InitialEvent hooks the swap-style reorder handler
        /// and watches the Favorites root, SetDL3D creates the slider, and SetAllFavoriteInfoList
        /// queues the background scan. No tiles are created here; they appear once
        /// GetFavoriteWebURL runs.
        /// </summary>
        public MyFavoriteDraggableListControl()
        {
            InitializeComponent();

            ReadFavoritePage();
            // The path block always starts with FAVORITEPATHTITLE, and EditMyFavoriteData relies
            // on that prefix to recover the folder path.
            MyFavoritePathBlock.Text = FAVORITEPATHTITLE + FavoritesPath;
            InitialEvent();
            SetDL3D();
            SetAllFavoriteInfoList();
            this.Background = new SolidColorBrush(Color.FromArgb(255, 174, 167, 141));
        }

        /// <summary>
        /// Builds the compact variant sized to UISize. The strip overflows after 4 tiles, and each
        /// gadget gets bResetTitleLocation set. The insert-style reorder handlers are hooked, and
        /// both the watcher and m_CurrentFavoritesPath point at the Links subfolder of Favorites.
        /// </summary>
        public MyFavoriteDraggableListControl(Size UISize)
        {
            InitializeComponent();

            iMaxItemCount = 4;
          
            gridLayout.Width = this.Width = UISize.Width;
            gridLayout.Height = this.Height = UISize.Height;

            bNeedSetTitleLocation = true;

            ReadFavoritePage();
            MyFavoritePathBlock.Text = FAVORITEPATHTITLE + FavoritesPath;
            InitialEvent(FavoritesPath + "\\Links");
            
            // The slider is created here rather than by SetDL3D, moved up 15 units and given a
            // scroll bar; scroll offsets go out through target as in the default layout.
            pictureSlider = new ListBox3D_H(false, 4);
            gridLayout.Children.Add(pictureSlider);
            pictureSlider.Margin = new Thickness(0, -15, 0, 0);
            pictureSlider.ScrollOffSetEvent += new ListBox3D_H.m_ScrollOffSetHandler(target);

            SetAllFavoriteInfoList();

            pictureSlider.bCanShowScrollBar = true;
            pictureSlider.DisableScrollBar = false;
        }

        /// <summary>
        /// Creates the slider for the default constructor, adds it to the grid with the control's
        /// background colour, and forwards its scroll offset through target.
        /// </summary>
        private void SetDL3D()
        {
            pictureSlider = new ListBox3D_H(true, 4);
            gridLayout.Children.Add(pictureSlider);
            pictureSlider.Background = new SolidColorBrush(Color.FromArgb(255, 174, 167, 141));
            pictureSlider.ScrollOffSetEvent += new ListBox3D_H.m_ScrollOffSetHandler(target);
        }

        #region Initial My Favorite
        /// <summary>
        /// Hooks the handlers for the default layout. The FavoriteGadget events are static, so each
        /// constructed control adds its own handlers and receives events raised by every gadget,
        /// not only its own. This overload uses ChangeFavoriteOrder2, which removes and reinserts a
        /// tile, and watches the whole Favorites root.
        /// </summary>
        private void InitialEvent()
        {
            this.MouseLeftButtonUp += new MouseButtonEventHandler(MyFavoriteDListCanvas_MouseLeftButtonUp);
            FavoriteGadget.ChangeFavoriteOrder2 += new FavoriteGadget.ChangeFavoriteOrderDelegate2(FavoriteLayerGadget_ChangeFavoriteOrder2);
            FavoriteGadget.VisibleFavoriteGadget += new FavoriteGadget.VisibleFavoriteGadgetDelegate(FavoriteGadget_VisibleFavoriteGadget);
            FavoriteGadget.VisibleFavoriteFileGadget += new FavoriteGadget.VisibleFavoriteFileGadgetDelegate(FavoriteGadget_Visible_File_FavoriteGadget);
            FavoriteGadget.HiddenAllSeparatePathCanvas += new FavoriteGadget.HiddenAllSeparatePathCanvasDelegate(HiddenAllSeparatePathCanvas);
            FavoriteGadget.DropActionBegin += new FavoriteGadget.DropActionBeginDelegate(FavoriteGadget_DropActionBegin);
            FileSystemWatcher(FavoritesPath, "Google");
         }


        /// <summary>
        /// Same as the parameterless overload, except that it hooks the insert-style
        /// ChangeFavoriteOrder and its Row_1 variant. It also makes sNewFavPath both the current
        /// folder and the watched root.
        /// </summary>
        private void InitialEvent(string sNewFavPath)
        {
            this.MouseLeftButtonUp += new MouseButtonEventHandler(MyFavoriteDListCanvas_MouseLeftButtonUp);
            FavoriteGadget.ChangeFavoriteOrder += new FavoriteGadget.ChangeFavoriteOrderDelegate(FavoriteLayerGadget_ChangeFavoriteOrder);
            FavoriteGadget.ChangeFavoriteOrder_Row_1 += new FavoriteGadget.ChangeFavoriteOrderRow1Delegate(FavoriteGadget_ChangeFavoriteOrder_Row_1);
            FavoriteGadget.VisibleFavoriteGadget += new FavoriteGadget.VisibleFavoriteGadgetDelegate(FavoriteGadget_VisibleFavoriteGadget);
            FavoriteGadget.VisibleFavoriteFileGadget += new FavoriteGadget.VisibleFavoriteFileGadgetDelegate(FavoriteGadget_Visible_File_FavoriteGadget);
            FavoriteGadget.HiddenAllSeparatePathCanvas += new FavoriteGadget.HiddenAllSeparatePathCanvasDelegate(HiddenAllSeparatePathCanvas);
            FavoriteGadget.DropActionBegin += new FavoriteGadget.DropActionBeginDelegate(FavoriteGadget_DropActionBegin);
            m_CurrentFavoritesPath = sNewFavPath;
            FileSystemWatcher(sNewFavPath, "Google");
        }

        /// <summary>
        /// Recursively collects links under FavoritesPath into m_AllFavoriteInfoList: files in
        /// sorted order first, then each subfolder in sorted order. A file is added only when
        /// sGetURL is non-empty after ReadWebURL and the list holds no equal tag. Its image comes
        /// from the first m_MyFavoritelist entry with the same URL whose image file exists.
        /// </summary>
        private int GetAllFavoriteURL(string FavoritesPath)
        {
            if (FavoritesPath == "")
                return 0;

            string[] favLinks = System.IO.Directory.GetFiles(FavoritesPath);
            if (favLinks == null)
                return 0;

            Enumerable.OrderBy(favLinks, p => p);
            sorted = Enumerable.OrderBy(favLinks, p => p);
            
            foreach (string str in sorted)
            {
                FavoriteTitle = GetFavoriteTitle(str);
                ReadWebURL(str, ref sGetURL, ref sGetWebID);
                CWebBrowserTag webBrowserTag = new CWebBrowserTag();
                webBrowserTag.sWebTitle = FavoriteTitle;
                webBrowserTag._URL = sGetURL;
                for (int count = 0; count < m_MyFavoritelist.Count; count++)
                {
                    if (m_MyFavoritelist[count]._URL.Equals(sGetURL))
                    {
                        if (File.Exists(m_MyFavoritelist[count].sImageURL))
                        {
                            webBrowserTag.sImageURL = m_MyFavoritelist[count].sImageURL;
                            break;
                        }
                    }
                }

                // Contains uses CWebBrowserTag's Equals, so duplicates are judged by whatever
                // equality that type defines.
                if (sGetURL != "" && !m_AllFavoriteInfoList.Contains(webBrowserTag))
                    m_AllFavoriteInfoList.Add(webBrowserTag);
            }

            string[] dirLinks = System.IO.Directory.GetDirectories(FavoritesPath);
            if (dirLinks == null)
                return 0;

            IEnumerable<string> sortedDirLinks = Enumerable.OrderBy(dirLinks, p => p);
            foreach (string str in sortedDirLinks)
                GetAllFavoriteURL(str);

            return 0;
        }
        #endregion

        #region My Favorite Event
        public MyFavoriteDraggableListControl.MYFAVORITE_TYPE m_FavoriteType
        {
            get
            {
                return m_Type;
            }
            set
            {
                m_Type = value;
            }
        }

        /// <summary>
        /// Releasing the button anywhere on the control clears every gadget's image and folder
        /// press flags. A press that ended off a tile therefore leaves no flag for MouseMove or the
        /// button-up handler to act on later.
        /// </summary>
        private void MyFavoriteDListCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            foreach (FavoriteGadget m_MyFavoriteGadget in m_FavoriteGadgetTmp)
            {
                m_MyFavoriteGadget.m_IsMyWebImageMouseDown = false;
                m_MyFavoriteGadget.m_IsFolderImageMouseLeftButtonDown = false;
            }
        }

        /// <summary>
        /// Marks only the pressed gadget as the mouse-down target and records the press point.
        /// MouseMove uses that point as the drag origin, and the button-up handler compares it
        /// exactly to detect a click without movement.
        /// </summary>
        private void m_MyFavoriteGadget_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            foreach (FavoriteGadget m_MyFavoriteGadget in m_FavoriteGadgetTmp)
            {
                m_MyFavoriteGadget.IsMyFavoriteMouseDown = false;
            }

            m_pMouseStartPoint = e.GetPosition(this);
            FavoriteGadget MyTestFavoriteGadget = sender as FavoriteGadget;
            MyTestFavoriteGadget.IsMyFavoriteMouseDown = true;
        }

        /// <summary>
        /// Deletes a folder tree depth-first. Each file is set to Normal first so read-only files
        /// can be removed, subfolders are emptied by recursion, and the folder itself is deleted
        /// non-recursively once it is empty. I/O failures propagate to the caller.
        /// </summary>
        public static bool DeleteDirectory(string target_dir)
        {
            bool result = false;
            string[] files = System.IO.Directory.GetFiles(target_dir);
            string[] dirs = System.IO.Directory.GetDirectories(target_dir);

            foreach (string file in files)
            {
                System.IO.File.SetAttributes(file, System.IO.FileAttributes.Normal);
                System.IO.File.Delete(file);
            }

            foreach (string dir in dirs)
            {
                DeleteDirectory(dir);
            }

            System.IO.File.SetAttributes(target_dir, System.IO.FileAttributes.Normal);
            System.IO.Directory.Delete(target_dir, false);

            return result;
        }

        /// <summary>
        /// Starts a drag when the left button is held on a tile image and the pointer has moved
        /// more than 20 units on either axis from the press point. This happens only in edit mode
        /// and only when no earlier drop is still pending. Example: a press at (100, 100) and a
        /// move to (115, 125) passes, because Y moved 25.
        /// </summary>
        private void m_MyFavoriteGadget_MouseMove(object sender, MouseEventArgs e)
        {
            FavoriteGadget m_MyFavoriteGadget = sender as FavoriteGadget;
            // Get the current mouse position.
            positionNow = e.GetPosition(null);
            // Check if the left mouse button was pressed and if currently tracking the mouse.
            if (e.LeftButton == MouseButtonState.Pressed && m_MyFavoriteGadget.m_IsMyWebImageMouseDown)
            {
                if (Math.Abs(positionNow.Y - m_pMouseStartPoint.Y) > 20 || Math.Abs(positionNow.X - m_pMouseStartPoint.X) > 20)
                {
                    if (m_Type == MYFAVORITE_TYPE.EditMode)
                    {
                        if (m_IsDropOver)
                            StartDragInProcAdorner(sender, e);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves a button release in priority order: the set-as-homepage button, then the delete
        /// button, then a plain click. A folder click navigates into the folder. A link click in
        /// normal mode raises LaunchWebBrowser.
        /// </summary>
        private void m_MyFavoriteGadget_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FavoriteGadget MyTestFavoriteGadget = sender as FavoriteGadget;
            try
            {
                if (MyTestFavoriteGadget.IsSetAsHomepageImageMouseLeftButtonDown && MyTestFavoriteGadget.m_MyFavoriteType == FavoriteGadget.FAVORITE_PATH_TYPE.URL)
                {
                    // Stores the link as the first homepage and refreshes the pressed markers; any
                    // failure in this branch ends the handler silently.
                    WM_Win32.SaveSetting(true, false);
                    RegisterHelper.sFirstHomePage = MyTestFavoriteGadget.m_FavoriteURL;
                    UpdateHomePage();
                    return;
                }
            }
            catch
            {
                return;
            }

            try
            {
                if (MyTestFavoriteGadget.IsDeleteMyFavoriteImageMouseLeftButtonDown)
                {
                    if (System.IO.File.Exists(MyTestFavoriteGadget.m_FavoritePath) && MyTestFavoriteGadget.m_MyFavoriteType == FavoriteGadget.FAVORITE_PATH_TYPE.URL)
                    {
                        System.IO.File.Delete(MyTestFavoriteGadget.m_FavoritePath);
                    }
                    else if (System.IO.Directory.Exists(MyTestFavoriteGadget.m_FavoritePath) && MyTestFavoriteGadget.m_MyFavoriteType == FavoriteGadget.FAVORITE_PATH_TYPE.FOLDER)
                    {
                        // A folder is deleted later on the dispatcher at SystemIdle priority, with
                        // failures swallowed, while a link file is deleted at once. Either way the
                        // watcher's Deleted events then queue the strip rebuild.
                        ThreadStart delMethod = null;
                        if (delMethod == null)
                        {
                            delMethod = new ThreadStart(delegate() { try { DeleteDirectory(MyTestFavoriteGadget.m_FavoritePath); } catch { } });
                        }
                                                this.Dispatcher.BeginInvoke(delMethod, System.Windows.Threading.DispatcherPriority.SystemIdle);
                    }
                    return;
                }
            }
            catch (Exception ex)
            {
                return;
            }
            
            
            // A plain click requires that this gadget received the press and that the pointer is
            // at exactly the press point, so any movement, even one unit, cancels it.
            if (!MyTestFavoriteGadget.IsMyFavoriteMouseDown || m_pMouseStartPoint != e.GetPosition(this))
                return;
            else
            {
                if (MyTestFavoriteGadget.m_MyFavoriteType == FavoriteGadget.FAVORITE_PATH_TYPE.FOLDER)
                {
                    if (MyTestFavoriteGadget.m_IsFolderImageMouseLeftButtonDown)
                    {
                        // Entering a folder pushes the current path text so EditMyFavoriteData can
                        // return, tells listeners the new path, then clears and rebuilds the
                        // strip. m_CurrentFavoritesPath is set before GetFavoriteWebURL so that
                        // its order-file writes go to the new folder's file.
                        m_CurrentFavoritePathList.Clear();
                        string m_CurrentMyFavoritePath = "";
                        m_CurrentMyFavoritePath = MyTestFavoriteGadget.m_FavoritePath;
                        m_StoreMyFavoriteTitlePathBlockList.Add(MyFavoritePathBlock.Text);
                        MyFavoritePathBlock.Text = FAVORITEPATHTITLE + MyTestFavoriteGadget.m_FavoritePath;
                        FavoriteTitle = MyTestFavoriteGadget.m_FavoriteTitle;
                        if (StoreCurrentFavoritePath != null)
                            StoreCurrentFavoritePath(MyTestFavoriteGadget.m_FavoritePath);
                        pictureSlider.Clear();
                        m_FavoriteGadgetTmp.Clear();
                        m_CurrentFavoritesPath = MyTestFavoriteGadget.m_FavoritePath;
                        GetFavoriteWebURL(m_CurrentMyFavoritePath);
                        // The rebuilt gadgets are new objects, so edit-mode buttons are applied
                        // again.
                        if (m_Type == MYFAVORITE_TYPE.EditMode)
                            StartMyFavoriteEditMode();
                        MyTestFavoriteGadget.m_IsFolderImageMouseLeftButtonDown = false;
                    }
                }
                else if (MyTestFavoriteGadget.m_MyFavoriteType == FavoriteGadget.FAVORITE_PATH_TYPE.URL)
                {
                    if (MyTestFavoriteGadget.m_IsMyWebImageMouseDown)
                    {
                        // In edit mode a click on a link does nothing, so tiles can be dragged or
                        // deleted without opening them.
                        if (m_Type == MYFAVORITE_TYPE.EditMode)
                            return;
                        else
                        {
                            try
                            {
                                if (LaunchWebBrowser != null)
                                {
                                    LaunchWebBrowser(MyTestFavoriteGadget.m_FavoriteURL);
                                    MyTestFavoriteGadget.m_IsMyWebImageMouseDown = false;
                                }
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }
                }
            }
        }

        private void FavoriteGadget_DropActionBegin()
        {
            m_IsDropOver = false;
        }

        /// <summary>
        /// Public counterpart of FavoriteGadget_DropActionBegin; until this is called, no new drag
        /// can start.
        /// </summary>
        public void FavoriteGadget_DropActionOver()
        {
            m_IsDropOver = true;
        }

        /// <summary>
        /// Swap-style reorder: DropFrom is removed and reinserted at DropTo's old index, after the
        /// slider has done its own RemoveAndAdd. Drops involving a go-back tile, or onto a folder,
        /// are ignored. Example: A,B,C,D with DropTo B and DropFrom D gives A,D,B,C; DropTo C with
        /// DropFrom A gives B,C,A,D. The new order is then saved for the current folder.
        /// </summary>
        private void FavoriteLayerGadget_ChangeFavoriteOrder2(FavoriteGadget DropTo, FavoriteGadget DropFrom)
        {
            if (DropFrom.m_bIsGoBackFolder || DropTo.m_bIsGoBackFolder || DropTo.m_MyFavoriteType == FavoriteGadget.FAVORITE_PATH_TYPE.FOLDER)
                return;

            pictureSlider.RemoveAndAdd(DropTo, DropFrom);
            // Row and column are recomputed from the slider's new item indices before
            // m_FavoriteOrder itself is reordered.
            foreach (FavoriteGadget m_MyFavoriteGadget in m_FavoriteOrder)
                SetFavoriteGadgetPosition(m_MyFavoriteGadget);
            
            int iRelaceIndex = m_FavoriteOrder.IndexOf(DropTo);
            m_FavoriteOrder.Remove(DropFrom);
            m_FavoriteOrder.Insert(iRelaceIndex, DropFrom);

            RecordFavoriteNewOrderInXML(SetMyFavoriteFile(m_CurrentFavoritesPath));
        }

        /// <summary>
        /// Insert-style reorder: _FavoriteGadgets[0] is the dragged tile and [1] the tile it was
        /// dropped after. The move is refused when the tile directly below the target in the same
        /// column is a folder. Otherwise the strip is rebuilt from the new order so that every
        /// tile's row and column match its index, the scroll position is kept, separators are
        /// hidden and the order is saved.
        /// </summary>
        private void FavoriteLayerGadget_ChangeFavoriteOrder(List<FavoriteGadget> _FavoriteGadgets)
        {
            for (int i = 0; i < m_FavoriteOrder.Count; i++)
            {
                if (_FavoriteGadgets[1].m_Row + 1 == m_FavoriteOrder[i].m_Row && _FavoriteGadgets[1].m_Column == m_FavoriteOrder[i].m_Column)
                {
                    if (m_FavoriteOrder[i].m_MyFavoriteType == FavoriteGadget.FAVORITE_PATH_TYPE.FOLDER)
                        return;
                }
            }
         
            // The dragged tile is inserted after the target and then its old copy is removed; when
            // it came from a later index, the insert has shifted it by one. Example: A,B,C,D
            // dragging D(3) onto B gives 2, A,B,D,C,D, then removal at 4 leaves A,B,D,C. Dragging
            // A(0) onto C gives 3, A,B,C,A,D, and removal at 0 leaves B,C,A,D.
            int iDropFromIndex = m_FavoriteOrder.IndexOf(_FavoriteGadgets[0]);
            int iDropToIndex = m_FavoriteOrder.IndexOf(_FavoriteGadgets[1]) + 1;

            m_FavoriteOrder.Insert(iDropToIndex, _FavoriteGadgets[0]);
            if (iDropFromIndex > iDropToIndex)
                m_FavoriteOrder.RemoveAt(iDropFromIndex + 1);
            else if (iDropFromIndex > -1)
                m_FavoriteOrder.RemoveAt(iDropFromIndex);

            // The scroll position is saved before the slider is cleared and restored after the
            // tiles are re-added.
            double iLastLocationTmp = pictureSlider.LastLocation;
            pictureSlider.Clear();

            for (int i = 0; i < m_FavoriteOrder.Count; i++)
                m_FavoriteOrderTMP.Add(m_FavoriteOrder[i]);
            m_FavoriteOrder.Clear();
            m_FavoriteGadgetTmp.Clear();
            // Clearing and rereading m_MyFavoritelist lets the re-added tiles pick up their saved
            // images.
            m_MyFavoritelist.Clear();
            ReadFavoritePage();
            pictureSlider.Clear();

            for (int i = 0; i < m_FavoriteOrderTMP.Count; i++)
                AddFavoriteGadgetIntoDraggableList(m_FavoriteOrderTMP[i].m_FavoriteTitle, m_FavoriteOrderTMP[i].m_FavoritePath, m_FavoriteOrderTMP[i].m_FavoriteURL, m_FavoriteOrderTMP[i].m_homepageGUID, m_FavoriteOrderTMP[i].m_MyFavoriteType);
            m_FavoriteOrderTMP.Clear();

            pictureSlider.LastLocation = iLastLocationTmp;

            for (int i = 0; i < m_FavoriteOrder.Count; i++)
                m_FavoriteOrder[i].SeparatePathCanvas.Visibility = Visibility.Hidden;

            RecordFavoriteNewOrderInXML(SetMyFavoriteFile(m_CurrentFavoritesPath));

            if (m_Type == MYFAVORITE_TYPE.EditMode)
                StartMyFavoriteEditMode();

        }

        /// <summary>
        /// Finds the gadget at row X and column Y of the point and forwards the pair (dragged,
        /// target) to the insert-style handler. The lookup goes through m_FavoriteOrder, so it
        /// needs each tile's row and column to be current.
        /// </summary>
        private void FavoriteGadget_ChangeFavoriteOrder_Row_1(Point _FavoriteGadgetsPoint, FavoriteGadget _FavoriteGadget)
        {
            List<FavoriteGadget> _FavoriteGadgets = new List<FavoriteGadget>();
            _FavoriteGadgets.Add(_FavoriteGadget);

            for (int i = 0; i < m_FavoriteOrder.Count; i++)
            {
                if (m_FavoriteOrder[i].m_Row == _FavoriteGadgetsPoint.X && m_FavoriteOrder[i].m_Column == _FavoriteGadgetsPoint.Y)
                {
                    _FavoriteGadgets.Add(m_FavoriteOrder[i]);
                    break;
                }
            }
            FavoriteLayerGadget_ChangeFavoriteOrder(_FavoriteGadgets);
        }

        /// <summary>
        /// Shows the drop separator of the tile at row X and column Y and hides all the others.
        /// When the tile directly below in the same column is a folder, that separator is hidden
        /// again. On the two-row strip the upper tile of column c has index 2c and the lower one
        /// 2c+1, so currentIndex already points at the upper tile when the lower one is checked.
        /// </summary>
        private void FavoriteGadget_VisibleFavoriteGadget(Point _FavoriteGadgetsPoint)
        {
            int currentIndex = 0;
            for (int i = 0; i < m_FavoriteOrder.Count; i++)
            {
                if (m_FavoriteOrder[i].m_Row == _FavoriteGadgetsPoint.X && m_FavoriteOrder[i].m_Column == _FavoriteGadgetsPoint.Y)
                {
                    m_FavoriteOrder[i].SeparatePathCanvas.Visibility = Visibility.Visible;
                    currentIndex = i;
                }
                else if (m_FavoriteOrder[i].m_Row == _FavoriteGadgetsPoint.X + 1 && m_FavoriteOrder[i].m_Column == _FavoriteGadgetsPoint.Y && m_FavoriteOrder[i].m_MyFavoriteType == FavoriteGadget.FAVORITE_PATH_TYPE.FOLDER)
                    m_FavoriteOrder[currentIndex].SeparatePathCanvas.Visibility = Visibility.Hidden;
                else
                    m_FavoriteOrder[i].SeparatePathCanvas.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Handles hovering over the tile below a target: the tile one row up in the same column
        /// shows its separator when it is a link and hides it when it is a folder, and every other
        /// separator is hidden. If no tile sits there, folderIndex stays 0 and the first tile's
        /// separator is hidden.
        /// </summary>
        private void FavoriteGadget_Visible_File_FavoriteGadget(Point _FavoriteGadgetsPoint)
        {
            bool bIsGetFolderPath = false;
            int folderIndex = 0;
            for (int i = 0; i < m_FavoriteOrder.Count; i++)
            {
                if (m_FavoriteOrder[i].m_Row == _FavoriteGadgetsPoint.X - 1 && m_FavoriteOrder[i].m_Column == _FavoriteGadgetsPoint.Y)
                {
                    if (m_FavoriteOrder[i].m_MyFavoriteType == FavoriteGadget.FAVORITE_PATH_TYPE.URL)
                        bIsGetFolderPath = true;
                    folderIndex = i;
                }
                else
                    m_FavoriteOrder[i].SeparatePathCanvas.Visibility = Visibility.Hidden;
            }
            if (bIsGetFolderPath)
                m_FavoriteOrder[folderIndex].SeparatePathCanvas.Visibility = Visibility.Visible;
            else
                m_FavoriteOrder[folderIndex].SeparatePathCanvas.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Runs a move drag of the tile, with a DragAdorner drawn in the drag scope's adorner
        /// layer. DoDragDrop blocks until the drop ends, so the steps after it restore AllowDrop,
        /// remove the adorner and the PreviewDragOver handler, hide the separators and clear the
        /// press flag.
        /// </summary>
        private void StartDragInProcAdorner(object sender, MouseEventArgs e)
        {
            try
            {
                gadget = sender as FavoriteGadget;

                if (gadget == null)
                    return;

                // When m_Window is null, DragScope keeps whatever it held before; if that is null
                // too, no drag starts.
                if (m_Window != null)
                    DragScope = m_Window.Content as FrameworkElement;

                if (DragScope == null)
                    return;

                bool previousDrop = DragScope.AllowDrop;
                DragScope.AllowDrop = true;
                DragEventHandler handler = new DragEventHandler(Window1_DragOver);
                DragScope.PreviewDragOver += handler;

                _adorner = new DragAdorner(DragScope, gadget, true, 0.5, 1);
                _layer = AdornerLayer.GetAdornerLayer(DragScope);
                _layer.Add(_adorner);

                DataObject data = new DataObject(typeof(FavoriteGadget), gadget);

                DragDrop.DoDragDrop(this, data, DragDropEffects.Move);

                DragScope.AllowDrop = previousDrop;

                AdornerLayer.GetAdornerLayer(DragScope).Remove(_adorner);
                _adorner = null;
                DragScope.PreviewDragOver -= handler;
                HiddenAllSeparatePathCanvas();

                gadget.m_IsMyWebImageMouseDown = false;
            }
            catch
            {
            }
        }

        private void HiddenAllSeparatePathCanvas()
        {
            for (int i = 0; i < m_FavoriteOrder.Count; i++)
            {
                m_FavoriteOrder[i].SeparatePathCanvas.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Moves the adorner with the pointer, scaling the position by the primary screen size over
        /// 1920 by 1080. Example: X 960 on a 1280-wide screen gives a left offset of 640.
        /// </summary>
        private void Window1_DragOver(object sender, DragEventArgs args)
        {
            if (_adorner != null)
            {
                _adorner.LeftOffset = args.GetPosition(DragScope).X * System.Windows.SystemParameters.PrimaryScreenWidth / 1920;
                _adorner.TopOffset = args.GetPosition(DragScope).Y * System.Windows.SystemParameters.PrimaryScreenHeight / 1080;
            }
        }
        #endregion

        #region Edit My Favorite
        /// <summary>
        /// Steps back to the folder that was left when a subfolder was opened. At the Favorites
        /// root it returns the root unchanged. Otherwise it pops the last stored path text,
        /// rebuilds the strip for that folder and returns its path. The stack must hold an entry
        /// whenever the current folder is not the root.
        /// </summary>
        public string EditMyFavoriteData()
        {
            if (m_CurrentFavoritesPath.Equals(FavoritesPath))
                return m_CurrentFavoritesPath;

            pictureSlider.Clear();
            m_FavoriteGadgetTmp.Clear();
            m_CurrentFavoritePathList.Clear();
            string m_CurrentMyFavoritePath = m_StoreMyFavoriteTitlePathBlockList[m_StoreMyFavoriteTitlePathBlockList.Count - 1].Replace(FAVORITEPATHTITLE, "");
            MyFavoritePathBlock.Text = m_StoreMyFavoriteTitlePathBlockList[m_StoreMyFavoriteTitlePathBlockList.Count-1];
            m_StoreMyFavoriteTitlePathBlockList.RemoveAt(m_StoreMyFavoriteTitlePathBlockList.Count - 1);
            
            m_CurrentFavoritesPath = MyFavoritePathBlock.Text;
            
            // FAVORITEPATHTITLE is six characters long, so dropping the first six characters
            // leaves the folder path, the same value m_CurrentMyFavoritePath got through Replace.
            m_CurrentFavoritesPath = m_CurrentFavoritesPath.Substring(6, m_CurrentFavoritesPath.Length - 6);
            
            GetFavoriteWebURL(m_CurrentMyFavoritePath);
            if (m_Type == MYFAVORITE_TYPE.EditMode)
                StartMyFavoriteEditMode();

            return m_CurrentFavoritesPath;
        }

        /// <summary>
        /// Rebuilds the tiles for one folder, starting with the folder tiles from
        /// AddDirIntoBrowser. With an order file, saved entries whose title still matches a file
        /// are added in saved order, the file is rewritten if any entry has gone, and files missing
        /// from it are appended in sorted order. Without an order file, every file is added in
        /// sorted order. For an empty or missing path nothing is added, but the image and fade
        /// steps still run.
        /// </summary>
        public void GetFavoriteWebURL(string MyFavoritePath)
        {
            if (!String.IsNullOrEmpty(MyFavoritePath))
            {
                if (System.IO.Directory.Exists(MyFavoritePath))
                {
                    m_FavoriteOrder.Clear();
                    AddDirIntoBrowser(MyFavoritePath);

                    // The order file is APPDATA plus the name SetMyFavoriteFile derives from the
                    // folder path. Writes use m_CurrentFavoritesPath instead, so both must name
                    // the same folder.
                    string sCurrentFavoritePathForNewOrder = WM_WINDOWNAME.APPDATA + SetMyFavoriteFile(MyFavoritePath);
                    if (File.Exists(sCurrentFavoritePathForNewOrder))
                    {
                        m_FavoriteNewOrderlist.Clear();
                        ReadFavoriteNewOrder(sCurrentFavoritePathForNewOrder);

                        int iErrorPath = 0;
                        // Saved entries are matched to files by title only, and their URL and path
                        // come from the order file rather than from rereading the shortcut. The
                        // folder is listed again for each saved entry.
                        for (int count2 = 0; count2 < m_FavoriteNewOrderlist.Count; count2++)
                        {
                            bool isExist = false;
                            string[] favoritelist = System.IO.Directory.GetFiles(MyFavoritePath);
                            Enumerable.OrderBy(favoritelist, p => p);
                            sorted = Enumerable.OrderBy(favoritelist, p => p);
                            foreach (string dir in sorted)
                            {
                                if (m_FavoriteNewOrderlist[count2].sWebTitle.Equals(GetFavoriteTitle(dir)))
                                {
                                    isExist = true;
                                    break;
                                }
                            }
                            if (isExist)
                            {
                                if (!m_CurrentFavoritePathList.Contains(m_FavoriteNewOrderlist[count2].sFavoritePath))
                                    m_CurrentFavoritePathList.Add(m_FavoriteNewOrderlist[count2].sFavoritePath);

                                AddFavoriteGadgetIntoDraggableList(m_FavoriteNewOrderlist[count2].sWebTitle, m_FavoriteNewOrderlist[count2].sFavoritePath, m_FavoriteNewOrderlist[count2]._URL, m_FavoriteNewOrderlist[count2].homepageGUID, FavoriteGadget.FAVORITE_PATH_TYPE.URL);
                            }
                            else
                                iErrorPath++;
                        }
                        if (iErrorPath > 0)
                        {
                            RecordFavoriteNewOrderInXML(SetMyFavoriteFile(m_CurrentFavoritesPath));
                        }


                        try
                        {
                            string[] favoritelist = System.IO.Directory.GetFiles(MyFavoritePath);
                            Enumerable.OrderBy(favoritelist, p => p);
                            sorted = Enumerable.OrderBy(favoritelist, p => p);
                            foreach (string dir in sorted)
                            {
                                bool isExist = false;
                                for (int count = 0; count < m_FavoriteNewOrderlist.Count; count++)
                                {
                                    if (m_FavoriteNewOrderlist[count].sWebTitle.Equals(GetFavoriteTitle(dir)))
                                    {
                                        isExist = true;
                                        break;
                                    }
                                }
                                if (!isExist)
                                {
                                    if (!m_CurrentFavoritePathList.Contains(dir))
                                        m_CurrentFavoritePathList.Add(dir);

                                    FavoriteTitle = GetFavoriteTitle(dir);
                                    ReadWebURL(dir, ref sGetURL, ref sGetWebID);
                                    AddFavoriteGadgetIntoDraggableList(FavoriteTitle, dir, sGetURL, "", FavoriteGadget.FAVORITE_PATH_TYPE.URL);
                                    // Each newly found file rewrites the order file, so after this
                                    // loop it lists the saved tiles followed by the new ones.
                                    RecordFavoriteNewOrderInXML(SetMyFavoriteFile(m_CurrentFavoritesPath));
                                }
                            }
                        }
                        catch { bException = true; }
                    }
                    else
                    {
                        try
                        {
                            string[] favoritelist = System.IO.Directory.GetFiles(MyFavoritePath);
                            Enumerable.OrderBy(favoritelist, p => p);
                            sorted = Enumerable.OrderBy(favoritelist, p => p);
                            foreach (string dir in sorted)
                            {
                                if (!m_CurrentFavoritePathList.Contains(dir))
                                    m_CurrentFavoritePathList.Add(dir);

                                FavoriteTitle = GetFavoriteTitle(dir);
                                ReadWebURL(dir, ref sGetURL, ref sGetWebID);
                                AddFavoriteGadgetIntoDraggableList(FavoriteTitle, dir, sGetURL, "", FavoriteGadget.FAVORITE_PATH_TYPE.URL);
                            }
                        }
                        catch { bException = true; }
                    }
                }
            }

            // Cached images keyed by URL override any image set from m_MyFavoritelist during the
            // rebuild.
            foreach (KeyValuePair<string, ImageSource> imageSource in m_FavoritePathImageSource)
            {
                foreach (FavoriteGadget m_FavoriteGadget in m_FavoriteGadgetTmp)
                {
                    if (m_FavoriteGadget.m_FavoriteURL.Equals(imageSource.Key))
                    {
                        m_FavoriteGadget.CustomPhotoRectangle.Source = imageSource.Value;
                    }
                }
            }
            sorted = null;
            SetFadeOutLeftAndRights();
        }

        /// <summary>
        /// Forwards the slider's scroll offset rate to SetScrollBarPosition listeners.
        /// </summary>
        private void target(double offsetRate)
        {
            if (SetScrollBarPosition != null)
                SetScrollBarPosition(offsetRate, 0);
        }

        /// <summary>
        /// Example: with iMaxItemCount 8, nine tiles raise true and eight raise false.
        /// </summary>
        private void SetFadeOutLeftAndRights()
        {
            if (pictureSlider.Count > iMaxItemCount)
            {
                if (SetFadeOutLeftAndRight != null)
                    SetFadeOutLeftAndRight(true, 0);
            }
            else
            {
                if (SetFadeOutLeftAndRight != null)
                    SetFadeOutLeftAndRight(false, 0);
            }
        }

        /// <summary>
        /// Adds the folder tiles. Outside the Favorites root, a go-back tile for the parent path
        /// comes first, built by AddFavoriteGadgetIntoDraggableList2 with an empty title. One tile
        /// per subfolder follows in sorted order. Example: for C:\Fav\News the go-back tile points
        /// to C:\Fav. Folder tiles are added whatever ReadWebURL leaves in sGetURL.
        /// </summary>
        private void AddDirIntoBrowser(string sMyFavoritePath)
        {
            try
            {
                string tmpPath;
                if (!sMyFavoritePath.Equals(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Favorites)))
                {
                    tmpPath = sMyFavoritePath.Remove(sMyFavoritePath.LastIndexOf("\\"));
                    m_CurrentFavoritePathList.Add(tmpPath);
                    ReadWebURL(tmpPath, ref sGetURL, ref sGetWebID);
                    AddFavoriteGadgetIntoDraggableList2("", tmpPath, sGetURL, "", FavoriteGadget.FAVORITE_PATH_TYPE.FOLDER);
                }

                string[] links = Directory.GetDirectories(sMyFavoritePath);
                sorted = Enumerable.OrderBy(links, p => p);
                foreach (string dir in sorted)
                {
                    m_CurrentFavoritePathList.Add(dir);

                    FavoriteTitle = GetFavoriteTitle(dir);
                    ReadWebURL(dir, ref sGetURL, ref sGetWebID);
                    AddFavoriteGadgetIntoDraggableList(FavoriteTitle, dir, sGetURL, "", FavoriteGadget.FAVORITE_PATH_TYPE.FOLDER);
                }
            }
            catch { bException = true; }

            sorted = null;
        }

        /// <summary>
        /// Flattens a folder path into an order-file name by removing backslashes and colons.
        /// Example: C:\Fav\Links becomes CFavLinks.xml.
        /// </summary>
        private string SetMyFavoriteFile(string MyFavoritePath)
        {
            string tmpfilename = MyFavoritePath.Replace("\\", "");
            tmpfilename = tmpfilename.Replace(":", "");
            tmpfilename += ".xml";
            return tmpfilename;
        }

        /// <summary>
        /// Creates one tile and registers it everywhere tiles are tracked. Links with an empty URL
        /// are skipped, while folders are always added. The tile goes onto the slider and into
        /// m_FavoriteOrder together, which keeps the two in the same order. It takes the first
        /// saved image from m_MyFavoritelist whose URL matches and whose file exists.
        /// </summary>
        private void AddFavoriteGadgetIntoDraggableList(string FavoriteTitle, string favoritePath, string sGetURL, string _homepageGUID, FavoriteGadget.FAVORITE_PATH_TYPE favoriteType)
        {
            if (sGetURL != "" || favoriteType == FavoriteGadget.FAVORITE_PATH_TYPE.FOLDER)
            {
                FavoriteGadget m_MyFavoriteGadget = new FavoriteGadget(favoriteType, FavoriteTitle, favoritePath, sGetURL, _homepageGUID);
                m_MyFavoriteGadget.bResetTitleLocation = bNeedSetTitleLocation;
                pictureSlider.add(m_MyFavoriteGadget);
                SetFavoriteGadgetPosition(m_MyFavoriteGadget);
                if (!m_FavoriteGadgetTmp.Contains(m_MyFavoriteGadget))
                    m_FavoriteGadgetTmp.Add(m_MyFavoriteGadget);
                
                for (int count = 0; count < m_MyFavoritelist.Count; count++)
                {
                    if (m_MyFavoritelist[count]._URL.Equals(sGetURL))
                    {
                        if (File.Exists(m_MyFavoritelist[count].sImageURL))
                        {
                            m_MyFavoriteGadget.m_FavoriteImageURL = m_MyFavoritelist[count].sImageURL;
                            m_MyFavoriteGadget.m_IsImageSourceChange = true;
                            System.Windows.Media.ImageBrush imageBrush = GetImageBrushFromURI(m_MyFavoritelist[count].sImageURL);
                            m_MyFavoriteGadget.CustomPhotoRectangle.Source = imageBrush.ImageSource;
                            break;
                        }
                    }
                }

                m_MyFavoriteGadget.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(m_MyFavoriteGadget_PreviewMouseLeftButtonDown);
                m_MyFavoriteGadget.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(m_MyFavoriteGadget_PreviewMouseLeftButtonUp);
                m_MyFavoriteGadget.MouseMove += new MouseEventHandler(m_MyFavoriteGadget_MouseMove);

                m_FavoriteOrder.Add(m_MyFavoriteGadget);
            }
        }

        /// <summary>
        /// Same as AddFavoriteGadgetIntoDraggableList, but it passes the extra true argument to the
        /// gadget constructor and does no saved-image lookup; AddDirIntoBrowser uses it for the
        /// go-back tile.
        /// </summary>
        private void AddFavoriteGadgetIntoDraggableList2(string FavoriteTitle, string favoritePath, string sGetURL,  string _homepageGUID, FavoriteGadget.FAVORITE_PATH_TYPE favoriteType)
        {
            if (sGetURL != "" || favoriteType == FavoriteGadget.FAVORITE_PATH_TYPE.FOLDER)
            {
                FavoriteGadget m_MyFavoriteGadget = new FavoriteGadget(favoriteType, FavoriteTitle, favoritePath, sGetURL, _homepageGUID, true);
                m_MyFavoriteGadget.bResetTitleLocation = bNeedSetTitleLocation;
                pictureSlider.add(m_MyFavoriteGadget);
                SetFavoriteGadgetPosition(m_MyFavoriteGadget);
                if (!m_FavoriteGadgetTmp.Contains(m_MyFavoriteGadget))
                    m_FavoriteGadgetTmp.Add(m_MyFavoriteGadget);

                m_MyFavoriteGadget.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(m_MyFavoriteGadget_PreviewMouseLeftButtonDown);
                m_MyFavoriteGadget.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(m_MyFavoriteGadget_PreviewMouseLeftButtonUp);
                m_MyFavoriteGadget.MouseMove += new MouseEventHandler(m_MyFavoriteGadget_MouseMove);

                m_FavoriteOrder.Add(m_MyFavoriteGadget);
            }
        }

        /// <summary>
        /// Sets the tile's grid position from its place on the strip: row i % 2, column i / 2 on
        /// the two-row strip; row 0, column i on the one-row strip.
        /// </summary>
        private void SetFavoriteGadgetPosition(FavoriteGadget m_MyFavoriteGadget)
        {
            // Example on the two-row strip: index 5 gives row 1, column 2; index 4 gives row 0,
            // column 2.
            int index = pictureSlider.IndexOf(m_MyFavoriteGadget);
            if (pictureSlider.bIs2Column)
            {
                m_MyFavoriteGadget.m_Row = index % 2;
                m_MyFavoriteGadget.m_Column = index / 2;
            }
            else
            {
                m_MyFavoriteGadget.m_Row = 0;
                m_MyFavoriteGadget.m_Column = index;
            }
        }

        /// <summary>
        /// Loads an image file decoded at 225 by 107 pixels. OnLoad caching reads the whole file
        /// during EndInit, and freezing makes the bitmap read-only. Any failure returns a brush
        /// over an empty BitmapImage instead of throwing.
        /// </summary>
        private System.Windows.Media.ImageBrush GetImageBrushFromURI(string sURL)
        {
            try
            {
                BitmapImage myBitmapImage = new BitmapImage();
                // Begin initializing the BitmapImage.
                myBitmapImage.BeginInit();
                // Set the DecodePixelWidth or DecodePixelHeight of the BitmapImage
                // value of the image's intrinsic width or height
                myBitmapImage.DecodePixelWidth = 225;
                myBitmapImage.DecodePixelHeight = 107;
                // Set the UriSource to the location of the image.
                myBitmapImage.UriSource = new Uri(sURL, UriKind.RelativeOrAbsolute);
                // Set the cache option to OnLoad (or if you don't need the image to stay open, use OnDemand instead).
                myBitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                // End initializing. 
                myBitmapImage.EndInit();
                //set image source 
                System.Windows.Media.ImageBrush iBrush = new System.Windows.Media.ImageBrush(myBitmapImage);
                myBitmapImage.Freeze();
                return iBrush;
            }
            catch (Exception m_Exception)
            {
                return new System.Windows.Media.ImageBrush(new BitmapImage());
            }
        }

        /// <summary>
        /// Returns the last path segment of dir. Example: with FavoritesPath C:\Fav, the path
        /// C:\Fav\News\site.url first becomes \News\site.url. The leading separator is then dropped
        /// and each leading folder removed, leaving site.url with its extension. Order files match
        /// entries against this value.
        /// </summary>
        private string GetFavoriteTitle(string dir)
        {
            string title = dir.Replace(FavoritesPath, "");
            title = title.Remove(0, 1);

            while (title.Contains("\\"))
                title = title.Remove(0, title.IndexOf("\\") + 1);

            return title;
        }

        /// <summary>
        /// Example: a path ending in .URL gives ".url" and returns true; a path with no extension
        /// gives an empty extension and returns false.
        /// </summary>
        private bool IsSupportedExtension(string path)
        {
            string szExtName = System.IO.Path.GetExtension(path).ToLower();
            foreach (string szExt in m_szExtNames)
            {
                if (szExt.CompareTo(szExtName) == 0)
                    return true;
            }
            return false;
        }

        private void ReadWebURL(string path, ref string sGetURL, ref string sGetWebID)
        {
            try
            {
                System.Net.WebClient httpClient = new System.Net.WebClient();
                httpClient.Headers.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)");
                System.IO.Stream httpstream = httpClient.OpenRead(path);
                System.IO.StreamReader httpstreamReader = new System.IO.StreamReader(httpstream);
                string httpText = httpstreamReader.ReadToEnd();
                string WebURLString = "";

                if (!String.IsNullOrEmpty(httpText))
                    WebURLString = httpText.Substring(httpText.IndexOf("URL=") + 4).Substring(0, httpText.Substring(httpText.IndexOf("URL=") + 4).IndexOf("\r"));

                if (!String.IsNullOrEmpty(WebURLString))
                {
                    if (WebURLString.ToLower().Contains("http://") || WebURLString.ToLower().Contains("https://") || WebURLString.ToLower().Contains("www.") || WebURLString.ToLower().Contains("file:///"))
                        sGetURL = WebURLString;
                    else
                        sGetURL = "";
                }
                httpstream.Close();
                httpstreamReader.Close();
            }
            catch (Exception m_Exception)
            {
            }
        }

        /// <summary>
        /// Requests favicon.ico from the root of iconurl's host, always over http, and returns it
        /// as a BitmapImage, or null when the request fails. The Uri is built before the try, so a
        /// malformed iconurl throws to the caller.
        /// </summary>
        public static BitmapImage GetWebICON(String iconurl)
        {
            Uri uri = new Uri(iconurl);
            string url = "http://" + uri.Host + "/favicon.ico";

            System.Net.WebRequest req = System.Net.WebRequest.Create(url);
            try
            {
                System.Net.WebResponse res = req.GetResponse();
                System.IO.Stream strimage = res.GetResponseStream();
                BitmapImage img = new BitmapImage();
                img.BeginInit();
                img.StreamSource = strimage;
                img.EndInit();
                return img;
            }
            catch (Exception ex)
            {
                return null;
            }

        }

        /// <summary>
        /// Applies a new tile image. First, every global entry whose URL equals sWebURL or
        /// OLDWebURL gets the image path, and OLDWebURL entries are renamed to sWebURL. Matches are
        /// then tried in turn: loaded tiles with the exact URL, tiles on the same host, tiles with
        /// OLDWebURL, and finally a detached gadget from the global list. Each match saves the
        /// record and rereads m_MyFavoritelist, and the first tier that matches stops the rest.
        /// </summary>
        public void UpdateInitialPicture(ref BitmapImage ImageSource, string sTitle, string sWebURL, string OLDWebURL, string sImageURL)
        {
            if (sWebURL == "")
                return;

            bool bAlreadyUpdate = false;
            for (int int32count = 0; int32count < m_AllFavoriteInfoList.Count; int32count++)
            {
                if (m_AllFavoriteInfoList[int32count]._URL.Equals(sWebURL) || m_AllFavoriteInfoList[int32count]._URL.Equals(OLDWebURL))
                {
                    m_AllFavoriteInfoList[int32count].sImageURL = sImageURL;
                    if (m_AllFavoriteInfoList[int32count]._URL.Equals(OLDWebURL))
                        m_AllFavoriteInfoList[int32count]._URL = sWebURL;
                }
            }

            // Exact matches count only when ImageSource is non-null; with a null image this tier
            // changes nothing and the host tier runs.
            foreach (FavoriteGadget m_MyFavoriteGadget in m_FavoriteGadgetTmp)
            {
                if (m_MyFavoriteGadget.m_FavoriteURL != "" && m_MyFavoriteGadget.m_FavoriteURL.Equals(sWebURL))
                {
                    if (ImageSource != null)
                    {
                        m_MyFavoriteGadget.CustomPhotoRectangle.Source = null;
                        m_MyFavoriteGadget.CustomPhotoRectangle.Source = ImageSource;

                        if (!m_FavoritePathImageSource.ContainsKey(m_MyFavoriteGadget.m_FavoriteURL))
                            m_FavoritePathImageSource.Add(m_MyFavoriteGadget.m_FavoriteURL, ImageSource);

                        m_MyFavoriteGadget.m_IsImageSourceChange = true;
                        m_MyFavoriteGadget.m_FavoriteImageURL = sImageURL;
                        RecordFavoriteInXML(m_MyFavoriteGadget);
                        m_MyFavoritelist.Clear();
                        ReadFavoritePage();
                        bAlreadyUpdate = true;
                    }
                }
            }

            if (!bAlreadyUpdate && !String.IsNullOrEmpty(sWebURL.Trim()))
            {
                try
                {
                    Uri urlNow;

                    try
                    {
                        urlNow = new Uri(sWebURL);
                    }
                    catch (Exception ex)
                    {
                        return;
                    }

                    string urlNowDomain = "http://" + urlNow.Host;
                    foreach (FavoriteGadget m_MyFavoriteGadget in m_FavoriteGadgetTmp)
                    {
                        if (m_MyFavoriteGadget.m_FavoriteURL != "" && m_MyFavoriteGadget.m_FavoriteURL.Contains("://"))
                        {
                            // A URL containing "://" that Uri cannot parse throws here and ends
                            // this tier through the outer catch.
                            Uri urlTmp = new Uri(m_MyFavoriteGadget.m_FavoriteURL);
                            string urlTmpDomain = "http://" + urlTmp.Host;
                            if (urlTmpDomain.Equals(urlNowDomain))
                            {
                                if (ImageSource != null)
                                {
                                    m_MyFavoriteGadget.CustomPhotoRectangle.Source = null;
                                    m_MyFavoriteGadget.CustomPhotoRectangle.Source = ImageSource;

                                    if (!m_FavoritePathImageSource.ContainsKey(m_MyFavoriteGadget.m_FavoriteURL))
                                        m_FavoritePathImageSource.Add(m_MyFavoriteGadget.m_FavoriteURL, ImageSource);

                                    m_MyFavoriteGadget.m_IsImageSourceChange = true;
                                    m_MyFavoriteGadget.m_FavoriteImageURL = sImageURL;
                                    RecordFavoriteInXML(m_MyFavoriteGadget);
                                    m_MyFavoritelist.Clear();
                                    ReadFavoritePage();
                                    bAlreadyUpdate = true;

                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                }

                if (bAlreadyUpdate)
                    return;

                foreach (FavoriteGadget m_MyFavoriteGadget in m_FavoriteGadgetTmp)
                {
                    if (m_MyFavoriteGadget.m_FavoriteURL != "" && m_MyFavoriteGadget.m_FavoriteURL.Equals(OLDWebURL))
                    {
                        m_MyFavoriteGadget.CustomPhotoRectangle.Source = null;
                        m_MyFavoriteGadget.CustomPhotoRectangle.Source = ImageSource;

                        if (!m_FavoritePathImageSource.ContainsKey(m_MyFavoriteGadget.m_FavoriteURL))
                            m_FavoritePathImageSource.Add(m_MyFavoriteGadget.m_FavoriteURL, ImageSource);

                        m_MyFavoriteGadget.m_IsImageSourceChange = true;
                        m_MyFavoriteGadget.m_FavoriteImageURL = sImageURL;
                        RecordFavoriteInXML(m_MyFavoriteGadget);
                        m_MyFavoritelist.Clear();
                        ReadFavoritePage();
                        bAlreadyUpdate = true;
                    }
                }

                if (bAlreadyUpdate)
                    return;

                // The detached gadget has no path and is never shown; it only carries the record
                // for RecordFavoriteInXML.
                for (int int32count = 0; int32count < m_AllFavoriteInfoList.Count; int32count++)
                {
                    if (m_AllFavoriteInfoList[int32count]._URL.Equals(sWebURL) || m_AllFavoriteInfoList[int32count]._URL.Equals(OLDWebURL))
                    {
                        FavoriteGadget m_MyFavoriteGadget = new FavoriteGadget(FavoriteGadget.FAVORITE_PATH_TYPE.URL, m_AllFavoriteInfoList[int32count].sWebTitle, "", m_AllFavoriteInfoList[int32count]._URL, m_AllFavoriteInfoList[int32count].homepageGUID);

                        m_MyFavoriteGadget.m_FavoriteImageURL = sImageURL;
                        m_AllFavoriteInfoList[int32count].sImageURL = sImageURL;
                        m_MyFavoriteGadget.m_IsImageSourceChange = true;
                        
                        RecordFavoriteInXML(m_MyFavoriteGadget);
                        m_MyFavoritelist.Clear();
                        ReadFavoritePage();
                        bAlreadyUpdate = true;

                    }
                }

            }
        }

        /// <summary>
        /// Same flow as the overload that takes an image source, but it clears the tile's picture
        /// and caches null for its URL instead of showing a new image. The exact-URL tier also
        /// applies without an image check.
        /// </summary>
        public void UpdateInitialPicture(string sTitle, string sWebURL, string OLDWebURL, string sImageURL)
        {
            if (sWebURL == "")
                return;

            bool bAlreadyUpdate = false;
            for (int int32count = 0; int32count < m_AllFavoriteInfoList.Count; int32count++)
            {
                if (m_AllFavoriteInfoList[int32count]._URL.Equals(sWebURL) || m_AllFavoriteInfoList[int32count]._URL.Equals(OLDWebURL))
                {
                    m_AllFavoriteInfoList[int32count].sImageURL = sImageURL;
                    if (m_AllFavoriteInfoList[int32count]._URL.Equals(OLDWebURL))
                        m_AllFavoriteInfoList[int32count]._URL = sWebURL;
                }
            }

            foreach (FavoriteGadget m_MyFavoriteGadget in m_FavoriteGadgetTmp)
            {
                if (m_MyFavoriteGadget.m_FavoriteURL != "" && m_MyFavoriteGadget.m_FavoriteURL.Equals(sWebURL))
                {
                    m_MyFavoriteGadget.CustomPhotoRectangle.Source = null;
                    if (!m_FavoritePathImageSource.ContainsKey(m_MyFavoriteGadget.m_FavoriteURL))
                        m_FavoritePathImageSource.Add(m_MyFavoriteGadget.m_FavoriteURL, null);   
                    
                    m_MyFavoriteGadget.m_IsImageSourceChange = true;
                    m_MyFavoriteGadget.m_FavoriteImageURL = sImageURL;
                    RecordFavoriteInXML(m_MyFavoriteGadget);
                    m_MyFavoritelist.Clear();
                    ReadFavoritePage();
                    bAlreadyUpdate = true;
                }
            }

            if (!bAlreadyUpdate && !String.IsNullOrEmpty(sWebURL.Trim()))
            {
                try
                {
                    Uri urlNow;

                    try
                    {
                        urlNow = new Uri(sWebURL);
                    }
                    catch (Exception ex)
                    {
                        return;
                    }

                    string urlNowDomain = "http://" + urlNow.Host;
                    foreach (FavoriteGadget m_MyFavoriteGadget in m_FavoriteGadgetTmp)
                    {
                        if (m_MyFavoriteGadget.m_FavoriteURL != "" && m_MyFavoriteGadget.m_FavoriteURL.Contains("://"))
                        {
                            Uri urlTmp = new Uri(m_MyFavoriteGadget.m_FavoriteURL);
                            string urlTmpDomain = "http://" + urlTmp.Host;
                            if (urlTmpDomain.Equals(urlNowDomain))
                            {
                                m_MyFavoriteGadget.CustomPhotoRectangle.Source = null;
                                if (!m_FavoritePathImageSource.ContainsKey(m_MyFavoriteGadget.m_FavoriteURL))
                                    m_FavoritePathImageSource.Add(m_MyFavoriteGadget.m_FavoriteURL, null);  
                                
                                m_MyFavoriteGadget.m_IsImageSourceChange = true;
                                m_MyFavoriteGadget.m_FavoriteImageURL = sImageURL;
                                RecordFavoriteInXML(m_MyFavoriteGadget);
                                m_MyFavoritelist.Clear();
                                ReadFavoritePage();
                                bAlreadyUpdate = true;

                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                }

                if (bAlreadyUpdate)
                    return;

                foreach (FavoriteGadget m_MyFavoriteGadget in m_FavoriteGadgetTmp)
                {
                    if (m_MyFavoriteGadget.m_FavoriteURL != "" && m_MyFavoriteGadget.m_FavoriteURL.Equals(OLDWebURL))
                    {
                        m_MyFavoriteGadget.CustomPhotoRectangle.Source = null;
                        if (!m_FavoritePathImageSource.ContainsKey(m_MyFavoriteGadget.m_FavoriteURL))
                            m_FavoritePathImageSource.Add(m_MyFavoriteGadget.m_FavoriteURL, null);  
                        
                        m_MyFavoriteGadget.m_IsImageSourceChange = true;
                        m_MyFavoriteGadget.m_FavoriteImageURL = sImageURL;
                        RecordFavoriteInXML(m_MyFavoriteGadget);
                        m_MyFavoritelist.Clear();
                        ReadFavoritePage();
                        bAlreadyUpdate = true;

                    }
                }

                if (bAlreadyUpdate)
                    return;

                for (int int32count = 0; int32count < m_AllFavoriteInfoList.Count; int32count++)
                {
                    if (m_AllFavoriteInfoList[int32count]._URL.Equals(sWebURL) || m_AllFavoriteInfoList[int32count]._URL.Equals(OLDWebURL))
                    {
                        FavoriteGadget m_MyFavoriteGadget = new FavoriteGadget(FavoriteGadget.FAVORITE_PATH_TYPE.URL, m_AllFavoriteInfoList[int32count].sWebTitle, "", m_AllFavoriteInfoList[int32count]._URL, m_AllFavoriteInfoList[int32count].homepageGUID);
                        
                        m_MyFavoriteGadget.m_FavoriteImageURL = sImageURL;
                        m_AllFavoriteInfoList[int32count].sImageURL = sImageURL;
                        m_MyFavoriteGadget.m_IsImageSourceChange = true;
                        RecordFavoriteInXML(m_MyFavoriteGadget);
                        m_MyFavoritelist.Clear();
                        ReadFavoritePage();
                        bAlreadyUpdate = true;
                    }
                }

            }
        }

        /// <summary>
        /// Refreshes the pressed homepage marker: it is hidden on every tile, then shown on tiles
        /// whose URL equals RegisterHelper.sFirstHomePage while WM_Win32.bEnableSetClipAsHomePage
        /// is false.
        /// </summary>
        public void UpdateHomePage()
        {
            try
            {
                foreach (FavoriteGadget m_MyFavoriteGadget in m_FavoriteGadgetTmp)
                {
                    m_MyFavoriteGadget.AddAsHomePageImage_Press.Visibility = Visibility.Hidden;
                    if (!WM_Win32.bEnableSetClipAsHomePage && m_MyFavoriteGadget.m_FavoriteURL.Equals(RegisterHelper.sFirstHomePage))
                    {
                        RegisterHelper.sFirstHomePage = m_MyFavoriteGadget.m_FavoriteURL;
                        m_MyFavoriteGadget.AddAsHomePageImage_Press.Visibility = Visibility.Visible;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Rewrites the whole tile-image XML: every entry of m_MyFavoritelist except one whose URL
        /// and title both match the gadget, then the gadget's own entry when m_IsImageSourceChange
        /// is set. Callers clear and reread m_MyFavoritelist afterwards to stay in step with the
        /// file. The mutex, named per user in the Global namespace, serialises this with reads from
        /// other instances and processes.
        /// </summary>
        private void RecordFavoriteInXML(FavoriteGadget m_FavoriteGadget)
        {
            bool createdNew;
            mWebHistoryXMLMutex = new Mutex(false, "Global\\" + Environment.UserName + " AlririoWebBrowserFavoriteXML", out createdNew);
            mWebHistoryXMLMutex.WaitOne();

            XmlTextWriter m_WebHistoryXML = null;
            try
            {
                sWebHistoryXMLFilePath = sWebHistoryXMLFilePath.Replace(@"file:\", "");
                System.IO.FileStream fs = new System.IO.FileStream(sWebHistoryXMLFilePath, System.IO.FileMode.Create);
                m_WebHistoryXML = new XmlTextWriter(fs, null);

                m_WebHistoryXML.Formatting = Formatting.Indented;

                // Write the XML declaration
                m_WebHistoryXML.WriteStartDocument();

                // First, just a comment line
                m_WebHistoryXML.WriteComment("Web Browser Favorite List");

                m_WebHistoryXML.WriteStartElement("WebBrowserFavorite_List");
                for (int int32count = 0; int32count < m_MyFavoritelist.Count; int32count++)
                {
                    // Both URL and title must match for an entry to be dropped, so the same URL
                    // under another title keeps its own record.
                    if (!(m_MyFavoritelist[int32count]._URL.Equals(m_FavoriteGadget.m_FavoriteURL) && m_MyFavoritelist[int32count].sWebTitle.Equals(m_FavoriteGadget.m_FavoriteTitle)))
                    {
                        m_WebHistoryXML.WriteStartElement("WebBrowser_Favorite");

                        m_WebHistoryXML.WriteStartElement("WEBURL ");
                        m_WebHistoryXML.WriteAttributeString("weburl", m_MyFavoritelist[int32count]._URL);
                        m_WebHistoryXML.WriteEndElement();

                        m_WebHistoryXML.WriteStartElement("IMAGEURL ");
                        m_WebHistoryXML.WriteAttributeString("imageurl", m_MyFavoritelist[int32count].sImageURL);
                        m_WebHistoryXML.WriteEndElement();

                        m_WebHistoryXML.WriteStartElement("TITLE ");
                        m_WebHistoryXML.WriteAttributeString("title", m_MyFavoritelist[int32count].sWebTitle);
                        m_WebHistoryXML.WriteEndElement();

                        m_WebHistoryXML.WriteStartElement("HOMEPAGEINFO ");
                        // Each kept entry gets an empty HOMEPAGEINFO element; ReadData does not
                        // read it and resets homepageGUID to "".
                        m_WebHistoryXML.WriteAttributeString("isHomepage", "");
                        m_WebHistoryXML.WriteEndElement();

                        m_WebHistoryXML.WriteEndElement();
                    }
                }

                // Without m_IsImageSourceChange the gadget's old entry is only removed, not
                // rewritten.
                if (m_FavoriteGadget.m_IsImageSourceChange == true)
                {
                    m_WebHistoryXML.WriteStartElement("WebBrowser_Favorite");

                    m_WebHistoryXML.WriteStartElement("WEBURL ");
                    m_WebHistoryXML.WriteAttributeString("weburl", m_FavoriteGadget.m_FavoriteURL);
                    m_WebHistoryXML.WriteEndElement();

                    m_WebHistoryXML.WriteStartElement("IMAGEURL ");
                    m_WebHistoryXML.WriteAttributeString("imageurl", m_FavoriteGadget.m_FavoriteImageURL);
                    m_WebHistoryXML.WriteEndElement();

                    m_WebHistoryXML.WriteStartElement("TITLE ");
                    m_WebHistoryXML.WriteAttributeString("title", m_FavoriteGadget.m_FavoriteTitle);
                    m_WebHistoryXML.WriteEndElement();

                    m_WebHistoryXML.WriteEndElement();
                }
                m_WebHistoryXML.WriteEndElement();

                // Ends the document.
                m_WebHistoryXML.WriteEndDocument();
                m_WebHistoryXML.Flush();
                m_WebHistoryXML.Close();
                fs.Close();
            }
            catch (Exception m_Exception)
            {
            }
            // The mutex is released after the try, so a failed write still frees it.
            mWebHistoryXMLMutex.ReleaseMutex();
        }

        /// <summary>
        /// Loads the tile-image XML into m_MyFavoritelist under the same mutex as
        /// RecordFavoriteInXML. OpenOrCreate makes an empty file when none exists. Parsing an empty
        /// or malformed file throws inside the try and leaves the list as it was. Entries are
        /// appended without clearing, so callers clear the list first.
        /// </summary>
        private void ReadFavoritePage()
        {
            bool createdNew;
            mWebHistoryXMLMutex = new Mutex(false, "Global\\" + Environment.UserName + " AlririoWebBrowserFavoriteXML", out createdNew);
            mWebHistoryXMLMutex.WaitOne();

            sWebHistoryXMLFilePath = sWebHistoryXMLFilePath.Replace(@"file:\", "");
            System.IO.FileStream fs = new System.IO.FileStream(sWebHistoryXMLFilePath, System.IO.FileMode.OpenOrCreate);
            fs.Close();

            XmlTextReader m_WebHistoryXML = null;
            try
            {
                //Create the XmlReader object
                sWebHistoryXMLFilePath = sWebHistoryXMLFilePath.Replace(@"file:\", "");
                m_WebHistoryXML = new XmlTextReader(sWebHistoryXMLFilePath);
                // With no resolver, the reader does not fetch external DTDs or entities.
                m_WebHistoryXML.XmlResolver = null;
                // MoveToContent skips the declaration and comment so that the loop starts at the
                // root element.
                m_WebHistoryXML.MoveToContent();
                do
                {
                    XmlNodeType nType = m_WebHistoryXML.NodeType;
                    if (nType == XmlNodeType.Element && m_WebHistoryXML.Name.Equals("WebBrowser_Favorite"))
                    {
                        CWebBrowserTag m_WebHistoryReadInfo = new CWebBrowserTag();
                        m_WebHistoryReadInfo = ReadData(ref m_WebHistoryXML, ref m_WebHistoryReadInfo);
                        if (!m_MyFavoritelist.Contains(m_WebHistoryReadInfo))
                            m_MyFavoritelist.Add(m_WebHistoryReadInfo);
                    }
                } while (m_WebHistoryXML.Read());
            }
            catch (Exception m_Exception)
            {
            }
            m_WebHistoryXML.Close();

            mWebHistoryXMLMutex.ReleaseMutex();
        }

        /// <summary>
        /// Reads one WebBrowser_Favorite record from a reader positioned on its start tag. It takes
        /// the weburl, imageurl and title attributes of the child elements and stops at the
        /// record's end tag, filling and returning the same tag object it was given.
        /// </summary>
        static CWebBrowserTag ReadData(ref XmlTextReader textReader, ref CWebBrowserTag m_SnapshotInfo)
        {
            textReader.MoveToContent();
            m_SnapshotInfo.homepageGUID = "";
            while (textReader.Read())
            {
                if (textReader.NodeType == XmlNodeType.Element)
                {
                    if (textReader.Name.Equals("WEBURL"))
                    {
                        if (textReader.HasAttributes)
                        {
                            m_SnapshotInfo._URL = textReader.GetAttribute("weburl");
                        }
                    }

                    else if (textReader.Name.Equals("IMAGEURL"))
                    {
                        if (textReader.HasAttributes)
                        {
                            m_SnapshotInfo.sImageURL = textReader.GetAttribute("imageurl");
                        }
                    }

                    else if (textReader.Name.Equals("TITLE"))
                    {
                        if (textReader.HasAttributes)
                        {
                            m_SnapshotInfo.sWebTitle = textReader.GetAttribute("title");
                         }
                    }
                }
                if (textReader.NodeType == XmlNodeType.EndElement)
                {
                    if (textReader.Name.Equals("WebBrowser_Favorite"))
                    {
                        break;
                    }
                }
            }
            return m_SnapshotInfo;
        }

        /// <summary>
        /// Deletes savepath\filename.url when it exists and drops the gadget from
        /// m_FavoriteGadgetTmp. The slider and m_FavoriteOrder are left as they are; a watcher
        /// covering savepath queues the rebuild.
        /// </summary>
        public void RemoveFavorites(FavoriteGadget myFavoriteGadget, string url, string filename, string savepath)
        {
            string file_rm_path = savepath + "\\" + filename + ".url";
            if (System.IO.File.Exists(file_rm_path))
            {
                System.IO.File.Delete(file_rm_path);
            }
            m_FavoriteGadgetTmp.Remove(myFavoriteGadget);
        }

        /// <summary>
        /// Saves the order of the link tiles in m_FavoriteOrder to APPDATA plus currentPath,
        /// recreating the file each time. Folder tiles are left out because AddDirIntoBrowser
        /// always places them first. Writes are guarded by a second per-user named mutex, separate
        /// from the image file's.
        /// </summary>
        private void RecordFavoriteNewOrderInXML(string currentPath)
        {
            bool createdNew;
            mWebBrowserFavoriteNewOrderXMLMutex = new Mutex(false, "Global\\" + Environment.UserName + " AlririoWebBrowserFavoriteNewOrderXML", out createdNew);
            mWebBrowserFavoriteNewOrderXMLMutex.WaitOne();

            XmlTextWriter m_WebHistoryXML = null;
            try
            {
                System.IO.FileStream fs;
                String sCurrentFavoritePathForNewOrder = WM_WINDOWNAME.APPDATA + currentPath;
                sCurrentFavoritePathForNewOrder = sCurrentFavoritePathForNewOrder.Replace(@"file:\", "");
                fs = new System.IO.FileStream(sCurrentFavoritePathForNewOrder, System.IO.FileMode.Create);
                m_WebHistoryXML = new XmlTextWriter(fs, null);

                m_WebHistoryXML.Formatting = Formatting.Indented;

                // Write the XML declaration
                m_WebHistoryXML.WriteStartDocument();

                // First, just a comment line
                m_WebHistoryXML.WriteComment("Web Browser Favorite List");

                m_WebHistoryXML.WriteStartElement("WebBrowserFavorite_List");
                foreach (FavoriteGadget myFavoriteGadget in m_FavoriteOrder)
                {
                    if (myFavoriteGadget.m_MyFavoriteType == FavoriteGadget.FAVORITE_PATH_TYPE.URL)
                    {
                        m_WebHistoryXML.WriteStartElement("WebBrowser_Favorite");

                        m_WebHistoryXML.WriteStartElement("WEBURL ");
                        m_WebHistoryXML.WriteAttributeString("weburl", myFavoriteGadget.m_FavoriteURL);
                        m_WebHistoryXML.WriteEndElement();

                        m_WebHistoryXML.WriteStartElement("FAVORITEPATH ");
                        m_WebHistoryXML.WriteAttributeString("favoritepath", myFavoriteGadget.m_FavoritePath);
                        m_WebHistoryXML.WriteEndElement();

                        m_WebHistoryXML.WriteStartElement("TITLE ");
                        m_WebHistoryXML.WriteAttributeString("title", myFavoriteGadget.m_FavoriteTitle);
                        m_WebHistoryXML.WriteEndElement();

                        m_WebHistoryXML.WriteEndElement();
                    }
                }

                m_WebHistoryXML.WriteEndElement();

                // Ends the document.
                m_WebHistoryXML.WriteEndDocument();
                m_WebHistoryXML.Flush();
                m_WebHistoryXML.Close();
                fs.Close();
            }
            catch (Exception m_Exception)
            {
            }
            mWebBrowserFavoriteNewOrderXMLMutex.ReleaseMutex();
        }

        /// <summary>
        /// Appends the entries of an order file to m_FavoriteNewOrderlist in file order; callers
        /// clear the list first. A missing file is created empty, and a parse failure keeps
        /// whatever entries were read before it.
        /// </summary>
        private void ReadFavoriteNewOrder(string currentFavoritePathForNewOrder)
        {
            bool createdNew;
            mWebBrowserFavoriteNewOrderXMLMutex = new Mutex(false, "Global\\" + Environment.UserName + " AlririoWebBrowserFavoriteNewOrderXML", out createdNew);

            XmlTextReader m_WebHistoryXML = null;
            try
            {
                mWebBrowserFavoriteNewOrderXMLMutex.WaitOne();
                currentFavoritePathForNewOrder = currentFavoritePathForNewOrder.Replace(@"file:\", "");
                System.IO.FileStream fs = new System.IO.FileStream(currentFavoritePathForNewOrder, System.IO.FileMode.OpenOrCreate);
                fs.Close();

                currentFavoritePathForNewOrder = currentFavoritePathForNewOrder.Replace(@"file:\", "");
                //Create the XmlReader object
                m_WebHistoryXML = new XmlTextReader(currentFavoritePathForNewOrder);
                m_WebHistoryXML.XmlResolver = null;
                m_WebHistoryXML.MoveToContent();
                do
                {
                    XmlNodeType nType = m_WebHistoryXML.NodeType;
                    if (nType == XmlNodeType.Element && m_WebHistoryXML.Name.Equals("WebBrowser_Favorite"))
                    {
                        m_FavoriteNewOrderlist.Add(ReadFavoriteOrderData(ref m_WebHistoryXML));
                    }
                } while (m_WebHistoryXML.Read());
            }
            catch (Exception m_Exception)
            {
            }
            if (m_WebHistoryXML != null)
                m_WebHistoryXML.Close();
            mWebBrowserFavoriteNewOrderXMLMutex.ReleaseMutex();
        }

        /// <summary>
        /// Reads one order record, taking the weburl, favoritepath and title attributes and
        /// stopping at the record's end tag; absent fields keep their defaults.
        /// </summary>
        static CWebBrowserTag ReadFavoriteOrderData(ref XmlTextReader textReader)
        {
            CWebBrowserTag m_WebHistoryReadInfo = new CWebBrowserTag();
            textReader.MoveToContent();
            while (textReader.Read())
            {
                if (textReader.NodeType == XmlNodeType.Element)
                {
                    if (textReader.Name.Equals("WEBURL"))
                    {
                        if (textReader.HasAttributes)
                        {
                            m_WebHistoryReadInfo._URL = textReader.GetAttribute("weburl");
                        }
                    }

                    else if (textReader.Name.Equals("FAVORITEPATH"))
                    {
                        if (textReader.HasAttributes)
                        {
                            m_WebHistoryReadInfo.sFavoritePath = textReader.GetAttribute("favoritepath");
                        }
                    }

                    else if (textReader.Name.Equals("TITLE"))
                    {
                        if (textReader.HasAttributes)
                        {
                            m_WebHistoryReadInfo.sWebTitle = textReader.GetAttribute("title");
                        }
                    }

                }
                if (textReader.NodeType == XmlNodeType.EndElement)
                {
                    if (textReader.Name.Equals("WebBrowser_Favorite"))
                    {
                        break;
                    }
                }
            }
            return m_WebHistoryReadInfo;
        }
        #endregion

        /// <summary>
        /// Saves an image record for a link added from the browser, rereads the image list, and
        /// appends the link to the global list without checking for an existing entry.
        /// </summary>
        public void AddFavoriteByBrowser(string url, string title, string sImageURL)
        {
            FavoriteGadget m_MyFavoriteGadget = new FavoriteGadget(FavoriteGadget.FAVORITE_PATH_TYPE.URL, title, "", url, "");
            m_MyFavoriteGadget.m_FavoriteImageURL = sImageURL;
            m_MyFavoriteGadget.m_IsImageSourceChange = true;
            RecordFavoriteInXML(m_MyFavoriteGadget);
            m_MyFavoritelist.Clear();
            ReadFavoritePage();

            CWebBrowserTag webBrowserTag = new CWebBrowserTag();
            webBrowserTag.sWebTitle = title;
            webBrowserTag._URL = url;
            webBrowserTag.sImageURL = sImageURL;
            m_AllFavoriteInfoList.Add(webBrowserTag);
        }

        /// <summary>
        /// Watches path and all its subfolders for name, folder-name, write and access changes.
        /// Watcher events arrive on a worker thread, so the handlers marshal rebuilds to the UI
        /// thread through Dispatcher.BeginInvoke. An invalid path makes the Path setter throw, and
        /// then nothing is watched.
        /// </summary>
        private void FileSystemWatcher(string path, string fileName)
        {
            if (path == "")
                return;

            FileSystemWatcher watcher = new FileSystemWatcher();
            try
            {
                watcher.Path = path;
            }
            catch (Exception ex)
            {
                return;
            }
            watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.LastAccess;
            watcher.Filter = "*.*";
            watcher.IncludeSubdirectories = true;
            
            watcher.Created += new FileSystemEventHandler(watcher_Created);
            watcher.Deleted += new FileSystemEventHandler(watcher_Deleted);
            watcher.Renamed += new RenamedEventHandler(OnRenamed);

            watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// A creation anywhere under the watched folder queues a full rebuild of the current
        /// folder.
        /// </summary>
        void watcher_Created(object sender, FileSystemEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new DelgateCreateMyFavorite(CreateMyFavorite));
        }

        private delegate void DelgateCreateMyFavorite();
        private delegate void DelgateDeleteMyFavorite();
        private delegate void DelgateChangeMyFavorite();

        void watcher_Deleted(object sender, FileSystemEventArgs e)
        {
            Console.WriteLine(string.Concat(new object[] { "檔案： ", e.FullPath, " ", e.ChangeType }));
            // A deletion queues the same full rebuild as a creation.
            this.Dispatcher.BeginInvoke(new DelgateDeleteMyFavorite(DeleteMyFavorite));
        }
      
        private void OnRenamed(object source, RenamedEventArgs e)
        {
            UpdateFavoriteFile(e);
        }

        /// <summary>
        /// Queues a rebuild only when the renamed item's old path is on the current strip, so
        /// renames elsewhere are ignored. The list is read on the watcher's thread.
        /// </summary>
        private void UpdateFavoriteFile(RenamedEventArgs e)
        {
            for(int i = 0; i < m_CurrentFavoritePathList.Count; i++)
            {
                if (m_CurrentFavoritePathList[i].Equals(e.OldFullPath))
                {
                    this.Dispatcher.BeginInvoke(new DelgateChangeMyFavorite(ChangeMyFavorite));
                    break;
                }
            }
        }

        /// <summary>
        /// Full refresh after a creation: it clears the tiles, rebuilds the current folder, rescans
        /// the global list and, in edit mode, reapplies the buttons to the new gadgets.
        /// </summary>
        private void CreateMyFavorite()
        {
            ClearFileData();
            GetFavoriteWebURL(m_CurrentFavoritesPath);
            SetAllFavoriteInfoList();
            if (m_Type == MYFAVORITE_TYPE.EditMode)
                StartMyFavoriteEditMode();
        }

        private void DeleteMyFavorite()
        {
            ClearFileData();
            GetFavoriteWebURL(m_CurrentFavoritesPath);
            SetAllFavoriteInfoList();
            if (m_Type == MYFAVORITE_TYPE.EditMode)
                StartMyFavoriteEditMode();
        }

        /// <summary>
        /// Clears the global list at once and queues GetAllFavoriteURL on the dispatcher at
        /// SystemIdle priority. The list therefore fills on the UI thread only once it is idle, and
        /// code that reads it straight away sees it empty.
        /// </summary>
        private void SetAllFavoriteInfoList()
        {
            if (FavoritesPath == "")
                return;

            m_AllFavoriteInfoList.Clear();
            ThreadStart delMethod = null;

            if (delMethod == null)
            {
                delMethod = new ThreadStart(() => { GetAllFavoriteURL(FavoritesPath); });
            }
                        this.Dispatcher.BeginInvoke(delMethod, System.Windows.Threading.DispatcherPriority.SystemIdle);
        }

        /// <summary>
        /// Returns the folder that holds eName relative to the watched root. Example:
        /// C:\Fav\News\a.url with eName News\a.url gives C:\Fav\ plus News\, then C:\Fav\News once
        /// the trailing separator is removed. With eName a.url it returns C:\Fav\ unchanged.
        /// </summary>
        private string CompareCurrentFile(string eFullPath, string eName)
        {
            string retFilePath = eFullPath.Replace(eName, "");
            string reFileName = "";
            bool isFile = false;

            while (eName.Contains("\\"))
            {
                reFileName += eName.Remove(eName.IndexOf("\\"), eName.Length - eName.IndexOf("\\"));
                eName = eName.Remove(0, eName.IndexOf("\\") + 1);
                reFileName += "\\";
                isFile = true;
            }
            retFilePath += reFileName;
            if (isFile)
                retFilePath = retFilePath.Remove(retFilePath.Length - 1);

            return retFilePath;
        }

        /// <summary>
        /// Rename refresh: the same as the creation path, except that the global list is not
        /// rescanned.
        /// </summary>
        private void ChangeMyFavorite()
        {
            ClearFileData();
            GetFavoriteWebURL(m_CurrentFavoritesPath);
            if (m_Type == MYFAVORITE_TYPE.EditMode)
                StartMyFavoriteEditMode();
        }

        /// <summary>
        /// Clears the tile lists and the slider. m_FavoriteOrder is cleared by GetFavoriteWebURL
        /// itself when the folder exists.
        /// </summary>
        private void ClearFileData()
        {
            m_FavoriteGadgetTmp.Clear();
            m_FavoriteNewOrderlist.Clear();
            pictureSlider.Clear();
        }

        #region Edit MyFavorite
        private void StartEditMyFavoriteButton_Click(object sender, RoutedEventArgs e)
        {
            StartMyFavoriteEditMode();
        }

        private void StopEditMyFavoriteButton_Click(object sender, RoutedEventArgs e)
        {
            StopEditToMyFavorite();
        }

        /// <summary>
        /// Switches to edit mode and shows each tile's delete button, except on go-back tiles. Link
        /// tiles also get the homepage button, with the pressed marker on the tile matching
        /// RegisterHelper.sFirstHomePage unless WM_Win32.bEnableSetClipAsHomePage is set. Only
        /// gadgets in m_FavoriteGadgetTmp are updated, so this runs again after each rebuild.
        /// </summary>
        public void StartMyFavoriteEditMode()
        {
            m_FavoriteType = MyFavoriteDraggableListControl.MYFAVORITE_TYPE.EditMode;
            foreach (FavoriteGadget m_MyFavoriteGadget in m_FavoriteGadgetTmp)
            {
                if (!m_MyFavoriteGadget.m_bIsGoBackFolder)
                {
                    m_MyFavoriteGadget.DeleteMyFavoriteImage.Visibility = Visibility.Visible;
                    m_MyFavoriteGadget.DeleteMyFavoriteImage_Normal.Visibility = Visibility.Visible;
                    m_MyFavoriteGadget.DeleteMyFavoriteImage_Hover.Visibility = Visibility.Hidden;
                    m_MyFavoriteGadget.DeleteMyFavoriteImage_Press.Visibility = Visibility.Hidden;
                }
                if (m_MyFavoriteGadget.m_MyFavoriteType == FavoriteGadget.FAVORITE_PATH_TYPE.URL)
                {
                    m_MyFavoriteGadget.AddAsHomePageImage.Visibility = Visibility.Visible;
                    if (!WM_Win32.bEnableSetClipAsHomePage && m_MyFavoriteGadget.m_FavoriteURL.Equals(RegisterHelper.sFirstHomePage))
                    {
                        m_MyFavoriteGadget.AddAsHomePageImage_Hover.Visibility = Visibility.Hidden;
                        m_MyFavoriteGadget.AddAsHomePageImage_Press.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        m_MyFavoriteGadget.AddAsHomePageImage_Hover.Visibility = Visibility.Hidden;
                        m_MyFavoriteGadget.AddAsHomePageImage_Press.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// Returns to normal mode and hides every tile's delete and homepage buttons.
        /// </summary>
        public void StopEditToMyFavorite()
        {
            m_FavoriteType = MyFavoriteDraggableListControl.MYFAVORITE_TYPE.Normal;
            foreach (FavoriteGadget m_MyFavoriteGadget in m_FavoriteGadgetTmp)
            {
                m_MyFavoriteGadget.DeleteMyFavoriteImage.Visibility = Visibility.Hidden;
                m_MyFavoriteGadget.AddAsHomePageImage.Visibility = Visibility.Hidden;
            }
        }
        #endregion

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            // StopEditToMyFavorite sets normal mode as well, so both assignments leave the same
            // state.
            m_FavoriteType = MYFAVORITE_TYPE.Normal;
            StopEditToMyFavorite();
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Camera and page moves are passed straight to the slider.
        /// </summary>
        public void SetCameraLocationLeft()
        {
            pictureSlider.SetCameraLocationLeft();
        }

        public void SetCameraLocationRight()
        {
            pictureSlider.SetCameraLocationRight();
        }

        public void GoLeftPage()
        {
            pictureSlider.GoLeftPage();
        }

        public void GoRightPage()
        {
            pictureSlider.GoRightPage();
        }

        /// <summary>
        /// True when the strip overflows, using the same test as SetFadeOutLeftAndRights.
        /// </summary>
        public bool GetpictureSliderCount()
        {
            if (pictureSlider.Count > iMaxItemCount)
                return true;
            else
                return false;
        }

        /// <summary>
        /// True when the primary screen is taller than it is wide.
        /// </summary>
        private bool m_IsPortrait
        {
            get
            {
                return System.Windows.SystemParameters.PrimaryScreenWidth < System.Windows.SystemParameters.PrimaryScreenHeight;
            }
        }

        /// <summary>
        /// Set-only: the assigned value is ignored and the widths follow the current screen
        /// orientation. Example: a 1080 by 1920 screen gives a control 1080 wide with a grid of
        /// 1010, 70 less; landscape gives 1920 and 1850.
        /// </summary>
        public bool bChangeToPortrait
        {
            set
            {
                if (m_IsPortrait)
                {
                    this.Width = 1080;
                    gridLayout.Width = 1010;
                }
                else
                {
                    this.Width = 1920;
                    gridLayout.Width = 1850;
                }
            }
        }
    }
}
