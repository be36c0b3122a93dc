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
        Alert,
        // Other names the upper parts use for the members above.
        SERVER = Alert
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
        // RFSRequestManager's names for the RFS request events (a price withdrawal is audited as
        // RFSWithdrawn; a rejected RFS trade is not acknowledged).
        RfsPriceRespReceived = RFSSubmitted,
        RfsPriceRespFailed = RFSSubmissionFailed,
        TradePass = RFSWithdrawn,
        RfsRequestExpired = RFSExpired,
        RfsTradeRespReceived = RFSTradeRequestSubmitted,
        RfsTradeRespFailed = RFSTradeRequestFailed,
        TradeRespTimeout = RFSTradeConfirmationDelayed,
        AckTradeResend = RFSTradeRejected,
        // Members the upper parts use, then other names they use for members above.
        ALLOCATED = 34,
        AllocationCancellation,
        AllocationConflict,
        BoOrderCancelled,
        DealerMessage,
        ESP,
        FAIL,
        FILL,
        FINAL_TRADE_VERIFIED,
        FXOrder,
        NewInElite,
        OrderPlacement,
        PARTIAL_FILL,
        ProviderNotification,
        RFS,
        RejectedByElite,
        TradeBooked,
        TradeConflict,
        TradeExecutionStarted,
        TradeIndication,
        TradeInternalized,
        OrderSuspended,
        TRADE_VERIFIED = TradeVerified,
        TradeCancellation = TradeCancelled,
        CANCEL = OrderCanceled,
        REJECTED = TradeRejected,
        Rejected = TradeRejected
    }
}
