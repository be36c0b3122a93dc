/*
 * Two layouts; Extended is zero, so default(OCXLayoutTypes) is Extended.
 */
namespace BrameVan.Portable.GlobalData
{
    public enum OCXLayoutTypes
    {
        Extended,
        Compact
    }
}
