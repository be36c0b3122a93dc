// Trading is enabled by the server's order-execution push after login: the GridAPI client raises
// OrderExecutionChanged, which DealingPageControl.OnOrderExecutionChanged turns into
// AppData.IsTradingEnabled when the organization is the logged-in user's (a WPF control, so the
// tests stop at the client's event).
using System.Collections.Concurrent;
using System.Linq;
using BrameVan.Common.GridAPI;
using BrameVan.Portable.GridAPI;
using Tests.TradingServer;
using Xunit;

namespace Tests.Trading
{
    [Collection("standin")]
    public class TradingEnabledTests
    {
        public TradingEnabledTests(StandInFixture fixture) { }

        // 003/UI/LoginViewController.cs: the organization typed at login is UserInfo.UserOrganizationName.
        static OrderExecutionUpdateEventArgs LoginAndAwaitOrderExecution(string user, string password, string org)
        {
            var received = new ConcurrentQueue<OrderExecutionUpdateEventArgs>();
            OrderExecutionChangedEventHandler onChange = (s, e) => received.Enqueue(e);
            GridAPIClient.Instance.OrderExecutionChanged += onChange;
            try
            {
                Assert.True(StandInFixture.Login(password, user, org).IsSuccessful);
                StandInFixture.Wait(() => received.FirstOrDefault());
                return Assert.Single(received);
            }
            finally { GridAPIClient.Instance.OrderExecutionChanged -= onChange; }
        }

        [Fact]
        public void LoginPushesTheOrganizationsOrderExecutionState()
        {
            var trader = LoginAndAwaitOrderExecution(StandInFixture.User, StandInFixture.Password, StandInFixture.Org);
            Assert.Equal(StandInFixture.Org, trader.Organization);
            Assert.True(trader.IsTradingEnabled);

            // A view-only user's organization gets order execution off.
            var viewer = LoginAndAwaitOrderExecution("viewer1", "secret2", "ORG2");
            Assert.Equal("ORG2", viewer.Organization);
            Assert.False(viewer.IsTradingEnabled);
        }
    }
}
