/*
 * Turns completed request states for logout, order, trade, subscription and query calls into
 * results for the client's callers. Each Process method reads a RequestState. IsSuccessful chooses
 * between a transport-failure path, which reuses ErrorCode, and a parse path, which hands
 * ResposeText to a response processor. AdditionalData carries the original request object or wait
 * handle, so each ack can be paired with what was sent. Results go out by passing event args to a
 * field of the class when that field is non-null, by publishing a dictionary keyed by
 * AsyncMessageTypes through asyncMessagePublisher, or by setting an AutoResetEvent that another
 * thread waits on.
 */
namespace BrameVan.Portable.GridAPI
{
    using BrameVan.Portable.Finance;
    using BrameVan.Portable.Utils;
    using System;
    using System.Collections.Generic;
    using System.Threading;

    public abstract partial class GridAPIClientBase : IGridAPIClient
    {
        /// <summary>
        /// Reads neither IsSuccessful nor the response text; it only sets the AutoResetEvent
        /// carried in AdditionalData so a thread blocked on it can continue. If AdditionalData is
        /// not an AutoResetEvent, the as-cast yields null and nothing happens.
        /// </summary>
        private void ProcessHistoricalDataQueryResponse(RequestState RequestStateObj)
        {
            AutoResetEvent e = RequestStateObj.AdditionalData as AutoResetEvent;
            if (e != null)
                e.Set();
        }

        /// <summary>
        /// The logout outcome is only logged. A failed request is turned into an exception that the
        /// catch below logs, so it never leaves this method, and the finally block still sets the
        /// wait handle on every path.
        /// </summary>
        private void ProcessLogoutResponse(RequestState RequestStateObj)
        {
            // Read before the try so that the finally block can reach it whether or not the
            // logging or the thrown exception runs.
            AutoResetEvent e = RequestStateObj.AdditionalData as AutoResetEvent;
            try
            {

                if (!RequestStateObj.IsSuccessful)
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.minimal, "FX Grid Client API: Logout failed due to http error. " + RequestStateObj.ErrorCode);

                    // Thrown only to route the failure into the catch below, which logs it
                    // together with the exception details.
                    throw new Exception("Error. Logout failed.");
                }

                MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.minimal, "FX Grid Client API: Logout complete.");
                MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.minimal, "FX Grid Client API: Logout response: " + RequestStateObj.ResposeText + Environment.NewLine);
            
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.API, "FX Grid Client API: Logout failed.", ex);
            }
            finally
            {
                // Set on success, on failure and after an exception alike, so a caller waiting on
                // this handle is released whatever the logout result.
                if (e != null)
                    e.Set();
            }
        }

        /// <summary>
        /// On transport failure af gets args with Successful set to false and no orders. On success
        /// it gets args built from the parsed order list. If parsing throws, the exception is
        /// logged and af is not called at all for this response.
        /// </summary>
        private void ProcessActiveOrdersQueryResponse(RequestState RequestStateObj)
        {
                       
            if (!RequestStateObj.IsSuccessful)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.minimal, "FX Grid Client API: Request to get persistent orders failed. " + RequestStateObj.ErrorCode);

                if (this.af != null)
                {
                    ActiveOrderQueryEventArgs TorderQueryAckEventArgs = new ActiveOrderQueryEventArgs();
                    TorderQueryAckEventArgs.Successful = false;
                    af(this, TorderQueryAckEventArgs);
                }
                // Returning here keeps a failed request's body away from
                // OrderQueryResponseProcessor.
                return;
            }

            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.minimal, "FX Grid Client API: Request to get persistent orders complete.\r\n" + RequestStateObj.ResposeText);
            
            try
            {
                List<OrderBase> lstOrders = OrderQueryResponseProcessor.Parse(RequestStateObj.ResposeText);

                if (this.af != null)
                {
                    ActiveOrderQueryEventArgs v = new ActiveOrderQueryEventArgs(lstOrders);
                    af(this, v);
                }

            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.API, "Exception at GridAPIClient.ProcessActiveOrdersQueryResponse.", ex);
            }
        }

        /// <summary>
        /// Builds a single-order cancellation ack. On transport failure Successful stays false and
        /// ErrorCode comes from the RequestState. On HTTP success both Successful and ErrorCode
        /// come from the parsed BaseResponse, and RequestTimedOut stays false.
        /// </summary>
        private void ProcessOrderCancellationResponse(RequestState RequestStateObj)
        {
            bool Successful = false;
            bool RequestTimedOut = false;
            string ErrorCode = string.Empty;
            string orderId = string.Empty;
            // The order id comes from the request object stored with the call; if AdditionalData
            // is not an OrderCancellationRequest, the id stays the empty string.
            OrderCancellationRequest oCancelReq = RequestStateObj.AdditionalData as OrderCancellationRequest;
            if (oCancelReq != null)
            {
                orderId = oCancelReq.OrderId;
            }            

            OrderBase orderObj = null;

            if (!RequestStateObj.IsSuccessful)
            {
                ErrorCode = RequestStateObj.ErrorCode;
                // An exact, case-sensitive comparison: "Request Timed out" sets the flag, while
                // "Request timed out" or any other code leaves it false.
                if (ErrorCode == "Request Timed out")
                    RequestTimedOut = true;
            }
            else
            {
                // This parse sits outside any try block, so an exception from
                // MessageProcessor.Parse propagates to whoever invoked this method.
                BaseResponse br = MessageProcessor.Parse(RequestStateObj.ResposeText);

                Successful = br.IsSuccessful;
                ErrorCode = br.ErrorCode;
            }



            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.minimal, "FX Grid Client API: Order cancellation ack received for " + orderId + ". Response received:\r\n" + RequestStateObj.ResposeText);

            if (this.ah != null)
            {
                // ah receives a new OrderBase built here with string.Empty passed to its
                // constructor and only OrderId filled in, rather than an order object taken from
                // the request.
                orderObj = new OrderBase(string.Empty);
                orderObj.OrderId = orderId;
                OrderCancellationAckEventArgs e = new OrderCancellationAckEventArgs(orderObj, Successful, RequestTimedOut, ErrorCode);
                this.ah(this, e);
            }
        }

        /// <summary>
        /// Uses the same status logic as the single-order cancellation but produces one batch-level
        /// result. AdditionalData is never read, so orderId stays empty in the log line, and ai
        /// receives only Successful, ErrorCode and RequestTimedOut with no per-order entries.
        /// </summary>
        private void ProcessOrderBatchCancellationResponse(RequestState RequestStateObj)
        {
            bool Successful = false;
            bool RequestTimedOut = false;
            string ErrorCode = string.Empty;
            string orderId = string.Empty;

            if (!RequestStateObj.IsSuccessful)
            {
                ErrorCode = RequestStateObj.ErrorCode;
                if (ErrorCode == "Request Timed out")
                    RequestTimedOut = true;
            }
            else
            {
                BaseResponse br = MessageProcessor.Parse(RequestStateObj.ResposeText);

                Successful = br.IsSuccessful;
                ErrorCode = br.ErrorCode;
            }



            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.minimal, "FX Grid Client API: Order batch cancellation ack received for " + orderId + ". Response received:\r\n" + RequestStateObj.ResposeText);

            if (this.ai != null)
            {
                var results = new OrderBatchCancellationAckEventArgs
                {
                    Successful = Successful,
                    ErrorCode = ErrorCode,
                    RequestTimedOut = RequestTimedOut,                    
                };
                this.ai(this, results);
            }
        }

        /// <summary>
        /// Sets subscriptionStarter the first time any market book subscription response arrives,
        /// whatever its outcome. The subscriptionStarted flag keeps later responses from setting it
        /// again.
        /// </summary>
        private void ProcessMarketBookSubscriptionResponse(RequestState RequestStateObj)
        {
            if (!subscriptionStarted && subscriptionStarter != null)
            {
                subscriptionStarted = true;
                subscriptionStarter.Set();
            }

            // A direct cast, so AdditionalData must be a MarketBookSubscriptionRequest array;
            // another type throws InvalidCastException here.
            MarketBookSubscriptionRequest[] sReqs = (MarketBookSubscriptionRequest[])RequestStateObj.AdditionalData;
            CAPIEventArgs extraData = new CAPIEventArgs();
            extraData.AdditionalInfo2 = sReqs;

            // The array is sized to the request count and handed to e before it is filled, so
            // entries written later still appear in the args j receives. For example, 3 requests
            // give 3 slots, and slot k answers request k.
            MarketBookSubscriptionResponse[] results = new MarketBookSubscriptionResponse[sReqs.Length];

            var e = new MarketBookSubscriptionResponseEventArgs(results);

            if (!RequestStateObj.IsSuccessful)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.minimal, "FX Grid Client API: Market book batch subscription failed due to http error. " + RequestStateObj.ErrorCode);

                // Every request in the batch gets a failed entry, in request order, carrying its
                // own RequestId and the shared transport error code.
                int counter = 0;
                foreach (MarketBookSubscriptionRequest sReq in sReqs)
                {
                    var result = new MarketBookSubscriptionResponse();
                    result.RequestId = sReq.RequestId;
                    result.IsSucessful = false;
                    result.ErrorCode = RequestStateObj.ErrorCode;
                    results[counter++] = result;
                }

                if (j != null)
                {
                    j(this, e);
                }

                return;
            }

            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.minimal, "FX Grid Client API: Market book subscription complete. Request Id: " + RequestStateObj.ReqId);
            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.detail, "FX Grid Client API: Market book subscription response: " + RequestStateObj.ResposeText);

            SubscriptionResponse response = SubscriptionResponseProcessor.Parse(RequestStateObj.ResposeText);

            // When the parsed status reports failure, each request is again marked failed with
            // RequestStateObj.ErrorCode and j receives the same filled array.
            if (!response.StatusSuccess)
            {
                int counter = 0;
                foreach (MarketBookSubscriptionRequest sReq in sReqs)
                {
                    var result = new MarketBookSubscriptionResponse();
                    result.RequestId = sReq.RequestId;
                    result.IsSucessful = false;
                    result.ErrorCode = RequestStateObj.ErrorCode;
                    results[counter++] = result;
                }

                if (j != null)
                {
                    j(this, e);
                }
            }
            else
            {
                // On success j is not called; only the currency pair reference table is passed on,
                // and only when both i and the table are non-null.
                if (this.i != null && response.CcyPairRefDataTable != null)
                {
                    i(this, response.CcyPairRefDataTable);
                }
            }
        }

        /// <summary>
        /// The batch ack is logged before AdditionalData is examined, so the raw response text is
        /// recorded even if the later steps throw.
        /// </summary>
        private void ProcessOrderBatchSubmissionResponse(RequestState RequestStateObj)
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.minimal, "FX Grid Client API: Order batch submission ack received:" + Environment.NewLine + RequestStateObj.ResposeText);

            // Expected to hold the submitted OrderRequest list; this list is the only source used
            // to pair each ack with its request.
            List<OrderRequest> orderReqObjList = RequestStateObj.AdditionalData as List<OrderRequest>;
            OrderBatchSubmissionAckEventArgs results = new OrderBatchSubmissionAckEventArgs();

            // On transport failure one ack is made per submitted request, in submission order,
            // each carrying the shared ErrorCode and timeout flag that are also set on the
            // batch-level result.
            if (!RequestStateObj.IsSuccessful)
            {
                results.ErrorCode = RequestStateObj.ErrorCode;
                if (results.ErrorCode == "Request Timed out")
                    results.RequestTimedOut = true;

                results.OrderSubmissionAckEventArgsList = new List<OrderSubmissionAckEventArgs>();

                foreach (OrderRequest oReq in orderReqObjList)
                {
                    OrderSubmissionAckEventArgs odEvent = new OrderSubmissionAckEventArgs();
                    odEvent.RequestObj = oReq;
                    odEvent.ErrorCode = RequestStateObj.ErrorCode;
                    odEvent.RequestTimedOut = results.RequestTimedOut;
                    results.OrderSubmissionAckEventArgsList.Add(odEvent);
                }

            }
            else
            {
                // On success the parsed result replaces the object built above, and each parsed
                // ack is paired with its request by ClientOrderId. For example, with acks for "A"
                // then "B" and requests sent as "B" then "A", each ack still gets its own request.
                // The first match wins through the break, and an ack whose id matches no request
                // keeps whatever RequestObj the parser left.
                results = OrderBatchSubmissionResponseProcessor.Parse(RequestStateObj.ResposeText);

                foreach (OrderSubmissionAckEventArgs evArg in results.OrderSubmissionAckEventArgsList)
                {
                    string cOrdId = evArg.OrderObj.ClientOrderId;
                    foreach (OrderRequest oReq in orderReqObjList)
                    {
                        if (oReq.ClientOrderId == cOrdId)
                        {
                            evArg.RequestObj = oReq;
                            break;
                        }
                    }
                }
            }

            // Both branches end here, so ac receives either the synthesized failure result or the
            // parsed and paired one.
            if (this.ac != null)
            {
                this.ac(this, results);
            }
        }

        /// <summary>
        /// Open-order details are published as AsyncMessageTypes.OrderUpdates through
        /// asyncMessagePublisher rather than raised through an event. On transport failure the
        /// error is logged and nothing is published.
        /// </summary>
        private void ProcessOrderDetailsQueryResponse(RequestState RequestStateObj)
        {
            // The empty list is replaced by the parse result below; it is only seen when the
            // method returns early.
            List<OrderBase> lstOrders = new List<OrderBase>();

            if (!RequestStateObj.IsSuccessful)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.API, "FX Grid Client API: Request to get trade list for open orders failed. " + RequestStateObj.ErrorCode);
                return;
            }

            MessageLogger.Instance.LogMessage(MessageLogTypes.API, "FX Grid Client API: Request to get trade list for open orders complete.\r\n" + RequestStateObj.ResposeText);

            // This parse is outside the try block, so only exceptions from building the message or
            // from Publish are caught and logged here.
            lstOrders = OrderQueryResponseProcessor.Parse(RequestStateObj.ResposeText);

            try
            {
                IDictionary<AsyncMessageTypes, object> m = new Dictionary<AsyncMessageTypes, object>();
                m[AsyncMessageTypes.OrderUpdates] = lstOrders;

                this.asyncMessagePublisher.Publish(m);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.API, "FX Grid Client API: Exception at FXGridClientAPI.ProcessOrderDetailsQueryResponse. \r\n"
                    + ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Builds a single-order submission ack. RequestObj is set before branching so that the
        /// failure path also carries the original request.
        /// </summary>
        private void ProcessOrderSubmissionResponse(RequestState RequestStateObj)
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.minimal, "FX Grid Client API: Order submission ack received:" + Environment.NewLine + RequestStateObj.ResposeText);

            OrderRequest oReq = RequestStateObj.AdditionalData as OrderRequest;
            OrderSubmissionAckEventArgs results = new OrderSubmissionAckEventArgs();
            results.RequestObj = oReq;

            if (!RequestStateObj.IsSuccessful)
            {
                results.ErrorCode = RequestStateObj.ErrorCode;
                if (results.ErrorCode == "Request Timed out")
                    results.RequestTimedOut = true;
            }
            else
            {
                // The parser returns a new args object, which discards the RequestObj assigned
                // above.
                results = OrderSubmissionResponseProcessor.Parse(RequestStateObj.ResposeText);
                // Reattaches the original request to the parsed ack so that ab can still tell
                // which submission it answers.
                results.RequestObj = oReq;
            }

            if (this.ab != null)
            {
                this.ab(this, results);
            }
        }

        /// <summary>
        /// Builds an amendment ack from the WorkingOrderAmendmentRequest stored with the call. Any
        /// exception, including a failed cast of AdditionalData, is caught and logged, and al is
        /// then not called.
        /// </summary>
        private void ProcessOrderAmendmentResponse(RequestState RequestStateObj)
        {
            try
            {
                WorkingOrderAmendmentRequest oReq = (WorkingOrderAmendmentRequest)RequestStateObj.AdditionalData;
                OrderAmendmentAckEventArgs e = null;

                bool Successful = false;
                bool RequestTimedOut = false;
                string ErrorCode = string.Empty;
                if (!RequestStateObj.IsSuccessful)
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.minimal, "FX Grid Client API: Order amendment failed due to http error. " + RequestStateObj.ErrorCode + " Order Id: " + oReq.OrderId);

                    ErrorCode = RequestStateObj.ErrorCode;
                    // The timeout flag is derived only on the failure path; on HTTP success it
                    // stays false, and both Successful and ErrorCode come from the parsed
                    // BaseResponse.
                    RequestTimedOut = ErrorCode == "Request Timed out" ? true : false;
                }
                else
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.minimal, "FX Grid Client API: Order amendment request complete. Order Id: " + oReq.OrderId);
                    MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.minimal, "FX Grid Client API: Order amendment response: " + RequestStateObj.ResposeText);

                    BaseResponse br = MessageProcessor.Parse(RequestStateObj.ResposeText);
                    Successful = br.IsSuccessful;
                    ErrorCode = br.ErrorCode;
                }

                // Made once on both paths, so al always gets the original request along with the
                // outcome.
                e = new OrderAmendmentAckEventArgs(oReq, Successful, RequestTimedOut, ErrorCode);

                if (this.al != null)
                {
                    this.al(this, e);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.API, "Exception at FXGridClientAPI.ProcessOrderAmendmentResponse. ", ex);
            }
        }

        /// <summary>
        /// Produces one amendment ack per submitted request and raises al once for each. A failure
        /// anywhere, such as AdditionalData not being a List of WorkingOrderAmendmentRequest, is
        /// logged and no acks are raised.
        /// </summary>
        private void ProcessOrderBatchAmendmentResponse(RequestState RequestStateObj)
        {
            try
            {
                List<WorkingOrderAmendmentRequest> oReqs = (List<WorkingOrderAmendmentRequest>)RequestStateObj.AdditionalData;
                List<OrderAmendmentAckEventArgs> evArgs = new List<OrderAmendmentAckEventArgs>();

                bool Successful = false;
                bool RequestTimedOut = false;
                string ErrorCode = string.Empty;
                if (!RequestStateObj.IsSuccessful)
                {
                    // Logs the posted data together with the response so that a failed batch can
                    // be matched with what was sent.
                    MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.minimal, "FX Grid Client API: Order amendment failed due to http error. "
                        + "Request sent: " + RequestStateObj.PostData
                        + "\r\nResponse received: " + RequestStateObj.ResposeText);

                    ErrorCode = RequestStateObj.ErrorCode;
                    RequestTimedOut = ErrorCode == "Request Timed out" ? true : false;

                    // Every request gets a failed ack with the shared ErrorCode; Successful is
                    // still false at this point.
                    for (int i = 0; i < oReqs.Count; i++)
                    {
                        OrderAmendmentAckEventArgs ev = new OrderAmendmentAckEventArgs(oReqs[i], Successful, RequestTimedOut, ErrorCode);
                        evArgs.Add(ev);
                    }
                }
                else
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.minimal, "FX Grid Client API: Order batch amendment request complete.");
                    MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.minimal, "FX Grid Client API: Order batch amendment response: " + RequestStateObj.ResposeText);

                    // Parsed results are matched to requests by position, not by id. For example,
                    // with 3 requests and 2 parsed results, the third request gets Successful
                    // false and an empty ErrorCode. Parsed results beyond the request count are
                    // ignored.
                    List<BaseResponse> ampResults = OrderBatchAmendmentResponseProcessor.Parse(RequestStateObj.ResposeText);

                    for (int i = 0; i < oReqs.Count; i++)
                    {
                        // Reset on every pass so that values from the previous request cannot
                        // carry over to a request with no matching result.
                        Successful = false;
                        ErrorCode = string.Empty;

                        if (i < ampResults.Count)
                        {
                            BaseResponse br = ampResults[i];
                            Successful = br.IsSuccessful;
                            ErrorCode = br.ErrorCode;
                        }

                        OrderAmendmentAckEventArgs ev = new OrderAmendmentAckEventArgs(oReqs[i], Successful, RequestTimedOut, ErrorCode);
                        evArgs.Add(ev);
                    }
                }

                // al is invoked once per ack, in request order; the null check sits inside the
                // loop, so an empty request list raises nothing.
                for (int i = 0; i < evArgs.Count; i++)
                {
                    if (this.al != null)
                    {
                        this.al(this, evArgs[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.API, "Exception at FXGridClientAPI.ProcessOrderBatchAmendmentResponse. ", ex);
            }
        }

        /// <summary>
        /// Builds a trade ack keyed by the deal id stored as a string in AdditionalData, which is
        /// null if it was stored as another type. Successful becomes true only when both the
        /// transport and the parsed response succeed.
        /// </summary>
        private void ProcessTradeAcknowledgementResponse(RequestState RequestStateObj)
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.API, "FX Grid Client API: Trade acknowledgement response received: " + RequestStateObj.ResposeText);

            string dealId = RequestStateObj.AdditionalData as string;

            bool Successful = false;
            string ErrorCode = string.Empty;
            // Computed from ErrorCode before IsSuccessful is checked, so the flag depends only on
            // that string.
            bool RequestTimedOut = (RequestStateObj.ErrorCode == "Request Timed out") ? true : false;
            string response = RequestStateObj.ResposeText;

            // A parse exception is logged and the method goes on, so am is still raised, with
            // Successful false and an empty ErrorCode.
            try
            {
                if (RequestStateObj.IsSuccessful)
                {
                    BaseResponse br = MessageProcessor.Parse(response);

                    if (br.IsSuccessful)
                    {
                        Successful = true;
                    }
                    else
                    {
                        ErrorCode = br.ErrorCode;
                    }
                }
                else
                {
                    ErrorCode = RequestStateObj.ErrorCode;
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.API, "FX Grid Client API: Exception at FXGridClientAPI.ProcessTradeAcknowledgementResponse.", ex);
            }

            if (this.am != null)
            {
                TradeAckResponseEventArgs results = new TradeAckResponseEventArgs(dealId, Successful, RequestTimedOut, ErrorCode);
                this.am(this, results);
            }
        }

        /// <summary>
        /// Pending trades are published under AsyncMessageTypes.PendingTrades through
        /// asyncMessagePublisher. A transport failure is only logged, and nothing is published for
        /// it.
        /// </summary>
        private void ProcessTradeDetailsQueryResponse(RequestState RequestStateObj)
        {
            if (!RequestStateObj.IsSuccessful)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.API, "FX Grid Client API: Request to get pending trade details failed. " + RequestStateObj.ErrorCode);

                return;
            }

            MessageLogger.Instance.LogMessage(MessageLogTypes.API, "FX Grid Client API: Request to get pending trade details complete.\r\n" + RequestStateObj.ResposeText);

            try
            {
                // Parse and publish share one try block, so a malformed body is logged instead of
                // escaping to the caller.
                var pendingTrades = TradeQueryResponseProcessor.Parse(RequestStateObj.ResposeText);

                IDictionary<AsyncMessageTypes, object> m = new Dictionary<AsyncMessageTypes, object>();
                m[AsyncMessageTypes.PendingTrades] = pendingTrades;

                this.asyncMessagePublisher.Publish(m);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.API, "FX Grid Client API: Exception at GridAPIClient.ProcessTradeDetailsQueryResponse. \r\n" + ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        

        /// <summary>
        /// On transport failure PublishTradeHistory is called with null, false and an empty string.
        /// On success the parsed trade list is published under AsyncMessageTypes.TradeHistory. A
        /// parse or publish exception is only logged and does not reach PublishTradeHistory.
        /// </summary>
        private void ProcessTradeHistoryQueryResponse(RequestState RequestStateObj)
        {
            if (!RequestStateObj.IsSuccessful)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.minimal, "FX Grid Client API: Request to get trade history failed. " + RequestStateObj.ErrorCode);

                PublishTradeHistory(null, false, string.Empty);
                return;
            }

            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.minimal, "FX Grid Client API: Request to get trade history completed.\r\n" + RequestStateObj.ResposeText);

            try
            {
                List<Trade> lstTrades = TradeQueryResponseProcessor.Parse(RequestStateObj.ResposeText);

                IDictionary<AsyncMessageTypes, object> m = new Dictionary<AsyncMessageTypes, object>();
                m[AsyncMessageTypes.TradeHistory] = lstTrades;

                this.asyncMessagePublisher.Publish(m);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.API, "FX Grid Client API: Exception at FXGridClientAPI.ProcessTradeHistoryQueryResponsee. \r\n" + ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        

        /// <summary>
        /// On transport failure this clears tradeHistoryQueryInProgress and stops
        /// tradeHistoryQueryTimer before calling PublishTradeHistory, so the timer cannot fire for
        /// a query that has already failed. On HTTP success it only logs the response.
        /// </summary>
        private void ProcessExtendedTradeHistoryQueryResponse(RequestState RequestStateObj)
        {
            if (!RequestStateObj.IsSuccessful)
            {
                this.tradeHistoryQueryInProgress = false;
                // Passing Timeout.Infinite as both due time and period disables a
                // System.Threading.Timer without disposing it, so it can be started again later
                // with Change.
                this.tradeHistoryQueryTimer.Change(Timeout.Infinite, Timeout.Infinite);

                MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.minimal, "FX Grid Client API: Request to get trade history failed. " + RequestStateObj.ErrorCode);

                PublishTradeHistory(null, false, string.Empty);
                return;
            }

            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.minimal, "FX Grid Client API: Request to get trade history completed.\r\n" + RequestStateObj.ResposeText);
        }

        /// <summary>
        /// Successful starts as the transport status and is overwritten by the parsed BaseResponse
        /// when the request got through. For example, HTTP success with a parsed failure yields
        /// false, and an HTTP failure stays false without any parsing.
        /// </summary>
        private void ProcessResumeOrderResponse(RequestState RequestStateObj)
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.minimal, "FX Grid Client API: Resume order response received: \r\n" + RequestStateObj.ResposeText);

            string orderId = string.Empty;
            OrderSuspendResumeRequest oReq = RequestStateObj.AdditionalData as OrderSuspendResumeRequest;
            if (oReq != null)
            {
                orderId = oReq.OrderId;
            }

            bool Successful = RequestStateObj.IsSuccessful;

            try
            {
                if (RequestStateObj.IsSuccessful)
                {

                    BaseResponse br = MessageProcessor.Parse(RequestStateObj.ResposeText);
                    Successful = br.IsSuccessful;
                }

                // The order id and the SuspendResumeAction and FXIView of the stored request are
                // copied into the args; ak receives them only when it is non-null.
                if (this.ak != null)
                {
                    SuspendResumeOrderAckEventArgs e = new SuspendResumeOrderAckEventArgs(orderId, Successful);
                    e.SuspendResumeAction = oReq.SuspendResumeAction;
                    e.FXIView = oReq.FXIView;
                    this.ak(this, e);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.API, "Exception at GridAPIClientBase.ProcessResumeOrderResponse", ex);
            }
        }

        /// <summary>
        /// Mirrors the resume handler: the same status derivation and the same fields copied from
        /// the stored OrderSuspendResumeRequest, but the args go to aj.
        /// </summary>
        private void ProcessSuspendOrderResponse(RequestState RequestStateObj)
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.minimal, "FX Grid Client API: Suspend order response received: " + RequestStateObj.ResposeText);

            string orderId = string.Empty;
            OrderSuspendResumeRequest oReq = RequestStateObj.AdditionalData as OrderSuspendResumeRequest;
            if (oReq != null)
            {
                orderId = oReq.OrderId;
            }

            bool Successful = RequestStateObj.IsSuccessful;

            try
            {
                if (RequestStateObj.IsSuccessful)
                {

                    BaseResponse br = MessageProcessor.Parse(RequestStateObj.ResposeText);
                    Successful = br.IsSuccessful;
                }

                if (this.aj != null)
                {
                    SuspendResumeOrderAckEventArgs e = new SuspendResumeOrderAckEventArgs(orderId, Successful);
                    e.SuspendResumeAction = oReq.SuspendResumeAction;
                    e.FXIView = oReq.FXIView;

                    this.aj(this, e);
                }                
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.API, "Exception at GridAPIClientBase.ProcessSuspendOrderResponse", ex);
            }
        }

        private void ProcessTradeTickSubscriptionResponse(RequestState RequestStateObj)
        {
            // A direct cast, so AdditionalData must be a TradeTickSubscriptionRequest. The same
            // request object is returned in the args in both branches.
            TradeTickSubscriptionRequest tReq = (TradeTickSubscriptionRequest)RequestStateObj.AdditionalData;

            TradeTickSubscriptionResponseEventArgs results = null;
            if (!RequestStateObj.IsSuccessful)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.minimal, "FX Grid Client API: Trade tick subscription failed due to http error. " + RequestStateObj.ErrorCode + " Request Id: " + tReq.RequestId);

                // The last constructor argument is true only on this transport-failure path and
                // false when a response was parsed.
                results = new TradeTickSubscriptionResponseEventArgs(tReq, RequestStateObj.IsSuccessful, RequestStateObj.ErrorCode, true);
            }
            else
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.minimal, "FX Grid Client API: Trade tick subscription complete. Request Id: " + RequestStateObj.ReqId);
                MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.detail, "FX Grid Client API: Trade tick subscription response: " + RequestStateObj.ResposeText + Environment.NewLine);

                TradeTickSubscriptionResponse response = TradeTickSubscriptionResponseProcessor.Parse(RequestStateObj.ResposeText);

                if (response.IsSuccessful)
                {
                    // The SubscriptionId assigned by the service is written back onto the request
                    // object only when the parsed response succeeds, so m sees it on that request.
                    tReq.SubscriptionId = response.SubscriptionId;
                }

                results = new TradeTickSubscriptionResponseEventArgs(tReq, response.IsSuccessful, response.ErrorCode, false);
                // Called for every HTTP-successful response, even when the parsed response reports
                // failure.
                StartSecondaryPoller();
            }

            if (this.m != null)
            {
                this.m(this, results);
            }
        }

        /// <summary>
        /// Mirrors the subscription handler, but it does not touch tReq.SubscriptionId and does not
        /// call StartSecondaryPoller; the args go to n.
        /// </summary>
        private void ProcessTradeTickSubscriptionCancellationResponse(RequestState RequestStateObj)
        {
            TradeTickSubscriptionRequest tReq = (TradeTickSubscriptionRequest)RequestStateObj.AdditionalData;

            TradeTickSubscriptionResponseEventArgs results = null;
            if (!RequestStateObj.IsSuccessful)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.minimal, "FX Grid Client API: Trade tick subscription cancellation failed due to http error. " + RequestStateObj.ErrorCode + " Subscription Id: " + tReq.SubscriptionId);

                results = new TradeTickSubscriptionResponseEventArgs(tReq, RequestStateObj.IsSuccessful, RequestStateObj.ErrorCode, true);
            }
            else
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.minimal, "FX Grid Client API: Trade tick subscription cancellation complete. Request Id: " + RequestStateObj.ReqId);
                MessageLogger.Instance.LogMessage(MessageLogTypes.API, LogLevels.detail, "FX Grid Client API: Trade tick subscription cancellation response: " + Environment.NewLine + RequestStateObj.ResposeText + Environment.NewLine);

                TradeTickSubscriptionResponse response = TradeTickSubscriptionResponseProcessor.Parse(RequestStateObj.ResposeText);

                // Parsed status and error code are passed straight through, with the last flag
                // false to mark that a response body was processed.
                results = new TradeTickSubscriptionResponseEventArgs(tReq, response.IsSuccessful, response.ErrorCode, false);
            }

            if (this.n != null)
            {
                this.n(this, results);
            }
        }
    }
}
