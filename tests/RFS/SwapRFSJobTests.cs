// Swap RFS against the stand-in trading server, as the sales-dealer swap ticket (SDSwapTradeView)
// joins it: a 1W/1M price request through RFSRequestManager (009), its quotes read with their far
// legs, the customer's deal on the offer built by SDSwapTradeRequestBuilder (003) and sent through
// RFSRequestManager, the swap trade back as its two legs and the market at it (the trade ticket's
// snapshot, MarketSnapshotDataStore, 007). And the swap-points board's store
// (SwapPointsDataStore, 007, as RFSSwapPointsView subscribes it) fed with a pair's points per tenor.
using System;
using System.Collections.Concurrent;
using System.Linq;
using BrameVan.Common.Data;
using BrameVan.Common.GridAPI;
using BrameVan.Common.OrderManagement;
using BrameVan.Common.RefData;
using BrameVan.Common.RFS;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using Tests.TradingServer;
using Xunit;

namespace Tests.RFS
{
    [Collection("standin")]
    public class SwapRFSJobTests
    {
        public SwapRFSJobTests(StandInFixture fixture) { }

        [Fact]
        public void ASwapIsQuotedOnBothLegsAndBookedAsATwoLegTrade()
        {
            Assert.True(StandInFixture.Login().IsSuccessful);
            object refData = AppData.FXIRefDataObj;
            var manager = RFSRequestManager.Instance;
            manager.InitializePostLogin();
            var updates = new ConcurrentQueue<RFSRequest>();
            var books = new ConcurrentQueue<RFSQuoteBook>();
            var trades = new ConcurrentQueue<Trade>();
            EventHandler<RFSRequestUpdateEventArgs> onUpdate = (s, e) => updates.Enqueue(e.RFSRequestObj);
            EventHandler<TradesProcessedEventArgs> onTrades = (s, e) => { foreach (var t in e.Trades) trades.Enqueue(t); };
            RFSPriceUpdateEventHandler onBook = (s, e) => { foreach (var b in e.QuoteBookCollection) books.Enqueue(b); };
            manager.RFSRequestUpdated += onUpdate;
            manager.TradesProcessed += onTrades;
            GridAPIClient.Instance.RFSPriceUpdateReceived += onBook;
            try
            {
                string view = "SW" + DateTime.UtcNow.Ticks;
                manager.SendRFSPriceRequest(new RFSPriceRequest
                {
                    ViewId = view, CcyPair = "EUR/USD", DealtCcy = "EUR", DealtAmount = 1000000m, FarDealtAmount = 2000000m, Expiry = 30,
                    Tenor = "1W", FarTenor = "1M", TradeSide = RFSTradeSides.TwoWay, PriceType = TradeTypes.Swap, Organization = StandInFixture.Org,
                    Channel = FXIConstants.FXI_DEALING_CHANNEL_SALES_DEALER_RFS_SWAP_VIEW
                });
                var active = StandInFixture.Wait(() => updates.FirstOrDefault(r => r.ViewId == view && r.RequestState == RFSRequestStates.Active));
                var book = StandInFixture.Wait(() => books.LastOrDefault(b => b.RequestId == active.ReferenceId && b.OfferQuotes.Count > 0 && b.BidQuotes.Count > 0));
                RFSQuote offer = book.OfferQuotes[0], far = (RFSQuote)offer.FarLegQuote;
                // Each near quote with its far leg: the other side, the far amount and date, on the
                // same spot rate; each leg's rate is that spot rate and its forward points.
                Assert.Equal(TradeTypes.Swap, book.TradeType);
                Assert.Empty(book.FarLegQuotes);
                Assert.True(far.IsBid);
                Assert.False(((RFSQuote)book.BidQuotes[0].FarLegQuote).IsBid);
                Assert.Equal(2000000m, far.DealtAmount);
                Assert.True(book.FarValueDate > book.ValueDate);
                Assert.Equal(offer.SpotRate, far.SpotRate);
                Assert.Equal(offer.SpotRate + offer.ForwardPoints, offer.Rate);
                Assert.Equal(far.SpotRate + far.ForwardPoints, far.Rate);
                Assert.True(far.ForwardPoints > offer.ForwardPoints && offer.ForwardPoints > 0);

                // The customer's deal on the ticket's offer side (its BID button: buy near, sell far).
                var request = SalesDealerTradeRequestTests.Build("SDSwapTradeRequestBuilder", active,
                    SalesDealerTradeRequestTests.AcceptArgs(offer.Rate, RFSTradeSides.BID, 0m, offer.QuoteReferenceId, offer.Provider));
                manager.SendRFSTradeRequest(request);

                StandInFixture.Wait(() => trades.Count(t => t.RFSRequestId == active.ReferenceId) == 2 ? trades : null);
                Trade near = trades.Single(t => t.RFSRequestId == active.ReferenceId && !t.IsFarLegTrade);
                Trade farLeg = trades.Single(t => t.RFSRequestId == active.ReferenceId && t.IsFarLegTrade);
                // One trade, two legs, both kept on the request.
                Assert.Equal(near.TradeId, farLeg.TradeId);
                Assert.Equal(2, active.Trades.Count);
                Assert.Equal(TradeTypes.Swap, near.TradeType);
                Assert.Equal(OrderSides.BUY, near.BuySell);
                Assert.Equal(OrderSides.SELL, farLeg.BuySell);
                Assert.Equal(offer.Rate, near.Rate);
                Assert.Equal(far.Rate, farLeg.Rate);
                Assert.Equal(1000000m, near.DealtAmount);
                Assert.Equal(2000000m, farLeg.DealtAmount);
                Assert.Equal(book.FarValueDate, farLeg.ValueDate);
                Assert.Equal(far.ForwardPoints - offer.ForwardPoints, near.SwapPoints);

                // The market at the trade, by its id: the quotes sent with the one dealt, each at
                // its near and far rate, their difference the trade's swap points.
                Assert.True(FXIRefData.Load(false));
                MarketSnapshotCollection snapshot = MarketSnapshotDataStore.GetInstance().GetSnapShot(near);
                Assert.True(snapshot.IsSuccessful);
                Assert.NotEmpty(snapshot.BidPrices);
                Assert.NotEmpty(snapshot.OfferPrices);
                Assert.All(snapshot.BidPrices.Concat(snapshot.OfferPrices), p => Assert.Equal(near.SwapPoints, p.SwapPoints));
            }
            finally
            {
                AppData.FXIRefDataObj = refData;
                manager.RFSRequestUpdated -= onUpdate;
                manager.TradesProcessed -= onTrades;
                GridAPIClient.Instance.RFSPriceUpdateReceived -= onBook;
            }
        }

        [Fact]
        public void TheSwapPointsBoardGetsThePairsPointsPerTenor()
        {
            Assert.True(StandInFixture.Login().IsSuccessful);
            object refData = AppData.FXIRefDataObj;
            bool rfs = AppData.UserPermissionsObj.EnableRFS;
            try
            {
                Assert.True(FXIRefData.Load(false));
                AppData.UserPermissionsObj.EnableRFS = true;
                var store = SwapPointsDataStore.GetInstance();
                store.MakeSubscription("GBP/USD");
                var points = StandInFixture.Wait(() => { var p = store.GetSwapPoints("GBP/USD"); return p.Count == 8 ? p : null; });

                // Every tenor the board shows, its points growing with the tenor (GBP/USD's
                // forward points rise day by day), scaled to pips for display.
                string[] tenors = { "ON", "TN", "SN", "1M", "3M", "6M", "9M", "1Y" };
                Assert.Equal(tenors.OrderBy(t => t), points.Keys.OrderBy(t => t));
                Assert.All(tenors.Skip(3).Zip(tenors.Skip(4), (a, b) => points[a].BidPoints < points[b].BidPoints), Assert.True);
                Assert.All(points.Values, p => Assert.True(p.BidPoints > 0 && p.BidPoints == p.OfferPoints));
                Assert.Equal(points["1M"].BidPoints * 10000m, decimal.Parse(points["1M"].DisplayBidPoints, System.Globalization.CultureInfo.InvariantCulture));
            }
            finally
            {
                AppData.FXIRefDataObj = refData;
                AppData.UserPermissionsObj.EnableRFS = rfs;
            }
        }
    }
}
