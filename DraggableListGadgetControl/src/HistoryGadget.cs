using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DraggableListGadgetControl
{
    /// <summary>
    /// One recent page on the history strip: the page's snapshot with its title above it.
    /// </summary>
    public partial class HistoryGadget : UserControl
    {
        private bool m_IsMyWebImageMouseDown = false;
        private string m_URL = "";

        public HistoryGadget(string tabID, string title, string imageURL, string url)
        {
            InitializeComponent();
            m_URL = url;
            MyHistoryName.Text = title;
            SetImageSource(imageURL);

            MyWebImage.MouseLeftButtonDown += new MouseButtonEventHandler(MyWebImage_MouseLeftButtonDown);
            // Attached to the whole tile, so a release anywhere on it clears the press flag after
            // the list's preview handler has read it.
            this.MouseLeftButtonUp += new MouseButtonEventHandler(HistoryGadget_MouseLeftButtonUp);
        }

        /// <summary>
        /// True from a press on the snapshot until the release.
        /// </summary>
        public bool IsMyWebImageMouseDown
        {
            get { return m_IsMyWebImageMouseDown; }
            set { m_IsMyWebImageMouseDown = value; }
        }

        public string m_HistoryURL
        {
            get { return m_URL; }
        }

        void MyWebImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_IsMyWebImageMouseDown = true;
        }

        void HistoryGadget_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            m_IsMyWebImageMouseDown = false;
        }

        /// <summary>
        /// Decodes at the image's size and reads the whole file at load, so the snapshot file is
        /// not held open. A snapshot that can't be read leaves the tile without a picture.
        /// </summary>
        void SetImageSource(string imageURL)
        {
            try
            {
                BitmapImage Image = new BitmapImage();
                Image.BeginInit();
                Image.DecodePixelHeight = Convert.ToInt32(MyWebImage.Height);
                Image.DecodePixelWidth = Convert.ToInt32(MyWebImage.Width);
                Image.UriSource = new Uri(imageURL, UriKind.RelativeOrAbsolute);
                Image.CacheOption = BitmapCacheOption.OnLoad;
                Image.EndInit();
                MyWebImage.Source = Image;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Write-only, as on FavoriteGadget: true moves the caption up and left in white, false
        /// restores the values declared in the XAML.
        /// </summary>
        public bool bResetTitleLocation
        {
            set
            {
                if (value)
                {
                    Canvas.SetLeft(this.MyHistoryName, -60);
                    Canvas.SetTop(this.MyHistoryName, -34);
                    this.MyHistoryName.Width = 180.75;
                    this.MyHistoryName.Height = 21.4;
                    this.MyHistoryName.Foreground = Brushes.White;
                    this.MyHistoryName.TextAlignment = TextAlignment.Left;
                }
                else
                {
                    Canvas.SetLeft(this.MyHistoryName, -50);
                    Canvas.SetTop(this.MyHistoryName, -15);
                    this.MyHistoryName.Width = 159;
                    this.MyHistoryName.Height = 34.05;
                    this.MyHistoryName.Foreground = Brushes.Black;
                    this.MyHistoryName.TextAlignment = TextAlignment.Center;
                }
            }
        }
    }
}
