/*
 * Checks the journal file and its clip records. Journals written with MyJournalXML must come back
 * with their names, order, ids and clip fields intact. A ClipData built from the separator-joined
 * string takes thirteen fields in a fixed order, and a JournalData deletes only the clip with the
 * matching id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SharedUtilities;
using Xunit;

namespace FrontEnd.Tests
{
    public class JournalFileTests
    {
        [Fact]
        public void JournalsWithTheirClipsSurviveSaveAndLoad()
        {
            // The GUID folder does not exist, so Create is expected to make it; a new file marks
            // the first journal last viewed.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "MyJournal.xml");
            MyJournalXML.Create(file, new string[] { "Tech", "Sports" });

            List<JournalData> journals = new List<JournalData>();
            Assert.True(MyJournalXML.ReadAll(journals, new Dictionary<string, JournalData>(), file));
            Assert.Equal(new[] { "Tech", "Sports" }, journals.ConvertAll(j => j.NameProperty));
            Assert.True(journals[0].lastViewed);

            // Fields follow the order in ClipDataTests: the fifth, 5, becomes windowLeftToControl,
            // the twelfth, 40, scrollTop and the last, Example, the title.
            ClipData titled = new ClipData("1--;;;;;--2--;;;;;--300--;;;;;--200--;;;;;--5--;;;;;--6--;;;;;--310--;;;;;--210--;;;;;--http://example.com/--;;;;;--100--;;;;;--0--;;;;;--40--;;;;;--Example");
            ClipData untitled = new ClipData();
            // A clip made without the string has no title set, and it must read back as an empty
            // title.
            untitled.url = "http://example.org/";
            journals[0].Add(titled);
            journals[1].Add(untitled);
            Assert.True(MyJournalXML.WriteAll(journals, file));

            List<JournalData> read = new List<JournalData>();
            // ReadAll also fills this map with one entry per journal, so two journals give two
            // entries.
            Dictionary<string, JournalData> byId = new Dictionary<string, JournalData>();
            Assert.True(MyJournalXML.ReadAll(read, byId, file));
            Assert.Equal(2, byId.Count);
            ClipData clip = Assert.Single(read[0].clipList);
            Assert.Equal(titled.id, clip.id);
            Assert.Equal("Example", clip.TitleProperty);
            Assert.Equal(40, clip.scrollTop);
            Assert.Equal(5, clip.windowLeftToControl);
            ClipData clip2 = Assert.Single(read[1].clipList);
            Assert.Equal("http://example.org/", clip2.url);
            Assert.Equal("", clip2.TitleProperty);
        }
    }

    public class ClipDataTests
    {
        [Fact]
        public void ParsesTheThirteenFieldsSaveWebClipReceives()
        {
            ClipData clip = new ClipData(string.Join("--;;;;;--", new[] { "10", "20", "800", "600", "30", "40", "320", "240", "http://example.com/a b", "125", "7", "900", "A title" }));

            // The first four fields are the browser control's position and size, the next four the
            // window's position and size relative to it.
            Assert.Equal(new[] { 10, 20, 800, 600 }, new[] { clip.browserControlLeft, clip.browserControlTop, clip.browserContorlWidth, clip.browserControlHeight });
            Assert.Equal(new[] { 30, 40, 320, 240 }, new[] { clip.windowLeftToControl, clip.windowTopToControl, clip.windowWidth, clip.windowHeight });
            Assert.Equal("http://example.com/a b", clip.url);
            Assert.Equal(new[] { 125, 7, 900 }, new[] { clip.zoomLevel, clip.scrollLeft, clip.scrollTop });
            Assert.Equal("A title", clip.TitleProperty);
        }
    }

    public class JournalDataTests
    {
        [Fact]
        public void DeleteRemovesOnlyTheClipWithThatId()
        {
            JournalData journal = new JournalData();
            ClipData kept = new ClipData();
            ClipData removed = new ClipData();
            journal.Add(kept);
            journal.Add(removed);

            journal.Delete(removed.id.ToString());
            // An id that no clip has leaves the list unchanged.
            journal.Delete(Guid.NewGuid().ToString());

            Assert.Same(kept, Assert.Single(journal.clipList));
        }
    }
}
