/*
 * Empty UserControl class in the WPF controls namespace, with no members.
 */
namespace System.Windows.Controls
{
    public class UserControl
    {
    }
}
