/*
 * Fills the favourites suggestion strip from the typed text. SearchMyFavorite clears the inherited
 * slider, walks MyFavoriteDraggableListControl.m_AllFavoriteInfoList in list order and adds one
 * tile per matching address, then raises SetFadeOutLeftAndRight so listeners know whether the
 * tiles overflow. The base class records the press point, and the release handler here compares
 * against it before raising LaunchWebBrowser with the tile's address. The events are static, so
 * one subscription hears every strip of this kind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using MyFavoriteDraggableList;
using PrireTro;

namespace WPF_WebBrowserProject
{
    /// <summary>
    /// The favourites strip in search form: the favourites whose address or title holds the typed
    /// text, as FavoriteGadget tiles on a ListBox3D_H. Its events are static, like those of the
    /// favourites list it is built on.
    /// </summary>
    public class MyFavoriteAutoCompleteControl2 : AutoCompleteStripControl
    {
        public delegate void SetFadeOutLeftAndRightDelegate(bool SetFadeOutLeftAndRight);
        public static event SetFadeOutLeftAndRightDelegate SetFadeOutLeftAndRight;
        public delegate void SetScrollBarPositionDelegate(double ScrollBarPosition);
        public static event SetScrollBarPositionDelegate SetScrollBarPosition;
        public static event MyFavoriteDraggableListControl.LaunchWebBrowserDelegate LaunchWebBrowser;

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
                // Example: typed "News" gives the key "news", so an address ending in /news
                // matches even when the title is empty.
                if (!tag._URL.ToLower().Contains(sKey) && !sTitle.ToLower().Contains(sKey))
                    continue;

                shownURLs.Add(tag._URL);
                FavoriteGadget gadget = new FavoriteGadget(FavoriteGadget.FAVORITE_PATH_TYPE.URL, sTitle, "", tag._URL, "");
                gadget.bResetTitleLocation = true;
                // The picture comes only from an existing file; otherwise the tile's photo is left
                // as the gadget built it.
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

        protected override void target(double offsetRate)
        {
            if (SetScrollBarPosition != null)
                SetScrollBarPosition(offsetRate);
        }

        protected override void SetFadeOutLeftAndRights()
        {
            if (SetFadeOutLeftAndRight != null)
                SetFadeOutLeftAndRight(pictureSlider.Count > iMaxItemCount);
        }

        /// <summary>
        /// A click is a release at the press position on the tile's picture.
        /// </summary>
        void gadget_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FavoriteGadget gadget = sender as FavoriteGadget;
            // The points must be exactly equal, so any movement between press and release counts
            // as a drag and launches nothing.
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
                // Decodes at 225 pixels wide; with no height set, the height keeps the file's
                // aspect ratio.
                bmp.DecodePixelWidth = 225;
                bmp.UriSource = new Uri(sURL, UriKind.RelativeOrAbsolute);
                // OnLoad reads the whole image during EndInit, so the file is not held open, and
                // Freeze lets other threads use the bitmap.
                bmp.CacheOption = BitmapCacheOption.OnLoad;
                bmp.EndInit();
                bmp.Freeze();
                return bmp;
            }
            catch
            {
                // A bad path or an unreadable file gives null, which leaves the photo empty.
                return null;
            }
        }
    }
}
