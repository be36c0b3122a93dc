/*
 * Two monitoring views; Trader is zero, so it is the default.
 */
namespace BrameVan.Portable.GlobalData
{
    public enum MonitoringDealerViews
    {
        Trader,
        Organization
    }
}
