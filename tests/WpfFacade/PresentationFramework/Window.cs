/*
 * Empty Window class in the System.Windows namespace, with no members.
 */
namespace System.Windows
{
    public class Window
    {
    }
}
