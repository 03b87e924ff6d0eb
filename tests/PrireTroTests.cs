/*
 * Checks the file name WBCMD makes from a URL and how CWebBrowserTag values compare in a list.
 */
using System.Collections.Generic;
using PrireTro;
using Xunit;

namespace FrontEnd.Tests
{
    public class PrireTroTests
    {
        [Fact]
        public void ConvertURLToString_ReplacesCharactersAFileNameCannotHold()
        {
            string name = WBCMD.ConvertURLToString("http://a.com/b\\c?d=\"1\"&e=<2>|*");

            Assert.Equal("http___a.com_b_c_d=_1_&e=_2___", name);
        }

        [Fact]
        public void CWebBrowserTag_TagsOfOneUrlAreOnePage_AsFavoriteListLooksThemUp()
        {
            List<CWebBrowserTag> list = new List<CWebBrowserTag>();
            list.Add(new CWebBrowserTag() { _URL = "http://a.com/", sWebTitle = "A" });

            // Contains compares with Equals, so tags are expected to match on _URL alone, whatever
            // their titles.
            Assert.Contains(new CWebBrowserTag() { _URL = "http://a.com/", sWebTitle = "other" }, list);
            Assert.DoesNotContain(new CWebBrowserTag() { _URL = "http://b.com/" }, list);
        }
    }
}
