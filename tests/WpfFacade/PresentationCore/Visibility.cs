/*
 * The three WPF visibility states, with values 0 to 2 in declared order.
 */
namespace System.Windows
{
    public enum Visibility
    {
        Visible,
        Hidden,
        Collapsed
    }
}
