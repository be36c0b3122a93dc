/*
 * Lists the three blotter scopes that a FilterParam can carry as its BlotterViewType.
 */
namespace PrineLia.UI
{
    public enum BlotterViewTypes
    {
        Trader,
        Organization,
        Customers
    }
}
