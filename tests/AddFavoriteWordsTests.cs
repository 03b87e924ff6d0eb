/*
 * Checks that BeginSettingMUI returns a table of interface words and also raises the static
 * MUIAddFavoritesWords event, whose table must hold the favourite-dialog words under keys such as
 * AddtoFavorites.
 */
using System.Collections;
using WebBrowserAppendControl;
using Xunit;

namespace FrontEnd.Tests
{
    public class AddFavoriteWordsTests
    {
        [Fact]
        public void BeginSettingMUI_ReadsTheFavoriteWordsFromTheEmbeddedStrings()
        {
            Hashtable got = null;
            MUISetting.MUIAddFavoritesWordsDelegate handler = (words, language) => got = words;
            MUISetting.MUIAddFavoritesWords += handler;
            try
            {
                Hashtable words = new MUISetting().BeginSettingMUI();

                Assert.Equal("Edit", words["Edit"]);
                Assert.Equal("Add to Favorites", got["AddtoFavorites"]);
                Assert.Equal("Please enter a name", got["Pleaseenteraname"]);
            }
            finally
            {
                // The event is static, so detaching here keeps this handler out of every later
                // test.
                MUISetting.MUIAddFavoritesWords -= handler;
            }
        }
    }
}
