/*
 * A WPF control that shows recently visited pages as thumbnails in a ListBox3D_H slider and keeps
 * two per-user XML files in APPDATA: a short recent list that feeds the slider and a longer
 * per-URL list kept in the static m_HistoryInfoXMLForBrowserList. At construction the recent file
 * is read and filtered, and a dispatcher timer adds one thumbnail per tick. Each new snapshot goes
 * through AddHistoryItem, which updates the long list, rebuilds the slider newest first, writes
 * the recent file and reads it back. Every read and write of either file waits on a named mutex,
 * one per file. A press and release on a thumbnail at the same point raises the static
 * LaunchWebBrowser event with that page's URL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using PrireTro;
using System.Windows.Threading;
using ListBoxControl3D;
using System.Threading;
using System.Xml;
using DraggableListGadgetControl.Properties;

namespace DraggableListGadgetControl
{
    public partial class MyHistoryDraggableListControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Rotating counter that SetHistoryOrder moves once the recent list is full; it is written
        /// to and restored from the recent file's COUNT element, and being static it is shared by
        /// every instance.
        /// </summary>
        static private int HistoryItemCount = 0;
				/// <summary>
				/// URLs of the long history, kept index for index with
				/// m_HistoryInfoXMLForBrowserList so that Contains can check for duplicate URLs.
				/// </summary>
				static private List<string> m_HistoryXMLForBrowserList = new List<string>();
        static public List<CWebBrowserTag> m_HistoryInfoXMLForBrowserList = new List<CWebBrowserTag>();
        /// <summary>
        /// Both paths are static and are stripped of any file:\ prefix before each use, so
        /// FileStream gets a plain path.
        /// </summary>
        static private string sWebHistoryXMLFilePath = WM_WINDOWNAME.APPDATA + "AlririoBrowserHistory.xml";
				static private string sWebHistoryXMLForBrowserFilePath = WM_WINDOWNAME.APPDATA + "HistoryXMLForBrowser.xml";
				public delegate void LaunchWebBrowserDelegate(string _WebURL);
				public delegate void SetScrollBarPositionDelegate(double ScrollBarPosition, Int32 FavoriteOrHistory);
				public delegate void SetFadeOutLeftAndRightDelegate(bool SetFadeOutLeftAndRight, Int32 FavoriteOrHistory);
				/// <summary>
				/// The events use explicit add and remove accessors, which store handlers in these
				/// private delegates; that lets target and SetFadeOutLeftAndRights invoke them from
				/// inside the class.
				/// </summary>
				private SetScrollBarPositionDelegate m_SetScrollBarPositionHandler;
				public event SetScrollBarPositionDelegate SetScrollBarPosition
				{
					add
					{
						m_SetScrollBarPositionHandler += value;
					}
					remove
					{
						m_SetScrollBarPositionHandler -= value;
					}
				}
				private SetFadeOutLeftAndRightDelegate m_SetFadeOutLeftAndRightHandler;
				public event SetFadeOutLeftAndRightDelegate SetFadeOutLeftAndRight
				{
					add
					{
						m_SetFadeOutLeftAndRightHandler += value;
					}
					remove
					{
						m_SetFadeOutLeftAndRightHandler -= value;
					}
				}
				[CLSCompliant(false)]
				public ListBox3D_H pictureSlider;
				/// <summary>
				/// Created only once, by AddHistoryRecordInXML, and only when the first load finds
				/// entries to show.
				/// </summary>
				public DispatcherTimer AddHistoryRecordInXMLTimer;
				private List<CWebBrowserTag> m_HistoryList = new List<CWebBrowserTag>();
				private List<CWebBrowserTag> m_HistoryListTmp = new List<CWebBrowserTag>();
				/// <summary>
				/// Index of the next m_HistoryList entry the timer will add to the slider.
				/// </summary>
				private int m_HistoryCoverCount;
				/// <summary>
				/// Every gadget now on the slider; it is cleared together with the slider, so the
				/// mouse-up reset reaches only live gadgets.
				/// </summary>
				public List<HistoryGadget> m_HistoryGadgetTmp = new List<HistoryGadget>();
				/// <summary>
				/// Set only by the sized constructor and copied to each gadget's
				/// bResetTitleLocation when the gadget is created.
				/// </summary>
				private bool bNeedSetTitleLocation;
				/// <summary>
				/// Above this many items the fade-out edges are shown and GetpictureSliderCount
				/// returns true.
				/// </summary>
				public Int32 iMaxItemCount = 8;

				public static event LaunchWebBrowserDelegate LaunchWebBrowser;
				public static Mutex mWebHistoryXMLMutex;
				public static Mutex mWebHistoryXMLForBrowserMutex;
				public MyHistoryDraggableListControl()
        {
					InitializeComponent();
          // The recent file is read before pictureSlider exists, which works because the timer
          // started here ticks on the dispatcher only after the constructor has returned.
          AddHistoryRecordInXML();
					m_HistoryInfoXMLForBrowserList = ReadHistoryInXMLForBrowser();

          // The two constructors differ in the first ListBox3D_H argument; this one also paints
          // the slider and the control with the same opaque color.
          pictureSlider = new ListBox3D_H(true, 4);
					this.gridLayout.Children.Add(pictureSlider);
          this.pictureSlider.Background = new SolidColorBrush(Color.FromArgb(255, 174, 167, 141));
					// Slider scroll offsets are forwarded to SetScrollBarPosition through target.
					this.pictureSlider.ScrollOffSetEvent += this.target;
					MouseLeftButtonUp += MyHistoryDraggableListControl_MouseLeftButtonUp;
					this.Background = new SolidColorBrush(Color.FromArgb(255, 174, 167, 141));
        }

				/// <summary>
				/// Sizes the control and its grid to UISize and turns on the slider's scroll bar.
				/// </summary>
				public MyHistoryDraggableListControl(Size UISize)
        {
					bNeedSetTitleLocation = true;
					InitializeComponent();
					AddHistoryRecordInXML();
					m_HistoryInfoXMLForBrowserList = ReadHistoryInXMLForBrowser();
					pictureSlider = new ListBox3D_H(false, 4);
					this.gridLayout.Width = this.Width = UISize.Width;
					this.gridLayout.Height = this.Height = UISize.Height;
					this.gridLayout.Children.Add(pictureSlider);
					this.pictureSlider.ScrollOffSetEvent += this.target;
					MouseLeftButtonUp += MyHistoryDraggableListControl_MouseLeftButtonUp;
					this.pictureSlider.bCanShowScrollBar = true;
					this.pictureSlider.DisableScrollBar = false;
        }

				/// <summary>
				/// A release anywhere on the control clears each gadget's pressed flag, so a press
				/// that ends off a thumbnail cannot launch it later.
				/// </summary>
				private void MyHistoryDraggableListControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
				{
					foreach (HistoryGadget item in m_HistoryGadgetTmp)
					{
						item.IsMyWebImageMouseDown = false;
					}
				}

				#region ---Set FadeOut and ScrollBar position---
				/// <summary>
				/// Passes the slider's offset rate on, always with 1 as the FavoriteOrHistory
				/// value.
				/// </summary>
				void target(double offsetRate)
				{
					if (m_SetScrollBarPositionHandler != null)
					{
						m_SetScrollBarPositionHandler(offsetRate, 1);
					}
				}

				/// <summary>
				/// Asks listeners to show the fade-out edges only when the slider holds more items
				/// than iMaxItemCount, e.g. 9 items against 8 gives true and 8 gives false.
				/// </summary>
				void SetFadeOutLeftAndRights()
				{
					if (this.pictureSlider.Count > iMaxItemCount)
					{
						if (m_SetFadeOutLeftAndRightHandler != null)
						{
							m_SetFadeOutLeftAndRightHandler(true, 1);
						}
					}
					else
					{
						if (m_SetFadeOutLeftAndRightHandler != null)
						{
							m_SetFadeOutLeftAndRightHandler(false, 1);
						}
					}
				}
				#endregion


				#region ---Background Add History Item into XML---
        /// <summary>
        ///  Add Draggable Items
        /// </summary>
        private void AddHistoryRecordInXML()
        {
					// Keeps only entries whose thumbnail file exists and whose URL is non-empty
					// and contains neither about:tabs nor about:blank, matched case-insensitively.
					m_HistoryListTmp = ReadHistoryInXML();
					for (int i = 0; i < m_HistoryListTmp.Count; i++)
					{
						if (!File.Exists(m_HistoryListTmp[i].sImageURL))
						{
							continue;
						}
						if (m_HistoryListTmp[i] == null)
						{
							continue;
						}
						if (string.IsNullOrEmpty(m_HistoryListTmp[i]._URL))
						{
							continue;
						}
						if (m_HistoryListTmp[i]._URL.ToLower().Contains("about:tabs"))
						{
							continue;
						}
						if (m_HistoryListTmp[i]._URL.ToLower().Contains("about:blank"))
						{
							continue;
						}
						m_HistoryList.Add(m_HistoryListTmp[i]);
					}

					// With nothing to show no timer is made, so the fade-out state is not sent on
					// this path.
					if (AddHistoryRecordInXMLTimer == null)
					{
						if (m_HistoryList.Count == 0)
						{
							return;
						}
						AddHistoryRecordInXMLTimer = new DispatcherTimer();
						AddHistoryRecordInXMLTimer.Tick += new EventHandler(AddHistoryRecordInXMLTimer_Tick);
						// A 1 ms interval adds one thumbnail per dispatcher tick, so images are
						// decoded one at a time with the UI thread free between them.
						AddHistoryRecordInXMLTimer.Interval = new TimeSpan(0, 0, 0, 0, 1);
						AddHistoryRecordInXMLTimer.Start();
					}
        }

				/// <summary>
				///  Add History Item by Timer
				/// </summary>
				/// <param name="sender"></param>
				/// <param name="e"></param>
				void AddHistoryRecordInXMLTimer_Tick(object sender, EventArgs e)
				{
					// No work is done while there is no running Application, as during shutdown.
					if (Application.Current == null)
					{
						return;
					}
					ImageBrush imgBrush = GetImageBrushFromURI(m_HistoryList[m_HistoryCoverCount].sImageURL);
					AddHistoryImageIntoDL(m_HistoryList[m_HistoryCoverCount], imgBrush);
					m_HistoryCoverCount++;

					// After the last entry the fade-out state is sent once and the timer stops;
					// with 3 entries this happens on the third tick, when the index reaches 3.
					if (m_HistoryCoverCount == m_HistoryList.Count)
					{
						SetFadeOutLeftAndRights();
						AddHistoryRecordInXMLTimer.Stop();
					}
				}
				#endregion


				#region ---Add History Item into XML---
				/// <summary>
				///  Add History Item info into XML
				/// </summary>
				/// <param name="_SnapshotInfo"></param>
				public void AddHistoryItem(ref CWebBrowserTag _SnapshotInfo)
				{
					// A snapshot whose thumbnail file is missing or whose URL contains about:tabs
					// or about:blank is ignored; an empty URL passes these checks.
					if (!File.Exists(_SnapshotInfo.sImageURL))
					{
						return;
					}
					if (!string.IsNullOrEmpty(_SnapshotInfo._URL))
					{
						if (_SnapshotInfo._URL.ToLower().Contains("about:tabs"))
						{
							return;
						}
						if (_SnapshotInfo._URL.ToLower().Contains("about:blank"))
						{
							return;
						}
					}
					// The long per-URL list is updated first, independently of the slider.
					SetHistoryXMLForBrowser(_SnapshotInfo);
					// Slider and gadget list are emptied because SetHistoryOrder re-adds every
					// entry in the new order.
					this.pictureSlider.Clear();
					m_HistoryGadgetTmp.Clear();
          SetHistoryOrder(_SnapshotInfo);
          // Writes the reordered list, including the current HistoryItemCount, to the recent file.
          RecordHistoryInXML(m_HistoryList);
					m_HistoryList.Clear();
					m_HistoryListTmp.Clear();
					// Reads the file just written back into m_HistoryList with the same filter as
					// the first load, so the memory list matches the file.
					m_HistoryListTmp = ReadHistoryInXML();
					for (int i = 0; i < m_HistoryListTmp.Count; i++)
					{
						if (!File.Exists(m_HistoryListTmp[i].sImageURL))
						{
							continue;
						}
						if (m_HistoryListTmp[i] == null)
						{
							continue;
						}
						if (string.IsNullOrEmpty(m_HistoryListTmp[i]._URL))
						{
							continue;
						}
						if (m_HistoryListTmp[i]._URL.ToLower().Contains("about:tabs"))
						{
							continue;
						}
						if (m_HistoryListTmp[i]._URL.ToLower().Contains("about:blank"))
						{
							continue;
						}
						m_HistoryList.Add(m_HistoryListTmp[i]);
					}
				}

				/// <summary>
				/// Only a URL not yet in the long list is appended; a revisited URL keeps its
				/// earlier place and entry.
				/// </summary>
				private void SetHistoryXMLForBrowser(CWebBrowserTag _SnapshotInfo)
				{
					if (!m_HistoryXMLForBrowserList.Contains(_SnapshotInfo._URL))
					{
						m_HistoryXMLForBrowserList.Add(_SnapshotInfo._URL);
						m_HistoryInfoXMLForBrowserList.Add(_SnapshotInfo);
						// Past 1000 entries the oldest, at index 0, is removed from both parallel
						// lists, e.g. adding the 1001st leaves 1000.
						if (m_HistoryInfoXMLForBrowserList.Count > 1000)
						{
							m_HistoryXMLForBrowserList.RemoveAt(0);
							m_HistoryInfoXMLForBrowserList.RemoveAt(0);
						}
						// After the file is rewritten both lists are emptied and reloaded from it,
						// so memory reflects the filtered file contents.
						RecordHistoryInXMLForBrowser();
						m_HistoryXMLForBrowserList.Clear();
						m_HistoryInfoXMLForBrowserList.Clear();
						m_HistoryInfoXMLForBrowserList = ReadHistoryInXMLForBrowser();
					}
				}

        /// <summary>
        /// Puts the snapshot at the front of m_HistoryList, caps the list at 20 and adds a gadget
        /// for each entry in that order.
        /// </summary>
        private void SetHistoryOrder(CWebBrowserTag _SnapshotInfo)
        {
          for (int i = 0; i < m_HistoryList.Count; i++)
          {
            // Title equality, not URL, decides which old entries the new snapshot replaces.
            if (m_HistoryList[i].sWebTitle.Equals(_SnapshotInfo.sWebTitle))
            {
              m_HistoryList.RemoveAt(i);
            }
          }
          ImageBrush imgBrush = GetImageBrushFromURI(_SnapshotInfo.sImageURL);
          // Under 20 entries the list grows: 19 entries plus the new one gives 20, and the counter
          // returns to 0.
          if (m_HistoryList.Count < 20)
          {
            m_HistoryList.Insert(0, _SnapshotInfo); 
            for (int i = 0; i < m_HistoryList.Count; i++)
            {
              imgBrush = GetImageBrushFromURI(m_HistoryList[i].sImageURL);
              AddHistoryImageIntoDL(m_HistoryList[i], imgBrush);
            }
            HistoryItemCount = 0;
          }
          else
          {
            // In the full case the counter wraps 20 to 0 before the increment below, so it runs 1
            // to 20: at 20 it goes to 0 and then to 1.
            if (HistoryItemCount == 20)
            {
              HistoryItemCount = 0;
            }
            // Removing the last entry before inserting at the front keeps a full list's length
            // unchanged, dropping the oldest.
            m_HistoryList.RemoveAt(m_HistoryList.Count-1);
            m_HistoryList.Insert(0, _SnapshotInfo);
            for (int i = 0; i < m_HistoryList.Count; i++)
            {
              imgBrush = GetImageBrushFromURI(m_HistoryList[i].sImageURL);
              AddHistoryImageIntoDL(m_HistoryList[i], imgBrush);
            }
            HistoryItemCount++;
          }
					SetFadeOutLeftAndRights();
        }

        /// <summary>
        /// Gadgets are appended at the end (index Count), so the slider order follows m_HistoryList,
        /// newest first. They are also kept in m_HistoryGadgetTmp for the mouse-up reset.
        /// </summary>
        private void AddHistoryImageIntoDL(CWebBrowserTag _SnapshotInfo, ImageBrush imageBrush)
        {
          HistoryGadget MyHistoryGadget = new HistoryGadget(_SnapshotInfo._TabID, _SnapshotInfo.sWebTitle, _SnapshotInfo.sImageURL, _SnapshotInfo._URL);
					MyHistoryGadget.bResetTitleLocation = this.bNeedSetTitleLocation;
					m_HistoryGadgetTmp.Add(MyHistoryGadget);
          MyHistoryGadget.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(m_MyHistoryGadget_PreviewMouseLeftButtonDown);
          MyHistoryGadget.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(m_MyHistoryGadget_PreviewMouseLeftButtonUp);
          MyHistoryGadget.MouseMove += new MouseEventHandler(m_MyHistoryGadget_MouseMove);
          pictureSlider.add_at(pictureSlider.Count, MyHistoryGadget);
        }

				private Point m_pMouseStartPoint = new Point();
				/// <summary>
				/// The press point is stored relative to the control so that the release handler
				/// can tell a click from a drag.
				/// </summary>
				void m_MyHistoryGadget_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
				{
					m_pMouseStartPoint = e.GetPosition(this);
				}

        void m_MyHistoryGadget_MouseMove(object sender, MouseEventArgs e)
        {
        }

				/// <summary>
				/// Launches only when the release point equals the press point exactly, so any
				/// movement counts as a drag, and only when the gadget reports it was pressed.
				/// </summary>
				void m_MyHistoryGadget_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
				{
					HistoryGadget MyHistoryGadget = sender as HistoryGadget;
					if (m_pMouseStartPoint == e.GetPosition(this))
					{
						if (MyHistoryGadget.IsMyWebImageMouseDown)
						{
							if (LaunchWebBrowser != null)
							{
								LaunchWebBrowser(MyHistoryGadget.m_HistoryURL);
								// The flag is cleared after a launch so the same press cannot
								// launch twice.
								MyHistoryGadget.IsMyWebImageMouseDown = false;
							}
						}
					}
				}

        private void CheckUpAndBottomLayer()
        {
        }

        /// <summary>
        ///  Record History into XML
        /// </summary>
        /// <param name="m_HistoryList"></param>
        private static void RecordHistoryInXML(List<CWebBrowserTag> m_HistoryList)
        {
					bool Created;
					// This mutex name is the same as in ReadHistoryInXML, so reads and writes of
					// the recent file are serialized across processes. The "Global\" prefix makes
					// it visible across sessions, and the user name keeps each user's lock
					// separate.
					mWebHistoryXMLMutex = new Mutex(false, @"Global\" + System.Environment.UserName + " AlririoWebBrowserXML", out Created);
					// Blocks until no other thread or process holds the recent-file lock; every
					// path below releases it.
					mWebHistoryXMLMutex.WaitOne();

					XmlTextWriter textWritter = null;
					FileStream fs;
					try
					{
						sWebHistoryXMLFilePath = sWebHistoryXMLFilePath.Replace(@"file:\", "");
						// FileMode.Create truncates an existing file, so the file always holds the
						// complete list written here.
						fs = new FileStream(sWebHistoryXMLFilePath, FileMode.Create);
						System.Text.Encoding encoding = null;
						// With a null encoding XmlTextWriter writes UTF-8 and leaves the encoding
						// attribute out of the declaration.
						textWritter = new XmlTextWriter(fs, encoding);
						textWritter.Formatting = Formatting.Indented;
						textWritter.WriteStartDocument();
						textWritter.WriteComment("Web Browser History List");
						textWritter.WriteStartElement("WebBrowserHistory_List");
						foreach (CWebBrowserTag MyBrowserFavoritePage in m_HistoryList)
						{
							textWritter.WriteStartElement("WebBrowser_History");
							textWritter.WriteStartElement("WEBURL ");
							textWritter.WriteAttributeString("weburl", MyBrowserFavoritePage._URL);
							textWritter.WriteEndElement();
							textWritter.WriteStartElement("IMAGEURL ");
							textWritter.WriteAttributeString("imageurl", MyBrowserFavoritePage.sImageURL);
							textWritter.WriteEndElement();
							textWritter.WriteStartElement("TITLE ");
							textWritter.WriteAttributeString("title", MyBrowserFavoritePage.sWebTitle);
							textWritter.WriteEndElement();
							textWritter.WriteEndElement();
						}
						// After the entries, a count element stores HistoryItemCount so
						// ReadHistoryInXML can restore it.
						textWritter.WriteStartElement("WebBrowser_HistoryCount");
						textWritter.WriteStartElement("COUNT ");
						textWritter.WriteAttributeString("count", HistoryItemCount.ToString());
						textWritter.WriteEndElement();
						textWritter.WriteEndElement();
						textWritter.WriteEndDocument();
						textWritter.Flush();
						textWritter.Close();
						fs.Close();
					}
					catch (Exception ex)
					{
						// On a write failure the lock is released and the method returns without
						// raising the error.
						mWebHistoryXMLMutex.ReleaseMutex();
						return;
					}
					mWebHistoryXMLMutex.ReleaseMutex();
				}

				/// <summary>
				///  Read History in XML
				/// </summary>
				/// <returns></returns>
				private static List<CWebBrowserTag> ReadHistoryInXML()
				{
					bool Created;
					mWebHistoryXMLMutex = new Mutex(false, @"Global\" + System.Environment.UserName + " AlririoWebBrowserXML", out Created);
					mWebHistoryXMLMutex.WaitOne();
					List<CWebBrowserTag> MyBrowserPageList = new List<CWebBrowserTag>();			
					sWebHistoryXMLFilePath = sWebHistoryXMLFilePath.Replace(@"file:\", "");
					// Opening with OpenOrCreate and closing at once makes sure the file exists
					// before XmlTextReader opens it.
					FileStream tmp = new FileStream(sWebHistoryXMLFilePath, FileMode.OpenOrCreate);
					tmp.Close();
					XmlTextReader textReader = null;
					try
					{
						sWebHistoryXMLFilePath = sWebHistoryXMLFilePath.Replace(@"file:\", "");
						textReader = new XmlTextReader(sWebHistoryXMLFilePath);
						// A null resolver keeps the reader from fetching any external resource
						// named in the file.
						textReader.XmlResolver = null;
						// On an empty or malformed file this throws into the catch below, and the
						// entries read so far, possibly none, are returned.
						textReader.MoveToContent();
						while (true)
						{
							switch (textReader.NodeType)
							{
								case XmlNodeType.Element:
									{
										if (textReader.Name.Equals("WebBrowser_History"))
										{
											// ReadData consumes the entry up to its end tag, and
											// the Read call below then moves past it.
											MyBrowserPageList.Add(ReadData(ref textReader));
										}
										else if (textReader.Name.Equals("WebBrowser_HistoryCount"))
										{
											// The stored counter replaces the static
											// HistoryItemCount for every instance.
											HistoryItemCount = ReadHistoryCountData(ref textReader);
										}
										break;
									}
								default:
									break;
							}
							if (textReader.Read() == false)
							{
								break;
							}
						}
					}
					catch (Exception ex)
					{
					}
					textReader.Close();
					mWebHistoryXMLMutex.ReleaseMutex();
					return MyBrowserPageList;
				}

        private static int ReadHistoryCountData(ref XmlTextReader textReader)
        {
          // Stays 0 when no COUNT element with attributes is found; a non-numeric value makes
          // int.Parse throw, which ends the caller's read in its catch.
          int Count = 0;
          textReader.MoveToContent();
          while (textReader.Read())
          {
            if (textReader.NodeType == XmlNodeType.Element)
            {
              if (textReader.Name.Equals("COUNT"))
              {
                if (textReader.HasAttributes)
                {
                  Count = int.Parse(textReader.GetAttribute("count"));
                }
              }
            }
            if (textReader.NodeType == XmlNodeType.EndElement)
            {
              if (textReader.Name.Equals("WebBrowser_HistoryCount"))
              {
                break;
              }
            }
          }
          return Count;
        } 
 
        /// <summary>
        /// Read Data from XML
        /// </summary>
        /// <param name="textReader"></param>
        /// <returns></returns>
				private static CWebBrowserTag ReadData(ref XmlTextReader textReader)
        {
					// Fields whose child element or attribute is absent keep the values a new
					// CWebBrowserTag starts with.
					CWebBrowserTag MyPageInformation = new CWebBrowserTag();
          textReader.MoveToContent();
          while (textReader.Read())
          {
            if (textReader.NodeType == XmlNodeType.Element)
            {
              // Children may come in any order and unknown ones are skipped; reading stops at the
              // WebBrowser_History end tag.
              if (textReader.Name.Equals("WEBURL"))
              {
                if (textReader.HasAttributes)
                {
						MyPageInformation._URL = textReader.GetAttribute("weburl");
                }
              }
              else if (textReader.Name.Equals("IMAGEURL"))
              {
                if (textReader.HasAttributes)
                {
							MyPageInformation.sImageURL = textReader.GetAttribute("imageurl");
                }
              }
              else if (textReader.Name.Equals("TITLE"))
              {
                if (textReader.HasAttributes)
                {
							MyPageInformation.sWebTitle = textReader.GetAttribute("title");
                }
              }
            }
            if (textReader.NodeType == XmlNodeType.EndElement)
            {
              if (textReader.Name.Equals("WebBrowser_History"))
              {
                break;
              }
            }
          }
					return MyPageInformation;
        }

				#endregion

				#region ---Record History in XML For Browser---
				/// <summary>
				/// Rows are taken by index from m_HistoryInfoXMLForBrowserList up to its own count.
				/// </summary>
				private void RecordHistoryInXMLForBrowser()
				{
					bool Created;
					// The long list has its own mutex name, separate from the recent file's, so
					// the two files are locked independently.
					mWebHistoryXMLForBrowserMutex = new Mutex(false, @"Global\" + System.Environment.UserName + " HistoryXMLForBrowser", out Created);
					mWebHistoryXMLForBrowserMutex.WaitOne();

					XmlTextWriter textWritter = null;
					FileStream fs;
					try
					{
						sWebHistoryXMLForBrowserFilePath = sWebHistoryXMLForBrowserFilePath.Replace(@"file:\", "");
						// The file is truncated and rewritten with every entry of the static list;
						// unlike the recent file it has no count element.
						fs = new FileStream(sWebHistoryXMLForBrowserFilePath, FileMode.Create);
						System.Text.Encoding encoding = null;
						textWritter = new XmlTextWriter(fs, encoding);
						textWritter.Formatting = Formatting.Indented;
						textWritter.WriteStartDocument();
						textWritter.WriteComment("Web Browser History List");
						textWritter.WriteStartElement("WebBrowserHistory_List");
						for (int i = 0; i < m_HistoryInfoXMLForBrowserList.Count; i++)
						{
							textWritter.WriteStartElement("WebBrowser_History");
							textWritter.WriteStartElement("WEBURL ");
							textWritter.WriteAttributeString("weburl", m_HistoryInfoXMLForBrowserList[i]._URL);
							textWritter.WriteEndElement();
							textWritter.WriteStartElement("IMAGEURL ");
							textWritter.WriteAttributeString("imageurl", m_HistoryInfoXMLForBrowserList[i].sImageURL);
							textWritter.WriteEndElement();
							textWritter.WriteStartElement("TITLE ");
							textWritter.WriteAttributeString("title", m_HistoryInfoXMLForBrowserList[i].sWebTitle);
							textWritter.WriteEndElement();
							textWritter.WriteEndElement();
						}
						textWritter.WriteEndDocument();
						textWritter.Flush();
						textWritter.Close();
						fs.Close();
					}
					catch (Exception ex)
					{
						mWebHistoryXMLForBrowserMutex.ReleaseMutex();
						return;
					}
					try
					{
						// Releasing is wrapped in its own try so a failure there is not raised to
						// the caller.
						mWebHistoryXMLForBrowserMutex.ReleaseMutex();
					}
					catch
					{
					}
				}

				/// <summary>
				/// Reads the long history file, keeping entries with a non-empty URL that contains
				/// neither about:tabs nor about:blank, and rebuilds the URL list alongside.
				/// </summary>
				private static List<CWebBrowserTag> ReadHistoryInXMLForBrowser()
				{
					bool Created;
					mWebHistoryXMLForBrowserMutex = new Mutex(false, @"Global\" + System.Environment.UserName + " HistoryXMLForBrowser", out Created);					
					List<CWebBrowserTag> MyBrowserHistoryList = new List<CWebBrowserTag>();					
					// The URL list is refilled with the entries read here, so it stays in step with the
					// returned list that the callers store in m_HistoryInfoXMLForBrowserList.
					m_HistoryXMLForBrowserList.Clear();
					XmlTextReader textReader = null;
					try
					{
						// The wait sits inside the try, so the reader still gets an empty list if
						// the wait or the file access throws.
						mWebHistoryXMLForBrowserMutex.WaitOne();
						sWebHistoryXMLForBrowserFilePath = sWebHistoryXMLForBrowserFilePath.Replace(@"file:\", "");
						// Creating the file when missing lets the first run read an empty file
						// instead of failing to open one.
						FileStream tmp = new FileStream(sWebHistoryXMLForBrowserFilePath, FileMode.OpenOrCreate);
						tmp.Close();
						textReader = new XmlTextReader(sWebHistoryXMLForBrowserFilePath);
						textReader.XmlResolver = null;
						textReader.MoveToContent();
						while (true)
						{
							switch (textReader.NodeType)
							{
								case XmlNodeType.Element:
									{
										if (textReader.Name.Equals("WebBrowser_History"))
                    {
											CWebBrowserTag Tmp = ReadHistoryInXMLForBrowserData(ref textReader);
											if (Tmp != null)
											{
												if (!String.IsNullOrEmpty(Tmp._URL))
												{
													if (!Tmp._URL.ToLower().Contains("about:tabs") && !Tmp._URL.ToLower().Contains("about:blank"))
													{
														MyBrowserHistoryList.Add(Tmp);
													}
												}
											}
											// An entry the filter drops takes its URL out of the URL list again.
											if (m_HistoryXMLForBrowserList.Count > MyBrowserHistoryList.Count)
											{
												m_HistoryXMLForBrowserList.RemoveAt(m_HistoryXMLForBrowserList.Count - 1);
											}
                    }
										break;
									}
								default:
									break;
							}
							if (textReader.Read() == false)
							{
								break;
							}
						}
					}
					catch (Exception ex)
					{
					}
					if (textReader != null)
					{
						textReader.Close();
					}
					mWebHistoryXMLForBrowserMutex.ReleaseMutex();
					return MyBrowserHistoryList;
				}

				private static CWebBrowserTag ReadHistoryInXMLForBrowserData(ref XmlTextReader textReader)
				{
					CWebBrowserTag MyPageInformation = new CWebBrowserTag();
					string sUrl = "";
					textReader.MoveToContent();
					while (textReader.Read())
					{
						if (textReader.NodeType == XmlNodeType.Element)
						{
							if (textReader.Name.Equals("WEBURL"))
							{
								if (textReader.HasAttributes)
								{
									sUrl = textReader.GetAttribute("weburl");
									// The URL is recorded here as soon as it is read, before the
									// caller filters the entry.
									m_HistoryXMLForBrowserList.Add(sUrl);
									MyPageInformation._URL = textReader.GetAttribute("weburl");
								}
							}
							else if (textReader.Name.Equals("IMAGEURL"))
							{
								if (textReader.HasAttributes)
								{
									MyPageInformation.sImageURL = textReader.GetAttribute("imageurl");
								}
							}
							else if (textReader.Name.Equals("TITLE"))
							{
								if (textReader.HasAttributes)
								{
									MyPageInformation.sWebTitle = textReader.GetAttribute("title");
								}
							}
						}
						if (textReader.NodeType == XmlNodeType.EndElement)
						{
							if (textReader.Name.Equals("WebBrowser_History"))
							{
								break;
							}
						}
					}
					return MyPageInformation;
				}
				#endregion


        /// <summary>
        /// Builds a thumbnail brush from a file path or URI; any failure yields a brush over an
        /// empty BitmapImage.
        /// </summary>
        private ImageBrush GetImageBrushFromURI(string sURL)
        {
           try
          {
							BitmapImage bmp = new BitmapImage();
							bmp.BeginInit();
							// Decoding straight to 267 by 177 keeps each thumbnail's memory small,
							// whatever the source size.
							bmp.DecodePixelWidth = 267;
							bmp.DecodePixelHeight = 177;bmp.UriSource = new Uri(sURL, UriKind.RelativeOrAbsolute);
							// OnLoad reads the whole image during EndInit, so the source file is
							// not held open afterwards.
							bmp.CacheOption = BitmapCacheOption.OnLoad;
							bmp.EndInit();
							ImageBrush imgBrush = new ImageBrush(bmp);
							// Freezing the bitmap makes it read-only, so it can be shared without
							// change notifications.
							bmp.Freeze();
              return imgBrush;
          }
          catch
          {					
            return new ImageBrush(new BitmapImage());
          }
        }

        // GetPictureSlider Count
        public bool GetpictureSliderCount()
        {
          // Same test as SetFadeOutLeftAndRights: true only when the slider holds more than
          // iMaxItemCount items.
          if (pictureSlider.Count > iMaxItemCount)
          {
            return true;
          }
          else
          {
            return false;
          }
        }
        // Camera Left and Right
        public void SetCameraLocationLeft()
        {
          // These four methods pass camera and paging requests straight on to the slider.
          pictureSlider.SetCameraLocationLeft();
        }
        public void SetCameraLocationRight()
        {
          pictureSlider.SetCameraLocationRight();
        }
        public void GoLeftPage()
        {
          pictureSlider.GoLeftPage();
        }
        public void GoRightPage()
        {
          pictureSlider.GoRightPage();
        }

				bool m_IsPortrait
				{
					get
					{
						// Orientation comes from the primary screen only, taller than wide meaning
						// portrait.
						return SystemParameters.PrimaryScreenWidth < SystemParameters.PrimaryScreenHeight;
					}
				}

				public bool bChangeToPortrait
				{
					set
					{
						// Any assignment sets the width from the screen's current orientation:
						// 1080 in portrait, 1920 otherwise, with the grid 70 pixels narrower in
						// each case.
						if (m_IsPortrait)
						{
							this.Width = 1080;
							this.gridLayout.Width = 1010;
						}
						else
						{
							this.Width = 1920;
							this.gridLayout.Width = 1850;
						}
					}
				}

    }
}
