/*
 * Handles mouse input for a small panel of four rectangle buttons and reports a completed click as
 * a COMMAND through CallBackCommandHandler. A press colours that rectangle, and a release over the
 * same rectangle sends its Name to CommonFunctions.SendCommand. Any release or leave resets every
 * button to idle colours. The pressed button's name is the only state kept between events, and all
 * colouring and dispatch keys off element names equal to the Constants strings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace SmartPanel
{
    /// <summary>
    /// LittlePanel.xaml 的交互逻辑
    /// </summary>
    public partial class LittlePanel : UserControl
    {
        /// <summary>
        /// Set by the host. If it is left null, clicks still change colours but no command is
        /// reported.
        /// </summary>
        public CallbackCommandEvent CallBackCommandHandler;
        /// <summary>
        /// Name of the rectangle under the last left press, or empty once cleared. A release counts
        /// as a click only when its sender's Name equals this.
        /// </summary>
        string m_szMouseDownName = string.Empty;

        public LittlePanel()
        {
            InitializeComponent();
            InitEventHandler();
        }

        /// <summary>
        /// All four rectangles share the same four handlers, which tell the buttons apart by the
        /// sender's Name.
        /// </summary>
        void InitEventHandler()
        {
            Copy.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(MouseLeftDown);
            Translate.MouseLeftButtonDown += new MouseButtonEventHandler(MouseLeftDown);
            Search.MouseLeftButtonDown += new MouseButtonEventHandler(MouseLeftDown);
            Unpin.MouseLeftButtonDown += new MouseButtonEventHandler(MouseLeftDown);

            Copy.MouseLeftButtonUp += new MouseButtonEventHandler(MouseLeftUp);
            Translate.MouseLeftButtonUp += new MouseButtonEventHandler(MouseLeftUp);
            Search.MouseLeftButtonUp += new MouseButtonEventHandler(MouseLeftUp);
            Unpin.MouseLeftButtonUp += new MouseButtonEventHandler(MouseLeftUp);

            Copy.MouseLeave += new MouseEventHandler(MouseButtonLeave);
            Translate.MouseLeave += new MouseEventHandler(MouseButtonLeave);
            Search.MouseLeave += new MouseEventHandler(MouseButtonLeave);
            Unpin.MouseLeave += new MouseEventHandler(MouseButtonLeave);

            Copy.MouseEnter += new MouseEventHandler(MouseButtonEnter);
            Translate.MouseEnter += new MouseEventHandler(MouseButtonEnter);
            Search.MouseEnter += new MouseEventHandler(MouseButtonEnter);
            Unpin.MouseEnter += new MouseEventHandler(MouseButtonEnter);
        }

        void MouseLeftUp(object sender, MouseButtonEventArgs e)
        {
            // The cast relies on every sender being one of the Rectangles wired in
            // InitEventHandler.
            string szName = (sender as Rectangle).Name;

            // Pressing Copy and releasing over Search compares "Search" with "Copy", so nothing is
            // sent. Dragging out and back in before releasing also sends nothing, because the
            // leave already emptied the stored name.
            if(szName.Equals(m_szMouseDownName))
            {
                CommonFunctions.SendCommand(CallBackCommandHandler, szName);
            }

            // Runs on every release, matched or not, restoring idle colours and clearing the
            // stored name.
            ClearMouseEffect();
        }

        void MouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            m_szMouseDownName = (sender as Rectangle).Name;
            // FindResource throws if the key is missing. Brushes are looked up on each event
            // rather than cached.
            SolidColorBrush clickBrush = this.FindResource("MyBrown") as SolidColorBrush;
            FillRectangleColor(m_szMouseDownName, clickBrush);
        }

        void MouseButtonEnter(object sender, MouseEventArgs e)
        {
            string szName = (sender as Rectangle).Name;
            // Hover inverts the idle scheme: white background with a black icon.
            SolidColorBrush enterBackgroundBrush = this.FindResource("MyWhite") as SolidColorBrush;
            SolidColorBrush enterIconBrush = this.FindResource("MyBlack") as SolidColorBrush;

            FillRectangleColor(szName, enterBackgroundBrush);
            FillIconColor(szName, enterIconBrush);
        }

        /// <summary>
        /// The idle scheme is black rectangles with white icons. All four buttons are reset because
        /// the pressed one may differ from the one now under the mouse.
        /// </summary>
        void ClearMouseEffect()
        {
            m_szMouseDownName = string.Empty;

            SolidColorBrush brush1 = this.FindResource("MyWhite") as SolidColorBrush;
            SolidColorBrush brush2 = this.FindResource("MyBlack") as SolidColorBrush;
            FillIconColor(Constants.NAME_COPY, brush1);
            FillIconColor(Constants.NAME_TRANSLATE, brush1);
            FillIconColor(Constants.NAME_SEARCH, brush1);
            FillIconColor(Constants.NAME_UNPIN, brush1);
            FillRectangleColor(Constants.NAME_COPY, brush2);
            FillRectangleColor(Constants.NAME_TRANSLATE, brush2);
            FillRectangleColor(Constants.NAME_SEARCH, brush2);
            FillRectangleColor(Constants.NAME_UNPIN, brush2);
        }

        void MouseButtonLeave(object sender, MouseEventArgs e)
        {
            ClearMouseEffect();
        }

        /// <summary>
        /// Unmatched names, such as Pin (which has no rectangle here) or the empty string, fall to
        /// default and change nothing.
        /// </summary>
        void FillRectangleColor(string szName, SolidColorBrush solidColor)
        {
            switch(szName)
            {
                case Constants.NAME_COPY:
                    Copy.Fill = solidColor;
                    break;
                case Constants.NAME_TRANSLATE:
                    Translate.Fill = solidColor;
                    break;
                case Constants.NAME_SEARCH:
                    Search.Fill = solidColor;
                    break;
                case Constants.NAME_UNPIN:
                    Unpin.Fill = solidColor;
                    break;

                default:
                    break;
            }

        }

        /// <summary>
        /// Each icon is coloured partly through Stroke and partly through Fill on different shapes,
        /// so both kinds are set to keep it a single colour.
        /// </summary>
        void FillIconColor(string szName, SolidColorBrush solidColor)
        {
            switch (szName)
            {
                case Constants.NAME_COPY:
                    Path_4.Stroke = solidColor;
                    Path_8.Fill = solidColor;
                    break;

                case Constants.NAME_TRANSLATE:
                    Path_16.Fill = solidColor;
                    Path_17.Fill = solidColor;
                    Path_18.Stroke = solidColor;
                    Path_19.Fill = solidColor;
                    break;

                case Constants.NAME_SEARCH:
                    Path1.Stroke = solidColor;
                    Path_1.Fill = solidColor;
                    break;
                case Constants.NAME_UNPIN:                    
                    Path_11.Fill = solidColor;
                    Path_14.Fill = solidColor;
                    Path_15.Fill = solidColor;
                    Path_20.Fill = solidColor;
                    break;
                default:
                    break;
            }
        }
    }
}
