/*
 * Price display mode. PRICING equals ESP and TRADING equals RFS.
 */
namespace PrineLia.UI
{
    public enum PriceDisplayModes
    {
        ESP,
        RFS,
        PRICING = ESP,
        TRADING = RFS
    }
}
