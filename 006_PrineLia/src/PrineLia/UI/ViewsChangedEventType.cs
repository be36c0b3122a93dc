/*
 * Kind of change to the view list. Opened and ADDED equal Added, and Closed equals Deleted.
 */
namespace PrineLia.UI
{
    public enum ViewsChangedEventType
    {
        Added,
        Deleted,
        Replaced,
        ADDED = Added,
        Opened = Added,
        Closed = Deleted
    }
}
