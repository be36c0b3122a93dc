/*
 * Sends market maker and Manual RFQ HTTP requests for the client and hands parsed results to
 * subscribers. Each sender builds a RequestState holding the URL, the method, the post data and
 * sometimes a timeout, then passes it to httpManager.SendRequest. The blocking methods put an
 * AutoResetEvent in AdditionalData and wait on it before they read ResposeText. Most Manual RFQ
 * workflow senders put the RFQ Id there instead and return at once. Private Process methods turn a
 * completed RequestState into logged output or event arguments. The internal Publish methods wrap
 * incoming collections in event arguments and raise them, and most of them log exceptions rather
 * than letting them escape.
 */
using System;
using System.Collections.Generic;

using BrameVan.Portable.Finance;
using BrameVan.Portable.Utils;

using Newtonsoft.Json;

namespace BrameVan.Portable.GridAPI
{
    public abstract partial class GridAPIClientBase : IGridAPIClient
    {
        #region Public Methods

        /// <summary>
        /// Blocks until the response arrives, then wraps ResposeText in a
        /// MarketMakerCustomerSpreadsQueryResponse. IsSuccessful is not checked here, so that
        /// object is built from whatever text the request state holds, and interpreting it is left
        /// to the response constructor.
        /// </summary>
        public MarketMakerCustomerSpreadsQueryResponse GetMarketMakerCustomerSpreads(string CcyPairName)
        {
            #region URL creation
            // Query-string template whose $BROKER$ and $CCYPAIR$ tokens are filled in below;
            // loginRequest is dereferenced, so it must not be null when this runs.
            string strReqURL =
                conProps.GetHTTPServerURL() + "/fxi/admin/marketmaker/coreprice/streamprice/get?" +
                "brokerOrgName=$BROKER$&ccyPair=$CCYPAIR$";

            // Both values are inserted verbatim, with no URL encoding. For example, organization
            // ORG and pair EUR/USD give .../streamprice/get?brokerOrgName=ORG&ccyPair=EUR/USD.
            strReqURL = strReqURL.Replace("$BROKER$", loginRequest.Organization);
            strReqURL = strReqURL.Replace("$CCYPAIR$", CcyPairName);
            #endregion

            // No Timeout is set for this query, unlike the two update calls, so whatever default
            // RequestState carries applies.
            RequestState InstrumentSubscriptionState = new RequestState();
            InstrumentSubscriptionState.Type = RequestType.MarketMakerCustomerSpreadsQuery;
            InstrumentSubscriptionState.Method = MethodType.GET;
            InstrumentSubscriptionState.Url = strReqURL;
            // Created unsignalled and stored in AdditionalData, so the event travels with the
            // request state that is handed to httpManager.
            System.Threading.AutoResetEvent MarketMakerCustomerSpreadsQueryResponseReceivedNotifier = new System.Threading.AutoResetEvent(false);
            InstrumentSubscriptionState.AdditionalData = MarketMakerCustomerSpreadsQueryResponseReceivedNotifier;

            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, "FX GridAPI Client API: Sending request to get market maker customer spreads..."
                + strReqURL + " Request Id: " + InstrumentSubscriptionState.ReqId);

            httpManager.SendRequest(InstrumentSubscriptionState);
            // Blocks the calling thread with no time limit until the event is set. ResposeText and
            // ReqId are read only after this returns, which is why the logging and parsing come
            // after the wait.
            MarketMakerCustomerSpreadsQueryResponseReceivedNotifier.WaitOne();

            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, "FX GridAPI Client API: Market maker customer spreads query response received for Request Id: "
                 + InstrumentSubscriptionState.ReqId + " is: " +   InstrumentSubscriptionState.ResposeText);

            MarketMakerCustomerSpreadsQueryResponse objMarketMakerCustomerSpreadsQueryResponse
                = new MarketMakerCustomerSpreadsQueryResponse(InstrumentSubscriptionState.ResposeText);

            return objMarketMakerCustomerSpreadsQueryResponse;
        }

        /// <summary>
        /// Updates the market maker customer spreads for the specified CcyPair.
        /// </summary>
        /// <param name="CcyPairName"></param>
        /// <param name="CustomerSpreads"></param>
        /// <returns>if updated successfully true otherwise false</returns>
        public bool UpdateMarketMakerCustomerSpreads(string CcyPairName, MarketMakerCustomerSpreads CustomerSpreads)
        {
            // Stays false unless both the transport and the server-level response report success.
            bool blnRetVal = false;

            #region URL creation
            // The endpoint takes no query parameters; the organization, pair and spreads all
            // travel in the post body built below.
            string strReqURL = conProps.GetHTTPServerURL() + "/fxi/admin/marketmaker/coreprice/streamprice/update";
            #endregion

            #region POST data
            string strPostData = RequestMessageBuilder.CreateMarketMakerCustomerSpreadsUpdateRequest(loginRequest.Organization, CcyPairName, CustomerSpreads);
            #endregion

            RequestState MMCustomerSpreadsUpdateState = new RequestState();
            MMCustomerSpreadsUpdateState.Type = RequestType.MarketMakerCustomerSpreadsUpdate;
            MMCustomerSpreadsUpdateState.Method = MethodType.POST;
            MMCustomerSpreadsUpdateState.Url = strReqURL;
            MMCustomerSpreadsUpdateState.PostData = strPostData;
            // Update calls set MARKET_MAKER_UPDATE_QUERY_TIMEOUT, while both Get queries leave
            // Timeout unset.
            MMCustomerSpreadsUpdateState.Timeout = MARKET_MAKER_UPDATE_QUERY_TIMEOUT;
            System.Threading.AutoResetEvent MMCustomerSpreadsUpdateResponseReceivedNotifier = new System.Threading.AutoResetEvent(false);
            MMCustomerSpreadsUpdateState.AdditionalData = MMCustomerSpreadsUpdateResponseReceivedNotifier;

            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, "FX GridAPI Client API: Sending request to update market maker customer spreads..."
                + strReqURL + " Request Id: " + MMCustomerSpreadsUpdateState.ReqId + "    Post data: " + strPostData);

            httpManager.SendRequest(MMCustomerSpreadsUpdateState);
            // Same unbounded wait as the query methods; the success flags are read only after it
            // returns.
            MMCustomerSpreadsUpdateResponseReceivedNotifier.WaitOne();

            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, "FX GridAPI Client API: Market maker customer spreads update response received for Request Id: "
                 + MMCustomerSpreadsUpdateState.ReqId + " is: " + MMCustomerSpreadsUpdateState.ResposeText);

            // Two checks: the HTTP-level IsSuccessful comes first, and only then is the body
            // parsed into a BaseResponse whose own IsSuccessful decides the result. A transport
            // failure returns false without parsing anything.
            if (MMCustomerSpreadsUpdateState.IsSuccessful)
            {
                BaseResponse objResponse = new BaseResponse(MMCustomerSpreadsUpdateState.ResposeText);
                blnRetVal = (objResponse != null && objResponse.IsSuccessful);
            }

            return blnRetVal;
        }

        /// <summary>
        /// A POST whose body is the JSON list of pairs, unlike the GET used for customer spreads.
        /// Like that query, it blocks until the response arrives and builds the response object
        /// from ResposeText without checking IsSuccessful.
        /// </summary>
        public MarketMakerChannelSettingsQueryResponse GetMarketMakerChannelSettings(List<string> CcyPairList)
        {
            #region URL creation
            string strReqURL = conProps.GetHTTPServerURL() + "/fxi/fxiapi/maker/pricecontrol/channel/get";
            #endregion

            #region Post data
            // Newtonsoft renders the list as a JSON array, e.g. ["EUR/USD","USD/JPY"]; an empty
            // list gives [] and a null list gives the text null.
            string strPostData = JsonConvert.SerializeObject(CcyPairList) ; 
            #endregion

            RequestState InstrumentSubscriptionState = new RequestState();
            InstrumentSubscriptionState.Type = RequestType.MarketMakerChannelSettingsQuery;
            InstrumentSubscriptionState.Method = MethodType.POST;
            InstrumentSubscriptionState.Url = strReqURL;
            InstrumentSubscriptionState.PostData = strPostData;
            System.Threading.AutoResetEvent ResponseReceivedNotifier = new System.Threading.AutoResetEvent(false);
            // The event lets the caller block below until the request state is complete.
            InstrumentSubscriptionState.AdditionalData = ResponseReceivedNotifier;

            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, "FX GridAPI Client API: Sending request to get market maker channel settings..."
                + strReqURL + " Request Id: " + InstrumentSubscriptionState.ReqId + "   Post data: " + strPostData);

            httpManager.SendRequest(InstrumentSubscriptionState);
            // Unbounded wait, as in GetMarketMakerCustomerSpreads.
            ResponseReceivedNotifier.WaitOne();

            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, "FX GridAPI Client API: Market maker channel settings query response received for Request Id: "
                 + InstrumentSubscriptionState.ReqId + " is: " + InstrumentSubscriptionState.ResposeText);

            MarketMakerChannelSettingsQueryResponse objMarketMakerChannelSettingsQueryResponse
                = new MarketMakerChannelSettingsQueryResponse(InstrumentSubscriptionState.ResposeText);

            return objMarketMakerChannelSettingsQueryResponse;
        }

        /// <summary>
        /// Updates the market maker channel settings for the specified CcyPair.
        /// </summary>
        /// <param name="CcyPairName"></param>
        /// <param name="ChannelSettings"></param>
        /// <returns>if updated successfully true otherwise false</returns>
        public bool UpdateMarketMakerChannelSettings(string CcyPairName, MarketMakerChannelSettings ChannelSettings)
        {
            // Same two-level success rule as UpdateMarketMakerCustomerSpreads: HTTP success first,
            // then the parsed BaseResponse.
            bool blnRetVal = false;

            #region URL creation
            string strReqURL = conProps.GetHTTPServerURL() + "/fxi/fxiapi/maker/pricecontrol/channel/set";
            #endregion

            #region POST data
            // Unlike the customer spreads update, the body here is built from the pair and
            // settings only, with no organization.
            string strPostData = RequestMessageBuilder.CreateMarketMakerChannelSettingsUpdateRequest(CcyPairName, ChannelSettings); ; 
            #endregion

            RequestState MMChannelSettingsUpdateState = new RequestState();
            MMChannelSettingsUpdateState.Type = RequestType.MarketMakerChannelSettingsUpdate;
            MMChannelSettingsUpdateState.Method = MethodType.POST;
            MMChannelSettingsUpdateState.Url = strReqURL;
            MMChannelSettingsUpdateState.PostData = strPostData;
            // Shares the update timeout constant with UpdateMarketMakerCustomerSpreads.
            MMChannelSettingsUpdateState.Timeout = MARKET_MAKER_UPDATE_QUERY_TIMEOUT;
            System.Threading.AutoResetEvent MMChannelSettingsUpdateResponseReceivedNotifier = new System.Threading.AutoResetEvent(false);
            MMChannelSettingsUpdateState.AdditionalData = MMChannelSettingsUpdateResponseReceivedNotifier;

            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, "FX GridAPI Client API: Sending request to update market maker channel settings..."
                + strReqURL + " Request Id: " + MMChannelSettingsUpdateState.ReqId + "   Post data: " + strPostData);

            httpManager.SendRequest(MMChannelSettingsUpdateState);
            // Blocks with no time limit until the event in AdditionalData is set.
            MMChannelSettingsUpdateResponseReceivedNotifier.WaitOne();

            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, "FX GridAPI Client API: Market maker channel settings update response received for Request Id: "
                 + MMChannelSettingsUpdateState.ReqId + " is: " + MMChannelSettingsUpdateState.ResposeText);

            // A transport failure skips parsing and returns false.
            if (MMChannelSettingsUpdateState.IsSuccessful)
            {
                BaseResponse objResponse = new BaseResponse(MMChannelSettingsUpdateState.ResposeText);
                blnRetVal = (objResponse != null && objResponse.IsSuccessful);
            }

            return blnRetVal;
        }

        /// <summary>
        /// Turns a completed market maker subscription request into ResponseEventArgs. An HTTP
        /// failure gives Successful false and logs only the error code. Otherwise the parsed
        /// response decides Successful. ErrorCode and RequestTimedOut are not filled in on either
        /// path.
        /// </summary>
        private void ProcessMarketMakerSubscriptionResponse(RequestState RequestStateObj)
        {
            ResponseEventArgs objResponseEventArgs = new ResponseEventArgs();

            if (!RequestStateObj.IsSuccessful)
            {
                // Only ErrorCode is logged on this path; the response text is not.
                MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, "FX Grid Client API: Market Maker batch subscription failed due to http error. "
                    + RequestStateObj.ErrorCode);

                objResponseEventArgs.Successful = false;
            }
            else
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, "FX Grid Client API: Market maker subscription complete. Request Id: " + RequestStateObj.ReqId);

                // The full response body is logged at debug level, while the completion line above
                // uses hidden.
                MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.debug, "FX Grid Client API: Market maker subscription response: " + RequestStateObj.ResposeText);

                // Parsing goes through MarketMakerMessageProcessor rather than the BaseResponse
                // constructor. IsSuccessful is read directly from the result, so the parser must
                // return an object.
                BaseResponse objResponse = MarketMakerMessageProcessor.ParseSubscriptionResponse(RequestStateObj.ResposeText);

                objResponseEventArgs.Successful = objResponse.IsSuccessful;
            }

            // The args are built in every case but are delivered only when bg is set.
            if (bg != null)
            {
                bg(this, objResponseEventArgs);
            }
        }
        /// <summary>
        /// Only logs. The toggle outcome is neither returned nor turned into event arguments, and a
        /// failure returns right after logging the error code.
        /// </summary>
        private void ProcessMarketMakerPriceUpdateToggleResponse(RequestState RequestStateObj)
        {
            if (!RequestStateObj.IsSuccessful)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, "FX Grid Client API: Market maker price update toggle failed due to http error. "
                    + RequestStateObj.ErrorCode);

                return;
            }

                MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, "FX Grid Client API: Market maker price update toggle complete. Request Id: " + RequestStateObj.ReqId);

                MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, "FX Grid Client API: Market maker price update toggle response: " + RequestStateObj.ResposeText);

        }

        /// <summary>
        /// Order matters here: heartbeat requests stop first, then polling, and only then is bd
        /// invoked with a plain EventArgs, if it is set.
        /// </summary>
        public void DisconnectClientOnMarketMakerError()
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, "FX Grid Client API: Market maker Error Occured, Disconnecting the Session");
            StopHeartbeatRequests();
            StopPolling();
            if (bd != null)
            {
                bd(this, new EventArgs());
            }
        }

        #region ManualRFQ

        /// <summary>
        /// Fire-and-forget POST with an empty body. It returns as soon as the request is handed to
        /// httpManager, and no AdditionalData is attached, so the reply carries no caller context.
        /// </summary>
        public void SubscribeForManualRFQUpdates() 
        {
            string strReqURL =
               conProps.GetHTTPServerURL() + "/fxi/fxiapi/manualrfq/subscribe";

            string strPostData = string.Empty;

            RequestState objManualRFQSubscriptionRequestState = new RequestState();
            objManualRFQSubscriptionRequestState.Type = RequestType.ManualRFQSubscription;
            objManualRFQSubscriptionRequestState.Method = MethodType.POST;
            objManualRFQSubscriptionRequestState.Url = strReqURL;
            objManualRFQSubscriptionRequestState.PostData = strPostData;
            // 10000 is the Timeout value used by every Manual RFQ request in this file.
            objManualRFQSubscriptionRequestState.Timeout = 10000;
            
            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, "FX GridAPI Client API: Sending ManualRFQ subscription request... Request Id: " + objManualRFQSubscriptionRequestState.ReqId);

            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, "FX Grid Client API: ManualRFQ subscription request: " + strReqURL +
                System.Environment.NewLine + strPostData);

            httpManager.SendRequest(objManualRFQSubscriptionRequestState);
        }

        /// <summary>
        /// Posts a quote for one RFQ to the doworkflow endpoint with action QUOTE. The body comes
        /// from CreateManualRFQPricePublishRequest, and the method returns without waiting for the
        /// reply.
        /// </summary>
        public void SendManualRFQPrice(ManualRFQRequest ManualRFQRequestObj)
        {
            string strReqURL =
              conProps.GetHTTPServerURL() + "/fxi/fxiapi/manualrfq/doworkflow/$ACTION$/$ID$";

            // $ID$ is filled before $ACTION$. For Id R42 the URL ends in /doworkflow/QUOTE/R42. A
            // null Id replaces the token with nothing, giving /doworkflow/QUOTE/. A null
            // ManualRFQRequestObj throws here.
            strReqURL = strReqURL.Replace("$ID$", ManualRFQRequestObj.Id);
            strReqURL = strReqURL.Replace("$ACTION$", "QUOTE");

            string strPostData = RequestMessageBuilder.CreateManualRFQPricePublishRequest(ManualRFQRequestObj);

            RequestState objManualRFQSubscriptionRequestState = new RequestState();
            objManualRFQSubscriptionRequestState.Type = RequestType.ManualRFQSendQuote;
            objManualRFQSubscriptionRequestState.Method = MethodType.POST;
            objManualRFQSubscriptionRequestState.Url = strReqURL;
            objManualRFQSubscriptionRequestState.PostData = strPostData;
            // The RFQ Id rides in AdditionalData, as it does for Withdraw, Reject, Begin and End.
            // Of their handlers, only ProcessManualRFQBeginQuoteEditResponse reads it back.
            objManualRFQSubscriptionRequestState.AdditionalData = ManualRFQRequestObj.Id;
            objManualRFQSubscriptionRequestState.Timeout = 10000;
         
            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, "FX GridAPI Client API: Sending ManualRFQ quote request... Request Id: "
                + objManualRFQSubscriptionRequestState.ReqId);

            // The URL and the whole post body are logged, so quote contents appear in the log.
            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, "FX Grid Client API: ManualRFQ sending quote request: " 
                + strReqURL +System.Environment.NewLine + strPostData);

            httpManager.SendRequest(objManualRFQSubscriptionRequestState);
        }

        /// <summary>
        /// Same URL pattern with action WITHDRAW and an empty body; only the Id in the path
        /// identifies the RFQ. Returns without waiting.
        /// </summary>
        public void WithdrawManualRFQPrice(ManualRFQRequest ManualRFQRequestObj)
        {
            string strReqURL =
               conProps.GetHTTPServerURL() + "/fxi/fxiapi/manualrfq/doworkflow/$ACTION$/$ID$";

            strReqURL = strReqURL.Replace("$ID$", ManualRFQRequestObj.Id);
            // For Id R42 the URL ends in /doworkflow/WITHDRAW/R42.
            strReqURL = strReqURL.Replace("$ACTION$", "WITHDRAW");

            RequestState objManualRFQSubscriptionRequestState = new RequestState();
            objManualRFQSubscriptionRequestState.Type = RequestType.ManualRFQWithdrawPrice;
            objManualRFQSubscriptionRequestState.Method = MethodType.POST;
            objManualRFQSubscriptionRequestState.Url = strReqURL;
            objManualRFQSubscriptionRequestState.PostData = string.Empty;
            objManualRFQSubscriptionRequestState.AdditionalData = ManualRFQRequestObj.Id;
            objManualRFQSubscriptionRequestState.Timeout = 10000;
            
            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, "FX GridAPI Client API: Sending ManualRFQ withdraw price request... Request Id: " 
                + objManualRFQSubscriptionRequestState.ReqId);

            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, "FX Grid Client API: ManualRFQ widthdraw price request: " + strReqURL );

            httpManager.SendRequest(objManualRFQSubscriptionRequestState);
        }

        /// <summary>
        /// Sends action OFF with an empty body for the given Id and returns without waiting.
        /// </summary>
        public void RejectManualRFQRequest(ManualRFQRequest ManualRFQRequestObj)
        {
            string strReqURL =
               conProps.GetHTTPServerURL() + "/fxi/fxiapi/manualrfq/doworkflow/$ACTION$/$ID$";

            strReqURL = strReqURL.Replace("$ID$", ManualRFQRequestObj.Id);
            // For Id R42 the URL ends in /doworkflow/OFF/R42.
            strReqURL = strReqURL.Replace("$ACTION$", "OFF");

            RequestState objManualRFQSubscriptionRequestState = new RequestState();
            objManualRFQSubscriptionRequestState.Type = RequestType.ManualRFQRejectRequest;
            objManualRFQSubscriptionRequestState.Method = MethodType.POST;
            objManualRFQSubscriptionRequestState.Url = strReqURL;
            objManualRFQSubscriptionRequestState.PostData = string.Empty;
            objManualRFQSubscriptionRequestState.AdditionalData = ManualRFQRequestObj.Id;
            objManualRFQSubscriptionRequestState.Timeout = 10000;
           
            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, "FX GridAPI Client API: Sending ManualRFQ Reject request... Request Id: " 
                + objManualRFQSubscriptionRequestState.ReqId);

            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, "FX Grid Client API: ManualRFQ Reject request: " + strReqURL );

            httpManager.SendRequest(objManualRFQSubscriptionRequestState);
        }

        /// <summary>
        /// Action OPEN with an empty body. The Id placed in AdditionalData is what
        /// ProcessManualRFQBeginQuoteEditResponse exposes as RequestId.
        /// </summary>
        public void BeginManualRFQQuoteEdit(ManualRFQRequest ManualRFQRequestObj)
        {
            string strReqURL =
              conProps.GetHTTPServerURL() + "/fxi/fxiapi/manualrfq/doworkflow/$ACTION$/$ID$";

            strReqURL = strReqURL.Replace("$ID$", ManualRFQRequestObj.Id);
            // For Id R42 the URL ends in /doworkflow/OPEN/R42.
            strReqURL = strReqURL.Replace("$ACTION$", "OPEN");

            RequestState objManualRFQSubscriptionRequestState = new RequestState();
            objManualRFQSubscriptionRequestState.Type = RequestType.ManualRFQBeginQuoteEdit;
            objManualRFQSubscriptionRequestState.Method = MethodType.POST;
            objManualRFQSubscriptionRequestState.Url = strReqURL;
            objManualRFQSubscriptionRequestState.PostData = string.Empty;
            objManualRFQSubscriptionRequestState.AdditionalData = ManualRFQRequestObj.Id;
            objManualRFQSubscriptionRequestState.Timeout = 10000;
            
            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, "FX GridAPI Client API: Sending ManualRFQ edit quote request... Request Id: " 
                + objManualRFQSubscriptionRequestState.ReqId);

            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, "FX Grid Client API: ManualRFQ edit quote request: " + strReqURL );

            httpManager.SendRequest(objManualRFQSubscriptionRequestState);
        }

        /// <summary>
        /// Counterpart of BeginManualRFQQuoteEdit, with action CLOSE and an empty body; returns
        /// without waiting.
        /// </summary>
        public void EndManualRFQQuoteEdit(ManualRFQRequest ManualRFQRequestObj)
        {
            string strReqURL =
              conProps.GetHTTPServerURL() + "/fxi/fxiapi/manualrfq/doworkflow/$ACTION$/$ID$";

            strReqURL = strReqURL.Replace("$ID$", ManualRFQRequestObj.Id);
            strReqURL = strReqURL.Replace("$ACTION$", "CLOSE");

            RequestState objManualRFQSubscriptionRequestState = new RequestState();
            objManualRFQSubscriptionRequestState.Type = RequestType.ManualRFQEndQuoteEdit;
            objManualRFQSubscriptionRequestState.Method = MethodType.POST;
            objManualRFQSubscriptionRequestState.Url = strReqURL;
            objManualRFQSubscriptionRequestState.PostData = string.Empty;
            objManualRFQSubscriptionRequestState.AdditionalData = ManualRFQRequestObj.Id;
            objManualRFQSubscriptionRequestState.Timeout = 10000;

            // The log text matches BeginManualRFQQuoteEdit; the CLOSE segment in the URL logged
            // below tells the two apart.
            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, "FX GridAPI Client API: Sending ManualRFQ edit quote request... Request Id: " 
                + objManualRFQSubscriptionRequestState.ReqId);

            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, "FX Grid Client API: ManualRFQ edit quote request: " + strReqURL );

            httpManager.SendRequest(objManualRFQSubscriptionRequestState);
        }

        /// <summary>
        /// GET with no body and no AdditionalData. It returns immediately, and nothing in this
        /// method exposes the result.
        /// </summary>
        public void QueryActiveManualRFQs()
        {
            string strReqURL =
              conProps.GetHTTPServerURL() + "/fxi/fxiapi/manualrfq/messages";

            RequestState objReqState = new RequestState();
            objReqState.Type = RequestType.ManuaRFQActiveRequestsQuery;
            objReqState.Method = MethodType.GET;
            objReqState.Url = strReqURL;
            objReqState.PostData = string.Empty;
            objReqState.Timeout = 10000;

            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, "FX GridAPI Client API: Sending request to get active ManualRFQ requests... Request Id: "
                + objReqState.ReqId +" "+ strReqURL);
            
            httpManager.SendRequest(objReqState);
        }

        /// <summary>
        /// This method does blocking call.
        /// </summary>
        /// <param name="RequestId"></param>
        public MRFQResonse GetManualRFQById(string RequestId)
        {
            // RequestId goes into the path unencoded; for R42 the URL ends in
            // /manualrfq/messages/R42.
            string strReqURL =
                conProps.GetHTTPServerURL() + "/fxi/fxiapi/manualrfq/messages/$ID$";

            strReqURL = strReqURL.Replace("$ID$", RequestId);

            RequestState objReqState = new RequestState();
            objReqState.Type = RequestType.ManualRFQGetRequestByIdQuery;
            objReqState.Method = MethodType.GET;
            objReqState.Url = strReqURL;
            objReqState.PostData = string.Empty;
            // Here AdditionalData holds the wait event, not the RFQ Id that the workflow calls
            // store.
            System.Threading.AutoResetEvent objAutoResetEvent = new System.Threading.AutoResetEvent(false);
            objReqState.AdditionalData = objAutoResetEvent;
            objReqState.Timeout = 10000;

            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, "FX GridAPI Client API: Sending request to get latest state of ManualRFQ request... Request Id: "
                + objReqState.ReqId + " " + strReqURL);

            httpManager.SendRequest(objReqState);

            // Blocks without a time limit; the request's own Timeout of 10000 is passed to
            // httpManager, and this method does not use it.
            objAutoResetEvent.WaitOne();

            // Successful mirrors the HTTP outcome only on the failure path. On success the whole
            // object is replaced by the parser's result, so Successful and every other field then
            // come from ManualRFQUpdatesProcessor.Parse.
            MRFQResonse objMRFQResponse = new MRFQResonse();
            objMRFQResponse.Successful = objReqState.IsSuccessful;

            if (!objReqState.IsSuccessful)
            {
                // The log prints ErrorMsg, while the timeout check below reads ErrorCode.
                MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, 
                    "FX GridAPI Client API: Request sent to get latest state of ManualRFQ request failed ... Request Id: "
                + objReqState.ReqId + ". Error "+ objReqState.ErrorMsg);

                // A timeout is recognized only when ErrorCode equals this exact, case-sensitive
                // text. Any other error leaves RequestTimedOut at its default.
                if (objReqState.ErrorCode == "Request Timed out")
                {
                    objMRFQResponse.RequestTimedOut = true;
                }
            }
            else
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, 
                    "FX GridAPI Client API: ManualRFQ resonse received for latest state of request... Request Id: "
                + objReqState.ReqId + " Response : " + objReqState.ResposeText);

                objMRFQResponse = ManualRFQUpdatesProcessor.Parse(objReqState.ResposeText);
            }

            return objMRFQResponse;
        }

        /// <summary>
        /// Builds ResponseEventArgs for the Manual RFQ subscription. On HTTP failure only
        /// Successful and the timeout flag are set, and the error code is not copied. On success,
        /// ErrorCode and Successful come from MessageProcessor.Parse and RequestTimedOut is forced
        /// false.
        /// </summary>
        private void ProcessManualRFQSubscriptionResponse(RequestState RequestStateObj)
        {
            // Logged before the success check, so failed requests also log their ResposeText; this
            // overload takes no LogLevels argument.
            MessageLogger.Instance.LogMessage(MessageLogTypes.API, "ManualRFQ subscription response:"
                + RequestStateObj.ReqId + "\r\n" + RequestStateObj.ResposeText);

            ResponseEventArgs objResponse = new ResponseEventArgs();

            if (!RequestStateObj.IsSuccessful)
            {
                // Same exact-text timeout test as GetManualRFQById.
                if (RequestStateObj.ErrorCode == "Request Timed out")
                {
                    objResponse.RequestTimedOut = true;
                }

                objResponse.Successful = false;
            }
            else
            {
                // The parser's result is dereferenced for ErrorCode and IsSuccessful, so it must
                // not be null.
                BaseResponse objBaseResponse = MessageProcessor.Parse(RequestStateObj.ResposeText);
                objResponse.ErrorCode = objBaseResponse.ErrorCode;
                objResponse.RequestTimedOut = false;
                objResponse.Successful = objBaseResponse.IsSuccessful;
            }

            // Delivered only when bq is set.
            if (bq != null)
            {
                bq(this, objResponse);
            }
        }

        /// <summary>
        /// Only logs the reply; the withdraw outcome is not passed to any subscriber.
        /// </summary>
        private void ProcessManualRFQWithdrawResponse(RequestState RequestStateObj)
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.API, "ManualRFQ Withdraw quote response:"
               + RequestStateObj.ReqId + "\r\n" + RequestStateObj.ResposeText);
        }

        /// <summary>
        /// Only logs; no event carries the reject outcome.
        /// </summary>
        private void ProcessManualRFQRejectResponse(RequestState RequestStateObj)
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.API, "ManualRFQ reject request response:"
               + RequestStateObj.ReqId + "\r\n" + RequestStateObj.ResposeText);
        }

        /// <summary>
        /// The only workflow handler here that raises an event. It returns the RFQ Id stored by
        /// BeginManualRFQQuoteEdit as RequestId, along with the success, timeout and error code
        /// fields.
        /// </summary>
        private void ProcessManualRFQBeginQuoteEditResponse(RequestState RequestStateObj)
        {
           MessageLogger.Instance.LogMessage(MessageLogTypes.API, "ManualRFQ begin edit price response:"
               + RequestStateObj.ReqId + "\r\n" + RequestStateObj.ResposeText);

            MRFQResponseEventArgs objResponse = new MRFQResponseEventArgs();
            // The as cast gives null instead of throwing when AdditionalData is missing or is not
            // a string.
            objResponse.RequestId = RequestStateObj.AdditionalData as string;

           // On failure ErrorCode is left unset and only the timeout flag and Successful are
           // filled in.
           if (!RequestStateObj.IsSuccessful)
            {
                if (RequestStateObj.ErrorCode == "Request Timed out")
                {
                    objResponse.RequestTimedOut = true;
                }

                objResponse.Successful = false;
            }
            else
            {
                // ErrorCode and Successful come from the parsed body; RequestTimedOut is forced
                // false.
                BaseResponse objBaseResponse = MessageProcessor.Parse(RequestStateObj.ResposeText);
                objResponse.ErrorCode = objBaseResponse.ErrorCode;
                objResponse.RequestTimedOut = false;
                objResponse.Successful = objBaseResponse.IsSuccessful;
            }

            // Delivered only when br is set.
            if (br != null)
            {
                br(this, objResponse);
            }
        }

        /// <summary>
        /// Only logs; the close outcome is not passed to any subscriber.
        /// </summary>
        private void ProcessManualRFQEndQuoteEditResponse(RequestState RequestStateObj)
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.API, "ManualRFQ end edit price response:"
               + RequestStateObj.ReqId + "\r\n" + RequestStateObj.ResposeText);
        }

        /// <summary>
        /// Only logs; the quote outcome is not passed to any subscriber.
        /// </summary>
        private void ProcessManualRFQSendQuoteResponse(RequestState RequestStateObj)
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.API, "ManualRFQ send quote response:"
               + RequestStateObj.ReqId + "\r\n" + RequestStateObj.ResposeText);
        }

        /// <summary>
        /// Unlike the other handlers, the whole body runs inside a try, so parse failures and
        /// exceptions thrown by bs subscribers are logged rather than propagated.
        /// </summary>
        private void ProcessManuaRFQActiveRequestsResponse(RequestState RequestStateObj)
        {
            try
            {
                MRFQActiveRequestsEventArgs objRsponseRequests = new MRFQActiveRequestsEventArgs();
                // These two fields survive only on the failure path. On success the object is
                // replaced by ParseActiveRFQsQueryResponse's result.
                objRsponseRequests.Successful = RequestStateObj.IsSuccessful;
                objRsponseRequests.ErrorCode = RequestStateObj.ErrorCode;

                if (!RequestStateObj.IsSuccessful)
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.hidden, "FX Grid Client API:Active ManualRFQ requests query failed. "
                        + RequestStateObj.ErrorCode);

                    // The timeout is recognized by exact text equality, as elsewhere in this file.
                    if (RequestStateObj.ErrorCode == "Request Timed out")
                    {
                        objRsponseRequests.RequestTimedOut = true;
                    }
                }
                else
                {

                    // Logs the full body with the request id before parsing.
                    MessageLogger.Instance.LogMessage(MessageLogTypes.API, "FX Grid Client API: Active ManualRFQ requests query response:"
                       + RequestStateObj.ReqId + "\r\n" + RequestStateObj.ResposeText);

                    objRsponseRequests = ManualRFQUpdatesProcessor.ParseActiveRFQsQueryResponse(RequestStateObj.ResposeText);
                }

                // bs receives the args on both the failure and success paths, whenever it is set.
                if (bs != null)
                {
                    bs(this, objRsponseRequests);
                }
            }
            catch (Exception ex)
            {
                 MessageLogger.Instance.LogException(MessageLogTypes.API, "Exception at GridAPIClient.ProcessManuaRFQActiveRequestsResponse.", ex);
            }
        }

        #endregion

        #endregion

    

        #region Internal Methods

        /// <summary>
        /// Wraps the array and raises j. There is no null check, so a null array is passed into the
        /// event args as is. Exceptions from construction or subscribers are logged.
        /// </summary>
        internal void PublishMarketBookSubscriptionResponses(MarketBookSubscriptionResponse[] MktBooksubscriptionResponseCollection)
        {
            try
            {
                if (j != null)
                {
                    MarketBookSubscriptionResponseEventArgs objMarketBookSubscriptionResponse = new MarketBookSubscriptionResponseEventArgs(MktBooksubscriptionResponseCollection);
                    //Notify the subscribers
                    j(this, objMarketBookSubscriptionResponse);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.API, "Exception at GridAPIClient.PublishMarketBookSubscriptionResponses.", ex);
            }
        }

        /// <summary>
        /// Publish Live Market Book
        /// </summary>
        /// <param name="ESPQuoteBookCollection"></param>
        internal void PublishMarketBookUdates(List<ESPQuoteBook> ESPQuoteBookCollection)
        {
            try
            {
                // A null list is not filtered out here; it is assigned to the property and raised
                // like any other.
                if (l != null)
                {
                    MarketBookUpdateEventArgs objMarketBookUpdateEventArgs = new MarketBookUpdateEventArgs();
                    objMarketBookUpdateEventArgs.ESPQuoteBookCollection = ESPQuoteBookCollection;
                    //Notify the subscribers
                    l(this, objMarketBookUpdateEventArgs);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.API, "Exception at GridAPIClient.PublishMarketBookUdates.", ex);
            }
        }

        /// <summary>
        /// No try/catch here, unlike the other Publish methods, so an exception from the event args
        /// constructor or from a q subscriber reaches the caller. A null dictionary is also passed
        /// on.
        /// </summary>
        internal void PublishFXBenchmarkMidRates(Dictionary<string, FXBenchmarkPrice> MidRatePricesCollection)
        {
            if (q != null)
            {
                FXBenchmarkPriceUpdateEventArgs objFXBenchmarkUpdateEventArgs = new FXBenchmarkPriceUpdateEventArgs(MidRatePricesCollection);
                //Notify the subscribers
                q(this, objFXBenchmarkUpdateEventArgs);
            }
        }

        /// <summary>
        /// Publish Trade Tick updates
        /// </summary>
        /// <param name="TradeTickMessageCollection"></param>
        internal void PublishTradeTickMessages(TradeTickMessage[] TradeTickMessageCollection)
        {
            // Null input returns before anything is raised; an empty array still raises o.
            if (TradeTickMessageCollection == null)
            {
                return;
            }
            try
            {
                if (o != null)
                {
                    TradeTickUpdateEventArgs objLatestTradeInfo = new TradeTickUpdateEventArgs(TradeTickMessageCollection);
                    //Notify the subscribers
                    o(this, objLatestTradeInfo);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.API, "Exception at GridAPIClient.PublishTradeTickMessages.", ex);
            }
        }
      
        internal void PublishOrderUpdateMessages(List<OrderBase> OrdersCollection)
        {
            // Null list skipped before the try; an empty list is still published to ad.
            if (OrdersCollection == null)
            {
                return;
            }
            try
            {
                if (ad != null)
                {
                    OrderUpdateEventArgs objOrderUpdateEventArgs = new OrderUpdateEventArgs(OrdersCollection);
                    //Notify the subscribers
                    ad(this, objOrderUpdateEventArgs);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.API, "Exception at GridAPIClient.PublishOrderUpdateMessages.", ex);
            }
        }

        internal void PublishSwapPointsUpdates(List<SwapPointsUpdateData> SwapPointsCollection)
        {
            // Null list returns early; an empty list still raises aa, and exceptions are logged.
            if (SwapPointsCollection == null)
            {
                return;
            }
            try
            {
                if (aa != null)
                {
                    SwapPointsUpdateEventArgs objSwapPointsUpdateEventArgs = new SwapPointsUpdateEventArgs(SwapPointsCollection);
                    //Notify the subscribers
                    aa(this, objSwapPointsUpdateEventArgs);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.API, "Exception at GridAPIClient.PublishSwapPointsUpdates.", ex);
            }
        }

        /// <summary>
        /// Publish RFS Quote updates
        /// </summary>
        /// <param name="RFSQuoteBookCollection"></param>
        internal void PublishRFSPriceUpdates(List<RFSQuoteBook> RFSQuoteBookCollection)
        {
            try
            {
                // Here the null check sits inside the try, with the same early return as in the
                // neighbouring methods.
                if (RFSQuoteBookCollection == null)
                {
                    return;
                }
                if (aq != null)
                {
                    RFSPriceUpdateEventArgs objRFSPriceUpdateEventArgs = new RFSPriceUpdateEventArgs(RFSQuoteBookCollection);
                    //Notify the subscribers
                    aq(this, objRFSPriceUpdateEventArgs);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.API, "Exception at GridAPIClient.PublishRFSPriceUpdates.", ex);
            }
        }

        internal void PublishRFSTradeNotifications(List<Trade> TradeCollection)
        {
            // Null list skipped; an empty list still raises ar.
            if (TradeCollection == null)
            {
                return;
            }
            try
            {
                if (ar != null)
                {
                    RFSTradeNotificationEventArgs objRFSTradeNotificationEventArgs = new RFSTradeNotificationEventArgs(TradeCollection);
                    //Notify the subscribers
                    ar(this, objRFSTradeNotificationEventArgs);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.API, "Exception at GridAPIClient.PublishRFSTradeNotifications.", ex);
            }
        }

        internal void PublishRFSRequestStateUpdateMessages(List<RFSRequestStateUpdate> RFSStateUpdateCollection)
        {
            // Null list skipped; an empty list still raises at, and exceptions are logged.
            if (RFSStateUpdateCollection == null)
            {
                return;
            }
            try
            {
                if (at != null)
                {
                    RFSRequestStateEventArgs objRFSTradeStateEventArgs = new RFSRequestStateEventArgs(RFSStateUpdateCollection);
                    //Notify the subscribers
                    at(this, objRFSTradeStateEventArgs);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.API, "Exception at GridAPIClient.PublishRFSRequestStateUpdateMessages.", ex);
            }
        }

        /// <summary>
        /// Passes the raw list as the second argument to y, not an EventArgs wrapper, and does not
        /// skip a null list.
        /// </summary>
        internal void PublishAccountDetailsUpdates(List<AccountDetailsData> AccountDetailsUpdateDataCollection)
        {
            try
            {
                //Notify the subscribers
                if (y != null)
                {
                    // Any exception thrown by a y subscriber is caught and logged below.
                    y(this, AccountDetailsUpdateDataCollection);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.API, "Exception at GridAPIClient.PublishAccountDetailsUpdates.", ex);
            }
        }

        #endregion
    }
}
