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
        TradeVerified,
        PriceRequested,
        PriceUpdated,
        PriceCanceled,
        OrderDealt,
        RequestInProgress,
        PriceObtained,
        NothingDonePriceRequestSent,
        RFSCompletionReceived,
        RequestError,
        CancellableRequestReceived,
        CancelRequestSent,
        Accepted,
        REQUEST_WINDOW,
        ESTABLISHED,
        PENDING_CANCEL,
        DEAL_PENDING,
        ERROR,
        // Each trade view names its idle (starting) state differently; all of them are the default None.
        Normal = None,
        NotRequested = None,
        CLEAR = None,
        RFS_NEW_REQUEST = None,
        // SDSwapTradeView hands its state on to SwapCustomerRateControl, which names the same states RFS_*.
        RFS_RATE_REQUEST_SENT = REQUEST_WINDOW,
        RFS_RATE_DEFAULT = ESTABLISHED,
        RFS_NTG_REQUEST_SENT = PENDING_CANCEL,
        RFS_ACCEPT_REQUEST_SENT = DEAL_PENDING,
        RFS_REQUEST_EXPIRED = ERROR
    }
}
