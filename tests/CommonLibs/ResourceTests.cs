using System.IO;
using BrameVan.Common;
using Xunit;

namespace Tests.CommonLibs
{
    public class ResourceTests
    {
        [Theory]
        [InlineData("TradeTicket.html", "$SPOT_RATE$")]
        [InlineData("OutrightTradeTicket.html", "$FWD_POINTS$")]
        [InlineData("SwapTradeTicket.html", "$FAR_VALUE_DATE$")]
        public void TradeTicketTemplatesAreEmbeddedWithThePrinterPlaceholders(string name, string legMarker)
        {
            using (var reader = new StreamReader(AppResourceManager.GetResource(name)))
            {
                string html = reader.ReadToEnd();
                Assert.Contains("$TRADE_ID$", html);
                Assert.Contains("$COPY_RIGHT_TEXT$", html);
                Assert.Contains(legMarker, html);
            }
            // the prefixed name reaches the same resource
            Assert.NotNull(AppResourceManager.GetResource("BrameVan.Common." + name));
        }

        [Fact]
        public void UnknownOrEmptyResourceNamesGiveNull()
        {
            Assert.Null(AppResourceManager.GetResource(""));
            Assert.Null(AppResourceManager.GetResource(null));
            Assert.Null(AppResourceManager.GetResource("tradeticket.html"));
        }
    }
}
