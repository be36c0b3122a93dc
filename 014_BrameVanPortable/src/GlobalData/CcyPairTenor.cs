/*
 * Holds a currency pair with its dealt currency and amount as strings.
 */
namespace BrameVan.Portable.GlobalData
{
    public class CcyPairTenor
    {
        public string CcyPairName { get; set; }
        public string DealtAmount { get; set; }
        public string DealtCcy { get; set; }
    }
}
