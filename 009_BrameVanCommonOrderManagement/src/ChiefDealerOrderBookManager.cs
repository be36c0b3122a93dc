/*
 * Reacts to order events from the shared chief dealer order book, which shows orders across the
 * user's organization. The constructor passes that book instance to the base manager.
 * InitializePostLogin attaches the closed and updated handlers, and Clear detaches them; both do
 * so only when the user may view organization orders. When an order closes and has a recorded
 * fill-at-market request, the follow-up order is submitted. When an order updates, its amend state
 * is recalculated.
 */
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using System;
using System.Linq;
namespace BrameVan.Common.OrderManagement
{
    /// <summary>
    /// Manages Chief Dealer Order Book
    /// </summary>
    public class ChiefDealerOrderBookManager : OrderBookManager
    {

        public ChiefDealerOrderBookManager()
            : base(ChiefDealerOrderBook.ESPOrderBookInstance)
        {

        }

        /// <summary>
        /// Performs post login initialization
        /// </summary>
        public void InitializePostLogin()
        {
            // Clear checks the same permission, so the attach and detach calls stay paired as long
            // as the permission does not change between login and teardown.
            if (AppData.UserPermissionsObj.ViewOrdersForOrganization)
            {
                try
                {
                    ChiefDealerOrderBook.ESPOrderBookInstance.OrderClosed -= OnESPOrderClosed;
                    ChiefDealerOrderBook.ESPOrderBookInstance.OrderUpdated -= OnESPOrderUpdated;
                }
                catch (Exception)
                {
                    // More than one objects can call this method.
                }
                finally
                {
                    // The handlers are added in finally, so they are attached even if removing
                    // them throws. Because each handler is removed before it is added, repeated
                    // calls do not stack duplicate subscriptions.
                    ChiefDealerOrderBook.ESPOrderBookInstance.OrderClosed += OnESPOrderClosed;
                    ChiefDealerOrderBook.ESPOrderBookInstance.OrderUpdated += OnESPOrderUpdated;
                }
            }
        }

        /// <summary>
        /// Clears object
        /// </summary>
        public void Clear()
        {
            if (AppData.UserPermissionsObj.ViewOrdersForOrganization)
            {
                ChiefDealerOrderBook.ESPOrderBookInstance.OrderClosed -= OnESPOrderClosed;
                ChiefDealerOrderBook.ESPOrderBookInstance.OrderUpdated -= OnESPOrderUpdated;
            }
        }

       

        /// <summary>
        /// Handles OrderClosed from OrderBook.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnESPOrderClosed(object sender, OrderUpdatedEventArgs e)
        {
            // Both the client order id and the order object are required, because the lookup below
            // uses the order's OrderId.
            if (e == null || string.IsNullOrEmpty(e.ClientOrderId) || e.OrderObj == null) return;

            if (fillAtMktRequestsDictionary.ContainsKey(e.OrderObj.OrderId))
            {
                SubmitFillAtMktOrder(e.OrderObj);
            }
        }

        /// <summary>
        /// Handles OrderUpdated from OrderBook.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnESPOrderUpdated(object sender, OrderUpdatedEventArgs e)
        {
            if (e == null || string.IsNullOrEmpty(e.ClientOrderId)) return;
            // This path uses the event's own OrderId, so an update is handled even when OrderObj
            // is not set.
            UpdateOrderAllowAmendState(e.OrderId);
        }

        protected override string InstanceName
        {
            get { return "ChiefDelaer"; }
        }
    }
}
