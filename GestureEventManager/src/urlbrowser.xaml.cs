/*
 * Dialog for picking a favorite URL by browsing the Favorites folder as a grid of buttons, four
 * per row. Folders open other folders. Shortcuts whose URL has no cached image are queued, and
 * thumbnails are requested one at a time from a separate extractor process over WM_COPYDATA. The
 * extractor's startup, Ready and file-name messages each trigger the next request until the queue
 * empties or the per-visit cap is hit. Folder changes go through a one-shot timer that clears the
 * grid, restarts the extractor and rebuilds. Picking a shortcut sets SelectedURL and ends the
 * dialog with true.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.IO;
using GestureEventManager.EventUI;
using MyWindowMessage;
using GestureEventManager.Resources;
using System.Windows.Threading;
using System.Globalization;

namespace GestureEventManager
{
    public partial class URLBrowser : Window
    {
        /// <summary>
        /// First width/height pair sent in every thumbnail request.
        /// </summary>
        private const int THUMBNAIL_EXTRACTION_WB_WIDTH = 1024;
        private const int THUMBNAIL_EXTRACTION_WB_HEIGHT = 768;

        /// <summary>
        /// Second width/height pair sent in every thumbnail request, after the first pair.
        /// </summary>
        private const int THUMBNAIL_EXTRACTION_TB_WIDTH = 1024;
        private const int THUMBNAIL_EXTRACTION_TB_HEIGHT = 768;

        /// <summary>
        /// When true, a URL already in the static cache gets its stored image at once instead of
        /// being queued again.
        /// </summary>
        private static bool bUseOldImage = true;
        /// <summary>
        /// Static, so URL-to-image-file mappings outlive a single window. Entries are only added,
        /// and the first reply for a URL is the one kept.
        /// </summary>
        private static Dictionary<string, string> Dictionary_URL_Image = new Dictionary<string, string>();
        /// <summary>
        /// Window title that FindWindow uses to locate the extractor once it reports startup.
        /// </summary>
        private const string THUMBNAIL_EXTRACTOR_TITLE = "ThumbnailExtractor";

        private const string MYTITLE = "Gesture Editor Open URL";

        /// <summary>
        /// Replies counted per folder visit. Once this many file-name replies arrive, no further
        /// requests go out until navigation resets the count.
        /// </summary>
        private const int MAX_THUMBNAILS_TO_FETCH_PER_FOLDER_VISIT = 20;

        /// <summary>
        /// URLs still waiting for a thumbnail request, in enumeration order. Cleared on each
        /// navigation.
        /// </summary>
        private Queue<string> urlQueue = new Queue<string>();
        /// <summary>
        /// Filled from FindWindow when the extractor's startup message arrives. Every request is
        /// sent to this handle.
        /// </summary>
        private IntPtr thumbnailExtractorHandle = IntPtr.Zero;
        /// <summary>
        /// Button size, recomputed in Init as the window size divided by 4.5.
        /// </summary>
        private double ButtonHeight = 100;
        private double ButtonWidth = 200;
        /// <summary>
        /// Defers folder navigation out of the click handler. Folder and back clicks start it, and
        /// its tick stops it after one run.
        /// </summary>
        private DispatcherTimer folderbuttonTimer = new DispatcherTimer();
        private int thumbnailsFetchedThisFolderVisit;
        private string selectedURL;

        /// <summary>
        /// Button whose FOLDER_FULLNAME the next timer tick will open.
        /// </summary>
        private IEFavoriteButton selectedButton;
        /// <summary>
        /// Back entry for the current subfolder. It never sits in the grid and is used only by
        /// ReturnButton.
        /// </summary>
        private IEFavoriteButton gobackButton;

        public URLBrowser()
        {
            try
            {                
                InitializeComponent();
                Title = MYTITLE;

                // init FAVORITE FOLDER click even folderbuttonTimer
                folderbuttonTimer.Interval = TimeSpan.FromMilliseconds(5);
                // Starts disabled; only folder and back clicks start it.
                folderbuttonTimer.Tick += new EventHandler(folderbuttonTimer_Tick);
                folderbuttonTimer.IsEnabled = false;

                // The extractor is started before any URL is queued. Its startup message later
                // sends the first request.
                ThumbnailExtractorProcess.Start(Title, THUMBNAIL_EXTRACTOR_TITLE);
                this.DataContext = TouchEngineManager.my_SettingClass;
            }
            catch (Exception e)
            {
                // Construction failures are logged and the extractor is closed.
                Logger.Instance.Info(e.Message);
                ThumbnailExtractorProcess.Close();
            }
        }

        /// <summary>
        /// WndProc is hooked once the HWND exists, because extractor replies arrive as native
        /// WM_COPYDATA messages. The source is null when no HWND is available.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // Attach our WndProc handler to this Window
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
                source.AddHook(WndProc);
        }

        public void Init(double dX, double dY)
        {
            Top = dY;
            Left = dX;
            // Sizes scale with the DPI ratio. With ratio 1.5 the window is 1200x675 and each
            // button about 266.7x150.
            Height = 450 * TouchEngineManager.Instance.myDPIRatio;
            Width = 800 * TouchEngineManager.Instance.myDPIRatio;
            ButtonWidth = Width / 4.5;
            ButtonHeight = Height / 4.5;

            // Starts a fresh per-visit count, then lists the Favorites root.
            thumbnailsFetchedThisFolderVisit = 0;

            QueueUserFavoriteURLs(true, "");
        }

        // 如何捕獲 WM_COPYDATA 訊息 (本範例適用於 C# applications)
        public virtual IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Separator that joins request fields and splits replies.
            string[] stringSeparators = new string[] { "--;;;;;--" };
            string[] result = null;
            string sURL = null;
            
            try
            {
                if (msg == WindowsMessageClass.WM_COPYDATA)
                {
                    WindowsMessageClass.myWindoswMessage message = WindowsMessageClass.ConvertMsgToString(lParam);

                    string sMsg = message.sMessage;

                    switch (message.dwEvent)
                    {
                        // On startup the extractor's window is located by title, then the first
                        // request is sent.
                        case WindowsMessageClass.WindowsMessageFromWhere.startup: // 1028
                            thumbnailExtractorHandle = Win32.FindWindow(null, THUMBNAIL_EXTRACTOR_TITLE);
                            StartGetThumbnail();
                            break;
                        case WindowsMessageClass.WindowsMessageFromWhere.Ready: //1026
                            StartGetThumbnail();
                            break;

                        // A reply holds the URL and image file joined by the separator:
                        // "a--;;;;;--b.png" splits into ["a", "b.png"]. The count rises, matching
                        // buttons get the image, the cache keeps the first file per URL, and the
                        // next request goes out. A reply missing a part throws and is handled by
                        // the catch below.
                        case WindowsMessageClass.WindowsMessageFromWhere.MyFileName: //1025
                            thumbnailsFetchedThisFolderVisit++;
                            result = sMsg.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
                            sURL = result[0];
                            UpdateTargetButton(sURL, result[1]);

                            if (!Dictionary_URL_Image.ContainsKey(sURL))
                            {
                                Dictionary_URL_Image.Add(sURL, result[1]);
                            }

                            StartGetThumbnail();
                            break;

                        case WindowsMessageClass.WindowsMessageFromWhere.Quit: // 1029
                            this.Close();
                            break;
                    }
                }
                // Returns zero and leaves handled unchanged, so every message still reaches
                // default processing.
                return IntPtr.Zero;
            }

            catch (Exception e)
            {
                // Any failure here is logged and the extractor closed. Thumbnails then stop until
                // the next navigation restarts it.
                Logger.Instance.Info(e.Message);
                ThumbnailExtractorProcess.Close();
            }
            return IntPtr.Zero;
        }

        //This will create a button for each favorite and folder.  Currently folders can only be browsed, and
        //not selected.
        private void QueueUserFavoriteURLs(bool bFirst, String strPath)
        {
            // An empty path means the user's Favorites root.
            String sFolder_FullName;
            if (strPath == "")
                sFolder_FullName = Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
            else
                sFolder_FullName = strPath;

            DirectoryInfo faveFolder = new DirectoryInfo(sFolder_FullName);
            IniFile ini = new IniFile();

            DirectoryInfo faveFolderLast;

            //The back button is only enabled when we are below the root favorites folder.
            if (!bFirst)
            {   
                // A back entry for the parent folder is made only below the root, and ReturnButton
                // is enabled only then.
                if (strPath != Environment.GetFolderPath(Environment.SpecialFolder.Favorites))
                {
                    faveFolderLast = new DirectoryInfo(strPath);
                    InitializeNextButton(GestureEventManager.Resources.LaunchBrowserEventUIResources.BackFolder, true, true, faveFolderLast.Parent.FullName, "");
                    ReturnButton.IsEnabled = true;
                }
                else
                    ReturnButton.IsEnabled = false;
            }
            else
                ReturnButton.IsEnabled = false;

            // Stays true only if no visible, writable folder and no .url file was found.
            bool IsEmpty = true;

            //Folders link to other folders, files link to URLs and URL images
            foreach (DirectoryInfo f in faveFolder.GetDirectories())
            {
                //Don't show hidden or read-only folders
                if (((f.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden) &&
                    ((f.Attributes & FileAttributes.ReadOnly) != FileAttributes.ReadOnly))
                {
                    IsEmpty = false;
                    InitializeNextButton(f.Name, true, false, f.FullName, "");
                }
            }

            // Each shortcut's URL is read from the InternetShortcut section of its .url file.
            foreach (FileInfo f in faveFolder.GetFiles("*.url"))
            {
                IsEmpty = false;
                String url = ini.IniReadValue("InternetShortcut", "URL", f.FullName);

                bool bAdd = false;
                // Cached URLs get their button and stored image immediately and are not queued.
                // All others are queued for the extractor. The label is the file name before
                // ".url", matched case-insensitively, so "News.URL" gives "News".
                if ((bUseOldImage == true) && (Dictionary_URL_Image.ContainsKey(url)))
                {
                    string filename = f.Name.ToLower();
                    filename = f.Name.Substring(0, filename.IndexOf(".url"));
                    InitializeNextButton(url, false, false, "", filename);
                    bAdd = true;
                    UpdateTargetButton(url, Dictionary_URL_Image[url]);
                }
                if (bAdd == false)
                {
                    urlQueue.Enqueue(url);
                    string filename = f.Name.ToLower();
                    filename = f.Name.Substring(0, filename.IndexOf(".url"));
                    InitializeNextButton(url, false, false, "", filename);
                }
            }

            //If we didn't find any folders or shortcuts in this folder, tell the user that it is empty
            if (IsEmpty == true)
            {
                // Empty folders show the localized empty-favorites message instead of buttons.
                EmptyText.Visibility = Visibility.Visible;
                EmptyText.Text = GestureEventManager.Resources.LaunchBrowserEventUIResources.EmptyFavoriteMessage;
            }

            else
                EmptyText.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Sends at most one request per call. Later calls come from the extractor's startup, Ready
        /// and file-name messages.
        /// </summary>
        private void StartGetThumbnail()
        {
            if (urlQueue.Count == 0)
                return;

            // Because the count rises on replies, the 20th reply stops further requests. The
            // remaining URLs stay queued until navigation clears them.
            if (thumbnailsFetchedThisFolderVisit >= MAX_THUMBNAILS_TO_FETCH_PER_FOLDER_VISIT)
                return;

            String url = urlQueue.Dequeue();
            // Request text is the URL followed by the two width/height pairs, joined by the
            // separator, e.g. "x--;;;;;--1024--;;;;;--768--;;;;;--1024--;;;;;--768". Invariant
            // culture keeps the digits locale-independent.
            String[] requestParts = new String[] { url, "--;;;;;--", THUMBNAIL_EXTRACTION_WB_WIDTH.ToString(CultureInfo.InvariantCulture), "--;;;;;--",
                               THUMBNAIL_EXTRACTION_WB_HEIGHT.ToString(CultureInfo.InvariantCulture), "--;;;;;--", THUMBNAIL_EXTRACTION_TB_WIDTH.ToString(CultureInfo.InvariantCulture), "--;;;;;--",
                               THUMBNAIL_EXTRACTION_TB_HEIGHT.ToString(CultureInfo.InvariantCulture)};
            string sCommand = "";
            for (int i = 0; i < requestParts.Length; i++)
            {
                sCommand = sCommand + requestParts[i];
            }
            WindowsMessageClass.SendMessageString(thumbnailExtractorHandle, 0, sCommand, WindowsMessageClass.WindowsMessageFromWhere.GetMyFileName);
        }

        public String SelectedURL
        {
            get { return selectedURL; }
        }

        void Button_Click(Object sender, RoutedEventArgs e)
        {
            IEFavoriteButton IEFB = (IEFavoriteButton)sender;
            // Folder buttons only record their target and start the timer. The rebuild, which
            // clears the grid holding the sender, then runs on a later tick instead of inside this
            // handler.
            if (IEFB.FOLDER == true)
            {
                selectedButton = IEFB;
                folderbuttonTimer.Start();
                return;
            }
            else {
                // A shortcut sets the result, closes the extractor and ends the dialog with true.
                selectedURL = IEFB.URL;
                DialogResult = true;
                ThumbnailExtractorProcess.Close();
            }
        }

        private void CancelButton_Click(Object sender, RoutedEventArgs e)
        {
            // Closes the extractor before the window so it does not outlive the dialog.
            ThumbnailExtractorProcess.Close();

            Close();
        }

        void ReturnButton_Click(Object sender, RoutedEventArgs e)
        {
            // gobackButton is null until a visit below the root creates one. It is not cleared on
            // returning to the root, but ReturnButton is disabled there.
            if (gobackButton != null)
            {
                selectedButton = gobackButton;
                folderbuttonTimer.Start();
            }
        }

        /// <summary>
        /// Navigation order: drop pending URLs, close the extractor, empty the grid, reset the
        /// count, rebuild for the chosen folder (queueing its URLs), restart the extractor, then
        /// stop so the tick runs once per click.
        /// </summary>
        void folderbuttonTimer_Tick(object sender, EventArgs e)
        {
            if (urlQueue != null)
                urlQueue.Clear();

            ThumbnailExtractorProcess.Close();

            this.listbox.Items.Clear();

            thumbnailsFetchedThisFolderVisit = 0;

            // For the back entry, FOLDER_FULLNAME is the parent of the folder being left.
            QueueUserFavoriteURLs(false, selectedButton.FOLDER_FULLNAME);

            ThumbnailExtractorProcess.Start(Title, THUMBNAIL_EXTRACTOR_TITLE);
            folderbuttonTimer.Stop();
        }

        //Updates the image of each button whose URL matches
        private void UpdateTargetButton(String url, String filename)
        {
            // Walks rows, then cell grids, then their children, updating every button whose URL
            // matches, so duplicate shortcuts all get the image. Exact type checks skip subclasses
            // of Grid or IEFavoriteButton.
            foreach (UIElement item in listbox.Items)
            {
                if (item.GetType() != typeof(Grid))
                    continue;
                Grid grid = (Grid)item;
                foreach (UIElement child in grid.Children)
                {
                    if (child.GetType() != typeof(Grid))
                        continue;
                    Grid childgrid = (Grid)child;
                    foreach (UIElement childelement in childgrid.Children)
                    {
                        if (childelement.GetType() == typeof(IEFavoriteButton))
                        {
                            IEFavoriteButton button = (IEFavoriteButton)childelement;
                            if (button.URL == url)
                            {
                                button.UpdateButtonInfo(filename);
                                // Marks the button as no longer showing the default web
                                // placeholder.
                                button.DEFAULTWEB = false;
                            }
                        }
                    }
                }
            }
        }


        private void InitializeNextButton(String url, bool bFolder, bool bGoBack, string folderfullname, string strWebSiteName)
        {
            //Add a new grid to the stack panel if the last row is full (4 buttons per row)
            Grid gridNew = null;
            Grid gridColumn = null;
            IEFavoriteButton nextButton = null;
            TextBlock nextLabel = null;

            // The next column is the last row's child count. An empty list or a full row of 4
            // starts a new row, so the 9th item lands in column 0 of row 3.
            int column = 0;
            bool bGridNew = false;
            if (bGoBack == false)
            {
                if (listbox.Items.Count == 0)
                {
                    bGridNew = true;
                }
                else
                {
                    gridNew = (Grid)listbox.Items[listbox.Items.Count -1 ];
                    column = gridNew.Children.Count;
                    if (column == 4)
                    {
                        bGridNew = true;
                        column = 0;
                    }
                }

                if (bGridNew == true)
                {
                    gridNew = new Grid();
                    // Row height scales with the DPI ratio, and the row is split into four equal
                    // star columns.
                    gridNew.Height = 172 * TouchEngineManager.Instance.myDPIRatio;
                    gridNew.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;

                    ColumnDefinition nextColumn = new ColumnDefinition();
                    nextColumn.Width = new GridLength(1, GridUnitType.Star);
                    gridNew.ColumnDefinitions.Add(nextColumn);

                    nextColumn = new ColumnDefinition();
                    nextColumn.Width = new GridLength(1, GridUnitType.Star);
                    gridNew.ColumnDefinitions.Add(nextColumn);

                    nextColumn = new ColumnDefinition();
                    nextColumn.Width = new GridLength(1, GridUnitType.Star);
                    gridNew.ColumnDefinitions.Add(nextColumn);

                    nextColumn = new ColumnDefinition();
                    nextColumn.Width = new GridLength(1, GridUnitType.Star);
                    gridNew.ColumnDefinitions.Add(nextColumn);

                    listbox.Items.Add(gridNew);
                }

                gridColumn = new Grid();
                // Looked up with TryFindResource, so a missing style yields null rather than an
                // exception.
                gridColumn.Style = (Style)TryFindResource("ListBoxItemGridPress");

                gridNew.Children.Add(gridColumn);
                Grid.SetColumn(gridColumn, column);

                // The cell is split 107:55 between the thumbnail button and its label.
                RowDefinition nextRow = new RowDefinition();
                nextRow.Height = new GridLength(107, GridUnitType.Star);
                gridColumn.RowDefinitions.Add(nextRow);

                nextRow = new RowDefinition();
                nextRow.Height = new GridLength(55, GridUnitType.Star);
                gridColumn.RowDefinitions.Add(nextRow);
            }
            // Back entries skip all layout: no cell, label, size or image style. They are reached
            // only through gobackButton.
            nextButton = new IEFavoriteButton();
            nextButton.DataContext = TouchEngineManager.my_SettingClass;
            nextButton.Style = (Style)TryFindResource("FavoritesThumbnail");
            nextButton.FOLDER = bFolder;
            nextButton.GOBACK = bGoBack;
            nextButton.FOLDER_FULLNAME = folderfullname;
            if (bGoBack == false)
            {
                gridColumn.Children.Add(nextButton);
                Grid.SetRow(nextButton, 0);

                nextLabel = new TextBlock();
                nextLabel.DataContext = TouchEngineManager.my_SettingClass; 
                nextLabel.Style = (Style)TryFindResource("FavoritesURL");
                gridColumn.Children.Add(nextLabel);
                Grid.SetRow(nextLabel, 1);

                //Sets the height / width
                nextButton.Height = ButtonHeight;
                nextButton.Width = ButtonWidth;
                nextButton.previewImage.Height = ButtonHeight;
                nextButton.previewImage.Width = ButtonWidth;
                nextLabel.Width = ButtonWidth;

                if (bFolder)
                {
                    if (bGoBack)
                        nextButton.previewImage.Style = (Style)TryFindResource("BackFolderRectangle");                    
                    else
                        nextButton.previewImage.Style = (Style)TryFindResource("FolderRectangle");
                }
                else
                    nextButton.previewImage.Style = (Style)TryFindResource("DefaultWebRectangle");
            }

            // Shortcut buttons are matched by URL later when their thumbnail arrives. ImagePath
            // starts empty.
            nextButton.URL = url;
            nextButton.ImagePath = "";

            //Sets up button click handler
            nextButton.Click += new RoutedEventHandler(Button_Click);

            // Folders are labelled with the url argument, which holds the folder name. Shortcuts
            // use the site name taken from the file.
            if (bGoBack == false)
            {
                if (bFolder)
                {
                    nextLabel.Text = url;
                }
                else
                {
                    nextLabel.Text = strWebSiteName;
                }
            }
            else
            {
                // Each new back entry replaces the previous one, so ReturnButton always goes up
                // from the folder shown last.
                gobackButton = nextButton;
            }
        }
    }
}
