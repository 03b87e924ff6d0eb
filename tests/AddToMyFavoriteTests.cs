/*
 * Tests the favourites writer through its static calls and through private handlers reached by
 * reflection. Each test gets a fresh temp folder, made in the constructor and deleted in Dispose.
 * The first test writes a .url shortcut twice under one title and listens on the static
 * autocomplete event. The second test drives a drop onto a missing folder and then two timer ticks
 * on an instance that skips the constructor.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using WebBrowserAppendControl;
using Xunit;

namespace FrontEnd.Tests
{
    public class AddToMyFavoriteTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each test instance has a folder
        /// name of its own.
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
            // The recursive delete also removes the dragged News.url that the second test writes
            // inside the folder.
            Directory.Delete(m_Folder, true);
        }

        [Fact]
        public void AddFavorites_WritesTheShortcut_ReplacesAnOldOne_AndTellsTheAutoComplete()
        {
            string told = null;
            // The event is static and so is shared by every test, which is why the handler is
            // removed in the finally block. It keeps only the last call's url, title and image,
            // joined with "|".
            AddToMyFavorite.AddFavoritesForAutoCompleteDelegate handler = (url, title, img) => told = url + "|" + title + "|" + img;
            AddToMyFavorite.AddFavoritesForAutoComplete += handler;
            try
            {
                // Both calls use the title "News". The assertions expect only the second URL and
                // b.jpg, so the second call must replace the first.
                AddToMyFavorite.AddFavorites("http://old.example/", "News", m_Folder, "a.jpg");
                AddToMyFavorite.AddFavorites("http://example.com/news", "News", m_Folder, "b.jpg");

                // The path is joined with the same backslash as in Dispose, so it matches where
                // the shortcut is actually written.
                Assert.Equal(new[] { "[InternetShortcut]", "URL=http://example.com/news", "IconIndex=0" },
                    File.ReadAllLines(m_Folder + "\\News.url"));
                Assert.Equal("http://example.com/news|News|b.jpg", told);
            }
            finally
            {
                AddToMyFavorite.AddFavoritesForAutoComplete -= handler;
            }
        }

        // A dragged shortcut that can't be written in the folder it is dropped on is written back
        // where it was: the first tick deleted it there.
        [Fact]
        public void DropOnFolder_ThatCantBeWritten_KeepsTheShortcut()
        {
            string dragged = Path.Combine(m_Folder, "News.url");
            File.WriteAllText(dragged, "[InternetShortcut]");
            // The constructor hooks the favourites view's WPF tiles, which Mono can't load.
            AddToMyFavorite adder = (AddToMyFavorite)FormatterServices.GetUninitializedObject(typeof(AddToMyFavorite));
            // GetUninitializedObject leaves every field at its default, so firsttime is set to
            // true by reflection before the handlers run.
            typeof(AddToMyFavorite).GetField("firsttime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(adder, true);
            MethodInfo drop = typeof(AddToMyFavorite).GetMethod("FavoriteGadget_AddFavoriteToFolder", BindingFlags.NonPublic | BindingFlags.Instance);
            MethodInfo tick = typeof(AddToMyFavorite).GetMethod("m_AddFavoritesTimer_Tick", BindingFlags.NonPublic | BindingFlags.Instance);

            // The target folder "no/such" under the temp folder was never created. The dragged
            // path points at the file written just above.
            drop.Invoke(adder, new object[] { "http://example.com/news", "News", Path.Combine(m_Folder, "no", "such"), dragged, "a.jpg" });
            tick.Invoke(adder, new object[] { null, EventArgs.Empty });
            // Two ticks are run, one for each step described in the comment above the test. The
            // assertion runs only after both.
            tick.Invoke(adder, new object[] { null, EventArgs.Empty });

            // These three lines differ from the single line written before the drop, so the
            // shortcut must have been rewritten rather than left in place.
            Assert.Equal(new[] { "[InternetShortcut]", "URL=http://example.com/news", "IconIndex=0" },
                File.ReadAllLines(m_Folder + "\\News.url"));
        }
    }
}
