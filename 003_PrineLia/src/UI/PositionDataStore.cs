/*
 * Keeps a live, UI-bound tree of FX positions for one active position subscription, and manages
 * that subscription's lifecycle against two sources. The UseClientSidePositionManagement
 * permission picks the source on each call. Subscribe and unsubscribe responses arrive as events
 * from either source and update the status of the current request, or of older requests parked in
 * a pending-cancellation dictionary, under one shared lock. Update batches are applied on the WPF
 * dispatcher into a three-level tree (currency pair, value date, account owner), with
 * notifications suspended per batch and an AutoResetEvent pacing batches until the dispatcher
 * resumes them. A one-second timer, started by InitializePostLogin, retries failed subscriptions
 * and cancels parked ones on background threads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Telerik.Windows.Data;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Finance;
using BrameVan.Portable.Utils;
using BrameVan.Common.GridAPI;
using RefData = BrameVan.Common.RefData;
using GlobalData = BrameVan.Portable.GlobalData;

using System.Threading;

namespace PrineLia.UI
{
    /// <summary>
    /// Singleton obtained through GetInstance; the first call must happen while Application.Current
    /// exists, because the constructor captures its dispatcher for all later UI work.
    /// </summary>
    public class PositionDataStore
    {
        #region Constructors

        /// <summary>
        /// Reads options and reference data from AppData once at construction, so later replacement
        /// of those AppData objects is not seen by this store.
        /// </summary>
        private PositionDataStore()
        {
            userOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as RefData.Options;
            fxiRefData = BrameVan.Portable.GlobalData.AppData.FXIRefDataObj as RefData.FXIRefData;

            positionDataCollection = new RadObservableCollection<FXPosition>();
            pendingCancellationList = new Dictionary<string, PositionSubscriptionRequest>();

            // Created signaled so the very first update batch never waits in
            // OnPositionsUpdateReceived.
            updateReset = new AutoResetEvent(true);
            
            dispatcher = Application.Current.Dispatcher;

            // Delegate instances are built once and reused for every BeginInvoke, each pointing at
            // the matching private method below.
            addPositionDelegate = new AddPositionDelegate(AddPosition);
            commitPositionsDelegate = new CommitPositionsDelegate(CommitPositionChanges);
            updatePositionsDelegate = new UpdatePositionsDelegate(ApplySettings);
            resumeNotificationsDelegate = new ResumeNotificationsDelegate(ResumeNotifications);

            // Handlers are attached to both GridAPIClient and PositionService, so responses and
            // updates from either source run through the same code; this class never detaches
            // them.
            GridAPIClient.Instance.PositionSubscriptionResponseReceived += new PositionSubscriptionResponseEventHandler(OnPositionSubscriptionResponseReceived);
            GridAPIClient.Instance.PositionUnSubscriptionResponseReceived += new PositionSubscriptionResponseEventHandler(OnPositionUnSubscriptionResponseReceived);
            GridAPIClient.Instance.PositionsUpdateReceived += new PositionsUpdateEventHandler(OnPositionsUpdateReceived);

            PositionService.GetInstance().PositionSubscriptionResponseReceived += new PositionSubscriptionResponseEventHandler(OnPositionSubscriptionResponseReceived);
            PositionService.GetInstance().PositionUpdateAvailable += new PositionsUpdateEventHandler(OnPositionsUpdateReceived);
            PositionService.GetInstance().PositionUnSubscriptionResponseReceived += new PositionSubscriptionResponseEventHandler(OnPositionUnSubscriptionResponseReceived);

            // Cached display text written into text fields whose value is absent: null unrealized
            // PNL, null close rate, or null or zero spot MTM PNL.
            NOT_APPLICABLE = MessageDisplayUtils.Instance.GetDisplayText("NOT_APPLICABLE_ABBRIVATED");
        }

        /// <summary>
        /// The outer null test avoids taking the lock on every call; the inner one stops two
        /// threads that both saw null from each building a store.
        /// </summary>
        public static PositionDataStore GetInstance()
        {
            if (instance == null)
            {
                lock (instanceLock)
                {
                    if (instance == null)
                        instance = new PositionDataStore();
                }
            }
            return instance;
        }

        #endregion

        #region Private Fields

        private static PositionDataStore instance;
        private static object instanceLock = new object();

        /// <summary>
        /// Guards currentSubscription, pendingCancellationList and the status fields of the
        /// requests they hold; MakeSubscription, response handlers, the timer thread and
        /// cancellation threads all touch them from different threads.
        /// </summary>
        private readonly object collectionLock = new object();

        private RefData.Options userOptions;
        private RefData.FXIRefData fxiRefData;
        
        /// <summary>
        /// The one request whose updates are accepted; position messages carrying any other
        /// RequestId are logged and dropped.
        /// </summary>
        private PositionSubscriptionRequest currentSubscription;
        /// <summary>
        /// Replaced requests keyed by RequestId that still need an unsubscribe sent or confirmed.
        /// Entries leave on a successful unsubscribe response, a failed subscribe response, or
        /// reactivation through MakeSubscription.
        /// </summary>
        private Dictionary<string, PositionSubscriptionRequest> pendingCancellationList;

        /// <summary>
        /// Top level of the tree, one node per currency pair; it is bound by the UI, so the update,
        /// clear and reformat paths marshal onto the dispatcher.
        /// </summary>
        private RadObservableCollection<FXPosition> positionDataCollection;

        /// <summary>
        /// Paces update batches: reset while a batch holds the top collection suspended and set by
        /// ResumeNotifications once the dispatcher resumes it.
        /// </summary>
        private AutoResetEvent updateReset;
        private Dispatcher dispatcher;

        private string NOT_APPLICABLE;

        /// <summary>
        /// A failed subscription waits at least this many milliseconds (10,000) before
        /// RetrySubscription resends it.
        /// </summary>
        private const double WAIT_TIME_TO_RETRY_SUBSCRIPTION = 10 * 1000;
        /// <summary>
        /// After a failed unsubscribe, a parked request waits at least this many milliseconds
        /// (60,000) before CancelSubscriptionsAsync sends it again.
        /// </summary>
        private const double WAIT_TIME_TO_CANCEL_SUBSCRIPTION = 60 * 1000;
        /// <summary>
        /// Fires MonitorSubscriptions on a thread-pool thread; created by InitializePostLogin and
        /// disposed by ReleaseResources.
        /// </summary>
        private Timer subscriptionMonitor;

        #endregion

        #region Delegates

        /// <summary>
        /// Delegate types that let these methods be queued with Dispatcher.BeginInvoke, passing
        /// their argument in an object array.
        /// </summary>
        private delegate void AddPositionDelegate(ObservableCollection<FXPosition> PositionCollection, FXPosition NewPosition);
        private delegate void CommitPositionsDelegate(List<FXPosition> PositionsUpdated);
        private delegate void ResumeNotificationsDelegate(RadObservableCollection<FXPosition> PositionList);
        private delegate void UpdatePositionsDelegate(ObservableCollection<FXPosition> PositionList);

        private AddPositionDelegate addPositionDelegate;
        private CommitPositionsDelegate commitPositionsDelegate;
        private UpdatePositionsDelegate updatePositionsDelegate;
        private ResumeNotificationsDelegate resumeNotificationsDelegate;
        #endregion

        #region Public Functionality

        /// <summary>
        /// Clears the data collections and starts the subscription monitor
        /// </summary>
        public void InitializePostLogin()
        {
            positionDataCollection.Clear();
            // Dropping the current request and the parked list sends no unsubscribe for them; the
            // next MakeSubscription starts from empty state.
            currentSubscription = null;
            pendingCancellationList.Clear();

            // First callback after 1,000 ms, then one every 1,000 ms.
            subscriptionMonitor = new System.Threading.Timer(MonitorSubscriptions, null, 1000, 1000);
        }

        /// <summary>
        /// Sends a subscription request for position updates
        /// </summary>
        /// <param name="RequestData"></param>
        public void MakeSubscription(PositionSubscriptionRequest RequestData)
        {
            // Users with neither view permission never subscribe, so no update is ever accepted
            // for them.
            if (!BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ViewPositionsForTrader && !BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ViewPositionsForOrganization)
                return;

            if (RequestData == null)
                return;

            // A request with the same RequestId as the current one, or one IsSameAs it, changes
            // nothing: no clear, no cancellation pass and no resend.
            if (currentSubscription != null)
            {
                if (currentSubscription.RequestId == RequestData.RequestId)
                    return;

                if (currentSubscription.IsSameAs(RequestData))
                    return;
            }

            // If a parked request matches the new one, it is brought back as current instead of
            // subscribing again; no subscribe request is sent in that case.
            PositionSubscriptionRequest PendingCancellationRequest = this.GetPendingCancellationRequest(RequestData);
            bool bActivatedPendingCancellation = false;
            bool NeedToSendSubscribeRequest = false;

            if (PendingCancellationRequest != null)
                bActivatedPendingCancellation = this.ActivatePendingCancellationRequest(PendingCancellationRequest);

            if (!bActivatedPendingCancellation)
            {
                lock (collectionLock)
                {
                    // Example: with A current and B requested, A is parked under its RequestId, B
                    // becomes current as NoRequestMade, and B is sent after the clear and
                    // cancellation pass below.
                    if (currentSubscription != null)
                        pendingCancellationList[currentSubscription.RequestId] = currentSubscription;

                    currentSubscription = RequestData;
                    currentSubscription.Status = PositionSubscriptionStatus.NoRequestMade;
                    NeedToSendSubscribeRequest = true;

                    MessageLogger.Instance.LogMessage(MessageLogTypes.INFORMATION, "Position subscription request updated. Request Id: " + currentSubscription.RequestId);
                }
            }

            // Off the UI thread the clear is queued on the dispatcher, ahead of later update
            // batches that go through the same dispatcher, so old rows go before new ones arrive.
            this.ClearPositions();

            // Starts a background unsubscribe pass for parked requests; it returns at once when
            // nothing is parked or GridAPIClient reports no connection.
            this.CancelSubscriptions();

            // The subscribe is sent only after the new request was stored as current under the
            // lock, so a fast response already finds it there.
            if (NeedToSendSubscribeRequest)
            {
                // The same permission test chooses the source in RetrySubscription and
                // CancelSubscriptionsAsync, so one request is subscribed and cancelled through the
                // same source while the permission is unchanged.
                if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.UseClientSidePositionManagement)
                    PositionService.GetInstance().Subscribe(RequestData);
                else
                    GridAPIClient.Instance.SubscribeForPositionUpdates(RequestData);
            }
        }

        /// <summary>
        /// Applies the UI selection changes to the position dataset
        /// </summary>
        public void ApplySettings()
        {
            // Posts a recursive reformat of the whole tree to the UI thread, so changed display
            // settings such as the date format reach every node; returns before the reformat runs.
            dispatcher.BeginInvoke(updatePositionsDelegate, new Object[] { positionDataCollection });
        }

        /// <summary>
        /// Clears the position collection, 
        /// ideally this method should be invoked on dispatcher thread since
        /// it is manipulating UI bound collections
        /// </summary>
        public void ClearPositions()
        {
            // From a non-UI thread this re-queues itself on the dispatcher and returns at once, so
            // the collection is empty only after the dispatcher has run it.
            if (!dispatcher.CheckAccess())
            {
                dispatcher.BeginInvoke(new Action(ClearPositions), null);
                return;
            }
            positionDataCollection.Clear();
        }

        public void ReleaseResources()
        {
            // Stops further MonitorSubscriptions callbacks; no subscription is cancelled by this
            // call.
            if (subscriptionMonitor != null)
                subscriptionMonitor.Dispose();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The top-level currency-pair nodes exposed for binding; value-date and account-owner
        /// nodes hang off each node's ChildItems.
        /// </summary>
        public ObservableCollection<FXPosition> PositionDataCollection
        {
            get { return positionDataCollection; }
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Subscribe responses from both sources arrive here, on whatever thread raised the event.
        /// </summary>
        private void OnPositionSubscriptionResponseReceived(object sender, PositionSubscriptionResponseEventArgs e)
        {
            HandlePositionSubscriptionResponse(e);
        }

        private void OnPositionUnSubscriptionResponseReceived(object sender, PositionSubscriptionResponseEventArgs e)
        {
            HandlePositionUnSubscriptionResponse(e);
        }

        /// <summary>
        /// Applies one batch of position messages. Each message is applied synchronously on the
        /// dispatcher while the top collection's notifications are suspended, and the resume is
        /// queued at the end, so bound views refresh once per batch rather than once per row.
        /// </summary>
        private void OnPositionsUpdateReceived(object sender, PositionsUpdateEventArgs e)
        {
            if (currentSubscription == null)
                return;

            try
            {
                // A collection still suspended means the previous batch's resume has not run yet;
                // wait up to 3,000 ms for ResumeNotifications to set the event, then continue
                // either way.
                if (positionDataCollection.NotificationsSuspended && updateReset != null)
                    updateReset.WaitOne(3000);

                // Keeps the event unsignaled while this batch holds notifications suspended, so a
                // batch arriving meanwhile waits at WaitOne.
                if (updateReset != null)
                    updateReset.Reset();

                positionDataCollection.SuspendNotifications();

                // Messages are applied in arrival order, so a level 1 message for a pair must come
                // before, or in an earlier batch than, its level 2 and level 3 messages.
                for (int i = 0; i < e.PositionMessageCollection.Count; i++)
                {
                    if (currentSubscription.RequestId != e.PositionMessageCollection[i].RequestId)
                    {
                        MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, "Request Id (" + e.PositionMessageCollection[i].RequestId +
                                ") in position update does not match with current position subscription request Id " + currentSubscription.RequestId);
                        continue;
                    }

                    // Applied on the dispatcher, in order after the clears and reformats posted there.
                    dispatcher.Invoke(DispatcherPriority.Normal, new Func<PositionMessage, FXPosition>(UpdatePosition), e.PositionMessageCollection[i]);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at PositionDataStore.OnPositionsUpdateReceived: ", ex);
            }
            finally
            {
                // Queued even after an exception or when every message was skipped, so the top
                // collection is resumed and the next batch does not sit out the full timeout.
                dispatcher.BeginInvoke(resumeNotificationsDelegate, new Object[] { positionDataCollection });
            }
        }

        /// <summary>
        /// Applies a batch directly on the calling thread, without dispatcher marshalling or
        /// notification suspension; with no current subscription the RequestId comparison throws
        /// and the batch is only logged.
        /// </summary>
        private void OnPositionsUpdateReceived(PositionsUpdateEventArgs e)
        {
            try
            {
                for (int i = 0; i < e.PositionMessageCollection.Count; i++)
                {
                    if (currentSubscription.RequestId != e.PositionMessageCollection[i].RequestId)
                    {
                        MessageLogger.Instance.LogMessage(MessageLogTypes.WARNING, "Request Id (" + e.PositionMessageCollection[i].RequestId +
                                ") in position update does not match with current position subscription request Id " + currentSubscription.RequestId);
                        continue;
                    }

                    UpdatePosition(e.PositionMessageCollection[i]);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at PositionDataStore.OnPositionsUpdateReceived: ", ex);
            }
        }

        
        #endregion

        #region Subscription Management

        /// <summary>
        /// Updates the status of whichever request a subscribe response refers to. Time stamps are
        /// milliseconds since DateTime.MinValue in local time, the same scale RetrySubscription and
        /// CancelSubscriptionsAsync subtract from.
        /// </summary>
        private void HandlePositionSubscriptionResponse(PositionSubscriptionResponseEventArgs e)
        {
            try
            {
                DateTime dt = DateTime.Now;
                TimeSpan ts = new TimeSpan(dt.Ticks);

                PositionSubscriptionRequest Request = null;

                lock (collectionLock)
                {
                    // A success may be for the current request or for one parked before its
                    // response arrived; a parked request marked Subscribed is then picked up by
                    // the next cancellation pass.
                    if (e.RequestSuccessful)
                    {
                        if (currentSubscription.RequestId == e.RequestData.RequestId)
                            Request = currentSubscription;
                        else if (pendingCancellationList.ContainsKey(e.RequestData.RequestId))
                            Request = pendingCancellationList[e.RequestData.RequestId];

                        if (Request != null)
                        {
                            Request.AckId = e.AckId;
                            Request.Status = PositionSubscriptionStatus.Subscribed;
                            Request.TimeLastUpdated = ts.TotalMilliseconds;
                        }
                    }
                    else
                    {
                        // A failure on the current request is stamped so RetrySubscription resends
                        // it after 10,000 ms; a failure on a parked request drops it, since there
                        // is no subscription left to cancel.
                        if (currentSubscription.RequestId == e.RequestData.RequestId)
                        {
                            Request = currentSubscription;
                            Request.AckId = e.AckId;
                            Request.Status = PositionSubscriptionStatus.SubscriptionFailed;
                            Request.TimeLastUpdated = ts.TotalMilliseconds;
                        }
                        else if (pendingCancellationList.ContainsKey(e.RequestData.RequestId))
                            pendingCancellationList.Remove(e.RequestData.RequestId);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at PositionDataStore.HandlePositionSubscriptionResponse: ", ex);
            }
        }

        /// <summary>
        /// Acts only on unsubscribe responses for parked requests; responses for any other
        /// RequestId are ignored.
        /// </summary>
        private void HandlePositionUnSubscriptionResponse(PositionSubscriptionResponseEventArgs e)
        {
            try
            {
                DateTime dt = DateTime.Now;
                TimeSpan ts = new TimeSpan(dt.Ticks);

                lock (collectionLock)
                {
                    if (pendingCancellationList.ContainsKey(e.RequestData.RequestId))
                    {
                        // Success ends tracking of the request; failure marks it
                        // PendingUnsubscribe with a fresh time stamp so CancelSubscriptionsAsync
                        // resends it after 60,000 ms.
                        if (e.RequestSuccessful)
                            pendingCancellationList.Remove(e.RequestData.RequestId);
                        else
                        {
                            pendingCancellationList[e.RequestData.RequestId].Status = PositionSubscriptionStatus.PendingUnsubscribe;
                            pendingCancellationList[e.RequestData.RequestId].TimeLastUpdated = ts.TotalMilliseconds;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at PositionDataStore.HandlePositionUnSubscriptionResponse: ", ex);
            }
        }
        #endregion

        #region Position Accounting

        /// <summary>
        /// Finds or creates the node a message addresses, fills it and returns it; returns null for
        /// a null message, a level other than 1 to 3, or a missing parent. Level 1 nodes sit in the
        /// top collection keyed by CCYPair, level 2 under the pair keyed by ValueDate, level 3
        /// under the date keyed by account owner. Example: a level 2 message for pair P, date D
        /// before any P node exists is dropped; after a level 1 message creates P, it adds a D
        /// child.
        /// </summary>
        private FXPosition UpdatePosition(PositionMessage PositionUpdate)
        {
            if (PositionUpdate == null)
                return null;

            FXPosition TargetPosition = null;
            switch (PositionUpdate.GroupBySummaryLevel)
            {
                case 1: //CCYPair
                    // The lookup uses CCYPair, which a new node receives only from
                    // UpdatePositionData below; GroupBy holds the label shown in the tree.
                    TargetPosition = positionDataCollection.FirstOrDefault(p => p.CCYPair == PositionUpdate.CCYPair);
                    if (TargetPosition == null)
                    {
                        TargetPosition = new FXPosition();
                        TargetPosition.GroupBy = PositionUpdate.CCYPair;
                        TargetPosition.GroupBySummaryLevel = 1;
                        // The node is added before it is filled, so it briefly shows empty values
                        // until UpdatePositionData runs.
                        AddPosition(positionDataCollection, TargetPosition);
                    }

                    if (TargetPosition != null)
                        UpdatePositionData(PositionUpdate, TargetPosition);
                    break;

                case 2: //ValueDate
                    FXPosition CcyPairPosition = positionDataCollection.FirstOrDefault(p => p.CCYPair == PositionUpdate.CCYPair);
                    if (CcyPairPosition != null)
                    {
                        TargetPosition = CcyPairPosition.ChildItems.FirstOrDefault(p => p.ValueDate == PositionUpdate.ValueDate);

                        try
                        {
                            // Child notifications stay suspended while the node is added and
                            // filled; the resume goes through BeginInvoke, so it runs after the
                            // current dispatcher call returns.
                            CcyPairPosition.ChildItems.SuspendNotifications();

                            if (TargetPosition == null)
                            {
                                TargetPosition = new FXPosition();
                                // The label is the formatted date; FormatData rewrites it on each
                                // reformat so a changed date format reaches existing nodes.
                                TargetPosition.GroupBy = FormatterBase.Instance.GetFormattedDate(PositionUpdate.ValueDate);
                                TargetPosition.GroupBySummaryLevel = 2;
                                TargetPosition.RootNode = CcyPairPosition;
                                AddPosition(CcyPairPosition.ChildItems, TargetPosition);
                            }

                            if (TargetPosition != null)
                                UpdatePositionData(PositionUpdate, TargetPosition);
                        }
                        finally
                        {
                            // Queued in finally so the child collection is resumed even when
                            // creating or filling the node throws.
                            dispatcher.BeginInvoke(resumeNotificationsDelegate, new Object[] { CcyPairPosition.ChildItems });
                        }
                    }
                    break;

                case 3: //Entity
                    // Messages without an account owner name are ignored, because that name is the
                    // node's key at this level.
                    if (!string.IsNullOrEmpty(PositionUpdate.AccountOwnerName))
                    {
                        FXPosition ccyPairNode = positionDataCollection.FirstOrDefault(p => p.CCYPair == PositionUpdate.CCYPair);
                        if (ccyPairNode != null && ccyPairNode.ChildItems != null)
                        {
                            FXPosition valueDateNode = ccyPairNode.ChildItems.FirstOrDefault(p => p.ValueDate == PositionUpdate.ValueDate);
                            if (valueDateNode != null)
                            {
                                // Matched on GroupBy, which at this level holds the raw account
                                // owner name.
                                TargetPosition = valueDateNode.ChildItems.FirstOrDefault(p => p.GroupBy == PositionUpdate.AccountOwnerName);

                                try
                                {
                                    valueDateNode.ChildItems.SuspendNotifications();

                                    if (TargetPosition == null)
                                    {
                                        TargetPosition = new FXPosition();
                                        TargetPosition.GroupBy = PositionUpdate.AccountOwnerName;
                                        TargetPosition.GroupBySummaryLevel = 3;
                                        TargetPosition.RootNode = valueDateNode;
                                        AddPosition(valueDateNode.ChildItems, TargetPosition);
                                    }

                                    if (TargetPosition != null)
                                        UpdatePositionData(PositionUpdate, TargetPosition);
                                }
                                finally
                                {
                                    dispatcher.BeginInvoke(resumeNotificationsDelegate, new Object[] { valueDateNode.ChildItems });
                                }

                            }
                        }
                    }
                    break;
            }
            return TargetPosition;
        }

        private void AddPosition(ObservableCollection<FXPosition> PositionCollection, FXPosition NewPosition)
        {
            PositionCollection.Add(NewPosition);
        }

        /// <summary>
        /// Copies every value field of the message over the node's previous values, then rebuilds
        /// all display text from them.
        /// </summary>
        private void UpdatePositionData(PositionMessage PositionUpdate, FXPosition PositionTarget)
        {
            if (PositionTarget == null)
                return;

            PositionTarget.RequestId = PositionUpdate.RequestId;
            PositionTarget.CCYPair = PositionUpdate.CCYPair;
            PositionTarget.ValueDate = PositionUpdate.ValueDate;
            PositionTarget.LongShort = PositionUpdate.LongShort;
            PositionTarget.NetAmount = PositionUpdate.NetAmount;
            PositionTarget.PositionRate = PositionUpdate.PositionRate;
            PositionTarget.AvgRate = PositionUpdate.AvgRate;
            PositionTarget.NetBuyAmount = PositionUpdate.NetBuyAmount;
            PositionTarget.AvgBuyRate = PositionUpdate.AvgBuyRate;
            PositionTarget.NetSellAmount = PositionUpdate.NetSellAmount;
            PositionTarget.AvgSellRate = PositionUpdate.AvgSellRate;
            PositionTarget.RealizedPNL = PositionUpdate.RealizedPNL;
            PositionTarget.UnRealizedPNL = PositionUpdate.UnRealizedPNL;
            PositionTarget.CloseRate = PositionUpdate.MarketRateToClose;
            PositionTarget.SpotMTMPNL = PositionUpdate.SpotMTMPNL;

            FormatData(PositionTarget);
        }

        /// <summary>
        /// Builds display strings from the numeric fields: amounts and PNL use the base currency's
        /// precision, rates use the pair's quote convention and variable currency, and each result
        /// passes through FormatNumber. Any exception, for example from a reference data lookup, is
        /// logged, and text fields after the failing step keep their earlier values.
        /// </summary>
        private void FormatData(FXPosition PositionObj)
        {
            if (PositionObj == null)
                return;

            try
            {
                CurrencyPair CCYPair = new CurrencyPair(PositionObj.CCYPair);
                FXRateBasis QuoteConvention = fxiRefData.GetQuoteConvention(PositionObj.CCYPair);

                string NetAmountString = Formatter.ApplyPrecision((double)PositionObj.NetAmount, fxiRefData.GetCurrencyPrecision(CCYPair.BaseCurrency));
                NetAmountString = Formatter.FormatNumber(NetAmountString);
                PositionObj.NetAmountText = NetAmountString;

                string PositionRateString = BrameVan.Portable.Finance.Utils.GetFormattedRate((double)PositionObj.PositionRate, QuoteConvention, CCYPair.VariableCurrency, false);
                PositionRateString = Formatter.FormatNumber(PositionRateString);
                PositionObj.PositionRateText = PositionRateString;

                string AvgRateString = BrameVan.Portable.Finance.Utils.GetFormattedRate((double)PositionObj.AvgRate, QuoteConvention, CCYPair.VariableCurrency, false);
                AvgRateString = Formatter.FormatNumber(AvgRateString);
                PositionObj.AvgRateText = AvgRateString;

                string NetBuyAmountString = Formatter.ApplyPrecision((double)PositionObj.NetBuyAmount, fxiRefData.GetCurrencyPrecision(CCYPair.BaseCurrency));
                NetBuyAmountString = Formatter.FormatNumber(NetBuyAmountString);
                PositionObj.NetBuyAmountText = NetBuyAmountString;

                string AvgBuyRateString = BrameVan.Portable.Finance.Utils.GetFormattedRate((double)PositionObj.AvgBuyRate, QuoteConvention, CCYPair.VariableCurrency, false);
                AvgBuyRateString = Formatter.FormatNumber(AvgBuyRateString);
                PositionObj.AvgBuyRateText = AvgBuyRateString;

                string NetSellAmountString = Formatter.ApplyPrecision((double)PositionObj.NetSellAmount, fxiRefData.GetCurrencyPrecision(CCYPair.BaseCurrency));
                NetSellAmountString = Formatter.FormatNumber(NetSellAmountString);
                PositionObj.NetSellAmountText = NetSellAmountString;

                string AvgSellRateString = BrameVan.Portable.Finance.Utils.GetFormattedRate((double)PositionObj.AvgSellRate, QuoteConvention, CCYPair.VariableCurrency, false);
                AvgSellRateString = Formatter.FormatNumber(AvgSellRateString);
                PositionObj.AvgSellRateText = AvgSellRateString;

                string RealizedPNLString = Formatter.ApplyPrecision((double)PositionObj.RealizedPNL, fxiRefData.GetCurrencyPrecision(CCYPair.BaseCurrency));
                RealizedPNLString = Formatter.FormatNumber(RealizedPNLString);

                // With client-side position management the text becomes the formatted number, a
                // space and the base currency code; an empty string stays empty.
                if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.UseClientSidePositionManagement && !string.IsNullOrEmpty(RealizedPNLString))
                    PositionObj.RealizedPNLText = RealizedPNLString + " " + CCYPair.BaseCurrency;
                else
                    PositionObj.RealizedPNLText = RealizedPNLString;

                string UnRealizedPNLString;
                // A null unrealized PNL shows as not applicable instead of a formatted number.
                if (PositionObj.UnRealizedPNL != null)
                {
                    UnRealizedPNLString = Formatter.ApplyPrecision((double)PositionObj.UnRealizedPNL, fxiRefData.GetCurrencyPrecision(CCYPair.BaseCurrency));
                    UnRealizedPNLString = Formatter.FormatNumber(UnRealizedPNLString);

                    if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.UseClientSidePositionManagement)
                        PositionObj.UnRealizedPNLText = UnRealizedPNLString + " " + CCYPair.BaseCurrency;
                    else
                        PositionObj.UnRealizedPNLText = UnRealizedPNLString;
                }
                else
                {
                    PositionObj.UnRealizedPNLText = NOT_APPLICABLE;
                }

                // Only value-date nodes with a real date are relabelled; the other levels keep the
                // GroupBy set when they were created.
                if (PositionObj.ValueDate != DateTime.MinValue && PositionObj.GroupBySummaryLevel == 2)
                {
                    PositionObj.GroupBy = FormatterBase.Instance.GetFormattedDate(PositionObj.ValueDate);
                }

                // The close rate is formatted as a price for the pair's name, not with the base
                // currency precision used for amounts.
                if (PositionObj.CloseRate != null)
                    PositionObj.CloseRateText = FormatterBase.Instance.GetFormattedPrice(PositionObj.CloseRate.Value, CCYPair.Name, true);
                else
                    PositionObj.CloseRateText = NOT_APPLICABLE;

                // Zero is shown as not applicable, the same as a missing value.
                if (PositionObj.SpotMTMPNL != null && PositionObj.SpotMTMPNL != 0)
                    PositionObj.SpotMTMPNLText = FormatterBase.Instance.GetFormattedValue((decimal)PositionObj.SpotMTMPNL, fxiRefData.GetCurrencyPrecision(CCYPair.BaseCurrency));
                else
                    PositionObj.SpotMTMPNLText = NOT_APPLICABLE;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at PositionDataStore.FormatData: ", ex);
            }
        }

        /// <summary>
        /// Calls EndEdit on each position in the list; null input does nothing.
        /// </summary>
        private void CommitPositionChanges(List<FXPosition> PositionsUpdated)
        {
            if (PositionsUpdated == null)
                return;

            for (int i = 0; i < PositionsUpdated.Count; i++)
                PositionsUpdated[i].EndEdit();
        }

        /// <summary>
        /// Walks the tree depth first through ChildItems so nodes at all three levels are
        /// reformatted; an exception ends the walk only at the level where it happened, is logged,
        /// and the outer levels go on.
        /// </summary>
        private void ApplySettings(ObservableCollection<FXPosition> PositionList)
        {
            try
            {
                foreach (FXPosition po in PositionList)
                {
                    this.FormatData(po);
                    if ((po.ChildItems != null) && po.ChildItems.Count > 0)
                    {
                        this.ApplySettings(po.ChildItems);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at PositionDataStore.ApplySettings: ", ex);
            }
        }

        /// <summary>
        /// Runs on the dispatcher; after resuming, bound views see the changes made while the
        /// collection was suspended.
        /// </summary>
        private void ResumeNotifications(RadObservableCollection<FXPosition> PositionList)
        {
            if (PositionList != null)
            {
                PositionList.ResumeNotifications();

                // fire notification suspension release event if position update is being processed
                if (PositionList == PositionDataCollection && updateReset != null)
                    updateReset.Set();
            }
        }

        #endregion

        #region Subscription Request Sending and Cancelling

        /// <summary>
        /// We may send a subscription request after cancelling an earlier subscription.
        /// The sequence and delay in sending requests may cause server to interpret that
        /// we are cancelling the latest request, so we retain the cancellation request for reposting.
        /// </summary>
        /// <param name="NewSubscriptionRequest"></param>
        /// <returns></returns>
        private PositionSubscriptionRequest GetPendingCancellationRequest(PositionSubscriptionRequest NewSubscriptionRequest)
        {
            // Looks first for a parked request with the same RequestId, then for the first one
            // IsSameAs the new request; returns null when none matches or on error.
            if (NewSubscriptionRequest == null)
                return null;

            PositionSubscriptionRequest Request = null;
            lock (collectionLock)
            {
                try
                {
                    if (pendingCancellationList.ContainsKey(NewSubscriptionRequest.RequestId))
                        return pendingCancellationList[NewSubscriptionRequest.RequestId];

                    // Dictionary order decides which of several equivalent parked requests is
                    // returned.
                    foreach (string RequestId in pendingCancellationList.Keys)
                    {
                        PositionSubscriptionRequest ActualRequest = pendingCancellationList[RequestId];
                        if (ActualRequest.IsSameAs(NewSubscriptionRequest))
                        {
                            Request = ActualRequest;
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at PositionDataStore.GetPendingCancellationRequest", ex);
                }
            }
            return Request;
        }

        /// <summary>
        /// Swaps a parked request back in as current and returns true only when it was removed from
        /// the parked list. A request already Unsubscribing returns false without any change.
        /// Example: with A current and B parked, activating B leaves B current and A parked.
        /// </summary>
        private bool ActivatePendingCancellationRequest(PositionSubscriptionRequest PendingSubscriptionRequest)
        {
            if (PendingSubscriptionRequest == null)
                return false;

            bool bActivated = false;

            lock (collectionLock)
            {
                try
                {
                    if (PendingSubscriptionRequest.Status == PositionSubscriptionStatus.Unsubscribing)
                        return bActivated;

                    if (pendingCancellationList.ContainsKey(PendingSubscriptionRequest.RequestId))
                        bActivated = pendingCancellationList.Remove(PendingSubscriptionRequest.RequestId);

                    if (bActivated && currentSubscription != null)
                        pendingCancellationList[currentSubscription.RequestId] = currentSubscription;

                    currentSubscription = PendingSubscriptionRequest;
                    MessageLogger.Instance.LogMessage(MessageLogTypes.INFORMATION, "Activated position subscription request pending for cancellation. Request Id: " + PendingSubscriptionRequest.RequestId);
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at PositionDataStore.ActivatePendingCancellationRequest", ex);
                }
            }
            return bActivated;
        }

        private void CancelSubscriptions()
        {
            if (pendingCancellationList == null || pendingCancellationList.Count == 0 || !GridAPIClient.Instance.GetConnectionState())
                return;

            // Each call starts a new dedicated thread, so callers, including the timer callback,
            // do not block on the lock or on the network sends.
            ThreadStart ts = new ThreadStart(CancelSubscriptionsAsync);
            Thread t = new Thread(ts);
            t.Start();
        }

        /// <summary>
        /// Picks parked requests to unsubscribe while holding the lock and sends them after
        /// releasing it, so response handlers that take the same lock are not held up by the sends.
        /// </summary>
        private void CancelSubscriptionsAsync()
        {
            List<PositionSubscriptionRequest> PendingCancellationRequests = new List<PositionSubscriptionRequest>();

            lock (collectionLock)
            {
                foreach (string RequestId in pendingCancellationList.Keys)
                {
                    PositionSubscriptionRequest Request = pendingCancellationList[RequestId];
                    // Any parked entry that was never sent, or is already being unsubscribed, ends
                    // the whole pass, and nothing collected so far is sent.
                    if (Request.Status == PositionSubscriptionStatus.NoRequestMade || Request.Status == PositionSubscriptionStatus.Unsubscribing)
                        return;

                    // Example: a failed unsubscribe stamped at T is skipped by passes before T+60
                    // s, and the first pass at or after T+60 s resends it.
                    if (Request.Status == PositionSubscriptionStatus.PendingUnsubscribe)
                    {
                        TimeSpan ts = new TimeSpan(DateTime.Now.Ticks);
                        double dTimeSinceLastUpdated = ts.TotalMilliseconds - Request.TimeLastUpdated;
                        
                        if (dTimeSinceLastUpdated < WAIT_TIME_TO_CANCEL_SUBSCRIPTION)
                            continue;
                    }

                    // Marked before sending, so later passes stop when they reach it until a
                    // response removes it or marks it PendingUnsubscribe.
                    Request.Status = PositionSubscriptionStatus.Unsubscribing;
                    PendingCancellationRequests.Add(Request);
                }
            }

            // Sends happen one after another on this thread; a response may arrive and change
            // status before the last send is made.
            for(int i = 0; i < PendingCancellationRequests.Count; i++)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.INFORMATION, "Cancelling position subscription " + PendingCancellationRequests[i].RequestId);
                if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.UseClientSidePositionManagement)
                    PositionService.GetInstance().CancelSubscription(PendingCancellationRequests[i]);
                else
                    GridAPIClient.Instance.CancelPositionSubscription(PendingCancellationRequests[i]);
            }
        }

        /// <summary>
        /// Resends the current subscription after a failure response; MonitorSubscriptions calls it
        /// every second.
        /// </summary>
        private void RetrySubscription()
        {
            if (currentSubscription == null || !GridAPIClient.Instance.GetConnectionState())
                return;

            bool bRetry = false;
            lock (collectionLock)
            {
                // Example: a failure stamped at T is not retried by ticks before T+10,000 ms; the
                // first tick after that resets the status to NoRequestMade and resends, and a new
                // failure restarts the wait.
                if (currentSubscription.Status != PositionSubscriptionStatus.SubscriptionFailed)
                    return;

                TimeSpan ts = new TimeSpan(DateTime.Now.Ticks);
                double dTimeSinceLastUpdated = ts.TotalMilliseconds - currentSubscription.TimeLastUpdated;
                if (dTimeSinceLastUpdated >= WAIT_TIME_TO_RETRY_SUBSCRIPTION)
                {
                    currentSubscription.Status = PositionSubscriptionStatus.NoRequestMade;
                    bRetry = true;
                }
            }

            // The retry goes to the same source that MakeSubscription would have used.
            if (bRetry)
            {
                if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.UseClientSidePositionManagement)
                    PositionService.GetInstance().Subscribe(currentSubscription);
                else
                    GridAPIClient.Instance.SubscribeForPositionUpdates(currentSubscription);
            }
        }

        /// <summary>
        /// Timer callback on a thread-pool thread; the retry runs first, then the cancellation pass
        /// is started on its own new thread.
        /// </summary>
        private void MonitorSubscriptions(object state)
        {
            this.RetrySubscription();

            this.CancelSubscriptions();
        }
        #endregion
    }
}
