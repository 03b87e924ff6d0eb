using System;
using System.Drawing;
using System.IO;
using GestureEventManager;
using Xunit;

namespace FrontEnd.Tests
{
    /// <summary>
    /// The screen layout file that Compute falls back to on one display when the graphics helper
    /// is missing: screen 0 gives the first (top) area, any other index the second (bottom) one.
    /// Compute itself needs Screen.AllScreens, which Mono cannot give without a display.
    /// </summary>
    public class ScreenHelperTests
    {
        private class XmlScreenHelper : ScreenHelper
        {
            public bool Load(string file) { return LoadFromXML(file); }
        }

        [Fact]
        public void LayoutFile_GivesScreenZeroTheFirstArea_AndTheOtherScreenTheSecond()
        {
            string file = Path.Combine(Path.GetTempPath(), "screenhelper_layout_" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file,
                "<TOUCHENGINE><VALIDLAYOUT>1</VALIDLAYOUT><NUMSCREENS>2</NUMSCREENS>" +
                "<SCREEN><SYSTEMINDEX>1</SYSTEMINDEX><UPPERLEFTX>0</UPPERLEFTX><UPPERLEFTY>800</UPPERLEFTY><WIDTH>1280</WIDTH><HEIGHT>700</HEIGHT></SCREEN>" +
                "<SCREEN><SYSTEMINDEX>0</SYSTEMINDEX><UPPERLEFTX>0</UPPERLEFTX><UPPERLEFTY>0</UPPERLEFTY><WIDTH>1280</WIDTH><HEIGHT>800</HEIGHT></SCREEN>" +
                "</TOUCHENGINE>");
            try
            {
                XmlScreenHelper helper = new XmlScreenHelper();

                Assert.True(helper.Load(file));
                Assert.Equal(new Rectangle(0, 0, 1280, 800), helper.EngineArea1);
                Assert.Equal(new Rectangle(0, 800, 1280, 700), helper.EngineArea2);
                Assert.False(helper.Load(file + ".missing"));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
