/*
 * Two settlement-date choices; ValueDate is zero, so it is the default.
 */
namespace BrameVan.Portable.GlobalData
{
    public enum NdfSettlementDateTypes
    {
        ValueDate,
        FixingDate
    }
}
