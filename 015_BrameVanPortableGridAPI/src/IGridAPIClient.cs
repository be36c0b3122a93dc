using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
  /// <summary>
  /// FXIPro Portable GridAPI Client
  /// </summary>
  public interface IGridAPIClient
  {
    #region Connect

    /// <summary>
    /// The Login method authenticates the user credentials with the FXIPro platform.
    /// </summary>
    /// <param name="RequestData">The login request contains the user Id, password and organisation Name</param>
    /// <returns>LoginResponse objects which provide status information about the login.</returns>
    LoginResponse Login(LoginRequest RequestData);

    /// <summary>
    /// This change password API is called when password is expired 
    /// or user tries to change their password. This API will invalidate the user's session
    /// </summary>
    /// <param name="RequestData">The change password request contains the username, old and new password and organisation name</param>
    /// <returns>PasswordChangeResponse object containing response code</returns> 
    PasswordChangeResponse ChangePassword(ChangePasswordRequest RequestData);

    /// <summary>
    /// This change password API is called when user forgot their password. 
    /// </summary>
    /// <param name="RequestData">Contains the phone number and email specified by the end user</param>
    /// <returns>ForgotPasswordResponse object containing response code if the both phone number and email address did not matched the associated user details or reponse state is successd</returns>
    ForgotPasswordResponse SendForgotPasswordRequest(ForgotPasswordRequest RequestData);

    /// <summary>
    /// Indicates whether the connection is Live or not
    /// </summary>
    /// <returns>true if the connection is established</returns>
    bool GetConnectionState();

    /// <summary>
    /// Returns the session id
    /// </summary>
    /// <returns>session id</returns>
    string GetSessionId();


    #endregion

    #region Static Data

    /// <summary>
    /// Queries the list of supported instruments from the server
    /// </summary>
    /// <returns><see cref="ReferenceDataCollection"/> object holding the collection of currency pair reference data objects</returns>
    ReferenceDataCollection QuerySupportedCcyPairs();

    /// <summary>
    /// Queries the supported currency information from the server
    /// </summary>
    /// <returns>Dictionary of  <A HREF="http://msdn.microsoft.com/en-us/library/system.string.aspx">string</A> and 
    /// <see cref="CcyRefData"/> object </returns>
    /// <remarks>
    /// The <a HREF="http://msdn.microsoft.com/en-us/library/system.collections.generic.dictionary.aspx">dictionary</a> key is the currency code and the data object contains 
    /// Currency , Description, Decimal Places and Value date indicating the reference data for  currencies supported by the platform.
    /// </remarks>
    Dictionary<string, CcyRefData> QuerySupportedCcys();

    /// <summary>
    /// Fetches the REX reference data from the server
    /// </summary>
    /// <returns>Reference data for the REX information</returns>
    RiskNetReferenceData QueryREXReferenceData();

    #endregion

    #region Market Data

    /// <summary>
    /// Subscriptions applied for market Book Updates
    /// </summary>
    /// <param name="Subscriptions">An array of subscription request objects</param>
    void SubscribeForMarketBookUpdates(MarketBookSubscriptionRequest[] Subscriptions);

    /// <summary>
    /// Used to unsubscribe updates corresponding to the market book updates
    /// </summary>
    /// <param name="Subscriptions">Unsubscription request</param>
    void Unsubscribe(MarketBookSubscriptionRequest[] Subscriptions);

    /// <summary>
    /// Used to subscribe for order book updates
    /// </summary>
    /// <returns></returns>
    bool SubscribeForOrderBookUpdates();

    /// <summary>
    /// Used to unsubscribe order book updates
    /// </summary>
    /// <returns>true on success</returns>
    bool UnSubscribeOrderBookUpdates();

    /// <summary>
    /// API to subscribe for Trade Updates
    /// </summary>
    /// <param name="Subscription">Subscription request</param>
    void SubscribeForTradeTicks(TradeTickSubscriptionRequest Subscription);

    /// <summary>
    /// API to Unsubscribe for Trade Updates
    /// </summary>
    /// <param name="Subscription">Unsubscribe request</param>
    void CancelTradeTickSubscription(TradeTickSubscriptionRequest Subscription);

    /// <summary>
    /// Subscription for the feth updates corresponding to the Bidding/Offering curecny<p>&nbsp;</p>
    /// The operation is asynchronous. <see cref="FXBenchmarkPriceSubscriptionResponseReceived"/>
    /// </summary>
    /// <param name="SubscriptionRequests">Collection of fetch subscription request objects</param>
    void SubscribeForFXBenchmarkPrices(FXBenchmarkPriceSubscriptionRequestCollection SubscriptionRequests);

    /// <summary>
    /// Same as the overload above, with AsyncRequest choosing whether the call is asynchronous.
    /// </summary>
    void SubscribeForFXBenchmarkPrices(FXBenchmarkPriceSubscriptionRequestCollection SubscriptionRequests, bool AsyncRequest);
    #endregion

    #region Portfolio Monitoring

    /// <summary>
    /// API to subscribe for Account Details 
    /// The response is received through <see cref="AccountDetailsSubscriptionResponseReceived"/>
    /// </summary>
    void SubscribeForAggregatedOrderFills();

    /// <summary>
    /// API to subscribe for Position Monitoring
    /// </summary>
    /// <param name="RequestData">Subscription request</param>
    void SubscribeForPositionUpdates(PositionSubscriptionRequest RequestData);

    /// <summary>
    /// API to stop subscription for Position Monitoring
    /// </summary>
    /// <param name="RequestData">Cancellation request</param>
    void CancelPositionSubscription(PositionSubscriptionRequest RequestData);

    /// <summary>
    /// API to subscribe for Swap Point Values
    /// </summary>
    /// <param name="RequestData">Subscription request</param>
    void SubscribeForSwapPoints(SwapPointsSubscriptionRequest RequestData);

    /// <summary>
    /// RetryAttempt defaults to 0 for a first attempt; implementations can pass a higher count when
    /// retrying.
    /// </summary>
    bool SubscribeForChiefDealerNotifications(int RetryAttempt = 0);

    /// <summary>
    /// Returns true on success.
    /// </summary>
    bool UnSubscribeChiefDealerNotifications();

    #endregion

    #region Order Management

    /// <summary>
    /// API for Order submission
    /// </summary>
    /// <param name="OrderRequestObj">Order request instance</param>
    /// <returns>true if the operation has succeeded</returns>
    bool SubmitOrder(OrderRequest OrderRequestObj);

    /// <summary>
    /// Method for Batch Order submission
    /// Please note that - Batch Order submission is not supported on the REST platform
    /// </summary>
    /// <param name="OrderRequestCollection">Collection of order requests</param>
    /// <returns>true if the operation has succeeded</returns>
    bool SubmitOrderBatch(List<OrderRequest> OrderRequestCollection);

    /// <summary>
    /// This API is used to kick off cancellation of an existing order.
    /// </summary>
    /// <param name="CancellationRequest">Cancellation request instance</param>
    /// <returns>true if the operation has succeeded</returns>
    bool CancelOrder(OrderCancellationRequest CancellationRequest);

    /// <summary>
    /// This API is used to kick off Batch cancellation of existing orders.
    /// </summary>
    /// <param name="BatchCancellationRequest">Cancellation request instance</param>
    /// <returns>true if the operation has succeeded</returns>
    bool CancelOrderBatch(OrderBatchCancellationRequest BatchCancellationRequest);

    /// <summary>
    /// API to suspend the order
    /// </summary>
    /// <param name="SuspendResumeRequest"></param>
    void SuspendOrder(OrderSuspendResumeRequest SuspendResumeRequest);

    /// <summary>
    /// API to resume the suspended order
    /// </summary>
    /// <param name="SuspendResumeRequest">Data object holding the Order ID</param>
    void ResumeOrder(OrderSuspendResumeRequest SuspendResumeRequest);

    /// <summary>
    /// Used to amend a working order
    /// </summary>
    /// <param name="AmendmentRequest">Amendment request instance</param>
    void AmendOrder(WorkingOrderAmendmentRequest AmendmentRequest);

    /// <summary>
    /// Used to amend an existing working order in batch 
    /// Please note that BatchOrderAmendment is not supported on the REST platform
    /// </summary>
    /// <param name="AmendmentRequests">List of order amendment requests</param>
    void AmendOrderBatch(List<WorkingOrderAmendmentRequest> AmendmentRequests);

    /// <summary>
    /// API for trade acknowledgment
    /// </summary>
    /// <param name="TradeId">Trade Id</param>
    /// <returns>true on success</returns>
    bool AcknowledgeTrade(string TradeId);

    #endregion

    #region Request for Stream (RFS)

    /// <summary>
    /// Submits the Last Look/Request For Stream order
    /// </summary>
    /// <param name="PriceRequest">Price Request object</param>
    void SendRFSPriceRequest(RFSPriceRequest PriceRequest);

    /// <summary>
    /// Sends the LL/RFS trade request
    /// </summary>
    /// <param name="PriceAcceptanceRequest">Request object containing container which is expected to be there in the price update</param>
    void SendRFSTradeRequest(RFSTradeRequest PriceAcceptanceRequest);

    /// <summary>
    /// API to unsubscribe the LL/RFS price updates corresponding to the RFS Id
    /// </summary>
    /// <param name="RequestId"></param>
    void CancelRFSPrice(string RequestId);

    /// <summary>
    /// Cancels using a nothing-done request rather than a bare request id.
    /// </summary>
    void CancelRFSPrice(RFSNothingDoneRequest NTGRequest);
    #endregion

    #region General OTC submissions

    /// <summary>
    /// Subscribes for account detail updates and returns the subscription response.
    /// </summary>
    AccountDetailsSubscriptionResponse SubscribeForAccountDetailsUpdates(AccountDetailsSubscriptionRequest RequestData);
    /// <summary>
    /// Ends an account details subscription made with the request above.
    /// </summary>
    AccountDetailsSubscriptionResponse CancelAccountDetailsSubscription(AccountDetailsSubscriptionRequest RequestData);

    /// <summary>
    /// Retrieves the configured PBs and the policies against the currency pairs
    /// </summary>
    void GetRiskWarehouseSettings();

    /// <summary>
    /// Retrieves the risk policy for the given policy name
    /// </summary>
    /// <param name="PolicyName">section name for the policy being configured</param>
    void GetRiskPolicyRules(string PolicyName);

    /// <summary>
    /// Retrieves the policy Rules corresponding to the currency pair
    /// </summary>
    /// <param name="CcyPairName"></param>
    void GetRiskWarehouseDataUpdates(string CcyPairName);

    /// <summary>
    /// Used to update the rish mode for the given Currency Pair
    /// </summary>
    /// <param name="CcyPair"></param>
    /// <param name="RiskMode"></param>
    /// <returns></returns>
    bool UpdateRiskWarehousePolicyRiskMode(string CcyPair, RiskModes RiskMode);

    #endregion

    #region Manual RFQ

    /// <summary>
    /// Subscribes for market maker update channels.
    /// </summary>
    void SubscribeForMarketMakerUpdates();

    /// <summary>
    /// Method to toggle market maker price update subscription for a given currency pair
    /// </summary>
    /// <param name="CcyPairName"></param>
    /// <param name="TurnPricesOff"></param>
    void ToggleMarketMakerPriceUpdates(string CcyPairName, bool TurnPricesOff);

    /// <summary>
    /// Queries the MarketMaker currency pairs available
    /// </summary>
    /// <returns>MarketMakerCcyPairQueryResponse object containing the list of MM currency pairs</returns>
    MarketMakerCcyPairQueryResponse GetMarketMakerCcyPairs();

    /// <summary>
    /// Updates the Market Maker Currency Pairs
    /// </summary>
    /// <param name="CcyPairList">list of MM currency pairs to be updated</param>
    /// <returns><A HREF="http://msdn.microsoft.com/en-us/library/system.boolean.aspx">Boolean</A>true on success</returns>
    /// <remarks><see cref="GetMarketMakerCcyPairs"/></remarks>
    bool UpdateMarketMakerCcyPairs(List<string> CcyPairList);

    /// <summary>
    /// Queries the MarketMaker providers
    /// </summary>
    /// <param name="CcyPairName">Currency Pair for which the MM providers data is needed</param>
    /// <returns>MarketMakerProviderQueryResponse object</returns>
    MarketMakerProviderQueryResponse GetMarketMakerProviders(string CcyPairName);

    /// <summary>
    /// Updates the MarketMaker liquidity provider data
    /// </summary>
    /// <param name="CcyPairName">CcyPairName for which the providers are updated</param>
    /// <param name="ProviderDataList">MarketMakerProviderData object holding the list of provider related information</param>
    /// <returns><A HREF="http://msdn.microsoft.com/en-us/library/system.boolean.aspx">Boolean</A>true on success</returns>
    /// <remarks><see cref="GetMarketMakerProviders"/></remarks>
    bool UpdateMarketMakerProviders(string CcyPairName, List<MarketMakerProviderData> ProviderDataList);

    /// <summary>
    /// Queries the configuration settings for MM tiered pricing
    /// </summary>
    /// <param name="CcyPairName">Contains the currency pair for which the settings are required</param>
    /// <returns>MarketMakerTieredPricesConfigQueryResponse object containing the tiered prices settings</returns>
    MarketMakerTieredPricesConfigQueryResponse GetMarketMakerTieredPricesConfig(string CcyPairName);

    /// <summary>
    /// Updates the configuration settings for the MM tiered pricing
    /// </summary>
    /// <param name="CoreTieredPricesConfig">Contains the information pertaining to the tiered price</param>
    /// <returns><A HREF="http://msdn.microsoft.com/en-us/library/system.boolean.aspx">Boolean</A>true on success</returns>
    /// <remarks><seealso cref="GetMarketMakerTieredPricesConfig"/></remarks>
    bool UpdateMarketMakerTieredPricesConfig(MarketMakerCoreTieredPricesSettings CoreTieredPricesConfig);

    /// <summary>
    /// Queries the configuration settings fot the MM prices
    /// </summary>
    /// <param name="CcyPairName">Contains the currency pair for which the settings are required</param>
    /// <returns>MarketMakerCorePriceSettingsQueryResponse</returns>
    MarketMakerCorePriceSettingsQueryResponse GetMarketMakerCorePriceSettings(string CcyPairName);

    /// <summary>
    /// Updates the configuration settings for the MM prices
    /// </summary>
    /// <param name="CcyPairName">Contains the CcyPair for which the MM prices are being updated</param>
    /// <param name="CorePriceSettings">Contains the configuration settings ofr the MM prices</param>
    /// <returns><A HREF="http://msdn.microsoft.com/en-us/library/system.boolean.aspx">Boolean</A>true on success</returns>
    /// <remarks><seealso cref="GetMarketMakerCorePriceSettings"/></remarks>
    bool UpdateMarketMakerCorePriceSettings(string CcyPairName, MarketMakerCorePriceSettings CorePriceSettings);

    /// <summary>
    /// Queries the MM Customer Spreads Settings
    /// </summary>
    /// <param name="CcyPairName">Contains the currency pair for which the settings are required</param>
    /// <returns>MarketMakerCustomerSpreadsQueryResponse object containing the spread settings</returns>
    MarketMakerCustomerSpreadsQueryResponse GetMarketMakerCustomerSpreads(string CcyPairName);

    /// <summary>
    /// Updates the Customer Spreads Settings
    /// </summary>
    /// <param name="CcyPairName">Contains the currency pair for which the Spread is being Updated.</param>
    /// <param name="CustomerSpreads">Contains the configuration settings for the MM Customer Spreads</param>
    /// <returns><A HREF="http://msdn.microsoft.com/en-us/library/system.boolean.aspx">Boolean</A>true on success</returns>
    /// <remarks><seealso cref="GetMarketMakerCustomerSpreads"/></remarks>
    bool UpdateMarketMakerCustomerSpreads(string CcyPairName, MarketMakerCustomerSpreads CustomerSpreads);

    /// <summary>
    /// Fetches the Channel Settings
    /// </summary>
    /// <param name="CcyPairList">Provides the Currency Pair for which the settings are to be fetched</param>
    /// <returns>MarketMakerChannelSettingsQueryResponse object containing the channel settings.</returns>
    MarketMakerChannelSettingsQueryResponse GetMarketMakerChannelSettings(List<string> CcyPairList);

    /// <summary>
    /// Updates the Channel Settings
    /// </summary>
    /// <param name="CcyPairName">Contains the currency pair for which the channel Setting is being Updated</param>
    /// <param name="ChannelSettings">Contains the configuration settings for the Channel Settings</param>
    /// <returns><A HREF="http://msdn.microsoft.com/en-us/library/system.boolean.aspx">Boolean</A>true on success</returns>
    /// <remarks><seealso cref="GetMarketMakerChannelSettings"/></remarks>
    bool UpdateMarketMakerChannelSettings(string CcyPairName, MarketMakerChannelSettings ChannelSettings);

    #endregion

    #region Query APIs

    /// <summary>
    /// Queries for the response corresponding to the order submission
    /// </summary>
    /// <param name="ClientReferenceId">Client Reference ID</param>
    OrderSubmissionPendingResponse QueryPendingOrderSubmission(string ClientReferenceId);

    /// <summary>
    /// Queries the server for Order updates
    /// </summary>
    /// <param name="OrderIdList">List of order IDs</param>
    /// <returns></returns>
    bool QueryOrderDetails(List<string> OrderIdList);

    /// <summary>
    /// Queries the server for Trade updates
    /// </summary>
    /// <param name="TradeIdList">List of trade IDs to query</param>
    /// <returns></returns>
    bool QueryTradeDetails(List<string> TradeIdList);

    /// <summary>
    /// API to query the server for all of the active orders associated with a user or the organisation
    /// </summary>
    /// <param name="IncludeOrgOrders">Flag to indicate whether the query should include the information pertaining to the entire organisation</param>
    /// <returns>Query response</returns>
    void QueryActiveOrders(bool IncludeOrgOrders);

    /// <summary>
    /// Used to query the trade history
    /// </summary>
    /// <param name="TradeHistoryRequestObj"></param>
    /// <returns>trade history query response object</returns>
    bool QueryTradeHistory(TradeHistoryRequest TradeHistoryRequestObj);

    /// <summary>
    /// Used to query the market snapshot associated with a trade
    /// </summary>
    /// <param name="TradeId">Trade ID for which the market snapshot is required</param>
    /// <param name="TradeType">Trade type for which the market snapshot is required</param>
    /// <returns>Market Snapshot query response object</returns>
    MarketSnapshotCollection QueryMarketSnapshot(string TradeId, MarketSnapshotQueryTradeTypes TradeType);

    /// <summary>
    /// API to retrieve MIFID users.
    /// </summary>
    List<MifidEntity> QueryMifidUsers();

    /// <summary>
    /// Queries historical data for the period given in the request.
    /// </summary>
    HistoricalDataCollection QueryHistoricalData(HistoricalDataRequest RequestData);

    /// <summary>
    /// Downloads the file at the given relative URL
    /// </summary>
    /// <param name="RelativeUrl">Relative URL to the file download link</param>
    /// <returns>FileDownloadData object</returns>
    FileDownloadData DownloadFile(string RelativeUrl);

    /// <summary>
    /// 
    /// </summary>
    /// <param name="DownloadUrl">URL to the file download link</param>
    /// <returns>FileDownloadData object</returns>
    FileDownloadData DownloadFile(string DownloadUrl, bool IsAbsoluteURL);

    /// <summary>
    /// Used to query to query the license agreement details
    /// </summary>
    /// <returns>LicenseAgreementResponse</returns>
    LicenseAgreementResponse GetLicenseAgreement();

    /// <summary>
    /// Used to update the license agreement reject state
    /// </summary>
    /// <returns>true on sucess</returns>
    bool UpdateLicenseAgreementStatus();
    /// <summary>
    /// Subscribes for manual RFQ updates, which arrive through ManualRFQUpdatesReceived.
    /// </summary>
    void SubscribeForManualRFQUpdates();

    #endregion

    /// <summary>
    /// Stops asynchronous polling without logging out.
    /// </summary>
    void StopPolling();

    /// <summary>
    /// Graceful logout of the API
    /// </summary>
    void Logout();

    #region Events

    #region Static Data

    /// <summary>
    /// Event to receive the response corresponding to the support supported currency pairs query.
    /// Following are the properties that  can be accessed from object being passed to the delegate function.<br></br>
    /// <b>MarketName</b>  : Name of the currency pair<br></br>
    /// <b>BaseCurrency</b>  : Base currency for the currency pair<br></br>
    /// <b>MarketType</b>  : Type of the currency pair - Spot, Next Day, Forward<br></br>
    /// <b>PriceDecimals</b> : Number of decimal places for prices<br></br>
    /// <b>AmountDecimals</b> : Number of decimal places for amounts<br></br>
    /// <b>QuoteCurrency</b> : Quote currency for the selected currency pair<br></br>
    /// <b>LotSize</b> : default minimum lot size for the currency pair
    /// </summary>
    event CcyPairSupportDataEventHandler CcyPairSupportDataReceived;

    #endregion

    #region Market Data

    /// <summary>
    /// Event invoked to notify the application that the market book subscription request has been acknowledged by the GridAPI
    /// </summary>
    event MarketBookSubscriptionResponseEventHandler MarketBookSubscriptionResponseReceived;

    /// <summary>
    /// Event invoked to notify the application that the market book UN-subscription request has been acknowledged by the GridAPI.
    /// </summary>
    event MarketBookSubscriptionResponseEventHandler MarketBookUnSubscriptionResponseReceived;

    /// <summary>
    ///  Event invoked for notifying the application about the market book update. 
    ///  Following are the properties which can be accessed from the object being passed to the delegate function.<br></br>
    ///	 <b>MarketName</b> : Name of the currency pair<br></br>
    ///	 <b>BaseCurrency </b> : Base currency for the currency pair<br></br>
    ///	 <b>MarketType </b> : Type of the currency pair - Spot, Next Day, Forward<br></br>
    ///	 <b>PriceDecimals </b>: Number of decimal places for prices<br></br>
    ///	 <b>AmountDecimals </b>: Number of decimal places for amounts<br></br>
    ///	 <b>QuoteCurrency </b>: Quote currency for the selected currency pair<br></br>
    ///	 <b>MarketTime </b> : Latest market update time<br></br>
    ///	 <b>BidValueVsQuote </b> : Best bid rate<br></br>
    ///	 <b>OfferValueVsQuote </b> : Best offer rate<br></br>
    ///	 <b>BidAmountInBase </b>: Bid amount represented in base currency<br></br>
    ///	 <b>BidAmountInQuote </b>: Bid amount represented in quote currency<br></br>
    ///	 <b>OfferAmountInBase </b>: Offer amount represented in base currency<br></br>
    ///	 <b>OfferAmountInQuote </b>: Offer amount represented in quoted currency
    /// </summary>
    event MarketBookUpdateEventHandler MarketBookUpdateReceived;

    /// <summary>
    /// Event raised in response to a subscribed trade tick request
    /// </summary>
    event TradeTickSubscriptionResponseEventHandler TradeTickSubscriptionResponseReceived;

    /// <summary>
    /// Event raised after a trade tick subscription has been cancelled
    /// </summary>
    event TradeTickSubscriptionResponseEventHandler TradeTickUnSubscriptionResponseReceived;

    /// <summary>
    /// Event to receive the trade tick updates
    /// </summary>
    event TradeTickUpdateEventHandler TradeTickUpdateReceived;

    /// <summary>
    /// Event invoked to notify the application about the outcome of the fetch subscription request
    /// </summary>
    event FXBenchmarkPriceSubscriptionResponseEventHandler FXBenchmarkPriceSubscriptionResponseReceived;

    /// <summary>
    /// Event invoked for notifying the application about mid rate updates. 
    /// Following are the properties which can be accessed from the object being passed to the delegate function.<br></br> 
    /// <b>RatesInformation</b> : Collection of rates in a tenor by tenor format
    /// </summary>
    event FXBenchmarkPriceUpdateEventHandler FXBenchmarkPriceUpdateReceived;

    #endregion

    #region Portfolio Monitoring

    /// <summary>
    /// Event invoked to notify the position data subscription request status
    /// </summary>
    event PositionSubscriptionResponseEventHandler PositionSubscriptionResponseReceived;

    /// <summary>
    /// Event invoked to notify the position data unsubscription request status
    /// </summary>
    event PositionSubscriptionResponseEventHandler PositionUnSubscriptionResponseReceived;

    /// <summary>
    /// Event invoked to notify the application about the outcome of the swap point subscription request
    /// </summary>
    event SwapPointsSubscriptionResponseEventHandler SwapPointsSubscriptionResponseReceived;

    /// <summary>
    /// Event invoked to notify subscribed users for Account details update.
    /// Following are the properties which can be accessed from the object being passed to the delegate function.<br></br> 
    /// <b>InitialMargin</b> : Initial Margin<br></br>
    /// <b>MarginCallPercent</b> : Margin Call Percent<br></br>
    /// <b>StopOutPercent</b> : Stop Out Percent <br></br>
    /// <b>UsedMargin</b> : Used margin<br></br>
    /// <b>Margin</b> : Margin<br></br>
    /// <b>RealisedProfitByPL</b> : Realised profit by P&L<br></br>
    /// <b>UnRealisedProfitByPL</b> : Unrealised profit by P&L<br></br>
    /// <b>RealisedProfitByMarketPrice</b> : Realised profit by market price<br></br>
    /// <b>UnRealisedProfitByMarketPrice</b> : Unrealised profit by market price<br></br>
    /// <b>USDBalance</b> : USD balance<br></br>
    /// <b>EquivalentBalance</b> : Equivalent balance<br></br>
    /// <b>MarginUsagePercent</b> : Margin usage<br></br>
    /// <b>AccountBalance</b> : Account balance<br></br>
    /// <b>FreeMargin</b> : Free margin<br></br>
    /// <b>EquivalentCCY</b> : Equivalent currency<br></br>
    /// <b>RealisedProfitLoss</b> : Realised profit or loss<br></br>
    /// <b>UnrealisedProfitLoss</b> : Unrealised profit or loss<br></br>
    /// <b>TotalProfitLoss</b> : Total profit or loss<br></br>
    /// <b>ProfitLoss</b> : Profit / loss<br></br>
    /// <b>ProfitLossPercent</b> : Profit / loss percent<br></br>
    /// <b>EquivalentProfitLoss</b> : Equivalent profit / loss
    /// <b>UserId</b> : User Id 
    /// </summary>
    event AccountDetailsUpdateEventHandler AccountDetailsUpdateReceived;

    /// <summary>
    /// Event invoked to notify the application about a position update 
    /// </summary>
    /// <exception cref="GridAPIEventCaughtException"> An exception generated as part of the user callback code execution</exception> 
    event PositionsUpdateEventHandler PositionsUpdateReceived;

    /// <summary>
    /// Event invoked to notify the application about an order book update
    /// </summary>
    event OrderBookUpdateEventHandler OrderBookUpdateReceived;

    /// <summary>
    /// Event invoked to notify the application about the swap points update corresponding to a market type
    /// </summary> 
    event SwapPointsUpdateEventHandler SwapPointsUpdateReceived;

    /// <summary>
    /// Event raised upon receiving the chief dealer notifications
    /// </summary>
    event ChiefDealerNotificationEventHandler ChiefDealerNotificationsReceived;

    #endregion

    #region Order Management

    /// <summary>
    /// Event to receive the <see cref="IGridAPIClient.SubmitOrder(OrderRequest)"/> response
    /// </summary>
    /// <remarks>Order submission is an asynchronous request. <br></br>
    /// Order creation on the server side gets confirmed using a response event
    /// Following information would be returned as part of the response event args: <br></br>
    /// <b>RejectCode</b>      -  Code identifying the reason for order submission rejection, in case of failure<br></br>
    /// <b>RejectMessage</b>   -  Message informing the reason for order submission failure, if any<br></br>
    /// <b>ClientReferenceId</b>  -  Client Reference ID passed in the request object, for cross referencing ease<br></br>
    /// <b>OrderState</b>      -  State of the order upon submission
    /// </remarks>
    event OrderSubmissionAckEventHandler OrderSubmissionAcknowledged;

    /// <summary>
    /// Event to receive the <see cref="IGridAPIClient.SubmitOrderBatch(List)"/> response
    /// </summary>
    event OrderBatchSubmissionAckEventHandler OrderBatchSubmissionAcknowledged;


    /// <summary>
    /// Event invoked to notify the client about updates corresponding to an Order
    /// </summary>
    /// <remarks>
    /// Order Updates specify the order status as it proceeds along in the order lifecycle. <br></br>
    /// They are returned as part of the response event, truncating the state and status fields, indicating where exactly in the life-cycle the request currently is.
    /// </remarks>
    /// <exception cref="GridAPIEventCaughtException"> An exception generated as part of the user callback code execution</exception> 
    event OrderUpdateEventHandler OrderUpdateReceived;

    /// <summary>
    /// Event invoked to notify the client about updates corresponding to a pending trade
    /// </summary>
    /// <exception cref="GridAPIEventCaughtException"> An exception generated as part of the user callback code execution</exception> 
    event TradeUpdateEventHandler PendingTradesReceived;


    /// <summary>
    /// Event to receive the response coresponding to <see cref="IGridAPIClient.QueryActiveOrders(bool)"/> request
    /// </summary>
    event ActiveOrderQueryEventHandler ActiveOrdersReceived;

    /// <summary>
    /// Raised when a trade history download completes.
    /// </summary>
    event TradeHistoryDownloadEventHandler TradeHistoryDownloaded;

    /// <summary>
    /// Event to receive the response corresponding to <see cref="IGridAPIClient.CancelOrder(OrderCancellationRequest)"/>
    /// </summary>
    /// <remarks>Order cancellation is an asynchronous request. <br></br>
    /// Order cancellation confirmation from the server comes through a response event
    /// Following information would be returned as part of the event args corresponding to the response event: <br></br>
    /// <b>RejectCode</b>      -  Code identifying the reason for order cancellation rejection, in case of failure<br></br>
    /// <b>RejectMessage</b>   -  Message informing the reason for order cancellation failure, if any<br></br>
    /// <b>ClientReferenceId</b>  - Unique identification number for the client request<br></br>
    /// <b>OrderId</b>		   - Order Id being passed in the request object for cross referencing ease <br></br>
    /// <b>IsSuccessful</b>    -  Indicates whether the operation has succeeded
    /// </remarks>
    event OrderCancellationAckEventHandler OrderCancellationAcknowledged;

    /// <summary>
    /// Event to receive the response corresponding to <see cref="IGridAPIClient.CancelOrderBatch(OrderBatchCancellationRequest)"/>
    /// </summary>
    /// <remarks>Order cancellation is an asynchronous request. <br></br>
    /// Order cancellation confirmation from the server comes through a response event
    /// Following information would be returned as part of the event args corresponding to the response event: <br></br>
    /// <b>RejectCode</b>      -  Code identifying the reason for order cancellation rejection, in case of failure<br></br>
    /// <b>RejectMessage</b>   -  Message informing the reason for order cancellation failure, if any<br></br>
    /// <b>ClientReferenceId</b>  - Unique identification number for the client request<br></br>
    /// <b>OrderId</b>		   - Order Id being passed in the request object for cross referencing ease <br></br>
    /// <b>IsSuccessful</b>    -  Indicates whether the operation has succeeded
    /// </remarks>
    event OrderBatchCancellationAckEventHandler OrderBatchCancellationAcknowledged;

    /// <summary>
    /// Event to receive the suspend order API response
    /// This is an asynchronous request
    /// Following information would be returned as part of the event args corresponding to the response event: <br></br>
    /// <b>RejectCode</b>      -  Code identifying the reason for suspend order request rejection, in case of failure<br></br>
    /// <b>RejectMessage</b>   -  Message informing the reason for suspend order failure, if any<br></br>
    /// <b>OrderId</b>		   - Order Id being passed in the request object for cross referencing ease <br></br>
    /// <b>IsSuccessful</b>    -  Indicates whether the operation has succeeded
    /// </summary>
    event SuspendResumeOrderAckEventHandler SuspendOrderRequestAcknowledged;

    /// <summary>
    /// Event to receive the resume of the suspended order response
    /// This is an asynchronous request
    /// Following information would be returned as part of the event args corresponding to the response event: <br></br>
    /// <b>RejectCode</b>      -  Code identifying the reason for resume order request rejection, in case of failure<br></br>
    /// <b>RejectMessage</b>   -  Message informing the reason for resume order failure, if any<br></br>
    /// <b>OrderId</b>		   - Order Id being passed in the request object for cross referencing ease <br></br>
    /// <b>IsSuccessful</b>    -  Indicates whether the operation has succeeded
    /// </summary>
    event SuspendResumeOrderAckEventHandler ResumeOrderRequestAcknowledged;

    /// <summary>
    /// Event to receive the <see cref="IGridAPIClient.AmendOrder(WorkingOrderAmendmentRequest)"/> response
    /// </summary>
    /// <remarks>Order amendment is an asynchronous request. <br></br>
    /// Order amendment confirmation from the server comes through a response event
    /// Following information would be returned as part of the event args corresponding to the response event: <br></br>
    /// <b>RejectCode</b>      -  Code identifying the reason for order amendment rejection, in case of failure<br></br>
    /// <b>RejectMessage</b>   -  Message informing the reason for order amendment failure, if any<br></br>
    /// <b>ClientReferenceId</b>  - Unique identification number for the client request<br></br>
    /// <b>OrderId</b>		   - Order Id being passed in the request object for cross referencing ease <br></br>
    /// <b>IsSuccessful</b>    -  Indicates whether the operation has succeeded
    /// </remarks>
    event OrderAmendmentAckEventHandler OrderAmendmentRequestAcknowledged;

    /// <summary>
    /// Event to receive the response corresponding to <see cref="IGridAPIClient.AcknowledgeTrade(string)"/>
    /// </summary>
    /// <remarks>
    /// Following information would be returned as part of the response event: <br></br>
    /// <b>Message</b>         -  Feedback message, if any. for success or failure<br></br>
    /// <b>IsSuccessful</b>    -  Indicates whether the trade acknowledgement request has succeeded
    /// </remarks>
    event TradeAckEventHandler TradeAckResponseReceived;

    #endregion

    #region Request for Stream (RFS)
    /// <summary>
    /// Event to receive the response corresponding to <see cref="IGridAPIClient.SendRFSPriceRequest(RFSPriceRequest)"/>
    /// </summary>
    /// <remarks>Price request submission is an asynchronous request. <br></br>
    /// Price request rejection/cancellation comes through a response event
    /// </remarks>
    event RFSResponseEventHandler RFSPriceRequestAcknowledged;

    /// <summary>
    /// Event to receive the response corresponding to <see cref="IGridAPIClient.SendRFSTradeRequest(RFSTradeRequest)"></see>
    /// </summary>
    event RFSResponseEventHandler RFSTradeRequestAcknowledged;

    /// <summary>
    /// Event to receive the response corresponding to <see cref="IGridAPIClient.CancelRFSPrice(string)"/>
    /// </summary>
    event RFSResponseEventHandler RFSPriceCancellationAcknowledged;

    /// <summary>
    /// Event invoked for notifying the client about LL/RFS price updates 
    /// Following are the properties which can be accessed from the object being passed to the delegate function.<br></br>
    /// <b>RequestData</b> : Contains the price information wrapped in a readonly object<br></br>
    /// <b>OrderBook</b> : Orderbook information for the corresponding LL/RFS order
    /// </summary>
    event RFSPriceUpdateEventHandler RFSPriceUpdateReceived;

    /// <summary>
    /// Event invoked for notifying the client about a traded LL/RFS order 
    /// </summary>
    event RFSTradeNotificationEventHandler RFSTradeNotificationReceived;

    /// <summary>
    /// Event invoked for notifying the client about the LL/RFS order lifecycle
    /// </summary>
    event RFSRequestStateEventHandler RFSRequestStateUpdated;

    #endregion

    #region UX (Order Ticket)

    /// <summary>
    /// Event triggered during daily roll over. At 5PM EST on each business day 
    /// </summary>
    event TradeDateUpdateEventHandler TradeDateChanged;

    /// <summary>
    /// Event raised for the value date update corresponding to the subscribed markets
    /// </summary>
    event ValueDateUpdateEventHandler ValueDateUpdateReceived;

    /// <summary>
    /// Event notifying the execution mode change for the order
    /// </summary>
    event OrderExecutionChangedEventHandler OrderExecutionChanged;

    /// <summary>
    /// Raised for broadcast alert messages.
    /// </summary>
    event BroadcastAlertMessageEventHandler BroadcastAlertMessageReceived;

    #endregion
    #region General OTC submissions

    /// <summary>
    /// Event raised upon receipt of the risk warehouse settings
    /// </summary>
    event RiskWarehouseSettingsEventHandler RiskWarehouseSettingsReceived;

    /// <summary>
    /// Event raised upon receipt of the risk policy rules details
    /// </summary>
    event RiskPolicyRulesEventHandler RiskPolicyRulesReceived;

    /// <summary>
    /// Event raised upon receipt of the risk policy updates
    /// </summary>
    event RiskWarehouseDataUpdatesEventHandler RiskWarehouseDataUpdatesReceived;

    /// <summary>
    /// Event to notify the receipt of risk mode update response
    /// </summary>
    event EventHandler<RiskWarehouseRiskModeUpdateEventArgs> RiskWarehousePolicyRiskModeUpdateAcknowledged;

    #endregion

    #region Market Maker

    /// <summary>
    /// Response to SubscribeForMarketMakerUpdates.
    /// </summary>
    event ResponseEventHandler MarketMakerSubscriptionResponseReceived;

    /// <summary>
    /// Event notifying the update for the core prices
    /// </summary>
    event MarketMakerCorePriceUpdateEventHandler MarketMakerCorePriceUpdatesReceived;

    /// <summary>
    /// Event notifying the update for the tiered prices
    /// </summary>
    event MarketMakerTierPricesEventHandler MarketMakerTierPricesReceived;

    /// <summary>
    /// Event notifying the update for the market maker currency pairs
    /// </summary>
    event MarketMakerCcyPairUpdateEventHandler MarketMakerCcyPairUpdatesReceived;

    /// <summary>
    /// Event notifying the update for the market maker liquidity providers data
    /// </summary>
    event MarketMakerProviderDataUpdateEventHandler MarketMakerProviderDataUpdatesReceived;

    /// <summary>
    /// Event notifying the update for the core prices settings
    /// </summary>
    event MarketMakerCorePriceSettingsUpdateEventHandler MarketMakerCorePriceSettingsUpdateReceived;

    /// <summary>
    /// Event notifying the update for the market maker tiered prices settings
    /// </summary>
    event MarketMakerTieredPricesUpdateEventHandler MarketMakerTieredPricesUpdateReceived;

    /// <summary>
    /// Event notifying the update for the market maker customer spreads settings
    /// </summary>
    event MarketMakerCustomerSpreadsUpdateEventHandler MarketMakerCustomerSpreadsUpdateReceived;

    /// <summary>
    /// Event notifying the update for the market maker channel settings
    /// </summary>
    event MarketMakerChannelUpdateEventHandler MarketMakerChannelUpdateReceived;
    #endregion
    /// <summary>
    /// Event notifying the disconnection with the primary server
    /// Ops could set the connection type to be Primary or Seconary
    /// In the former, the session will not get disconnected
    /// </summary>
    event EventHandler PrimaryServerDisconnected;

    /// <summary>
    /// Event notifying the diconnection with the secondary server
    /// </summary>
    event EventHandler SecondaryServerDisconnected;

    /// <summary>
    /// Raised when the session is disconnected.
    /// </summary>
    event SessionDisconnectionEventHandler SessionDisconnected;

    /// <summary>
    /// Raised for trade cancellations.
    /// </summary>
    event TradeUpdateEventHandler TradeCancellationsReceived;

    /// <summary>
    /// Raised for trade amendments.
    /// </summary>
    event TradeUpdateEventHandler TradeAmendmentReceived;

    /// <summary>
    /// Event to receive the manual RFQ updates
    /// </summary>
    event ManualRFQUpdateEventHandler ManualRFQUpdatesReceived;

    /// <summary>
    /// Event to receive subscription response.
    /// </summary>
    event ResponseEventHandler ManualRFQSubscriptionResponseReceived;

    /// <summary>
    /// Event to receive response for edit quote  
    /// </summary>
    event MRFQResponseEventHandler ManualRFQBeginQuoteEditResponseReceived;

    /// <summary>
    /// Event is to identify the web socket disconnection.
    /// </summary>
    event EventHandler WebSocketDisonnected;
    #endregion
  }
}
