using BrameVan.Common;
using Xunit;

namespace Tests.CommonLibs
{
    // The trade-ticket templates themselves are read and filled in the ticket print (UILibTests).
    public class ResourceTests
    {
        [Fact]
        public void PrefixedNamesReachTheResourceAndUnknownOrEmptyNamesGiveNull()
        {
            Assert.NotNull(AppResourceManager.GetResource("BrameVan.Common.TradeTicket.html"));
            Assert.Null(AppResourceManager.GetResource(""));
            Assert.Null(AppResourceManager.GetResource(null));
            Assert.Null(AppResourceManager.GetResource("tradeticket.html"));
        }
    }
}
