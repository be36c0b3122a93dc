/*
 * Nine handling kinds; None is 2, not zero, so the default is Local.
 */
namespace BrameVan.Portable.GlobalData
{
    public enum OrderHandlingTypes
    {
        Local,
        Broadcast,
        None,
        Normal,
        Aggregate,
        Aggregator,
        Deal,
        Fill_or_Kill,
        IcebergOrder
    }
}
