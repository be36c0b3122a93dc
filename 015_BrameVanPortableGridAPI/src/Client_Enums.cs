namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// TradeDate and NZDTradeDate are separate members, so a trade date change for NZD can be
    /// reported apart from the general one.
    /// </summary>
    public enum NotificationMessageTypes
    {
        TradeDate,
        NZDTradeDate,
        ValueDate,
        LogUpload,
        OrderExecutionChanged,
        Alert
    }

    /// <summary>
    /// None is the first member and so the default value of any uninitialised TradingEvents field.
    /// </summary>
    public enum TradingEvents
    {
        None,
        OrderSubmitted,
        OrderSubmissionFailed,
        OrderCanceled,
        OrderCancellationFailed,
        /// <summary>
        /// Members have implicit values by position; inserting one in the middle shifts every later
        /// value.
        /// </summary>
        TradeVerified,
        DealConfirmationDelayed,
        OrderCanceling,
        RFSSubmitted,
        RFSSubmissionFailed,
        RFSCancelled,
        RFSExpiredAll,
        RFSDeclined,
        RFSWithdrawn,
        RFSExpired,
        RFSTradeRequestSubmitted,
        RFSTradeRequestPending,
        RFSTradeRequestFailed,
        RFSTradeConfirmationDelayed,
        RFSTradeVerified,
        RFSTradeRejected,
        DraftOrderImported,
        TradeAmended,
        TradeCancelled,
        RFSTradeAmended,
        RFSTradeCancelled,
        RiskPositionNotified,
        RFSRiskPositionNotified,
        OrderPending,
        OrderAmended,
        OrderUpdated,
        TradeRejected,
        PreRateVerified,
        OrderExpired,
        // Other names the clients use for the events above.
        VerifiedTrade = TradeVerified,
        PreRateVerifiedTrade = PreRateVerified,
        OrderCancelled = OrderCanceled,
        TradeCanceled = TradeCancelled,
        OrderSubmitFailed = OrderSubmissionFailed,
        TradeConfirmationDelay = DealConfirmationDelayed,
        RFSTradeConfirmationDelay = RFSTradeConfirmationDelayed,
    }
}
