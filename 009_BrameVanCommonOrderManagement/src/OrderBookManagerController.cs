/*
 * Routes order actions between two managers: one for the logged-in trader's own orders, and one
 * for the chief dealer's view of other users' orders. The trader manager is always created. The
 * chief dealer manager exists only if the user had the ViewOrdersForOrganization permission when
 * this controller was built. Requests are dispatched on their IsLoggedInUserOrder flag. Server
 * acknowledgements from GridAPIClient are received through four event handlers, which
 * InitializePostLogin attaches and Clear detaches. A failed acknowledgement goes to whichever book
 * holds the order id, and the trader's book is checked first.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.GlobalData;
using BrameVan.Common.Data;
using BrameVan.Common.GridAPI;
using BrameVan.Portable.Utils;
using BrameVan.Common.RefData;

namespace BrameVan.Common.OrderManagement
{
    public class OrderBookManagerController
    {
        #region Private Members
        /// <summary>
        /// Created in the constructor and never reassigned, so it is never null once construction
        /// finishes.
        /// </summary>
        TraderOrderBookManager traderOrderBookManager; 

        /// <summary>
        /// Stays null when the permission is missing, and every use below checks for null first.
        /// The permission is read only once, so a later change to it has no effect on this
        /// instance.
        /// </summary>
        ChiefDealerOrderBookManager cdOrderBookManager;
        #endregion

        /// <summary>
        /// REturns instances of OrderBookManager.
        /// Trader's OrderBookManager Will always exist. 
        /// CD's OrderBookManager, will exist only if the logged in user has CD permissions
        /// </summary>
        public OrderBookManagerController()
        {
            traderOrderBookManager = new TraderOrderBookManager();
            // If this permission is off, requests for other users' orders are dropped silently by
            // the routing methods below.
            if(AppData.UserPermissionsObj.ViewOrdersForOrganization)
                cdOrderBookManager = new ChiefDealerOrderBookManager(); 
        }
        #region Public methods
        /// <summary>
        ///  Initializations that need to happen after login or in case of reconnection
        /// </summary>
        public void InitializePostLogin()
        {
            // Removing event handlers to prevent duplication of event subscription.
            try
            {
                // Each handler is removed before it is added. For a standard event, removing a
                // handler that is not attached does nothing, so calling this again after a
                // reconnection still leaves exactly one subscription per event.
                GridAPIClient.Instance.OrderCancellationAcknowledged -= OnOrderCancellationAcknowledged;
                GridAPIClient.Instance.ResumeOrderRequestAcknowledged -= OnResumeOrderRequestAcknowledged;
                GridAPIClient.Instance.SuspendOrderRequestAcknowledged -= OnSuspendOrderRequestAcknowledged;
                GridAPIClient.Instance.OrderAmendmentRequestAcknowledged -= OnOrderAmendmentRequestAcknowledged;
            }
            finally
            {
                // These run in finally, so the handlers are re-attached even if a removal throws,
                // though that exception still propagates to the caller.
                GridAPIClient.Instance.OrderCancellationAcknowledged += OnOrderCancellationAcknowledged;
                GridAPIClient.Instance.ResumeOrderRequestAcknowledged += OnResumeOrderRequestAcknowledged;
                GridAPIClient.Instance.SuspendOrderRequestAcknowledged += OnSuspendOrderRequestAcknowledged;
                GridAPIClient.Instance.OrderAmendmentRequestAcknowledged += OnOrderAmendmentRequestAcknowledged;
            }

            // The managers are initialised after the acknowledgement handlers are attached. The
            // chief dealer manager is initialised only if it exists.
            traderOrderBookManager.InitializePostLogin();
            if (cdOrderBookManager != null)
                cdOrderBookManager.InitializePostLogin();

        } 
        #endregion

        #region SubmitOrder
        /// <summary>
        /// To Submit an order request. Will be invoked by both Trader and CD
        /// </summary>
        /// <param name="OrderRequestObj"></param>
        public void SubmitOrder(OrderRequest OrderRequestObj)
        {
            // Every submission goes through the trader manager, whoever submits it, and the chief
            // dealer manager takes no part.
            traderOrderBookManager.SubmitOrder(OrderRequestObj);
        }

        public void SubmitOrderBatch(List<OrderRequest> OrderRequests)
        {
            // Batch submission takes the same path as single orders, with the whole list passed on
            // to the trader manager.
            traderOrderBookManager.SubmitOrderBatch(OrderRequests);
        } 
        #endregion

        #region Cancel Orders
        public void CancelOrder(OrderCancelEventArgs OrderCancelEventArgsObj)
        {

            // The user's own orders go to the trader manager and all other orders go to the chief
            // dealer manager. If there is no chief dealer manager, cancelling another user's order
            // does nothing and logs nothing.
            if (OrderCancelEventArgsObj.IsLoggedInUserOrder)
            {
                traderOrderBookManager.CancelOrder(OrderCancelEventArgsObj);
            }
            else if ((cdOrderBookManager != null) && (!OrderCancelEventArgsObj.IsLoggedInUserOrder))
            {
                cdOrderBookManager.CancelOrder(OrderCancelEventArgsObj);
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// To Cancel all orders
        /// </summary>
        public void CancelAllOrders()
        {
            // This covers only the trader's side: first its own orders are cancelled, then its
            // loop orders are marked. The chief dealer manager is not touched.
            traderOrderBookManager.CancelAllOrders();
            traderOrderBookManager.MarkLoopOrdersForCancellation();
        }

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// To Cancel all orders
        /// </summary>
        public void CancelAllOrgOrders()
        {
            // Organisation-wide cancellation only marks loop orders, through the trader manager,
            // and only when ShowLoopOrders is set. Without that permission the call has no effect.
            if (AppData.UserPermissionsObj.ShowLoopOrders)
            {
                traderOrderBookManager.MarkLoopOrdersForCancellation();
            }
        } 
        #endregion

        #region Functions to handle in/complete Clear
        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// To Clear order books
        /// </summary>
        public void Clear()
        {
            // Any exception raised while detaching handlers is logged at DEBUG and swallowed, so
            // clearing the books below still happens.
            try
            {
                if (GridAPIClient.Instance != null)
                {
                    GridAPIClient.Instance.OrderCancellationAcknowledged -= OnOrderCancellationAcknowledged;
                    GridAPIClient.Instance.ResumeOrderRequestAcknowledged -= OnResumeOrderRequestAcknowledged;
                    GridAPIClient.Instance.SuspendOrderRequestAcknowledged -= OnSuspendOrderRequestAcknowledged;
                    GridAPIClient.Instance.OrderAmendmentRequestAcknowledged -= OnOrderAmendmentRequestAcknowledged;
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "Exception at OrderBookManagerController.Clear", ex);
            }
            // The books are cleared after the handlers are detached, so acknowledgements that
            // arrive later are no longer routed into the emptied books.
            traderOrderBookManager.Clear();
            if (cdOrderBookManager != null)
                cdOrderBookManager.Clear();
        } 
        #endregion

        #region Functions to handle Filltype
        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// To Fill at Market
        /// </summary>
        /// <param name="FillAtMarketRequestObj"></param>
        public void HandleFillAtMarketRequest(FillAtMarketRequest FillAtMarketRequestObj)
        {

            // This uses the same ownership routing as CancelOrder. A request for another user's
            // order is ignored when the chief dealer manager is absent.
            if (FillAtMarketRequestObj.IsLoggedInUserOrder)
            {
                traderOrderBookManager.HandleFillAtMarketRequest(FillAtMarketRequestObj);
            }
            else if ((cdOrderBookManager != null) && (!FillAtMarketRequestObj.IsLoggedInUserOrder))
            {
                cdOrderBookManager.HandleFillAtMarketRequest(FillAtMarketRequestObj);
            }
        }
        #endregion

        /// <summary>
        /// To Suspend/Resume Order
        /// </summary>
        /// <param name="EventArgs"></param>
        public void HandleOrderSuspendResumeRequest(SupendResumeRequestEventArgs EventArgs)
        {
            // Single-order suspend or resume uses the same routing. The chief dealer manager is
            // only reached for orders that are not the user's own.
            if (EventArgs.IsLoggedInUserOrder)
            {
                traderOrderBookManager.HandleOrderSuspendResumeRequest(EventArgs);
            }
            else if (!EventArgs.IsLoggedInUserOrder && cdOrderBookManager != null)
            {
                cdOrderBookManager.HandleOrderSuspendResumeRequest(EventArgs);
            }
        }

        /// <summary>
        /// To Suspend/Resume Orders
        /// </summary>
        /// <param name="EventArgs"></param>
        public void HandleOrdersSuspendResumeRequest(SupendResumeRequestEventArgs EventArgs)
        {
            // Unlike the single-order version, the trader manager always gets the batch request.
            // When the flag is false and the chief dealer manager exists, that manager gets the
            // same request as well, so both act on it.
            traderOrderBookManager.HandleOrdersSuspendResumeRequest(EventArgs);
            if (cdOrderBookManager != null && EventArgs.IsLoggedInUserOrder == false)
                cdOrderBookManager.HandleOrdersSuspendResumeRequest(EventArgs);
        }



        #region Order Cancelled/Filled 
        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// To process the Order cancellation response
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOrderCancellationAcknowledged(object sender, OrderCancellationAckEventArgs e)
        {
            // A null argument is ignored. After this check the code reads e.OrderObj.OrderId
            // without checking OrderObj for null.
            if (e == null)
                return;

            // On a reject, the order id is first looked up in the trader book. Only if it is not
            // found there is the chief dealer book tried, and only when that manager exists. An id
            // present in both books is handled by the trader manager alone.
            if (e.Successful == false)                 // For rejects
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Order cancellation Failed for OrderId: " + e.OrderObj.OrderId);

                if (OrderBook.ESPOrderBookInstance.GetOrderByOrderId(e.OrderObj.OrderId) != null)
                {
                    traderOrderBookManager.HandleOrderCancellationFailure(e);
                }
                else if (cdOrderBookManager != null)
                {
                    if (ChiefDealerOrderBook.ESPOrderBookInstance.GetOrderByOrderId(e.OrderObj.OrderId) != null)
                    {
                        cdOrderBookManager.HandleOrderCancellationFailure(e);
                    }
                }
            }
            else
            {
                // A successful cancellation is only logged, at ERROR level, and neither book is
                // updated here.
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Order cancellation successful for OrderId: " + e.OrderObj.OrderId);
            }
        }
        #endregion

        /// <summary>
        /// To process the Suspend order response
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSuspendOrderRequestAcknowledged(object sender, SuspendResumeOrderAckEventArgs e)
        {
            // Acknowledgements without an order id are dropped, because the lookups below need
            // one.
            if (e == null || string.IsNullOrEmpty(e.OrderId))
                return;
            if (e.Successful == false)                 // For rejects
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Order Suspend failed. OrderId: " + e.OrderId);
                // The book that owns the order is found in the same order as for cancellations:
                // the trader book first, then the chief dealer book. If neither holds the id,
                // nothing is done beyond the log entry.
                if (OrderBook.ESPOrderBookInstance.GetOrderByOrderId(e.OrderId) != null)
                {
                    traderOrderBookManager.HandleOrderSuspendResumeFailure(e);
                }
                else if (cdOrderBookManager != null)
                {
                    if (ChiefDealerOrderBook.ESPOrderBookInstance.GetOrderByOrderId(e.OrderId) != null)
                    {
                        cdOrderBookManager.HandleOrderSuspendResumeFailure(e);
                    }
                }
            }
            else
            {
                // Success is only logged, and no book state changes in this handler.
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Order Suspended sucessfull. OrderId:" + e.OrderId);
            }
        }

        /// <summary>
        /// To process the Resume order response
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnResumeOrderRequestAcknowledged(object sender, SuspendResumeOrderAckEventArgs e)
        {

            // This mirrors the suspend handler. Failed resumes and failed suspends go to the same
            // HandleOrderSuspendResumeFailure method on the owning manager.
            if (e == null || string.IsNullOrEmpty(e.OrderId))
                return;
            if (e.Successful == false)                 // For rejects
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Order Resume failed. OrderId: " + e.OrderId);

                if (OrderBook.ESPOrderBookInstance.GetOrderByOrderId(e.OrderId) != null)
                {
                    traderOrderBookManager.HandleOrderSuspendResumeFailure(e);
                }
                else if (cdOrderBookManager != null)
                {
                    if (ChiefDealerOrderBook.ESPOrderBookInstance.GetOrderByOrderId(e.OrderId) != null)
                    {
                        cdOrderBookManager.HandleOrderSuspendResumeFailure(e);
                    }
                }

            }
            else
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Order Resume sucessfull. OrderId:" + e.OrderId);
            }
        }

        /// <summary>
        /// To process the Order amendment response
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOrderAmendmentRequestAcknowledged(object sender, OrderAmendmentAckEventArgs e)
        {
            // Once the server has answered, the amendment is no longer in progress: a refused one,
            // or one that leaves the order in its state (a suspended order stays Suspended), leaves
            // the order amendable again, in whichever book holds it.
            if (e == null || e.RequestData == null)
                return;

            // A failure is only logged, and the acknowledgement is processed whether it succeeded
            // or not.
            if (!e.Successful)
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Order amendment failed. OrderId: " + e.RequestData.OrderId);
            // The trader book is always told, and the chief dealer book is also told whenever its
            // manager exists, without checking which book actually holds the order id.
            OrderBook.ESPOrderBookInstance.ProcessOrderAmendmentAcknowledgement(e.RequestData.OrderId);
            if (cdOrderBookManager != null)
                ChiefDealerOrderBook.ESPOrderBookInstance.ProcessOrderAmendmentAcknowledgement(e.RequestData.OrderId);
        }

        #region Public Properties
        /// <summary>
        /// The managers are exposed for callers that need them directly. CDOrderBookManager returns
        /// null when the user lacks the organisation-view permission.
        /// </summary>
        public TraderOrderBookManager TraderOrderBookManager
        {
            get { return traderOrderBookManager; }
        }
        public ChiefDealerOrderBookManager CDOrderBookManager
        {
            get { return cdOrderBookManager; }
        } 
        #endregion


    }
}
