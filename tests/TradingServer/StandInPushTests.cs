// The stand-in's pushes that follow the market and the trades, through the client classes that
// read them: account details (AccountDetails panel), the trade ticker (TradeTickDataSubscriber),
// positions (PositionDataStore's subscription) and benchmark mids (BenchmarkDataStore).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BrameVan.Common.Data;
using BrameVan.Common.GridAPI;
using BrameVan.Common.RefData;
using BrameVan.Common.TradeTickSubscriptions;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using Xunit;
using Stand = global::TradingServer;

namespace Tests.TradingServer
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another and shares one StandInFixture among
    /// them, so these tests never race each other for the process-wide client session they log in
    /// and out of.
    /// </summary>
    [Collection("standin")]
    public class StandInPushTests
    {
        // The fixture's user with the account-details permission (AW); no other test trades as it.
        const string Trader = "margin1", TraderPassword = "secret3";
        /// <summary>
        /// Used only to read the server's own market, so that the benchmark mids can be checked
        /// against the pair's mid.
        /// </summary>
        readonly StandInFixture fx;
        /// <summary>
        /// Every test goes through this one shared client, so each handler a test attaches must be
        /// detached in its finally block; otherwise a later test would keep feeding this test's
        /// queues.
        /// </summary>
        static GridAPIClient Client { get { return GridAPIClient.Instance; } }

        /// <summary>
        /// xUnit injects the collection's fixture here.
        /// </summary>
        public StandInPushTests(StandInFixture fixture) { fx = fixture; }

        /// <summary>
        /// Builds an immediate-or-cancel pure market order whose dealt currency is the first three
        /// letters of the pair ("EUR/USD" gives "EUR"), so the amount is in the base currency. The
        /// fresh 32-hex-digit id lets a test pick its own order out of the shared update stream.
        /// </summary>
        static OrderRequest MarketOrder(string pair, OrderSides side, decimal amount, string user = StandInFixture.User)
        {
            return new OrderRequest
            {
                ClientOrderId = "C" + Guid.NewGuid().ToString("N"), CcyPair = pair, DealtCcy = pair.Substring(0, 3), BuySell = side, OrderAmount = amount,
                OrderType = OrderTypes.Market, PureMarketOrder = true, TimeInForce = OrderExpiryTypes.IOC, CustomerOrg = StandInFixture.Org, CustomerId = user,
                CustomerAccount = StandInFixture.Org + "-LE", TradeChannel = "DNET/ESP"
            };
        }

        static AccountDetailsSubscriptionResponse SubscribeAccountDetails()
        {
            // The request is the same for the refused and the accepted attempt, so the outcome
            // turns only on who is logged in.
            return Client.SubscribeForAccountDetailsUpdates(new AccountDetailsSubscriptionRequest(new List<string>()));
        }

        // As the AccountDetails panel subscribes (AW only) and takes the ADE pushes: the account at
        // once, then after a trade its margin and unrealised P&L at the mid.
        [Fact]
        public void AccountDetailsArePushedOnSubscribeAndAfterTheUsersTrade()
        {
            // The fixture's default user lacks the permission, so the refusal is checked before
            // the test switches to the permitted trader.
            Assert.True(StandInFixture.Login().IsSuccessful);
            var refused = SubscribeAccountDetails();
            Assert.False(refused.IsSuccessful);
            Assert.Equal("NOT_PERMITTED", refused.ErrorMessage);

            // Login takes the password first and the user second.
            Assert.True(StandInFixture.Login(TraderPassword, Trader).IsSuccessful);
            // The handler runs on the client's push thread while the test thread polls, hence a
            // concurrent queue.
            var updates = new ConcurrentQueue<AccountDetailsData>();
            AccountDetailsUpdateEventHandler onUpdate = (s, list) => { foreach (var a in list) updates.Enqueue(a); };
            // Attached before subscribing because the first push follows the subscription at once
            // and would otherwise be missed.
            Client.AccountDetailsUpdateReceived += onUpdate;
            try
            {
                Assert.True(SubscribeAccountDetails().IsSuccessful);
                // Each wait's lambda yields null until the awaited item exists.
                var before = StandInFixture.Wait(() => updates.FirstOrDefault());
                Assert.Equal("USD", before.Currency);
                Assert.Equal(StandInFixture.Org + "-LE", before.LegalEntity);
                // Before any trade, nothing is in use, so the margin available equals the whole
                // balance.
                Assert.Equal(1000000m, before.AccountBalance);
                Assert.Equal(1000000m, before.MarginAvailable);

                Assert.True(Client.SubmitOrder(MarketOrder("EUR/USD", OrderSides.BUY, 1000000m, Trader)));
                // Skip(1) passes over the subscribe-time push to the one that follows the trade.
                var after = StandInFixture.Wait(() => updates.Skip(1).FirstOrDefault());
                // 2% of 1 million EUR in USD; bought at the offer, so below the mid until it moves.
                Assert.InRange(after.MarginUsed, 20000m, 23000m);
                // A buy at the offer valued at the mid loses the half-spread: on 1,000,000 EUR, a
                // half-spread of 0.0001 costs 100 USD, the lower bound here.
                Assert.InRange(after.UnrealizedPnL, -100m, -0.01m);
                Assert.Equal(1000000m, after.AccountBalance);
                // Worked example: balance 1,000,000 with P&L -50 gives 999,950, and with 21,000
                // margin used it leaves 978,950 available.
                Assert.Equal(after.AccountBalance + after.UnrealizedPnL, after.CurrentBalance);
                Assert.Equal(after.CurrentBalance - after.MarginUsed, after.MarginAvailable);
            }
            finally
            {
                // Detached even when an assertion fails, so no other test receives into this
                // queue.
                Client.AccountDetailsUpdateReceived -= onUpdate;
            }
        }

        // A trade in a pair the ticker follows reaches the ticker's listeners on the secondary poll
        // with its rate and side; once the subscription is cancelled (as the subscriber's monitor
        // sends it), no tick follows.
        [Fact]
        public void TradeTicksReachTheTickerUntilItsSubscriptionIsCancelled()
        {
            Assert.True(StandInFixture.Login().IsSuccessful);
            // The view name tells this view apart within the subscriber; Subscribe and Cancel must
            // pass the same pair and view.
            const string pair = "USD/CHF", view = "ticker-test";
            var answers = new ConcurrentQueue<TradeTickSubscriptionResponseEventArgs>();
            var cancels = new ConcurrentQueue<TradeTickSubscriptionResponseEventArgs>();
            var ticks = new ConcurrentQueue<TradeTickMessage>();
            var fills = new ConcurrentQueue<OrderBase>();
            TradeTickSubscriptionResponseEventHandler onAnswer = (s, e) => answers.Enqueue(e), onCancel = (s, e) => cancels.Enqueue(e);
            // Only this pair's ticks are kept, so ticks for trades other tests make in other pairs
            // cannot satisfy the waits.
            TradeTickUpdateEventHandler onTicks = (s, e) => { foreach (var t in e.TradeTickMessageCollection.Where(t => t.CcyPair == pair)) ticks.Enqueue(t); };
            // Only orders with a fill price count as fills; acknowledgements without one are
            // dropped.
            OrderUpdateEventHandler onOrders = (s, e) => { foreach (var o in e.OrderCollection.Where(o => o.FillPrice > 0)) fills.Enqueue(o); };
            Client.TradeTickSubscriptionResponseReceived += onAnswer;
            Client.TradeTickUnSubscriptionResponseReceived += onCancel;
            Client.TradeTickUpdateReceived += onTicks;
            Client.OrderUpdateReceived += onOrders;
            try
            {
                // The answer arrives asynchronously through the response event, matched below by
                // its pair.
                TradeTickDataSubscriber.GetInstance().Subscribe(pair, view);
                var answer = StandInFixture.Wait(() => answers.FirstOrDefault(e => e.RequestData.CcyPair == pair));
                // ErrorCode is the assertion's message, shown only if the subscription failed.
                Assert.True(answer.RequestSuccessful, answer.ErrorCode);

                var order = MarketOrder(pair, OrderSides.SELL, 1000000m);
                Assert.True(Client.SubmitOrder(order));
                var tick = StandInFixture.Wait(() => ticks.FirstOrDefault());
                var fill = StandInFixture.Wait(() => fills.FirstOrDefault(o => o.ClientOrderId == order.ClientOrderId));
                // The tick carries the trade's own rate, so it must equal the sell's fill price.
                Assert.Equal(fill.FillPrice, tick.Price);
                Assert.False(tick.BuyTrade);

                // The subscriber drops its view first; the client then sends the cancellation
                // using the original request data from the answer.
                TradeTickDataSubscriber.GetInstance().Cancel(pair, view);
                Client.CancelTradeTickSubscription(answer.RequestData);
                Assert.True(StandInFixture.Wait(() => cancels.FirstOrDefault()).RequestSuccessful);
                // A second trade after the cancellation should produce no tick.
                Assert.True(Client.SubmitOrder(MarketOrder(pair, OrderSides.BUY, 1000000m)));
                // Gives the secondary poll time to deliver any tick that would wrongly follow.
                Thread.Sleep(1500);
                // Only the sell's tick from before the cancellation may be present.
                Assert.Single(ticks);
            }
            finally
            {
                Client.TradeTickSubscriptionResponseReceived -= onAnswer;
                Client.TradeTickUnSubscriptionResponseReceived -= onCancel;
                Client.TradeTickUpdateReceived -= onTicks;
                Client.OrderUpdateReceived -= onOrders;
            }
        }

        // The positions view's request (the user's own positions from the trade date, P&L in USD):
        // after a buy and a part sell, the pair's net long with the part sold realised, under it
        // its value date. The organisation's positions need CDPOS.
        [Fact]
        public void PositionsAreNettedFromTheTradesAfterEachTrade()
        {
            Assert.True(StandInFixture.Login().IsSuccessful);
            var answers = new ConcurrentQueue<PositionSubscriptionResponseEventArgs>();
            var positions = new ConcurrentQueue<PositionMessage>();
            PositionSubscriptionResponseEventHandler onAnswer = (s, e) => answers.Enqueue(e);
            PositionsUpdateEventHandler onPositions = (s, e) => { foreach (var m in e.PositionMessageCollection.Where(m => m.CCYPair == "AUD/USD")) positions.Enqueue(m); };
            Client.PositionSubscriptionResponseReceived += onAnswer;
            Client.PositionsUpdateReceived += onPositions;
            try
            {
                // A fresh request id lets the answer and the pushes be tied to this request alone.
                var request = new PositionSubscriptionRequest { RequestId = "P" + Guid.NewGuid().ToString("N"), FromDate = DateTime.UtcNow.Date, PNLCurrency = "USD", GroupBy = PositionGroupBy.Summary };
                Client.SubscribeForPositionUpdates(request);
                // The answer is matched to this very request object, not to a request from another
                // test.
                var answer = StandInFixture.Wait(() => answers.FirstOrDefault(e => e.RequestData == request));
                Assert.True(answer.RequestSuccessful);
                Assert.False(string.IsNullOrEmpty(answer.AckId));

                // Buying 1,000,000 and then selling 400,000 leaves a net long of 600,000.
                Assert.True(Client.SubmitOrder(MarketOrder("AUD/USD", OrderSides.BUY, 1000000m)));
                Assert.True(Client.SubmitOrder(MarketOrder("AUD/USD", OrderSides.SELL, 400000m)));
                // Summary level 1 is the pair's row; the wait skips the push that followed the buy
                // alone and waits for the row with both totals.
                var net = StandInFixture.Wait(() => positions.FirstOrDefault(m => m.GroupBySummaryLevel == 1 && m.NetBuyAmount == 1000000m && m.NetSellAmount == 400000m));
                Assert.Equal(request.RequestId, net.RequestId);
                Assert.Equal("Long", net.LongShort);
                Assert.Equal(600000m, net.NetAmount);
                // Realised P&L is the sold amount times the rate gap, rounded to cents: 400,000 ×
                // (0.6502 − 0.6500) = 80.00.
                Assert.Equal(Math.Round(400000m * (net.AvgSellRate - net.AvgBuyRate), 2), net.RealizedPNL);
                Assert.True(net.UnRealizedPNL.HasValue);
                Assert.Equal("USD", net.PNLCcy);
                // Level 2 sits under the pair's row and splits it by value date; a spot trade
                // settles on the spot date.
                var byDate = StandInFixture.Wait(() => positions.FirstOrDefault(m => m.GroupBySummaryLevel == 2 && m.NetAmount == 600000m));
                Assert.Equal(Stand.Market.SpotDate(), byDate.ValueDate);

                // Org-wide updates grouped by user need CDPOS, which the default user lacks, so
                // the answer must be a failure.
                var org = new PositionSubscriptionRequest { RequestId = "P" + Guid.NewGuid().ToString("N"), UpdatesRquiredForOrg = true, GroupBy = PositionGroupBy.USER };
                Client.SubscribeForPositionUpdates(org);
                Assert.False(StandInFixture.Wait(() => answers.FirstOrDefault(e => e.RequestData == org)).RequestSuccessful);
            }
            finally
            {
                Client.PositionSubscriptionResponseReceived -= onAnswer;
                Client.PositionsUpdateReceived -= onPositions;
            }
        }

        /// <summary>
        /// A price with a zero mid has not arrived yet; returning null keeps the wait polling.
        /// </summary>
        static DisplayFXBenchmarkPrice Priced(DisplayFXBenchmarkPrice price) { return price.Mid != 0 ? price : null; }

        // The RiskNet order entries' reference rates: each source asked for a pair gets the pair's
        // mid (between its best bid and offer), and again as it moves.
        [Fact]
        public void BenchmarkMidsFollowThePairForEachSource()
        {
            Assert.True(StandInFixture.Login().IsSuccessful);
            // Saved here and put back in finally, because the test loads reference data and the
            // next test should find the global as it was.
            object refData = AppData.FXIRefDataObj;
            var store = BenchmarkDataStore.GetInstance();
            try
            {
                Assert.True(FXIRefData.Load(false));
                var sources = new[] { FXBenchmarkPriceSources.MIDRATE, FXBenchmarkPriceSources.RefinitivWMR };
                // The first call for each source only asks for the price; its result is discarded
                // and read in the loop below.
                foreach (var source in sources) store.GetFXBenchmarkPrice(source, "USD/JPY");
                foreach (var source in sources)
                {
                    var first = StandInFixture.Wait(() => Priced(store.GetFXBenchmarkPrice(source, "USD/JPY")));
                    Assert.Equal(source, first.PriceSource);
                    // The mid lies strictly inside the spread.
                    Assert.True(first.Bid < first.Mid && first.Mid < first.Offer);
                    // The benchmark mid may differ from the server's own USD/JPY mid by at most
                    // 0.1 either way.
                    Assert.InRange(first.Mid, fx.Server.Market.Find("USD/JPY").Mid - 0.1m, fx.Server.Market.Find("USD/JPY").Mid + 0.1m);
                    // The lambda yields a non-null value only once a later price differs from the
                    // first, proving the source follows the pair as it moves.
                    StandInFixture.Wait(() => Priced(store.GetFXBenchmarkPrice(source, "USD/JPY")).Mid != first.Mid ? "moved" : null);
                }
            }
            finally
            {
                // Clears the store so no other test sees these sources' prices.
                store.Reset();
                AppData.FXIRefDataObj = refData;
            }
        }
    }
}
