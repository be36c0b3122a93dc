/*
 * Decimal spread step sizes: a default step of 0.1 and a wider step of 1.
 */
namespace BrameVan.Portable.GlobalData
{
    public class MarketMakerConstants
    {
        public static readonly decimal DEFAULT_SPREAD_INCREMENT			= 0.1m;
        public static readonly decimal WIDER_SPREAD_INCREMENT			= 1m ;
    }
}
