namespace Wpf.Controls
{
    using System.Windows;
    using System.Windows.Media;

    public static class Helper
    {
        /// <summary>
        /// The nearest visual ancestor of type T, or null.
        /// </summary>
        public static T FindParentControl<T>(DependencyObject child)
            where T : DependencyObject
        {
            DependencyObject parentDepObj = VisualTreeHelper.GetParent(child);
            T parent = parentDepObj as T;

            while (parentDepObj != null)
            {
                if (parent != null)
                {
                    break;
                }
                parentDepObj = VisualTreeHelper.GetParent(parentDepObj);
                parent = parentDepObj as T;
            }
            return parent;
        }
    }

    /// <summary>
    /// The type of TabItem.Dimension.
    /// </summary>
    internal class Dimension
    {
    }
}
