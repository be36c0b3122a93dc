/*
 * Price sort choices; DEALED_VOLUME shares BySize's value 1, so comparisons can't tell them apart.
 */
namespace BrameVan.Portable.GlobalData
{
    public enum PriceSortingPreferences
    {
        None,
        BySize,
        ByCounterparty,
        DEALED_VOLUME = BySize
    }
}
