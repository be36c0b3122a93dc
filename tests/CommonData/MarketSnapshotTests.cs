using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using BrameVan.Common.Data;
using BrameVan.Common.GridAPI;
using BrameVan.Common.OrderManagement;
using BrameVan.Common.RefData;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using Tests.TradingServer;
using Xunit;
using UserPermissions = BrameVan.Portable.GlobalData.UserPermissions;

namespace Tests.CommonData
{
    /// <summary>
    /// The trade ticket's market snapshot (006 MarketSnapshotView through 007
    /// MarketSnapshotDataStore) of an ESP trade placed through OrderBookManagerController, with the
    /// GridAPI client against the stand-in trading server.
    /// </summary>
    [Collection("standin")]
    public class MarketSnapshotTests : IDisposable
    {
        readonly object permissions = AppData.UserPermissionsObj, options = AppData.OptionsObj, refData = AppData.FXIRefDataObj;
        readonly OrderBookManagerController controller;

        // As after the program's login: permissions and options set, the reference data queried,
        // the order book managers initialised once the persistent orders are restored.
        public MarketSnapshotTests(StandInFixture fixture)
        {
            AppData.UserPermissionsObj = new UserPermissions();
            AppData.OptionsObj = new Options { ICCOptionsObj = new ICCOptions(), FXIOptionsObj = new FXIOptions() };
            Assert.True(StandInFixture.Login().IsSuccessful);
            Assert.True(FXIRefData.Load(false));
            controller = new OrderBookManagerController();
            var restored = new ManualResetEventSlim();
            controller.TraderOrderBookManager.ActiveOrderQueryCompleted += (s, e) => restored.Set();
            controller.InitializePostLogin();
            Assert.True(restored.Wait(15000), "persistent orders were not restored");
        }

        public void Dispose()
        {
            controller.Clear();
            AppData.UserPermissionsObj = (UserPermissions)permissions;
            AppData.OptionsObj = options;
            AppData.FXIRefDataObj = refData;
        }

        [Fact]
        public void EspTradeSnapshotIsTheBookAtTheTradeWithTheDealtOfferHighlighted()
        {
            // The trade as the blotter (MonitoringViews) receives it from the order book.
            var trades = new ConcurrentQueue<Trade>();
            EventHandler<TradesProcessedEventArgs> onTrades = (s, e) => e.Trades.ForEach(trades.Enqueue);
            OrderBook.ESPOrderBookInstance.TradesProcessed += onTrades;
            var request = new OrderRequest
            {
                ClientOrderId = "C" + Guid.NewGuid().ToString("N"), CcyPair = "EUR/USD", DealtCcy = "EUR", BuySell = OrderSides.BUY,
                OrderAmount = 1000000m, OrderType = OrderTypes.Market, PureMarketOrder = true, TimeInForce = OrderExpiryTypes.IOC,
                CustomerOrg = StandInFixture.Org, CustomerId = StandInFixture.User, CustomerAccount = StandInFixture.Org + "-LE", TradeChannel = "DNET/ESP", ViewId = "V1"
            };
            controller.SubmitOrder(request);
            Order order = StandInFixture.Wait(() => OrderBook.ESPOrderBookInstance.GetOrderByClientOrderId(request.ClientOrderId));
            Trade trade = StandInFixture.Wait(() => trades.FirstOrDefault(t => t.OrderId == order.OrderId));
            OrderBook.ESPOrderBookInstance.TradesProcessed -= onTrades;

            MarketSnapshotCollection snapshot = MarketSnapshotDataStore.GetInstance().GetSnapShot(trade);
            Assert.True(snapshot.IsSuccessful);
            // Every tier of the pair's three providers, bids best (highest) first, offers lowest
            // first; the offer the buy was dealt on is highlighted, and only it.
            Assert.Equal(9, snapshot.BidPrices.Count);
            Assert.Equal(snapshot.BidPrices.Select(s => s.Rate).OrderByDescending(r => r), snapshot.BidPrices.Select(s => s.Rate));
            Assert.Equal(snapshot.OfferPrices.Select(s => s.Rate).OrderBy(r => r), snapshot.OfferPrices.Select(s => s.Rate));
            Assert.True(snapshot.BidPrices[0].Rate < snapshot.OfferPrices[0].Rate);
            MarketSnapshot dealt = snapshot.OfferPrices.Concat(snapshot.BidPrices).Single(s => s.Highlight);
            Assert.Equal(trade.CounterParty, dealt.ProviderName);
            Assert.Equal(trade.Rate, dealt.Rate);
            Assert.Contains(dealt, snapshot.OfferPrices);

            // A trade the server does not know: a failed snapshot with no prices.
            MarketSnapshotCollection unknown = MarketSnapshotDataStore.GetInstance().GetSnapShot(new Trade { TradeId = "NONE" + DateTime.UtcNow.Ticks, CcyPair = "EUR/USD", DealtCcy = "EUR" });
            Assert.False(unknown.IsSuccessful);
            Assert.Empty(unknown.BidPrices.Concat(unknown.OfferPrices));
        }
    }
}
