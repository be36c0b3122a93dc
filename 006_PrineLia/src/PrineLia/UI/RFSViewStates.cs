namespace PrineLia.UI
{
    /// <summary>
    /// None is first, so it is the default value of an unset field.
    /// </summary>
    public enum RFSViewStates
    {
        None,
        Pending,
        Active,
        TradePending,
        Cancelling,
        TradeVerified
    }
}
