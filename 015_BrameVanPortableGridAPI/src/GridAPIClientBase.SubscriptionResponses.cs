/*
 * Turns completed HTTP request states for subscription, RFS, risk warehouse, file upload and
 * account calls into typed results and passes them on. Each processor receives a RequestState
 * whose AdditionalData carries the request that was sent. It checks IsSuccessful to tell an HTTP
 * failure from a delivered reply, logs the outcome, and parses ResposeText with a matching
 * processor or constructor. Most processors then invoke a delegate, only when it is non-null, with
 * this client and event args built from the result. The account details processors return their
 * result instead, and only the FX benchmark processor ends by calling StartSecondaryPoller. The
 * file also exposes SessionValid and event accessors that add and remove handlers on their backing
 * members.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Newtonsoft.Json;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Base class defining the FX Grid Client API.
    /// </summary>
    public abstract partial class GridAPIClientBase : IGridAPIClient
    {
        #region Member functions

        #region Parser methods for responses

        #region FX Benchmark subscription response processor

        /// <summary>
        /// This method is the callback function after the FX benchmark subscription request is dispatched.
        /// </summary>
        /// <param name="RequestStateObj">The request state object that contains both the request object and the response object</param>
        private void ProcessFXBenchmarkPriceSubscriptionResponse(RequestState RequestStateObj)
        {
            // Starts as an empty list so the HTTP-failure branch can append to it; the success
            // branch replaces it with the list the parser returns.
            List<FXBenchmarkPriceSubscriptionResponse> FXBenchmarkPriceSubscriptionResponseList = new List<FXBenchmarkPriceSubscriptionResponse>();
            try
            {
                // Logs the request body and the reply text before any success check, so both
                // outcomes are recorded together with the data that was sent.
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.INFORMATION, "FX Grid Client API: FX Benchmark subscription complete." + Environment.NewLine
                    + "Request sent: " + RequestStateObj.PostData + Environment.NewLine
                    + "Response received: " + RequestStateObj.ResposeText);

                // The as cast yields null when AdditionalData holds any other type. On the
                // HTTP-failure path a null collection makes the foreach throw; the catch below
                // logs it, and p is not invoked.
                FXBenchmarkPriceSubscriptionRequestCollection FXBenchmarkPriceSubscriptionRequestCollectionObj = RequestStateObj.AdditionalData as FXBenchmarkPriceSubscriptionRequestCollection;

                if (!RequestStateObj.IsSuccessful)
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: FX benchmark subscription failed due to http error. " + RequestStateObj.ErrorCode);
                    // With no reply to parse, one response is built for each original request from
                    // its RequestId. For example, a collection of three requests yields three
                    // responses, each constructed with true as its second argument.
                    foreach (FXBenchmarkPriceSubscriptionRequest FXBenchmarkPriceSubscriptionRequestObj in FXBenchmarkPriceSubscriptionRequestCollectionObj)
                    {
                        FXBenchmarkPriceSubscriptionResponse FXBenchmarkPriceSubscriptionResponseObj = new FXBenchmarkPriceSubscriptionResponse(FXBenchmarkPriceSubscriptionRequestObj.RequestId, true);
                        FXBenchmarkPriceSubscriptionResponseList.Add(FXBenchmarkPriceSubscriptionResponseObj);
                    }
                }
                else
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: FX Benchmark subscription complete. Response received: " + RequestStateObj.ResposeText);
                    // The parser receives both the request collection and the reply text, and its
                    // result replaces the empty list built above.
                    FXBenchmarkPriceSubscriptionResponseList = FXBenchmarkPriceSubscriptionResponseProcessor.Parse(FXBenchmarkPriceSubscriptionRequestCollectionObj, RequestStateObj.ResposeText);
                }
                
                // Subscribers are called inside the try block. An exception thrown by a handler is
                // therefore caught and logged here, and the poller in the finally block still
                // starts.
                if (p != null)
                {
                    // The args carry the HTTP outcome and error code alongside the list. On an
                    // HTTP failure, handlers get IsSuccessful false plus the per-request responses
                    // built in the loop.
                    FXBenchmarkPriceSubscriptionEventArgs FXBenchmarkPriceSubscriptionEventArgsObj = new FXBenchmarkPriceSubscriptionEventArgs(RequestStateObj.IsSuccessful, RequestStateObj.ErrorCode, FXBenchmarkPriceSubscriptionResponseList);
                    p(this, FXBenchmarkPriceSubscriptionEventArgsObj);
                }
            }
            catch (Exception ex1)
            {
                // The exception is logged and not rethrown, so nothing propagates out of this
                // callback.
                MessageLogger.Instance.LogException(MessageLogTypes.GRID_API_CLIENT, "FX Grid Client API: Exception at FXGridClientAPI.ProcessFXBenchmarkPriceSubscriptionResponse.", ex1);
            }
            finally
            {
                // Runs on every exit path: HTTP failure, parsed reply or exception. When the try
                // body completes, it runs only after p has been called.
                this.StartSecondaryPoller();
            }
        }
        #endregion FX Benchmark subscription response processor

        #region Order aggregated fill subscription response processor
        /// <summary>
        /// This method is the callback function after the order aggregated filled subscription request is dispatched.
        /// </summary>
        /// <param name="RequestStateObj">The request state object that contains both the request object and the response object</param>
        private void ProcessAggregatedOrderFillSubscriptionResponse(RequestState RequestStateObj)
        {
            // Only logs the outcome. No reply is parsed and no delegate is invoked, so this
            // subscription's result is visible only in the log.
            if (!RequestStateObj.IsSuccessful)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: Subscription for order aggregated fill notification failed due to http error. " + RequestStateObj.ErrorCode);
            }
            else
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: Subscription for order aggregated fill notification complete. Response received: "
                    + Environment.NewLine
                    + RequestStateObj.ResposeText);
            }
        }
        #endregion Order aggregated fill subscription response processor

        #region Position report subscription response processor

        /// <summary>
        /// Handles the reply to a position subscription. IsSuccessful ends true only when the HTTP
        /// call succeeded and the parsed reply reports success, and r receives the original request
        /// plus the ack id and error code.
        /// </summary>
        private void ProcessPositionSubscriptionResponse(RequestState RequestStateObj)
        {
            // These defaults mean an HTTP failure reaches r as unsuccessful, with empty AckId and
            // ErrorCode.
            bool IsSuccessful = false;
            string AckId = string.Empty;
            string ErrorCode = string.Empty;

            // Null when AdditionalData holds another type. It is passed into the event args
            // unchanged, and the log line below falls back to an empty request id.
            PositionSubscriptionRequest PositionSubscriptionRequestObj = RequestStateObj.AdditionalData as PositionSubscriptionRequest;
            if (!RequestStateObj.IsSuccessful)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: Position subscription failed due to http error. " + RequestStateObj.ErrorCode);
            }
            else
            {
                string RequestId = string.Empty;
                if (PositionSubscriptionRequestObj != null)
                {
                    RequestId = PositionSubscriptionRequestObj.RequestId;
                }
                
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: Position subscription complete.");
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: Position subscription response for " + RequestId + Environment.NewLine + RequestStateObj.ResposeText + Environment.NewLine);

                PositionSubscriptionResponse PositionSubscriptionResponseObj = PositionSubscriptionResponseProcessor.Parse(RequestStateObj.ResposeText);
                // AckId and ErrorCode are copied only when the parsed reply reports success. A
                // parsed failure therefore reaches r with empty strings rather than the reply's
                // error code.
                if (PositionSubscriptionResponseObj.IsSuccessful)
                {
                    IsSuccessful = true;
                    AckId = PositionSubscriptionResponseObj.AckId;
                    ErrorCode = PositionSubscriptionResponseObj.ErrorCode;
                }
            }

            if (r != null)
            {
                PositionSubscriptionResponseEventArgs PositionSubscriptionResponseEventArgsObj = new PositionSubscriptionResponseEventArgs(PositionSubscriptionRequestObj, IsSuccessful, AckId, ErrorCode);
                r(this, PositionSubscriptionResponseEventArgsObj);
            }
        }

        /// <summary>
        /// This method is the callback function after the position subscription cancellation request is dispatched.
        /// </summary>
        /// <param name="RequestStateObj">The request state object that contains both the request object and the response object</param>
        private void ProcessPositionSubscriptionCancellationResponse(RequestState RequestStateObj)
        {
            // Same defaults as the subscription processor: an HTTP failure is reported as
            // unsuccessful with an empty error code.
            bool IsSuccessful = false;
            string AckId = string.Empty;
            string ErrorCode = string.Empty;

            PositionSubscriptionRequest PositionSubscriptionRequestObj = RequestStateObj.AdditionalData as PositionSubscriptionRequest;
            // Here the ack id comes from the request being cancelled, not from the reply. It is
            // therefore reported even when the HTTP call fails.
            if (PositionSubscriptionRequestObj != null)
            {
                AckId = PositionSubscriptionRequestObj.AckId;
            }

            if (!RequestStateObj.IsSuccessful)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: Position subscription cancellation failed due to http error. " + RequestStateObj.ErrorCode);
            }
            else
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: Position subscription cancellation complete.");
                string RequestId = string.Empty;
                if (PositionSubscriptionRequestObj != null)
                {
                    RequestId = PositionSubscriptionRequestObj.RequestId;
                }
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: Position subscription cancellation response for " + RequestId + "(Ack Id: " + AckId + ")" + Environment.NewLine + RequestStateObj.ResposeText + Environment.NewLine);

                // Parsed with the general MessageProcessor; only IsSuccessful and ErrorCode are
                // read from the result.
                BaseResponse CancelPositionSubscriptionResponseObj = MessageProcessor.Parse(RequestStateObj.ResposeText);
                if (CancelPositionSubscriptionResponseObj.IsSuccessful)
                {
                    IsSuccessful = true;
                    MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: Position subscription cancellation successful.");
                }
                else
                {
                    // ErrorCode is filled only when the reply reports failure, the opposite of the
                    // subscription processor, which copies it only on success.
                    ErrorCode = CancelPositionSubscriptionResponseObj.ErrorCode;
                    MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: Position subscription cancellation failed. " + CancelPositionSubscriptionResponseObj.ErrorCode);
                }
            }

            if (s != null)
            {
                // Uses the same args shape as the subscription reply, but AckId here is the one
                // taken from the request.
                PositionSubscriptionResponseEventArgs PositionSubscriptionResponseEventArgsObj = new PositionSubscriptionResponseEventArgs(PositionSubscriptionRequestObj, IsSuccessful, AckId, ErrorCode);
                s(this, PositionSubscriptionResponseEventArgsObj);
            }
        }
        #endregion Position report subscription response processor

        #region RFS Price Request Ack processor

        /// <summary>
        /// Turns the acknowledgement of an RFS price request into an RFSResponse. The response is
        /// tagged with the client reference id from the request and passed to an.
        /// </summary>
        private void ProcessRFSPriceRequestAcknowledgementResponse(RequestState RequestStateObj)
        {
            // On HTTP failure this default object is what gets passed on, so handlers never
            // receive null.
            RFSResponse RFSResponseObj = new RFSResponse();

            RFSPriceRequest RFSPriceRequestObj = RequestStateObj.AdditionalData as RFSPriceRequest;
            string ReferenceId = string.Empty;
            // When AdditionalData is not an RFSPriceRequest, ReferenceId stays an empty string,
            // and that empty value is what gets logged and stamped on the response.
            if (RFSPriceRequestObj != null)
            {
                ReferenceId = RFSPriceRequestObj.ClientReferenceId;
            }

            if (!RequestStateObj.IsSuccessful)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: RFS price request failed due to http error. Request Id: " + ReferenceId + " Error: " + RequestStateObj.ErrorCode);
            }
            else
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: RFS price request complete.");
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: RFS price request ack response for " + ReferenceId + Environment.NewLine + RequestStateObj.ResposeText + Environment.NewLine);

                // Parse returns a new object that replaces the default one. Any field set on the
                // default object before this line would be lost.
                RFSResponseObj = RFSResponseMessageProcessor.Parse(RequestStateObj.ResposeText);
            }

            // Assigned after parsing so the id survives the replacement above. Both outcomes
            // therefore carry the client reference id sent with the request.
            RFSResponseObj.ClientReferenceId = ReferenceId;
            if (an != null)
            {
                RFSResponseEventArgs RFSResponseEventArgsObj = new RFSResponseEventArgs(RFSResponseObj);
                an(this, RFSResponseEventArgsObj);
            }
        }

        #endregion RFS Price Request Ack processor

        #region RFS Trade Request Ack processor

        /// <summary>
        /// Same flow as the price acknowledgement processor, for an RFSTradeRequest, reporting
        /// through ao instead of an.
        /// </summary>
        private void ProcessRFSTradeRequestAcknowledgementResponse(RequestState RequestStateObj)
        {
            RFSResponse RFSResponseObj = new RFSResponse();

            RFSTradeRequest RFSTradeRequestObj = RequestStateObj.AdditionalData as RFSTradeRequest;
            string ReferenceId = string.Empty;
            if (RFSTradeRequestObj != null)
            {
                ReferenceId = RFSTradeRequestObj.ClientReferenceId;
            }

            if (!RequestStateObj.IsSuccessful)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: RFS trade request failed due to http error. Request Id: " + ReferenceId + " Error: " + RequestStateObj.ErrorCode);
            }
            else
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: RFS trade request complete.");
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: RFS trade request ack response for " + ReferenceId + Environment.NewLine + RequestStateObj.ResposeText + Environment.NewLine);

                RFSResponseObj = RFSResponseMessageProcessor.Parse(RequestStateObj.ResposeText);
            }

            // Assigned after parsing for the same reason as in the price acknowledgement
            // processor: Parse returns a fresh object.
            RFSResponseObj.ClientReferenceId = ReferenceId;
            if (ao != null)
            {
                RFSResponseEventArgs RFSResponseEventArgsObj = new RFSResponseEventArgs(RFSResponseObj);
                ao(this, RFSResponseEventArgsObj);
            }
        }

        #endregion RFS Trade Request Ack processor

        #region RFS Price Cancellation Request processor

        /// <summary>
        /// Handles the reply to an RFS price cancellation. Here AdditionalData holds the request id
        /// string itself rather than a request object.
        /// </summary>
        private void ProcessRFSPriceCancellationResponse(RequestState RequestStateObj)
        {
            RFSResponse RFSResponseObj = new RFSResponse();
            
            // The as cast yields null for non-string data, and that null is copied into RequestId
            // on both paths.
            string RequestId = RequestStateObj.AdditionalData as string;
            if (!RequestStateObj.IsSuccessful)
            {
                // With no reply to parse, the event time comes from ServerUTC so the failure
                // response is still time-stamped.
                RFSResponseObj.EventTime = ServerUTC.GetCurrentTime();
                RFSResponseObj.RequestId = RequestId;
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: RFS price cancellation request failed due to http error. Request Id: " + RequestId + " Error: " + RequestStateObj.ErrorCode);
            }
            else
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: RFS price cancellation request complete." + Environment.NewLine + RequestStateObj.ResposeText);
                RFSResponseObj = RFSResponseMessageProcessor.Parse(RequestStateObj.ResposeText);
                // Overwrites any request id the parsed reply carried with the one this client
                // sent, matching what the failure path sets.
                RFSResponseObj.RequestId = RequestId;
                if (RFSResponseObj.IsSuccessful)
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: RFS price cancellation request is successful for request Id " + RequestId);
                }
                else
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: RFS price cancellation request failed for request Id " + RequestId + " Error: " + RFSResponseObj.ErrorCode);
                }
            }

            if (ap != null)
            {
                RFSResponseEventArgs RFSResponseEventArgsObj = new RFSResponseEventArgs(RFSResponseObj);
                ap(this, RFSResponseEventArgsObj);
            }
        }

        #endregion RFS Price Cancellation Request processor

        #region RFS Nothing Done Request processor

        /// <summary>
        /// Follows the cancellation processor's pattern, but takes the request id from the
        /// ReferenceId of an RFSNothingDoneRequest. The result also goes to ap, so handlers on ap
        /// receive both cancellation and nothing-done results.
        /// </summary>
        private void ProcessRFSNothingDoneResponse(RequestState RequestStateObj)
        {
            RFSResponse RFSResponseObj = new RFSResponse();

            RFSNothingDoneRequest RFSNothingDoneRequestObj = RequestStateObj.AdditionalData as RFSNothingDoneRequest;

            // Read without a null check, so AdditionalData must be an RFSNothingDoneRequest.
            // Otherwise a NullReferenceException leaves this method and ap is not invoked.
            string RequestId = RFSNothingDoneRequestObj.ReferenceId;

            if (!RequestStateObj.IsSuccessful)
            {
                RFSResponseObj.EventTime = ServerUTC.GetCurrentTime();
                RFSResponseObj.RequestId = RequestId;
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: RFS nothing done request failed due to http error. Request Id: " + RequestId + " Error: " + RequestStateObj.ErrorCode);
            }
            else
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: RFS nothing done request complete." + Environment.NewLine + RequestStateObj.ResposeText);
                // As in the cancellation processor, the parsed object replaces the default one, so
                // RequestId is set again on the next line.
                RFSResponseObj = RFSResponseMessageProcessor.Parse(RequestStateObj.ResposeText);
                RFSResponseObj.RequestId = RequestId;
                if (RFSResponseObj.IsSuccessful)
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: RFS nothing done request is successful for request Id " + RequestId);
                }
                else
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: RFS nothing done request failed for request Id " + RequestId + " Error: " + RFSResponseObj.ErrorCode);
                }
            }

            if (ap != null)
            {
                RFSResponseEventArgs RFSResponseEventArgsObj = new RFSResponseEventArgs(RFSResponseObj);
                ap(this, RFSResponseEventArgsObj);
            }
        }

        #endregion RFS Nothing Done Request processor

        #region Swap points subscription response processor

        /// <summary>
        /// This method is the callback function after the swap points subscription request is dispatched.
        /// </summary>
        /// <param name="RequestStateObj">The request state object that contains both the request object and the response object</param>
        private void ProcessSwapPointsSubscriptionResponse(RequestState RequestStateObj)
        {
            SwapPointsSubscriptionRequest SwapPointsSubRequestObj = RequestStateObj.AdditionalData as SwapPointsSubscriptionRequest;
            // Stays null on HTTP failure, so handlers then see a null response together with
            // IsErrorResponse true.
            BaseResponse SwapPointsSubscriptionResponseObj = null;
            bool IsErrorResponse = false;
            if (!RequestStateObj.IsSuccessful)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: Swap points subscription failed due to http error. " + RequestStateObj.ErrorCode);
                // IsErrorResponse is set only for an HTTP failure. A parsed reply that reports
                // failure still arrives with IsErrorResponse false, so handlers must check the
                // parsed object.
                IsErrorResponse = true;
            }
            else
            {
                string RequestId = string.Empty;
                if (SwapPointsSubRequestObj != null)
                {
                    RequestId = SwapPointsSubRequestObj.RequestId;
                }
                
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: Swap points subscription complete.");
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: Swap points subscription response for " + RequestId + Environment.NewLine + RequestStateObj.ResposeText + Environment.NewLine);

                // The reply is stripped of surrounding array brackets before parsing. TrimStart
                // and TrimEnd remove every leading '[' and trailing ']', so [{"A":1}] becomes
                // {"A":1}; text without brackets is unchanged.
                string readText = RequestStateObj.ResposeText;
                readText = readText.TrimStart('[');
                readText = readText.TrimEnd(']');

                SwapPointsSubscriptionResponseObj = MessageProcessor.Parse(readText);
            }

            if (z != null)
            {
                // The original request travels with the parsed reply, so handlers receive both in
                // one args object.
                SwapPointsSubscriptionResponseEventArgs SwapPointsSubscriptionResponseEventArgsObj = new SwapPointsSubscriptionResponseEventArgs(SwapPointsSubRequestObj, SwapPointsSubscriptionResponseObj, IsErrorResponse);
                z(this, SwapPointsSubscriptionResponseEventArgsObj);
            }
        }

        #endregion Swap points subscription response processor

        /// <summary>
        /// Builds RiskWarehouseSettings from the query reply and reports success only when its
        /// RiskPolicies ended up non-null. On HTTP failure, ay receives false and a null settings
        /// object.
        /// </summary>
        private void ProcessRiskWarehouseSettingsQueryResponse(RequestState RequestStateObj)
        {
            bool IsSuccessful = false;
            RiskWarehouseSettings RiskWarehouseSettingsObj = null;
            if (!RequestStateObj.IsSuccessful)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: Risk warehouse settings data query failed. " + RequestStateObj.ErrorCode);
            }
            else
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: Risk warehouse settings data query complete." + Environment.NewLine + RequestStateObj.ResposeText);
                RiskWarehouseSettingsObj = new RiskWarehouseSettings(RequestStateObj.ResposeText);
                // A reply that parses but leaves RiskPolicies null is reported as a failure, yet
                // the constructed object is still handed to ay.
                if (RiskWarehouseSettingsObj.RiskPolicies != null)
                {
                    IsSuccessful = true;
                }
            }

            if (ay != null)
            {
                RiskWarehouseSettingsEventArgs RiskWarehouseSettingsEventArgsObj = new RiskWarehouseSettingsEventArgs(IsSuccessful, RiskWarehouseSettingsObj);
                ay(this, RiskWarehouseSettingsEventArgsObj);
            }
        }

        /// <summary>
        /// Builds a CcyPairRiskRulesCollection from the reply. On HTTP failure, az receives false
        /// and a null collection.
        /// </summary>
        private void ProcessCcyPairRiskPolicyRulesQueryResponse(RequestState RequestStateObj)
        {
            bool IsSuccessful = false;
            CcyPairRiskRulesCollection CcyPairRiskRulesCollectionObj = null;
            if (!RequestStateObj.IsSuccessful)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: Risk policy rules query failed. " + RequestStateObj.ErrorCode);
            }
            else
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: Risk policy rules query complete." + Environment.NewLine + RequestStateObj.ResposeText);
                CcyPairRiskRulesCollectionObj = new CcyPairRiskRulesCollection(RequestStateObj.ResposeText);
                // An empty collection counts as failure. A reply with zero rules reaches az with
                // IsSuccessful false but with the empty collection still attached.
                if (CcyPairRiskRulesCollectionObj.Count != 0)
                {
                    IsSuccessful = true;
                }
            }

            if (az != null)
            {
                RiskPolicyRulesEventArgs RiskPolicyRulesEventArgsObj = new RiskPolicyRulesEventArgs(IsSuccessful, CcyPairRiskRulesCollectionObj);
                az(this, RiskPolicyRulesEventArgsObj);
            }
        }

        /// <summary>
        /// Builds RiskWarehouseAggregateData from the reply. Success is judged only by whether its
        /// RiskWarehouseSnapshotCollection is non-null.
        /// </summary>
        private void ProcessRiskWarehouseSnapshotQueryResponse(RequestState RequestStateObj)
        {
            bool IsSuccessful = false;
            RiskWarehouseAggregateData RiskWarehouseAggregateDataObj = null;
            if (!RequestStateObj.IsSuccessful)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: Risk warehouse snapshot & summary query failed. " + RequestStateObj.ErrorCode);
            }
            else
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: Risk warehouse snapshot & summary data received." + Environment.NewLine + RequestStateObj.ResposeText);
                RiskWarehouseAggregateDataObj = new RiskWarehouseAggregateData(RequestStateObj.ResposeText);
                if (RiskWarehouseAggregateDataObj.RiskWarehouseSnapshotCollection != null)
                {
                    IsSuccessful = true;
                }
            }

            if (ba != null)
            {
                RiskWarehouseDataUpdatesEventArgs RiskWarehouseDataUpdatesEventArgsObj = new RiskWarehouseDataUpdatesEventArgs(IsSuccessful, RiskWarehouseAggregateDataObj);
                ba(this, RiskWarehouseDataUpdatesEventArgsObj);
            }
        }

        /// <summary>
        /// Handles the reply to a risk mode update. On HTTP failure, bb receives false and a null
        /// response object.
        /// </summary>
        private void ProcessRiskWarehouseRiskModeUpdateQuery(RequestState RequestStateObj)
        {
            bool IsSucessful = false;
            RiskWarehouseRiskModeUpdateResponse RiskWarehouseRiskModeResponseObj = null;
            if (!RequestStateObj.IsSuccessful)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: Update risk warehouse policy risk mode query failed. " + RequestStateObj.ErrorCode);
            }
            else
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: Update risk warehouse policy risk mode query response. " + Environment.NewLine + RequestStateObj.ResposeText);
                RiskWarehouseRiskModeResponseObj = new RiskWarehouseRiskModeUpdateResponse(RequestStateObj.ResposeText);
                // Success is taken directly from the parsed response's own flag, unlike the
                // neighbouring queries, which infer it from non-null or non-empty data.
                IsSucessful = RiskWarehouseRiskModeResponseObj.IsSucessful;
            }

            // Raise the event
            if (bb != null)
            {
                RiskWarehouseRiskModeUpdateEventArgs RiskWarehouseRiskModeUpdateEventArgsObj = new RiskWarehouseRiskModeUpdateEventArgs(IsSucessful, RiskWarehouseRiskModeResponseObj);
                bb(this, RiskWarehouseRiskModeUpdateEventArgsObj);
            }
        }

        /// <summary>
        /// This method is the callback function after the file upload request is dispatched.
        /// </summary>
        /// <param name="RequestStateObj">The request state object that contains both the request object and the response object</param>
        private void ProcessFileUploadResponse(RequestState RequestStateObj)
        {
            // Neither the HTTP outcome nor the reply text is examined; the only action is
            // signalling the event object carried by the request.
            try
            {
                FileUploadRequest FileUploadRequestObj = RequestStateObj.AdditionalData as FileUploadRequest;
                // If AdditionalData is not a FileUploadRequest, dereferencing null throws. The
                // catch logs it, and Set is not called.
                if (FileUploadRequestObj.AutoResetEventObj != null)
                {
                    // Called on both HTTP success and HTTP failure, since IsSuccessful is never
                    // checked.
                    FileUploadRequestObj.AutoResetEventObj.Set();
                }
            }
            catch (Exception ex1)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.GRID_API_CLIENT, "FX Grid Client API: Exception at FXGridClientAPI.ProcessFileUploadResponse.", ex1);
            }
        }

        /// <summary>
        /// This method is the callback function after the account details subscription request is dispatched.
        /// </summary>
        /// <param name="RequestStateObj">The request state object that contains both the request object and the response object</param>
        private AccountDetailsSubscriptionResponse ProcessAccountDetailsSubscriptionResponse(RequestState RequestStateObj)
        {
            AccountDetailsSubscriptionResponse AccountDetailsSubscriptionResponseObj = null;

            // Logged before the success check, so the raw reply appears in the log for both
            // outcomes.
            MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: Account details subscription response received. " + RequestStateObj.ResposeText);

            if (!RequestStateObj.IsSuccessful)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: Account details subscription failed due to http error. " + RequestStateObj.ErrorCode);
                // On HTTP failure the second constructor argument is the raw response text,
                // whereas the success path passes the parsed ErrorCode in that position.
                AccountDetailsSubscriptionResponseObj = new AccountDetailsSubscriptionResponse(RequestStateObj.IsSuccessful, RequestStateObj.ResposeText);
            }
            else
            {
                BaseResponse SubscriptionResObj = MessageProcessor.Parse(RequestStateObj.ResposeText);
                // Here the success flag comes from the parsed reply, so a delivered reply that
                // reports failure yields an unsuccessful result.
                AccountDetailsSubscriptionResponseObj = new AccountDetailsSubscriptionResponse(SubscriptionResObj.IsSuccessful, SubscriptionResObj.ErrorCode);
            }

            // Returned to the caller rather than passed to a delegate, so the caller decides what
            // to do with the result.
            return AccountDetailsSubscriptionResponseObj;
        }

        /// <summary>
        /// This method is the callback function after the account details subscription cancellation request is dispatched.
        /// </summary>
        /// <param name="RequestStateObj">The request state object that contains both the request object and the response object</param>
        private AccountDetailsSubscriptionResponse ProcessAccountDetailsUnSubscriptionResponse(RequestState RequestStateObj)
        {
            // Same flow as the subscription processor above; only the log text differs.
            AccountDetailsSubscriptionResponse AccountDetailsSubscriptionResponseObj = null;

            MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: Account details subscription cancellation response received. " + RequestStateObj.ResposeText);

            if (!RequestStateObj.IsSuccessful)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.GRID_API_CLIENT, LogLevels.ERROR, "FX Grid Client API: Account details subscription cancellation failed due to http error. " + RequestStateObj.ErrorCode);
                // As with the subscription, the failure path passes the raw response text where
                // the success path passes the parsed ErrorCode.
                AccountDetailsSubscriptionResponseObj = new AccountDetailsSubscriptionResponse(RequestStateObj.IsSuccessful, RequestStateObj.ResposeText);
            }
            else
            {
                BaseResponse SubscriptionResObj = MessageProcessor.Parse(RequestStateObj.ResposeText);
                AccountDetailsSubscriptionResponseObj = new AccountDetailsSubscriptionResponse(SubscriptionResObj.IsSuccessful, SubscriptionResObj.ErrorCode);
            }

            return AccountDetailsSubscriptionResponseObj;
        }
        
        #endregion Parser methods for responses

        #endregion Member functions

        #region Public attributes

        /// <summary>
        /// Gets a value indicating whether the session is valid or not.
        /// Check this property before you send a subscription request.
        /// </summary>
        /// <remarks>If the session is still being setup, this property returns false</remarks>
        public bool SessionValid
        {
            get { return sessionValid; }
        }

        #endregion Public attributes

        #region Public events

        /// <summary>
        /// add combines the handler into i with += and remove takes it out with -=. Removing a
        /// handler that was never added leaves i unchanged, and removing the last one sets i to
        /// null.
        /// </summary>
        public event CcyPairSupportDataEventHandler CcyPairSupportDataReceived
        {
            add { i += value; }
            remove { i -= value; }
        }

        /// <summary>
        /// Both market book response events share one handler type but use separate stores, j and
        /// k. A handler added to one is not called through the other.
        /// </summary>
        public event MarketBookSubscriptionResponseEventHandler MarketBookSubscriptionResponseReceived
        {
            add { j += value; }
            remove { j -= value; }
        }

        /// <summary>
        /// Stored in k, apart from the subscription-response handlers kept in j.
        /// </summary>
        public event MarketBookSubscriptionResponseEventHandler MarketBookUnSubscriptionResponseReceived
        {
            add { k += value; }
            remove { k -= value; }
        }

        /// <summary>
        /// Handlers are combined into and removed from l with the usual delegate operators.
        /// </summary>
        public event MarketBookUpdateEventHandler MarketBookUpdateReceived
        {
            add { l += value; }
            remove { l -= value; }
        }

        /// <summary>
        /// Handlers are combined into and removed from m in the same way as the accessors above.
        /// </summary>
        public event TradeTickSubscriptionResponseEventHandler TradeTickSubscriptionResponseReceived
        {
            add { m += value; }
            remove { m -= value; }
        }

        #endregion Public events
    }
}
