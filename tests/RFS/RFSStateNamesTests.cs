// RFS request states as RFSRequestManager (009) publishes them against the stand-in trading server,
// read under the names the RFS, board and sales-dealer views test (003, 006): a price request
// acknowledged, then cancelled.
using System;
using System.Collections.Concurrent;
using System.Linq;
using BrameVan.Common.RFS;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using Tests.TradingServer;
using Xunit;

namespace Tests.RFS
{
    [Collection("standin")]
    public class RFSStateNamesTests
    {
        /// <summary>
        /// The fixture is taken only so that xUnit supplies it; this test logs in itself.
        /// </summary>
        public RFSStateNamesTests(StandInFixture fixture) { }

        [Fact]
        public void ACancelledPriceEndsTheTicketsAndIsAuditedAsWithdrawn()
        {
            Assert.True(StandInFixture.Login().IsSuccessful);
            var manager = RFSRequestManager.Instance;
            // The manager is initialised after a successful login, in that order.
            manager.InitializePostLogin();
            // The handler enqueues while the Wait predicates read, so a concurrent queue is used.
            var updates = new ConcurrentQueue<RFSRequest>();
            EventHandler<RFSRequestUpdateEventArgs> onUpdate = (s, e) => updates.Enqueue(e.RFSRequestObj);
            manager.RFSRequestUpdated += onUpdate;
            try
            {
                // A tick-based view id keeps this request's updates apart from any others the
                // shared manager publishes.
                string view = "CXL" + DateTime.UtcNow.Ticks;
                manager.SendRFSPriceRequest(new RFSPriceRequest
                {
                    ViewId = view, CcyPair = "EUR/GBP", DealtCcy = "EUR", DealtAmount = 1000000m, Expiry = 30, Tenor = "SPOT",
                    TradeSide = RFSTradeSides.TwoWay, PriceType = TradeTypes.Spot, Organization = StandInFixture.Org,
                    Channel = FXIConstants.FXI_DEALING_CHANNEL_SALES_DEALER_RFS_SPOT
                });
                // The predicate yields null until an update for this view in the Streaming state
                // has been queued.
                var streaming = StandInFixture.Wait(() => updates.FirstOrDefault(r => r.ViewId == view && r.RequestState == RFSRequestStates.Streaming));
                // The acknowledgement's time, read with the shipped options loaded.
                Assert.NotEqual(DateTime.MinValue, streaming.TimeStamp);
                // The board tile, the RFS and sales-dealer tickets take the acknowledged price as theirs.
                Assert.Equal(RFSRequestStates.RFS_RECEIVED_PRICE, streaming.RequestState);
                // These equality asserts all hold only if RFS_RECEIVED_PRICE, SERVER_RESPONSE,
                // PRICESTREAM and Requested have the same value as Streaming.
                Assert.Equal(RFSRequestStates.SERVER_RESPONSE, streaming.RequestState);
                Assert.Equal(RFSRequestStates.PRICESTREAM, streaming.RequestState);
                Assert.Equal(RFSRequestStates.Requested, streaming.RequestState);

                // The request is cancelled by its view id, the same key the price request was sent
                // with.
                manager.CancelRFSPrice(view);
                var cancelled = StandInFixture.Wait(() => updates.FirstOrDefault(r => r.ViewId == view && r.RequestState == RFSRequestStates.Cancelled));
                // Likewise, CANCELLED and NOTHING_DONE must share Cancelled's value.
                Assert.Equal(RFSRequestStates.CANCELLED, cancelled.RequestState);
                Assert.Equal(RFSRequestStates.NOTHING_DONE, cancelled.RequestState);
                Assert.False(cancelled.IsActive);
                Assert.Equal(TradingEvents.RFSWithdrawn, cancelled.TradingEvent);
            }
            finally
            {
                // The manager instance outlives this test, so the handler is removed. Otherwise
                // later updates would keep filling this test's queue.
                manager.RFSRequestUpdated -= onUpdate;
            }
        }
    }
}
