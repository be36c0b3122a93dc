namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// Buy is zero, so default(RFSTradeSides) is Buy, not TwoWay.
    /// </summary>
    public enum RFSTradeSides
    {
        Buy,
        Sell,
        TwoWay
    }
}
