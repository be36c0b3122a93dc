/*
 * Turns a filled loop order into the request for the next leg of its loop. When the ESP order book
 * reports a closed order whose execution strategy type is 1009 and whose state is DONE_FOR_DAY,
 * HandleOrderComplete runs on a background task. It reads the order's "NLO/" metadata and looks up
 * the linked order by client order id. Depending on the linked order's state, it either amends
 * that order's amount, does nothing, or builds an opposite-side streaming-price request and raises
 * OrderSubmitRequested with it. A lock-guarded set of handled order ids stops one pair of linked
 * orders from yielding two requests, and ReleaseResources empties that set.
 */
namespace BrameVan.Common.OrderManagement
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    using BrameVan.Common.GridAPI;
    using BrameVan.Common.RefData;
    using BrameVan.Portable.GridAPI;
    using BrameVan.Portable.GlobalData;
    using BrameVan.Portable.Utils;

    internal class LoopOrderManager
    {
        /// <summary>
        /// Fills the OrderRequestBuilder template from one completed order and its parsed loop
        /// metadata. GetOrderRequest sets the order, userOptions and loopOrderDetails fields before
        /// calling the base, because the overrides below read those fields while the base builds
        /// the request. Each instance therefore serves a single order.
        /// </summary>
        private class LoopOrderRequestBuilder : OrderRequestBuilder
        {
            private Order order;

            private Options userOptions;

            private LoopOrderDetails loopOrderDetails;

            /// <summary>
            /// Parses the text after "NLO/" into loopOrderDetails, then lets base.GetOrderRequest
            /// pull every field through the overrides. It returns null when the price or amount
            /// parsed to zero or when anything throws, and HandleOrderComplete logs that null and
            /// stops.
            /// </summary>
            public OrderRequest GetOrderRequest(Order OrderObj)
            {
                OrderRequest request = null;

                try
                {
                    userOptions = AppData.OptionsObj as Options;
                    order = OrderObj;
                    string metaData = OrderMetadataProcessor.GetMetaDataValue("NLO/", OrderObj.MetaData);
                    loopOrderDetails = new LoopOrderDetails(metaData);

                    // A zero price or dealt amount is treated as a failed metadata parse, so no
                    // request is built.
                    if (loopOrderDetails.Price == 0 || loopOrderDetails.DealtAmount == 0)
                    {
                        MessageLogger.Instance.LogMessage(MessageLogTypes.INFORMATION, "Error: Loop order metadata parse issue. MetaData: " + order.MetaData);
                        return null;
                    }

                    request = base.GetOrderRequest();
                }
                catch (Exception e)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Error occured at LoopOrderRequestBuilder.GetOrderRequest", e);
                    request = null;
                }

                return request;
            }

            /// <summary>
            /// Writes the loop metadata for the leg after the one being built: the link id, the
            /// side opposite to loopOrderDetails.OrderSide in upper case, the completed order's own
            /// price, and the dealt amount. For example, details with side BUY and link id L1 give
            /// "NLO/L1/SELL/&lt;order price&gt;/&lt;amount&gt;". The new order trades BUY at the
            /// metadata price, while its metadata already holds SELL at the price just filled, so
            /// the next completion flips the side back.
            /// </summary>
            private string GetLoopOrderDetails()
            {
                OrderSides reverseOrderSide = this.loopOrderDetails.OrderSide == OrderSides.BUY ? OrderSides.SELL : OrderSides.BUY;
                StringBuilder builder = new StringBuilder();
                builder.Append("NLO/");
                builder.Append(this.loopOrderDetails.LinkId);
                builder.Append("/");
                builder.Append(Converter.ConvertToUpper(reverseOrderSide.ToString()));
                builder.Append("/");
                builder.Append(Converter.ConvertToString(this.order.Price));
                builder.Append("/");
                builder.Append(Converter.ConvertToString(this.loopOrderDetails.DealtAmount));
                return builder.ToString();
            }

            protected override string GetCcyPair()
            {
                return this.order.CcyPair;
            }

            /// <summary>
            /// The amount comes from the metadata, not from the completed order's OrderAmount.
            /// </summary>
            protected override decimal GetOrderAmount()
            {
                return this.loopOrderDetails.DealtAmount;
            }

            protected override string GetOrderNotes()
            {
                return this.order.OrderNotes;
            }

            protected override OrderSides GetOrderSide()
            {
                // The side is the one stored in the metadata, which the previous leg already
                // reversed.
                return this.loopOrderDetails.OrderSide;
            }

            protected override OrderTypes GetOrderType()
            {
                return OrderTypes.STREAMING_PRICE;
            }

            /// <summary>
            /// Only when test mode is on and a test provider is configured; otherwise it returns
            /// null.
            /// </summary>
            protected override List<string> GetPreferredProviders()
            {
                if (AppData.UserPermissionsObj.EnableTestMode && !string.IsNullOrEmpty(userOptions.FXIOptionsObj.TestModePreferredProvider))
                {
                    return new List<string>() { userOptions.FXIOptionsObj.TestModePreferredProvider };
                }
                return null;
            }

            /// <summary>
            /// The limit price is the metadata price, not the completed order's Price, which goes
            /// into the metadata built by GetLoopOrderDetails instead.
            /// </summary>
            protected override decimal GetPrice()
            {
                return this.loopOrderDetails.Price;
            }

            protected override string GetTradeChannel()
            {
                return this.order.TradeChannel;
            }

            protected override string GetCustomerAccount()
            {
                return this.order.CustomerAccount;
            }

            protected override string GetCustomerId()
            {
                return UserInfo.UserName;
            }

            protected override string GetCustomerOrg()
            {
                return UserInfo.UserOrganizationName;
            }

            protected override string GetDealtCcy()
            {
                return this.order.DealtCcy;
            }

            protected override string GetECNName()
            {
                return "OCX";
            }

            protected override List<OrderExecutionStrategies> GetExecutionStrategies()
            {
                return new List<OrderExecutionStrategies>() { OrderExecutionStrategies.AUTO, OrderExecutionStrategies.PRICE_MATCH };
            }

            /// <summary>
            /// The show size equals the whole dealt amount.
            /// </summary>
            protected override decimal GetMaxShowSize()
            {
                return this.loopOrderDetails.DealtAmount;
            }

            /// <summary>
            /// Prefixes "COT/LOOP," so the new order is tagged as a loop order, while its "NLO/"
            /// segment can be parsed again by GetMetaDataValue when this new order completes.
            /// </summary>
            protected override string GetMetaData()
            {
                return "COT/LOOP," + this.GetLoopOrderDetails();
            }

            protected override OrderExpiryTypes GetTimeInForce()
            {
                return OrderExpiryTypes.GOODTILLCANCELLED;
            }

            protected override string GetViewId()
            {
                return "LOOP";
            }

            protected override string GetEndTime()
            {
                return String.Empty;
            }

            protected override decimal GetMarketRange()
            {
                return 0;
            }

            protected override AlgoStrategyTypes GetAlgoStrategyType()
            {
                return AlgoStrategyTypes.UNKNOWN;
            }

            protected override string GetExecutionStrategyName()
            {
                return String.Empty;
            }

            protected override List<ContingencyParams> GetContingencyParams()
            {
                return null;
            }

            protected override TradingAlgo GetExecutionStrategyParams()
            {
                return null;
            }

            protected override decimal GetExpiryTime()
            {
                return 0;
            }

            protected override string GetFixingDate()
            {
                return String.Empty;
            }

            protected override string GetFixingName()
            {
                return String.Empty;
            }

            protected override string GetFixingTenor()
            {
                return String.Empty;
            }

            /// <summary>
            /// Equals the order amount, so the minimum quantity is the full dealt amount from the
            /// metadata.
            /// </summary>
            protected override decimal GetMinQuantity()
            {
                return GetOrderAmount();
            }

            protected override string GetTenor()
            {
                return AppData.DefaultTenor;
            }

            protected override string GetValueDate()
            {
                return String.Empty;
            }

            protected override string GetSpotSpread()
            {
                return String.Empty;
            }

            protected override string GetStartTime()
            {
                return String.Empty;
            }

            protected override bool IsDirectedOrder
            {
                get { return false; }
            }

            protected override bool IsManualOrder
            {
                get { return false; }
            }

            protected override bool IsPureMarketOrder
            {
                get { return false; }
            }

            protected override int GetTimeInRiskeNet()
            {
                return 0;
            }

            protected override decimal GetStopPrice()
            {
                return 0;
            }
        }

        /// <summary>
        /// The ExecutionStrategyType value that marks both the closed order and its linked order as
        /// loop orders.
        /// </summary>
        private const int AutoExecutionStrategyType = 1009;

        /// <summary>
        /// Backing delegate for the OrderSubmitRequested event; HandleOrderComplete invokes it.
        /// </summary>
        private EventHandler<LoopOrderRequestEventArgs> orderSubmitRequested;

        /// <summary>
        /// Ids of orders that already led to a new request, or whose linked order did. It is read
        /// and written only under loopLockObject because each close is handled on its own task.
        /// </summary>
        private HashSet<string> loopOrderIdDict = new HashSet<string>();

        private object loopLockObject = new object();

        public LoopOrderManager()
        {
            this.loopOrderIdDict = new HashSet<string>();
        }

        /// <summary>
        /// Subscribes only when the user's permissions allow loop orders. Removing the handler
        /// before adding it keeps repeated calls at one subscription, and the finally block adds it
        /// even if the removal throws.
        /// </summary>
        internal void IntializePostLogin()
        {
            if (!AppData.UserPermissionsObj.ShowLoopOrders)
                return;

            try
            {
                OrderBook.ESPOrderBookInstance.OrderClosed -= this.OnOrderClosed;

            }
            finally
            {
                OrderBook.ESPOrderBookInstance.OrderClosed += this.OnOrderClosed;
            }
        }

        /// <summary>
        /// Unsubscribes when the order book exists and forgets the handled ids, so the same orders
        /// can be acted on again afterwards.
        /// </summary>
        internal void ReleaseResources()
        {
            if (OrderBook.ESPOrderBookInstance != null)
            {
                OrderBook.ESPOrderBookInstance.OrderClosed -= this.OnOrderClosed;

            }
            loopOrderIdDict.Clear();
        }

        private void OnOrderClosed(object sender, OrderUpdatedEventArgs e)
        {
            // Only a loop order that is filled starts the next step; the work runs on a
            // separate task so the order book event is not held up.
            if ((int)e.OrderObj.ExecutionStrategyType == AutoExecutionStrategyType && e.OrderObj.OrderState == OrderStates.DONE_FOR_DAY)
            {
                // The task captures e and reads e.OrderObj only when it runs.
                System.Threading.Tasks.Task closedTask = new System.Threading.Tasks.Task(
                    delegate()
                    {
                        this.HandleOrderComplete(e.OrderObj);
                    });
                closedTask.Start();
            }
        }

        /// <summary>
        /// If handle opposite side loop order request.
        /// </summary>
        /// <param name="OrderObj">The fil order object.</param>
        private void HandleOrderComplete(Order OrderObj)
        {
            // Parses the completed order's own loop metadata. With no link id the order is not
            // part of a loop and nothing more happens.
            string revOrderData = OrderMetadataProcessor.GetMetaDataValue("NLO/", OrderObj.MetaData);
            LoopOrderDetails revLoopOrderDetails = new LoopOrderDetails(revOrderData);
            if (revLoopOrderDetails == null || string.IsNullOrEmpty(revLoopOrderDetails.LinkId))
                return;

            MessageLogger.Instance.LogMessage(MessageLogTypes.INFORMATION, "LoopOrderManager: Order filled  message received for Order Id:" + OrderObj.OrderId);

            bool ProceedForLoopOrder = false;
            // Starts as the completed order and may switch to the linked order below. Its data and
            // metadata drive the new request.
            Order fwdOrderObj = OrderObj;
            Order linkedOrder = null;

            // Without a client order id there is no partner leg to check, so the completed order
            // goes straight to building the request.
            if (!string.IsNullOrEmpty(revLoopOrderDetails.ClientOrderId))
            {
                linkedOrder = OrderBook.ESPOrderBookInstance.GetOrderByClientOrderId(revLoopOrderDetails.ClientOrderId);
                if (linkedOrder != null && (int)linkedOrder.ExecutionStrategyType == AutoExecutionStrategyType)
                {
                    string fwdOrderData = OrderMetadataProcessor.GetMetaDataValue("NLO/", linkedOrder.MetaData);
                    LoopOrderDetails fwdOrderLoopOrder = new LoopOrderDetails(fwdOrderData);

                    // Both legs are done, so the leg whose last trade executed later becomes the
                    // source. For example, if the linked order's last trade is at 10:05 and the
                    // completed order's is at 10:03, the linked order is used. If either time is
                    // missing, the completed order is kept.
                    if (linkedOrder.OrderState == OrderStates.DONE_FOR_DAY && !string.IsNullOrEmpty(fwdOrderLoopOrder.ClientOrderId))
                    {
                        DateTime? fwardTradeLastTime = linkedOrder.GetMaxTradeExecutionTime();
                        DateTime? revTradeLastTime = OrderObj.GetMaxTradeExecutionTime();
                        if (fwardTradeLastTime.HasValue && revTradeLastTime.HasValue && fwardTradeLastTime > revTradeLastTime)
                            fwdOrderObj = linkedOrder;
                        ProceedForLoopOrder = true;
                    }
                    else if (linkedOrder.FilledAmount == 0 && linkedOrder.OrderAmount != fwdOrderLoopOrder.DealtAmount)
                    {
                        // This can be the result of trade acknowledge delay or force trade issue
                        string newmetadata = linkedOrder.MetaData;
                        // fwdOrderObj is still OrderObj here, because only the first branch
                        // reassigns it. Its "/" + ClientOrderId is stripped from the linked
                        // order's metadata.
                        if (!string.IsNullOrEmpty(revLoopOrderDetails.ClientOrderId) && newmetadata.Contains(fwdOrderObj.ClientOrderId))
                        {
                            // remove the Loop Link ID from client order if present
                            newmetadata = newmetadata.Replace("/" + fwdOrderObj.ClientOrderId, string.Empty);
                        }

                        WorkingOrderAmendmentRequest amendmentRequest = new WorkingOrderAmendmentRequest();
                        amendmentRequest.OrderId = linkedOrder.OrderId;
                        amendmentRequest.UpdatedAmount = revLoopOrderDetails.DealtAmount;
                        amendmentRequest.FXIView = FXIViews.ESPWindow;
                        amendmentRequest.OrderMetaData = newmetadata;
                        GridAPIClient.Instance.AmendOrder(amendmentRequest);

                        MessageLogger.Instance.LogMessage(MessageLogTypes.INFORMATION, "LoopOrderManager: Amending order amount for OrderId: " + amendmentRequest.OrderId + " amount :" + Converter.ConvertToString(amendmentRequest.UpdatedAmount));

                        ProceedForLoopOrder = false;
                    }
                }
            }
            else
                ProceedForLoopOrder = true;

            // Also reached when the linked order is missing, is not a loop order, or matches
            // neither branch above.
            if (!ProceedForLoopOrder)
                return;

            bool sendNewRequest = true;

            // Checks the id of the chosen source order but records both the completed and the
            // linked order ids. When the other leg's close arrives, its chosen source id is then
            // already in the set, and only one request is produced. The ids are recorded before
            // the request is built, so a build that fails below is not retried for them.
            lock (loopLockObject)
            {
                if (loopOrderIdDict.Contains(fwdOrderObj.OrderId))
                {
                    sendNewRequest = false;
                }
                else
                {
                    this.loopOrderIdDict.Add(OrderObj.OrderId);

                    if (linkedOrder != null)
                    {
                        this.loopOrderIdDict.Add(linkedOrder.OrderId);
                    }
                }
            }

            if (!sendNewRequest)
                return;

            // A new builder for each request, because the builder keeps state for one order.
            LoopOrderRequestBuilder requestBuilder = new LoopOrderRequestBuilder();
            OrderRequest newRequest = requestBuilder.GetOrderRequest(fwdOrderObj);
            if (newRequest == null)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.INFORMATION, "LoopOrderManager: Error ocured while creating loop order request. Order Id:" + fwdOrderObj.OrderId + "|" + fwdOrderObj.MetaData);
                return;
            }

            // If there are no subscribers, the built request is dropped. Handlers run on the
            // background task.
            if (orderSubmitRequested != null)
            {
                orderSubmitRequested(this, new LoopOrderRequestEventArgs { OrderRequestObj = newRequest, LoopOrderLinkId = fwdOrderObj.DisplayLinkId });
            }
        }

        /// <summary>
        /// Raised once for each new loop order request, carrying the request and the source order's
        /// DisplayLinkId.
        /// </summary>
        internal event EventHandler<LoopOrderRequestEventArgs> OrderSubmitRequested
        {
            add { orderSubmitRequested += value; }
            remove { orderSubmitRequested -= value; }
        }
    }
}
