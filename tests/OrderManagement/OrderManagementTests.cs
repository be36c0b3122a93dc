using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using BrameVan.Common.Data;
using BrameVan.Common.GridAPI;
using BrameVan.Common.OrderManagement;
using BrameVan.Common.RefData;
using BrameVan.Common.RFS;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using PrineLia;
using Tests.TradingServer;
using Xunit;
using UserPermissions = BrameVan.Portable.GlobalData.UserPermissions;

namespace Tests.OrderManagement
{
    /// <summary>
    /// Order jobs through OrderBookManagerController, the order book, LoopOrderManager and
    /// AlertNotificationController's mapping, with the GridAPI client the program creates, against
    /// the stand-in trading server. An answer the stand-in never gives (a partial fill, a late or
    /// repeated update, a refused cancel, a lost acknowledgement) is raised by hand through the
    /// client's own event, as its response processing raises it; the comment at each says which.
    /// </summary>
    [Collection("standin")]
    public class OrderManagementTests : IDisposable
    {
        readonly UserPermissions permissions = AppData.UserPermissionsObj;
        readonly OrderBookManagerController controller;
        readonly List<string> restingOrderIds = new List<string>();

        static OrderBook Book { get { return OrderBook.ESPOrderBookInstance; } }
        static GridAPIClient Client { get { return GridAPIClient.Instance; } }

        // AlertNotificationController listening to the order book as after its post-login
        // initialisation, before the first test places an order. Its display and audio controllers
        // hold WPF windows and a media element, which Mono can't load, so it is made without its
        // constructor and given the queues the constructor makes; its worker threads, which would
        // empty the queues, are not started.
        static readonly AlertNotificationController alerts;

        static OrderManagementTests()
        {
            alerts = ListeningAlerts();
        }

        // As after the program's login: the user's permissions set and the order book managers
        // initialised once the persistent orders are restored.
        public OrderManagementTests(StandInFixture fixture)
        {
            UserInfo.UserName = StandInFixture.User;
            UserInfo.UserOrganizationName = StandInFixture.Org;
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
            foreach (string orderId in restingOrderIds)
                Client.CancelOrder(new OrderCancellationRequest { OrderId = orderId });
            controller.Clear();
            AppData.UserPermissionsObj = permissions;
        }

        [Fact]
        public void SubmittedOrderIsAcknowledgedIntoTheBookAndClosedByItsFill()
        {
            var request = NewRequest(OrderSides.BUY, OrderTypes.Market, 0m, OrderExpiryTypes.IOC);
            var submitted = Collect(h => Book.OrderSubmitted += h);
            var closed = Collect(h => Book.OrderClosed += h);

            var acks = new ConcurrentQueue<OrderSubmissionAckEventArgs>();
            OrderSubmissionAckEventHandler onAck = (s, e) => acks.Enqueue(e);
            Client.OrderSubmissionAcknowledged += onAck;
            Order order = Filled(request);
            Client.OrderSubmissionAcknowledged -= onAck;
            // The placement's answer can reach the client after the fill's update: it is raised
            // again by hand, late, and leaves the fill as it is.
            RaiseClientEvent("OrderSubmissionAcknowledged", StandInFixture.Wait(() => acks.FirstOrDefault()));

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
            // The fill's alert, with the events DisplayAlertController and AudioAlertController
            // show and sound a fill on.
            var fill = StandInFixture.Wait(() => Alerts().FirstOrDefault(a => a.TradeObj != null && a.TradeObj.OrderId == order.OrderId));
            Assert.Equal(TradeAlertEvents.TradeVerification, fill.AlertEvent);
            Assert.Equal(TradeAlertEvents.Verification, fill.AlertEvent);
        }

        [Fact]
        public void CancelledTradeClosesItsFilledOrderCancelledWithTheCancellationAlert()
        {
            Order order = Filled(NewRequest(OrderSides.BUY, OrderTypes.Market, 0m, OrderExpiryTypes.IOC));

            // A cancelled trade, as the blotter store passes it on, closes the order cancelled.
            order.ProcessCancelledTrade(order.VerifiedTrades.Single(), true);
            Book.NotifyTradeCancellation(order.OrderId);
            var cancellation = StandInFixture.Wait(() => Alerts().FirstOrDefault(a => a.OrderObj != null && a.OrderObj.OrderId == order.OrderId));
            Assert.Equal(OrderStates.Cancelled, order.OrderState);
            Assert.Equal(TradeAlertEvents.OrderCancelled, cancellation.AlertEvent);
            Assert.Equal(TradeAlertEvents.OrderCancellation, cancellation.AlertEvent);
        }

        // An order dealt in the term currency (USD of EUR/USD) keeps, after one of its trades is
        // cancelled, the fill price of the other, term amount per base amount.
        [Fact]
        public void CancelledTradeOfATermDealtOrderLeavesTheOtherTradesFillPrice()
        {
            var request = NewRequest(OrderSides.BUY, OrderTypes.Limit, 9.5m, OrderExpiryTypes.GTC);
            request.DealtCcy = "USD";
            Order order = Placed(request);
            restingOrderIds.Add(order.OrderId);
            // The stand-in fills whole orders: two partial fills of 110,000 USD at 1.1 are raised
            // by hand, as their details arrive.
            Func<string, Trade> fill = id => new Trade { TradeId = id + request.ClientOrderId, OrderId = order.OrderId, DealtAmount = 110000m, SettledAmount = 100000m, BaseAmount = 100000m, TermAmount = 110000m, TradingEvent = TradingEvents.TradeVerified, ExecutionTime = DateTime.UtcNow };
            var trades = new List<Trade> { fill("T1"), fill("T2") };
            RaiseClientEvent("PendingTradesReceived", new TradeUpdateEventArgs(trades));
            Assert.Equal(2, order.VerifiedTrades.Count);

            order.ProcessCancelledTrade(trades[0], true);
            Assert.Equal(110000m, order.FilledAmount);
            Assert.Equal(1.1m, order.FillPrice);
        }

        // The trade ticket's market snapshot (006 MarketSnapshotView through 007
        // MarketSnapshotDataStore) of a filled order's trade, and of a trade the server does not know.
        [Fact]
        public void TradeSnapshotIsTheBookAtTheTradeWithTheDealtOfferHighlighted()
        {
            object refData = AppData.FXIRefDataObj;
            try
            {
                Assert.True(FXIRefData.Load(false));
                Trade trade = Filled(NewRequest(OrderSides.BUY, OrderTypes.Market, 0m, OrderExpiryTypes.IOC)).VerifiedTrades.Single();

                MarketSnapshotCollection snapshot = MarketSnapshotDataStore.GetInstance().GetSnapShot(trade);
                Assert.True(snapshot.IsSuccessful);
                // Every tier of the pair's three providers, bids best (highest) first, offers lowest
                // first; the offer the buy was dealt on is highlighted, and only it.
                Assert.Equal(9, snapshot.BidPrices.Count);
                Assert.Equal(snapshot.BidPrices.Select(p => p.Rate).OrderByDescending(r => r), snapshot.BidPrices.Select(p => p.Rate));
                Assert.Equal(snapshot.OfferPrices.Select(p => p.Rate).OrderBy(r => r), snapshot.OfferPrices.Select(p => p.Rate));
                Assert.True(snapshot.BidPrices[0].Rate < snapshot.OfferPrices[0].Rate);
                MarketSnapshot dealt = snapshot.OfferPrices.Concat(snapshot.BidPrices).Single(p => p.Highlight);
                Assert.Equal(trade.CounterParty, dealt.ProviderName);
                Assert.Equal(trade.Rate, dealt.Rate);
                Assert.Contains(dealt, snapshot.OfferPrices);

                MarketSnapshotCollection unknown = MarketSnapshotDataStore.GetInstance().GetSnapShot(new Trade { TradeId = "NONE" + DateTime.UtcNow.Ticks, CcyPair = "EUR/USD", DealtCcy = "EUR" });
                Assert.False(unknown.IsSuccessful);
                Assert.Empty(unknown.BidPrices.Concat(unknown.OfferPrices));
            }
            finally
            {
                AppData.FXIRefDataObj = refData;
            }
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
                Order order = Filled(request);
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
            restingOrderIds.Add(order.OrderId);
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
            }
        }

        [Fact]
        public void VerifiedTradesMissingFromAnUpdateAreQueriedAndAddedWhenReceived()
        {
            var request = Resting();
            Order order = Placed(request);
            restingOrderIds.Add(order.OrderId);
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
                restingOrderIds.Add(Placed(onTime).OrderId);
                Thread.Sleep(1500);
                Assert.DoesNotContain(pending, e => e.ClientOrderId == onTime.ClientOrderId);
            }
            finally
            {
                Book.HandleOrderSubmissionFailure(request);
            }
        }

        // A loop runs until the user cancels the org's loops (OrderBookManagerController
        // .CancelAllOrgOrders): the leg then open completes and no next leg is placed.
        [Fact]
        public void FilledLoopOrderIsResubmittedForTheOtherSideByLoopOrderManager()
        {
            // A buy far above the market fills at once; its metadata asks for a sell at 9.6 next.
            string linkId = "L" + Guid.NewGuid().ToString("N");
            var request = NewRequest(OrderSides.BUY, OrderTypes.Limit, 9.5m, OrderExpiryTypes.GTC);
            request.MetaData = "COT/LOOP,NLO/" + linkId + "/SELL/9.6/1000000";
            Order first = Placed(request);
            Assert.Equal(OrderTypes.Loop, first.ExecutionStrategyType);
            StandInFixture.Wait(() => first.OrderState == OrderStates.Filled ? first : null);

            // The next leg is a stream order that rests at the loop price and points back to the
            // filled order's side and price.
            Order next = StandInFixture.Wait(() => Book.GetAllOpenOrders().FirstOrDefault(o => o.LoopOrderLinkId == linkId && o.OrderId != first.OrderId));
            restingOrderIds.Add(next.OrderId);
            Assert.Equal(OrderSides.SELL, next.BuySell);
            Assert.Equal(9.6m, next.Price);
            Assert.Equal(OrderTypes.Stream, next.OrderType);
            Assert.Equal(OrderTypes.Loop, next.ExecutionStrategyType);
            Assert.Equal("COT/LOOP,NLO/" + linkId + "/BUY/9.5/1000000", next.MetaData);

            // Amending the loop leg (as OrderAmendView does) gives the book the metadata that
            // LoopOrderManager reads when the leg fills.
            string amended = new LoopOrderDetails(next.MetaData).GetUpdatedMetaData(2000000m, 9.4m);
            Client.AmendOrder(new WorkingOrderAmendmentRequest { OrderId = next.OrderId, OrderMetaData = amended, FXIView = FXIViews.ORDERS_BLOTTER });
            StandInFixture.Wait(() => next.MetaData == amended ? next : null);

            // The loop is cancelled; the leg, moved far below the market, fills and ends it.
            controller.CancelAllOrgOrders();
            Client.AmendOrder(new WorkingOrderAmendmentRequest { OrderId = next.OrderId, UpdatedPrice = 0.5m, FXIView = FXIViews.ORDERS_BLOTTER });
            StandInFixture.Wait(() => next.OrderState == OrderStates.Filled ? next : null);
            Thread.Sleep(1000);
            var legs = Book.GetAllOrderIds().Select(Book.GetOrderByOrderId).Where(o => o != null && o.LoopOrderLinkId == linkId);
            Assert.Equal(new[] { first.OrderId, next.OrderId }.OrderBy(id => id), legs.Select(o => o.OrderId).OrderBy(id => id));
        }

        // STOP LMT in the order entry (OrderEntryView's basic request builder): the limit price
        // from the stop-limit box, the stop from the bid or offer box, no show size, a range and
        // a side trigger. A buy stopped above the market rests untriggered.
        [Fact]
        public void StopLimitOrderFromTheEntryRestsUntriggered()
        {
            var request = NewRequest(OrderSides.BUY, OrderTypes.StopLimitOrder, 9.5m, OrderExpiryTypes.GTC);
            request.StopPrice = 9m;
            request.MaxShowSize = 0m;
            request.ExecutionStrategies = new List<OrderExecutionStrategies> { OrderExecutionStrategies.Standard, OrderExecutionStrategies.Range, OrderExecutionStrategies.OfferTrigger, OrderExecutionStrategies.StopTrigger };

            Order order = Placed(request);
            restingOrderIds.Add(order.OrderId);

            Assert.Equal(OrderTypes.StopLimit, order.OrderType);
            Assert.Equal(9m, order.StopPrice);
            Assert.Equal(9.5m, order.Price);
            Assert.Equal(OrderStates.Accepted, order.OrderState);
            Assert.Contains(order, Book.GetAllOpenOrders());
        }

        [Fact]
        public void RefusedAmendLeavesTheOrderAmendable()
        {
            Order order = Placed(NewRequest(OrderSides.BUY, OrderTypes.Limit, 0.5m, OrderExpiryTypes.GTC));
            restingOrderIds.Add(order.OrderId);
            Assert.True(order.AllowAmend);

            // As OrderAmendView.AmendOrder: the order is marked, then the amendment goes out. A
            // trigger rate on a limit order is refused.
            order.AmendmentIsInProgress = true;
            Assert.False(order.AllowAmend);
            Client.AmendOrder(new WorkingOrderAmendmentRequest { OrderId = order.OrderId, UpdatedStopPrice = 0.4m, FXIView = FXIViews.ORDERS_BLOTTER });

            StandInFixture.Wait(() => order.AllowAmend ? order : null);
            Assert.False(order.AmendmentIsInProgress);
            Assert.Equal(0.5m, order.Price);
        }

        [Fact]
        public void ExpiredGtdOrderRaisesTheExpiryAlert()
        {
            var request = NewRequest(OrderSides.BUY, OrderTypes.Limit, 0.5m, OrderExpiryTypes.GTD);
            request.ExpiryTime = 500;
            Order order = Placed(request);

            var alert = StandInFixture.Wait(() => Alerts().FirstOrDefault(a => a.OrderObj != null && a.OrderObj.OrderId == order.OrderId));
            Assert.Equal(OrderStates.Expired, order.OrderState);
            // The event DisplayAlertController and AudioAlertController test for an expiry.
            Assert.Equal(TradeAlertEvents.OrderExpired, alert.AlertEvent);
            Assert.Equal(TradeAlertEvents.OrderExpiry, alert.AlertEvent);
        }

        // An RFS trade the server rejects (the stand-in books every accepted quote, so the
        // rejected trade is raised by hand): kept on its request, which fails.
        [Fact]
        public void RejectedRFSTradeIsKeptOnItsRequestWhichFails()
        {
            var manager = RFSRequestManager.Instance;
            manager.InitializePostLogin();
            var updates = new ConcurrentQueue<RFSRequest>();
            EventHandler<RFSRequestUpdateEventArgs> onUpdate = (s, e) => updates.Enqueue(e.RFSRequestObj);
            manager.RFSRequestUpdated += onUpdate;
            try
            {
                string view = "RJ" + DateTime.UtcNow.Ticks;
                manager.SendRFSPriceRequest(new RFSPriceRequest { ViewId = view, CcyPair = "EUR/USD", DealtCcy = "EUR", DealtAmount = 1000000m, Expiry = 30,
                    Tenor = "SPOT", TradeSide = RFSTradeSides.TwoWay, PriceType = TradeTypes.Spot, Organization = StandInFixture.Org });
                RFSRequest active = StandInFixture.Wait(() => updates.FirstOrDefault(r => r.ViewId == view && r.RequestState == RFSRequestStates.Active));
                RaiseClientEvent("RFSTradeNotificationReceived", new RFSTradeNotificationEventArgs(new List<Trade>
                    { new Trade { TradeId = view, RFSRequestId = active.ReferenceId, CcyPair = "EUR/USD", Rejected = true } }));
                RFSRequest failed = updates.Last(r => r.ViewId == view);
                Assert.Equal(RFSRequestStates.TradeExecutionFailed, failed.RequestState);
                Assert.Single(failed.Trades);
            }
            finally
            {
                manager.RFSRequestUpdated -= onUpdate;
            }
        }

        // Each state the stand-in sends shows a text in the orders blotter's status column
        // (DisplayOrderState); a resting order's (Accepted, Resumed, Amended) is the text the
        // blotter's Active filter compares.
        [Fact]
        public void EveryStateTheServerSendsHasItsStatusTextAndARestingOrderPassesTheActiveFilter()
        {
            string active = OrderStatesDisplayNameMap.GetDisplayValue(OrderStates.WORKING, false);
            Assert.NotEmpty(active);
            Order order = Placed(Resting());
            restingOrderIds.Add(order.OrderId);
            // The stand-in sends no update for a resting order: its submission sets the unfilled amount.
            Assert.Equal("1,000,000.00", order.DisplayUnfilledAmount);
            Action<OrderStates, string> shows = (state, text) =>
            {
                StandInFixture.Wait(() => order.OrderState == state ? order : null);
                Assert.Equal(text, order.DisplayOrderState);
            };
            shows(OrderStates.Accepted, active);
            Client.SuspendOrder(new OrderSuspendResumeRequest { OrderId = order.OrderId });
            shows(OrderStates.Suspended, OrderStatesDisplayNameMap.SUSPENDED);
            Client.ResumeOrder(new OrderSuspendResumeRequest { OrderId = order.OrderId });
            shows(OrderStates.Resumed, active);
            Client.AmendOrder(new WorkingOrderAmendmentRequest { OrderId = order.OrderId, UpdatedAmount = 2000000m });
            shows(OrderStates.Amended, active);
            Client.CancelOrder(new OrderCancellationRequest { OrderId = order.OrderId });
            shows(OrderStates.Cancelled, OrderStatesDisplayNameMap.CANCELLED_NONE);

            Order filled = Filled(NewRequest(OrderSides.BUY, OrderTypes.Market, 0m, OrderExpiryTypes.IOC));
            Assert.Equal(OrderStates.Filled, filled.OrderState);
            Assert.Equal(OrderStatesDisplayNameMap.COMPLETED_FILLED, filled.DisplayOrderState);
            var gtd = NewRequest(OrderSides.BUY, OrderTypes.Limit, 0.5m, OrderExpiryTypes.GTD);
            gtd.ExpiryTime = 500;
            Order expired = Filled(gtd); // closed by its expiry
            Assert.Equal(OrderStates.Expired, expired.OrderState);
            Assert.Equal(OrderStatesDisplayNameMap.EXPIRED_NONE, expired.DisplayOrderState);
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
                ClientOrderId = "C" + Guid.NewGuid().ToString("N"),
                CcyPair = "EUR/USD",
                DealtCcy = "EUR",
                BuySell = side,
                OrderAmount = 1000000m,
                MinQuantity = 1000000m,
                MaxShowSize = 1000000m,
                Price = price,
                OrderType = type,
                PureMarketOrder = true,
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

        // Places the order and waits for its close, as a market order's fill closes it.
        Order Filled(OrderRequest request)
        {
            Order order = Placed(request);
            return StandInFixture.Wait(() => order.IsClosed ? order : null);
        }

        static AlertNotificationController ListeningAlerts()
        {
            var instance = (AlertNotificationController)FormatterServices.GetUninitializedObject(typeof(AlertNotificationController));
            foreach (string queue in new[] { "displayNotificationQueue", "audioNotificationQueue" })
                Field(queue).SetValue(instance, new Queue<NotificationData>());
            foreach (string lockObj in new[] { "displayLockObj", "audioLockObj" })
                Field(lockObj).SetValue(instance, new object());
            typeof(AlertNotificationController).GetMethod("SubscribeToDataEvents", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(instance, null);
            return instance;
        }

        static FieldInfo Field(string name)
        {
            return typeof(AlertNotificationController).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
        }

        // The notifications AlertNotificationController has queued for its display thread.
        static List<NotificationData> Alerts()
        {
            lock (Field("displayLockObj").GetValue(alerts))
                return ((Queue<NotificationData>)Field("displayNotificationQueue").GetValue(alerts)).ToList();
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
