/*
 * Shows a small floating panel of Translate, Copy, Search and Pin buttons at the mouse cursor and
 * reports the chosen button through a callback. Each time the window becomes visible it places
 * itself from the cursor position, scaled by the registry DPI, and clamps to the primary screen.
 * Mouse handlers swap hover and press overlays and record the last entered or pressed button name.
 * A release over that same button sends its name through CommonFunctions.SendCommand, after which
 * the panel clears its effects and hides. Labels come from MUISetting and are reloaded on F5.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Win32;
using System.Runtime.InteropServices;

using System.Windows.Media.Animation;



namespace SmartPanel
{
    /// <summary>
    /// Sequential layout keeps the two 32-bit fields in the order of the native point structure
    /// that GetCursorPos fills.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Win32Point
    {
        public Int32 X;
        public Int32 Y;
    };

    public partial class Window1 : System.Windows.Window
    {
        #region Contant Definition
        private const string COLOR_NAME_Normal = "MyNormal";
        private const string COLOR_NAME_Press = "MyPress";
        private const string COLOR_NAME_Hover = "MyHover";
        #endregion

        #region Data Member Definition
        /// <summary>
        /// Passed to CommonFunctions.SendCommand together with the button name when a click
        /// completes.
        /// </summary>
        public CallbackCommandEvent CallBackCommandHandler = null;   //Resolve/CallBack Event
        #endregion

        #region Private Definition
        /// <summary>
        /// Member names are spliced into element names in SetMUI, such as Text_Copy_Hover, so they
        /// must match the names declared in the XAML.
        /// </summary>
        private enum BtnStyle
        {
            Translate = 0,
            Copy,
            Search
        }
        #endregion


        #region Get DPI rate
        [DllImport("user32.dll")]
        static extern bool GetCursorPos(ref Win32Point pt);


        /// <summary>
        /// Returns AppliedDPI divided by 96, so 144 gives 1.5; a missing value or any exception
        /// keeps the 96 default and returns 1.0.
        /// </summary>
        public static double GetDpiRate()
        {
            int DPI = 96;
            try
            {
                RegistryKey rkey = Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop\WindowMetrics\", false);
                if (null != rkey)
                {
                    object obj = rkey.GetValue("AppliedDPI");
                    if (null != obj)
                    {
                        DPI = Convert.ToInt32(obj.ToString());
                    }
                }
                rkey.Close();
            }
            catch (Exception)
            {
            }
            return (double)DPI / 96;

        }

        #endregion

        /// <summary>
        /// Name of the button last entered or pressed, or empty after ClearButtonDownEffect;
        /// ButtonUp sends a command only when the released button matches it.
        /// </summary>
        string m_szNameButtonDown = string.Empty;

        #region Constructor/Destructor

        public Window1()
        {
            // Must run before SetMUI and InitEventHandler, which reach named elements created by
            // the XAML.
            InitializeComponent();
            this.SetMUI(this.GetMUIString("SmartPanel", "SmartMenu", "Translate"),
                        this.GetMUIString("SmartPanel", "SmartMenu", "Copy"),
                        this.GetMUIString("SmartPanel", "SmartMenu", "Search"));
            this.KeyDown += new KeyEventHandler(Window1_KeyDown);
            InitEventHandler();
        }

        private void Window1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F5)
            {
                // Re-reads the culture so a changed registry override or system language reaches
                // the labels without restarting the window.
                this.UpdateUICulture();
                this.SetMUI(this.GetMUIString("SmartPanel", "SmartMenu", "Translate"),
                            this.GetMUIString("SmartPanel", "SmartMenu", "Copy"),
                            this.GetMUIString("SmartPanel", "SmartMenu", "Search"));
            }
        }

        /// <summary>
        /// For each of the three localized buttons, writes the same text to its Hover, Press and
        /// Normal text blocks; names not found are skipped, and Pin gets no label.
        /// </summary>
        private void SetMUI(string sTranslate, string sCopy, string sSearch)
        {
            for (int i = 0; i < 3; i++)
            {
                BtnStyle Style = BtnStyle.Translate;
                string sText = "";
                switch (i)
                {
                    case 0:
                        {
                            Style = BtnStyle.Translate;
                            sText = sTranslate;
                            break;
                        }
                    case 1:
                        {
                            Style = BtnStyle.Copy;
                            sText = sCopy;
                            break;
                        }
                    case 2:
                        {
                            Style = BtnStyle.Search;
                            sText = sSearch;
                            break;
                        }
                    default:
                        break;
                }

                TextBlock Tbn;

                // The cast assumes any element found under this name is a TextBlock.
                Tbn = (System.Windows.Controls.TextBlock)this.FindName("Text_" + Enum.GetName(typeof(BtnStyle), Style) + "_Hover");
                if (Tbn != null)
                {
                    Tbn.Text = sText;
                }

                Tbn = (System.Windows.Controls.TextBlock)this.FindName("Text_" + Enum.GetName(typeof(BtnStyle), Style) + "_Press");
                if (Tbn != null)
                {
                    Tbn.Text = sText;
                }

                Tbn = (System.Windows.Controls.TextBlock)this.FindName("Text_" + Enum.GetName(typeof(BtnStyle), Style) + "_Normal");
                if (Tbn != null)
                {
                    Tbn.Text = sText;
                }

            }

        }

        private void InitEventHandler()
        {
            this.Search.MouseLeftButtonDown += new MouseButtonEventHandler(ButtonDown);
            this.Translate.MouseLeftButtonDown += new MouseButtonEventHandler(ButtonDown);
            this.Copy.MouseLeftButtonDown += new MouseButtonEventHandler(ButtonDown);
            this.Pin.MouseLeftButtonDown += new MouseButtonEventHandler(ButtonDown);
            this.Search.MouseEnter += new MouseEventHandler(MouseEnter);
            this.Translate.MouseEnter += new MouseEventHandler(MouseEnter);
            this.Copy.MouseEnter += new MouseEventHandler(MouseEnter);
            this.Pin.MouseEnter += new MouseEventHandler(MouseEnter);
            this.Search.MouseLeftButtonUp += new MouseButtonEventHandler(ButtonUp);
            this.Translate.MouseLeftButtonUp += new MouseButtonEventHandler(ButtonUp);
            this.Copy.MouseLeftButtonUp += new MouseButtonEventHandler(ButtonUp);
            this.Pin.MouseLeftButtonUp += new MouseButtonEventHandler(ButtonUp);
            this.Search.MouseLeave += new MouseEventHandler(MouseLeft);
            this.Translate.MouseLeave += new MouseEventHandler(MouseLeft);
            this.Copy.MouseLeave += new MouseEventHandler(MouseLeft);
            this.Pin.MouseLeave += new MouseEventHandler(MouseLeft);
            // Positioning and the reset of effects hang off visibility changes, so every Show or
            // Hide of the window passes through them.
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(Window1_IsVisibleChanged);
        }
        private void MouseEnter(object sender, MouseEventArgs e)
        {
            // Entering also records the name, so moving onto a button with the mouse already down
            // still counts as the start of a click for ButtonUp.
            m_szNameButtonDown = GetButtonName(sender);
            // Pin keeps its fill and only its overlay changes; the other three senders are cast to
            // Rectangle to recolor.
            if (m_szNameButtonDown.Equals("Pin") == false)
            {
                (sender as Rectangle).Fill = (SolidColorBrush)FindResource(COLOR_NAME_Hover);
            }
            switch (m_szNameButtonDown)
            {
                case "Copy":
                    {
                        Copy_Hover.Visibility = System.Windows.Visibility.Visible;
                        break;
                    }
                case "Translate":
                    {
                        Translate_Hover.Visibility = System.Windows.Visibility.Visible;
                        break;
                    }
                case "Search":
                    {
                        Search_Hover.Visibility = System.Windows.Visibility.Visible;
                        break;
                    }
                case "Pin":
                    {
                        Pin_Hover.Visibility = System.Windows.Visibility.Visible;
                        break;
                    }
                default:
                    break;
            }
        }


        private void Window1_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                Win32Point PositionNow = new Win32Point();

                // The cursor position comes in physical pixels, so it is divided by the DPI ratio
                // to get WPF device-independent units.
                GetCursorPos(ref PositionNow);

                double ratio = GetDpiRate();

                // Subtracts OrangeFrame's canvas offset so that frame lands under the cursor:
                // cursor X 900, frame left 30, ratio 1.5 gives (900 - 30) / 1.5 - 1 = 579.
                this.Left = (PositionNow.X - Canvas.GetLeft(OrangeFrame)) / ratio - 1;
                this.Top = (PositionNow.Y - Canvas.GetTop(OrangeFrame)) / ratio - 1;

                //防止Panel超出螢幕

                if (this.Left + Base.Width > SystemParameters.PrimaryScreenWidth)
                {
                    // Only the right and bottom edges are clamped against the primary screen; left
                    // and top are not.
                    this.Left = SystemParameters.PrimaryScreenWidth - Base.Width;
                }

                if (this.Top + Base.Height > SystemParameters.PrimaryScreenHeight)
                {
                    this.Top = SystemParameters.PrimaryScreenHeight - Base.Height;
                } 
            }
            else
            {
                ClearButtonDownEffect();
            }
        }
        /// <summary>
        /// Hiding on deactivation dismisses the panel when focus moves elsewhere, which in turn
        /// clears its effects through IsVisibleChanged.
        /// </summary>
        private void Window1_Deactivated(object sender, EventArgs e)
        {
            this.Hide();
        }

        private string GetButtonName(object sender)
        {
            // A sender that is neither Ellipse nor Rectangle makes the cast yield null; the
            // resulting exception is caught and an empty name returned.
            try
            {
                if (sender is Ellipse)
                {
                    return (sender as Ellipse).Name;
                }
                else
                {
                    return (sender as Rectangle).Name;
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Same pattern as MouseEnter but with the press brush and press overlays, recording the
        /// pressed button.
        /// </summary>
        private void ButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_szNameButtonDown = GetButtonName(sender);
            if (m_szNameButtonDown.Equals("Pin") == false)
            {
                (sender as Rectangle).Fill = (SolidColorBrush)FindResource(COLOR_NAME_Press);
            }
            switch (m_szNameButtonDown)
            {
                case "Copy":
                    {
                        Copy_Press.Visibility = System.Windows.Visibility.Visible;
                        break;
                    }
                case "Translate":
                    {
                        Translate_Press.Visibility = System.Windows.Visibility.Visible;
                        break;
                    }
                case "Search":
                    {
                        Search_Press.Visibility = System.Windows.Visibility.Visible;
                        break;
                    }
                case "Pin":
                    {
                        Pin_Press.Visibility = System.Windows.Visibility.Visible;
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Hides all eight overlays, restores the normal brush on the three rectangles and forgets
        /// the recorded button.
        /// </summary>
        private void ClearButtonDownEffect()
        {
            Copy_Hover.Visibility = System.Windows.Visibility.Hidden;
            Translate_Hover.Visibility = System.Windows.Visibility.Hidden;
            Search_Hover.Visibility = System.Windows.Visibility.Hidden;
            Pin_Hover.Visibility = System.Windows.Visibility.Hidden;

            Copy_Press.Visibility = System.Windows.Visibility.Hidden;
            Translate_Press.Visibility = System.Windows.Visibility.Hidden;
            Search_Press.Visibility = System.Windows.Visibility.Hidden;
            Pin_Press.Visibility = System.Windows.Visibility.Hidden;

            Search.Fill = (SolidColorBrush)FindResource(COLOR_NAME_Normal);
            Translate.Fill = (SolidColorBrush)FindResource(COLOR_NAME_Normal);
            Copy.Fill = (SolidColorBrush)FindResource(COLOR_NAME_Normal);
            m_szNameButtonDown = string.Empty;
        }
        private void MouseLeft(object sender, MouseEventArgs e)
        {
            // Leaving a button clears the recorded name, so pressing, dragging off and releasing
            // sends nothing unless the pointer re-enters the button first.
            ClearButtonDownEffect();
        }

        private void ButtonUp(object sender, MouseButtonEventArgs e)
        {
            string CurrentButtonName = GetButtonName(sender);
            // The command is sent only when the release happens on the button last entered or
            // pressed; either way the effects are cleared and the panel hides, which raises
            // IsVisibleChanged and clears them again.
            if (CurrentButtonName == m_szNameButtonDown)
            {
                CommonFunctions.SendCommand(CallBackCommandHandler, CurrentButtonName);
            }
            ClearButtonDownEffect();
            Hide();
        }
        #endregion
    }
}
