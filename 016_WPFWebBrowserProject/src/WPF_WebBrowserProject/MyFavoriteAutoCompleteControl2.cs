using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ListBoxControl3D;
using MyFavoriteDraggableList;
using PrireTro;

namespace WPF_WebBrowserProject
{
    /// <summary>
    /// The favourites strip in search form: the favourites whose address or title holds the typed
    /// text, as FavoriteGadget tiles on a ListBox3D_H. Its events are static, like those of the
    /// favourites list it is built on.
    /// </summary>
    public class MyFavoriteAutoCompleteControl2 : UserControl
    {
        public delegate void SetFadeOutLeftAndRightDelegate(bool SetFadeOutLeftAndRight);
        public static event SetFadeOutLeftAndRightDelegate SetFadeOutLeftAndRight;
        public delegate void SetScrollBarPositionDelegate(double ScrollBarPosition);
        public static event SetScrollBarPositionDelegate SetScrollBarPosition;
        public static event MyFavoriteDraggableListControl.LaunchWebBrowserDelegate LaunchWebBrowser;

        public ListBox3D_H pictureSlider;
        public int iMaxItemCount = 8;
        private Grid gridLayout = new Grid();
        private Point m_pMouseStartPoint = new Point();

        public MyFavoriteAutoCompleteControl2()
        {
            pictureSlider = new ListBox3D_H(false, 4);
            gridLayout.Children.Add(pictureSlider);
            this.Content = gridLayout;
            // The strip's height in the suggestions window, as its fade rectangles: a Viewport3D has none of its own.
            this.Height = 150;
            pictureSlider.ScrollOffSetEvent += new ListBox3D_H.m_ScrollOffSetHandler(target);
            pictureSlider.bCanShowScrollBar = true;
            pictureSlider.DisableScrollBar = false;
        }

        /// <summary>
        /// Matching ignores case. An empty text leaves the strip empty.
        /// </summary>
        public void SearchMyFavorite(string sText)
        {
            pictureSlider.Clear();
            if (string.IsNullOrEmpty(sText))
            {
                SetFadeOutLeftAndRights();
                return;
            }

            string sKey = sText.ToLower();
            List<string> shownURLs = new List<string>();
            foreach (CWebBrowserTag tag in MyFavoriteDraggableListControl.m_AllFavoriteInfoList)
            {
                if (tag == null || string.IsNullOrEmpty(tag._URL) || shownURLs.Contains(tag._URL))
                    continue;
                string sTitle = tag.sWebTitle == null ? "" : tag.sWebTitle;
                if (!tag._URL.ToLower().Contains(sKey) && !sTitle.ToLower().Contains(sKey))
                    continue;

                shownURLs.Add(tag._URL);
                FavoriteGadget gadget = new FavoriteGadget(FavoriteGadget.FAVORITE_PATH_TYPE.URL, sTitle, "", tag._URL, "");
                gadget.bResetTitleLocation = true;
                if (!string.IsNullOrEmpty(tag.sImageURL) && File.Exists(tag.sImageURL))
                {
                    Image photo = gadget.FindName("CustomPhotoRectangle") as Image;
                    if (photo != null)
                        photo.Source = GetImageFromURI(tag.sImageURL);
                }
                gadget.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(gadget_PreviewMouseLeftButtonDown);
                gadget.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(gadget_PreviewMouseLeftButtonUp);
                pictureSlider.add(gadget);
            }
            SetFadeOutLeftAndRights();
        }

        public bool bHadItem()
        {
            return pictureSlider.Count > 0;
        }

        public void SetCameraLocationLeft()
        {
            pictureSlider.SetCameraLocationLeft();
        }

        public void SetCameraLocationRight()
        {
            pictureSlider.SetCameraLocationRight();
        }

        /// <summary>
        /// As in the favourites list, the value is not read: the width follows the screen.
        /// </summary>
        public bool bChangeToPortrait
        {
            set
            {
                if (SystemParameters.PrimaryScreenWidth < SystemParameters.PrimaryScreenHeight)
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

        void target(double offsetRate)
        {
            if (SetScrollBarPosition != null)
                SetScrollBarPosition(offsetRate);
        }

        private void SetFadeOutLeftAndRights()
        {
            if (SetFadeOutLeftAndRight != null)
                SetFadeOutLeftAndRight(pictureSlider.Count > iMaxItemCount);
        }

        void gadget_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_pMouseStartPoint = e.GetPosition(this);
        }

        /// <summary>
        /// A click is a release at the press position on the tile's picture.
        /// </summary>
        void gadget_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FavoriteGadget gadget = sender as FavoriteGadget;
            if (gadget != null && gadget.m_IsMyWebImageMouseDown && m_pMouseStartPoint == e.GetPosition(this))
            {
                gadget.m_IsMyWebImageMouseDown = false;
                if (LaunchWebBrowser != null)
                    LaunchWebBrowser(gadget.m_FavoriteURL);
            }
        }

        internal static BitmapImage GetImageFromURI(string sURL)
        {
            try
            {
                BitmapImage bmp = new BitmapImage();
                bmp.BeginInit();
                bmp.DecodePixelWidth = 225;
                bmp.UriSource = new Uri(sURL, UriKind.RelativeOrAbsolute);
                bmp.CacheOption = BitmapCacheOption.OnLoad;
                bmp.EndInit();
                bmp.Freeze();
                return bmp;
            }
            catch
            {
                return null;
            }
        }
    }
}
