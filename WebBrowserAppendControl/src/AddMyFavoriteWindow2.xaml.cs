/*
 * Drives a full-screen dialog for saving the current web page as a favorite in the user's
 * Favorites folder, with a second panel for creating a new subfolder first. The constructor builds
 * two scrolling folder pickers and wires every button, key and gadget event. It then queues a
 * recursive scan of the Favorites tree that fills both pickers. The add panel, the create-folder
 * panel and a message box share the window and are switched by Visibility, while
 * m_FAVORITE_WINDOW_TYPE records which panel the message box returns to. FavoritesPath is the save
 * target shared by picker selections, folder creation and the final AddToMyFavorite.AddFavorites
 * call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.IO;



using ListBoxControl3D;

using MyFavoriteDraggableList;

namespace WebBrowserAppendControl
{
    /// <summary>
    /// Interaction logic for AddMyFavoriteWindow2.xaml
    /// </summary>
    public partial class AddMyFavoriteWindow2 : Window
    {
        /// <summary>
        /// Scale applied to Document by SetLayout; a new transform is built on each call rather
        /// than the old one being changed.
        /// </summary>
        private ScaleTransform m_Scale;

        /// <summary>
        /// Gadgets shown in pictureSlider, the add panel's folder picker. The
        /// TransparentAllBackground handler walks this list to reset every other gadget's
        /// background. It is cleared and refilled when a new folder is made.
        /// </summary>
        public List<FolderGadget> m_FolderGadget1 = new List<FolderGadget>();
        /// <summary>
        /// DirectoryGadget counterpart for pictureSlider2, the create-folder panel's picker.
        /// Methods that also declare a local named m_FolderGadget2 reach this field through this.
        /// </summary>
        public List<DirectoryGadget> m_FolderGadget2 = new List<DirectoryGadget>();

        /// <summary>
        /// Selects the active panel; it is stored as an int in m_FAVORITE_WINDOW_TYPE and compared
        /// through casts.
        /// </summary>
        public enum FAVORITE_WINDOW_TYPE
        {
            ADDTOFAVORITE,
            CREATEFOLDER
        }

        /// <summary>
        /// Fixed root of the favorites tree: the scan starts here, and this prefix is stripped to
        /// compute folder depth. Environment.GetFolderPath returns an empty string when the folder
        /// is unavailable, and the loading methods treat that as nothing to load.
        /// </summary>
        private string MyFavoritesPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
        /// <summary>
        /// Current save target. It starts at the root, is replaced by a folder selection in either
        /// picker, and gets the new folder's name appended once a folder is created.
        /// </summary>
        private string FavoritesPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Favorites);

        /// <summary>
        /// Starts in add mode. The New Folder button switches it to CREATEFOLDER, and OK, Cancel or
        /// folder creation switch it back.
        /// </summary>
        private int m_FAVORITE_WINDOW_TYPE = (int)FAVORITE_WINDOW_TYPE.ADDTOFAVORITE;

        /// <summary>
        /// Horizontal and vertical scale factors from SetLayout. SetWindowLocation multiplies
        /// Document's size by them, so it must run after SetLayout.
        /// </summary>
        private double m_wRate = 1;
        private double m_hRate = 1;

        /// <summary>
        /// Page data supplied by SetFavoritesInfo and passed unchanged to AddFavorites; the title
        /// also seeds the name box.
        /// </summary>
        private String m_URL = "";
        private String m_WebTitle = "";
        private String m_ImageURL = "";

        /// <summary>
        /// Folder picker for the add panel, hosted in gridLayout. It must exist before
        /// AddMyFavoriteEvent subscribes to its ScrollOffSetEvent.
        /// </summary>
        private ListBox3D_V pictureSlider;
        private ListBox3D_V pictureSlider2 ;

        /// <summary>
        /// Visibility of the pickers' fade indicators, saved by the Save...FadeState methods just
        /// before they hide them. Suffix 0 belongs to gridLayout and suffix 1 to gridLayout2.
        /// </summary>
        private Visibility m_FadeOut_Top0 = Visibility.Collapsed;
        private Visibility m_FadeOut_Bottom0 = Visibility.Collapsed;
        private Visibility m_FadeOut_Top1 = Visibility.Collapsed;
        private Visibility m_FadeOut_Bottom1 = Visibility.Collapsed;

        /// <summary>
        /// Recomputed from the primary screen on each read, so SetLayout picks the portrait or
        /// landscape reference size from the current screen, not from its arguments.
        /// </summary>
        private bool m_IsPortrait
        {
            get
            {
                return SystemParameters.PrimaryScreenWidth < SystemParameters.PrimaryScreenHeight;
            }
        }

        /// <summary>
        /// Localized message texts filled by the MUI handler; they stay empty until that event has
        /// fired.
        /// </summary>
        private String _Pleaseenteraname = "";
        private String _FileNameNotAccept = "";

        /// <summary>
        /// Id returned by Win32 RegisterWindowMessage for the named message; the same string yields
        /// the same id in every process of the session.
        /// </summary>
        private uint iSRHideKeyboard = 0;

        /// <summary>
        /// A picker's LastLocation, recorded when a gadget raises TransparentAllBackground. The
        /// CloseHoldGrid handlers compare against it and act only if the picker's LastLocation is
        /// still the same.
        /// </summary>
        Point pictureSlider_LastLocation = new Point();

        /// <summary>
        /// Name actually saved: the name box text, cut to 80 characters.
        /// </summary>
        private string newWebNameBoxText = "";

        /// <summary>
        /// Order matters here. InitializeComponent creates the named elements, SetDL3D creates the
        /// pickers that AddMyFavoriteEvent then subscribes to, and SetLayout computes the scale
        /// rates that SetWindowLocation reads. The message box, the create-folder panel and its
        /// picker start hidden, and the folder scan is queued so it runs once the dispatcher is
        /// idle.
        /// </summary>
        public AddMyFavoriteWindow2(double SystemWidth, double SystemHeight)
        {
            this.InitializeComponent();

            SetDL3D();

            // Centres the window from its designed Width and Height through the Canvas attached
            // properties. Left and Top are then set to 0, and SetLayout resizes the window to the
            // full primary screen.
            Canvas.SetLeft(this, (SystemParameters.PrimaryScreenWidth - this.Width) / 2);
            Canvas.SetTop(this, (SystemParameters.PrimaryScreenHeight - this.Height) / 2);

            //設定對話框可視性
            AddFavoriteCanvas.Visibility = Visibility.Hidden;
            NewFavoriteDialog2.Visibility = Visibility.Hidden;

            this.Left = 0;
            this.Top = 0;

            AddMyFavoriteEvent();

            SetLayout(SystemWidth, SystemHeight);

            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.Document.HorizontalAlignment = HorizontalAlignment.Center;
            this.Document.VerticalAlignment = VerticalAlignment.Center;

            // Places Document in the middle of the full-screen window using its scaled size.
            this.SetWindowLocation();

            SetRecursiveSearchFile();

            KeyDown += new KeyEventHandler(Dialog_KeyDown);

            // Registers the message name and keeps the returned id in iSRHideKeyboard.
            iSRHideKeyboard = PrireTro.WM_Win32.RegisterWindowMessage("SRHideKeyboard");

            //Set the app flick disable start
            DisableTouchStylus(this);

            // The create-folder picker stays hidden until its menu button is pressed.
            gridLayout2.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Turns off pen flick gestures on the given element by setting Stylus.IsFlicksEnabled to
        /// false.
        /// </summary>
        public void DisableTouchStylus(UIElement u)
        {
            u.SetValue(System.Windows.Input.Stylus.IsFlicksEnabledProperty, false);
        }

 
        /// <summary>
        /// Keyboard shortcuts: Return confirms and Escape cancels, each going through the same
        /// functions the on-screen buttons use.
        /// </summary>
        private void Dialog_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    // On the message box, Return acts like its Yes button.
                    if (this.AddFavoriteCanvas.Visibility == Visibility.Visible)
                    {
                        // Btn_Yes_MouseLeftButtonUp only acts when the press visual is shown, so
                        // the visual is made visible first to stand in for a full click; the null
                        // sender and args are never read.
                        Btn_Yes_Press.Visibility = Visibility.Visible;
                        Btn_Yes_MouseLeftButtonUp(null, null);
                        break;
                    }
                    // Otherwise Return acts as OK for whichever panel is visible.
                    Btn_OK_Function();
                    break;
                case Key.Escape:
                    // Escape steps back: with the message box or the add panel showing it closes
                    // the window, and from the create-folder panel it returns to the add panel.
                    Btn_Cancel_Function();
                    break;
            }
        }
        /// <summary>
        /// Queues the first load of both pickers on the window's Dispatcher at SystemIdle priority.
        /// The ThreadStart delegate runs on the UI thread, not on a new thread, after pending
        /// layout and input work. It adds the root entry and then scans FavoritesPath recursively.
        /// </summary>
        public void SetRecursiveSearchFile()
        {
            System.Threading.ThreadStart threadStart = delegate()
            {
                AddOneFavoriteDataToDL3D();
                this.GetFavoriteDirectories(FavoritesPath);
            };
            this.Dispatcher.BeginInvoke(threadStart, System.Windows.Threading.DispatcherPriority.SystemIdle, null);
        }
        /// <summary>
        /// Adds the root Favorites entry at level 0 to both pickers and to their gadget lists, and
        /// does nothing when MyFavoritesPath is empty. It runs before GetFavoriteDirectories in
        /// both callers, so the root comes first in each picker.
        /// </summary>
        void AddOneFavoriteDataToDL3D()
        {
            if (MyFavoritesPath == "")
            {
                return;
            }
            FolderGadget m_FolderGadget = new FolderGadget(0, "Favorites", MyFavoritesPath);
            this.pictureSlider.add(m_FolderGadget);
            if (!(m_FolderGadget1.Contains(m_FolderGadget)))
            {
                m_FolderGadget1.Add(m_FolderGadget);
            }
            // This local shares the field's name, so the list is reached through
            // this.m_FolderGadget2.
            DirectoryGadget m_FolderGadget2 = new DirectoryGadget(0, "Favorites", MyFavoritesPath);
            this.pictureSlider2.add(m_FolderGadget2);
            if (!(this.m_FolderGadget2.Contains(m_FolderGadget2)))
            {
                this.m_FolderGadget2.Add(m_FolderGadget2);
            }
        }

        /// <summary>
        /// Creates both pickers and places them in their grids on the same light grey that the
        /// gadget handlers restore on deselected gadgets.
        /// </summary>
        private void SetDL3D()
        {
            pictureSlider = new ListBox3D_V(4);
            pictureSlider.Margin = new Thickness(0, 0, 19, 0);
            this.gridLayout.Background = new SolidColorBrush(Color.FromRgb(234, 234, 234));
            this.gridLayout.Children.Add(pictureSlider);

            this.pictureSlider2 = new ListBox3D_V(5);
            this.pictureSlider2.Margin = new Thickness(0, 0, 21.5, 0);
            gridLayout2.Background = new SolidColorBrush(Color.FromRgb(234, 234, 234));
            gridLayout2.Children.Add(this.pictureSlider2);
        }

  

        /// <summary>
        /// Scales Document against a 1920x1080 reference layout, or a 1080x1920 one when the
        /// primary screen is portrait. For example, a 1366x768 landscape screen gives m_wRate
        /// 1366/1920 ≈ 0.711 and m_hRate 768/1080 ≈ 0.711. The window itself fills the primary
        /// screen, and the scaling is about Document's centre.
        /// </summary>
        public void SetLayout(double SystemWidth, double SystemHeight)
        {

            if (m_IsPortrait == true)
            {
                this.m_wRate = SystemWidth / 1080;
                this.m_hRate = SystemHeight / 1920;
            }
            else
            {
                this.m_wRate = SystemWidth / 1920;
                this.m_hRate = SystemHeight / 1080;
            }
            this.Width = SystemParameters.PrimaryScreenWidth;
            this.Height = SystemParameters.PrimaryScreenHeight;
            m_Scale = new ScaleTransform(m_wRate, m_hRate);
            this.Document.RenderTransformOrigin = new Point(0.5, 0.5);
            this.Document.RenderTransform = m_Scale;
        }

        /// <summary>
        /// Raised through Microsoft.Win32.SystemEvents when display settings change. It re-runs
        /// SetLayout with the new primary screen size and re-centres Document's alignment.
        /// </summary>
        void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            // Calculate sizes
            SetLayout(SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight);

            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.Document.HorizontalAlignment = HorizontalAlignment.Center;
            this.Document.VerticalAlignment = VerticalAlignment.Center;
        }

        /// <summary>
        /// Centres Document on the primary screen by its scaled size. With a 1920-wide screen, a
        /// Document 1600 wide and m_wRate 1, Left becomes (1920 − 1600) / 2 = 160.
        /// </summary>
        private void SetWindowLocation()
        {
            Canvas.SetLeft(this.Document, (SystemParameters.PrimaryScreenWidth - (this.Document.Width * m_wRate)) / 2);
            Canvas.SetTop(this.Document, (SystemParameters.PrimaryScreenHeight - (this.Document.Height * m_hRate)) / 2);
        }

        /// <summary>
        /// Supplies the page to save; it must be called before OK, since OK passes these values to
        /// AddFavorites. The title pre-fills the editable name box.
        /// </summary>
        public void SetFavoritesInfo(string url, string title, string sImageURL)
        {
            m_URL = url;
            m_WebTitle = title;
            m_ImageURL = sImageURL;
            WebNameBox.Text = m_WebTitle;
        }

        /// <summary>
        /// Subscribes every handler and is called once, from the constructor. The gadget events are
        /// static on FolderGadget and DirectoryGadget, so any gadget instance raises them into this
        /// window. The MUI event delivers the localized strings.
        /// </summary>
        private void AddMyFavoriteEvent()
        {
            this.Btn_Yes.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(Btn_Yes_MouseLeftButtonDown);
            this.Btn_Yes.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(Btn_Yes_MouseLeftButtonUp);
            this.Btn_Yes.MouseEnter += new System.Windows.Input.MouseEventHandler(Btn_Yes_MouseEnter);
            this.Btn_Yes.MouseLeave += new System.Windows.Input.MouseEventHandler(Btn_Yes_MouseLeave);

            FolderGadget.TransparentAllBackground += new FolderGadget.TransparentAllBackgroundDelegate(FolderGadget_TransparentAllBackground);   
            FolderGadget.CloseHoldGrid += new FolderGadget.CloseHoldGridDelegate(FolderGadget_CloseHoldGrid);

            DirectoryGadget.TransparentAllBackground += new DirectoryGadget.TransparentAllBackgroundDelegate(DirectoryGadget_TransparentAllBackground);
            DirectoryGadget.CloseHoldGrid += new DirectoryGadget.CloseHoldGridDelegate(DirectoryGadget_CloseHoldGrid);

            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);

            this.gridLayout.MouseLeftButtonDown += new MouseButtonEventHandler(gridLayout_MouseLeftButtonDown);
            this.gridLayout2.MouseLeftButtonDown += new MouseButtonEventHandler(gridLayout2_MouseLeftButtonDown);

            this.Btn_Newfolder.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(Btn_Newfolder_MouseLeftButtonDown);
            this.Btn_Newfolder.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(Btn_Newfolder_MouseLeftButtonUp);
            this.Btn_Newfolder.MouseLeave += new MouseEventHandler(Btn_Newfolder_MouseLeave);

            this.Btn_Cancel.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(Btn_Cancel_MouseLeftButtonDown);
            this.Btn_Cancel.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(Btn_Cancel_MouseLeftButtonUp);
            this.Btn_Cancel.MouseEnter += new System.Windows.Input.MouseEventHandler(Btn_Cancel_MouseEnter);
            this.Btn_Cancel.MouseLeave += new System.Windows.Input.MouseEventHandler(Btn_Cancel_MouseLeave);

            this.Btn_OK.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(Btn_OK_MouseLeftButtonDown);
            this.Btn_OK.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(Btn_OK_MouseLeftButtonUp);
            this.Btn_OK.MouseEnter += new System.Windows.Input.MouseEventHandler(Btn_OK_MouseEnter);
            this.Btn_OK.MouseLeave += new System.Windows.Input.MouseEventHandler(Btn_OK_MouseLeave);

            this.Btn_Menu.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(Btn_Menu_MouseLeftButtonDown);
            this.Btn_Menu.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(Btn_Menu_MouseLeftButtonUp);
            this.Btn_Menu.MouseLeave += new System.Windows.Input.MouseEventHandler(Btn_Menu_MouseLeave);

            this.Btn_Createin_Normal.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(BTN_Folder_OK_Click);
            this.WebNameBox.TextChanged += new TextChangedEventHandler(WebNameBox_TextChanged);

            this.NewFavoriteDialog2_Btn_OK.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(NewFavoriteDialog2_Btn_OK_MouseLeftButtonDown);
            this.NewFavoriteDialog2_Btn_OK.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(NewFavoriteDialog2_Btn_OK_MouseLeftButtonUp);
            this.NewFavoriteDialog2_Btn_OK.MouseEnter += new System.Windows.Input.MouseEventHandler(NewFavoriteDialog2_Btn_OK_MouseEnter);
            this.NewFavoriteDialog2_Btn_OK.MouseLeave += new System.Windows.Input.MouseEventHandler(NewFavoriteDialog2_Btn_OK_MouseLeave);

            this.NewFavoriteDialog2_Btn_Cancel.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(NewFavoriteDialog2_Btn_Cancel_MouseLeftButtonDown);
            this.NewFavoriteDialog2_Btn_Cancel.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(NewFavoriteDialog2_Btn_Cancel_MouseLeftButtonUp);
            this.NewFavoriteDialog2_Btn_Cancel.MouseEnter += new System.Windows.Input.MouseEventHandler(NewFavoriteDialog2_Btn_Cancel_MouseEnter);
            this.NewFavoriteDialog2_Btn_Cancel.MouseLeave += new System.Windows.Input.MouseEventHandler(NewFavoriteDialog2_Btn_Cancel_MouseLeave);
            
            this.NewFavoriteDialog2_Btn_Menu.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(NewFavoriteDialog2_Btn_Menu_MouseLeftButtonDown);
            this.NewFavoriteDialog2_Btn_Menu.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(NewFavoriteDialog2_Btn_Menu_MouseLeftButtonUp);
            this.NewFavoriteDialog2_Btn_Menu.MouseLeave += new System.Windows.Input.MouseEventHandler(NewFavoriteDialog2_Btn_Menu_MouseLeave);


            pictureSlider.ScrollOffSetEvent += new ListBox3D_V.m_ScrollOffSetHandler(FavoriteFileTarget);
            this.pictureSlider2.ScrollOffSetEvent += new ListBox3D_V.m_ScrollOffSetHandler(FavoriteFolderTarget);

            MUISetting.MUIAddFavoritesWords += new MUISetting.MUIAddFavoritesWordsDelegate(MUISetting_MUIAddFavoritesWords);
        }

        /// <summary>
        /// Applies localized texts from the hashtable to every label and button of both panels and
        /// the message box, and stores the two error messages. Every key looked up must be present,
        /// since ToString is called on the result, and LanguageName must not be null.
        /// </summary>
        void MUISetting_MUIAddFavoritesWords(Hashtable MUIAddFavoritesWords, string LanguageName)
        {
            string AddtoFavorites = "AddtoFavorites";

            this.TextBlock_2.Text = MUIAddFavoritesWords[AddtoFavorites].ToString();

            string CreateaFolder = "CreateaFolder";

            this.NewFavoriteDialog2TextBlock_2.Text = MUIAddFavoritesWords[CreateaFolder].ToString();

            
            string Createin = "Createin";

            this.TextBlock_1.Text = MUIAddFavoritesWords[Createin].ToString();
            this.NewFavoriteDialog2TextBlock_1.Text = MUIAddFavoritesWords[Createin].ToString();

            string FolderName = "FolderName";

            this.NewFavoriteDialog2TextBlock.Text = MUIAddFavoritesWords[FolderName].ToString();

            string Name = "Name";

            this.NewFavoriteDialogTextBlock.Text = MUIAddFavoritesWords[Name].ToString();

            string NewFolder = "NewFolder";

            this.TextBlock_5.Text = MUIAddFavoritesWords[NewFolder].ToString();
            this.TextBlock_6.Text = MUIAddFavoritesWords[NewFolder].ToString();

            LanguageName = LanguageName.ToLower();

            // Any lowercased language name containing "fr" gets a smaller font on the New Folder
            // labels.
            if (LanguageName.IndexOf("fr") > -1)
            {
                this.TextBlock_5.FontSize = 18;
                this.TextBlock_6.FontSize = 18;
            }
         
            string OK = "OK";

            this.Btn_OK_Normal.Text = MUIAddFavoritesWords[OK].ToString();
            this.TextBlock_3.Text = MUIAddFavoritesWords[OK].ToString();
            this.TextBlock_4.Text = MUIAddFavoritesWords[OK].ToString();

            this.NewFavoriteDialog2_Btn_OK_Normal.Text = MUIAddFavoritesWords[OK].ToString();
            this.NewFavoriteDialog2_TextBlock_3.Text = MUIAddFavoritesWords[OK].ToString();
            this.NewFavoriteDialog2_TextBlock_4.Text = MUIAddFavoritesWords[OK].ToString();

            this.Btn_Yes_Normal.Text = MUIAddFavoritesWords[OK].ToString();
            this._TextBlock_3.Text = MUIAddFavoritesWords[OK].ToString();
            this._TextBlock_4.Text = MUIAddFavoritesWords[OK].ToString();

            // For names containing "es" or "tr", the OK button parts take the Cancel button's
            // widths and move left: 35 for the button and its normal layer, 17.5 for the hover and
            // press layers, and 22 for their texts. The create-folder OK button then copies this
            // geometry. Shifts are relative to the current positions, so they add up if the event
            // arrives more than once.
            if ((LanguageName.IndexOf("es") > -1) || (LanguageName.IndexOf("tr") > -1))
            {
                this.Btn_Yes_Normal.FontSize = 24;
                this._TextBlock_3.FontSize = 24;
                this._TextBlock_4.FontSize = 24;


                this.Btn_OK.Width = this.Btn_Cancel.Width;
                this.Path_1.Width = this.Path_10.Width;
                this.Btn_OK_Normal.Width = this.Btn_Cancel_Normal.Width;
                this.Btn_OK_Hover.Width = this.Btn_Cancel_Hover.Width;
                this.Path_Copy1.Width = this.Path_1_Copy1.Width;
                this.TextBlock_3.Width = this.TextBlock_3_Copy1.Width;
                this.Btn_OK_Press.Width = this.Btn_Cancel_Press.Width;
                this.Path_0_Copy1.Width = this.Path_6.Width;
                this.TextBlock_4.Width = this.TextBlock_4_Copy1.Width;

                Canvas.SetLeft(this.Btn_OK, Canvas.GetLeft(this.Btn_OK) - 35);
                Canvas.SetLeft(this.Path_1, Canvas.GetLeft(this.Path_1) - 35);
                Canvas.SetLeft(this.Btn_OK_Normal, Canvas.GetLeft(this.Btn_OK_Normal) - 35);

                Canvas.SetLeft(this.Btn_OK_Hover, Canvas.GetLeft(this.Btn_OK_Hover) - 17.5);
                Canvas.SetLeft(this.Path_Copy1, Canvas.GetLeft(this.Path_Copy1) - 17.5);
                Canvas.SetLeft(this.TextBlock_3, Canvas.GetLeft(this.TextBlock_3) - 22);

                Canvas.SetLeft(this.Btn_OK_Press, Canvas.GetLeft(this.Btn_OK_Press) - 17.5);
                Canvas.SetLeft(this.Path_0_Copy1, Canvas.GetLeft(this.Path_0_Copy1) - 17.5);
                Canvas.SetLeft(this.TextBlock_4, Canvas.GetLeft(this.TextBlock_4) - 22);


                this.NewFavoriteDialog2_Btn_OK.Width = this.Btn_OK.Width;
                this.NewFavoriteDialog2_Path_1.Width = this.Path_1.Width;
                this.NewFavoriteDialog2_Btn_OK_Normal.Width = this.Btn_OK_Normal.Width;
                this.NewFavoriteDialog2_Btn_OK_Hover.Width = this.Btn_OK_Hover.Width;
                this.NewFavoriteDialog2_Path_Copy1.Width = this.Path_Copy1.Width;
                this.NewFavoriteDialog2_TextBlock_3.Width = this.TextBlock_3.Width;
                this.NewFavoriteDialog2_Btn_OK_Press.Width = this.Btn_OK_Press.Width;
                this.NewFavoriteDialog2_Path_0_Copy1.Width = this.Path_0_Copy1.Width;
                this.NewFavoriteDialog2_TextBlock_4.Width = this.TextBlock_4.Width;

                Canvas.SetLeft(this.NewFavoriteDialog2_Btn_OK, Canvas.GetLeft(this.Btn_OK));
                Canvas.SetLeft(this.NewFavoriteDialog2_Path_1, Canvas.GetLeft(this.Path_1));
                Canvas.SetLeft(this.NewFavoriteDialog2_Btn_OK_Normal, Canvas.GetLeft(this.Btn_OK_Normal));

                Canvas.SetLeft(this.NewFavoriteDialog2_Btn_OK_Hover, Canvas.GetLeft(this.Btn_OK_Hover));
                Canvas.SetLeft(this.NewFavoriteDialog2_Path_Copy1, Canvas.GetLeft(this.Path_Copy1));
                Canvas.SetLeft(this.NewFavoriteDialog2_TextBlock_3, Canvas.GetLeft(this.TextBlock_3));

                Canvas.SetLeft(this.NewFavoriteDialog2_Btn_OK_Press, Canvas.GetLeft(this.Btn_OK_Press));
                Canvas.SetLeft(this.NewFavoriteDialog2_Path_0_Copy1, Canvas.GetLeft(this.Path_0_Copy1));
                Canvas.SetLeft(this.NewFavoriteDialog2_TextBlock_4, Canvas.GetLeft(this.TextBlock_4));

               
            }
            
            string Cancel = "Cancel";

            this.Btn_Cancel_Normal.Text = MUIAddFavoritesWords[Cancel].ToString();
            this.TextBlock_3_Copy1.Text = MUIAddFavoritesWords[Cancel].ToString();
            this.TextBlock_4_Copy1.Text = MUIAddFavoritesWords[Cancel].ToString();

            this.NewFavoriteDialog2_Btn_Cancel_Normal.Text = MUIAddFavoritesWords[Cancel].ToString();
            this.NewFavoriteDialog2_TextBlock_3_Copy1.Text = MUIAddFavoritesWords[Cancel].ToString();
            this.NewFavoriteDialog2_TextBlock_4_Copy1.Text = MUIAddFavoritesWords[Cancel].ToString();


            // Stored for IsTextEmpty and also shown as the message box's first text.
            string Pleaseenteraname = "Pleaseenteraname";

            _Pleaseenteraname = MUIAddFavoritesWords[Pleaseenteraname].ToString();
            this.TextBlock.Text = MUIAddFavoritesWords[Pleaseenteraname].ToString();

            string FileNameNotAccept = "FileNameNotAccept";

            // Stored for CheckErrorText to show when a name contains a reserved character.
            _FileNameNotAccept = MUIAddFavoritesWords[FileNameNotAccept].ToString();

        }

        /// <summary>
        /// Clicking inside a picker keeps it visible.
        /// </summary>
        private void gridLayout_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.gridLayout.Visibility = Visibility.Visible;
        }

        private void gridLayout2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.gridLayout2.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hides both folder pickers.
        /// </summary>
        private void AddMyFavoriteWindow_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.gridLayout.Visibility = Visibility.Hidden;
            this.gridLayout2.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Each button uses its Press visual as a flag. The visual is shown on button down and
        /// hidden on leave, so the button-up handler acts only for a press that began and ended on
        /// the button.
        /// </summary>
        private void Btn_Yes_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Btn_Yes_Press.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Dismisses the message box and returns to the panel that raised it, chosen by
        /// m_FAVORITE_WINDOW_TYPE, then focuses that panel's text box.
        /// </summary>
        private void Btn_Yes_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.Btn_Yes_Press.Visibility == Visibility.Visible)
            {
                this.AddFavoriteCanvas.Visibility = Visibility.Hidden;
                if (this.m_FAVORITE_WINDOW_TYPE == (int)AddMyFavoriteWindow2.FAVORITE_WINDOW_TYPE.ADDTOFAVORITE)
                {
                    NewFavoriteDialog.Visibility = Visibility.Visible;
                    this.WebNameBox.Focus();
                }
                else 
                {
                    NewFavoriteDialog2.Visibility = Visibility.Visible;
                    this.TxtBox_Foldername.Focus();
                }
            }
            Btn_Yes_Press.Visibility = Visibility.Hidden;
        }

        private void Btn_Yes_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Btn_Yes_Hover.Visibility = Visibility.Visible;
        }

        private void Btn_Yes_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Btn_Yes_Hover.Visibility = Visibility.Hidden;
            Btn_Yes_Press.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// A DirectoryGadget was chosen in the create-folder picker. If pictureSlider2 has not
        /// moved since the matching TransparentAllBackground, this shows the folder name, makes the
        /// folder's path the save target and hides the picker.
        /// </summary>
        void DirectoryGadget_CloseHoldGrid(DirectoryGadget m_FolderGadget)
        {

            if (pictureSlider_LastLocation != pictureSlider2.LastLocation)
            {
                return;
            }

            TextBlock_12.Text = m_FolderGadget.FolderTextBlock.Text;

            this.FavoritesPath = m_FolderGadget.m_FavoritePath;

            SavegridLayout2FadeState();
        }

        /// <summary>
        /// Resets the background of every DirectoryGadget except the one raising the event, then
        /// records pictureSlider2.LastLocation for the CloseHoldGrid check.
        /// </summary>
        void DirectoryGadget_TransparentAllBackground(DirectoryGadget m_FolderGadget)
        {

            for (int i = 0; i < m_FolderGadget2.Count; i++)
            {

                if (!m_FolderGadget2[i].Equals(m_FolderGadget))
                {
                    m_FolderGadget2[i].Background = new SolidColorBrush(Color.FromRgb(234, 234, 234));
                }

            }

            pictureSlider_LastLocation = pictureSlider2.LastLocation;
        }


        /// <summary>
        /// A FolderGadget was chosen. In add mode it updates TextBlock_17 and hides gridLayout;
        /// otherwise it updates TextBlock_12 and hides gridLayout2. Each branch checks against the
        /// picker that matches the mode, then sets FavoritesPath to the gadget's path.
        /// </summary>
        void FolderGadget_CloseHoldGrid(FolderGadget m_FolderGadget)
        {

            if (this.m_FAVORITE_WINDOW_TYPE == (int)AddMyFavoriteWindow2.FAVORITE_WINDOW_TYPE.ADDTOFAVORITE)
            {
                if (pictureSlider_LastLocation != pictureSlider.LastLocation)
                {
                    return;
                }

                this.TextBlock_17.Text = m_FolderGadget.FolderTextBlock.Text;

                this.FavoritesPath = m_FolderGadget.m_FavoritePath;

                this.SavegridLayoutFadeState();
            }
            else
            {

                if (pictureSlider_LastLocation != pictureSlider2.LastLocation)
                {
                    return;
                }

                TextBlock_12.Text = m_FolderGadget.FolderTextBlock.Text;

                this.FavoritesPath = m_FolderGadget.m_FavoritePath;

                SavegridLayout2FadeState();
            }
        }

        /// <summary>
        /// In add mode it resets every other FolderGadget and records pictureSlider's location. In
        /// create-folder mode it walks the DirectoryGadget list instead and records
        /// pictureSlider2's location.
        /// </summary>
        void FolderGadget_TransparentAllBackground(FolderGadget gadget)
        {

            if (this.m_FAVORITE_WINDOW_TYPE == (int)AddMyFavoriteWindow2.FAVORITE_WINDOW_TYPE.ADDTOFAVORITE)
            {
                for (int i = 0; i < m_FolderGadget1.Count; i++)
                {

                    if (!m_FolderGadget1[i].Equals(gadget))
                    {
                        m_FolderGadget1[i].Background = new SolidColorBrush(Color.FromRgb(234, 234, 234));
                    }

                }
                pictureSlider_LastLocation = pictureSlider.LastLocation;
            }
            else
            {
                for (int i = 0; i < m_FolderGadget2.Count; i++)
                {

                    if (!m_FolderGadget2[i].Equals(gadget))
                    {
                        m_FolderGadget2[i].Background = new SolidColorBrush(Color.FromRgb(234, 234, 234));
                    }

                }
                pictureSlider_LastLocation = pictureSlider2.LastLocation;
            }
        }


        /// <summary>
        /// Toggles the create-folder picker: if it is visible it is hidden and its fade state
        /// saved, otherwise it is shown.
        /// </summary>
        private void NewFavoriteDialog2_Btn_Menu_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            NewFavoriteDialog2_Btn_Menu_Press.Visibility = Visibility.Visible;
            if (this.gridLayout2.Visibility == Visibility.Visible)
            {
                this.SavegridLayout2FadeState();
            }
            else
            {
                this.gridLayout2.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Hides gridLayout2 and its fade indicators. Their previous Visibility is copied into
        /// m_FadeOut_Top1 and m_FadeOut_Bottom1 first, so the saved values are the ones that were
        /// showing.
        /// </summary>
        private void SavegridLayout2FadeState()
        {
            this.gridLayout2.Visibility = Visibility.Hidden;
            this.m_FadeOut_Top1 = Fadeout_Top1.Visibility;
            this.m_FadeOut_Bottom1 = Fadeout_Bottom1.Visibility;
            Fadeout_Top1.Visibility = Visibility.Hidden;
            Fadeout_Bottom1.Visibility = Visibility.Hidden;
        }



        private void NewFavoriteDialog2_Btn_Menu_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            NewFavoriteDialog2_Btn_Menu_Press.Visibility = Visibility.Hidden;
        }

        private void NewFavoriteDialog2_Btn_Menu_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            NewFavoriteDialog2_Btn_Menu_Press.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Same toggle for the add panel's picker, gridLayout.
        /// </summary>
        private void Btn_Menu_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Btn_Menu_Press.Visibility = Visibility.Visible;
            if (this.gridLayout.Visibility == Visibility.Visible)
            {
                this.SavegridLayoutFadeState();
            }
            else
            {
                this.gridLayout.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Hides gridLayout and its fade indicators after saving their Visibility in the suffix-0
        /// fields.
        /// </summary>
        private void SavegridLayoutFadeState()
        {
            this.gridLayout.Visibility = Visibility.Hidden;
            this.m_FadeOut_Top0 = Fadeout_Top0.Visibility;
            this.m_FadeOut_Bottom0 = Fadeout_Bottom0.Visibility;
            Fadeout_Top0.Visibility = Visibility.Hidden;
            Fadeout_Bottom0.Visibility = Visibility.Hidden;
        }
        
        private void Btn_Menu_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Btn_Menu_Press.Visibility = Visibility.Hidden;
        }

        private void Btn_Menu_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Btn_Menu_Press.Visibility = Visibility.Hidden;
        }

        private void NewFavoriteDialog2_Btn_Cancel_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            NewFavoriteDialog2_Btn_Cancel_Press.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Cancel on the create-folder panel goes through Btn_Cancel_Function, which returns to the
        /// add panel.
        /// </summary>
        private void NewFavoriteDialog2_Btn_Cancel_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.NewFavoriteDialog2_Btn_Cancel_Press.Visibility == Visibility.Visible)
            {
                Btn_Cancel_Function();
            }
            NewFavoriteDialog2_Btn_Cancel_Press.Visibility = Visibility.Hidden;
        }

        private void NewFavoriteDialog2_Btn_Cancel_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            NewFavoriteDialog2_Btn_Cancel_Hover.Visibility = Visibility.Visible;
        }

        private void NewFavoriteDialog2_Btn_Cancel_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            NewFavoriteDialog2_Btn_Cancel_Hover.Visibility = Visibility.Hidden;
            NewFavoriteDialog2_Btn_Cancel_Press.Visibility = Visibility.Hidden;
        }

        private void NewFavoriteDialog2_Btn_OK_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            NewFavoriteDialog2_Btn_OK_Press.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Runs Btn_OK_Function, which picks its branch from NewFavoriteDialog2's visibility rather
        /// than from which button was pressed, then hides the add picker's fade indicators.
        /// </summary>
        private void NewFavoriteDialog2_Btn_OK_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.NewFavoriteDialog2_Btn_OK_Press.Visibility == Visibility.Visible)
            {
                this.Btn_OK_Function();

                Fadeout_Top0.Visibility = Visibility.Hidden;
                Fadeout_Bottom0.Visibility = Visibility.Hidden;
            }
            this.NewFavoriteDialog2_Btn_OK_Press.Visibility = Visibility.Hidden;
        }

        private void NewFavoriteDialog2_Btn_OK_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.NewFavoriteDialog2_Btn_OK_Hover.Visibility = Visibility.Hidden;
            this.NewFavoriteDialog2_Btn_OK_Press.Visibility = Visibility.Hidden;
        }

        private void NewFavoriteDialog2_Btn_OK_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            NewFavoriteDialog2_Btn_OK_Hover.Visibility = Visibility.Visible;
        }

        private void Btn_Newfolder_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Btn_Newfolder_Press.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Switches to the create-folder panel. TextBlock_12 gets the current target's label so the
        /// new folder's parent is shown, the mode becomes CREATEFOLDER, and the add picker closes.
        /// </summary>
        private void Btn_Newfolder_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.Btn_Newfolder_Press.Visibility == Visibility.Visible)
            {
                TextBlock_12.Text = TextBlock_17.Text;
                NewFavoriteDialog.Visibility = Visibility.Hidden;
                NewFavoriteDialog2.Visibility = Visibility.Visible;
                this.TxtBox_Foldername.Focus();

                m_FAVORITE_WINDOW_TYPE = (int)AddMyFavoriteWindow2.FAVORITE_WINDOW_TYPE.CREATEFOLDER;
                this.gridLayout.Visibility = Visibility.Hidden;
                Btn_Newfolder_Press.Visibility = Visibility.Hidden;
            }
            Btn_Newfolder_Press.Visibility = Visibility.Hidden;
        }

        private void Btn_Newfolder_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Btn_Newfolder_Press.Visibility = Visibility.Hidden;
        }

        private void Btn_OK_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Btn_OK_Press.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Puts focus in the visible panel's text box: the folder name box when the create-folder
        /// panel shows, the page name box otherwise.
        /// </summary>
        public void FocusTextBox()
        {
            if (this.NewFavoriteDialog2.Visibility == Visibility.Visible)
            {
                this.TxtBox_Foldername.Focus();
            }
            else
            {
                this.WebNameBox.Focus();
            }
        }

        /// <summary>
        /// Confirms the visible panel. In the create-folder panel, a valid name creates the folder
        /// under FavoritesPath and returns to the add panel. In the add panel, a valid name saves
        /// the favorite and closes the window. For an invalid name, CheckErrorText has already
        /// swapped the panel for the message box.
        /// </summary>
        private void Btn_OK_Function()
        {
            bool m_IsError;

            if (this.NewFavoriteDialog2.Visibility == Visibility.Visible)
            {
                //input error
                m_IsError = CheckErrorText(TxtBox_Foldername.Text);
                if (m_IsError) return;

                TextBlock_17.Text = TxtBox_Foldername.Text;

                // MakeDirOKButtonPress acts only in CREATEFOLDER mode, so it must run before the
                // mode is reset below.
                MakeDirOKButtonPress();
                this.gridLayout2.Visibility = Visibility.Hidden;

                m_FAVORITE_WINDOW_TYPE = (int)AddMyFavoriteWindow2.FAVORITE_WINDOW_TYPE.ADDTOFAVORITE;

                NewFavoriteDialog.Visibility = Visibility.Visible;
                NewFavoriteDialog2.Visibility = Visibility.Hidden;
                WebNameBox.Focus();

                NewFavoriteDialog2_Btn_OK_Press.Visibility = Visibility.Hidden;

                Fadeout_Top0.Visibility = Visibility.Hidden;
                Fadeout_Bottom0.Visibility = Visibility.Hidden;
                Fadeout_Top1.Visibility = Visibility.Hidden;
                Fadeout_Bottom1.Visibility = Visibility.Hidden;
            }
            else
            {
                //input error
                m_IsError = CheckErrorText(WebNameBox.Text);
                if (m_IsError) return;

                // Names longer than 80 characters are cut: a 95-character title saves only its
                // first 80.
                if (WebNameBox.Text.Length > 80)
                {
                    newWebNameBoxText = WebNameBox.Text.Substring(0,80);
                }
                else
                {
                    newWebNameBoxText = WebNameBox.Text;
                }

                // Saves into FavoritesPath, which may be the root, a picked folder or a
                // just-created folder.
                AddToMyFavorite.AddFavorites(m_URL, newWebNameBoxText
                    , FavoritesPath, m_ImageURL);

                this.Close();
            }


        }

        /// <summary>
        /// Steps back one level. With the message box shown, or from the add panel, the window
        /// closes. From the create-folder panel it restores TextBlock_17 from TextBlock_12, returns
        /// to add mode and hides both pickers' fade indicators.
        /// </summary>
        private void Btn_Cancel_Function()
        {
            if (this.AddFavoriteCanvas.Visibility == Visibility.Visible)
            {
                this.Close();
            }
            else if (this.NewFavoriteDialog2.Visibility == Visibility.Visible)
            {
                // TextBlock_12 holds the folder picked while in the create-folder panel, the same
                // one stored in FavoritesPath, so the add panel's label follows it.
                TextBlock_17.Text = TextBlock_12.Text;
                this.gridLayout2.Visibility = Visibility.Hidden;

                m_FAVORITE_WINDOW_TYPE = (int)AddMyFavoriteWindow2.FAVORITE_WINDOW_TYPE.ADDTOFAVORITE;

                NewFavoriteDialog.Visibility = Visibility.Visible;
                WebNameBox.Focus();
                NewFavoriteDialog2.Visibility = Visibility.Hidden;

                Fadeout_Top0.Visibility = Visibility.Hidden;
                Fadeout_Bottom0.Visibility = Visibility.Hidden;
                Fadeout_Top1.Visibility = Visibility.Hidden;
                Fadeout_Bottom1.Visibility = Visibility.Hidden;
            }
            else
            {
                this.Close();
            }
        }

        private void Btn_OK_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.Btn_OK_Press.Visibility == Visibility.Visible)
            {
                Btn_OK_Function();            
            }
            Btn_OK_Press.Visibility = Visibility.Hidden;
        }

        private void Btn_OK_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Btn_OK_Hover.Visibility = Visibility.Visible;
        }

        private void Btn_OK_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Btn_OK_Hover.Visibility = Visibility.Hidden;
            Btn_OK_Press.Visibility = Visibility.Hidden;
        }

        private void Btn_Cancel_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Btn_Cancel_Hover.Visibility = Visibility.Visible;
        }

        private void Btn_Cancel_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Btn_Cancel_Hover.Visibility = Visibility.Hidden;
            Btn_Cancel_Press.Visibility = Visibility.Hidden;
        }

        private void Btn_Cancel_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Btn_Cancel_Press.Visibility = Visibility.Visible;
        }

        private void Btn_Cancel_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.Btn_Cancel_Press.Visibility == Visibility.Visible)
            {
                Btn_Cancel_Function();
            }
            Btn_Cancel_Press.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Wired to the Create in label's mouse down: shows the press visual and opens the add
        /// panel's picker.
        /// </summary>
        private void BTN_Folder_OK_Click(object sender, RoutedEventArgs e)
        {
            Btn_Createin_Press.Visibility = Visibility.Visible;
            this.gridLayout.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Returns true when the name is rejected, after the message box has replaced the active
        /// panel. It checks, in order: the empty string, then any of \ / : * ? " &lt; &gt; |, then
        /// a name made only of spaces. For example, a/b shows the not-accepted message, and three
        /// spaces reduce to an empty string and show the enter-a-name message.
        /// </summary>
        private bool CheckErrorText(string text)
        {
            //If the file name is an empty string or contains only spaces
            if (IsTextEmpty(text))
            {
                return true;
            }

            //If the file name contains any of the following characters
            if (text.Contains("\\") || text.Contains("/") || text.Contains(":") ||
           text.Contains("*") || text.Contains("?") || text.Contains("\"") || text.Contains("<") ||
           text.Contains(">") || text.Contains("|"))
            {
                if (m_FAVORITE_WINDOW_TYPE == (int)AddMyFavoriteWindow2.FAVORITE_WINDOW_TYPE.ADDTOFAVORITE)
                {
                    NewFavoriteDialog.Visibility = Visibility.Hidden;
                }
                else
                {
                    NewFavoriteDialog2.Visibility = Visibility.Hidden;
                }
                TextBlock.Text = _FileNameNotAccept;
                AddFavoriteCanvas.Visibility = Visibility.Visible;
                // On this path the window's Opacity is also set to 1.
                this.Opacity = 1;
                return true;
            }
            string spacecheck = text;
            // Removes every space; only the space character is stripped, so tabs and other
            // whitespace pass this check.
            while (spacecheck.Contains(" "))
            {
                spacecheck = spacecheck.Replace(" ", "");
            }
            if (IsTextEmpty(spacecheck))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only for the exact empty string. In that case it also hides the active panel and
        /// shows the message box with the enter-a-name text.
        /// </summary>
        private bool IsTextEmpty(string text)
        {
            if (text.Equals(""))
            {
                if (m_FAVORITE_WINDOW_TYPE == (int)AddMyFavoriteWindow2.FAVORITE_WINDOW_TYPE.ADDTOFAVORITE)
                {
                    NewFavoriteDialog.Visibility = Visibility.Hidden;
                }
                else
                {
                    NewFavoriteDialog2.Visibility = Visibility.Hidden;
                }
                TextBlock.Text = _Pleaseenteraname;
                AddFavoriteCanvas.Visibility = Visibility.Visible;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Creates the folder named in the create-folder box under FavoritesPath, cut to 80
        /// characters. Creation and the rebuild of both pickers are queued at SystemIdle, while
        /// FavoritesPath is updated at once to the new folder. A save made right afterwards
        /// therefore targets that folder.
        /// </summary>
        private void MakeDirOKButtonPress()
        {
            // Captured before queueing, so the queued creation uses the parent path and not the
            // updated FavoritesPath.
            String m_SelectedItem = FavoritesPath;
            if (this.m_FAVORITE_WINDOW_TYPE == (int)AddMyFavoriteWindow2.FAVORITE_WINDOW_TYPE.CREATEFOLDER)
            {
                string m_dirTitle = TxtBox_Foldername.Text;
                if (m_dirTitle.Length > 80)
                {
                    m_dirTitle = m_dirTitle.Substring(0, 80);
                }
                returnToAddFavoriteType();

                System.Threading.ThreadStart threadStart = delegate()
                {
                    MakeNewDir(m_SelectedItem, m_dirTitle);
                    // Lists and pickers are cleared and rebuilt from the root so the new folder
                    // appears at its depth.
                    m_FolderGadget1.Clear();
                    m_FolderGadget2.Clear();

                    this.pictureSlider.Clear();
                    this.pictureSlider2.Clear();

                    AddOneFavoriteDataToDL3D();
                    this.GetFavoriteDirectories(MyFavoritesPath);
                };
                this.Dispatcher.BeginInvoke(threadStart, System.Windows.Threading.DispatcherPriority.SystemIdle, null);

                this.FavoritesPath = this.FavoritesPath + "\\" + m_dirTitle;
            }
        }

        /// <summary>
        /// Joins parent and name with a backslash. Directory.CreateDirectory also creates any
        /// missing parents and does nothing if the folder already exists.
        /// </summary>
        private void MakeNewDir(String StorePath, String DirName)
        {
            String SavePath = StorePath + "\\" + DirName;
            Directory.CreateDirectory(SavePath);
        }

        /// <summary>
        /// In add mode it closes the window; in create-folder mode it only switches back to add
        /// mode.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_FAVORITE_WINDOW_TYPE == (int)AddMyFavoriteWindow2.FAVORITE_WINDOW_TYPE.ADDTOFAVORITE)
            {
                this.Close();
            }
            else if (m_FAVORITE_WINDOW_TYPE == (int)AddMyFavoriteWindow2.FAVORITE_WINDOW_TYPE.CREATEFOLDER)
            {
                returnToAddFavoriteType();
            }
        }

        private void returnToAddFavoriteType()
        {
            m_FAVORITE_WINDOW_TYPE = (int)AddMyFavoriteWindow2.FAVORITE_WINDOW_TYPE.ADDTOFAVORITE;
        }

        /// <summary>
        /// Recursively adds every subfolder of the given path to both pickers and gadget lists,
        /// depth-first and sorted by full path. Depth is the number of backslashes left after
        /// removing MyFavoritesPath: for root\News\Local the remaining text is \News\Local, giving
        /// level 2 and the display name Local. It returns 0 in every case, including an empty path.
        /// </summary>
        public int GetFavoriteDirectories(String m_FavoritesPath)
        {
            if (m_FavoritesPath == "")
            {
                return 0;
            }
            var subDirectories = Directory.GetDirectories(m_FavoritesPath);
            if (subDirectories == null)
            {
                return 0;
            }
            IEnumerable<string> sortlist = subDirectories.OrderBy(p => p);
            foreach (var sDirFullName in sortlist)
            {
                int pLevel = 0;
                // Replace removes every occurrence of the root text, not only the leading one.
                String directory = sDirFullName.Replace(MyFavoritesPath, "");
                char[] letters = directory.ToCharArray();

                foreach (char letter in letters)
                {
                    if (letter.ToString().Equals("\\"))
                    {
                        pLevel++;
                    }
                }
                // Keeps only the text after the last backslash, the folder's own name.
                while (directory.Contains("\\"))
                {
                    directory = directory.Remove(0, directory.IndexOf("\\") + 1);
                }
                
                FolderGadget m_FolderGadget = new FolderGadget(pLevel, directory, sDirFullName);
                pictureSlider.add(m_FolderGadget);
                if (!(m_FolderGadget1.Contains(m_FolderGadget)))
                {
                    m_FolderGadget1.Add(m_FolderGadget);
                }

                DirectoryGadget m_FolderGadget2 = new DirectoryGadget(pLevel, directory, sDirFullName);
                this.pictureSlider2.add(m_FolderGadget2);
                if (!(this.m_FolderGadget2.Contains(m_FolderGadget2)))
                {
                    this.m_FolderGadget2.Add(m_FolderGadget2);
                }

                // Recursing right after adding each folder places its children directly under it
                // in the pickers.
                GetFavoriteDirectories(sDirFullName);
            }
            return 0;
        }

        /// <summary>
        /// Enables the OK press visual only when the name box has text; the null check returns
        /// early while that element is not assigned.
        /// </summary>
        private void WebNameBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.Btn_OK_Press == null)
            {
                return;
            }

            if (WebNameBox.Text == "")
            {
                this.Btn_OK_Press.IsEnabled = false;
            }
            else
            {
                this.Btn_OK_Press.IsEnabled = true;
            }
        }

        /// <summary>
        /// Handler for pictureSlider's scroll offset; the rate is ignored.
        /// </summary>
        void FavoriteFileTarget(double offsetRate)
        {
        }

        /// <summary>
        /// Handler for pictureSlider2's scroll offset; the rate is ignored.
        /// </summary>
        void FavoriteFolderTarget(double offsetRate)
        {
        }

    }
}
