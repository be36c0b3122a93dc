// Sales-dealer RFS job as SDTradingWindow joins it: price request through RFSRequestManager (009)
// to the stand-in trading server, the customer buys the offered quote, the accept is built by
// SDSpotOutrightTradeRequestBuilder (003) and sent through RFSRequestManager, and the trade comes back.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BrameVan.Common.GridAPI;
using BrameVan.Common.OrderManagement;
using BrameVan.Common.RFS;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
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
                string view = "SD" + DateTime.UtcNow.Ticks;
                manager.SendRFSPriceRequest(new RFSPriceRequest
                {
                    ViewId = view, CcyPair = "EUR/USD", DealtCcy = "EUR", DealtAmount = 1000000m, Expiry = 30, Tenor = "SPOT",
                    TradeSide = RFSTradeSides.TwoWay, PriceType = TradeTypes.Spot, Organization = StandInFixture.Org,
                    Channel = FXIConstants.FXI_DEALING_CHANNEL_SALES_DEALER_RFS_SPOT
                });
                var active = StandInFixture.Wait(() => updates.FirstOrDefault(r => r.ViewId == view && r.RequestState == RFSRequestStates.Active));
                var offer = StandInFixture.Wait(() => books.Where(b => b.RequestId == active.ReferenceId && b.OfferQuotes.Count > 0).Select(b => b.OfferQuotes[0]).LastOrDefault());

                var request = SalesDealerTradeRequestTests.Build("SDSpotOutrightTradeRequestBuilder", active,
                    SalesDealerTradeRequestTests.AcceptArgs(offer.Rate, RFSTradeSides.Buy, null, offer.QuoteReferenceId, offer.Provider));
                manager.SendRFSTradeRequest(request);

                StandInFixture.Wait(() => updates.FirstOrDefault(r => r.ViewId == view && r.RequestState == RFSRequestStates.TradePending));
                var trade = StandInFixture.Wait(() => trades.FirstOrDefault(t => t.RFSRequestId == active.ReferenceId));
                Assert.Equal(offer.Rate, trade.Rate);
                Assert.Equal(OrderSides.BUY, trade.BuySell);
                Assert.NotNull(updates.FirstOrDefault(r => r.ViewId == view && r.RequestState == RFSRequestStates.TradeRequestSuccessfull));
            }
            finally
            {
                manager.RFSRequestUpdated -= onUpdate;
                manager.TradesProcessed -= onTrades;
                GridAPIClient.Instance.RFSPriceUpdateReceived -= onBook;
            }
        }
    }
}
