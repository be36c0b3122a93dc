/*
 * Sends the grid client's order, subscription, RFS and reference-data requests. Each method fills
 * a RequestState with a RequestType, an HTTP method and a URL built on
 * conProps.GetHTTPServerURL(); POSTs also get a body from RequestMessageBuilder. The state is then
 * passed to httpManager.SendRequest. Most methods return as soon as the request is handed off,
 * usually with the caller's request object placed in AdditionalData. The blocking methods instead
 * put an unsignaled AutoResetEvent in AdditionalData and wait on it, then read IsSuccessful,
 * ErrorCode and ResposeText from the same RequestState. The only class state read here is
 * conProps, httpManager, loginRequest, sessionValid and the fields an and ao.
 */
namespace BrameVan.Portable.GridAPI {
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using BrameVan.Portable.Utils;
    using BrameVan.Portable.GlobalData;

    public abstract partial class GridAPIClientBase : IGridAPIClient {

        #region " Public Methods "
        /// <summary>
        /// Posts an empty body to the aggregated fill subscribe endpoint, but only while
        /// sessionValid is true. Otherwise it returns without sending or logging anything, and the
        /// caller gets no signal either way because the method is void and does not wait for a
        /// reply.
        /// </summary>
        public void SubscribeForAggregatedOrderFills() {
            if (!this.sessionValid) {
                return;
            }

            //Http request information
            string url = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/aggFillView/subscribe";
            string postData = string.Empty;
            RequestState reqState = new RequestState();
            reqState.Type = RequestType.AggregatedOrderFillSubscription;
            reqState.Method = MethodType.POST;
            reqState.Url = url;
            reqState.PostData = postData;
            // This method and a few others set an explicit Timeout of 5000. Requests that never
            // assign Timeout keep whatever value RequestState starts with.
            reqState.Timeout = 5000;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: Sending subscription request for order aggregated fill notification: " + url + System.Environment.NewLine + postData);
            //Send request
            this.httpManager.SendRequest(reqState);
        }

        /// <summary>
        /// The body combines RequestData with the User and Organization of the stored loginRequest,
        /// so a login request must already be held when this runs. Nothing here checks sessionValid
        /// or waits for the reply; RequestData rides along in AdditionalData.
        /// </summary>
        public void SubscribeForPositionUpdates(PositionSubscriptionRequest RequestData) {

            string url = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/position/subscribe";

            string postData = RequestMessageBuilder.CreatePositionSubscriptionRequest(RequestData, this.loginRequest.User, this.loginRequest.Organization);

            RequestState reqState = new RequestState();
            reqState.Type = RequestType.PositionSubscription;
            reqState.Method = MethodType.POST;
            reqState.Url = url;
            reqState.PostData = postData;
            reqState.AdditionalData = RequestData;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: Sending position subscription request:\r\n" + url + " \r\n" + postData);
            this.httpManager.SendRequest(reqState);
        }

        /// <summary>
        /// Cancels only when RequestData carries a non-empty AckId. A null request, a null AckId or
        /// an empty AckId makes it return silently with nothing sent. For example, a request whose
        /// AckId is still empty because no acknowledgement was recorded is ignored.
        /// </summary>
        public void CancelPositionSubscription(PositionSubscriptionRequest RequestData){
            if (RequestData == null 
                || RequestData.AckId == null 
                || RequestData.AckId == string.Empty) {
                return;
            }

            string url = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/position/unsubscribe";

            // Unlike the subscribe path, the cancellation body is built from RequestData alone,
            // without the login user or organization.
            string postData = RequestMessageBuilder.CreatePositionSubscriptionCancellationRequest(RequestData);

            RequestState reqState = new RequestState();
            reqState.Type = RequestType.CancelPositionSubscription;
            reqState.Method = MethodType.POST;
            reqState.Url = url;
            reqState.PostData = postData;
            reqState.AdditionalData = RequestData;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: Sending position subscription cancellation request:\r\n" + url + "\r\n" + postData);
            this.httpManager.SendRequest(reqState);
        }

        /// <summary>
        /// Fire-and-forget like the position subscription: the body comes from RequestData, and the
        /// same object is stored in AdditionalData for whatever processes the reply.
        /// </summary>
        public void SubscribeForSwapPoints(SwapPointsSubscriptionRequest RequestData) {
            string url = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/marketdata/subscribeSwapPoint";

            string postData = RequestMessageBuilder.CreateSwapPointsSubscriptionRequest(RequestData);

            RequestState reqState = new RequestState();
            reqState.Type = RequestType.SwapPointsSubscription;
            reqState.Method = MethodType.POST;
            reqState.Url = url;
            reqState.PostData = postData;
            reqState.AdditionalData = RequestData;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: Sending subscription request for swap points:\r\n" + url + "\r\n" + postData);
            this.httpManager.SendRequest(reqState);
        }

        /// <summary>
        /// Sends the subscription, blocks the calling thread until the event in AdditionalData is
        /// set, and then returns reqState.IsSuccessful as its result. It does not retry on its own;
        /// a caller that wants to retry passes a higher RetryAttempt.
        /// </summary>
        public bool SubscribeForChiefDealerNotifications(int RetryAttempt = 0) {

            string url = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/chiefdealer/notifications/subscribe";
            string postData = string.Empty;

            RequestState reqState = new RequestState();
            reqState.Type = RequestType.ChiefDealerNotificationSubscription;
            reqState.Method = MethodType.POST;
            reqState.Url = url;
            // The timeout grows by 10000 per attempt: RetryAttempt 0 gives 10000, 1 gives 20000
            // and 2 gives 30000.
            reqState.Timeout = 10000 + 10000 * RetryAttempt;
            reqState.PostData = postData;

            // The event starts unsignaled, and WaitOne below is called without a timeout. The wait
            // therefore ends only when the object found in AdditionalData is set once the request
            // completes.
            AutoResetEvent reset = new AutoResetEvent(false);
            reqState.AdditionalData = reset;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: Sending subscription request for chief dealer notifications... "  + url);
            this.httpManager.SendRequest(reqState);
            reset.WaitOne();

            // The result depends only on IsSuccessful; the response text is written to the log but
            // not parsed.
            bool subscriptionResult = false;
            if(reqState.IsSuccessful) {
                MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: Subscription response for chief dealer notifications received:" + Environment.NewLine + reqState.ResposeText);
                subscriptionResult = true; 
            }
            else {
                MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: Subscription for chief dealer notifications failed. " + reqState.ErrorCode);
            }
            return subscriptionResult;
        }

        /// <summary>
        /// Uses the same blocking pattern as the chief dealer subscription.
        /// ProcessAccountDetailsSubscriptionResponse is called only after WaitOne returns, so it
        /// sees the completed state, including success flag and response text.
        /// </summary>
        public AccountDetailsSubscriptionResponse SubscribeForAccountDetailsUpdates(AccountDetailsSubscriptionRequest RequestData) {

            string url = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/credit/accountDetails/subscribe";

            string postData = RequestMessageBuilder.CreateAccountDetailsSubscriptionRequest(RequestData);

            RequestState reqState = new RequestState();
            reqState.Type = RequestType.AccountDetailsSubscription;
            reqState.Method = MethodType.POST;
            reqState.Url = url;
            reqState.PostData = postData;

            // The log line includes reqState.ReqId, which is read from the new RequestState before
            // it is sent, so the log entry can be matched with the later response.
            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: Sending subscription request for account details updates... Request Id: " + reqState.ReqId + "\r\n" + url + "    " + postData);


            AutoResetEvent reset = new AutoResetEvent(false);
            reqState.AdditionalData = reset;

            this.httpManager.SendRequest(reqState);
            reset.WaitOne();

            AccountDetailsSubscriptionResponse subscriptionResult = this.ProcessAccountDetailsSubscriptionResponse(reqState);

            return subscriptionResult;
        }

        /// <summary>
        /// Builds the unsubscribe body with the same CreateAccountDetailsSubscriptionRequest used
        /// for subscribing. Only the URL, the RequestType and the response processor differ from
        /// SubscribeForAccountDetailsUpdates.
        /// </summary>
        public AccountDetailsSubscriptionResponse CancelAccountDetailsSubscription(AccountDetailsSubscriptionRequest RequestData) {
            string url = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/credit/accountDetails/unsubscribe";

            string postData = RequestMessageBuilder.CreateAccountDetailsSubscriptionRequest(RequestData);

            RequestState reqState = new RequestState();
            reqState.Type = RequestType.CancelAccountDetailsSubscription;
            reqState.Method = MethodType.POST;
            reqState.Url = url;
            reqState.PostData = postData;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: Sending subscription cancellation request for account details updates... Request Id: " + reqState.ReqId + "\r\n" + postData);

            AutoResetEvent reset = new AutoResetEvent(false);
            reqState.AdditionalData = reset;

            this.httpManager.SendRequest(reqState);
            reset.WaitOne();

            // Runs after the wait, so the unsubscription processor reads the finished request
            // state.
            AccountDetailsSubscriptionResponse subscriptionResult = this.ProcessAccountDetailsUnSubscriptionResponse(reqState);

            return subscriptionResult;
        }

        public bool UnSubscribeChiefDealerNotifications() {
            return true;
        }

        /// <summary>
        /// Returns false without sending when the builder produces a null or empty body. Otherwise
        /// it returns true as soon as the request is handed to httpManager, so true means the order
        /// was sent, not that the server accepted it.
        /// </summary>
        public bool SubmitOrder(OrderRequest OrderRequestObj) {

            string url = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/order/place";
            string postData = RequestMessageBuilder.CreateOrderSubmissionRequest(OrderRequestObj);
            if (string.IsNullOrEmpty(postData)) {
                return false;
            }

            RequestState reqState = new RequestState();
            reqState.Type = RequestType.OrderSubmission;
            reqState.Method = MethodType.POST;
            reqState.Url = url;
            reqState.PostData = postData;
            reqState.AdditionalData = OrderRequestObj;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: Sending order submission request: " + url + System.Environment.NewLine + postData);
            this.httpManager.SendRequest(reqState);

            // Automation logging happens only when AppData.IsAutomationEnabled is set and only
            // after the request has been handed off. It records the event returned by the order's
            // GetAutomationEvent together with the order itself.
            if (AppData.IsAutomationEnabled) {
                AutomationLogger.Instance.Log(OrderRequestObj.GetAutomationEvent(), (IAutomationData)OrderRequestObj);
            }

            return true;
        }

        /// <summary>
        /// The whole list goes out as a single POST to the batch endpoint. If the builder returns
        /// null or empty, nothing is sent or logged and the method returns false; any other outcome
        /// returns true.
        /// </summary>
        public bool SubmitOrderBatch(List<OrderRequest> OrderRequestCollection) {
            string url = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/order/placeorders";
            
            string postData = RequestMessageBuilder.CreateOrderBatchSubmissionRequest(OrderRequestCollection);
            if (string.IsNullOrEmpty(postData)) {
                return false;
            }

            RequestState reqState = new RequestState();
            reqState.Type = RequestType.OrderBatchSubmission;
            reqState.Method = MethodType.POST;
            reqState.Url = url;
            reqState.PostData = postData;
            reqState.AdditionalData = OrderRequestCollection;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: Sending order batch submission request: " + url + System.Environment.NewLine + postData);
            this.httpManager.SendRequest(reqState);

            // Each order in the batch is written to the automation log separately, in list order,
            // after the single batch request was sent.
            if (AppData.IsAutomationEnabled) {
                foreach (OrderRequest orderReq in OrderRequestCollection) {
                    AutomationLogger.Instance.Log(orderReq.GetAutomationEvent(), (IAutomationData)orderReq);
                }
            }

            return true;
        }

        /// <summary>
        /// Cancellation is a GET with the order id in the query string. There is no body, and the
        /// method returns true once the request is handed off, whatever the server answers.
        /// </summary>
        public bool CancelOrder(OrderCancellationRequest CancellationRequest) {

            string url = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/order/cancel?oid=$ORDER_ID$";
            // For example, an OrderId of "123" turns the path into
            // /fxi/fxiapi/order/cancel?oid=123.
            url = url.Replace("$ORDER_ID$", CancellationRequest.OrderId);

            RequestState reqState = new RequestState();
            reqState.Type = RequestType.OrderCancellation;
            reqState.Method = MethodType.GET;
            reqState.Url = url;
            reqState.AdditionalData = CancellationRequest;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: Sending order cancellation request:\r\n" + url);
            this.httpManager.SendRequest(reqState);
            return true;
        }

        /// <summary>
        /// Writes the login organization into CustomerOrganization on the caller's own
        /// BatchCancellationRequest before the body is built. The caller's object therefore carries
        /// that organization after this call.
        /// </summary>
        public bool CancelOrderBatch(OrderBatchCancellationRequest BatchCancellationRequest) {
            string url = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/order/masscancel";

            BatchCancellationRequest.CustomerOrganization = this.loginRequest.Organization;
            string postData = RequestMessageBuilder.CreateOrderBatchCancellationRequest(BatchCancellationRequest);


            RequestState reqState = new RequestState();
            reqState.Type = RequestType.OrderBatchCancellation;
            reqState.Method = MethodType.POST;
            reqState.Url = url;
            reqState.PostData = postData;
            reqState.AdditionalData = BatchCancellationRequest;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: Sending order batch cancellation request:\r\n" + url + "\r\n" + postData);
            this.httpManager.SendRequest(reqState);

            return true;
        }

        /// <summary>
        /// Suspend and resume differ only in path and RequestType. Both are GETs carrying the order
        /// id and a ts value, with the request object in AdditionalData.
        /// </summary>
        public void SuspendOrder(OrderSuspendResumeRequest SuspendResumeRequest) {
            string url = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/order/suspend?oid=$ORDER_ID$&ts=$TIME_STAMP$";
            url = url.Replace("$ORDER_ID$", SuspendResumeRequest.OrderId);
            // The ts value is the tick count of the local clock, in 100-nanosecond units, so URLs
            // built for the same order at different moments differ. For example, two suspends of
            // order "123" a second apart get ts values about 10,000,000 apart.
            url = url.Replace("$TIME_STAMP$", DateTime.Now.Ticks.ToString());

            RequestState reqState = new RequestState();
            reqState.Type = RequestType.SuspendOrder;
            reqState.Method = MethodType.GET;
            reqState.Url = url;
            reqState.AdditionalData = SuspendResumeRequest;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: Sending request to suspend order: " + url);

            this.httpManager.SendRequest(reqState);
        }

        public void ResumeOrder(OrderSuspendResumeRequest SuspendResumeRequest) {
            string url = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/order/resume?oid=$ORDER_ID$&ts=$TIME_STAMP$";
            url = url.Replace("$ORDER_ID$", SuspendResumeRequest.OrderId);
            url = url.Replace("$TIME_STAMP$", DateTime.Now.Ticks.ToString());

            RequestState reqState = new RequestState();
            reqState.Type = RequestType.ResumeOrder;
            reqState.Method = MethodType.GET;
            reqState.Url = url;
            reqState.AdditionalData = SuspendResumeRequest;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: Sending request to resume suspended order: " + url);

            this.httpManager.SendRequest(reqState);
        }

        /// <summary>
        /// Sends one amendment without waiting; the outcome arrives only through whatever processes
        /// the response for the request held in AdditionalData.
        /// </summary>
        public void AmendOrder(WorkingOrderAmendmentRequest AmendmentRequest) {
            string url = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/order/amend";
            string postData = RequestMessageBuilder.CreateOrderAmendmentRequest(AmendmentRequest);

            RequestState reqState = new RequestState();
            reqState.Type = RequestType.OrderAmendment;
            reqState.Method = MethodType.POST;
            reqState.Url = url;
            reqState.PostData = postData;
            reqState.AdditionalData = AmendmentRequest;


            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: Sending order amendment request: " + url + "  Post data: " + postData);

            this.httpManager.SendRequest(reqState);
        }

        /// <summary>
        /// All amendments in the list are serialized into one POST body and sent as a single
        /// request.
        /// </summary>
        public void AmendOrderBatch(List<WorkingOrderAmendmentRequest> AmendmentRequests) {
            string url = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/order/amend/batch";
            string postData = RequestMessageBuilder.CreateOrderBatchAmendmentRequest(AmendmentRequests);

            RequestState reqState = new RequestState();
            reqState.Type = RequestType.OrderBatchAmendment;
            reqState.Method = MethodType.POST;
            reqState.Url = url;
            reqState.PostData = postData;
            reqState.AdditionalData = AmendmentRequests;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: Sending order batch amendment request: " + url + " Post data: " + postData);

            this.httpManager.SendRequest(reqState);
        }

        /// <summary>
        /// Returns false at once for a null or empty TradeId. It returns true when SendRequest
        /// returns normally. Any exception thrown while building or sending the request is logged
        /// and leaves the result false.
        /// </summary>
        public bool AcknowledgeTrade(string TradeId) {
            bool flag = false;
            if (string.IsNullOrEmpty(TradeId)) {
                return flag;
            }

            try {
                // The trade id goes into transactionId and the tick count into ts, giving for
                // example /fxi/fxiapi/trade/confirmTrade?transactionId=T1&ts=6380... for TradeId
                // "T1".
                string url = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/trade/confirmTrade?transactionId=$TRADE_ID$&ts=$TIME_STAMP$";
                url = url.Replace("$TRADE_ID$", TradeId);
                url = url.Replace("$TIME_STAMP$", DateTime.Now.Ticks.ToString());

                RequestState reqState = new RequestState();
                reqState.Type = RequestType.TradeAcknowledgement;
                reqState.Method = MethodType.GET;
                reqState.Url = url;
                reqState.AdditionalData = TradeId;
                reqState.Timeout = 5000;

                MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "FX Grid Client API: Sending trade acknowledgement request: " + url);
                this.httpManager.SendRequest(reqState);
                flag = true;
            } catch (Exception exc) {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "FX Grid Client API: Exception at FXGridClientAPI.AcknowledgeTrade.", exc);
            }
            return flag;
        }

        /// <summary>
        /// Invalid price requests never reach the server. Instead a failed RFSResponse is built and
        /// passed to an, if an is non-null, and the method returns. When an is null, the rejection
        /// produces no notification at all.
        /// </summary>
        public void SendRFSPriceRequest(RFSPriceRequest PriceRequest) {
            bool valid = RFSRequestValidator.ValidatePriceRequest(PriceRequest);
            if(!valid) {
                RFSResponse response = new RFSResponse(false);
                // PriceRequest may still be null here, since only the validator's result has been
                // checked, so the reference id is copied only from a non-null request.
                if(PriceRequest != null) {
                    response.ClientReferenceId = PriceRequest.ClientReferenceId;
                }
                if(this.an != null) {
                    RFSResponseEventArgs eArgs = new RFSResponseEventArgs(response);
                    this.an(this, eArgs);
                }
                return;
            }
            string url = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/rfs/subscribe";
            string postData = RequestMessageBuilder.CreateRFSPriceRequest(PriceRequest);
            RequestState reqState = new RequestState();
            reqState.Type = RequestType.RFSPriceRequest;
            reqState.Method = MethodType.POST;
            reqState.Url = url;
            reqState.PostData = postData;
            reqState.AdditionalData = PriceRequest;
            reqState.Timeout = 5000;
            // The log line reads PriceRequest.ClientReferenceId, which relies on a request that
            // passed validation being non-null.
            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX GridAPI Client API: Sending RFS price request: " + url + " Client Reference Id:" + PriceRequest.ClientReferenceId + " Request Id: " + reqState.ReqId + Environment.NewLine + postData);
            httpManager.SendRequest(reqState);
        }
    
        /// <summary>
        /// Mirrors the price path, except the failed response is created only when ao is non-null.
        /// An invalid trade request is therefore dropped silently when ao is unset.
        /// </summary>
        public void SendRFSTradeRequest(RFSTradeRequest TradeRequest) {
            bool valid = RFSRequestValidator.ValidateTradeRequest(TradeRequest);
            if(!valid) {
                if(this.ao != null) {
                    RFSResponse response = new RFSResponse(false);
                    if(TradeRequest != null) {
                        response.ClientReferenceId = TradeRequest.ClientReferenceId;
                    }
                    RFSResponseEventArgs eArgs = new RFSResponseEventArgs(response);
                    this.ao(this, eArgs);
                }
                return;
            }
            string url = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/rfs/accept";
            string postData = RequestMessageBuilder.CreateRFSTradeRequest(TradeRequest);
            RequestState reqState = new RequestState();
            reqState.Type = RequestType.RFSTradeRequest;
            reqState.Method = MethodType.POST;
            reqState.Url = url;
            reqState.PostData = postData;
            reqState.AdditionalData = TradeRequest;
            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX GridAPI Client API: Sending RFS trade request: " + url + " Request Id: " + reqState.ReqId + Environment.NewLine + postData);
            httpManager.SendRequest(reqState);
        }

        /// <summary>
        /// Withdraws a price by putting RequestId directly in the URL path. For example, "R7" gives
        /// /fxi/fxiapi/rfs/withdraw/R7. The id string is kept in AdditionalData.
        /// </summary>
        public void CancelRFSPrice(string RequestId) {
            string url = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/rfs/withdraw/$REQ_ID$";
            url = url.Replace("$REQ_ID$", RequestId);

            RequestState reqState = new RequestState();
            reqState.Type = RequestType.RFSPriceCancellationRequest;
            reqState.Method = MethodType.GET;
            reqState.Url = url;
            reqState.AdditionalData = RequestId;
            reqState.Timeout = 5000;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX GridAPI Client API: Sending RFS price cancellation request: " + url);
            this.httpManager.SendRequest(reqState);
        }

        /// <summary>
        /// This overload does not withdraw by id. It POSTs a body built from the nothing-done
        /// request to the nothingdone endpoint.
        /// </summary>
        public void CancelRFSPrice(RFSNothingDoneRequest NothingDoneRequest) {
            string url = conProps.GetHTTPServerURL() + "/fxi/fxiapi/rfs/nothingdone";
               string postData = RequestMessageBuilder.CreateRFSNothingDoneRequest(NothingDoneRequest);
               RequestState reqState = new RequestState();
            reqState.Type = RequestType.RFSNothingDoneRequest;
            reqState.Method = MethodType.POST;
            reqState.Url = url;
            reqState.PostData = postData;
            reqState.AdditionalData = NothingDoneRequest;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX GridAPI Client API: Sending RFS nothing done request: " + url + " Request Id: " + reqState.ReqId + Environment.NewLine + postData);
               httpManager.SendRequest(reqState); 
           }

        /// <summary>
        /// Blocks until the query completes. On failure it logs the error code, calls Logout and
        /// returns null; the other reference queries here only return null. On success the response
        /// text is parsed by ReferenceDataResponseProcessor.ParseCcyPairsData.
        /// </summary>
        public ReferenceDataCollection QuerySupportedCcyPairs() {
            // The query string asks for the organization index and supported providers, and ts
            // carries the current tick count.
            string url = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/refdata/supportedCcypairs?inclOrgIdx=true&supportedProviders=true&ts=$TIME_STAMP$";
            url = url.Replace("$TIME_STAMP$", DateTime.Now.Ticks.ToString());

            RequestState reqState = new RequestState();
            reqState.Type = RequestType.CcyPairsQuery;
            reqState.Method = MethodType.GET;
            reqState.Url = url;

            AutoResetEvent reset = new AutoResetEvent(false);
            reqState.AdditionalData = reset;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: Sending request to get ccy pair reference data... " + url);
            this.httpManager.SendRequest(reqState);
            reset.WaitOne();

            if (!reqState.IsSuccessful) {
                MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: Ccy pair reference data query failed. " + reqState.ErrorCode);
                this.Logout();
                return null;
            }

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: Ccy pair reference data query complete." + Environment.NewLine + reqState.ResposeText);

            ReferenceDataCollection RefData = ReferenceDataResponseProcessor.ParseCcyPairsData(reqState.ResposeText);
            return RefData;
        }

        /// <summary>
        /// Same blocking query pattern, but failure only returns null without logging out. The
        /// parsed result is keyed by string.
        /// </summary>
        public Dictionary<string, CcyRefData> QuerySupportedCcys() {
            string url = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/refdata/supportedCcys?ts=$TIME_STAMP$";
            url = url.Replace("$TIME_STAMP$", DateTime.Now.Ticks.ToString());

            RequestState reqState = new RequestState();
            reqState.Type = RequestType.CcysQuery;
            reqState.Method = MethodType.GET;
            reqState.Url = url;

            AutoResetEvent reset = new AutoResetEvent(false);
            reqState.AdditionalData = reset;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: Sending request to get ccy reference data...\r\n" + url);
            this.httpManager.SendRequest(reqState);
            reset.WaitOne();

            if (!reqState.IsSuccessful) {
                MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: Ccy reference data query failed. " + reqState.ErrorCode);
                return null;
            }

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: Ccy reference data query complete.\r\n" + reqState.ResposeText);
            Dictionary<string, CcyRefData> RefData = ReferenceDataResponseProcessor.ParseCcysData(reqState.ResposeText);
            return RefData;
        }

        /// <summary>
        /// Fetches the REX reference data the same blocking way. It parses the response with the
        /// REX processor's ParseCcyPairsData into a RiskNetReferenceData and returns null on
        /// failure.
        /// </summary>
        public RiskNetReferenceData QueryREXReferenceData() {
            string url = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/refdata/rexrefdata?ts=$TIME_STAMP$";
            url = url.Replace("$TIME_STAMP$", DateTime.Now.Ticks.ToString());

            RequestState reqState = new RequestState();
            reqState.Type = RequestType.REXRefDataQuery;
            reqState.Method = MethodType.GET;
            reqState.Url = url;

            AutoResetEvent reset = new AutoResetEvent(false);
            reqState.AdditionalData = reset;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: Sending request to get REX ccy reference data...\r\n" + url);
            this.httpManager.SendRequest(reqState);
            reset.WaitOne();

            if (!reqState.IsSuccessful) {
                MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: REX ccy reference data query failed. " + reqState.ErrorCode);
                return null;
            }

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: REX ccy reference data query complete.\r\n" + reqState.ResposeText);

            RiskNetReferenceData RefData = REXReferenceDataResponseProcessor.ParseCcyPairsData(reqState.ResposeText);
            return RefData;
        }

        /// <summary>
        /// Fills three placeholders from RequestData. For example, pair "EUR/USD" and
        /// NumberOfDataPoints 100 give instrument=EUR/USD and count=100, while period comes from
        /// Converter.ConvertToString(RequestData.Period). RequestData is also handed to the parser
        /// along with the response text.
        /// </summary>
        public HistoricalDataCollection QueryHistoricalData(HistoricalDataRequest RequestData) {
            string url = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/historicaldata/quoteHistory?instrument=$CCY_PAIR$&period=$PERIOD$&count=$COUNT$";
            url = url.Replace("$CCY_PAIR$", RequestData.CcyPair);
            url = url.Replace("$PERIOD$", Converter.ConvertToString(RequestData.Period));
            url = url.Replace("$COUNT$", RequestData.NumberOfDataPoints.ToString());

            RequestState reqState = new RequestState();
            reqState.Type = RequestType.HistoricalDataQuery;
            reqState.Method = MethodType.GET;
            reqState.Url = url;
            // Gets a longer Timeout of 10000 than the 5000 used elsewhere here.
            reqState.Timeout = 10000;

            AutoResetEvent reset = new AutoResetEvent(false);
            reqState.AdditionalData = reset;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: Sending request to get historical data..." + Environment.NewLine + url);
            this.httpManager.SendRequest(reqState);
            reset.WaitOne();

            if (!reqState.IsSuccessful) {
                MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: Historical data query failed. " + reqState.ErrorCode);
                return null;
            }

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: Historical data query complete." + Environment.NewLine + reqState.ResposeText);

            HistoricalDataCollection HistDataColl = HistoricalDataResponseProcessor.Parse(RequestData, reqState.ResposeText);
            return HistDataColl;
        }

        /// <summary>
        /// The result starts as Unknown with a null order, and it stays so when the query fails or
        /// the response parses to null or an empty list. Only a parsed non-null first order turns
        /// it into Submitted.
        /// </summary>
        public OrderSubmissionPendingResponse QueryPendingOrderSubmission(string ClientReferenceId) {
            OrderBase pendingOrder = null;
            OrderSubmissionPendingResponse OrderSubmitResponse = new OrderSubmissionPendingResponse(PendingOrderSubmissionStates.Unknown, pendingOrder);

            string url = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/order/q?clientOrderId=$CLIENT_REF_ID$";
            url = url.Replace("$CLIENT_REF_ID$", ClientReferenceId);

            RequestState reqState = new RequestState();
            reqState.Type = RequestType.PendingOrderSubmissionQuery;
            reqState.Method = MethodType.GET;
            reqState.Url = url;

            AutoResetEvent reset = new AutoResetEvent(false);
            reqState.AdditionalData = reset;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: Sending request to get pending order submission details... " + url);
            this.httpManager.SendRequest(reqState);
            reset.WaitOne();

            if (!reqState.IsSuccessful) {
                MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: Query to get pending order submission details failed. " + reqState.ErrorCode);
                return OrderSubmitResponse;
            }

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.Normal, "FX Grid Client API: Query to get pending order submission details complete." + Environment.NewLine + reqState.ResposeText);

            List<OrderBase> orders = OrderQueryResponseProcessor.Parse(reqState.ResposeText);
            if(orders != null && orders.Count > 0) {
                // Only the first parsed order is used. If the response yields three orders,
                // orders[1] and orders[2] are ignored.
                pendingOrder = orders[0];
            }

            if(pendingOrder != null) {
                OrderSubmitResponse = new OrderSubmissionPendingResponse(PendingOrderSubmissionStates.Submitted, pendingOrder);
            }
            return OrderSubmitResponse;
        }
        #endregion

    }
}
