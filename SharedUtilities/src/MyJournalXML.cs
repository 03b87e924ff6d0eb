/*
 * Saves a list of journals, each with its clips, to one XML file. The file has a MyJournals root,
 * one Journal element per journal and one Clip element per clip, and each Clip holds
 * BrowserControl and Window children. The constructor makes the folder and a MyJournalThumbnail
 * subfolder and, when the file is missing, seeds it through Create, which saves an empty root and
 * then rewrites it with one journal per title. _WriteAll and _ReadAll do the work; the instance
 * overloads pass the stored path and the static ones a given path. Writing needs the file to exist
 * already, because it loads and clears the document rather than building a new one.
 */
using System.Collections.Generic;
using System.Xml;
using System;
using System.IO;

namespace SharedUtilities
{
    public class MyJournalXML
    {
        /// <summary>
        /// Target XML file used by the instance overloads of WriteAll and ReadAll.
        /// </summary>
        private string filePath;

        /// <summary>
        /// Creates the directories even when the file exists. Any failure while seeding a missing
        /// file is swallowed, so the file can still be absent afterwards, and later reads and
        /// writes then return false.
        /// </summary>
        public MyJournalXML(string filePath, string[] tabTitle)
        {
            this.filePath = filePath;
            string thumbnailPath = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(thumbnailPath))
            {
                Directory.CreateDirectory(thumbnailPath);
            }
            // The thumbnail folder sits beside the XML file, so C:\Data\journal.xml gives
            // C:\Data\MyJournalThumbnail.
            thumbnailPath += @"\MyJournalThumbnail";
            if (!Directory.Exists(thumbnailPath))
            {
                Directory.CreateDirectory(thumbnailPath);
            }

            if (!File.Exists(filePath)) //Create a New Xml File if there is no exist one
            {
                try
                {
                    Create(tabTitle);
                }
                catch { }
            }
        }

        #region Static Method, Share with MJ
        /// <summary>
        /// Seeds a file with one journal per entry of tabTitle, each given a new Guid string as its
        /// ID, and marks only the first as last viewed. An empty array yields a root with no
        /// journals. Exceptions are swallowed, so a null tabTitle or an unwritable path leaves
        /// whatever was saved so far.
        /// </summary>
        public static void Create(string file, string[] tabTitle)
        {
            try
            {
                if (!Directory.Exists(file))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                }
                var myXmlDom = new XmlDocument();
                myXmlDom.AppendChild(myXmlDom.CreateXmlDeclaration("1.0", "", ""));

                XmlNode rootNode = myXmlDom.CreateNode(XmlNodeType.Element, "MyJournals", "");
                myXmlDom.AppendChild(rootNode);
                // The bare root must be saved before WriteAll, because _WriteAll loads the
                // existing file and returns false when it cannot.
                myXmlDom.Save(file);

                List<JournalData> list = new List<JournalData>();
                for (int i = 0; i < tabTitle.Length; i++)
                {
                    JournalData journalData = new JournalData();
                    journalData.id = Guid.NewGuid().ToString();
                    journalData.NameProperty = tabTitle[i];
                    if (i == 0)
                    {
                        journalData.lastViewed = true;
                    }
                    list.Add(journalData);
                }
                WriteAll(list, file);
            }
            catch
            {
            }
        }

        private void Create(string[] tabTitle)
        {
            Create(filePath, tabTitle);
        }

        public bool WriteAll(List<JournalData> journalList)
        {
            return _WriteAll(journalList, filePath);
        }

        public static bool WriteAll(List<JournalData> journalList, string file)
        {
            return _WriteAll(journalList, file);
        }

        /// <summary>
        /// Replaces the whole document content with the given journals and saves. Returns false for
        /// a null list, a file that cannot be loaded or a failed save, and true otherwise.
        /// RemoveAll on the root drops its attributes as well as its children.
        /// </summary>
        public static bool _WriteAll(List<JournalData> journalList, string file)
        {
            if (journalList == null)
            {
                return false;
            }

            XmlDocument myXmlDom = new XmlDocument();
            // Clearing the resolver stops Load from fetching any external DTD or entity the file
            // refers to.
            myXmlDom.XmlResolver = null;
            try
            {
                myXmlDom.Load(file);
                myXmlDom.DocumentElement.RemoveAll();
            }
            catch (Exception)
            {
                return false;
            }

            foreach (JournalData jData in journalList)
            {
                XmlElement journalElement;
                XmlAttribute tmpAttribute;
                //write Journal info
                journalElement = myXmlDom.CreateElement("Journal");
                tmpAttribute = myXmlDom.CreateAttribute("ID");
                tmpAttribute.InnerText = jData.id;
                journalElement.SetAttributeNode(tmpAttribute);

                tmpAttribute = myXmlDom.CreateAttribute("LastViewed");
                // bool.ToString writes True or False, which Convert.ToBoolean in _ReadAll parses
                // back.
                tmpAttribute.InnerText = jData.lastViewed.ToString();
                journalElement.SetAttributeNode(tmpAttribute);

                tmpAttribute = myXmlDom.CreateAttribute("Name");
                tmpAttribute.InnerText = jData.NameProperty;
                journalElement.SetAttributeNode(tmpAttribute);

                tmpAttribute = myXmlDom.CreateAttribute("BackgroundImage");
                tmpAttribute.InnerText = jData.backgroundImagePath;
                journalElement.SetAttributeNode(tmpAttribute);

                tmpAttribute = myXmlDom.CreateAttribute("BackgroundColor");
                // BackgroundColor is always written empty, and _ReadAll does not read it.
                tmpAttribute.InnerText = "";
                journalElement.SetAttributeNode(tmpAttribute);

                //write ClipData info
                foreach (ClipData cData in jData.clipList)
                {
                    XmlElement clipElement = myXmlDom.CreateElement("Clip");

                    tmpAttribute = myXmlDom.CreateAttribute("ID");
                    tmpAttribute.InnerText = cData.id.ToString();
                    clipElement.SetAttributeNode(tmpAttribute);

                    tmpAttribute = myXmlDom.CreateAttribute("URL");
                    tmpAttribute.InnerText = cData.url;
                    clipElement.SetAttributeNode(tmpAttribute);

                    tmpAttribute = myXmlDom.CreateAttribute("FirstDisplay");
                    tmpAttribute.InnerText = cData.firstDisplay.ToString();
                    clipElement.SetAttributeNode(tmpAttribute);

                    tmpAttribute = myXmlDom.CreateAttribute("ScaleRatio");
                    tmpAttribute.InnerText = cData.scaleRatio.ToString();
                    clipElement.SetAttributeNode(tmpAttribute);

                    // Browser attribute
                    XmlElement tmpElement;
                    tmpElement = myXmlDom.CreateElement("BrowserControl");
                    tmpElement.SetAttribute("Left", cData.browserControlLeft.ToString());
                    tmpElement.SetAttribute("Top", cData.browserControlTop.ToString());
                    tmpElement.SetAttribute("Width", cData.browserContorlWidth.ToString());
                    tmpElement.SetAttribute("Height", cData.browserControlHeight.ToString());
                    tmpElement.SetAttribute("ScrollLeft", cData.scrollLeft.ToString());
                    tmpElement.SetAttribute("ScrollTop", cData.scrollTop.ToString());
                    tmpElement.SetAttribute("ZoomLevel", cData.zoomLevel.ToString());
                    // A null title is stored as an empty attribute, so it reads back as an empty
                    // string rather than null.
                    tmpElement.SetAttribute("Title", cData.TitleProperty ?? string.Empty);
                    clipElement.AppendChild(tmpElement);

                    // Window attribute
                    tmpElement = myXmlDom.CreateElement("Window");
                    // The Window element stores windowLeftToControl and windowTopToControl under
                    // the plain names Left and Top.
                    tmpElement.SetAttribute("Left", cData.windowLeftToControl.ToString());
                    tmpElement.SetAttribute("Top", cData.windowTopToControl.ToString());
                    tmpElement.SetAttribute("Width", cData.windowWidth.ToString());
                    tmpElement.SetAttribute("Height", cData.windowHeight.ToString());
                    clipElement.AppendChild(tmpElement);

                    journalElement.AppendChild(clipElement);
                }

                myXmlDom.DocumentElement.AppendChild(journalElement);
            }

            try
            {
                myXmlDom.Save(file);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Appends every journal that parses to journalList, and to journalDictionary keyed by its
        /// ID, keeping any entries already in both. Returns false for a null argument or a file
        /// that will not load, and true once the loop finishes. A journal is skipped whole when any
        /// of its attributes or clips fails to convert, so one bad clip drops its journal.
        /// </summary>
        private static bool _ReadAll(List<JournalData> journalList, Dictionary<string, JournalData> journalDictionary, string file)
        {
            if (journalList == null ||
                journalDictionary == null)
            {
                return false;
            }

            XmlDocument myXmlDom = new XmlDocument();
            myXmlDom.XmlResolver = null;

            try
            {
                myXmlDom.Load(file);
            }
            catch (Exception)
            {
                return false;
            }

            XmlElement journalElement;
            XmlElement clipElement;

            foreach (XmlElement store in myXmlDom.DocumentElement.ChildNodes)
            {
                journalElement = store;

                try
                {
                    //load Journal attribute            
                    JournalData journal = new JournalData();

                    // GetAttribute returns an empty string for a missing LastViewed, and
                    // Convert.ToBoolean throws on it, which skips this journal.
                    journal.lastViewed = Convert.ToBoolean(journalElement.GetAttribute("LastViewed"));
                    journal.id = Convert.ToString(journalElement.GetAttribute("ID"));
                    journal.NameProperty = Convert.ToString(journalElement.GetAttribute("Name"));
                    // The brush is not stored in the file, so it always starts null after a read.
                    journal.backgroundBrush = null;
                    journal.backgroundImagePath = Convert.ToString(journalElement.GetAttribute("BackgroundImage"));

                    //load ClipData attribute
                    List<ClipData> clipList = new List<ClipData>();
                    foreach (XmlElement selClipElement in journalElement.ChildNodes)
                    {
                        clipElement = selClipElement;
                        ClipData data = new ClipData();

                        // Restores the saved Guid over the one the ClipData constructor generated,
                        // so IDs stay stable across save and load.
                        data.id = new Guid(Convert.ToString(clipElement.GetAttribute("ID")));
                        data.url = Convert.ToString(clipElement.GetAttribute("URL"));
                        data.firstDisplay = Convert.ToBoolean(clipElement.GetAttribute("FirstDisplay"));
                        data.firstDisplay = Convert.ToBoolean(clipElement.GetAttribute("FirstDisplay"));
                        data.scaleRatio = Convert.ToDouble(clipElement.GetAttribute("ScaleRatio"));

                        // Browser attribute
                        XmlElement tmpElement;
                        // Takes the first BrowserControl descendant. If there is none, the null
                        // result makes the next line throw and the journal is skipped.
                        tmpElement = (XmlElement)clipElement.GetElementsByTagName("BrowserControl")[0];
                        data.browserControlLeft = Convert.ToInt32(tmpElement.GetAttribute("Left"));
                        data.browserControlTop = Convert.ToInt32(tmpElement.GetAttribute("Top"));
                        data.browserContorlWidth = Convert.ToInt32(tmpElement.GetAttribute("Width"));
                        data.browserControlHeight = Convert.ToInt32(tmpElement.GetAttribute("Height"));
                        data.scrollLeft = Convert.ToInt32(tmpElement.GetAttribute("ScrollLeft"));
                        data.scrollTop = Convert.ToInt32(tmpElement.GetAttribute("ScrollTop"));
                        data.zoomLevel = Convert.ToInt32(tmpElement.GetAttribute("ZoomLevel"));
                        data.TitleProperty = Convert.ToString(tmpElement.GetAttribute("Title"));

                        // Window attribute
                        tmpElement = (XmlElement)clipElement.GetElementsByTagName("Window")[0];
                        data.windowLeftToControl = Convert.ToInt32(tmpElement.GetAttribute("Left"));
                        data.windowTopToControl = Convert.ToInt32(tmpElement.GetAttribute("Top"));
                        data.windowWidth = Convert.ToInt32(tmpElement.GetAttribute("Width"));
                        data.windowHeight = Convert.ToInt32(tmpElement.GetAttribute("Height"));
                        clipList.Add(data);
                    }

                    journal.clipList = clipList;

                    journalList.Add(journal);
                    journalDictionary.Add(journal.id, journal);
                }
                catch (Exception)
                {
                }
            }
            return true;
        }

        public bool ReadAll(List<JournalData> journalList, Dictionary<string, JournalData> journalDictionary)
        {
            return _ReadAll(journalList, journalDictionary, filePath);
        }

        public static bool ReadAll(List<JournalData> journalList, Dictionary<string, JournalData> journalDictionary, string file)
        {
            return _ReadAll(journalList, journalDictionary, file);
        }
        #endregion
    }
}
