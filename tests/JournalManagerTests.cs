/*
 * Runs MyJournalManager2 against its real journal file. A first load with no file creates the five
 * named journals with the first one active. A moved clip and a deleted clip must survive a save
 * and reload, and a file with no last-viewed journal must still load with the first journal
 * active.
 */
using System;
using System.IO;
using MyJournalsNS;
using SharedUtilities;
using Xunit;

namespace FrontEnd.Tests
{
    public class JournalManagerTests
    {
        [Fact]
        public void SaveWebClipPath_FirstLoadMakesFiveJournals_ClipsMoveAndDeleteAndAreSaved()
        {
            // The journal file lives under the user's application data: one already there is kept
            // aside for the test and put back after it.
            string file = WCConstant.AppDirWebClip + "MyJournal.xml";
            // The random suffix keeps the set-aside copy from clashing with another file.
            string kept = file + "." + Guid.NewGuid().ToString("N");
            if (File.Exists(file))
                File.Move(file, kept);
            try
            {
                FirstLoadMakesFiveJournals_ClipsMoveAndDeleteAndAreSaved(file);
            }
            finally
            {
                // The file the test wrote is removed before the set-aside one, if any, is moved
                // back.
                File.Delete(file);
                if (File.Exists(kept))
                    File.Move(kept, file);
            }
        }

        private static void FirstLoadMakesFiveJournals_ClipsMoveAndDeleteAndAreSaved(string file)
        {
            string[] titles = { "Tech", "Sports", "Enter", "Politics", "Business" };

            // With the file set aside there is nothing to read, so this load has to create the
            // file with these titles in this order.
            Assert.True(MyJournalManager2.Load(titles));
            Assert.True(File.Exists(file));
            Assert.Equal(titles, MyJournalManager2.journalList.ConvertAll(j => j.NameProperty).ToArray());
            Assert.Same(MyJournalManager2.journalList[0], MyJournalManager2.activeJournal);

            ClipData moved = new ClipData();
            ClipData deleted = new ClipData();
            MyJournalManager2.activeJournal.Add(moved);
            MyJournalManager2.activeJournal.Add(deleted);
            // Journal 2 must end up holding just the moved clip, and journal 0 nothing once the
            // other clip is deleted.
            MyJournalManager2.MoveClip(0, 2);
            MyJournalManager2.DeleteActiveJournalClip(deleted.id.ToString());
            Assert.True(MyJournalManager2.SaveJournals());

            Assert.True(MyJournalManager2.Load(titles));
            Assert.Empty(MyJournalManager2.journalList[0].clipList);
            Assert.Equal(moved.id, Assert.Single(MyJournalManager2.journalList[2].clipList).id);

            // A file with no journal flagged last viewed makes the first one read active.
            MyJournalManager2.journalList[0].lastViewed = false;
            Assert.True(MyJournalManager2.SaveJournals());
            Assert.True(MyJournalManager2.Load(titles));
            Assert.Same(MyJournalManager2.journalList[0], MyJournalManager2.activeJournal);
        }
    }
}
