/*
 * Builds and sends HTTP requests for open orders, trades, trade history, market snapshots,
 * reference users, risk warehouse settings and data, and market maker configuration. Each method
 * starts from conProps.GetHTTPServerURL(), fills $NAME$ placeholders in a path template with
 * String.Replace, wraps the URL in a RequestState tagged with a RequestType, logs it and hands it
 * to httpManager.SendRequest. Fire-and-forget methods return as soon as the request is handed off,
 * so their outcome reaches only code that handles that RequestType. Blocking methods put an
 * AutoResetEvent in AdditionalData, wait on it, and then read IsSuccessful, ResposeText and
 * ErrorCode from the same RequestState to build their result. QueryTradeHistory shares
 * tradeHistoryQueryInProgress and tradeHistoryQueryTimer with the rest of the class, so another
 * trade history query is refused while that flag is set.
 */
using BrameVan.Portable.Utils;
using System;
using System.Collections.Generic;
using System.Threading;

namespace BrameVan.Portable.GridAPI
{
    public abstract partial class GridAPIClientBase : IGridAPIClient
    {
        #region Query Open Orders

        /// <summary>
        /// Since we cannot directly subscribe to order updates, this method is used to periodically query 
        /// for current trades if orderId is set.
        /// </summary>
        public Boolean QueryOrderDetails(List<String> OrderIdList)
        {
            // Null and empty lists are both rejected with a warning and false, so no request is
            // sent with an empty orderIds value. A true result means only that the request was
            // handed to httpManager, not that the server answered.
            if (OrderIdList == null || OrderIdList.Count == 0)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, "FX Grid Client API: Query to get trade list for open orders not sent as no order listed in the request.");
                return false;
            }
            //Construct HTTP Request
            String url = conProps.GetHTTPServerURL() + "/fxi/fxiapi/order/getOrdersByOrderId?" + "orderIds=$ORDER_IDS$" + "&ts=$TIME_STAMP$";
            // This accumulator holds the comma-joined IDs, and the loop uses its emptiness to
            // decide whether a comma is needed before the next ID.
            String orderListString = String.Empty;

            foreach (String orderId in OrderIdList)
            {
                // Example: ["A1","B2","C3"] gives "A1", then "A1,B2", then "A1,B2,C3". Because the
                // test looks at the accumulator and not at the position, an empty first ID leaves
                // it empty, so ["","B2"] gives "B2".
                if (String.IsNullOrEmpty(orderListString))
                {
                    orderListString = orderId;
                }
                else
                {
                    orderListString = orderListString + "," + orderId;
                }
            }
            // IDs are inserted exactly as given, with no URL encoding applied here.
            url = url.Replace("$ORDER_IDS$", orderListString);
            // Ticks gives the ts parameter a different value for calls made at different moments.
            url = url.Replace("$TIME_STAMP$", DateTime.Now.Ticks.ToString());

            // No wait event is attached, so the method does not wait for a reply; the result is
            // visible only to code that handles OrderDetailsQuery.
            RequestState reqState = new RequestState { Type = RequestType.OrderDetailsQuery, Method = MethodType.GET, Url = url };
            //Send request to server
            MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, "FX Grid Client API: Sending request to get trade list for open orders...\r\n" + url);
            httpManager.SendRequest(reqState);
            return true;
        }

        public Boolean QueryTradeDetails(List<String> TradeIdList)
        {
            // Uses the same guard as QueryOrderDetails: a null or empty list gets a warning and
            // false, and no request is sent.
            if (TradeIdList == null || TradeIdList.Count == 0)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, "FX Grid Client API: Query to get trade details not sent as no trade Id listed in th request.");
                return false;
            }
            //Construct HTTP Request
            String url = conProps.GetHTTPServerURL() + "/fxi/fxiapi/trade/getTradesByTradeId?" + "tradeIds=$TRADE_ID$";
            String tradeListString = String.Empty;

            // Joins the IDs with the same accumulator rule as QueryOrderDetails, so ["T1","T2"]
            // gives "T1,T2".
            foreach (String tradeId in TradeIdList)
            {
                if (String.IsNullOrEmpty(tradeListString))
                {
                    tradeListString = tradeId;
                }
                else
                {
                    tradeListString = tradeListString + "," + tradeId;
                }
            }
            url = url.Replace("$TRADE_ID$", tradeListString);

            RequestState reqState = new RequestState { Type = RequestType.TradeDetailsQuery, Method = MethodType.GET, Url = url };
            // The ID list travels with the request in AdditionalData, the slot the blocking
            // methods use for their wait event; nothing in this method waits on it.
            reqState.AdditionalData = TradeIdList;
            //Send request to server
            MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, "FX Grid Client API: Sending request to get pending trade details...\r\n" + url);
            httpManager.SendRequest(reqState);
            return true;
        }

        /// <summary>
        /// Returns nothing, so callers cannot see whether the request was sent or answered.
        /// </summary>
        public void QueryActiveOrders(Boolean IncludeOrgOrders)
        {
            //Construct HTTP Request
            String url = conProps.GetHTTPServerURL() + "/fxi/fxiapi/order/active?" + "orgLevel=$ORG_ORDERS$&enrichTrades=true" + "&ts=$TIME_STAMP$";
            url = url.Replace("$TIME_STAMP$", DateTime.Now.Ticks.ToString());
            // IncludeOrgOrders only switches orgLevel between true and false; enrichTrades is
            // always true.
            if (IncludeOrgOrders)
            {
                url = url.Replace("$ORG_ORDERS$", "true");
            }
            else
            {
                url = url.Replace("$ORG_ORDERS$", "false");
            }
            RequestState reqState = new RequestState { Type = RequestType.ActiveOrderQuery, Method = MethodType.GET, Url = url };

            //Send request to server
            MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, LogLevels.LVL_FULLDEBUG, "FX Grid Client API: Sending request to get persistent orders...\r\n" + url);
            httpManager.SendRequest(reqState);
            return;
        }
        #endregion

        #region Query Trade History
        /// <summary>
        /// Returns false without sending while tradeHistoryQueryInProgress is set. The check covers
        /// both query kinds, even though only the extended kind sets the flag below.
        /// </summary>
        public Boolean QueryTradeHistory(TradeHistoryRequest TradeHistoryRequestObj)
        {
            if (tradeHistoryQueryInProgress)
            {
                return false;
            }
            // UseTradeDetailsQuery selects between two endpoints. The tradeDetails endpoint has
            // fixed writeToFile, queryDataType and compaction options and gets date filters
            // appended below. The q endpoint is fixed to dateRange=Today and takes no other
            // filters.
            String url = conProps.GetHTTPServerURL()
                + (TradeHistoryRequestObj.UseTradeDetailsQuery ? "/fxi/fxiapi/trade/tradeDetails?writeToFile=true&queryDataType=B&compaction=true" + "&ts=$TIME_STAMP$" : "/fxi/fxiapi/trade/q?dateRange=Today" + "&ts=$TIME_STAMP$");
            url = url.Replace("$TIME_STAMP$", DateTime.Now.Ticks.ToString());
            //Construct HTTP Request
            RequestType requestType = RequestType.TradeHistoryQuery;
            if (TradeHistoryRequestObj.UseTradeDetailsQuery)
            {
                String queryString = String.Empty;
                // A non-zero FromTimestamp takes precedence, and FromDate and ToDate are then
                // ignored entirely.
                if (TradeHistoryRequestObj.FromTimestamp != 0)
                {
                    //UTC time received from UI
                    DateTime fromDateInUTC = CommonUtils.GetUTCTimeFromMs(TradeHistoryRequestObj.FromTimestamp);
                    // FromTimestamp is converted from milliseconds to a UTC DateTime and formatted
                    // day-first with a space before the time. EscapeUriString encodes that space
                    // as %20.
                    queryString = "fromCreateDate=" + Uri.EscapeUriString(fromDateInUTC.ToString("dd-MM-yyyy HH:mm:ss")) + "&";
                }
                else
                {
                    // DateTime.MinValue marks a date as unset, so each date parameter is added
                    // only when it has been given.
                    if (TradeHistoryRequestObj.FromDate != DateTime.MinValue)
                    {
                        queryString = "fromDate=" + TradeHistoryRequestObj.FromDate.ToString("dd-MM-yyyy") + "&";
                    }
                    if (TradeHistoryRequestObj.ToDate != DateTime.MinValue)
                    {
                        // Removes the separator left by fromDate before adding toDate with its own
                        // leading one. Trace with both dates set: "fromDate=F&" becomes
                        // "fromDate=F", and then "fromDate=F&toDate=T&".
                        queryString = queryString.TrimEnd('&');
                        queryString = queryString + "&toDate=" + TradeHistoryRequestObj.ToDate.ToString("dd-MM-yyyy") + "&";
                    }
                }
                // This final trim removes the trailing separator, so the example above ends as
                // "fromDate=F&toDate=T". If no date is set, queryString stays empty and the URL
                // ends in a bare "&".
                queryString = queryString.TrimEnd('&');
                url = url + "&" + queryString;
                // The extended query gets its own RequestType, separate from the today-only
                // TradeHistoryQuery.
                requestType = RequestType.ExtendedTradeHistoryQuery;
            }

            RequestState reqState = new RequestState { Type = requestType, Method = MethodType.GET, Url = url };

            //Send request to server
            MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, LogLevels.LVL_FULLDEBUG, "FX Grid Client API: Sending request to get trade history...\r\n" + url);
            // The flag and the timer are set before SendRequest, so a call made while this request
            // is outstanding is refused at the top of the method. The timer uses
            // TRADE_HISTORY_QUERY_TIMEOUT_INTERVAL as both due time and period. This method never
            // clears the flag.
            if (TradeHistoryRequestObj.UseTradeDetailsQuery)
            {
                tradeHistoryQueryInProgress = true;
                tradeHistoryQueryTimer.Change(TRADE_HISTORY_QUERY_TIMEOUT_INTERVAL, TRADE_HISTORY_QUERY_TIMEOUT_INTERVAL);
            }
            httpManager.SendRequest(reqState);
            return true;
        }
        #endregion

        #region Query Market Snapshot
        /// <summary>
        /// Blocks the caller and returns a parsed collection on success or an empty collection on
        /// failure, so the result is never null.
        /// </summary>
        public MarketSnapshotCollection QueryMarketSnapshot(String TradeId, MarketSnapshotQueryTradeTypes TradeType)
        {
            //Construct HTTP Request
            String url = conProps.GetHTTPServerURL() + "/fxi/fxiapi/snapshot/market?" + "tradeId=$TRADE_ID$&type=$TYPE$" + "&ts=$TIME_STAMP$";
            // TradeId and the converted TradeType are inserted without URL encoding.
            url = url.Replace("$TRADE_ID$", TradeId);
            url = url.Replace("$TYPE$", Converter.ConvertToString(TradeType));
            url = url.Replace("$TIME_STAMP$", DateTime.Now.Ticks.ToString());

            RequestState reqState = new RequestState { Type = RequestType.MarketSnapshotQuery, Method = MethodType.GET, Url = url };
            reqState.Timeout = 10 * 1000;   //Longer timeout for this query as its a big query.

            // The event starts unsignalled. It is stored in AdditionalData before sending so that
            // it travels with the request.
            AutoResetEvent autoEvent = new AutoResetEvent(false);
            reqState.AdditionalData = autoEvent;

            //Send request to server
            MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, LogLevels.LVL_FULLDEBUG, "FX Grid Client API: Sending request to get market snapshot:   " + url);
            httpManager.SendRequest(reqState);
            // WaitOne has no timeout of its own, so the calling thread stays blocked until the
            // event is set. Any limit comes from how the request side uses reqState.Timeout.
            autoEvent.WaitOne();
            if (reqState.IsSuccessful)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, LogLevels.LVL_FULLDEBUG, "FX Grid Client API: Market snapshot query complete." + Environment.NewLine + reqState.ResposeText);
                // The raw response text and the requested TradeType are both passed to the
                // collection's constructor.
                MarketSnapshotCollection snapshotCollection = new MarketSnapshotCollection(reqState.ResposeText, TradeType);
                return snapshotCollection;
            }
            else
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, LogLevels.LVL_FULLDEBUG, "FX Grid Client API: Market snapshot query failed. " + reqState.ErrorCode);
                // On failure only ErrorCode is logged, and the caller receives an empty collection
                // that it cannot tell apart from a successful empty reply.
                return new MarketSnapshotCollection();
            }
        }
        #endregion

        #region Query Mifid Users
        /// <summary>
        /// Blocks in the same way as QueryMarketSnapshot, but keeps the default request timeout and
        /// sends no ts parameter.
        /// </summary>
        public List<MifidEntity> QueryMifidUsers()
        {
            //Construct HTTP Request
            String url = conProps.GetHTTPServerURL() + "/fxi/fxiapi/refdata/mifid/users";

            RequestState reqState = new RequestState { Type = RequestType.MifidUsers, Method = MethodType.GET, Url = url };
            AutoResetEvent autoEvent = new AutoResetEvent(false);
            reqState.AdditionalData = autoEvent;

            //Send request to server
            MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, "FX Grid Client API: Sending request to get Mifid users ... \r\n" + url);
            httpManager.SendRequest(reqState);
            autoEvent.WaitOne();
            if (reqState.IsSuccessful)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, LogLevels.LVL_FULLDEBUG, "FX Grid Client API: Mifid Entities Query  response: " + reqState.ResposeText);
                // Parsing is done only for a successful request. The parsed list is returned as
                // produced.
                List<MifidEntity> entityList = MifidDataMessageProcessor.ParseMifidUsersResponse(reqState.ResposeText);
                return entityList;
            }
            else
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, LogLevels.LVL_FULLDEBUG, "FX Grid Client API: Mifid Entities Query failed due to http error. " + reqState.ErrorCode);
            }
            // Reached only after a failed request, so an HTTP error returns an empty list and not
            // null.
            return new List<MifidEntity>();
        }
        #endregion 

        #region Risk Warehouse Settings And Data
        /// <summary>
        /// The risk warehouse methods take the organisation from GlobalData.UserInfo, while the
        /// market maker methods below use loginRequest.Organization.
        /// </summary>
        public void GetRiskWarehouseSettings()
        {
            //Construct HTTP Request
            String url = conProps.GetHTTPServerURL() + "/fxi/rw/rwadmin/getOrgSettings?" + "orgName=$ORG$" + "&ts=$TIME_STAMP$";
            url = url.Replace("$ORG$", GlobalData.UserInfo.UserOrganizationName);
            url = url.Replace("$TIME_STAMP$", DateTime.Now.Ticks.ToString());

            RequestState reqState = new RequestState { Type = RequestType.RWSettingsQuery, Method = MethodType.GET, Url = url };

            //Send request to server
            MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, LogLevels.LVL_FULLDEBUG, "FX Grid Client API: Sending request to get risk warehouse settings data... " + url);
            // Fire-and-forget: the settings reply is left to the RWSettingsQuery handling.
            httpManager.SendRequest(reqState);
        }

        public void GetRiskPolicyRules(String PolicyName)
        {
            //Construct HTTP Request
            String url = conProps.GetHTTPServerURL() + "/fxi/rw/rwadmin/getCurrencyPairRiskRules?" + "orgName=$ORG$&policyName=$POLICY$" + "&ts=$TIME_STAMP$";
            url = url.Replace("$ORG$", GlobalData.UserInfo.UserOrganizationName);
            // PolicyName is inserted as given; a null value throws from String.Replace, and an
            // empty value leaves policyName blank.
            url = url.Replace("$POLICY$", PolicyName);
            url = url.Replace("$TIME_STAMP$", DateTime.Now.Ticks.ToString());

            RequestState reqState = new RequestState { Type = RequestType.RWCcyPairRiskRulesQuery, Method = MethodType.GET, Url = url };
            //Send request to server
            MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, LogLevels.LVL_FULLDEBUG, "FX Grid Client API: Sending request to get risk policy rules... " + url);
            httpManager.SendRequest(reqState);
        }

        public void GetRiskWarehouseDataUpdates(String CcyPairName)
        {
            //Construct HTTP Request
            String url = conProps.GetHTTPServerURL() + "/fxi/rw/warehouse/aggregate?" + "org=$ORG$&ccyPairs=$CCY_PAIRS$&bookingMode=B" + "&ts=$TIME_STAMP$";
            url = url.Replace("$ORG$", GlobalData.UserInfo.UserOrganizationName);
            // CcyPairName fills ccyPairs as a single value, and bookingMode is fixed at B.
            url = url.Replace("$CCY_PAIRS$", CcyPairName);
            url = url.Replace("$TIME_STAMP$", DateTime.Now.Ticks.ToString());

            RequestState reqState = new RequestState { Type = RequestType.RWSummaryQuery, Method = MethodType.GET, Url = url };

            //Send request to server
            MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, LogLevels.LVL_FULLDEBUG, "FX Grid Client API: Sending request to get risk warehouse snapshot & summary... " + url);
            httpManager.SendRequest(reqState);
        }

        public bool UpdateRiskWarehousePolicyRiskMode(String CcyPair, RiskModes RiskMode)
        {
            bool isSuccess = false;
            // A null or empty pair returns false without building a URL or sending anything.
            if (String.IsNullOrEmpty(CcyPair))
            {
                return isSuccess;
            }
            try
            {
                //Construct HTTP Request
                String url = conProps.GetHTTPServerURL() + "/fxi/rw/rwadmin/updateCPRiskMode?" + "orgName=$ORG$&currencyPair=$CCY_PAIR$&riskMode=$MODE$" + "&ts=$TIME_STAMP$";
                url = url.Replace("$ORG$", GlobalData.UserInfo.UserOrganizationName);
                url = url.Replace("$CCY_PAIR$", CcyPair);
                // The RiskModes value is turned into its query string form by Converter before it
                // is substituted into the URL.
                url = url.Replace("$MODE$", Converter.ConvertToString(RiskMode));
                url = url.Replace("$TIME_STAMP$", DateTime.Now.Ticks.ToString());
                RequestState reqState = new RequestState { Type = RequestType.RWUpdateRiskMode, Method = MethodType.POST, Url = url };
                // Update calls share MARKET_MAKER_UPDATE_QUERY_TIMEOUT in place of the default
                // timeout.
                reqState.Timeout = MARKET_MAKER_UPDATE_QUERY_TIMEOUT;
                //Send request to server
                MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, "FX Grid Client API: Sending request to update risk warehouse policy risk mode request: " + url);
                httpManager.SendRequest(reqState);
                // True means only that SendRequest returned without throwing. The server's reply
                // is not awaited, so an update the server rejects still returns true here.
                isSuccess = true;
            }
            catch (Exception e)
            {
                // An exception from building or sending the request is logged here, and isSuccess
                // stays false.
                MessageLogger.Instance.LogException(MessageLogTypes.WARNING, "FX Grid Client API: Exception at FXGridClientAPI.UpdateRiskWarehousePolicyRiskMode.", e);
            }
            return isSuccess;
        }
        #endregion

        #region Market Maker

        public void SubscribeForMarketMakerUpdates()
        {
            //Construct HTTP Request
            String url = conProps.GetHTTPServerURL() + "/fxi/fxiapi/marketMaker/subscribe";

            // The subscription is a POST with no body and a 5 * 1000 timeout. The method returns
            // at once, so any updates arrive through MarketMakerSubscription handling.
            RequestState reqState = new RequestState { Type = RequestType.MarketMakerSubscription, Method = MethodType.POST, Url = url };
            reqState.Timeout = 5 * 1000;

            //Send request to server
            MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, LogLevels.LVL_FULLDEBUG, "FX GridAPI Client API: Sending subscription request for market maker updates..." + url + " Request Id: " + reqState.ReqId);
            httpManager.SendRequest(reqState);
        }

        public void ToggleMarketMakerPriceUpdates(String CcyPairName, Boolean TurnPricesOff)
        {
            //Construct HTTP Request
            String url = conProps.GetHTTPServerURL() + "/fxi/admin/marketmaker/coreprice/pricing/updatePricingStatus?" + "brokerOrgName=$ORG$&ccyPair=$CCY_PAIR$&value=$ONOFF$";
            // The flag is inverted into the query value: TurnPricesOff=true sends value=false, and
            // TurnPricesOff=false sends value=true.
            String priceStatus = (TurnPricesOff) ? "false" : "true";
            // brokerOrgName comes from the login request's organisation, as in the other market
            // maker calls.
            url = url.Replace("$ORG$", loginRequest.Organization);
            url = url.Replace("$CCY_PAIR$", CcyPairName);
            url = url.Replace("$ONOFF$", priceStatus);

            RequestState reqState = new RequestState { Type = RequestType.MarketMakerPriceUpdateToggle, Method = MethodType.POST, Url = url };

            //Send request to server
            MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, LogLevels.LVL_FULLDEBUG, "FX GridAPI Client API: Sending request to toggle market maker price updates..." + url + " Request Id: " + reqState.ReqId);
            httpManager.SendRequest(reqState);
        }

        /// <summary>
        /// Blocks until the event is set and then builds the response from ResposeText without
        /// checking IsSuccessful, so the response type's constructor receives whatever text the
        /// request ended with.
        /// </summary>
        public MarketMakerCcyPairQueryResponse GetMarketMakerCcyPairs()
        {
            //Construct HTTP Request
            String url = conProps.GetHTTPServerURL() + "/fxi/admin/marketmaker/coreprice/broker/get?" + "brokerOrgName=$BROKER$";
            url = url.Replace("$BROKER$", loginRequest.Organization);

            RequestState reqState = new RequestState { Type = RequestType.MarketMakerCcyPairsQuery, Method = MethodType.GET, Url = url };
            AutoResetEvent autoEvent = new AutoResetEvent(false);
            reqState.AdditionalData = autoEvent;

            //Send request to server
            MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, LogLevels.LVL_FULLDEBUG, "FX GridAPI Client API: Sending request to get market maker ccy pairs..." + url + " Request Id: " + reqState.ReqId);
            httpManager.SendRequest(reqState);
            autoEvent.WaitOne();

            MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, LogLevels.LVL_FULLDEBUG, "FX GridAPI Client API: Market maker ccy pairs query response received for Request Id: " + reqState.ReqId + " is:  " + reqState.ResposeText);
            MarketMakerCcyPairQueryResponse response = new MarketMakerCcyPairQueryResponse(reqState.ResposeText);
            return response;
        }

        public Boolean UpdateMarketMakerCcyPairs(List<String> CcyPairList)
        {
            // Starts false and becomes true only if the request succeeded and the parsed reply
            // reports success.
            Boolean isSuccess = false;
            //Construct HTTP Request
            String url = conProps.GetHTTPServerURL() + "/fxi/admin/marketmaker/coreprice/broker/create";
            //Post data
            String postData = RequestMessageBuilder.CreateMarketMakerCcyPairUpdateRequest(loginRequest.Organization, CcyPairList);

            RequestState reqState = new RequestState { Type = RequestType.MarketMakerCcyPairsUpdate, Method = MethodType.POST, Url = url };
            reqState.Timeout = MARKET_MAKER_UPDATE_QUERY_TIMEOUT;
            reqState.PostData = postData;
            AutoResetEvent autoEvent = new AutoResetEvent(false);
            reqState.AdditionalData = autoEvent;

            //Send request to server
            MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, LogLevels.LVL_FULLDEBUG, "FX GridAPI Client API: Sending request to update market maker ccy pairs..." + url + " Request Id: " + reqState.ReqId + Environment.NewLine + postData);
            httpManager.SendRequest(reqState);
            // Blocks until the event in AdditionalData is set; the body is parsed only after that.
            autoEvent.WaitOne();

            MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, LogLevels.LVL_FULLDEBUG, "FX GridAPI Client API: Market maker ccy pairs update response received for Request Id: " + reqState.ReqId + " is: " + reqState.ResposeText);
            //Check response
            if (reqState.IsSuccessful)
            {
                // This is the only update here that parses through MarketMakerMessageProcessor;
                // the other updates construct BaseResponse directly. Success needs both the
                // transport result and the parsed reply's IsSuccessful.
                BaseResponse response = MarketMakerMessageProcessor.ParseCcyPairUpdateResponse(reqState.ResposeText);
                isSuccess = (response != null && response.IsSuccessful) ? true : false;
            }
            return isSuccess;
        }

        /// <summary>
        /// Blocks like GetMarketMakerCcyPairs and likewise builds its response from ResposeText
        /// whether or not the request succeeded.
        /// </summary>
        public MarketMakerProviderQueryResponse GetMarketMakerProviders(String CcyPairName)
        {
            //Construct HTTP Request
            String url = conProps.GetHTTPServerURL() + "/fxi/admin/marketmaker/coreprice/provider/get?" + "brokerOrgName=$BROKER$&ccyPair=$CCYPAIR$";
            url = url.Replace("$BROKER$", loginRequest.Organization);
            url = url.Replace("$CCYPAIR$", CcyPairName);

            RequestState reqState = new RequestState { Type = RequestType.MarketMakerProvidersQuery, Method = MethodType.GET, Url = url };
            AutoResetEvent autoEvent = new AutoResetEvent(false);
            reqState.AdditionalData = autoEvent;

            //Send request to server
            MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, LogLevels.LVL_FULLDEBUG, "FX GridAPI Client API: Sending request to get market maker providers..." + url + " Request Id: " + reqState.ReqId);
            httpManager.SendRequest(reqState);
            autoEvent.WaitOne();

            MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, LogLevels.LVL_FULLDEBUG, "FX GridAPI Client API: Market maker providers query response received for Request Id: " + reqState.ReqId + " is: " + reqState.ResposeText);
            MarketMakerProviderQueryResponse response = new MarketMakerProviderQueryResponse(reqState.ResposeText);
            return response;
        }

        /// <summary>
        /// Posts the provider list for one pair and blocks until the reply, returning true only
        /// when both the request and the reply body report success.
        /// </summary>
        public Boolean UpdateMarketMakerProviders(String CcyPairName, List<MarketMakerProviderData> ProviderDataList)
        {
            Boolean isSuccess = false;
            //Construct HTTP Request
            String url = conProps.GetHTTPServerURL() + "/fxi/admin/marketmaker/coreprice/provider/create";
            //Post data
            String postData = RequestMessageBuilder.CreateMarketMakerProviderUpdateRequest(loginRequest.Organization, CcyPairName, ProviderDataList);

            RequestState reqState = new RequestState { Type = RequestType.MarketMakerProvidersUpdate, Method = MethodType.POST, Url = url };
            reqState.PostData = postData;
            reqState.Timeout = MARKET_MAKER_UPDATE_QUERY_TIMEOUT;
            AutoResetEvent autoEvent = new AutoResetEvent(false);
            reqState.AdditionalData = autoEvent;

            //Send request to server
            MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, LogLevels.LVL_FULLDEBUG, "FX GridAPI Client API: Sending request to update market maker providers..." + url + " Request Id: " + reqState.ReqId + Environment.NewLine + postData);
            httpManager.SendRequest(reqState);
            autoEvent.WaitOne();

            MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, LogLevels.LVL_FULLDEBUG, "FX GridAPI Client API: Market maker providers update response received for Request Id: " + reqState.ReqId + " is: " + reqState.ResposeText);
            //Check response
            if (reqState.IsSuccessful)
            {
                // The body is parsed only when the transport succeeded; a failed request returns
                // false without looking at ResposeText.
                BaseResponse response = new BaseResponse(reqState.ResposeText);
                isSuccess = (response != null && response.IsSuccessful) ? true : false;
            }
            return isSuccess;
        }

        /// <summary>
        /// Uses the same blocking query pattern as the other market maker getters, keyed by broker
        /// organisation and pair.
        /// </summary>
        public MarketMakerTieredPricesConfigQueryResponse GetMarketMakerTieredPricesConfig(String CcyPairName)
        {
            //Construct HTTP Request
            String url = conProps.GetHTTPServerURL() + "/fxi/admin/marketmaker/coreprice/tierprice/get?" + "brokerOrgName=$BROKER$&ccyPair=$CCYPAIR$";
            url = url.Replace("$BROKER$", loginRequest.Organization);
            url = url.Replace("$CCYPAIR$", CcyPairName);

            RequestState reqState = new RequestState { Type = RequestType.MarketMakerTieredPriceConfigQuery, Method = MethodType.GET, Url = url };
            AutoResetEvent autoEvent = new AutoResetEvent(false);
            reqState.AdditionalData = autoEvent;
            //Send request to server
            MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, LogLevels.LVL_FULLDEBUG, "FX GridAPI Client API: Sending request to get market maker tiered prices configuration..." + url + " Request Id: " + reqState.ReqId);
            httpManager.SendRequest(reqState);
            autoEvent.WaitOne();

            MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, LogLevels.LVL_FULLDEBUG, "FX GridAPI Client API: Market maker tiered prices configuration query response received for Request Id: " + reqState.ReqId + " is: " + reqState.ResposeText);
            // The constructor receives ResposeText without any IsSuccessful check.
            MarketMakerTieredPricesConfigQueryResponse response = new MarketMakerTieredPricesConfigQueryResponse(reqState.ResposeText);
            return response;
        }

        /// <summary>
        /// Posts the tiered price configuration and blocks for the reply, with success decided the
        /// same way as in UpdateMarketMakerProviders.
        /// </summary>
        public Boolean UpdateMarketMakerTieredPricesConfig(MarketMakerCoreTieredPricesSettings CoreTieredPricesConfig)
        {
            Boolean isSuccess = false;
            //Construct HTTP Request
            String url = conProps.GetHTTPServerURL() + "/fxi/admin/marketmaker/coreprice/tierprice/create";
            //Post data
            String postData = RequestMessageBuilder.CreateMarketMakerTieredPricesConfigUpdateRequest(loginRequest.Organization, CoreTieredPricesConfig);

            RequestState reqState = new RequestState { Type = RequestType.MarketMakerTieredPriceConfigUpdate, Method = MethodType.POST, Url = url };
            reqState.PostData = postData;
            reqState.Timeout = MARKET_MAKER_UPDATE_QUERY_TIMEOUT;
            AutoResetEvent autoEvent = new AutoResetEvent(false);
            reqState.AdditionalData = autoEvent;
            //Send request to server
            MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, LogLevels.LVL_FULLDEBUG, "FX GridAPI Client API: Sending request to update market maker tiered prices configuration..." + url + " Request Id: " + reqState.ReqId + Environment.NewLine + postData);
            httpManager.SendRequest(reqState);
            autoEvent.WaitOne();

            MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, LogLevels.LVL_FULLDEBUG, "FX GridAPI Client API: Market maker tiered prices configuration update response received for Request Id: " + reqState.ReqId + " is: " + reqState.ResposeText);
            //Check response
            if (reqState.IsSuccessful)
            {
                // The reply body's IsSuccessful decides the result, and only after the request
                // itself has succeeded.
                BaseResponse response = new BaseResponse(reqState.ResposeText);
                isSuccess = (response != null && response.IsSuccessful) ? true : false;
            }
            return isSuccess;
        }

        /// <summary>
        /// Blocking getter for one pair's core price settings, returning a response built from
        /// whatever text the request produced.
        /// </summary>
        public MarketMakerCorePriceSettingsQueryResponse GetMarketMakerCorePriceSettings(String CcyPairName)
        {
            //Construct HTTP Request
            String url = conProps.GetHTTPServerURL() + "/fxi/admin/marketmaker/coreprice/pricing/get?" + "brokerOrgName=$BROKER$&ccyPair=$CCYPAIR$";
            url = url.Replace("$BROKER$", loginRequest.Organization);
            url = url.Replace("$CCYPAIR$", CcyPairName);

            RequestState reqState = new RequestState { Type = RequestType.MarketMakerCorePriceSettingsQuery, Method = MethodType.GET, Url = url };
            AutoResetEvent autoEvent = new AutoResetEvent(false);
            reqState.AdditionalData = autoEvent;

            //Send request to server
            MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, LogLevels.LVL_FULLDEBUG, "FX GridAPI Client API: Sending request to get market maker core price settings..." + url + " Request Id: " + reqState.ReqId);
            httpManager.SendRequest(reqState);
            autoEvent.WaitOne();
            MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, LogLevels.LVL_FULLDEBUG, "FX GridAPI Client API: Market maker core price settings query response received for Request Id: " + reqState.ReqId + " is: " + reqState.ResposeText);
            // As in the other getters, a failed request still reaches this constructor.
            MarketMakerCorePriceSettingsQueryResponse response = new MarketMakerCorePriceSettingsQueryResponse(reqState.ResposeText);
            return response;
        }

        /// <summary>
        /// Posts one pair's core price settings and returns true only when the request and the
        /// parsed BaseResponse both report success.
        /// </summary>
        public Boolean UpdateMarketMakerCorePriceSettings(String CcyPairName, MarketMakerCorePriceSettings CorePriceSettings)
        {
            Boolean isSuccess = false;
            //Construct HTTP Request
            String url = conProps.GetHTTPServerURL() + "/fxi/admin/marketmaker/coreprice/pricing/create";
            //Post data
            String postData = RequestMessageBuilder.CreateMarketMakerCorePriceSettingsUpdateRequest(loginRequest.Organization, CcyPairName, CorePriceSettings);

            RequestState reqState = new RequestState { Type = RequestType.MarketMakerCorePriceSettingsUpdate, Method = MethodType.POST, Url = url };
            reqState.PostData = postData;
            reqState.Timeout = MARKET_MAKER_UPDATE_QUERY_TIMEOUT;
            AutoResetEvent autoEvent = new AutoResetEvent(false);
            reqState.AdditionalData = autoEvent;

            //Send request to server
            MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, LogLevels.LVL_FULLDEBUG, "FX GridAPI Client API: Sending request to update market maker core price settings..." + url + " Request Id: " + reqState.ReqId + "    Post data: " + postData);
            httpManager.SendRequest(reqState);
            autoEvent.WaitOne();

            MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, LogLevels.LVL_FULLDEBUG, "FX GridAPI Client API: Market maker core price settings update response received for Request Id: " + reqState.ReqId + " is: " + reqState.ResposeText);
            //Check response
            if (reqState.IsSuccessful)
            {
                // The transport result is checked first, so a failed request leaves isSuccess
                // false and the body is not parsed.
                BaseResponse response = new BaseResponse(reqState.ResposeText);
                isSuccess = (response != null && response.IsSuccessful) ? true : false;
            }
            return isSuccess;
        }
        #endregion
    }
}
