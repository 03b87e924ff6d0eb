/*
 * Empty Brush class in the WPF media namespace, declaring no members.
 */
namespace System.Windows.Media
{
    public class Brush
    {
    }
}
