using Intel.TouchLib_Shim;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GestureEventManager
{
    /// <summary>
    /// Represents a list box control that's controlled by touch interaction.
    /// </summary>
    public class TouchListBox : ListBox
    {
        /// <summary>
        /// Cached after the first successful lookup; a null result is searched again on the next
        /// access.
        /// </summary>
        private TouchScrollViewer touchScrollViewer = null;


        /// <summary>
        /// Initializes a new instance of the <see cref="TouchListBox"/> class.
        /// </summary>
        public TouchListBox()
        {
            // The style ships in this assembly; a bare relative URI would be looked up in the
            // program's assembly instead.
            this.Resources.MergedDictionaries.Add(new ResourceDictionary()
            {
                Source = new Uri("/GestureEventManager;component/TouchControls/TouchListBoxStyle.xaml", UriKind.Relative)
            });
        }

        /// <summary>
        /// Specifies the selecting behavior of this control when the user touches a touchlistbox item.
        /// </summary>
        public static readonly DependencyProperty UserSelectionModeProperty =
            DependencyProperty.Register("UserSelectionMode", typeof(UserSelectionMode), typeof(TouchListBox), new UIPropertyMetadata(UserSelectionMode.None));


        /// <summary>
        /// Gets or sets the specifies the selecting behavior of this control when the user touches the touchlistbox.
        /// </summary>
        public UserSelectionMode UserSelectionMode
        {
            get { return (UserSelectionMode)GetValue(UserSelectionModeProperty); }
            set { SetValue(UserSelectionModeProperty, value); }
        }


        /// <summary>
        /// Specifies the enabled/desabled behavior of this control when individual items are touched.
        /// </summary>
        public static readonly DependencyProperty ItemsEnabledProperty =
            DependencyProperty.Register("ItemsEnabled", typeof(bool), typeof(TouchListBox), new UIPropertyMetadata(true)); 

        
        /// <summary>
        /// Gets or sets the enabled/desabled behavior of this control when individual items are touched.
        /// </summary>
        public bool ItemsEnabled
        {
            get { return (bool)GetValue(ItemsEnabledProperty); }
            set { SetValue(ItemsEnabledProperty, value); }
        }


        /// <summary>
        /// Gets the TouchScrollViewer child control in this control.
        /// </summary>
        public TouchScrollViewer TouchScrollViewer
        {
            get
            {
                if (touchScrollViewer == null)
                {
                    touchScrollViewer = FindChild<TouchScrollViewer>(this);
                }
                return touchScrollViewer;
            }
        }


        /// <summary>
        /// Recursively finds a child in the visual tree of type T.
        /// </summary>
        /// <typeparam name="T">This type.</typeparam>
        /// <param name="parent">The parent control.</param>
        /// <returns>The child element of the parent</returns>
        public static T FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            // Depth-first search that returns the first match in child order, or null when none is
            // found.
            T t = null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                if (child is T)
                {
                    t = (T)child;
                    break;
                }
                else
                {
                    t = FindChild<T>(child);

                    if (t != null)
                        break;
                }
            }

            return t;
        }

        /// <summary>
        /// Responds to a change in selection in the touchlistbox.
        /// </summary>
        /// <param name="e">A list of the items that changed in selection</param>
        protected override void OnSelectionChanged(System.Windows.Controls.SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // In SelectAndUnselect mode, a single new touch replaces a multi-item selection with
            // only the touched item.
            if (UserSelectionMode == UserSelectionMode.SelectAndUnselect && e.AddedItems != null && e.AddedItems.Count == 1 && SelectedItems.Count > 1)
            {
                SelectedItem = e.AddedItems[0];
            }
            // Skipped while dragging so selection does not fight the user's scroll. Scrolling to
            // the current offset re-applies the position after the selection changed.
            if (SelectedItem != null && TouchScrollViewer != null && !TouchScrollViewer.IsDragging)
            {
                TouchScrollViewer.ScrollToVerticalOffset(touchScrollViewer.VerticalOffset);
                // Forces a layout pass when the item panel is out of date, so the offset is
                // applied against current sizes.
                if (!touchScrollViewer.Panel.IsMeasureValid)
                    UpdateLayout();
            }
        }
    }
}
