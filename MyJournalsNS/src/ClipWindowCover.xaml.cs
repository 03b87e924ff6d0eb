using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace MyJournalsNS
{
    /// <summary>
    /// The window over a clip window: the clip's title, a frame, the state of its page (the
    /// snapshot, loading, login, offline) and its buttons. In edit mode it moves the clip, zooms it
    /// and deletes it. The clip window follows the cover wherever the cover goes.
    /// </summary>
    public partial class ClipWindowCover : Window
    {
        // The sizes ClipWindowCover.xaml gives the title row, the frame and the button bar.
        private const double TITLE_HEIGHT = 24;
        private const double FRAME = 2;
        private const double BAR_HEIGHT = 60;

        private const double MIN_CLIP_WIDTH = 100;

        public delegate void DeleteClipEvent();
        public event DeleteClipEvent DeleteClipEventHandler;

        public delegate void HomeEvent();
        public event HomeEvent HomeEventHandler;

        public delegate void ZoomEventHandler();
        /// <summary>
        /// Raised when a zoom ends; the clip window then takes the width of CoverImage.
        /// </summary>
        public event ZoomEventHandler OnZoom;

        /// <summary>
        /// While true the clip window may move; otherwise it snaps back to its stored place.
        /// </summary>
        public bool canMoveClipWindow = false;

        private Rect bound;
        private ClipWindow clipWindow;
        private MyJournalControl mjCtrl;
        private bool isEditMode = false;

        public ClipWindowCover(Rect bound, ClipWindow clipWindow, MyJournalControl mjCtrl)
        {
            InitializeComponent();
            this.bound = bound;
            this.clipWindow = clipWindow;
            this.mjCtrl = mjCtrl;

            // Owned by the clip window, so the cover stays above it.
            this.Owner = clipWindow;
            this.Width = Clip2CoverWidth(clipWindow.Width);
            this.Height = Clip2CoverHeight(clipWindow.Height);
            this.Left = clipWindow.Left - FRAME;
            this.Top = clipWindow.Top - FRAME - TITLE_HEIGHT;

            this.SizeChanged += new SizeChangedEventHandler(OnSizeChanged);
            this.LocationChanged += new EventHandler(OnLocationChanged);
            this.MouseLeftButtonDown += new MouseButtonEventHandler(OnMouseLeftButtonDown);
            this.Closed += new EventHandler(OnClosed);
            BtnHome.Click += new RoutedEventHandler(OnBtnHomeClick);
            BtnDelete.Click += new RoutedEventHandler(OnBtnDeleteClick);
            ZoomThumb.DragDelta += new DragDeltaEventHandler(OnZoomThumbDragDelta);
            ZoomThumb.DragCompleted += new DragCompletedEventHandler(OnZoomThumbDragCompleted);
        }

        public double Clip2CoverWidth(double clipWidth)
        {
            return clipWidth + FRAME * 2;
        }

        public double Clip2CoverHeight(double clipHeight)
        {
            return clipHeight + FRAME * 2 + BAR_HEIGHT + TITLE_HEIGHT;
        }

        public double GetClipLeft()
        {
            return this.Left + FRAME;
        }

        public double GetClipTop()
        {
            return this.Top + TITLE_HEIGHT + FRAME;
        }

        public void SetClipTitle(string title)
        {
            tbkClipTitle.Text = title;
        }

        public void SetEditMode(bool mode)
        {
            isEditMode = mode;
            Visibility visibility = mode ? Visibility.Visible : Visibility.Collapsed;
            EditMask.Visibility = visibility;
            BtnDelete.Visibility = visibility;
            ZoomThumb.Visibility = visibility;
        }

        /// <summary>
        /// Sizes the cover for a clip clipWidth wide. The clip keeps the shape it was cropped with,
        /// stays inside the board and is at least MIN_CLIP_WIDTH wide. While zooming, the snapshot
        /// stands for the page at the new size.
        /// </summary>
        public void Zoom(double clipWidth)
        {
            double shape = clipWindow.orgWindowHeight / (double)clipWindow.orgWindowWidth;
            Rect region = GetRegion();
            double maxWidth = region.Right - this.Left - FRAME * 2;
            double maxHeight = region.Bottom - this.Top - Clip2CoverHeight(0);
            clipWidth = Math.Min(clipWidth, Math.Min(maxWidth, maxHeight / shape));
            clipWidth = Math.Max(clipWidth, MIN_CLIP_WIDTH);
            double clipHeight = clipWidth * shape;

            CoverImage.Visibility = Visibility.Visible;
            CoverImage.Width = clipWidth;
            CoverImage.Height = clipHeight;
            this.Width = Clip2CoverWidth(clipWidth);
            this.Height = Clip2CoverHeight(clipHeight);
        }

        public void EndZoom()
        {
            // OnZoom's handler reads CoverImage.ActualWidth, so the new size is laid out first.
            UpdateLayout();
            if (OnZoom != null)
            {
                OnZoom();
            }
            // Back to what the page's state shows.
            clipWindow.SetContentState(clipWindow.clipContentState);
        }

        /// <summary>
        /// The board's clip region as it is now; the one the cover was made with when the board
        /// can't give it.
        /// </summary>
        private Rect GetRegion()
        {
            Rect region = mjCtrl.GetBoundary();
            if (region.Width > 0 && region.Height > 0)
            {
                return region;
            }
            return bound;
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // CoverImage keeps the clip's size even before a snapshot is loaded, because the clip
            // window takes its scale from CoverImage.ActualWidth.
            CoverImage.Width = Math.Max(0, e.NewSize.Width - FRAME * 2);
            CoverImage.Height = Math.Max(0, e.NewSize.Height - Clip2CoverHeight(0));
        }

        private void OnLocationChanged(object sender, EventArgs e)
        {
            bool canMove = canMoveClipWindow;
            canMoveClipWindow = true;
            clipWindow.windowLeft = GetClipLeft();
            clipWindow.windowTop = GetClipTop();
            clipWindow.Left = clipWindow.windowLeft;
            clipWindow.Top = clipWindow.windowTop;
            canMoveClipWindow = canMove;
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (isEditMode)
            {
                // DragMove returns when the button is released; the cover is then put back inside
                // the board.
                DragMove();
                // Dropped on another journal's tab: the clip moves to that journal.
                int tabIndex = GetTabIndexUnderPointer();
                if (tabIndex >= 0 && mjCtrl.RearrangeClip(clipWindow, tabIndex))
                {
                    clipWindow.Owner = null;
                    clipWindow.CloseWindow();
                    MyJournalManager2.SaveJournals();
                    return;
                }
                Rect region = GetRegion();
                this.Left = Math.Max(region.Left, Math.Min(this.Left, region.Right - this.Width));
                this.Top = Math.Max(region.Top, Math.Min(this.Top, region.Bottom - this.Height));
            }
        }

        /// <summary>
        /// The index of the board's journal tab under the pointer (the tab index is the journal
        /// index), or -1.
        /// </summary>
        private int GetTabIndexUnderPointer()
        {
            for (int i = 0; i < mjCtrl.MJTab.Items.Count; i++)
            {
                TabItem tab = mjCtrl.MJTab.Items[i] as TabItem;
                Point pointer = Mouse.GetPosition(tab);
                if (pointer.X >= 0 && pointer.Y >= 0 && pointer.X < tab.ActualWidth && pointer.Y < tab.ActualHeight)
                {
                    return i;
                }
            }
            return -1;
        }

        private void OnZoomThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            Zoom(CoverImage.Width + e.HorizontalChange);
        }

        private void OnZoomThumbDragCompleted(object sender, DragCompletedEventArgs e)
        {
            EndZoom();
        }

        private void OnBtnHomeClick(object sender, RoutedEventArgs e)
        {
            if (HomeEventHandler != null)
            {
                HomeEventHandler();
            }
        }

        private void OnBtnDeleteClick(object sender, RoutedEventArgs e)
        {
            if (DeleteClipEventHandler != null)
            {
                DeleteClipEventHandler();
            }
        }

        private void OnClosed(object sender, EventArgs e)
        {
            // The animation's timer runs on its own thread and would go on calling into the
            // closed window.
            UCLoadingAnimation.Dispose();
        }
    }
}
