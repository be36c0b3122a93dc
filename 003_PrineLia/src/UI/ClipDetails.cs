/*
 * Internal three-value enum whose default, None, precedes Size and Interval.
 */
namespace PrineLia.UI
{
    internal enum ClipDetails
    {
        None,
        Size,
        Interval
    }
}
