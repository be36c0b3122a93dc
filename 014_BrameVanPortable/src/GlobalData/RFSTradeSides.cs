namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// Buy is zero, so default(RFSTradeSides) is Buy, not TwoWay.
    /// </summary>
    public enum RFSTradeSides
    {
        Buy,
        Sell,
        TwoWay,
        // Names the GridAPI (015) uses for the same sides.
        BUY = Buy,
        SELL = Sell,
        TWO_WAY = TwoWay
    }
}
