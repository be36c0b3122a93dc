/*
 * Declares the callback signatures for the API's events, grouped by session, order
 * acknowledgement, subscription, market maker, RFS and risk management. Every delegate returns
 * void and takes the raising object plus one event-argument type, so one handler can serve any
 * number of events that share a delegate. Changing a delegate's parameters breaks every method
 * subscribed to it and every event declared with it. Most delegates are named after their argument
 * class minus "Args", but several are not, so pair them by the argument type.
 */
using System;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Sits outside every region and carries the plain ResponseEventArgs.
    /// </summary>
    public delegate void ResponseEventHandler(Object sender, ResponseEventArgs e);

    #region Session Events

    public delegate void SessionDisconnectionEventHandler(Object sender, SessionDisconnectionEventArgs e);
    /// <summary>
    /// Shares its subject with the TradeDate and ValueDate members of NotificationMessageTypes; the
    /// two dates have separate delegates and argument types.
    /// </summary>
    public delegate void TradeDateUpdateEventHandler(Object sender, TradeDateUpdateEventArgs e);
    public delegate void ValueDateUpdateEventHandler(Object sender, ValueDateUpdateEventArgs e);
    #endregion

    #region Order Actions Ack Events

    public delegate void OrderSubmissionAckEventHandler(Object sender, OrderSubmissionAckEventArgs e);
    public delegate void OrderBatchSubmissionAckEventHandler(Object sender, OrderBatchSubmissionAckEventArgs e);
    public delegate void OrderCancellationAckEventHandler(Object sender, OrderCancellationAckEventArgs e);
    public delegate void OrderBatchCancellationAckEventHandler(Object sender, OrderBatchCancellationAckEventArgs e);
    public delegate void OrderAmendmentAckEventHandler(Object sender, OrderAmendmentAckEventArgs e);
    public delegate void SuspendResumeOrderAckEventHandler(Object sender, SuspendResumeOrderAckEventArgs e);
    /// <summary>
    /// Its argument type is TradeAckResponseEventArgs, not TradeAckEventArgs.
    /// </summary>
    public delegate void TradeAckEventHandler(Object sender, TradeAckResponseEventArgs e);

    #endregion

    #region Subscription Handlers

    public delegate void MarketBookUpdateEventHandler(Object sender, MarketBookUpdateEventArgs e);
    public delegate void TradeTickUpdateEventHandler(Object sender, TradeTickUpdateEventArgs e);
    /// <summary>
    /// Subscription replies have their own delegates, apart from the stream updates: tick, position
    /// and swap points each come in a pair.
    /// </summary>
    public delegate void TradeTickSubscriptionResponseEventHandler(Object sender, TradeTickSubscriptionResponseEventArgs e);
    public delegate void OrderBookUpdateEventHandler(Object sender, OrderBookUpdateEventArgs e);
    public delegate void PositionsUpdateEventHandler(Object sender, PositionsUpdateEventArgs e);
    public delegate void PositionSubscriptionResponseEventHandler(Object sender, PositionSubscriptionResponseEventArgs e);
    public delegate void TradeUpdateEventHandler(Object sender, TradeUpdateEventArgs e);
    public delegate void OrderUpdateEventHandler(Object sender, OrderUpdateEventArgs e);
    /// <summary>
    /// The delegate's name says Changed, but its argument type is OrderExecutionUpdateEventArgs.
    /// </summary>
    public delegate void OrderExecutionChangedEventHandler(Object sender, OrderExecutionUpdateEventArgs e);
    public delegate void SwapPointsUpdateEventHandler(Object sender, SwapPointsUpdateEventArgs e);
    public delegate void SwapPointsSubscriptionResponseEventHandler(Object sender, SwapPointsSubscriptionResponseEventArgs e);
    #endregion
    #region Market Maker Handlers

    /// <summary>
    /// The argument types here and in the provider-data and core-price delegates end in "Updates"
    /// while the delegate names end in "Update".
    /// </summary>
    public delegate void MarketMakerCcyPairUpdateEventHandler(Object sender, MarketMakerCcyPairUpdatesEventArgs e);
    public delegate void MarketMakerProviderDataUpdateEventHandler(Object sender, MarketMakerProviderDataUpdatesEventArgs e);
    public delegate void MarketMakerTieredPricesUpdateEventHandler(Object sender, MarketMakerTieredPricesUpdateEventArgs e);
    public delegate void MarketMakerCorePriceUpdateEventHandler(Object sender, MarketMakerCorePriceUpdatesEventArgs e);
    public delegate void MarketMakerCorePriceSettingsUpdateEventHandler(Object sender, MarketMakerCorePriceSettingsUpdateEventArgs e);
    public delegate void MarketMakerCustomerSpreadsUpdateEventHandler(Object sender, MarketMakerCustomerSpreadsUpdateEventArgs e);
    public delegate void MarketMakerChannelUpdateEventHandler(Object sender, MarketMakerChannelUpdateEventArgs e);
    /// <summary>
    /// This delegate and MarketMakerTieredPricesUpdateEventHandler take different argument types,
    /// so a handler for one cannot subscribe to the other.
    /// </summary>
    public delegate void MarketMakerTierPricesEventHandler(Object sender, MarketMakerTierPricesEventArgs e);
    #endregion
    #region RFS specific Handlers
    public delegate void RFSPriceUpdateEventHandler(Object sender, RFSPriceUpdateEventArgs e);
    public delegate void RFSTradeNotificationEventHandler(Object sender, RFSTradeNotificationEventArgs e);
    public delegate void RFSRequestStateEventHandler(Object sender, RFSRequestStateEventArgs e);
    public delegate void RFSResponseEventHandler(Object sender, RFSResponseEventArgs e);
    #endregion
    #region Risk Management Handlers
    public delegate void RiskWarehouseSettingsEventHandler(Object sender, RiskWarehouseSettingsEventArgs e);
    public delegate void RiskWarehouseDataUpdatesEventHandler(Object sender, RiskWarehouseDataUpdatesEventArgs e);
    public delegate void RiskPolicyRulesEventHandler(Object sender, RiskPolicyRulesEventArgs e);
    /// <summary>
    /// Declared in the risk management region even though its name speaks of trade history.
    /// </summary>
    public delegate void TradeHistoryDownloadEventHandler(Object sender, TradeHistoryDownloadEventArgs e);

    #endregion

}
