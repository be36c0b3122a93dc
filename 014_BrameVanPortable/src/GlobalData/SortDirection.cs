/*
 * Two sort directions; Ascending is zero, so it is the default.
 */
namespace BrameVan.Portable.GlobalData
{
    public enum SortDirection
    {
        Ascending,
        Descending
    }
}
