namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Interface to identify the various channels that iFX supports, for delivering messages
    /// </summary>
    public enum AsyncMessageTypes
    {
        /// <summary>
        /// Messages related to the market book updates
        /// </summary>
        MarketBookSubscriptionResponses,

        /// <summary>
        /// Market book messages
        /// </summary>
        MarketDataUpdates,

        /// <summary>
        /// Market mid rates messages
        /// </summary>
        FXBMidRateUpdates,
        /// <summary>
        /// Mid-rate updates sourced from GMR, the counterpart of FXBMidRateUpdates.
        /// </summary>
        GMRMidRateUpdates,

        /// <summary>
        /// Trade ticks
        /// </summary>
        TradeTicks,

        /// <summary>
        /// Order book messages
        /// </summary>
        OrderUpdates,

        /// <summary>
        /// Pending Rates
        /// </summary>
        PendingTrades,

        /// <summary>
        /// Acount Data 
        /// </summary>
        AccountDetails,

        /// <summary>
        /// Price Updates corresponding to the Last Look(LL)/Request for stream (RFS) orders
        /// </summary>
        RFSPriceUpdates,

        /// <summary>
        /// Trade notifications corresponding to the trdaes done on LL/RFS orders
        /// </summary>
        RFSTradeNotifications,

        /// <summary>
        /// Lifecycle state changes of LL/RFS requests.
        /// </summary>
        RFSRequestStateUpdates,

        /// <summary>
        /// Position updates
        /// </summary>
        PositionUpdates,


        /// <summary>
        /// Order book updates, separate from the per-order OrderUpdates.
        /// </summary>
        OrderBookUpdates,

        /// <summary>
        /// Swap point value updates.
        /// </summary>
        SwapPointUpdates,

        /// <summary>
        /// Acknowledgements corresponding to the trade history query
        /// </summary>
        TradeHistory,

        /// <summary>
        /// Notification messages for the chief dealer
        /// </summary>
        ChiefDealerNotifications,

        /// <summary>
        /// Notification messages
        /// </summary>
        NotificationMessages,

        /// <summary>
        /// Market Maker Updates
        /// </summary>
        MarketMakerCorePrices,
        /// <summary>
        /// Tiered price updates for market making.
        /// </summary>
        MarketMakerTierPrices,
        /// <summary>
        /// Changes to the market-maker currency pairs.
        /// </summary>
        MarketMakerCcPairUpdates,
        /// <summary>
        /// Changes to the market-maker liquidity providers.
        /// </summary>
        MarketMakerProviderUpdates,
        /// <summary>
        /// Changes to the core price settings.
        /// </summary>
        MarketMakerCorePriceSettingsUpdates,
        /// <summary>
        /// Changes to the tiered prices settings.
        /// </summary>
        MarketMakerTieredPricesUpdates,
        /// <summary>
        /// Changes to the customer spread settings.
        /// </summary>
        MarketMakerCustomerSpreadsUpdates,
        /// <summary>
        /// Changes to the channel states.
        /// </summary>
        MarketMakerChannelStatesUpdates,
        
        /// <summary>
        /// Asynchronous notification for trade history.
        /// </summary>
        TradeHistoryAsyncNotification,
        /// <summary>
        /// Server-side notice that the session was disconnected.
        /// </summary>
        SessionDisconnection,
        /// <summary>
        /// Manual RFQ update stream.
        /// </summary>
        ManualRFQUpdates
    }
}
