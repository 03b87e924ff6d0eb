/*
 * Shows two autocomplete strips, one for favorites and one for history, in a full-screen overlay
 * window that starts transparent and is hidden again by setting Opacity to 0. Typed text reaches
 * both strips through setTxtWebURL, and bHadSearchItem reports whether either strip found matches.
 * The strips report back through static events: their scroll position drives the left and right
 * fade overlays and, in embedded mode, whether the arrow buttons that move each strip's camera are
 * enabled. InitLayOut sizes and scales the layout to the primary screen, switching between
 * portrait and landscape design coordinates, and runs again on display changes. A language event
 * relabels the headings and adjusts their underline widths and positions for each language.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.ServiceProcess;
using Microsoft.Win32;
using WPF_WebBrowserProject;
using System.Windows.Threading;
using System.Resources;
using System.ComponentModel;
using System.Reflection;
using System.Collections;

using WebBrowserAppendControl;

using MyFavoriteDraggableList;
using DraggableListGadgetControl;

namespace PrireTro
{
    public partial class AutoCompleteWindow : Window
    {
        #region Const variant
        //Favorite animation
        MyFavoriteAutoCompleteControl2 m_MyFavoriteAutoCompleteControl = new MyFavoriteAutoCompleteControl2();
        //History animation
        HistoryAutoCompleteControl2 m_HistoryAutoCompleteControl = new HistoryAutoCompleteControl2();

        /// <summary>
        /// Public and null until F5 is pressed, when AutoCompleteWindow_KeyDown creates it over the
        /// executing assembly.
        /// </summary>
        public System.Resources.ResourceManager xMultiLanguage;
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Requires Application.Current.MainWindow to be set already, because the constructor
        /// subscribes to that window's Closing event.
        /// </summary>
        public AutoCompleteWindow()
        {
            InitializeComponent();

            MyFavoriteAutoCompleteCanvas.Children.Add(m_MyFavoriteAutoCompleteControl);
            HistoryAutoCompleteCanvas.Children.Add(m_HistoryAutoCompleteControl);

            // The window starts fully transparent rather than collapsed, and it is hidden the same
            // way, through Opacity, as SeparateCanvas_MouseLeftButtonUp does.
            this.Opacity = 0;

            // MouseUp fires for any mouse button, not only the left one that the handler name
            // suggests.
            SeparateCanvas.MouseUp += new MouseButtonEventHandler(SeparateCanvas_MouseLeftButtonUp);
            SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);

            // Layout runs at once if the window is already visible; otherwise it waits until
            // SourceInitialized fires.
            if (this.IsVisible)
                InitLayOut();
            else
                SourceInitialized += (d, e) => InitLayOut();

            // These events are reached through the type name, so they are static and tied to the
            // control types rather than to the two instances; MainWindow_Closing removes these
            // subscriptions.
            MyFavoriteAutoCompleteControl2.SetFadeOutLeftAndRight += MyFavoriteDraggableListControl_SetFadeOutLeftAndRight;
            MyFavoriteAutoCompleteControl2.SetScrollBarPosition += SetFavoriteScrollBarPosition;

            HistoryAutoCompleteControl2.SetFadeOutLeftAndRight += MyHistoryDraggableListControl_SetFadeOutLeftAndRight;
            HistoryAutoCompleteControl2.SetScrollBarPosition += SetHistoryScrollBarPosition;

            MUISetting.MUIAutoCompleteWords += MUISetting_MUIAutoCompleteWords;
            this.KeyDown += AutoCompleteWindow_KeyDown;

            // Turns off touch gestures and touch feedback for the whole window.
            DisableTouchStylus(this);

            System.Windows.Application.Current.MainWindow.Closing += MainWindow_Closing;

            // In embedded mode the arrow buttons are shown but start disabled; the two
            // scroll-position handlers enable them once a strip reports an offset.
            if (WM_Win32.bIsEmbedded)
            {
                Btn_FavGoLeft.Visibility = Btn_FavGoRight.Visibility = Btn_HisGoLeft.Visibility = Btn_HisGoRight.Visibility = System.Windows.Visibility.Visible;
                Btn_FavGoLeft.IsEnabled = Btn_FavGoRight.IsEnabled = Btn_HisGoLeft.IsEnabled = Btn_HisGoRight.IsEnabled = false;


                Btn_FavGoLeft.Click += Btn_FavGoLeft_Click;
                Btn_FavGoRight.Click += Btn_FavGoRight_Click;

                Btn_HisGoLeft.Click += Btn_HisGoLeft_Click;
                Btn_HisGoRight.Click += Btn_HisGoRight_Click;
            }
        }

        /// <summary>
        /// Removes the button and strip-event handlers when the main window starts closing.
        /// Removing click handlers that embedded mode never added does nothing, because removing an
        /// absent delegate has no effect.
        /// </summary>
        void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Returns early when no Application exists, because the next step dereferences
            // Application.Current.
            if (Application.Current == null)
                return;

            System.Windows.Application.Current.MainWindow.Closing -= MainWindow_Closing;

            Btn_FavGoLeft.Click -= Btn_FavGoLeft_Click;
            Btn_FavGoRight.Click -= Btn_FavGoRight_Click;

            Btn_HisGoLeft.Click -= Btn_HisGoLeft_Click;
            Btn_HisGoRight.Click -= Btn_HisGoRight_Click;

            MyFavoriteAutoCompleteControl2.SetFadeOutLeftAndRight -= MyFavoriteDraggableListControl_SetFadeOutLeftAndRight;
            MyFavoriteAutoCompleteControl2.SetScrollBarPosition -= SetFavoriteScrollBarPosition;

            HistoryAutoCompleteControl2.SetFadeOutLeftAndRight -= MyHistoryDraggableListControl_SetFadeOutLeftAndRight;
            HistoryAutoCompleteControl2.SetScrollBarPosition -= SetHistoryScrollBarPosition;
        }

        #endregion

        #region Converting To Portrait
        /// <summary>
        /// Asks the favorites strip to move its camera right; the arrow clicks are wired only in
        /// embedded mode.
        /// </summary>
        void Btn_FavGoRight_Click(object sender, RoutedEventArgs e)
        {
            if (m_MyFavoriteAutoCompleteControl != null)
                m_MyFavoriteAutoCompleteControl.SetCameraLocationRight();
        }

        void Btn_FavGoLeft_Click(object sender, RoutedEventArgs e)
        {
            if (m_MyFavoriteAutoCompleteControl != null)
                m_MyFavoriteAutoCompleteControl.SetCameraLocationLeft();
        }

        void Btn_HisGoLeft_Click(object sender, RoutedEventArgs e)
        {
            if (m_HistoryAutoCompleteControl != null)
                m_HistoryAutoCompleteControl.SetCameraLocationLeft();
        }

        void Btn_HisGoRight_Click(object sender, RoutedEventArgs e)
        {
            if (m_HistoryAutoCompleteControl != null)
                m_HistoryAutoCompleteControl.SetCameraLocationRight();
        }

        /// <summary>
        /// Turns off flicks, press-and-hold, tap feedback and touch feedback on the element, then
        /// sets the named tablet pen property on the element's window handle.
        /// </summary>
        public void DisableTouchStylus(UIElement u)
        {
            System.Windows.Input.Stylus.SetIsFlicksEnabled(u, false);
            System.Windows.Input.Stylus.SetIsPressAndHoldEnabled(u, false);
            System.Windows.Input.Stylus.SetIsTapFeedbackEnabled(u, false);
            System.Windows.Input.Stylus.SetIsTouchFeedbackEnabled(u, false);

            System.IntPtr hWnd = (u as FrameworkElement).GetHandleFromWPFElement();
            WM_Win32.SetProp(hWnd, "MicrosoftTabletPenServiceProperty", new System.IntPtr(0x01000000));
        }
        #endregion

        #region MultiLanguage
        /// <summary>
        /// F5 recreates the ResourceManager for the named resource set in the executing assembly,
        /// and other keys are ignored. Creating the manager loads nothing until a resource is
        /// looked up.
        /// </summary>
        private void AutoCompleteWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F5)
            {
                xMultiLanguage = new System.Resources.ResourceManager("WebBrowserAppendControl.LanguageResources.FavoriteHistory page", System.Reflection.Assembly.GetExecutingAssembly());
            }
        }
        /// <summary>
        /// Sets both pairs of headings from the Hashtable, then adjusts the underline geometry for
        /// the language. The Favorites and History keys must both be present, since a missing key
        /// returns null and ToString then throws.
        /// </summary>
        private void MUISetting_MUIAutoCompleteWords(Hashtable MUIAutoCompleteWords, string LanguageName)
        {
            string Favorit = "Favorites";
            Favorites_TextBlock.Text = MUIAutoCompleteWords[Favorit].ToString();

            Favorite_TextBlock_Copy1.Text = MUIAutoCompleteWords[Favorit].ToString();

            string History = "History";
            History_TextBlock.Text = MUIAutoCompleteWords[History].ToString();
            History_TextBlock_Copy.Text = MUIAutoCompleteWords[History].ToString();

            // LanguageName is lowercased once here, which is why the da and fi tests give the same
            // result without their own ToLower.
            LanguageName = LanguageName.ToLower();
            // The tests run in order and match substrings, so the first code found anywhere in the
            // name wins; a name containing both pt and es takes the pt branch. Example: fr-fr
            // fails nl, matches fr, widens Favorites_Line by 300, moves it 100 left, moves
            // History_Line 30 right, then moves Favorites_Line_Canvas 40 left and widens it by 40.
            // Names matching no test, and those matching de or ru, leave the layout unchanged.
            if (LanguageName.ToLower().IndexOf("nl") > -1)
                SetMUIPosition(0, 335, 10, 95);
            else if (LanguageName.ToLower().IndexOf("fr") > -1)
            {
                SetMUIPosition(300, 0, -100, 30);
                // Moving the canvas left by the same amount it widens keeps its right edge fixed,
                // so the extra width grows leftward.
                Canvas.SetLeft(Favorites_Line_Canvas, Canvas.GetLeft(Favorites_Line_Canvas) - 40);
                Favorites_Line_Canvas.Width += 40;
            }
            else if (LanguageName.ToLower().IndexOf("de") > -1)
            {
                //Nothing to do...
            }
            else if (LanguageName.ToLower().IndexOf("it") > -1)
            {
                SetMUIPosition(30, 70, 0, 50);
                Canvas.SetLeft(Favorites_Line_Canvas, Canvas.GetLeft(Favorites_Line_Canvas) - 30);
                Favorites_Line_Canvas.Width += 30;
            }
            else if (LanguageName.ToLower().IndexOf("ja") > -1)
            {
                SetMUIPosition(0, 100, 0, 0);
                Canvas.SetLeft(History_Line_Canvas, Canvas.GetLeft(History_Line_Canvas) - 57);
                History_Line_Canvas.Width += 57;
            }
            else if (LanguageName.ToLower().IndexOf("pt") > -1)
                SetMUIPosition(0, 0, 0, 30);
            else if (LanguageName.ToLower().IndexOf("es") > -1)
                SetMUIPosition(0, 0, 0, 30);
            else if (LanguageName.ToLower().IndexOf("sv") > -1)
                SetMUIPosition(0, 0, 0, 10);
            else if (LanguageName.ToLower().IndexOf("hant") > -1)
            {
                SetMUIPosition(280, 0, -80, 0);
                Canvas.SetLeft(Favorites_Line_Canvas, Canvas.GetLeft(Favorites_Line_Canvas) - 35);
                Favorites_Line_Canvas.Width += 35;
            }
            else if (LanguageName.ToLower().IndexOf("cn") > -1 || LanguageName.ToLower().IndexOf("chs") > -1)
            {
                SetMUIPosition(280, 0, -80, 0);
                Canvas.SetLeft(Favorites_Line_Canvas, Canvas.GetLeft(Favorites_Line_Canvas) - 68);
                Favorites_Line_Canvas.Width += 68;
            }
            else if (LanguageName.ToLower().IndexOf("cs") > -1)
            {
                SetMUIPosition(280, 0, -80, 0);
                Canvas.SetLeft(Favorites_Line_Canvas, Canvas.GetLeft(Favorites_Line_Canvas) - 20);
                Favorites_Line_Canvas.Width += 20;
            }
            else if (LanguageName.IndexOf("da") > -1)
            {
                SetMUIPosition(280, 0, -80, 0);
                Canvas.SetLeft(Favorites_Line_Canvas, Canvas.GetLeft(Favorites_Line_Canvas) - 20);
                Favorites_Line_Canvas.Width += 20;
            }
            else if (LanguageName.IndexOf("fi") > -1)
            {
                SetMUIPosition(280, 0, -80, 0);
                Canvas.SetLeft(Favorites_Line_Canvas, Canvas.GetLeft(Favorites_Line_Canvas) - 30);
                Favorites_Line_Canvas.Width += 30;
            }
            else if (LanguageName.ToLower().IndexOf("el") > -1)
                SetMUIPosition(0, 0, 10, 0);
            else if (LanguageName.ToLower().IndexOf("hu") > -1)
                SetMUIPosition(0, 0, 0, 55);
            else if (LanguageName.ToLower().IndexOf("no") > -1)
            {
                SetMUIPosition(0, 100, 0, 0);
                Canvas.SetLeft(History_Line_Canvas, Canvas.GetLeft(History_Line_Canvas) - 27);
                History_Line_Canvas.Width += 27;
            }
            else if (LanguageName.ToLower().IndexOf("pl") > -1)
            {
                SetMUIPosition(280, 0, -80, 0);
                Canvas.SetLeft(Favorites_Line_Canvas, Canvas.GetLeft(Favorites_Line_Canvas) - 20);
                Favorites_Line_Canvas.Width += 20;
            }
            else if (LanguageName.ToLower().IndexOf("ru") > -1)
            {
                //Nothing to do...
            }
            else if (LanguageName.ToLower().IndexOf("tr") > -1)
                SetMUIPosition(-80, 0, 80, 0);
            else if (LanguageName.ToLower().IndexOf("ko") > -1)
            {
                SetMUIPosition(0, 100, 0, 0);
                Canvas.SetLeft(History_Line_Canvas, Canvas.GetLeft(History_Line_Canvas) - 27);
                History_Line_Canvas.Width += 27;
            }
        }

        /// <summary>
        /// Offsets are added to the current values rather than assigned, so each call shifts the
        /// layout further from where it stands, and negative arguments shrink a width or move an
        /// element left. Example: (280, 0, -80, 0) widens Favorites_Line by 280 and moves it 80
        /// left, leaving History_Line as it is.
        /// </summary>
        private void SetMUIPosition(double _Favorite_Line, double _History_Line, double _Favorite_Left, double _History_Left)
        {
            Favorites_Line.Width += _Favorite_Line;
            History_Line.Width += _History_Line;
            Canvas.SetLeft(Favorites_Line, Canvas.GetLeft(Favorites_Line) + _Favorite_Left);
            Canvas.SetLeft(History_Line, Canvas.GetLeft(History_Line) + _History_Left);
        }
        #endregion

        #region Show & Hide

        /// <summary>
        /// Hides the overlay by making it transparent; the window stays open and keeps its
        /// handlers.
        /// </summary>
        private void SeparateCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Opacity = 0;
        }
        #endregion

        #region Display Setting Changed
        /// <summary>
        /// Display changes such as a resolution change or a rotation run the full layout again.
        /// </summary>
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            InitLayOut();
        }

        /// <summary>
        /// Sizes the window to the primary screen and scales LayoutRoot by that width divided by a
        /// fixed reference width. It then places the background, right fades, favorites arrow
        /// buttons and strip widths at fixed design coordinates for the current orientation.
        /// Example: in landscape, a screen exactly WPFStaticFunction.dOrgWidth wide gives a scale
        /// of 1, so the design coordinates are used as they are.
        /// </summary>
        public void InitLayOut()
        {
            Point PrimaryScreen = new Point(SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight);

            this.Width = PrimaryScreen.X;
            this.Height = PrimaryScreen.Y;

            // Scaling from the top-left corner keeps the scaled layout aligned with the window,
            // which is placed at 0,0.
            LayoutRoot.RenderTransformOrigin = new Point(0, 0);

            if (m_bChangeToPortrait)
            {
                // Both axes use the width ratio, so the design keeps its aspect ratio.
                LayoutRoot.RenderTransform = new ScaleTransform(Width / WPFStaticFunction.dOrgWT1Width, Width / WPFStaticFunction.dOrgWT1Width);
                gBG.Width = 910.61;
                Canvas.SetLeft(Fadeout_Right_History, 811);
                Canvas.SetLeft(Fadeout_Right_Favorite, 811);
                Canvas.SetLeft(Btn_FavGoLeft, 886);
                Canvas.SetLeft(Btn_FavGoRight, 886);

                this.skHistory.Width = this.skFav.Width = 704.993;
            }
            else
            {
                LayoutRoot.RenderTransform = new ScaleTransform(Width / WPFStaticFunction.dOrgWidth, Width / WPFStaticFunction.dOrgWidth);
                gBG.Width = 1750.61;
                Canvas.SetLeft(Fadeout_Right_History, 1651);
                Canvas.SetLeft(Fadeout_Right_Favorite, 1651);
                Canvas.SetLeft(Btn_FavGoLeft, 1726.179);
                Canvas.SetLeft(Btn_FavGoRight, 1726.179);

                this.skHistory.Width = this.skFav.Width = 1544.933;
            }

            // The strips receive the same orientation flag, so they match the layout just applied.
            m_MyFavoriteAutoCompleteControl.bChangeToPortrait = m_bChangeToPortrait;
            m_HistoryAutoCompleteControl.bChangeToPortrait = m_bChangeToPortrait;

            this.Left = 0;
            this.Top = 0;
        }

        /// <summary>
        /// Recomputed from the primary screen on every read; a square screen counts as landscape
        /// because only a width smaller than the height returns true.
        /// </summary>
        private bool m_bChangeToPortrait
        {
            get
            {
                bool PortraitStatus = false;

                if (SystemParameters.PrimaryScreenWidth < SystemParameters.PrimaryScreenHeight)
                {
                    //We believe that we are in Portrait Mode
                    PortraitStatus = true;
                }

                return PortraitStatus;

            }
        }

        #endregion

        #region External Function

        /// <summary>
        /// Passes the same text to both searches; bHadSearchItem then tells whether either search
        /// found anything.
        /// </summary>
        internal void setTxtWebURL(string Text)
        {
            m_MyFavoriteAutoCompleteControl.SearchMyFavorite(Text);
            m_HistoryAutoCompleteControl.SearchHistory(Text);
        }

        /// <summary>
        /// Returns false if either strip is null; otherwise returns true when at least one strip
        /// reports items.
        /// </summary>
        internal bool bHadSearchItem()
        {
            if (m_HistoryAutoCompleteControl != null && m_MyFavoriteAutoCompleteControl != null)
            {
                if (m_HistoryAutoCompleteControl.bHadItem() || m_MyFavoriteAutoCompleteControl.bHadItem())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The right fade follows the flag, while the left fade is always hidden;
        /// SetFavoriteScrollBarPosition shows it again once the offset is above 0.
        /// </summary>
        void MyFavoriteDraggableListControl_SetFadeOutLeftAndRight(bool SetFadeOutLeftAndRight) //Favorites Fade :>
        {
            if (SetFadeOutLeftAndRight)
                Fadeout_Right_Favorite.Visibility = Visibility.Visible;
            else
                Fadeout_Right_Favorite.Visibility = Visibility.Hidden;
            Fadeout_Left_Favorite.Visibility = Visibility.Hidden;
        }

        void MyHistoryDraggableListControl_SetFadeOutLeftAndRight(bool SetFadeOutLeftAndRight) //History Fade :>
        {
            if (SetFadeOutLeftAndRight)
                Fadeout_Right_History.Visibility = Visibility.Visible;
            else
                Fadeout_Right_History.Visibility = Visibility.Hidden;
            Fadeout_Left_History.Visibility = Visibility.Hidden;
        }
        #endregion

        #region PhysicalButton Function
        /// <summary>
        /// offsetRate is read as a scroll fraction from start to end. At or below 0 the left fade
        /// is hidden and the left button disabled; from 0.999 up the right side is treated the same
        /// way, so an offset just short of 1 already counts as the end. The two checks are
        /// independent: 0.5 shows both fades and, in embedded mode, enables both buttons, while 0
        /// affects only the left side.
        /// </summary>
        private void SetFavoriteScrollBarPosition(double offsetRate)
        {
            if (offsetRate <= 0)
            {
                if (WM_Win32.bIsEmbedded)
                {
                    Btn_FavGoLeft.IsEnabled = false;
                }
                Fadeout_Left_Favorite.Visibility = Visibility.Hidden;
            }
            else
            {
                if (WM_Win32.bIsEmbedded)
                {
                    Btn_FavGoLeft.IsEnabled = true;
                }
                Fadeout_Left_Favorite.Visibility = Visibility.Visible;
            }
            if (offsetRate >= 0.999)
            {
                if (WM_Win32.bIsEmbedded)
                {
                    Btn_FavGoRight.IsEnabled = false;
                }

                Fadeout_Right_Favorite.Visibility = Visibility.Hidden;
            }
            else
            {
                if (WM_Win32.bIsEmbedded)
                {
                    Btn_FavGoRight.IsEnabled = true;
                }

                Fadeout_Right_Favorite.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Follows the same rules as SetFavoriteScrollBarPosition, applied to the history fades and
        /// buttons.
        /// </summary>
        private void SetHistoryScrollBarPosition(double offsetRate)
        {
            if (offsetRate <= 0)
            {
                if (WM_Win32.bIsEmbedded)
                {
                    Btn_HisGoLeft.IsEnabled = false;
                }

                Fadeout_Left_History.Visibility = Visibility.Hidden;
            }
            else
            {
                if (WM_Win32.bIsEmbedded)
                {
                    Btn_HisGoLeft.IsEnabled = true;
                }

                Fadeout_Left_History.Visibility = Visibility.Visible;
            }
            if (offsetRate >= 0.999)
            {
                if (WM_Win32.bIsEmbedded)
                {
                    Btn_HisGoRight.IsEnabled = false;
                }
                
                Fadeout_Right_History.Visibility = Visibility.Hidden;
            }
            else
            {
                if (WM_Win32.bIsEmbedded)
                {
                    Btn_HisGoRight.IsEnabled = true;
                }

                Fadeout_Right_History.Visibility = Visibility.Visible;
            }
        }
        #endregion
    }
}
