/*
 * Tests the client-side PositionService: a subscription publishes the positions of the trades
 * added so far and keeps sending updates as trades arrive, until it is cancelled. The static
 * GetPositionMessages nets trades first in, first out into rows tagged by GroupBySummaryLevel, and
 * IsInPeriod filters trades by date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using PrineLia.UI;
using Xunit;

namespace Tests.Trading
{
    // Client-side positions (positions blotter with UseClientSidePositionManagement).
    public class PositionServiceTests
    {
        /// <summary>
        /// The default value date, so trades land in one group unless a test sets another.
        /// </summary>
        static readonly DateTime Spot = new DateTime(2026, 3, 4);

        /// <summary>
        /// The minute sets ExecutionTime, which orders the trades for first-in, first-out netting.
        /// </summary>
        static Trade T(string id, OrderSides side, decimal amount, decimal rate, string account = "ACC1", DateTime? valueDate = null, int minute = 0)
        {
            return new Trade
            {
                TradeId = id, OrderId = "O" + id, CcyPair = "EUR/USD", DealtCcy = "EUR", BuySell = side,
                BaseAmount = amount, Rate = rate, CustomerAccount = account, ValueDate = valueDate ?? Spot,
                ExecutionTime = new DateTime(2026, 3, 2, 10, minute, 0)
            };
        }

        static PositionSubscriptionRequest Req(PositionGroupBy groupBy = PositionGroupBy.Summary)
        {
            return new PositionSubscriptionRequest { RequestId = "R1", AckId = "R1", GroupBy = groupBy };
        }

        [Fact]
        public void Subscription_PublishesPositions_AndTracksNewTrades()
        {
            PositionService service = PositionService.GetInstance();
            // The singleton is set up as after login before any trade is added or subscription
            // made.
            service.IntializePostLogin();
            var responses = new List<PositionSubscriptionResponseEventArgs>();
            var updates = new List<PositionMessage>();
            PositionSubscriptionResponseEventHandler onResponse = (s, e) => responses.Add(e);
            PositionsUpdateEventHandler onUpdate = (s, e) => updates.AddRange(e.PositionMessageCollection);
            service.PositionSubscriptionResponseReceived += onResponse;
            service.PositionUpdateAvailable += onUpdate;
            try
            {
                // The trade is added before the subscription yet counts in its first publication.
                service.Add(T("1", OrderSides.Buy, 1000000m, 1.10m));
                service.Subscribe(Req());
                Assert.True(responses.Single().RequestSuccessful);
                Assert.Equal(1000000m, updates.First(m => m.GroupBySummaryLevel == 1).NetAmount);

                updates.Clear();
                service.Add(T("2", OrderSides.Sell, 400000m, 1.12m, minute: 1));
                // A repeated TradeId counts once: 1000000 − 400000 = 600000, not 200000.
                service.Add(T("2", OrderSides.Sell, 400000m, 1.12m, minute: 1));           // duplicate
                // A rejected trade moves nothing, even in the same pair.
                service.Add(new Trade { TradeId = "3", CcyPair = "EUR/USD", BaseAmount = 5m, Rejected = true });
                Assert.Equal(600000m, updates.Last(m => m.GroupBySummaryLevel == 1).NetAmount);
                Assert.Equal("R1", updates.Last().RequestId);

                // After cancelling, added trades publish no updates.
                service.CancelSubscription(Req());
                updates.Clear();
                service.Add(T("4", OrderSides.Buy, 1m, 1.1m));
                Assert.Empty(updates);
            }
            finally
            {
                service.PositionSubscriptionResponseReceived -= onResponse;
                service.PositionUpdateAvailable -= onUpdate;
            }
        }

        [Fact]
        public void Aggregation_NetsFifo_AndRealizesPnLInBaseCcy()
        {
            var trades = new[] { T("1", OrderSides.Buy, 1000000m, 1.10m), T("2", OrderSides.Sell, 400000m, 1.12m, minute: 1) };
            PositionMessage m = PositionService.GetPositionMessages(trades, Req()).Single(x => x.GroupBySummaryLevel == 1);

            Assert.Equal("Long", m.LongShort);
            Assert.Equal(600000m, m.NetAmount);
            Assert.Equal(1000000m, m.NetBuyAmount);
            Assert.Equal(400000m, m.NetSellAmount);
            Assert.Equal(1.10m, m.PositionRate);
            // 400000 sold at 1.12 against a cost of 1.10 gains 8000 USD, which is 8000 / 1.12 ≈
            // 7142.86 EUR.
            Assert.Equal(400000m * 0.02m / 1.12m, m.RealizedPNL);
            Assert.Equal("EUR", m.PNLCcy);
            Assert.Null(m.UnRealizedPNL);

            // Selling through the position leaves it short at the last rate.
            var flipped = PositionService.GetPositionMessages(trades.Concat(new[] { T("3", OrderSides.Sell, 1000000m, 1.15m, minute: 2) }), Req())
                .Single(x => x.GroupBySummaryLevel == 1);
            // 600000 long minus 1000000 sold leaves 400000 short, priced at the last trade's 1.15.
            Assert.Equal("Short", flipped.LongShort);
            Assert.Equal(400000m, flipped.NetAmount);
            Assert.Equal(1.15m, flipped.PositionRate);
        }

        [Fact]
        public void Grouping_ParentsFirst_OwnerLevelOnlyBelowSummary()
        {
            var trades = new[]
            {
                T("1", OrderSides.Buy, 1m, 1.1m, "A"), T("2", OrderSides.Buy, 2m, 1.1m, "B"),
                T("3", OrderSides.Sell, 3m, 1.1m, "A", Spot.AddDays(1))
            };

            var byAccount = PositionService.GetPositionMessages(trades, Req(PositionGroupBy.Account));
            // Grouping by account gives one summary, two level-2 rows and three level-3 rows, each
            // parent listed before its children. The owners read A, B, A, so the third trade (A,
            // spot + 1) sits under a separate level-2 row.
            Assert.Equal(new[] { 1, 2, 2, 3, 3, 3 }, byAccount.Select(m => m.GroupBySummaryLevel));
            Assert.Equal(new[] { "A", "B", "A" }, byAccount.Where(m => m.GroupBySummaryLevel == 3).Select(m => m.AccountOwnerName));

            // Summary grouping stops at level 2.
            Assert.DoesNotContain(PositionService.GetPositionMessages(trades, Req()), m => m.GroupBySummaryLevel == 3);
        }

        [Fact]
        public void Period_BoundsAreInclusive_AndUnsetBoundsOpen()
        {
            Trade trade = T("1", OrderSides.Buy, 1m, 1m);
            var req = new PositionSubscriptionRequest();
            // A request with no dates set admits every trade.
            Assert.True(PositionService.IsInPeriod(trade, req));

            req.FromDate = trade.ExecutionTime;
            Assert.True(PositionService.IsInPeriod(trade, req));
            req.FromDate = trade.ExecutionTime.AddSeconds(1);
            Assert.False(PositionService.IsInPeriod(trade, req));

            // DateTime.MinValue counts as unset, so only ToDate bounds the trade here.
            req.FromDate = DateTime.MinValue;
            req.ToDate = trade.ExecutionTime.AddSeconds(-1);
            Assert.False(PositionService.IsInPeriod(trade, req));

            // With UseTradeDate, TradeDate is compared in place of ExecutionTime, and a FromDate
            // equal to it still admits the trade.
            req.UseTradeDate = true;
            req.ToDate = DateTime.MinValue;
            req.FromDate = new DateTime(2026, 3, 3);
            trade.TradeDate = new DateTime(2026, 3, 3);
            Assert.True(PositionService.IsInPeriod(trade, req));
        }
    }
}
