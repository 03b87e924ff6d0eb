using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

namespace SharedUtilities
{
    /// <summary>
    /// One journal: its clips and how its tab shows. The tab title binds two-way to NameProperty.
    /// </summary>
    public class JournalData : INotifyPropertyChanged
    {
        public string id;
        public bool lastViewed;
        public string backgroundImagePath;
        public Brush backgroundBrush;
        public List<ClipData> clipList = new List<ClipData>();

        private string nameProperty;

        public JournalData()
        {
        }

        public string NameProperty
        {
            get { return nameProperty; }
            set
            {
                nameProperty = value;
                OnPropertyChanged("NameProperty");
            }
        }

        public void Add(ClipData clip)
        {
            clipList.Add(clip);
        }

        /// <summary>
        /// Removes the clip whose id reads clipId; an unknown id changes nothing.
        /// </summary>
        public void Delete(string clipId)
        {
            clipList.RemoveAll(clip => clip.id.ToString() == clipId);
        }

        public void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
