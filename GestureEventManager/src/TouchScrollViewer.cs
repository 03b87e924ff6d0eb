using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GestureEventManager
{
    /// <summary>
    /// A ScrollViewer that is scrolled by dragging a finger over it: its TouchScrollManager reports
    /// the drag and the viewer moves its content by the same amount.
    /// </summary>
    public class TouchScrollViewer : ScrollViewer
    {
        private TouchScrollManager touchScrollManager;

        public TouchScrollViewer()
        {
            this.touchScrollManager = new TouchScrollManager(this);
            this.touchScrollManager.HandlesVertical = true;
            this.touchScrollManager.DragDelta += new Action<Vector>(TouchScrollManager_DragDelta);
            TouchScrollManager.SetTouchScrollManager(this, this.touchScrollManager);
        }

        /// <summary>
        /// True while a finger drags the content.
        /// </summary>
        public bool IsDragging
        {
            get { return this.touchScrollManager.IsDragging; }
        }

        /// <summary>
        /// The panel that lays out the items, or null before the template is applied.
        /// </summary>
        public Panel Panel
        {
            get
            {
                ItemsPresenter presenter = TouchListBox.FindChild<ItemsPresenter>(this);
                if (presenter == null || VisualTreeHelper.GetChildrenCount(presenter) == 0)
                {
                    return null;
                }
                return VisualTreeHelper.GetChild(presenter, 0) as Panel;
            }
        }

        /// <summary>
        /// The bar is shown while a finger is down; hidden, the content still scrolls.
        /// </summary>
        public void ShowHideVerticalScrollBar(bool bShow)
        {
            this.VerticalScrollBarVisibility = bShow ? ScrollBarVisibility.Auto : ScrollBarVisibility.Hidden;
        }

        private void TouchScrollManager_DragDelta(Vector delta)
        {
            this.ScrollToVerticalOffset(this.VerticalOffset + delta.Y);
            this.ScrollToHorizontalOffset(this.HorizontalOffset + delta.X);
        }
    }
}
