using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using DownloadListBox;
using FileDownloader;

namespace DownloadManager
{
    /// <summary>
    /// The list of downloads shown in the download strip: one tile per download on a ListBox3D and
    /// a close button. A new download opens the panel (dlShowPanelHandler: the host puts the close
    /// dialog behind it); closing the panel asks the strip to hide while downloads go on. The close
    /// button aborts what still runs, empties the list and closes the panel.
    /// </summary>
    public class Manager : UserControl
    {
        public delegate void dlHideWindoDelegate();
        public event dlHideWindoDelegate dlHideWindowHandler;

        public delegate void dlShowPanel();
        public event dlShowPanel dlShowPanelHandler;

        /// <summary>
        /// Handle of the window that hosts the list, set by the strip when it shows.
        /// </summary>
        public IntPtr m_Handle = IntPtr.Zero;

        private ListBox3D m_ListBox;
        private TextBlock m_CloseButton;
        private List<DownloadItemView> m_Views = new List<DownloadItemView>();
        private string m_sSaveFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");

        public Manager()
        {
            Grid grid = new Grid();
            grid.Background = Brushes.Black;
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

            m_ListBox = new ListBox3D();
            grid.Children.Add(m_ListBox);

            m_CloseButton = new TextBlock();
            m_CloseButton.Text = "X";
            m_CloseButton.FontSize = 32;
            m_CloseButton.Foreground = Brushes.White;
            m_CloseButton.Margin = new Thickness(20, 0, 20, 0);
            m_CloseButton.VerticalAlignment = VerticalAlignment.Center;
            m_CloseButton.MouseLeftButtonUp += new MouseButtonEventHandler(m_CloseButton_MouseLeftButtonUp);
            Grid.SetColumn(m_CloseButton, 1);
            grid.Children.Add(m_CloseButton);

            this.Content = grid;
        }

        public bool bHasDownloadItem
        {
            get { return m_Views.Count > 0; }
        }

        /// <summary>
        /// A download that the caller feeds through the returned interface.
        /// </summary>
        public IWebBrowserDownloadManager AddOneDownloader()
        {
            DownloadItem item = new DownloadItem("", m_sSaveFolder);
            AddView(item);
            return item;
        }

        /// <summary>
        /// A download of the URL, fetched here.
        /// </summary>
        public IWebBrowserDownloadManager AddOneDownloader(string url)
        {
            DownloadItem item = new DownloadItem(url, m_sSaveFolder);
            AddView(item);
            UrlDownloader.Start(url, item);
            return item;
        }

        public void TestAdd()
        {
            AddOneDownloader();
        }

        public void Resize(int width, int height)
        {
            this.Width = width;
            this.Height = height;
        }

        /// <summary>
        /// Closes the panel: the strip hides, the downloads go on.
        /// </summary>
        public void m_CloseDialog_dlClosePanelHandler()
        {
            if (dlHideWindowHandler != null)
                dlHideWindowHandler();
        }

        private void AddView(DownloadItem item)
        {
            DownloadItemView view = new DownloadItemView(item);
            m_Views.Insert(0, view);
            m_ListBox.add_at(0, view);
            if (dlShowPanelHandler != null)
                dlShowPanelHandler();
        }

        private void m_CloseButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            for (int i = m_Views.Count - 1; i >= 0; i--)
            {
                m_Views[i].Item.OnAborted(true);
                m_ListBox.delete_at(i);
            }
            m_Views.Clear();
            m_CloseDialog_dlClosePanelHandler();
        }
    }

    /// <summary>
    /// One tile of the list: file name, progress and state of a DownloadItem. A tap on a finished
    /// download opens its file.
    /// </summary>
    public class DownloadItemView : Border
    {
        public readonly DownloadItem Item;
        private TextBlock m_Name = new TextBlock();
        private ProgressBar m_Progress = new ProgressBar();
        private TextBlock m_Status = new TextBlock();

        public DownloadItemView(DownloadItem item)
        {
            Item = item;
            this.Width = 300;
            this.Height = 105;
            this.Background = new SolidColorBrush(Color.FromRgb(43, 43, 43));
            this.Padding = new Thickness(10);

            StackPanel panel = new StackPanel();
            m_Name.Foreground = Brushes.White;
            m_Name.FontSize = 18;
            m_Name.TextTrimming = TextTrimming.CharacterEllipsis;
            m_Progress.Height = 12;
            m_Progress.Margin = new Thickness(0, 8, 0, 8);
            m_Status.Foreground = Brushes.LightGray;
            m_Status.FontSize = 14;
            m_Status.TextTrimming = TextTrimming.CharacterEllipsis;
            panel.Children.Add(m_Name);
            panel.Children.Add(m_Progress);
            panel.Children.Add(m_Status);
            this.Child = panel;

            item.StateChanged += new EventHandler(item_StateChanged);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(DownloadItemView_MouseLeftButtonUp);
            Update();
        }

        private void item_StateChanged(object sender, EventArgs e)
        {
            // The callbacks come from the download thread.
            this.Dispatcher.BeginInvoke(new Action(Update));
        }

        private void Update()
        {
            m_Name.Text = Item.GetFileName();
            DOWNLOAD_STATE state = Item.GetState();
            if (state == DOWNLOAD_STATE.COMPLETED)
            {
                m_Progress.IsIndeterminate = false;
                m_Progress.Value = m_Progress.Maximum;
            }
            else if (Item.TotalSize > 0)
            {
                m_Progress.IsIndeterminate = false;
                m_Progress.Value = m_Progress.Maximum * Item.CurrentSize / Item.TotalSize;
            }
            else
            {
                m_Progress.IsIndeterminate = (state == DOWNLOAD_STATE.STARTED || state == DOWNLOAD_STATE.DOWNLOADING);
            }
            m_Status.Text = state.ToString();
        }

        private void DownloadItemView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Item.OnDownloadCompletedConnectTo();
        }
    }
}
