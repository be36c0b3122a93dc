namespace BrameVan.Portable.GridAPI
{
    public enum RequestType
    {
        /// <summary>
        /// Values follow declaration order, so new members should go at the end if these values are
        /// stored or sent as integers.
        /// </summary>
        SSOLogin,
        Login,
        SecondaryServerInitialization,
        SecondaryServerLogin,
        SSORenewToken,
        ForgotPassword,
        ChangePassword,
        CcyPairsQuery,
        CcysQuery,
        REXRefDataQuery,
        Polling,
        Heartbeat,
        MarketBookSubscription,
        CancelMarketBookSubscription,
        TradeTickSubscription,
        CancelTradeTickSubscription,
        FXBenchmarkPriceSubscription,
        AggregatedOrderFillSubscription,
        PositionSubscription,
        CancelPositionSubscription,
        OrderBookUpdateSubscription,
        CancelOrderBookUpdateSubscription,
        ChiefDealerNotificationSubscription,
        OrderSubmission,
        OrderBatchSubmission,
        OrderCancellation,
        OrderBatchCancellation,
        SuspendOrder,
        ResumeOrder,
        OrderAmendment,
        OrderBatchAmendment,
        TradeAcknowledgement,
        PendingOrderSubmissionQuery,
        OrderDetailsQuery,
        TradeDetailsQuery,
        ActiveOrderQuery,
        TradeHistoryQuery,
        ExtendedTradeHistoryQuery,
        HistoricalDataQuery,
        DealingServiceTermination,
        RFSPriceRequest,
        RFSTradeRequest,
        RFSPriceCancellationRequest,
        SwapPointsSubscription,
        AccountDetailsSubscription,
        CancelAccountDetailsSubscription,
        RWSettingsQuery,
        RWCcyPairRiskRulesQuery,
        RWSummaryQuery,
        RWUpdateRiskMode,
        Logout,
        FileUpload,
        FileDownload,
        MarketMakerSubscription,
        MarketMakerPriceUpdateToggle,
        MarketMakerCcyPairsQuery,
        MarketMakerCcyPairsUpdate,
        MarketMakerProvidersQuery,
        MarketMakerProvidersUpdate,
        MarketMakerTieredPriceConfigQuery,
        MarketMakerTieredPriceConfigUpdate,
        MarketMakerCorePriceSettingsQuery,
        MarketMakerCorePriceSettingsUpdate,
        MarketMakerCustomerSpreadsQuery,
        MarketMakerCustomerSpreadsUpdate,
        MarketMakerChannelSettingsQuery,
        MarketMakerChannelSettingsUpdate,
        MifidUsers,
        RetrieveLicenseAgreement,
        AcceptLicenseAgreement,
        MarketSnapshotQuery,
        DisableWebSocketStreaming,
        RFSNothingDoneRequest,
        /// <summary>
        /// The member name is spelled "Initalize" and must be used exactly as it stands.
        /// </summary>
        WebSocketInitalize,
        ManualRFQSubscription,
        ManualRFQWithdrawPrice,
        ManualRFQSendQuote,
        ManualRFQRejectRequest,
        ManualRFQBeginQuoteEdit,
        ManualRFQEndQuoteEdit,
        /// <summary>
        /// The member name is spelled "Manua" and must be used exactly as it stands.
        /// </summary>
        ManuaRFQActiveRequestsQuery,
        ManualRFQGetRequestByIdQuery,
        // Request kinds of an older API that the desktop transport (008) still tests for; nothing
        // sends them.
        CONSILDATION,
        USERMESSAGES,
        PINGPONG,
        // Older names the desktop transport (008) uses for the members above. LOGIN is the first
        // request of a new session (a fresh cookie jar); DOWNLOADFILE keeps the reply's bytes.
        LOGIN = SSOLogin,
        DOWNLOADFILE = FileDownload,
        TICK_SUBSCRIBED = TradeTickSubscription,
        FX_BECHMARK_TICK_SUBSCRIBED = FXBenchmarkPriceSubscription,
        TICK_CANCEL_SUBSCRIPTION = CancelTradeTickSubscription
    }

    public enum TradeAlertEvents
    {
        TradeIsVerified,
        OrderHasExpired,
        OrderIsCancelled,
        OrderSubmissionPending,
        OrderPending,
        RFSTradeConfirmationDelayed,
        // An RFS request the server rejected: no alert window or sound handles it (see README).
        RFSRequestRejected,
        // Other names the upper parts use for members above: a fill is a verified trade, a
        // cancelled trade is reported as a cancellation.
        TradeConfirmation = TradeIsVerified,
        TradeCanceled = OrderIsCancelled,
        TradeVerification = TradeIsVerified,
        Verification = TradeIsVerified,
        OrderExpired = OrderHasExpired,
        OrderExpiry = OrderHasExpired,
        OrderCancelled = OrderIsCancelled,
        OrderCanceled = OrderIsCancelled,
        OrderCancellation = OrderIsCancelled,
        TradeConfirmationDelayed = RFSTradeConfirmationDelayed
    }

    public enum MarketSnapshotQueryTradeTypes
    {
        ESP,
        RFSSpot,
        RFSOutright,
        RFSSwap,
        // Short names the data stores use: an ESP order, RFS spot, outright and swap.
        FXO = ESP,
        SPT = RFSSpot,
        FWD = RFSOutright,
        SWP = RFSSwap
    }

    /// <summary>
    /// This enum repeats some TradeAlertEvents names with different positions, so the same name
    /// maps to a different integer in each.
    /// </summary>
    public enum TradeAlertEventsOld
    {
        TradeIsVerified,
        TradeIsRejected,
        TradeIsDelayed,
        OrderHasExpired,
        OrderIsCancelled,
        /// <summary>
        /// The member name is spelled "Ordres" and must be used exactly as it stands.
        /// </summary>
        SuspendResumeAllOrdres
    }

    /// <summary>
    /// Subscribe is zero and so is the default value, not None.
    /// </summary>
    public enum SubscriptionActions
    {
        Subscribe,
        Cancel,
        None,
        UnSubscribe = Cancel
    }
}
