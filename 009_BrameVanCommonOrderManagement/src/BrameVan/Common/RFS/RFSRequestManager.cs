/*
 * Keeps a process-wide list of RFS requests and moves each one through its states as callers and
 * GridAPIClient events act on it. Outgoing price, cancellation and trade requests are stored or
 * marked here first and then sent through GridAPIClient, and a price request goes out on its own
 * thread. The acknowledgement, state and trade handlers find the stored request by
 * ClientReferenceId or by the ReferenceId set on a successful price acknowledgement. They update
 * its state under its LockObj, keep RFSRequestDetails in step, and raise RFSRequestUpdated with a
 * cloned snapshot. InitializePostLogin attaches the handlers and ReleaseResources detaches them
 * and empties the list.
 */
using BrameVan.Common.GridAPI;
using BrameVan.Common.OrderManagement;
using BrameVan.Common.RefData;
using BrameVan.Common.Data;
using GlobalData = BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace BrameVan.Common.RFS
{
    /// <summary>
    /// One shared instance, reached through Instance, owns every tracked request and the trade
    /// acknowledgement manager, so all windows see the same request states.
    /// </summary>
    public class RFSRequestManager
    {
        /// <summary>
        /// Guards only the creation of the singleton in Instance.
        /// </summary>
        private static object SyncRoot = new object();
        /// <summary>
        /// Created lazily on the first read of Instance.
        /// </summary>
        private static RFSRequestManager rfsRequestManager;
        /// <summary>
        /// Access to the list is locked on the list itself. Each request's LockObj guards changes
        /// to that request's state.
        /// </summary>
        private List<RFSRequest> rfsRequests = new List<RFSRequest>();
        /// <summary>
        /// Counter behind CreateRFSClientReferenceId. It is never reset, so its digits keep client
        /// reference ids distinct within one process even when two requests fall in the same
        /// millisecond.
        /// </summary>
        private long sequenceId;
        /// <summary>
        /// Receives the TradeId of each accepted near-leg trade from
        /// OnRFSTradeNotificationReceived. It is initialised with the manager after login and
        /// cleared in ReleaseResources.
        /// </summary>
        private TradeAcknowledgementManager tradeAcknowledgementManager;
        /// <summary>
        /// Raised by NotifyRFSRequestUpdate with a clone of the request, so handlers read a
        /// snapshot and never the live object that the GridAPI handlers keep changing.
        /// </summary>
        public event EventHandler<RFSRequestUpdateEventArgs> RFSRequestUpdated;
        /// <summary>
        /// Raised once for each trade notification batch, after all of its trades are applied to
        /// their requests and before any of them is acknowledged.
        /// </summary>
        public event EventHandler<TradesProcessedEventArgs> TradesProcessed;
        
        #region Singleton Instance
        /// <summary>
        /// Private so that Instance is the only way to get the manager.
        /// </summary>
        private RFSRequestManager()
        {
            tradeAcknowledgementManager = new TradeAcknowledgementManager();
        }

        /// <summary>
        /// Double-checked creation: the outer null test skips the lock once the instance exists,
        /// and the inner test stops two threads that both passed the outer test from creating two
        /// managers.
        /// </summary>
        public static RFSRequestManager Instance
        {
            get
            {
                if (rfsRequestManager == null)
                {
                    lock (SyncRoot)
                    {
                        if (rfsRequestManager == null)
                        {
                            rfsRequestManager = new RFSRequestManager();
                        }
                    }
                }
                return rfsRequestManager;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Call after each login, before requests are sent, so that acknowledgements and trades
        /// reach this manager.
        /// </summary>
        public void InitializePostLogin()
        {
            // Each handler is removed before it is added again, so calling this on every login
            // leaves exactly one subscription per event. Any exception from the removals is
            // swallowed, and the finally block still attaches all five handlers.
            try
            {
                GridAPIClient.Instance.RFSPriceRequestAcknowledged -= OnRFSPriceRequestAcknowledged;
                GridAPIClient.Instance.RFSRequestStateUpdated -= OnRFSRequestStateUpdated;
                GridAPIClient.Instance.RFSPriceCancellationAcknowledged -= OnRFSPriceCancellationAcknowledged;
                GridAPIClient.Instance.RFSTradeRequestAcknowledged -= OnRFSTradeRequestAcknowledged;
                GridAPIClient.Instance.RFSTradeNotificationReceived -= OnRFSTradeNotificationReceived;
            }
            catch (Exception)
            {
            }
            finally
            {
                GridAPIClient.Instance.RFSPriceRequestAcknowledged += OnRFSPriceRequestAcknowledged;
                GridAPIClient.Instance.RFSTradeRequestAcknowledged += OnRFSTradeRequestAcknowledged;
                GridAPIClient.Instance.RFSTradeNotificationReceived += OnRFSTradeNotificationReceived;
                GridAPIClient.Instance.RFSRequestStateUpdated += OnRFSRequestStateUpdated;
                GridAPIClient.Instance.RFSPriceCancellationAcknowledged += OnRFSPriceCancellationAcknowledged;
            }
            // Runs after the subscriptions, so trades that arrive from now on can be acknowledged
            // through a manager that is ready.
            tradeAcknowledgementManager.InitializePostLogin();
        }

        /// <summary>
        /// Reverses InitializePostLogin and drops every tracked request. Unlike ClearAll, it does
        /// not remove the RFSRequestDetails entries.
        /// </summary>
        public void ReleaseResources()
        {
            if (GridAPIClient.Instance != null)
            {
                GridAPIClient.Instance.RFSPriceRequestAcknowledged -= OnRFSPriceRequestAcknowledged;
                GridAPIClient.Instance.RFSTradeRequestAcknowledged -= OnRFSTradeRequestAcknowledged;
                GridAPIClient.Instance.RFSTradeNotificationReceived -= OnRFSTradeNotificationReceived;
                GridAPIClient.Instance.RFSRequestStateUpdated -= OnRFSRequestStateUpdated;
                GridAPIClient.Instance.RFSPriceCancellationAcknowledged -= OnRFSPriceCancellationAcknowledged;
            }
            lock (rfsRequests)
            {
                rfsRequests.Clear();
            }
            if (tradeAcknowledgementManager != null)
            {
                tradeAcknowledgementManager.Clear();
            }
        }

        /// <summary>
        /// Only one active request may exist per ViewId. A second request for the same view is
        /// logged and dropped rather than replacing the first.
        /// </summary>
        public void SendRFSPriceRequest(RFSPriceRequest RFSPriceRequestObj)
        {
            #region Duplicate RFS View Id ?

            RFSRequest request;
            lock (rfsRequests)
            {
                request = rfsRequests.FirstOrDefault(t => (t.ViewId == RFSPriceRequestObj.ViewId && t.IsActive));
            }
            if (request != null)
            {
                MessageLogger.Instance.LogMessage("RFS: Ignoring Request. Active Request exists for ViewId:" + request.ViewId + "|" + request.ClientReferenceId);
                return;
            }
            
            #endregion

            #region Store RFS Request Locally

            // The local id is assigned and the request is added to the list before the thread
            // starts. The price acknowledgement is matched by ClientReferenceId, so it finds the
            // request even when it arrives at once.
            var rfsRequestId = CreateRFSClientReferenceId();
            RFSPriceRequestObj.ClientReferenceId = rfsRequestId;
            request = new RFSRequest(RFSPriceRequestObj);
            lock (rfsRequests)
            {
                rfsRequests.Add(request);
            }
            #endregion

            #region Start async request

            // The GridAPI send runs on a new thread, so the caller returns without waiting for it.
            ParameterizedThreadStart ts = new ParameterizedThreadStart(DispatchRFSPriceRequest);
            Thread th = new Thread(ts);
            th.Start(RFSPriceRequestObj);

            #endregion
        }

        /// <summary>
        /// Cancels by the server ReferenceId. That id is known only after a successful price
        /// acknowledgement has replaced it in OnRFSPriceRequestAcknowledged.
        /// </summary>
        public void CancelRFSPrice(RFSNothingDoneRequest NothingDoneRequest)
        {
            if (NothingDoneRequest == null)
                return;

            RFSRequest rfsRequestObj;
            lock (rfsRequests)
            {
                rfsRequestObj = rfsRequests.FirstOrDefault(t => t.ReferenceId == NothingDoneRequest.ReferenceId && t.IsActive);
            }
            if (rfsRequestObj == null)
            {
                MessageLogger.Instance.LogMessage("RFS: No active request found for Reference Id:" + NothingDoneRequest.ReferenceId);
                return;
            }
            if (!rfsRequestObj.IsActive)
                return;
            // The state is marked before the send and no update is raised here. Listeners hear of
            // the cancellation only when OnRFSPriceCancellationAcknowledged sets
            // PriceCancellationRequestSuccessfull.
            lock (rfsRequestObj.LockObj)
            {
                rfsRequestObj.RequestState = RFSRequestStates.PriceCancellationRequestInProgress;
            }
            MessageLogger.Instance.LogMessage("RFS: Sending Nothing Done Request to GridAPI:" + rfsRequestObj.ReferenceId);
            GridAPIClient.Instance.CancelRFSPrice(NothingDoneRequest);
        }

        /// <summary>
        /// Same as the overload above, but it finds the active request by view and sends only its
        /// ReferenceId to GridAPI.
        /// </summary>
        public void CancelRFSPrice(string ViewId)
        {
            RFSRequest rfsRequestObj;
            lock (rfsRequests)
            {
                rfsRequestObj = rfsRequests.FirstOrDefault(t => t.ViewId == ViewId && t.IsActive);
            }
            if (rfsRequestObj == null)
            {
                MessageLogger.Instance.LogMessage("RFS: No active request found for ViewId:" + ViewId);
                return;
            }
            if (!rfsRequestObj.IsActive)
                return;

            lock (rfsRequestObj.LockObj)
            {
                rfsRequestObj.RequestState = RFSRequestStates.PriceCancellationRequestInProgress;
            }
            MessageLogger.Instance.LogMessage("RFS: Sending Price Cancellation Request to GridAPI:" + rfsRequestObj.ReferenceId);
            GridAPIClient.Instance.CancelRFSPrice(rfsRequestObj.ReferenceId);
        }

        /// <summary>
        /// The trade must name the ClientReferenceId given to the price request in
        /// SendRFSPriceRequest. Unknown or inactive requests are dropped without a log.
        /// </summary>
        public void SendRFSTradeRequest(RFSTradeRequest RFSTradeRequestObj)
        {
            if (RFSTradeRequestObj == null)
                return;
            var rfsReqObj = GetRFSRequestByClientReferenceId(RFSTradeRequestObj.ClientReferenceId);
            if (rfsReqObj == null || (!rfsReqObj.IsActive))
                return;

            if (rfsReqObj.TradeRequest != null)
            {
                MessageLogger.Instance.LogMessage("RFS: Duplicate Trade Request ignored, Trade request already submitted for RFS Request:" + rfsReqObj.ReferenceId);
                return;
            }
            // TradeRequest is set before the send, so a repeated call for the same request is
            // treated as a duplicate. The state becomes DealInProgress before the send, so an ack
            // or trade that arrives before the send returns is applied.
            rfsReqObj.TradeRequest = RFSTradeRequestObj;
            MessageLogger.Instance.LogMessage("RFS: Dispatching Trade Request to Grid API:" + rfsReqObj.ReferenceId + "|" + RFSTradeRequestObj.TradeSide + "|" + Converter.ConvertToString(RFSTradeRequestObj.AcceptedPrice) + "|" + RFSTradeRequestObj.RFSQuoteId);
            lock (rfsReqObj.LockObj)
            {
                rfsReqObj.RequestState = RFSRequestStates.DealInProgress;
            }
            // GetTradingEvent maps DealInProgress to TradingEvents.None, so listeners get the new
            // state without a trading event.
            NotifyRFSRequestUpdate(rfsReqObj);
            GridAPIClient.Instance.SendRFSTradeRequest(RFSTradeRequestObj);
        }

        /// <summary>
        /// Removes each view's RFSRequestDetails entry while the list lock is held, then empties
        /// the list. Later GridAPI events for these requests find nothing and are dropped.
        /// </summary>
        public void ClearAll()
        {
            lock (rfsRequests)
            {
                foreach (var req in rfsRequests)
                {
                    RFSRequestDetails.Remove(req.ViewId);
                }
                rfsRequests.Clear();
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Only Expired and TradeConfirmationDelayed updates change a request. Other states, null
        /// entries and unknown RequestIds are skipped, and one entry does not stop the rest of the
        /// batch.
        /// </summary>
        private void OnRFSRequestStateUpdated(object sender, RFSRequestStateEventArgs e)
        {
            foreach (var rfsResponse in e.Updates)
            {
                if (rfsResponse != null)
                {
                    var rfsReqObj = GetRFSRequestByReferenceId(rfsResponse.RequestId);
                    if (rfsReqObj != null)
                    {
                        // An Expired update is applied only to a request that is still active, so
                        // a request that is already done, cancelled or failed keeps its final
                        // state.
                        if (rfsResponse.State == RFSRequestStates.Expired)
                        {
                            if (!rfsReqObj.IsActive)
                            {
                                MessageLogger.Instance.LogMessage("RFS:RFS Request state expired ignored. Request is not active: " + rfsReqObj.ReferenceId + rfsReqObj.RequestState);
                                continue;
                            }

                            lock (rfsReqObj.LockObj)
                            {
                                rfsReqObj.RequestState = RFSRequestStates.Expired;
                                rfsReqObj.TimeStamp = rfsResponse.EventTime;
                            }
                            MessageLogger.Instance.LogMessage("RFS:Request expired: " + rfsReqObj.ReferenceId);
                            RFSRequestDetails.Remove(rfsReqObj.ViewId);
                            NotifyRFSRequestUpdate(rfsReqObj);
                        }
                        else if (rfsResponse.State == RFSRequestStates.TradeConfirmationDelayed)
                        {
                            // If the trade notification already set Done or TradeExecutionFailed,
                            // a later delay report would overwrite a final outcome, so it is
                            // ignored.
                            if (rfsReqObj.RequestState == RFSRequestStates.TradeExecutionFailed || rfsReqObj.RequestState == RFSRequestStates.Done)
                            {
                                MessageLogger.Instance.LogMessage("RFS: Trade Confirmation delayed is ignored. Trade message received: " + rfsReqObj.ReferenceId + "|" + rfsReqObj.RequestState);
                                continue;
                            }
                            lock (rfsReqObj.LockObj)
                            {
                                rfsReqObj.RequestState = RFSRequestStates.TradeConfirmationDelayed;
                                rfsReqObj.TimeStamp = rfsResponse.EventTime;
                                NotifyRFSRequestUpdate(rfsReqObj);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rejected trades are tagged AckTradeResend before they are applied. Every trade is
        /// applied and reported through TradesProcessed. After that, only trades that are neither
        /// rejected nor far-leg trades are passed to the acknowledgement manager.
        /// </summary>
        private void OnRFSTradeNotificationReceived(object sender, RFSTradeNotificationEventArgs e)
        {
            if (e == null || e.TradeCollection == null || e.TradeCollection.Count == 0)
                return;
            List<Trade> tradesProcessed = new List<Trade>();
            foreach (Trade tradeObj in e.TradeCollection)
            {
                if (tradeObj.Rejected)
                {
                    tradeObj.TradingEvent = TradingEvents.AckTradeResend;
                }
                AddTradeToRFSRequest(tradeObj);
                MessageLogger.Instance.LogMessage("RFS: Trade Message received:" + tradeObj.RFSRequestId + "|" + tradeObj.TradeId + "|" + tradeObj.TradingEvent);
                tradesProcessed.Add(tradeObj);
            }
            if (TradesProcessed != null)
            {
                TradesProcessed(this, new TradesProcessedEventArgs() { Trades = tradesProcessed });
            }
            foreach (Trade tradeObj in e.TradeCollection)
            {
                if (!tradeObj.Rejected && !tradeObj.IsFarLegTrade)
                {
                    tradeAcknowledgementManager.AcknowledgeTrade(tradeObj.TradeId);
                }
            }
        }

        /// <summary>
        /// Trades without an RFSRequestId, or whose request is not tracked, are ignored. A trade
        /// already held with the same TradeId and BuySell is not added again and raises no update.
        /// </summary>
        private void AddTradeToRFSRequest(Trade TradeObj)
        {
            if (TradeObj == null || string.IsNullOrEmpty(TradeObj.RFSRequestId))
                return;

            // Runs before the trade is recorded. If the trade acknowledgement has not yet arrived,
            // the request moves to DealSubmissionInProgress first, and listeners see that update
            // before the Done one.
            ValidateRFSTradeAcknowledgement(TradeObj);

            var rfsReqObj = GetRFSRequestByReferenceId(TradeObj.RFSRequestId);
            if (rfsReqObj == null)
                return;
            // This flag ends true only when the trade was new and was added. The log branch below
            // runs when it stays false.
            bool isDuplicate = false;
            lock (rfsReqObj.LockObj)
            {
                var tradeObj = rfsReqObj.Trades.FirstOrDefault(t => t.TradeId == TradeObj.TradeId && t.BuySell == TradeObj.BuySell);
                if (tradeObj == null)
                {
                    TradeObj.IsFullAmountTrade = rfsReqObj.TurboMode;
                    rfsReqObj.Trades.Add(TradeObj);
                    // The last new trade sets the outcome. A rejected trade gives
                    // TradeExecutionFailed and an accepted one gives Done, so a two-leg deal with
                    // one rejected leg ends in whichever state the later leg sets.
                    rfsReqObj.RequestState = (TradeObj.Rejected ? RFSRequestStates.TradeExecutionFailed : RFSRequestStates.Done);
                    isDuplicate = true;
                    TradeObj.ApplyFormatting(true);
                }
            }
            if (!isDuplicate)
            {
                MessageLogger.Instance.LogMessage("RFS: Ignoring dupilcation Trade:" + TradeObj.RFSRequestId + TradeObj.TradeId);
            }
            else
            {
                // Listeners (the trade windows, RapidHitProtector) learn of the deal as Done, or of a
                // rejected trade as TradeExecutionFailed.
                NotifyRFSRequestUpdate(rfsReqObj);
            }
        }

        /// <summary>
        /// Builds a successful acknowledgement from the trade itself, with its ExecutionTime as
        /// EventTime, and feeds it to OnRFSTradeRequestAcknowledged. This happens only while the
        /// request is still DealInProgress, so a trade that arrives before its acknowledgement
        /// still passes through DealSubmissionInProgress.
        /// </summary>
        private void ValidateRFSTradeAcknowledgement(Trade TradeObj)
        {
            var rfsReqObj = GetRFSRequestByReferenceId(TradeObj.RFSRequestId);
            if (rfsReqObj == null)
                return;
            if (rfsReqObj.RequestState == RFSRequestStates.DealInProgress)
            {
                RFSResponse response = new RFSResponse(true);
                response.ClientReferenceId = rfsReqObj.ClientReferenceId;
                response.EventTime = TradeObj.ExecutionTime;
                RFSResponseEventArgs e = new RFSResponseEventArgs(response);
                OnRFSTradeRequestAcknowledged(this, e);
            }
        }

        /// <summary>
        /// Acts only in DealInProgress, so a late or repeated acknowledgement is ignored once the
        /// state has moved on. Success gives DealSubmissionInProgress, and failure gives
        /// TradeRejected with the server ErrorCode.
        /// </summary>
        private void OnRFSTradeRequestAcknowledged(object sender, RFSResponseEventArgs e)
        {
            if (e == null || e.Response == null)
                return;
            var rfsReqObj = GetRFSRequestByClientReferenceId(e.Response.ClientReferenceId);
            if (rfsReqObj == null || rfsReqObj.RequestState != RFSRequestStates.DealInProgress)
                return;
            rfsReqObj.TimeStamp = e.Response.EventTime;
            if (e.Response.IsSuccessful)
            {
                MessageLogger.Instance.LogMessage("RFS: Trade request submission Successfull...:" + rfsReqObj.ReferenceId);
                rfsReqObj.RequestState = RFSRequestStates.DealSubmissionInProgress;
            }
            else
            {
                MessageLogger.Instance.LogMessage("RFS: Trade request submission failed...:" + rfsReqObj.ReferenceId);
                rfsReqObj.RequestState = RFSRequestStates.TradeRejected;
                rfsReqObj.ErrorCode = e.Response.ErrorCode;
            }
            // On either result the view's RFSRequestDetails entry is removed, because the quote
            // has now been used for a trade.
            RFSRequestDetails.Remove(rfsReqObj.ViewId);
            NotifyRFSRequestUpdate(rfsReqObj);
        }

        /// <summary>
        /// Matched by ClientReferenceId, because the server id is not known until this
        /// acknowledgement supplies it.
        /// </summary>
        private void OnRFSPriceRequestAcknowledged(object sender, RFSResponseEventArgs e)
        {
            if (e == null || e.Response == null)
                return;
            var rfsReqObj = GetRFSRequestByClientReferenceId(e.Response.ClientReferenceId);
            if (rfsReqObj == null)
                return;
            if (!rfsReqObj.IsActive)
            {
                MessageLogger.Instance.LogMessage("RFS: Price Request Acknowledgement is ignored. RFS Request reached final state:" + e.Response.ClientReferenceId);
                return;
            }
            rfsReqObj.TimeStamp = e.Response.EventTime;

            lock (rfsReqObj.LockObj)
            {
                // Success is applied only from PricingRequestInProgress. After this point the
                // server RequestId becomes ReferenceId, and state updates, trades and cancellation
                // acks find the request through that id.
                if (e.Response.IsSuccessful && rfsReqObj.RequestState == RFSRequestStates.PricingRequestInProgress)
                {
                    rfsReqObj.RequestState = RFSRequestStates.PriceRequestSuccessfull;
                    rfsReqObj.ReferenceId = e.Response.RequestId;
                    rfsReqObj.TransactionId = e.Response.TransactionId;

                    #region Update FXRateBasis in CustomerSpreadConfig
                    // The spread configuration from the response gets its FXRateBasis from the
                    // reference data's quote convention for the request's currency pair before it
                    // is stored on the request.
                    if (e.Response.CustomerSpreadConfigObj != null)
                    {
                        var refData = GlobalData.AppData.FXIRefDataObj as FXIRefData;
                        e.Response.CustomerSpreadConfigObj.FXRateBasisObj = refData.GetQuoteConvention(rfsReqObj.RFSPriceRequestObj.CcyPair);
                        rfsReqObj.CustomerSpreadConfigObj = e.Response.CustomerSpreadConfigObj;
                    }
                    #endregion

                    MessageLogger.Instance.LogMessage("RFS: Price Request successfull:" + rfsReqObj.ClientReferenceId + "|" + rfsReqObj.ReferenceId + "|" + rfsReqObj.TransactionId);
                }
                else if (!e.Response.IsSuccessful)
                {
                    rfsReqObj.RequestState = RFSRequestStates.PriceRequestFailed;
                    rfsReqObj.ReferenceId = rfsReqObj.ClientReferenceId;
                    rfsReqObj.TransactionId = rfsReqObj.TransactionId;
                    rfsReqObj.ErrorCode = e.Response.ErrorCode;
                    MessageLogger.Instance.LogMessage("RFS: Price Request Failed:" + rfsReqObj.ClientReferenceId);
                }
            }
            // Any successful acknowledgement of an active request is added to RFSRequestDetails
            // and raises an update, even when the state check above left the state unchanged.
            if (e.Response.IsSuccessful)
            {
                RFSRequestDetails.Add(rfsReqObj, true);
            }
            NotifyRFSRequestUpdate(rfsReqObj);
        }

        /// <summary>
        /// Matched by the server ReferenceId. IsActive is checked again under LockObj, so an expiry
        /// or trade that ended the request after the first check keeps its state.
        /// </summary>
        private void OnRFSPriceCancellationAcknowledged(object sender, RFSResponseEventArgs e)
        {
            if (e == null)
                return;
            var rfsReqObj = GetRFSRequestByReferenceId(e.Response.RequestId);
            if (rfsReqObj == null)
                return;
            if (!rfsReqObj.IsActive)
            {
                MessageLogger.Instance.LogMessage("RFS: Price Cancellation Request Acknowledged Ignored. RFS Request reached final state: " + rfsReqObj.ReferenceId + "|" + e.Response.IsSuccessful);
                return;
            }
            MessageLogger.Instance.LogMessage("RFS: Price Cancellation Request Acknowledged: " + rfsReqObj.ReferenceId + "|" + e.Response.IsSuccessful);
            lock (rfsReqObj.LockObj)
            {
                rfsReqObj.TimeStamp = e.Response.EventTime;
                if (rfsReqObj.IsActive)
                {
                    // The state becomes PriceCancellationRequestSuccessfull whatever IsSuccessful
                    // says. The flag only appears in the log lines above.
                    rfsReqObj.RequestState = RFSRequestStates.PriceCancellationRequestSuccessfull;
                    RFSRequestDetails.Remove(rfsReqObj.ViewId);
                }
            }
            NotifyRFSRequestUpdate(rfsReqObj);
        }

        /// <summary>
        /// Nothing is built when no listener is attached. The clone gets the current UTC time if no
        /// event time was ever set, the logged-in user name as CustomerId, and a TradingEvent
        /// derived from the live state.
        /// </summary>
        private void NotifyRFSRequestUpdate(RFSRequest RFSRequestObj)
        {
            if (RFSRequestObj == null)
                return;

            if (RFSRequestUpdated != null)
            {
                var eventArgs = new RFSRequestUpdateEventArgs();
                eventArgs.RFSRequestObj = RFSRequestObj.Clone();
                if (eventArgs.RFSRequestObj.TimeStamp == DateTime.MinValue)
                {
                    eventArgs.RFSRequestObj.TimeStamp = CommonUtils.GetCurrentDateTimeInUtc();
                }
                eventArgs.RFSRequestObj.CustomerId = GlobalData.UserInfo.UserName;
                eventArgs.ViewId = RFSRequestObj.ViewId;
                eventArgs.RFSRequestObj.TradingEvent = GetTradingEvent(RFSRequestObj.RequestState);
                RFSRequestUpdated(this, eventArgs);
            }
        }

        /// <summary>
        /// States with no case here, such as DealInProgress, Done, TradeExecutionFailed and the
        /// in-progress cancellation, map to TradingEvents.None.
        /// </summary>
        private TradingEvents GetTradingEvent(RFSRequestStates RFSRequestState)
        {
            TradingEvents tradingEvent = TradingEvents.None;
            switch (RFSRequestState)
            {
                case RFSRequestStates.PriceRequestSuccessfull:
                    tradingEvent = TradingEvents.RfsPriceRespReceived;
                    break;
                case RFSRequestStates.PriceRequestFailed:
                    tradingEvent = TradingEvents.RfsPriceRespFailed;
                    break;
                case RFSRequestStates.PriceCancellationRequestSuccessfull:
                    tradingEvent = TradingEvents.TradePass;
                    break;
                case RFSRequestStates.Expired:
                    tradingEvent = TradingEvents.RfsRequestExpired;
                    break;
                case RFSRequestStates.DealSubmissionInProgress:
                    tradingEvent = TradingEvents.RfsTradeRespReceived;
                    break;
                case RFSRequestStates.TradeRejected:
                    tradingEvent = TradingEvents.RfsTradeRespFailed;
                    break;
                case RFSRequestStates.TradeConfirmationDelayed:
                    tradingEvent = TradingEvents.TradeRespTimeout;
                    break;
            }
            return tradingEvent;
        }

        /// <summary>
        /// Thread entry point started by SendRFSPriceRequest, with the price request object passed
        /// as State.
        /// </summary>
        private void DispatchRFSPriceRequest(object State)
        {
            if (State == null)
                return;
            RFSPriceRequest request = State as RFSPriceRequest;

            LogRFSPriceRequest(request);
            GridAPIClient.Instance.SendRFSPriceRequest(request);
        }

        /// <summary>
        /// Only Deal price requests are logged.
        /// </summary>
        private void LogRFSPriceRequest(RFSPriceRequest RFSPriceRequestObj)
        {
            if (RFSPriceRequestObj.PriceType == TradeTypes.Deal)
            {
                MessageLogger.Instance.LogMessage("RFS: Dispatching Price Request to GridAPI:" + RFSPriceRequestObj.CcyPair + "|" + RFSPriceRequestObj.PriceType + "|" + Converter.ConvertToString(RFSPriceRequestObj.DealtAmount) + "|" + RFSPriceRequestObj.DealtCcy + "|" + RFSPriceRequestObj.ViewId + "|" + RFSPriceRequestObj.ClientReferenceId);
            }
        }

        /// <summary>
        /// Builds the id from the incremented counter followed by minutes, seconds and milliseconds
        /// with the separators removed. For example, counter 3 at 12:34.056 gives "12:34 056", then
        /// "1234056", then "31234056".
        /// </summary>
        private string CreateRFSClientReferenceId()
        {
            string rfsRequestId = string.Empty;
            DateTime nowTime = CommonUtils.GetCurrentDateTime();
            string timeString = nowTime.ToString("mm:ss fff");
            timeString = timeString.Replace(":", string.Empty);
            timeString = timeString.Replace(" ", string.Empty);
            sequenceId++;
            rfsRequestId = rfsRequestId + sequenceId + timeString;
            return rfsRequestId;
        }

        /// <summary>
        /// Returns the first match, active or not. Null is returned when the id is unknown.
        /// </summary>
        private RFSRequest GetRFSRequestByClientReferenceId(string ClientReferenceId)
        {
            RFSRequest request = null;
            lock (rfsRequests)
            {
                request = rfsRequests.FirstOrDefault(t => t.ClientReferenceId == ClientReferenceId);
            }
            return request;
        }

        /// <summary>
        /// ReferenceId holds the server id after a successful price acknowledgement, or the client
        /// id after a failed one, so both kinds of id can match here.
        /// </summary>
        private RFSRequest GetRFSRequestByReferenceId(string ReferenceId)
        {
            RFSRequest request = null;
            lock (rfsRequests)
            {
                request = rfsRequests.FirstOrDefault(t => t.ReferenceId == ReferenceId);
            }
            return request;
        }

        #endregion
    }
}
