using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using BrameVan.Common.GridAPI;
using BrameVan.Common.OrderManagement;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using Tests.TradingServer;
using Xunit;

namespace Tests.OrderManagement
{
    /// <summary>
    /// Order jobs through OrderBookManagerController and the order book, with the GridAPI client
    /// the program creates, against the stand-in trading server. An answer the stand-in never
    /// gives (a partial fill, a late or repeated update, a refused cancel, a lost acknowledgement)
    /// is raised by hand through the client's own event, as its response processing raises it;
    /// the comment at each says which.
    /// </summary>
    [Collection("standin")]
    public class OrderManagementTests : IDisposable
    {
        static int sequence;
        readonly OrderBookManagerController controller;

        static OrderBook Book { get { return OrderBook.ESPOrderBookInstance; } }
        static GridAPIClient Client { get { return GridAPIClient.Instance; } }

        public OrderManagementTests(StandInFixture fixture)
        {
            Assert.True(StandInFixture.Login().IsSuccessful);
            AppData.UserPermissionsObj = new UserPermissions { ShowLoopOrders = true };
            SessionControlParameters.WaitTimeToDisplayPendingAlert = 3000;
            // As the dealing page does after login, the persistent orders restored before the test
            // goes on; released as the page is on logout, so no other test's order book manager
            // answers this one's orders.
            controller = new OrderBookManagerController();
            var restored = new ManualResetEventSlim();
            controller.TraderOrderBookManager.ActiveOrderQueryCompleted += (s, e) => restored.Set();
            controller.InitializePostLogin();
            Assert.True(restored.Wait(15000), "persistent orders were not restored");
        }

        public void Dispose()
        {
            controller.Clear();
        }

        [Fact]
        public void SubmittedOrderIsAcknowledgedIntoTheBookAndClosedByItsFill()
        {
            var request = NewRequest(OrderSides.BUY, OrderTypes.Market, 0m, OrderExpiryTypes.IOC);
            var submitted = Collect(h => Book.OrderSubmitted += h);
            var closed = Collect(h => Book.OrderClosed += h);

            Order order = Placed(request);
            StandInFixture.Wait(() => order.IsClosed ? order : null);

            Assert.False(Book.PendingOrderRequests.ContainsKey(request.ClientOrderId));
            Assert.Equal("V1", submitted.Single(e => e.OrderId == order.OrderId).ViewId);
            Assert.Equal(OrderStates.Filled, order.OrderState);
            Assert.Equal(1000000m, order.FilledAmount);
            Trade trade = Assert.Single(order.VerifiedTrades);
            Assert.Equal(order.FillPrice, trade.Rate);
            Assert.Single(closed, e => e.OrderId == order.OrderId);
            Assert.DoesNotContain(order, Book.GetAllOpenOrders());
            // Its time in the shipped options' date and time formats (dd/MM/yyyy HH:mm:ss).
            Assert.Matches(@"^\d\d/\d\d/\d{4} \d\d:\d\d:\d\d$", order.DisplayTimeSubmitted);
        }

        [Fact]
        public void ATradeIsAcknowledgedOnceAndARefusedAcknowledgementIsSentAgain()
        {
            var acks = new ConcurrentQueue<TradeAckResponseEventArgs>();
            TradeAckEventHandler onAck = (s, e) => acks.Enqueue(e);
            Client.TradeAckResponseReceived += onAck;
            try
            {
                var request = NewRequest(OrderSides.BUY, OrderTypes.Market, 0m, OrderExpiryTypes.IOC);
                Order order = Placed(request);
                StandInFixture.Wait(() => order.IsClosed ? order : null);
                string tradeId = order.VerifiedTrades.Single().TradeId;
                Assert.True(StandInFixture.Wait(() => acks.FirstOrDefault(a => a.TradeId == tradeId)).Successful);

                // The stand-in sends a trade once: the same trade reported again is raised by
                // hand. It is not new and is not acknowledged again.
                Update(order.OrderId, request, OrderStates.Filled, 1000000m, order.VerifiedTrades.Single());
                Thread.Sleep(500);
                Assert.Single(acks, a => a.TradeId == tradeId);

                // A trade the stand-in does not know, raised by hand: the stand-in refuses its
                // acknowledgement, which is sent again.
                string unknown = "T" + request.ClientOrderId;
                Update(order.OrderId, request, OrderStates.Filled, 1000000m, Fill(unknown, order.OrderId, 1000m));
                StandInFixture.Wait(() => acks.Count(a => a.TradeId == unknown && !a.Successful) >= 2 ? acks : null);
            }
            finally
            {
                Client.TradeAckResponseReceived -= onAck;
            }
        }

        [Fact]
        public void CancelMovesTheOrderToCancellingAndTheServerAnswerClosesOrRestoresIt()
        {
            var request = Resting();
            Order order = Placed(request);

            // The state change happens before the display refresh, which needs the WPF dispatcher
            // and so fails here, before the request to the server.
            Assert.ThrowsAny<Exception>(() => controller.CancelOrder(new OrderCancelEventArgs { OrderId = order.OrderId }));
            Assert.Equal(OrderStates.Cancelling, order.OrderState);

            // The stand-in fills whole orders: a partial fill reported meanwhile is raised by hand.
            // It keeps the cancel in progress.
            Update(order.OrderId, request, OrderStates.Partial, 100000m);
            Assert.Equal(OrderStates.Cancelling, order.OrderState);

            // The stand-in refuses a cancel only for an order it no longer holds open, and its
            // update then closes the order: a refusal for an open order is raised by hand. The
            // order goes back to the state it last reported.
            var failed = Collect(h => Book.OrderCancellationFailed += h);
            RaiseClientEvent("OrderCancellationAcknowledged", new OrderCancellationAckEventArgs(new OrderBase { OrderId = order.OrderId, ClientOrderId = request.ClientOrderId }, false, false, "REFUSED"));
            Assert.Equal(OrderStates.Partial, order.OrderState);
            Assert.Single(failed, e => e.OrderId == order.OrderId);

            // The cancel the manager sends after the display refresh: the stand-in confirms it and
            // its update closes the order.
            var cancelled = Collect(h => Book.OrderCancelled += h);
            var answers = new ConcurrentQueue<OrderCancellationAckEventArgs>();
            OrderCancellationAckEventHandler onAnswer = (s, e) => answers.Enqueue(e);
            Client.OrderCancellationAcknowledged += onAnswer;
            try
            {
                Client.CancelOrder(new OrderCancellationRequest { OrderId = order.OrderId });
                Assert.True(StandInFixture.Wait(() => answers.FirstOrDefault()).Successful);
            }
            finally
            {
                Client.OrderCancellationAcknowledged -= onAnswer;
            }
            StandInFixture.Wait(() => order.IsClosed ? order : null);
            Assert.Equal(OrderStates.Cancelled, order.OrderState);
            Assert.Single(cancelled, e => e.OrderId == order.OrderId);

            // A late update, raised by hand as the stand-in sends none after the close, does not
            // reopen it.
            Update(order.OrderId, request, OrderStates.Pending, 100000m, version: 9);
            Assert.Equal(OrderStates.Cancelled, order.OrderState);
            Assert.DoesNotContain(order, Book.GetAllOpenOrders());
        }

        [Fact]
        public void AmendedOrderTakesTheNewAmountAndPriceAndAStaleUpdateIsIgnored()
        {
            var request = Resting();
            Order order = Placed(request);
            var amended = Collect(h => Book.OrderAmended += h);
            var updates = new ConcurrentQueue<OrderBase>();
            OrderUpdateEventHandler onUpdate = (s, e) => { foreach (var o in e.OrderCollection) updates.Enqueue(o); };
            Client.OrderUpdateReceived += onUpdate;
            try
            {
                Client.AmendOrder(new WorkingOrderAmendmentRequest { OrderId = order.OrderId, UpdatedAmount = 2000000m, UpdatedPrice = 9.6m });
                OrderBase first = StandInFixture.Wait(() => updates.FirstOrDefault(o => o.OrderId == order.OrderId && o.OrderAmount == 2000000m));
                StandInFixture.Wait(() => order.OrderAmount == 2000000m ? order : null);
                Assert.Equal(OrderStates.Amended, order.OrderState);
                Assert.Equal(9.6m, order.Price);
                Assert.Equal(2000000m, order.UnfilledAmount);
                Assert.Single(amended, e => e.OrderId == order.OrderId);

                Client.AmendOrder(new WorkingOrderAmendmentRequest { OrderId = order.OrderId, UpdatedAmount = 3000000m });
                StandInFixture.Wait(() => order.OrderAmount == 3000000m ? order : null);

                // The stand-in delivers its updates in order: the first amendment's update coming
                // late is raised again by hand. It is older than the one applied and is ignored.
                RaiseClientEvent("OrderUpdateReceived", new OrderUpdateEventArgs(new List<OrderBase> { first }));
                Assert.Equal(3000000m, order.OrderAmount);
                Assert.Equal(OrderStates.Amended, order.OrderState);
            }
            finally
            {
                Client.OrderUpdateReceived -= onUpdate;
                Client.CancelOrder(new OrderCancellationRequest { OrderId = order.OrderId });
            }
        }

        [Fact]
        public void VerifiedTradesMissingFromAnUpdateAreQueriedAndAddedWhenReceived()
        {
            var request = Resting();
            Order order = Placed(request);
            string tradeId = "T" + request.ClientOrderId;
            var answered = new ConcurrentQueue<Trade>();
            TradeUpdateEventHandler onAnswer = (s, e) => answered.Enqueue(new Trade());
            Client.PendingTradesReceived += onAnswer;
            try
            {
                // The stand-in sends each trade with the update that names it: an update naming a
                // verified trade without its details is raised by hand. The trade is queried from
                // the stand-in, which answers that it holds no such trade.
                Update(order.OrderId, request, OrderStates.Partial, 200000m, verifiedTradeIds: new List<string> { tradeId });
                StandInFixture.Wait(() => answered.FirstOrDefault());
                Assert.DoesNotContain(order.VerifiedTrades, t => t.TradeId == tradeId);

                // Details that do arrive, raised by hand, are added to their order.
                RaiseClientEvent("PendingTradesReceived", new TradeUpdateEventArgs(new List<Trade> { Fill(tradeId, order.OrderId, 200000m) }));
                Assert.Contains(order.VerifiedTrades, t => t.TradeId == tradeId);
            }
            finally
            {
                Client.PendingTradesReceived -= onAnswer;
                Client.CancelOrder(new OrderCancellationRequest { OrderId = order.OrderId });
            }
        }

        [Fact]
        public void AnUnacknowledgedOrderRaisesOnePendingAlertAndIsQueriedAfterTheTimeout()
        {
            // A request whose acknowledgement never comes, a time-out the stand-in does not
            // produce: it is put in the book as the manager puts it before sending, and not sent.
            var request = Resting();
            request.TimeSubmitted = Now() - 3500;
            request.TimeLastQueriedForStatus = request.TimeSubmitted;
            var pending = Collect(h => Book.OrderSubmissionPending += h);
            Book.AddOrderRequest(request);
            try
            {
                StandInFixture.Wait(() => pending.FirstOrDefault(e => e.ClientOrderId == request.ClientOrderId));
                Assert.True(request.TimeoutWarningIssued);
                // The status query goes to the stand-in, which does not know the order: the
                // request stays pending.
                StandInFixture.Wait(() => request.TimeLastQueriedForStatus > request.TimeSubmitted && !request.QueryingPendingStatus ? request : null);
                Thread.Sleep(1500);
                Assert.Single(pending, e => e.ClientOrderId == request.ClientOrderId);
                Assert.True(Book.PendingOrderRequests.ContainsKey(request.ClientOrderId));

                // A request acknowledged in time raises no alert.
                var onTime = Resting();
                Order order = Placed(onTime);
                Thread.Sleep(1500);
                Assert.DoesNotContain(pending, e => e.ClientOrderId == onTime.ClientOrderId);
                Client.CancelOrder(new OrderCancellationRequest { OrderId = order.OrderId });
            }
            finally
            {
                Book.HandleOrderSubmissionFailure(request);
            }
        }

        #region helpers

        static double Now()
        {
            return BrameVan.Common.Utils.GeneralUtils.GetCurrentTimeInMs();
        }

        static OrderRequest NewRequest(OrderSides side, OrderTypes type, decimal price, OrderExpiryTypes tif)
        {
            return new OrderRequest
            {
                ClientOrderId = "OM" + DateTime.UtcNow.Ticks + "-" + Interlocked.Increment(ref sequence),
                CcyPair = "EUR/USD",
                DealtCcy = "EUR",
                BuySell = side,
                OrderAmount = 1000000m,
                Price = price,
                OrderType = type,
                TimeInForce = tif,
                ExecutionStrategies = new List<OrderExecutionStrategies>(),
                TradeChannel = "DNET/ESP",
                CustomerId = StandInFixture.User,
                CustomerOrg = StandInFixture.Org,
                CustomerAccount = StandInFixture.Org + "-LE",
                ViewId = "V1",
                TimeSubmitted = Now(),
                TimeLastQueriedForStatus = Now()
            };
        }

        // A sell far above the market rests at the stand-in until it is cancelled.
        static OrderRequest Resting()
        {
            return NewRequest(OrderSides.SELL, OrderTypes.Limit, 9.5m, OrderExpiryTypes.GTC);
        }

        // Submits through the controller; the stand-in's acknowledgement puts the order in the book.
        Order Placed(OrderRequest request)
        {
            controller.SubmitOrder(request);
            return StandInFixture.Wait(() => Book.GetOrderByClientOrderId(request.ClientOrderId));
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

        // A hand-made order update; version 0 carries no version, so the stand-in's own later
        // updates still apply.
        static void Update(string orderId, OrderRequest request, OrderStates state, decimal filledReceived, Trade trade = null, int version = 0, List<string> verifiedTradeIds = null)
        {
            OrderBase data = OrderData(orderId, request, state, filledReceived, request.OrderAmount, request.Price, version);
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
}
