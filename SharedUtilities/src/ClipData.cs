/*
 * Holds one clip: a browser control's position, size, zoom and scroll, the window placed around
 * it, a URL and a title, plus a fresh Guid that gives each instance its identity and sort order.
 * An instance is built empty and filled field by field, parsed from a delimited string, or built
 * from the positional constructor. MyJournalXML writes and reads these same fields as XML
 * attributes. Setting the title raises PropertyChanged so bound UI can refresh.
 */
using System.Windows;
using System;
using System.ComponentModel;

namespace SharedUtilities
{
    public class ClipData : IComparable<ClipData>
    {
        /// <summary>
        /// Each instance gets a new Guid here. Readers of saved data overwrite it, so the identity
        /// survives a save and reload.
        /// </summary>
        public Guid id = Guid.NewGuid();

        public string url;
        public bool firstDisplay = true;

        public int browserContorlWidth;
        public int browserControlHeight;
        public int browserControlLeft;
        public int browserControlTop;

        public int windowWidth;
        public int windowHeight;
        public int windowLeftToControl;
        public int windowTopToControl;

        public int zoomLevel;
        public int scrollLeft;
        public int scrollTop;

        // OSS-Live 使用的參數
        public double scaleRatio = 1; // update after clip created

        // for One Screen Studio use only
        public Window clipWindow;

        #region - title, clipIndex properties
        private string titleProperty;

        // Create the OnPropertyChanged method to raise the event
        public void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        public ClipData()
        {
        }

        /// <summary>
        /// Expects 13 fields joined by "--;;;;;--" in this order: browser left, top, width and
        /// height; window left, top, width and height; URL; zoom; scroll left; scroll top; and
        /// title. For example, "5--;;;;;--8--;;;;;--..." gives browserControlLeft 5 and
        /// browserControlTop 8. Null or empty input leaves every field at its default.
        /// </summary>
        public ClipData(string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                string[] separator = new string[] { "--;;;;;--" };
                // RemoveEmptyEntries drops empty fields, so an empty URL or title moves the later
                // values forward one index. Fewer than 13 parts throws IndexOutOfRangeException,
                // and a non-numeric part throws FormatException.
                string[] cData = data.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                browserControlLeft = Convert.ToInt32(cData[0]);
                browserControlTop = Convert.ToInt32(cData[1]);
                browserContorlWidth = Convert.ToInt32(cData[2]);
                browserControlHeight = Convert.ToInt32(cData[3]);
                windowLeftToControl = Convert.ToInt32(cData[4]);
                windowTopToControl = Convert.ToInt32(cData[5]);
                windowWidth = Convert.ToInt32(cData[6]);
                windowHeight = Convert.ToInt32(cData[7]);
                url = Convert.ToString(cData[8]);
                zoomLevel = Convert.ToInt32(cData[9]);
                scrollLeft = Convert.ToInt32(cData[10]);
                scrollTop = Convert.ToInt32(cData[11]);
                TitleProperty = Convert.ToString(cData[12]);
            }
        }

        /// <summary>
        /// Leaves TitleProperty null and scaleRatio at 1.
        /// </summary>
        public ClipData(int browserControlLeft, int browserControlTop, int browserContorlWidth, int browserControlHeight, int windowLeftToControl, int windowTopToControl, int windowWidth, int windowHeight, string url, bool firstDisplay, int zoomLevel, int scrollLeft, int scrollTop)
        {
            this.browserControlLeft = browserControlLeft;
            this.browserControlTop = browserControlTop;
            this.browserContorlWidth = browserContorlWidth;
            this.browserControlHeight = browserControlHeight;
            this.windowLeftToControl = windowLeftToControl;
            this.windowTopToControl = windowTopToControl;
            this.windowWidth = windowWidth;
            this.windowHeight = windowHeight;
            this.url = url;
            this.firstDisplay = firstDisplay;
            this.zoomLevel = zoomLevel;
            this.scrollLeft = scrollLeft;
            this.scrollTop = scrollTop;
        }

        #region - title, clipIndex properties

        public string TitleProperty
        {
            get { return titleProperty; }
            set
            {
                titleProperty = value;
                OnPropertyChanged("TitleProperty");
            }
        }

        #endregion

        #region IComparable Members

        /// <summary>
        /// Orders by Guid only, so sorting a list of clips gives an order unrelated to position or
        /// creation time.
        /// </summary>
        public int CompareTo(ClipData other)
        {
            return id.CompareTo(other.id);
        }

        #endregion

        // Declare the PropertyChanged event
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
