// RFS request states as RFSRequestManager (009) publishes them against the stand-in trading server,
// read under the names the RFS, board and sales-dealer views test (003, 006), and the deal that
// RapidHitProtector (003) turns into a 30 s block of the pair.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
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
    public class RFSStateNamesTests
    {
        readonly ConcurrentQueue<RFSRequest> updates = new ConcurrentQueue<RFSRequest>();
        readonly ConcurrentQueue<RFSQuoteBook> books = new ConcurrentQueue<RFSQuoteBook>();

        public RFSStateNamesTests(StandInFixture fixture) { }

        static T Wait<T>(Func<T> probe) where T : class
        {
            var sw = Stopwatch.StartNew();
            T found;
            while ((found = probe()) == null && sw.ElapsedMilliseconds < 15000) Thread.Sleep(50);
            Assert.True(found != null, "nothing arrived within 15 s");
            return found;
        }

        RFSRequest WaitFor(string view, RFSRequestStates state)
        {
            return Wait(() => updates.FirstOrDefault(r => r.ViewId == view && r.RequestState == state));
        }

        void Run(Action<RFSRequestManager> job)
        {
            var login = new LoginRequest(StandInFixture.User, StandInFixture.Password, StandInFixture.Org);
            login.AuthenticationMode = ConnectionProperties.Instance.AuthenticationMode;
            login.AdditionalInfo = new Dictionary<string, string> { ["APP_VERSION"] = "1.0", ["BRAND"] = "OCX" };
            Assert.True(GridAPIClient.Instance.Login(login).IsSuccessful);
            var manager = RFSRequestManager.Instance;
            manager.InitializePostLogin();
            EventHandler<RFSRequestUpdateEventArgs> onUpdate = (s, e) => updates.Enqueue(e.RFSRequestObj);
            RFSPriceUpdateEventHandler onBook = (s, e) => { foreach (var b in e.QuoteBookCollection) books.Enqueue(b); };
            manager.RFSRequestUpdated += onUpdate;
            GridAPIClient.Instance.RFSPriceUpdateReceived += onBook;
            try { job(manager); }
            finally
            {
                manager.RFSRequestUpdated -= onUpdate;
                GridAPIClient.Instance.RFSPriceUpdateReceived -= onBook;
            }
        }

        static RFSPriceRequest PriceRequest(string view, string pair, bool turbo)
        {
            return new RFSPriceRequest
            {
                ViewId = view, CcyPair = pair, DealtCcy = pair.Substring(0, 3), DealtAmount = 1000000m, Expiry = 30, Tenor = "SPOT",
                TradeSide = RFSTradeSides.TwoWay, PriceType = TradeTypes.Spot, Organization = StandInFixture.Org, TurboMode = turbo,
                Channel = FXIConstants.FXI_DEALING_CHANNEL_SALES_DEALER_RFS_SPOT
            };
        }

        [Fact]
        public void ACancelledPriceEndsTheTicketsAndIsAuditedAsWithdrawn()
        {
            Run(manager =>
            {
                string view = "CXL" + DateTime.UtcNow.Ticks;
                manager.SendRFSPriceRequest(PriceRequest(view, "EUR/GBP", false));
                var streaming = WaitFor(view, RFSRequestStates.Streaming);
                // The board tile, the RFS and sales-dealer tickets take the acknowledged price as theirs.
                Assert.Equal(RFSRequestStates.RFS_RECEIVED_PRICE, streaming.RequestState);
                Assert.Equal(RFSRequestStates.SERVER_RESPONSE, streaming.RequestState);
                Assert.Equal(RFSRequestStates.PRICESTREAM, streaming.RequestState);
                Assert.Equal(RFSRequestStates.Requested, streaming.RequestState);

                manager.CancelRFSPrice(view);
                var cancelled = WaitFor(view, RFSRequestStates.Cancelled);
                Assert.Equal(RFSRequestStates.CANCELLED, cancelled.RequestState);
                Assert.Equal(RFSRequestStates.NOTHING_DONE, cancelled.RequestState);
                Assert.False(cancelled.IsActive);
                Assert.Equal(TradingEvents.RFSWithdrawn, cancelled.TradingEvent);
            });
        }

        [Fact]
        public void ATurboDealReachesTheTicketsAndBlocksThePairForRapidHits()
        {
            bool fullAmount = AppData.UserPermissionsObj.AllowFullAmountOrders;
            AppData.UserPermissionsObj.AllowFullAmountOrders = true;
            RapidHitProtector.Instance.InitializePostLogin();
            try
            {
                Run(manager =>
                {
                    string view = "TRB" + DateTime.UtcNow.Ticks;
                    manager.SendRFSPriceRequest(PriceRequest(view, "AUD/USD", true));
                    var active = WaitFor(view, RFSRequestStates.Streaming);
                    var offer = Wait(() => books.Where(b => b.RequestId == active.ReferenceId && b.OfferQuotes.Count > 0).Select(b => b.OfferQuotes[0]).LastOrDefault());
                    Assert.True(RapidHitProtector.Instance.IsTradingEnabled("AUD/USD"));

                    manager.SendRFSTradeRequest(SalesDealerTradeRequestTests.Build("SDSpotOutrightTradeRequestBuilder", active,
                        SalesDealerTradeRequestTests.AcceptArgs(offer.Rate, RFSTradeSides.Buy, null, offer.QuoteReferenceId, offer.Provider)));

                    var pending = WaitFor(view, RFSRequestStates.AwaitingTradeResult);
                    Assert.Equal(RFSRequestStates.DEAL_PENDING, pending.RequestState);
                    Assert.Equal(RFSRequestStates.SENT_TO_SERVER, pending.RequestState);
                    // The board tile ends and the board, sales-dealer and RFS windows report the trade request.
                    var acknowledged = WaitFor(view, RFSRequestStates.Completed);
                    Assert.Equal(RFSRequestStates.RFS_TRADE_SUCCESS, acknowledged.RequestState);
                    Assert.Equal(RFSRequestStates.REQUEST_SENDING_SUCCEEDED, acknowledged.RequestState);
                    Assert.Equal(RFSRequestStates.PriceAccepted, acknowledged.RequestState);
                    Assert.Equal(RFSRequestStates.SERVER_COMPLETION, acknowledged.RequestState);
                    var dealt = WaitFor(view, RFSRequestStates.DealReceived);
                    Assert.Equal(RFSRequestStates.Done, dealt.RequestState);
                    Assert.Equal(RFSRequestStates.TRADE_REQUEST_SUBMISSION_SUCCESS, dealt.RequestState);
                    Assert.Equal(RFSRequestStates.AllTradesCompleted, dealt.RequestState);
                    Assert.Single(dealt.Trades);

                    Assert.False(RapidHitProtector.Instance.IsTradingEnabled("AUD/USD"));
                    Assert.Contains("AUD/USD", RapidHitProtector.Instance.GetCcyPairsDisabledForTrading());
                });
            }
            finally
            {
                RapidHitProtector.Instance.Dispose();
                AppData.UserPermissionsObj.AllowFullAmountOrders = fullAmount;
            }
        }
    }
}
