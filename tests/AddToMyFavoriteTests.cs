using System;
using System.IO;
using WebBrowserAppendControl;
using Xunit;

namespace FrontEnd.Tests
{
    public class AddToMyFavoriteTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, so tests running side by side never share a
        /// shortcut file.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "fav_" + Guid.NewGuid().ToString("N"));

        public AddToMyFavoriteTests()
        {
            Directory.CreateDirectory(m_Folder);
        }

        public void Dispose()
        {
            // The .url name is built with a Windows separator: on Linux it lands beside the folder.
            string file = m_Folder + "\\News.url";
            if (File.Exists(file))
                File.Delete(file);
            Directory.Delete(m_Folder, true);
        }

        [Fact]
        public void AddFavorites_WritesTheShortcut_ReplacesAnOldOne_AndTellsTheAutoComplete()
        {
            string told = null;
            AddToMyFavorite.AddFavoritesForAutoCompleteDelegate handler = (url, title, img) => told = url + "|" + title + "|" + img;
            AddToMyFavorite.AddFavoritesForAutoComplete += handler;
            try
            {
                // Both calls use the title "News", so the second overwrites the first shortcut.
                // The file then holds only the newer URL.
                AddToMyFavorite.AddFavorites("http://old.example/", "News", m_Folder, "a.jpg");
                AddToMyFavorite.AddFavorites("http://example.com/news", "News", m_Folder, "b.jpg");

                Assert.Equal(new[] { "[InternetShortcut]", "URL=http://example.com/news", "IconIndex=0" },
                    File.ReadAllLines(m_Folder + "\\News.url"));
                // The handler keeps only the last call, which is the one with the newer URL.
                Assert.Equal("http://example.com/news|News|b.jpg", told);
            }
            finally
            {
                // The event is static, so the handler must go before other tests raise it.
                AddToMyFavorite.AddFavoritesForAutoComplete -= handler;
            }
        }
    }
}
