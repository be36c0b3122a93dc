using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using BrameVan.Common.GridAPI;
using BrameVan.Common.OrderManagement;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using Xunit;

namespace Tests.OrderManagement
{
    /// <summary>
    /// Order jobs through OrderBookManagerController and the order book, with the GridAPI client
    /// the program creates. Its HTTP manager is replaced by one that records the requests; the
    /// server's answers are raised through the client's own events.
    /// </summary>
    public class OrderManagementTests
    {
        static readonly object envLock = new object();
        static OrderBookManagerController controller;
        static int sequence;

        static OrderBook Book { get { return OrderBook.ESPOrderBookInstance; } }

        public OrderManagementTests()
        {
            lock (envLock)
            {
                if (controller != null)
                    return;
                MessageLogger.Instance = new PrineLia.Utils.AppMessageLogger();
                MessageDisplayUtils.Instance = new KeyText();
                AppData.UserPermissionsObj = new UserPermissions { ShowLoopOrders = true };
                SessionControlParameters.WaitTimeToDisplayPendingAlert = 3000;
                var props = new ConnectionProperties { Host = "127.0.0.1" };
                GridAPIClient.Initialize(props);
                typeof(GridAPIClientBase).GetField("httpManager", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(GridAPIClient.Instance, Http);
                controller = new OrderBookManagerController();
                controller.InitializePostLogin();
            }
        }

        static readonly RecordingHttpManager Http = new RecordingHttpManager();

        [Fact]
        public void SubmittedOrderReachesTheBookAndFollowsUpdatesAndFills()
        {
            var request = NewRequest();
            var submitted = Collect(h => Book.OrderSubmitted += h);
            var closed = Collect(h => Book.OrderClosed += h);

            controller.SubmitOrder(request);
            Assert.Same(request, Book.PendingOrderRequests[request.ClientOrderId]);
            Assert.Contains(Http.Requests, r => r.Url.EndsWith("/fxi/fxiapi/order/place") && r.PostData.Contains(request.ClientOrderId));

            string orderId = Acknowledge(request);
            Assert.False(Book.PendingOrderRequests.ContainsKey(request.ClientOrderId));
            Order order = Book.GetOrderByOrderId(orderId);
            Assert.Equal("V1", submitted.Single(e => e.OrderId == orderId).ViewId);

            Update(orderId, request, OrderStates.Partial, 400000m, Fill("T" + orderId + "a", orderId, 400000m));
            Assert.Equal(OrderStates.Partial, order.OrderState);
            Assert.Equal(400000m, order.FilledAmount);
            Assert.Equal(600000m, order.UnfilledAmount);
            Assert.Contains(order, Book.GetAllOpenOrders());

            Update(orderId, request, OrderStates.Filled, 1000000m, Fill("T" + orderId + "b", orderId, 600000m));
            Assert.True(order.IsClosed);
            Assert.Equal(1000000m, order.FilledAmount);
            Assert.Single(closed, e => e.OrderId == orderId);
            Assert.DoesNotContain(order, Book.GetAllOpenOrders());
        }

        [Fact]
        public void CancelMovesTheOrderToCancellingAndTheServerAnswerClosesOrRestoresIt()
        {
            var request = NewRequest();
            controller.SubmitOrder(request);
            string orderId = Acknowledge(request);
            Order order = Book.GetOrderByOrderId(orderId);

            // The state change happens before the display refresh, which needs the WPF dispatcher
            // and so fails here, before the request to the server.
            Assert.ThrowsAny<Exception>(() => controller.CancelOrder(new OrderCancelEventArgs { OrderId = orderId }));
            Assert.Equal(OrderStates.Cancelling, order.OrderState);

            // A partial fill reported meanwhile keeps the cancel in progress.
            Update(orderId, request, OrderStates.Partial, 100000m, Fill("T" + orderId, orderId, 100000m));
            Assert.Equal(OrderStates.Cancelling, order.OrderState);

            // The server refuses: the order goes back to the state it last reported.
            var failed = Collect(h => Book.OrderCancellationFailed += h);
            RaiseClientEvent("OrderCancellationAcknowledged", new OrderCancellationAckEventArgs(new OrderBase { OrderId = orderId, ClientOrderId = request.ClientOrderId }, false, false, "REFUSED"));
            Assert.Equal(OrderStates.Partial, order.OrderState);
            Assert.Single(failed, e => e.OrderId == orderId);

            // A cancel confirmed by the server closes the order; a late update does not reopen it.
            var cancelled = Collect(h => Book.OrderCancelled += h);
            Update(orderId, request, OrderStates.Cancelled, 100000m);
            Assert.True(order.IsClosed);
            Assert.Single(cancelled, e => e.OrderId == orderId);
            Update(orderId, request, OrderStates.Pending, 100000m, version: 9);
            Assert.Equal(OrderStates.Cancelled, order.OrderState);
            Assert.DoesNotContain(order, Book.GetAllOpenOrders());
        }

        [Fact]
        public void AmendedOrderTakesTheNewAmountAndPriceAndAStaleUpdateIsIgnored()
        {
            var request = NewRequest();
            controller.SubmitOrder(request);
            string orderId = Acknowledge(request);
            Order order = Book.GetOrderByOrderId(orderId);
            var amended = Collect(h => Book.OrderAmended += h);

            Update(orderId, request, OrderStates.Amended, 0m, amount: 2000000m, price: 1.2m, version: 5);
            Assert.Equal(2000000m, order.OrderAmount);
            Assert.Equal(1.2m, order.Price);
            Assert.Equal(2000000m, order.UnfilledAmount);
            Assert.Single(amended, e => e.OrderId == orderId);

            Update(orderId, request, OrderStates.Pending, 0m, amount: 1000000m, version: 4);
            Assert.Equal(2000000m, order.OrderAmount);
            Assert.Equal(OrderStates.Amended, order.OrderState);
        }

        [Fact]
        public void NewTradesAreAcknowledgedAndAFailedAcknowledgementIsSentAgain()
        {
            var request = NewRequest();
            controller.SubmitOrder(request);
            string orderId = Acknowledge(request);
            string tradeId = "T" + orderId;

            Update(orderId, request, OrderStates.Partial, 300000m, Fill(tradeId, orderId, 300000m));
            Assert.Equal(1, AckCount(tradeId));
            // The same trade reported again is not new and not acknowledged again.
            Update(orderId, request, OrderStates.Partial, 300000m, Fill(tradeId, orderId, 300000m));
            Assert.Equal(1, AckCount(tradeId));

            RaiseClientEvent("TradeAckResponseReceived", new TradeAckResponseEventArgs(tradeId, false, false, "ERR"));
            Assert.True(WaitFor(() => AckCount(tradeId) == 2));
            RaiseClientEvent("TradeAckResponseReceived", new TradeAckResponseEventArgs(tradeId, true, false, null));
            Thread.Sleep(400);
            Assert.Equal(2, AckCount(tradeId));
        }

        [Fact]
        public void VerifiedTradesMissingFromAnUpdateAreQueriedAndAddedWhenReceived()
        {
            var request = NewRequest();
            controller.SubmitOrder(request);
            string orderId = Acknowledge(request);
            string tradeId = "T" + orderId;

            Update(orderId, request, OrderStates.Partial, 200000m, verifiedTradeIds: new List<string> { tradeId });
            Assert.True(WaitFor(() => Http.Requests.Any(r => r.Url.Contains("getTradesByTradeId?tradeIds=" + tradeId))), "trade details query");

            RaiseClientEvent("PendingTradesReceived", new TradeUpdateEventArgs(new List<Trade> { Fill(tradeId, orderId, 200000m) }));
            Assert.Equal(200000m, Book.GetOrderByOrderId(orderId).FilledAmount);
        }

        [Fact]
        public void AFilledLoopOrderPlacesTheOppositeOrderUntilItsLoopIsCancelled()
        {
            string link = "L" + Interlocked.Increment(ref sequence);
            var request = NewRequest("COT/LOOP,NLO/" + link + "/SELL/1.1/1000000");
            controller.SubmitOrder(request);
            string orderId = Acknowledge(request);
            Assert.Equal(OrderTypes.Loop, Book.GetOrderByOrderId(orderId).ExecutionStrategyType);

            Update(orderId, request, OrderStates.Filled, 1000000m, Fill("T" + orderId, orderId, 1000000m));
            OrderRequest next = null;
            Assert.True(WaitFor(() => (next = PendingWithLink(link, "BUY")) != null), "opposite loop order");
            Assert.Equal(OrderSides.SELL, next.BuySell);
            Assert.Equal(1000000m, next.OrderAmount);

            // The loop is stopped: its next completion places nothing.
            string nextId = Acknowledge(next);
            controller.CancelAllOrgOrders();
            Update(nextId, next, OrderStates.Filled, 1000000m, Fill("T" + nextId, nextId, 1000000m));
            Thread.Sleep(500);
            Assert.Null(PendingWithLink(link, "SELL"));
        }

        [Fact]
        public void AnUnacknowledgedOrderRaisesOnePendingAlertAndIsQueriedAfterTheTimeout()
        {
            var request = NewRequest();
            request.TimeSubmitted = GeneralUtilsNow() - 3500;
            request.TimeLastQueriedForStatus = request.TimeSubmitted;
            var pending = Collect(h => Book.OrderSubmissionPending += h);
            controller.SubmitOrder(request);

            Assert.True(WaitFor(() => pending.Any(e => e.ClientOrderId == request.ClientOrderId)), "pending alert");
            Assert.True(request.TimeoutWarningIssued);
            Assert.True(WaitFor(() => Http.Requests.Any(r => r.Url.Contains("/order/q?clientOrderId=" + request.ClientOrderId))), "status query");
            Thread.Sleep(1500);
            Assert.Single(pending, e => e.ClientOrderId == request.ClientOrderId);

            // A request acknowledged in time raises no alert.
            var onTime = NewRequest();
            controller.SubmitOrder(onTime);
            Acknowledge(onTime);
            Thread.Sleep(1500);
            Assert.DoesNotContain(pending, e => e.ClientOrderId == onTime.ClientOrderId);
        }

        #region helpers

        static double GeneralUtilsNow()
        {
            return BrameVan.Common.Utils.GeneralUtils.GetCurrentTimeInMs();
        }

        static OrderRequest NewRequest(string metaData = null)
        {
            int n = Interlocked.Increment(ref sequence);
            return new OrderRequest
            {
                ClientOrderId = "C" + n,
                CcyPair = "EUR/USD",
                DealtCcy = "EUR",
                BuySell = OrderSides.BUY,
                OrderAmount = 1000000m,
                Price = 1.1m,
                OrderType = OrderTypes.Limit,
                TimeInForce = OrderExpiryTypes.GTC,
                ExecutionStrategies = new List<OrderExecutionStrategies>(),
                TradeChannel = "DESKTOP",
                CustomerId = "trader",
                CustomerOrg = "org",
                MetaData = metaData,
                ViewId = "V1",
                TimeSubmitted = GeneralUtilsNow(),
                TimeLastQueriedForStatus = GeneralUtilsNow()
            };
        }

        static OrderBase OrderData(string orderId, OrderRequest request, OrderStates state, decimal filledReceived, decimal amount, decimal price, int version)
        {
            var order = new OrderBase(request.ClientOrderId)
            {
                OrderId = orderId,
                CcyPair = request.CcyPair,
                DealtCcy = request.DealtCcy,
                BuySell = request.BuySell,
                OrderType = request.OrderType,
                OrderAmount = amount,
                Price = price,
                MetaData = request.MetaData,
                CustomerId = request.CustomerId,
                CustomerOrg = request.CustomerOrg,
                Version = version,
                FilledAmountReceived = filledReceived,
                UnfilledAmountReceived = amount - filledReceived
            };
            order.OrderState = state;
            return order;
        }

        static string Acknowledge(OrderRequest request)
        {
            string orderId = "O" + request.ClientOrderId;
            var ack = new OrderSubmissionAckEventArgs { Successful = true, RequestObj = request, OrderObj = OrderData(orderId, request, OrderStates.Pending, 0m, request.OrderAmount, request.Price, 1) };
            RaiseClientEvent("OrderSubmissionAcknowledged", ack);
            Assert.NotNull(Book.GetOrderByOrderId(orderId));
            return orderId;
        }

        static void Update(string orderId, OrderRequest request, OrderStates state, decimal filledReceived, Trade trade = null, decimal? amount = null, decimal? price = null, int version = 2, List<string> verifiedTradeIds = null)
        {
            OrderBase data = OrderData(orderId, request, state, filledReceived, amount ?? request.OrderAmount, price ?? request.Price, version);
            if (trade != null)
            {
                data.TradeNotificationUpdates.Add(trade);
                data.VerifiedTradeIds.Add(trade.TradeId);
            }
            if (verifiedTradeIds != null)
                data.VerifiedTradeIds.AddRange(verifiedTradeIds);
            RaiseClientEvent("OrderUpdateReceived", new OrderUpdateEventArgs(new List<OrderBase> { data }));
        }

        static Trade Fill(string tradeId, string orderId, decimal amount)
        {
            return new Trade { TradeId = tradeId, OrderId = orderId, DealtAmount = amount, SettledAmount = amount * 1.1m, TermAmount = amount * 1.1m, TradingEvent = TradingEvents.TradeVerified, ExecutionTime = DateTime.UtcNow };
        }

        static OrderRequest PendingWithLink(string link, string side)
        {
            lock (Book.PendingOrderRequests)
            {
                return Book.PendingOrderRequests.Values.FirstOrDefault(r => r.MetaData != null && r.MetaData.Contains("NLO/" + link + "/" + side));
            }
        }

        static int AckCount(string tradeId)
        {
            return Http.Requests.Count(r => r.Url.Contains("confirmTrade?transactionId=" + tradeId + "&"));
        }

        static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 60; i++)
            {
                if (condition())
                    return true;
                Thread.Sleep(100);
            }
            return condition();
        }

        static List<OrderUpdatedEventArgs> Collect(Action<EventHandler<OrderUpdatedEventArgs>> subscribe)
        {
            var list = new List<OrderUpdatedEventArgs>();
            subscribe((s, e) => { lock (list) list.Add(e); });
            return list;
        }

        /// <summary>
        /// Raises an event of the client the way its response processing does: finds the field
        /// the event stores its handlers in and invokes them.
        /// </summary>
        static void RaiseClientEvent(string eventName, object args)
        {
            var client = GridAPIClient.Instance;
            EventInfo ev = typeof(GridAPIClientBase).GetEvent(eventName);
            Delegate probe = Delegate.CreateDelegate(ev.EventHandlerType, typeof(OrderManagementTests).GetMethod("Probe", BindingFlags.NonPublic | BindingFlags.Static));
            ev.AddEventHandler(client, probe);
            FieldInfo field = typeof(GridAPIClientBase).GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                .First(f => typeof(Delegate).IsAssignableFrom(f.FieldType) && f.GetValue(client) is Delegate d && d.GetInvocationList().Contains(probe));
            ev.RemoveEventHandler(client, probe);
            var handlers = (Delegate)field.GetValue(client);
            if (handlers != null)
                handlers.DynamicInvoke(client, args);
        }

        static void Probe(object sender, object e)
        {
        }

        #endregion
    }

    class RecordingHttpManager : HttpManager
    {
        readonly List<RequestState> requests = new List<RequestState>();

        public List<RequestState> Requests
        {
            get { lock (requests) return requests.ToList(); }
        }

        public override bool SendRequest(RequestState RequestStateObj)
        {
            lock (requests) requests.Add(RequestStateObj);
            // Blocking queries wait on the event they carry: they are answered as failed.
            var wait = RequestStateObj.AdditionalData as AutoResetEvent;
            if (wait != null)
            {
                RequestStateObj.IsSuccessful = false;
                wait.Set();
            }
            return true;
        }

        public override bool UploadFile(RequestState RequestStateObj) { return true; }
        public override string GetSSOToken() { return string.Empty; }
        public override Dictionary<string, string> GetCookies() { return new Dictionary<string, string>(); }
        public override void SetProxyInfo() { }
    }


    class KeyText : MessageDisplayUtils
    {
        public override string GetDisplayText(string ResourceKey) { return ResourceKey; }
        public override string GetDisplayText(string ResourceKey, object[] ResourceValueParams) { return ResourceKey; }
    }
}
