/*
 * Checks NotificationData.GetKey: the alert event, then "|" and the RFS request's TransactionId,
 * or the trade's OrderId and TradeId once a trade is set.
 */
using BrameVan.Portable.GridAPI;
using PrineLia;
using Xunit;

namespace Tests.Trading
{
    // Alert de-duplication key (DisplayAlertController shows one pop-up per key).
    public class NotificationKeyTests
    {
        [Fact]
        public void Key_IsEventPlusSource_TradeBeforeRfsRequest()
        {
            var rfs = new RFSRequest { TransactionId = "TX9" };
            var data = new NotificationData { AlertEvent = TradeAlertEvents.TradeIsVerified, RFSRequestObj = rfs };
            Assert.Equal(TradeAlertEvents.TradeIsVerified + "|TX9", data.GetKey());

            // The trade takes over the key even though the RFS request stays set.
            data.TradeObj = new Trade { OrderId = "O1", TradeId = "T1" };
            Assert.Equal(TradeAlertEvents.TradeIsVerified + "|O1|T1", data.GetKey());
        }
    }
}
