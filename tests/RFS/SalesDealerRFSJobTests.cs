// Sales-dealer RFS job as SDTradingWindow joins it: the sales dealer (sales1 of BANK1 in
// StandInFixture) logs in and gets its customers from the login reply; a price request for a
// customer org and account, as the ticket's lists offer them, goes through RFSRequestManager (009)
// to the stand-in trading server, the customer buys the offered quote, the accept is built by
// SDSpotOutrightTradeRequestBuilder (003) and sent through RFSRequestManager, and the customer's
// trade comes back under the request's transaction id. The request is in turbo mode, so
// RapidHitProtector (003) blocks the pair once the deal is done. An outright request is quoted
// until it expires.
using System;
using System.Collections.Concurrent;
using System.Linq;
using BrameVan.Common.GridAPI;
using BrameVan.Common.OrderManagement;
using BrameVan.Common.RefData;
using BrameVan.Common.RFS;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using PrineLia.UI;
using Tests.CommonLibs;
using Tests.TradingServer;
using Xunit;

namespace Tests.RFS
{
    [Collection("standin")]
    public class SalesDealerRFSJobTests : DealerSession
    {
        public const string SalesDealer = "sales1";
        readonly object options = AppData.OptionsObj;

        public SalesDealerRFSJobTests(StandInFixture fixture) { }

        public override void Dispose()
        {
            AppData.OptionsObj = options;
            base.Dispose();
        }

        [Fact]
        public void CustomerBuyOfTheOfferBooksATradeOnTheRequest()
        {
            // The sales dealer's permissions from the login reply (DealerSession); as
            // MainWindowHelper.LoadModelObjects: the reference data, then the user options updated
            // from it and from the login reply (UpdateUserOptions), the customers included.
            LogIn(SalesDealer, "secret3");
            Assert.True(AppData.UserPermissionsObj.AllowSalesDealerTrading);
            // MIFID in the permissions and the login reply's mifidEnabled show the tickets' MiFID fields.
            Assert.True(AppData.UserPermissionsObj.ShowMifid);
            Assert.True(Options.Load(true));
            Assert.True(Loader.Load(false));
            TestEnv.CallStatic(Type.GetType("PrineLia.UI.MainWindowHelper, PrineLia", true), "UpdateUserOptions");
            // The ticket's customer and account lists, as SDSpotOutrightTradeView.LoadSDOrgDropdown fills them.
            var customers = ((Options)AppData.OptionsObj).ICCOptionsObj.CustomerOrganizationsObj;
            var orgs = customers.GetOrganizationsList(ClientTradingMode.SalesDealer).Keys;
            Assert.Contains(StandInFixture.Org, orgs);
            Assert.DoesNotContain(DealerOrg, orgs);
            string account = customers.GetLeList(StandInFixture.Org, ClientTradingMode.SalesDealer).Single();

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
                    TradeSide = RFSTradeSides.TwoWay, PriceType = TradeTypes.Spot, Organization = StandInFixture.Org, Account = account, TurboMode = true,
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
                Assert.Equal(StandInFixture.Org, trade.CustomerOrg);
                Assert.Equal(account, trade.CustomerAccount);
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
            }
        }

        // The spot/outright ticket's request for a forward tenor (SDSpotOutrightTradeView): an
        // outright with no far leg, on the outright channel. The program's validator passes it
        // (a swap without a far leg it refuses), the quotes come with their forward points, and
        // its expiry reaches the ticket under the name it resets on.
        [Fact]
        public void OutrightRequestIsQuotedWithForwardPointsUntilItExpires()
        {
            Assert.True(StandInFixture.Login().IsSuccessful);
            var manager = RFSRequestManager.Instance;
            manager.InitializePostLogin();
            var updates = new ConcurrentQueue<RFSRequest>();
            var books = new ConcurrentQueue<RFSQuoteBook>();
            EventHandler<RFSRequestUpdateEventArgs> onUpdate = (s, e) => updates.Enqueue(e.RFSRequestObj);
            RFSPriceUpdateEventHandler onBook = (s, e) => { foreach (var b in e.QuoteBookCollection) books.Enqueue(b); };
            manager.RFSRequestUpdated += onUpdate;
            GridAPIClient.Instance.RFSPriceUpdateReceived += onBook;
            string view = "SDO" + DateTime.UtcNow.Ticks;
            try
            {
                var request = new RFSPriceRequest
                {
                    ViewId = view, CcyPair = "EUR/USD", DealtCcy = "EUR", DealtAmount = 1000000m, Expiry = 5, Tenor = "1M", BookDepth = 1,
                    TradeSide = RFSTradeSides.None, PriceType = TradeTypes.Swap, Organization = StandInFixture.Org, IsCustomerSpreadsEnabled = true,
                    Channel = FXIConstants.FXI_DEALING_CHANNEL_SALES_DEALER_RFS_OUTRIGHT
                };
                Assert.False(RFSRequestValidator.ValidatePriceRequest(request));
                request.PriceType = TradeTypes.Outright;
                Assert.True(RFSRequestValidator.ValidatePriceRequest(request));
                manager.SendRFSPriceRequest(request);

                var active = StandInFixture.Wait(() => updates.FirstOrDefault(r => r.ViewId == view && r.RequestState == RFSRequestStates.Active));
                var offer = StandInFixture.Wait(() => books.Where(b => b.RequestId == active.ReferenceId && b.OfferQuotes.Count > 0).Select(b => b.OfferQuotes[0]).FirstOrDefault());
                Assert.True(offer.ForwardPoints > 0);
                Assert.True(offer.Rate > offer.SpotRate);

                var expired = StandInFixture.Wait(() => updates.FirstOrDefault(r => r.ViewId == view && r.RequestState == RFSRequestStates.Expired));
                Assert.Equal(RFSRequestStates.COMPLETION_RECEIVED_FROM_SENDER_QUEUE, expired.RequestState);
            }
            finally
            {
                manager.RFSRequestUpdated -= onUpdate;
                GridAPIClient.Instance.RFSPriceUpdateReceived -= onBook;
            }
        }
    }
}
