/*
 * A WPF button that shows a shared preview rectangle as its content and also stores data for a
 * favorite link: a URL, folder and go-back flags, a default-web flag and a folder full name.
 * Setting ImagePath, either directly or through UpdateButtonInfo, fills previewImage with an image
 * brush loaded from that path and then makes the rectangle the button's Content. The brush is not
 * built when the path is empty or FOLDER is true. Set FOLDER before ImagePath if a folder button
 * should skip loading the image.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Ink;
using GestureEventManager.EventUI;
using Forms = System.Windows.Forms;

namespace GestureEventManager.EventUI
{
    public class IEFavoriteButton : Button
    {        
        string imagePath;
        string url;
        bool folder;
        bool goback;
        bool defaultweb = true; //to specify if this url should be open with IE or IE bits.
        string folder_fullname = "";
        public Rectangle previewImage = new Rectangle();

        #region Function
        /// <summary>
        /// C'tor
        /// </summary>
        public IEFavoriteButton()
        {
        }
        public string ImagePath
        {
            get { return imagePath; }
            set {
                // Any failure while parsing the URI or creating the bitmap is swallowed. imagePath
                // still keeps the new value, but Content is not reassigned when the failure
                // happens first.
                try
                {
                    imagePath = value;
                    if (value != "" && !FOLDER)
                    {
                        ImageBrush bkg = new ImageBrush();
                        bkg.ImageSource = new BitmapImage(new Uri(imagePath, UriKind.RelativeOrAbsolute));                    
                        bkg.Stretch = Stretch.Fill;
                        previewImage.Fill = bkg;
                    }
                    // This runs even when no brush was built, so an empty path or a folder still
                    // shows the rectangle with whatever fill it had before.
                    Content = previewImage;
                }
                catch (Exception)
                { 
                }
            }
        }

        public string URL
        {
            get { return url; }
            set { url = value; }
        }

        public bool FOLDER
        {
            get { return folder; }
            set { folder = value; }
        }

        public bool GOBACK
        {
            get { return goback; }
            set { goback = value; }
        }

        public bool DEFAULTWEB
        {
            get { return defaultweb; }
            set { defaultweb = value; }
        }

        public string FOLDER_FULLNAME
        {
            get { return folder_fullname; }
            set { folder_fullname = value; }
        }

        public void UpdateButtonInfo(string filename)
        {
            ImagePath = filename;
        }
        #endregion
    }   
}
