/*
 * Passes user order actions (cancel, suspend/resume, Fill@Mkt, submit) to GridAPIClient and keeps
 * the matching Order objects and UI in step. Each action finds the order in the order book, checks
 * its state, and changes flags or state under the order's SyncObject. NotifyOrderUpdateProperties
 * then runs EndEdit on the UI dispatcher before the request goes out. A Fill@Mkt on an open order
 * is parked in fillAtMktRequestsDictionary while the order is cancelled. SubmitFillAtMktOrder
 * later takes it out and, if the order ended Cancelled or PartiallyFilledCancelled, submits a
 * replacement for the unfilled amount. Suspend/resume sets an in-progress flag that the failure
 * handler clears before raising OrderSuspendResumeResponseReceived.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using BrameVan.Portable.GridAPI;
using BrameVan.Common.GridAPI;
using BrameVan.Common.Data;
using BrameVan.Common.RefData;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using System.Windows;
using System.Windows.Threading;
using BrameVan.Common.Utils;

namespace BrameVan.Common.OrderManagement
{
    /// <summary>
    /// Abstract base: subclasses supply InstanceName and the OrderBook they manage, and share the
    /// cancel, suspend/resume and Fill@Mkt flow below.
    /// </summary>
    public abstract class OrderBookManager
    {
        #region Events

        #region OrderSuspendResumeResponseReceived

        /// <summary>
        /// Raised only by HandleOrderSuspendResumeFailure, after the order's in-progress flag has
        /// been cleared and the UI notified.
        /// </summary>
        public event SuspendResumeOrderAckEventHandler OrderSuspendResumeResponseReceived;

        #endregion

        #endregion

        #region Members

        #region Protected

        /// <summary>
        /// Appended after a "|" to the log messages so entries show which manager instance wrote
        /// them.
        /// </summary>
        protected abstract string InstanceName { get; }
        protected OrderBook orderBook;

        /// <summary>
        /// Fill@Mkt requests keyed by OrderId, waiting for their order's cancellation;
        /// HandleFillAtMarketRequest refuses a second request for a key already here, so each order
        /// has at most one.
        /// </summary>
        protected Dictionary<string, FillAtMarketRequest> fillAtMktRequestsDictionary;
        /// <summary>
        /// Guards cancelledLoopOrderLinkIds; every write to the set in this class takes this lock.
        /// </summary>
        protected object cancelledLoopIdsLock = new object();
        /// <summary>
        /// Link ids of loop orders that have been asked to cancel, filled by
        /// AddLinkIdToCancellationList.
        /// </summary>
        protected HashSet<string> cancelledLoopOrderLinkIds;

        #endregion

        #endregion

        #region Constructor

        public OrderBookManager(OrderBook OrderBookInstance)
        {
            this.orderBook = OrderBookInstance;
            // The book is emptied on construction, so building a manager discards any orders it
            // already held.
            this.orderBook.Clear();

            this.fillAtMktRequestsDictionary = new Dictionary<string, FillAtMarketRequest>();
            this.cancelledLoopOrderLinkIds = new HashSet<string>();
        }

        #endregion

        #region Public Methods

        #region Order Cancellation Management

        /// <summary>
        /// To handle order cancellation request
        /// </summary>
        /// <param name="OrderCancelEventArgsObj"></param>
        public void CancelOrder(OrderCancelEventArgs OrderCancelEventArgsObj)
        {
            // A missing argument or empty id is ignored without logging.
            if (OrderCancelEventArgsObj == null
                || string.IsNullOrEmpty(OrderCancelEventArgsObj.OrderId))
                return;

            // CanCancelOrder logs and refuses missing, closed or pre-rate-final orders, so the
            // second lookup below finds a non-null order.
            if (!this.CanCancelOrder(OrderCancelEventArgsObj))
                return;

            Order OrderObj = this.orderBook.GetOrderByOrderId(OrderCancelEventArgsObj.OrderId);

            // The loop link id is recorded before the state change, so it is kept even if the
            // order closes before the lock below is taken.
            if (OrderObj.ExecutionStrategyType == OrderTypes.Loop)
            {
                this.AddLinkIdToCancellationList(OrderObj.LoopOrderLinkId);
            }

            // The state is changed under SyncObject so an order closed by another thread is not
            // moved back to PendingCancellation.
            lock (OrderObj.SyncObject)
            {
                if (!OrderObj.IsClosed)
                {
                    OrderObj.OrderState = OrderStates.PendingCancellation;
                }
            }

            // If the order closed in the meantime its state is not PendingCancellation, and the
            // attempt is only logged.
            if (OrderObj.OrderState == OrderStates.PendingCancellation)
            {
                // EndEdit is given these names so change notices fire for the state and for the
                // cancel and Fill@Mkt permissions.
                List<string> propertiesList = new List<string>();
                propertiesList.Add(Order.FNAME_ORDERSTATE);
                propertiesList.Add(Order.FNAME_ALLOWCANCEL);
                propertiesList.Add(Order.FNAME_ALLOWFILLATMARKET);

                this.NotifyOrderUpdateProperties(OrderObj, propertiesList);

                OrderCancellationRequest OrderCancellationRequestObj = new OrderCancellationRequest { OrderId = OrderObj.OrderId };
                MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "Sending order cancellation request to GridAPIClient, OrderId: " + OrderObj.OrderId + "|" + InstanceName);
                // The request carries only the OrderId; a failed result comes back through
                // HandleOrderCancellationFailure.
                GridAPIClient.Instance.CancelOrder(OrderCancellationRequestObj);
                this.orderBook.NotifyOrderUpdate(OrderObj.OrderId);
                this.orderBook.NotifyOpenOrdersCountChanged();
            }
            else
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "Can't cancel Order,  OrderId:" + OrderCancelEventArgsObj.OrderId + " OrderState: " + OrderObj.OrderState.ToString() + "|" + InstanceName);
            }
        }

        #endregion

        #region Order Suspend/Resume handling

        /// <summary>
        /// To handle order suspend/resume request
        /// </summary>
        /// <param name="EventArgs"></param>
        public void HandleOrderSuspendResumeRequest(SupendResumeRequestEventArgs EventArgs)
        {
            if (EventArgs == null
                || string.IsNullOrEmpty(EventArgs.OrderId))
                return;

            Order OrderObj = this.orderBook.GetOrderByOrderId(EventArgs.OrderId);
            // SuspendResumeIsInProgress blocks repeat requests until it is cleared; in this class
            // only HandleOrderSuspendResumeFailure clears it.
            if (OrderObj == null
                || OrderObj.IsClosed
                || OrderObj.SuspendResumeIsInProgress)
                return;

            // Redundant actions are ignored: Suspend on an order already Suspended, or Resume on
            // an order in any other state, for example a Resume on a working order.
            if (EventArgs.SuspendResumeAction == SuspendResumeActions.Suspend
                && OrderObj.OrderState == OrderStates.Suspended)
                return;
            if (EventArgs.SuspendResumeAction == SuspendResumeActions.Resume
                && OrderObj.OrderState != OrderStates.Suspended)
                return;

            List<string> UpdatedProperties = new List<string>();
            lock (OrderObj.SyncObject)
            {
                // Pending property names are copied before BeginEdit and again after the flag is
                // set, so earlier and new changes are both reported. Clearing inside the lock
                // keeps the next edit from resending them.
                UpdatedProperties.AddRange(OrderObj.UpdatedProperties);
                OrderObj.BeginEdit();
                OrderObj.SuspendResumeIsInProgress = true;
                UpdatedProperties.AddRange(OrderObj.UpdatedProperties);
                OrderObj.UpdatedProperties.Clear();
            }

            // The list is a local copy, so the clear above cannot empty it if EndEdit is deferred
            // to the dispatcher.
            this.NotifyOrderUpdateProperties(OrderObj, UpdatedProperties);

            this.orderBook.NotifyOrderUpdate(OrderObj.OrderId);

            OrderSuspendResumeRequest OrderSuspendResumeRequestObj = new OrderSuspendResumeRequest { OrderId = EventArgs.OrderId };
            OrderSuspendResumeRequestObj.SuspendResumeAction = EventArgs.SuspendResumeAction;
            // The FXIView from the caller is passed through unchanged to the GridAPI request.
            OrderSuspendResumeRequestObj.FXIView = EventArgs.FXIView;

            if (EventArgs.SuspendResumeAction == SuspendResumeActions.Suspend)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "Dispatching Suspend Request to GridAPI. OrderId: " + EventArgs.OrderId + "|" + this.InstanceName);
                GridAPIClient.Instance.SuspendOrder(OrderSuspendResumeRequestObj);
            }
            else
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "Dispatching Resume Request to GridAPI. OrderId: " + EventArgs.OrderId + "|" + this.InstanceName);
                GridAPIClient.Instance.ResumeOrder(OrderSuspendResumeRequestObj);
            }
        }

        #endregion

        #region Fill@Mkt Order Management

        /// <summary>
        /// To handle Fill @ Mkt Request
        /// </summary>
        /// <param name="FillAtMarketRequestObj"></param>
        public void HandleFillAtMarketRequest(FillAtMarketRequest FillAtMarketRequestObj)
        {
            if (FillAtMarketRequestObj == null)
                return;

            if (string.IsNullOrEmpty(FillAtMarketRequestObj.OrderId)
                || FillAtMarketRequestObj.OrderRequestObj == null)
                return;

            // A repeat request for an order whose Fill@Mkt is already waiting is dropped; this
            // check reads the dictionary without its lock.
            if (this.fillAtMktRequestsDictionary.ContainsKey(FillAtMarketRequestObj.OrderId))
                return;

            Order OrderObj = this.orderBook.GetOrderByOrderId(FillAtMarketRequestObj.OrderId);
            if (OrderObj == null)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "Order not found in OrderBook. Fill @ Mkt order is not submitted. Order Id:" + FillAtMarketRequestObj.OrderId + "|" + this.InstanceName);
                return;
            }

            // Orders that can no longer be cancelled are replaced at once only when Rejected or
            // Expired; any other closed or pre-rate-final state drops the request.
            if (OrderObj.IsClosed
                || OrderObj.InPreRateFinalState)
            {
                if (((OrderObj.OrderState == OrderStates.Rejected
                    || OrderObj.OrderState == OrderStates.Expired)))
                {
                    // SubmitFillAtMarketOrder sets FillAtMktRequested, so a second Fill@Mkt on
                    // this order is logged and ignored.
                    this.SubmitFillAtMarketOrder(FillAtMarketRequestObj, OrderObj);

                    //To update the toolbar, as the Fill@Mkt button might no longer be needed.
                    OrderObj.EndEdit(new List<string> { Order.FNAME_ALLOWFILLATMARKET });
                    this.orderBook.NotifyOrderUpdate(OrderObj.OrderId);
                }
                return;
            }
            else
            {
                // Open orders are not replaced yet: the request is stored first, then the order is
                // cancelled, and the replacement waits for SubmitFillAtMktOrder.
                lock (this.fillAtMktRequestsDictionary)
                {
                    this.fillAtMktRequestsDictionary[FillAtMarketRequestObj.OrderId] = FillAtMarketRequestObj;
                }
                // The stored entry stays in the dictionary until SubmitFillAtMktOrder removes it,
                // whatever CancelOrder decides.
                this.CancelOrder(new OrderCancelEventArgs { OrderId = FillAtMarketRequestObj.OrderId });

                // For an OUO pair the other leg is cancelled as well, with no Fill@Mkt request of
                // its own, so no replacement is sent for it.
                if (!string.IsNullOrEmpty(OrderObj.OUOGroupId))
                {
                    Order OtherLegOrderObj = this.orderBook.GetTPSLOrderOtherLeg(OrderObj);
                    if (OtherLegOrderObj != null && (!OtherLegOrderObj.IsClosed))
                        this.CancelOrder(new OrderCancelEventArgs { OrderId = OtherLegOrderObj.OrderId });
                }
            }
        }

        #endregion

        #region Multiple orders Suspend/Resume

        /// <summary>
        /// To handle bulk order suspend/resume request
        /// </summary>
        /// <param name="EventArgs"></param>
        public void HandleOrdersSuspendResumeRequest(SupendResumeRequestEventArgs EventArgs)
        {
            if (EventArgs == null)
                return;

            // Ids are gathered first with the same filters as the single-order handler. Each task
            // then repeats those checks, because state can change before it runs.
            List<Order> openOrdersList = this.orderBook.GetAllOpenOrders();
            List<string> orderIdsList = new List<string>();
            foreach (var orderObj in openOrdersList)
            {
                if (orderObj != null
                    && !orderObj.IsClosed
                    && (!orderObj.SuspendResumeIsInProgress))
                {
                    if (EventArgs.SuspendResumeAction == SuspendResumeActions.Suspend
                        && orderObj.OrderState == OrderStates.Suspended)
                        continue;
                    if (EventArgs.SuspendResumeAction == SuspendResumeActions.Resume
                        && orderObj.OrderState != OrderStates.Suspended)
                        continue;

                    orderIdsList.Add(orderObj.OrderId);
                }
            }

            foreach (var orderId in orderIdsList)
            {
                // One thread-pool task per order; tasks are not awaited and may run in any order.
                // Each builds its own event args from the shared action and FXIView.
                Task.Factory.StartNew(() => { this.HandleOrderSuspendResumeRequest(new SupendResumeRequestEventArgs { FXIView = EventArgs.FXIView, OrderId = orderId, SuspendResumeAction = EventArgs.SuspendResumeAction }); });
            }
        }

        #endregion

        #region Order Submission Handling

        /// <summary>
        /// To handle Submit Order request
        /// </summary>
        /// <param name="OrderRequestObj"></param>
        public void SubmitOrder(OrderRequest OrderRequestObj)
        {
            // The request is registered in the ESP order book, whichever book this manager holds,
            // before it is sent.
            OrderBook.ESPOrderBookInstance.AddOrderRequest(OrderRequestObj);
            MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "Submitting Order: " + OrderRequestObj.ClientOrderId + "|" + OrderRequestObj.CcyPair + "|" + OrderRequestObj.BuySell.ToString() + "|" + Converter.ConvertToString(OrderRequestObj.OrderAmount) + "|" + OrderRequestObj.TradeChannel);
            GridAPIClient.Instance.SubmitOrder(OrderRequestObj);
        }

        #endregion

        #region Order Cancellation Failure Handling

        /// <summary>
        /// To handle order cancellation failure
        /// </summary>
        /// <param name="e"></param>
        public void HandleOrderCancellationFailure(OrderCancellationAckEventArgs e)
        {
            if (e == null)
                return;

            // Only failures change the book; a successful ack is just logged.
            if (!e.Successful)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "Order cancellation Failed for OrderId: " + e.OrderObj.OrderId + "|" + this.InstanceName);
                // The failure is matched in the book by ClientOrderId rather than OrderId.
                this.orderBook.ProcessOrderCancellationFailure(e.OrderObj.ClientOrderId);
            }
            else
                MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "Order cancellation successful for OrderId: " + e.OrderObj.OrderId + "|" + this.InstanceName);
        }

        #endregion

        #region Order Suspend/Resume Failure Handling

        /// <summary>
        /// To handle order suspend/resume failure
        /// </summary>
        /// <param name="EventArgs"></param>
        public void HandleOrderSuspendResumeFailure(SuspendResumeOrderAckEventArgs EventArgs)
        {
            if (EventArgs == null)
                return;

            Order OrderObj = this.orderBook.GetOrderByOrderId(EventArgs.OrderId);
            // A closed order keeps its flag and no event is raised.
            if (OrderObj == null
                || OrderObj.IsClosed)
                return;

            List<string> UpdatedProperties = new List<string>();
            lock (OrderObj.SyncObject)
            {
                UpdatedProperties.AddRange(OrderObj.UpdatedProperties);
                OrderObj.BeginEdit();
                // Clearing the flag lets the order be suspended or resumed again.
                OrderObj.SuspendResumeIsInProgress = false;
                UpdatedProperties.AddRange(OrderObj.UpdatedProperties);
                OrderObj.UpdatedProperties.Clear();
            }

            this.NotifyOrderUpdateProperties(OrderObj, UpdatedProperties);

            this.orderBook.NotifyOrderUpdate(OrderObj.OrderId);

            if (this.OrderSuspendResumeResponseReceived != null)
                this.OrderSuspendResumeResponseReceived(this, EventArgs);
        }

        #endregion

        #region Cancel Loop Orders

        public void CancelLoopOrders()
        {
            // Users without loop-order permission cannot cancel loop orders this way.
            if (!AppData.UserPermissionsObj.ShowLoopOrders)
                return;

            try
            {
                // Orders are read from the ESP order book, while CancelOrder looks each one up
                // again in this manager's own book.
                var openOrders = OrderBook.ESPOrderBookInstance.GetAllOpenOrders();

                // Targets are collected before any cancel, so the loop does not run while cancels
                // change order state.
                var loopOrdersToKill = new List<OrderCancelEventArgs>();

                foreach(var order in openOrders)
                {
                    if(order.ExecutionStrategyType == OrderTypes.Loop)
                    {
                        // Each cancel is marked as the logged-in user's order.
                        loopOrdersToKill.Add(new OrderCancelEventArgs { IsLoggedInUserOrder = true, OrderId = order.OrderId });
                    }

                }

                foreach (var orderEvent in loopOrdersToKill)
                {
                    this.CancelOrder(orderEvent);
                }
            }
            catch (Exception ex)
            {
                // An exception is logged and swallowed; orders not yet reached are left
                // uncancelled.
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OrderBookManager.CancelAllActiveLoopOrders", ex);
            }
        }

        #endregion

        #endregion

        #region Protected Methods

        protected void SubmitFillAtMarketOrder(FillAtMarketRequest FillAtMktRequestObj, Order OrderObj)
        {
            if (FillAtMktRequestObj == null || OrderObj == null)
                return;

            // FillAtMktRequested allows at most one replacement per order, however many paths
            // reach here.
            if (OrderObj.FillAtMktRequested)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "Fill@Mkt order request for OrderId:" + OrderObj.OrderId + " is ignored. ViewId:" + FillAtMktRequestObj.OrderRequestObj.ViewId + "|" + InstanceName);
                return;
            }

            OrderObj.FillAtMktRequested = true;
            OrderRequest OrderRequestObj = FillAtMktRequestObj.OrderRequestObj;
            // The replacement is sized to what was never filled. For example, an order of
            // 5,000,000 with 2,000,000 filled gives 3,000,000, and MaxShowSize set to the same
            // value shows the whole amount.
            OrderRequestObj.OrderAmount = OrderObj.UnfilledAmountReceived;
            //To handle Total order amount scenario
            OrderRequestObj.MaxShowSize = OrderObj.UnfilledAmountReceived;

            MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "Fill@Mkt order request: " + OrderRequestObj.CcyPair + "|" + OrderRequestObj.BuySell.ToString() + "|" + Converter.ConvertToString(OrderRequestObj.OrderAmount) + "|" + OrderRequestObj.DealtCcy + "|" + InstanceName);
            // Only a limit request that is not pure market gets a market range: the configured
            // Fill@Mkt range for the pair and amount, scaled in a fast market. For example, 0.0005
            // with a multiplier of 2 gives 0.001.
            if (OrderRequestObj.OrderType == OrderTypes.Limit
                && !OrderRequestObj.PureMarketOrder)
            {
                var options = AppData.OptionsObj as BrameVan.Common.RefData.Options;
                var executionRange = options.FXIOptionsObj.GetExecutionRange(OrderRequestObj.CcyPair, Convert.ToDouble(OrderRequestObj.OrderAmount));
                decimal defaultEspMarketRange = (decimal)executionRange.FillAtMarketRange;
                if (AppData.IsFastMarketEnabled)
                {
                    defaultEspMarketRange *= (decimal)options.FXIOptionsObj.FastMarketMultiplier;
                }
                OrderRequestObj.MarketRange = defaultEspMarketRange;
            }

            // The caller's OrderRequest object is changed in place and then submitted.
            this.SubmitOrder(OrderRequestObj);
        }

        protected Dispatcher GetDispatcher()
        {
            Dispatcher dispatcher = null;
            // Application.Current's dispatcher, the UI thread that order edits are completed on.
            dispatcher = Application.Current.Dispatcher;

            return dispatcher;
        }

        protected void NotifyOrderUpdateProperties(Order OrderObj, List<string> PropertiesList)
        {
            Dispatcher dispatcher = this.GetDispatcher();
            // Off the UI thread the method queues itself on the dispatcher with the same arguments
            // and returns at once, so EndEdit runs later on the UI thread.
            if (!dispatcher.CheckAccess())
            {
                dispatcher.BeginInvoke(new UpdateOrderDelegate(this.NotifyOrderUpdateProperties), new object[] { OrderObj, PropertiesList });
                return;
            }

            OrderObj.EndEdit(PropertiesList);
        }

        protected bool CanCancelOrder(OrderCancelEventArgs OrderCancelEventArgsObj)
        {
            // Used by CancelOrder as a gate; each refusal is logged with the reason.
            Order OrderObj = this.orderBook.GetOrderByOrderId(OrderCancelEventArgsObj.OrderId);
            if (OrderObj == null)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "Order not found in OrderBook, OrderId:" + OrderCancelEventArgsObj.OrderId + "|" + this.InstanceName);
                return false;
            }
            if (OrderObj.IsClosed
                || OrderObj.InPreRateFinalState)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "Can't cancel Order,  OrderId:" + OrderCancelEventArgsObj.OrderId + " OrderState: " + OrderObj.OrderState.ToString() + "|" + this.InstanceName);
                return false;
            }
            return true;
        }

        protected void SubmitFillAtMktOrder(Order OrderObj)
        {
            FillAtMarketRequest FillAtMktRequestObj = null;

            // Whatever the order's final state, a waiting request is removed here, so it is used
            // at most once.
            if (this.fillAtMktRequestsDictionary.ContainsKey(OrderObj.OrderId))
            {
                lock (this.fillAtMktRequestsDictionary)
                {
                    FillAtMktRequestObj = this.fillAtMktRequestsDictionary[OrderObj.OrderId];
                    this.fillAtMktRequestsDictionary.Remove(OrderObj.OrderId);
                }
            }

            // A replacement is sent only if the order really ended cancelled; if it filled first,
            // the waiting request is dropped.
            if (OrderObj.OrderState == OrderStates.Cancelled
                || OrderObj.OrderState == OrderStates.PartiallyFilledCancelled)
            {
                if (FillAtMktRequestObj != null)
                    this.SubmitFillAtMarketOrder(FillAtMktRequestObj, OrderObj);
            }
        }

        protected void UpdateOrderAllowAmendState(string OrderId)
        {
            Order OrderObj = this.orderBook.GetOrderByOrderId(OrderId);

            // Once one leg of an OUO pair has any fill, amending the other leg is disabled. For
            // example, a take-profit leg with 1,000,000 filled makes its stop-loss leg
            // non-amendable.
            if (!string.IsNullOrEmpty(OrderObj.OUOGroupId) && OrderObj.FilledAmountReceived != 0)
            {
                Order OCOOrderObj = this.orderBook.GetTPSLOrderOtherLeg(OrderObj);

                if (null != OCOOrderObj)
                {
                    // The AllowAmend check skips the lock, the log and the UI notice when amend is
                    // already off.
                    if (OCOOrderObj.AllowAmend)
                    {
                        lock (OCOOrderObj.SyncObject)
                        {
                            OCOOrderObj.DisableOCOOrderAmend();
                        }
                        MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "Disabling Order Amendent for OCO order: " + OCOOrderObj.OrderId);
                        this.NotifyOrderUpdateProperties(OCOOrderObj, new List<String>() { Order.FNAME_ALLOWAMEND });
                    }
                }
            }

        }

        protected void AddLinkIdToCancellationList(string LoopOrderLinkId)
        {
            // Orders without a link id are not recorded.
            if (string.IsNullOrEmpty(LoopOrderLinkId))
                return;

            lock (this.cancelledLoopIdsLock)
            {
                // Duplicate link ids are not added, so each appears once in the set.
                if (!this.cancelledLoopOrderLinkIds.Contains(LoopOrderLinkId))
                    this.cancelledLoopOrderLinkIds.Add(LoopOrderLinkId);
            }
        }

        #endregion
    }
}
