namespace Wpf.Controls
{
    using System;
    using System.Collections.Specialized;
    using System.Windows;

    /// <summary>
    /// Holds the browser's tabs and the add-tab item. Code that selects a tab sets tmpSelectItem
    /// before SelectedItem.
    /// </summary>
    public class TabControl : System.Windows.Controls.TabControl
    {
        public static readonly DependencyProperty AllowDeleteProperty =
            DependencyProperty.Register("AllowDelete", typeof(bool), typeof(TabControl), new UIPropertyMetadata(true));

        /// <summary>
        /// The tab the host means to select next.
        /// </summary>
        public TabItem tmpSelectItem;

        /// <summary>
        /// When set, the next tab added raises NewTabItem; the flag is then cleared.
        /// </summary>
        public bool bEnableNewNextTabItem = false;

        public event EventHandler<TabItemCancelEventArgs> TabItemClosing;
        public event EventHandler<TabItemEventArgs> TabItemClosed;
        public event EventHandler<NewTabItemEventArgs> NewTabItem;

        /// <summary>
        /// Whether the tabs' close buttons work (the template binds them to it).
        /// </summary>
        public bool AllowDelete
        {
            get { return (bool)GetValue(AllowDeleteProperty); }
            set { SetValue(AllowDeleteProperty, value); }
        }

        /// <summary>
        /// Asks TabItemClosing (sender: the tab) first; unless cancelled, moves the selection off
        /// the tab to its neighbour, removes it and raises TabItemClosed.
        /// </summary>
        public void RemoveTabItem(TabItem item)
        {
            if (item == null || !Items.Contains(item))
                return;

            TabItemCancelEventArgs args = new TabItemCancelEventArgs(item);
            if (TabItemClosing != null)
                TabItemClosing(item, args);
            if (args.Cancel)
                return;

            if (SelectedItem == item)
            {
                int index = Items.IndexOf(item);
                int next = index > 0 ? index - 1 : index + 1;
                if (next < Items.Count)
                {
                    tmpSelectItem = Items[next] as TabItem;
                    SelectedIndex = next;
                }
            }

            Items.Remove(item);

            if (TabItemClosed != null)
                TabItemClosed(this, new TabItemEventArgs(item));
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (e.Action == NotifyCollectionChangedAction.Add && bEnableNewNextTabItem)
            {
                bEnableNewNextTabItem = false;
                if (NewTabItem != null)
                    NewTabItem(this, new NewTabItemEventArgs() { Content = e.NewItems[0] });
            }
        }
    }
}
