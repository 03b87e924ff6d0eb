/*
 * Keeps the journals in memory twice, as a list whose order is the display and save order and as a
 * dictionary keyed by id, and tracks one active journal. Load fills both from MyJournal.xml once,
 * the add, remove and activate calls then change the collections and the lastViewed flags, and
 * Save writes the list back. Listeners hear of each change through JournalAdded, JournalRemoved
 * and ActiveChanged, raised after the collections are updated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using SharedUtilities;
using System.IO;

namespace MyJournalsNS
{
    public class MyJournalManager
    {
        public delegate void ActiveChangedHandler(JournalData oldJournal, JournalData newJournal);
        public delegate void JournalAddedHandler(JournalData journal);
        public delegate void JournalRemovedHandler(JournalData journal);

        public event ActiveChangedHandler ActiveChanged;
        public event JournalAddedHandler JournalAdded;
        public event JournalRemovedHandler JournalRemoved;
        public List<JournalData> JournalList { get { return _journalList; } }
        public Dictionary<string, JournalData> JournalDictionary { get { return _journalDictionary; } }
        public JournalData ActiveJournal { get { return _activeJournal; } }

        private List<JournalData> _journalList = new List<JournalData>();
        private Dictionary<string, JournalData> _journalDictionary = new Dictionary<string, JournalData>();
        private bool loaded = false;
        private MyJournalXML myJournalXMLManager = new MyJournalXML(WCConstant.AppDirWebClip + "MyJournal.xml", new string[0]);

        private JournalData _activeJournal = null;

        public bool Load()
        {
            bool result = true;
            if (!loaded)
            {
                result = myJournalXMLManager.ReadAll(_journalList, _journalDictionary);
                if (result)
                {
                    // The active journal is restored only when exactly one journal is flagged
                    // lastViewed; with none or two flagged it stays null.
                    var lastViewedJournals = from journal in _journalList where journal.lastViewed == true select journal;
                    if (lastViewedJournals.Count() == 1)
                    {
                        this._activeJournal = lastViewedJournals.First();
                    }
                }
                // Set after the first call whether or not the read succeeded, so a failed read is
                // not retried by later calls.
                loaded = true;
            }
            return result;
        }

        public void AddActivate(string name)
        {
            JournalData journal = new JournalData();
            journal.id = System.Guid.NewGuid().ToString();
            journal.NameProperty = name;
            // New journals go to the front of the list, and the fresh GUID keeps the dictionary
            // Add clear of duplicate keys.
            _journalList.Insert(0, journal);
            _journalDictionary.Add(journal.id, journal);
            // JournalAdded fires before ActivateJournal, so listeners see the journal added before
            // ActiveChanged names it.
            if (JournalAdded != null)
            {
                JournalAdded(journal);
            }
            ActivateJournal(journal);
        }
        public void MoveClip(int clipIndex, int targetJournalIndex)
        {
            // Needs an active journal and a valid clip index; the clip moves to the journal at
            // targetJournalIndex in memory only, until Save.
            ClipData clipData = _activeJournal.clipList[clipIndex];
            _activeJournal.clipList.Remove(clipData);
            _journalList[targetJournalIndex].Add(clipData);
        }

        public void AddJournal(string name)
        {
            JournalData journal = new JournalData();
            journal.id = System.Guid.NewGuid().ToString();
            journal.NameProperty = name;
            _journalList.Insert(0, journal);
            _journalDictionary.Add(journal.id, journal);
            if (JournalAdded != null)
            {
                JournalAdded(journal);
            }
        }

        public void RemoveJournal(JournalData journal)
        {
            int index = _journalList.IndexOf(journal);
            _journalList.Remove(journal);
            _journalDictionary.Remove(journal.id);

            if (journal.lastViewed)
            {
                // The index was taken before removal, so it now points at the journal that
                // followed; removing the last of three gives Min(2, 1) = 1, the new last one, and
                // an emptied list gives -1 and activates nothing.
                index = Math.Min(index, _journalList.Count - 1);
                if (index >= 0)
                {
                    ActivateJournal(_journalList[index]);
                }
            }

            if (JournalRemoved != null)
            {
                JournalRemoved(journal);
            }
        }

        public void ActivateJournal(JournalData newJournal)
        {
            JournalData oldJournal = ActiveJournal;
            _activeJournal = newJournal;
            // Clearing the old flag before setting the new one means activating the already active
            // journal leaves its flag true, and ActiveChanged still fires.
            if (oldJournal != null)
            {
                oldJournal.lastViewed = false;
            }
            if (newJournal != null)
            {
                newJournal.lastViewed = true;
            }

            if (ActiveChanged != null)
            {
                ActiveChanged(oldJournal, newJournal);
            }
        }

        public bool Save()
        {
            return myJournalXMLManager.WriteAll(_journalList);
        }

        public static string GetThumbnailName(string id)
        {
            return WCConstant.AppDirWebClip + id + ".png";
        }

        public static void CopyDefaultThumbnail(JournalData journal)
        {
            string source = "DefaultJournalThumbnail.png";
            string dest = GetThumbnailName(journal.id);
            // The source is a relative path resolved against the working directory; if it is
            // missing nothing is copied, otherwise any existing thumbnail is overwritten.
            if (File.Exists(source))
            {
                File.Copy(source, dest, true);
            }
        }
    }
}
