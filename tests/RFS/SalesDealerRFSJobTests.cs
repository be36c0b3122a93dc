// Sales-dealer RFS job as SDTradingWindow joins it: price request through RFSRequestManager (009)
// to the stand-in trading server, the customer buys the offered quote, the accept is built by
// SDSpotOutrightTradeRequestBuilder (003) and sent through RFSRequestManager, and the trade comes back
// under the request's transaction id.
// The request is in turbo mode, so RapidHitProtector (003) blocks the pair once the deal is done.
using System;
using System.Collections.Concurrent;
using System.Linq;
using BrameVan.Common.GridAPI;
using BrameVan.Common.OrderManagement;
using BrameVan.Common.RFS;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using PrineLia.UI;
using Tests.TradingServer;
using Xunit;

namespace Tests.RFS
{
    [Collection("standin")]
    public class SalesDealerRFSJobTests
    {
        public SalesDealerRFSJobTests(StandInFixture fixture) { }

        [Fact]
        public void CustomerBuyOfTheOfferBooksATradeOnTheRequest()
        {
            Assert.True(StandInFixture.Login().IsSuccessful);
            bool fullAmount = AppData.UserPermissionsObj.AllowFullAmountOrders;
            AppData.UserPermissionsObj.AllowFullAmountOrders = true;
            RapidHitProtector.Instance.InitializePostLogin();

            var manager = RFSRequestManager.Instance;
            manager.InitializePostLogin();
            // Each update with the state it was published in (the request object moves on).
            var updates = new ConcurrentQueue<Tuple<RFSRequest, RFSRequestStates>>();
            var books = new ConcurrentQueue<RFSQuoteBook>();
            var trades = new ConcurrentQueue<Trade>();
            EventHandler<RFSRequestUpdateEventArgs> onUpdate = (s, e) => updates.Enqueue(Tuple.Create(e.RFSRequestObj, e.RFSRequestObj.RequestState));
            EventHandler<TradesProcessedEventArgs> onTrades = (s, e) => { foreach (var t in e.Trades) trades.Enqueue(t); };
            RFSPriceUpdateEventHandler onBook = (s, e) => { foreach (var b in e.QuoteBookCollection) books.Enqueue(b); };
            var acks = new ConcurrentQueue<TradeAckResponseEventArgs>();
            TradeAckEventHandler onAck = (s, e) => acks.Enqueue(e);
            GridAPIClient.Instance.TradeAckResponseReceived += onAck;
            manager.RFSRequestUpdated += onUpdate;
            manager.TradesProcessed += onTrades;
            GridAPIClient.Instance.RFSPriceUpdateReceived += onBook;
            try
            {
                string view = "SD" + DateTime.UtcNow.Ticks;
                Func<RFSRequestStates, RFSRequest> reached = state =>
                    StandInFixture.Wait(() => updates.Where(u => u.Item1.ViewId == view && u.Item2 == state).Select(u => u.Item1).FirstOrDefault());
                manager.SendRFSPriceRequest(new RFSPriceRequest
                {
                    ViewId = view, CcyPair = "EUR/USD", DealtCcy = "EUR", DealtAmount = 1000000m, Expiry = 30, Tenor = "SPOT",
                    TradeSide = RFSTradeSides.TwoWay, PriceType = TradeTypes.Spot, Organization = StandInFixture.Org, TurboMode = true,
                    Channel = FXIConstants.FXI_DEALING_CHANNEL_SALES_DEALER_RFS_SPOT
                });
                var active = reached(RFSRequestStates.Active);
                var offer = StandInFixture.Wait(() => books.Where(b => b.RequestId == active.ReferenceId && b.OfferQuotes.Count > 0).Select(b => b.OfferQuotes[0]).LastOrDefault());
                Assert.True(RapidHitProtector.Instance.IsTradingEnabled("EUR/USD"));

                var request = SalesDealerTradeRequestTests.Build("SDSpotOutrightTradeRequestBuilder", active,
                    SalesDealerTradeRequestTests.AcceptArgs(offer.Rate, RFSTradeSides.Buy, null, offer.QuoteReferenceId, offer.Provider));
                manager.SendRFSTradeRequest(request);

                var trade = StandInFixture.Wait(() => trades.FirstOrDefault(t => t.RFSRequestId == active.ReferenceId));
                // Under the request's transaction id, which the ticket takes its trade by
                // (SDTradingWindow.OnTradesProcessed), and acknowledged under it.
                Assert.Equal(active.TransactionId, trade.TradeId);
                Assert.True(StandInFixture.Wait(() => acks.FirstOrDefault(a => a.TradeId == trade.TradeId)).Successful);
                Assert.Equal(offer.Rate, trade.Rate);
                Assert.Equal(OrderSides.BUY, trade.BuySell);
                // The trade request sent, acknowledged and the deal stored on the request, under
                // the names the board, sales-dealer and RFS windows read.
                reached(RFSRequestStates.DEAL_PENDING);
                reached(RFSRequestStates.RFS_TRADE_SUCCESS);
                Assert.Single(reached(RFSRequestStates.DealReceived).Trades);

                Assert.False(RapidHitProtector.Instance.IsTradingEnabled("EUR/USD"));
                Assert.Contains("EUR/USD", RapidHitProtector.Instance.GetCcyPairsDisabledForTrading());
            }
            finally
            {
                manager.RFSRequestUpdated -= onUpdate;
                manager.TradesProcessed -= onTrades;
                GridAPIClient.Instance.RFSPriceUpdateReceived -= onBook;
                GridAPIClient.Instance.TradeAckResponseReceived -= onAck;
                RapidHitProtector.Instance.Dispose();
                AppData.UserPermissionsObj.AllowFullAmountOrders = fullAmount;
            }
        }
    }
}
