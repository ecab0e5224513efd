/*
 * Lists the states a selectable UI element can be in, from normal to disabled.
 */
namespace Core.UISystem
{
    public enum SelectionState 
    {
        NORMAL,
        HIGHLIGHTED,
        PRESSED,
        DISABLED
    }
}
