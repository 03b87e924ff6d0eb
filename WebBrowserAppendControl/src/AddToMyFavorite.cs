/*
 * Moves a dragged internet shortcut (.url file) into a favorites folder. The static FavoriteGadget
 * event hands over the URL, title, target folder, the dragged file's path and an image URL; these
 * are stored in fields and handled by a static DispatcherTimer over two ticks. The tick handler
 * switches between a delete step and a write step using the firsttime flag. AddFavorites writes
 * the shortcut file and raises AddFavoritesForAutoComplete once the write succeeds.
 */
using System;
using System.IO;

namespace WebBrowserAppendControl
{
    public class AddToMyFavorite
    {
        string m_FavoriteURL = "";
        string m_FavoriteTitleNourl = "";
        string m_FavoriteFolderPath = "";
        string m_FavoriteURLPath = "";
        string m_FavoriteImageURL = "";
        /// <summary>
        /// The subscription is to a static event, so this instance receives every folder drop for
        /// as long as it lives.
        /// </summary>
        public AddToMyFavorite()
        {
            MyFavoriteDraggableList.FavoriteGadget.AddFavoriteToFolder 
                += new MyFavoriteDraggableList.FavoriteGadget.AddFavoriteToFolderDelegate(FavoriteGadget_AddFavoriteToFolder);


        }

        /// <summary>
        /// Only stores the values and starts the timer; a second drop before both ticks run
        /// overwrites the fields, so the pending ticks use the newest values.
        /// </summary>
        void FavoriteGadget_AddFavoriteToFolder(string FavoriteURL, string FavoriteTitleNourl, 
            string FavoriteFolderPath, string FavoriteURLPath, string ImageURL)
        {
            
            m_FavoriteURL = FavoriteURL;
            m_FavoriteTitleNourl = FavoriteTitleNourl;
            m_FavoriteFolderPath = FavoriteFolderPath;
            m_FavoriteURLPath = FavoriteURLPath;
            m_FavoriteImageURL = ImageURL;
            // The timer is created once and kept in a static field; with 500 ms, the delete
            // happens about 0.5 s after the drop and the write about 1 s after it.
            if (m_AddFavoritesTimer == null)
            {
                m_AddFavoritesTimer = new System.Windows.Threading.DispatcherTimer();
                m_AddFavoritesTimer.Tick += new EventHandler(m_AddFavoritesTimer_Tick);
                m_AddFavoritesTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            }
            m_AddFavoritesTimer.Start();
        }

        /// <summary>
        /// True means the next tick deletes; it is set back to true after the write, so the next
        /// drop starts with a delete again.
        /// </summary>
        bool firsttime = true;
        /// <summary>
        /// This runs on two ticks: the first deletes the file at the dragged path and the second,
        /// 500 ms later, writes the new shortcut and stops the timer. A shortcut that can't be
        /// written in the folder is written back at the dragged path.
        /// </summary>
        void m_AddFavoritesTimer_Tick(object sender, EventArgs e)
        {
            if (firsttime == true)
            {
                try
                {
                    File.Delete(m_FavoriteURLPath);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
                firsttime = false;
            }
            else
            {
                AddFavorites(m_FavoriteURL, m_FavoriteTitleNourl, m_FavoriteFolderPath, m_FavoriteImageURL);
                // The fallback runs only when neither the folder shortcut nor the original file
                // exists, so the dragged shortcut is not lost.
                if (!File.Exists(m_FavoriteFolderPath + "\\" + m_FavoriteTitleNourl + ".url") && !File.Exists(m_FavoriteURLPath))
                    AddFavorites(m_FavoriteURL, Path.GetFileNameWithoutExtension(m_FavoriteURLPath), Path.GetDirectoryName(m_FavoriteURLPath), m_FavoriteImageURL);
                firsttime = true;
                m_AddFavoritesTimer.Stop();
            }
        }

        public delegate void AddFavoritesForAutoCompleteDelegate(string url, string title, string sImageURL);
        public static event AddFavoritesForAutoCompleteDelegate AddFavoritesForAutoComplete;

        public static System.Windows.Threading.DispatcherTimer m_AddFavoritesTimer;
        /// <summary>
        /// Builds the path as savepath\_filename.url, e.g. "C:\Fav" and "News" give
        /// "C:\Fav\News.url"; an existing file is replaced by deleting it and calling this method
        /// again.
        /// </summary>
        public static void AddFavorites(string url, string _filename, string savepath, string sImageURL)
        {
            if (File.Exists(savepath + "\\" + _filename + ".url") == false)
            {
                try
                {
                    using (StreamWriter writer = new StreamWriter(savepath + "\\" + _filename + ".url"))
                    {
                        writer.WriteLine("[InternetShortcut]");

                        string value = "URL=" + url;
                        writer.WriteLine(value);

                        writer.WriteLine("IconIndex=0");
                        writer.Flush();
                    }

                    // Reached only after the file is written without an exception; a failed write
                    // is swallowed and raises nothing.
                    if (AddFavoritesForAutoComplete != null)
                    {
                        AddFavoritesForAutoComplete(url, _filename, sImageURL);
                    }
                }
                catch
                {
                    
                }
            }
            else
            {
                // This delete is outside the try, so an exception from it reaches the caller;
                // after it succeeds, the recursive call finds no file and writes it.
                File.Delete(savepath + "\\" + _filename + ".url");
                AddFavorites(url, _filename, savepath, sImageURL);
            }

        }

    }
}
