/*
 * Selection modes: none, select only, or select and unselect.
 */
namespace GestureEventManager
{
    public enum UserSelectionMode
    {
        None,
        Select,
        SelectAndUnselect
    }
}
