/*
 * Holds one process-wide, static copy of the journal list, id dictionary and active journal, read
 * from and written to MyJournal.xml in the web clip folder. Load must run first: it creates the
 * file from the tab titles if absent, then rereads it into cleared collections. A new clip is
 * saved as a clipboard image plus an immediate rewrite of the file, while moves, activations and
 * deletions change memory only until SaveJournals is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using SharedUtilities;
using System.Windows.Media.Imaging;
using System.IO;


namespace MyJournalsNS
{
    public static class MyJournalManager2
    {
        static string xmlFilePath;

        public static readonly List<JournalData> journalList = new List<JournalData>();
        public static readonly Dictionary<string, JournalData> journalDict = new Dictionary<string, JournalData>();
        public static JournalData activeJournal = null;

        static MyJournalManager2()
        {
            xmlFilePath = WCConstant.AppDirWebClip + "MyJournal.xml";
        }

        public static bool IsLoaded
        {
            // Loaded means non-empty, so a file holding no journals counts as not loaded and
            // SaveNewClip does nothing.
            get { return (journalList.Count != 0); }
        }

        public static bool Load(string[] tabTitle)
        {
            if (!File.Exists(xmlFilePath))
            {
                MyJournalXML.Create(xmlFilePath, tabTitle);
            }
            // Clearing first lets Load run again without duplicating journals or hitting duplicate
            // dictionary keys.
            journalList.Clear();
            journalDict.Clear();
            bool result = MyJournalXML.ReadAll(journalList, journalDict, xmlFilePath);
            if (result)
            {
                var lastViewedJournals = from journal in journalList where journal.lastViewed == true select journal;
                // The same exactly-one rule applies. Otherwise activeJournal falls back to the
                // first journal read, or null if there is none.
                if (lastViewedJournals.Count() == 1)
                {
                    activeJournal = lastViewedJournals.First();
                }
                else
                {
                    activeJournal = journalList.FirstOrDefault();
                }
            }
            return result;
        }

        static void SaveClipSnapshot(string id)
        {
            // The image is whatever the clipboard holds at call time, saved as a JPEG named after
            // the clip id.
            BitmapSource image = Clipboard.GetImage();
            string path = WCConstant.AppDirWebClip + id + ".jpg";
            ImageHelper.SaveScreenImage(path, image, ImageHelper.EncoderType.jpg);
        }

        static void DeleteClipSnapshot(string id)
        {
            // Any failure is swallowed, so a locked or missing image never stops the clip deletion
            // that follows.
            try
            {
                string path = WCConstant.AppDirWebClip + "//" + id + ".jpg";
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception)
            { 
            }
        }

        public static void SaveNewClip(string data)
        {
            if (IsLoaded)
            {
                ClipData newClip = new ClipData(data);
                // The registry value is divided by 100 to give a factor: a stored 150 becomes 1.5.
                newClip.scaleRatio = MyJournalRegistryTheme.DefaultScaleRatio / 100.0;
                SaveClipSnapshot(newClip.id.ToString());

                // The clip is added and the whole file rewritten at once, so a new clip survives
                // without a separate save.
                activeJournal.Add(newClip);
                SaveJournals();
            }
        }

        public static void MoveClip(int clipIndex, int targetJournalIndex)
        {
            ClipData clipData = activeJournal.clipList[clipIndex];
            activeJournal.clipList.Remove(clipData);
            journalList[targetJournalIndex].Add(clipData);
            // Clearing clipWindow drops the link to the window the clip had while in the old
            // journal.
            clipData.clipWindow = null;
        }

        public static void ActivateJournal(int index)
        {
            // Only an empty list is guarded; an index outside 0 to Count - 1 throws
            // ArgumentOutOfRangeException.
            if (journalList.Count > 0)
            {
                JournalData journal = journalList[index];
                if (journal != null)
                {
                    ActivateJournal(journal);
                }
            }
        }

        public static void ActivateJournal(JournalData newJournal)
        {
            // No event is raised here; only the field and the lastViewed flags change.
            JournalData oldJournal = activeJournal;
            activeJournal = newJournal;
            if (oldJournal != null)
            {
                oldJournal.lastViewed = false;
            }
            if (newJournal != null)
            {
                newJournal.lastViewed = true;
            }
        }

        public static bool SaveJournals()
        {
            return MyJournalXML.WriteAll(journalList, xmlFilePath);
        }

        public static string GetThumbnailName(string id)
        {
            return WCConstant.AppDirWebClip + id + ".png";
        }

        public static void CopyDefaultThumbnail(JournalData journal)
        {
            string source = "DefaultJournalThumbnail.png";
            // Uses MyJournalManager's naming, the same id plus .png path.
            string dest = MyJournalManager.GetThumbnailName(journal.id);
            if (File.Exists(source))
            {
                File.Copy(source, dest, true);
            }
        }

        public static void DeleteActiveJournalClip(string id)
        {
            if (activeJournal != null)
            {
                // The snapshot is deleted before the clip leaves the journal, and nothing is saved
                // here.
                DeleteClipSnapshot(id);
                activeJournal.Delete(id);
            }
        }
    }  
}
