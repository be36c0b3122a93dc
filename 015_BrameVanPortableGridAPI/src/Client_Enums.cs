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
        // Another name the upper parts use: SERVER is the general trade date the server sends.
        SERVER = TradeDate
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
        BoOrderCancelled,
        DealerMessage,
        ProviderNotification,
        // The chief dealer's suspended-order trades (ChiefDealerMessageController); no message sets it.
        OrderSuspended,
        // The order book raises a new order as OrderSubmitted and a refused one as
        // OrderSubmissionFailed; the blotter and the submission status read them so.
        OrderPlacement = OrderSubmitted,
        FILL = OrderSubmitted,
        NewInElite = OrderSubmitted,
        RejectedByElite = OrderSubmissionFailed,
        CANCEL = OrderSubmissionFailed,
        // An order (ESP) trade is TradeVerified, an RFS trade RFSTradeVerified; the message blotter
        // styles and prints both kinds as verified.
        ESP = TradeVerified,
        FXOrder = TradeVerified,
        PARTIAL_FILL = TradeVerified,
        TradeBooked = TradeVerified,
        RFS = RFSTradeVerified,
        TradeIndication = RFSTradeVerified,
        FINAL_TRADE_VERIFIED = RFSTradeVerified,
        TradeInternalized = RFSTradeVerified,
        // Cancellations reach the blotter as TradeCancelled (order trades) or RFSTradeCancelled
        // (trades without an order, which only lose their row).
        TradeConflict = TradeCancelled,
        AllocationConflict = RFSTradeCancelled,
        AllocationCancellation = RFSTradeCancelled,
        FAIL = RFSTradeRejected,
        // A pre-rate trade is verified again when its rate is final.
        TradeExecutionStarted = PreRateVerified,
        TRADE_VERIFIED = TradeVerified,
        TradeCancellation = TradeCancelled,
        REJECTED = TradeRejected,
        Rejected = TradeRejected
    }
}
