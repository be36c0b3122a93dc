// Session jobs against the stand-in trading server: forgot password, the chief dealer's view of
// another user's orders, End At orders, the trade date, broadcast alerts and the admin viewer's URL.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using BrameVan.Common.GridAPI;
using BrameVan.Common.OrderManagement;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.TradingServer
{
    /// <summary>
    /// Shares the fixture, and therefore the client session, with the other collection tests, which
    /// run one after another.
    /// </summary>
    [Collection("standin")]
    public class StandInSessionTests : IDisposable
    {
        /// <summary>
        /// Captured at construction and restored in Dispose; xUnit builds a new instance for each
        /// test, so each test puts back whatever its logins changed.
        /// </summary>
        readonly StandInFixture fx;
        readonly string userName = UserInfo.UserName;
        readonly UserPermissions permissions = AppData.UserPermissionsObj;
        readonly BrandingConfiguration branding = ApplicationInfo.BrandingConfig;
        static GridAPIClient Client { get { return GridAPIClient.Instance; } }

        public StandInSessionTests(StandInFixture fixture) { fx = fixture; }

        /// <summary>
        /// xUnit calls this after each test.
        /// </summary>
        public void Dispose()
        {
            UserInfo.UserName = userName;
            AppData.UserPermissionsObj = permissions;
            ApplicationInfo.BrandingConfig = branding;
        }

        // As LoginViewController.LoginRequestCompleted: the login's parameters and the user's
        // permissions into AppData.
        static void LogIn(string user, string password)
        {
            // Login takes the password first and the user second; the error code becomes the
            // assertion's message.
            var response = StandInFixture.Login(password, user);
            Assert.True(response.IsSuccessful, response.ErrorCode);
            UserInfo.UserName = user;
            // The branding file is read from Config beside the test binaries.
            ApplicationInfo.BrandingConfig = (BrandingConfiguration)BrameVan.Portable.Serialization.SerializationUtils.Instance.DeserializeXML(
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config/BrandingConfig.xml"), typeof(BrandingConfiguration));
            AppData.Update(ConnectionProperties.Instance.GetHTTPServerURL(), response.ParameterCollection);
            // A fresh permissions object is installed before the user's permission parameter is
            // processed, so flags set for an earlier user are not carried over in it.
            AppData.UserPermissionsObj = new UserPermissions();
            UserPermissionsController.ProcessPermissions(response.ParameterCollection[FXIConstants.FXI_USER_PERMISSION]);
        }

        // A plain request to the stand-in, as another client would send it.
        JObject Post(CookieContainer cookies, string path, JObject body)
        {
            // The fixture's port with the API prefix; the path picks the endpoint.
            var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + fx.Port + "/fxi/fxiapi" + path);
            request.Method = "POST";
            request.ContentType = "application/json";
            // Sharing one container across calls carries the session cookie from the login request
            // to the later ones.
            request.CookieContainer = cookies;
            byte[] data = Encoding.UTF8.GetBytes(body.ToString());
            using (var stream = request.GetRequestStream()) stream.Write(data, 0, data.Length);
            // A non-success status makes GetResponse throw a WebException, so a failed call fails
            // the test here.
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
                return JObject.Parse(reader.ReadToEnd());
        }

        // LoginViewController.SendForgotPasswordRequest, on the login page before any session.
        [Fact]
        public void ForgotPasswordIsSentForAKnownUserOfTheOrgOnly()
        {
            // Logged out first, so the request is made with no session, as on the login page.
            Client.Logout();
            Assert.True(Client.SendForgotPasswordRequest(new ForgotPasswordRequest { Organization = StandInFixture.Org, User = StandInFixture.User }).IsSuccessful);
            // A known user under an organisation it does not belong to is refused with this text.
            var unknown = Client.SendForgotPasswordRequest(new ForgotPasswordRequest { Organization = "ORG2", User = StandInFixture.User });
            Assert.False(unknown.IsSuccessful);
            Assert.Equal("Invalid user/organization supplied", unknown.ErrorCode);
        }

        // DealingPageControl.SubscribeForChiefDealerNotifications for a chief dealer (mpView);
        // another user of the org places a market order over plain HTTP. Its order reaches the
        // organisation's book filled with its trade, and the trade reaches the alerts' event.
        [Fact]
        public void ChiefDealerSeesAnotherUsersOrderFillWithItsTrade()
        {
            // Logs in as the chief dealer and fills AppData as the login view would.
            LogIn("chief1", "secret3");
            Assert.True(AppData.IsChiefDealerUser);
            var controller = ChiefDealerMessageController.Instance;
            var trades = new ConcurrentQueue<Trade>();
            EventHandler<TradesProcessedEventArgs> onTrades = (s, e) => e.Trades.ForEach(trades.Enqueue);
            EventHandler<ActiveOrderQueryStatusEventArgs> onSubscribed = (s, e) => { };
            controller.TradesProcessed += onTrades;
            controller.CDNotificationSubscriptionCompleted += onSubscribed;
            try
            {
                // Subscription to chief-dealer notifications; its success is read straight
                // afterwards.
                controller.InitializePostLogin();
                Assert.True(controller.IsSubsciptionSuccessful);

                var cookies = new CookieContainer();
                string digest;
                using (var md5 = MD5.Create())
                    digest = string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(StandInFixture.Password)).Select(b => b.ToString("x2")));
                // The other client's login; the shared cookie container keeps its session for the
                // next two calls.
                Assert.Equal("OK", (string)Post(cookies, "/auth/login", new JObject { ["user"] = StandInFixture.User, ["org"] = StandInFixture.Org, ["pass"] = digest })["status"]);
                // The client order id comes from the clock's ticks.
                var placed = Post(cookies, "/order/place", new JObject
                {
                    ["clientOrderId"] = "CD" + DateTime.UtcNow.Ticks, ["instrument"] = "EUR/USD", ["dealtInstrument"] = "EUR", ["orderSide"] = "BUY",
                    ["orderType"] = "Market", ["amount"] = 1000000, ["expiryType"] = "IOC"
                });
                // Ends the other client's session once its order is placed; the order id is read
                // from the place response.
                Post(cookies, "/dealingService/terminate", new JObject());
                string orderId = (string)placed["order"]["orderId"];

                // Polls the organisation's ESP book until the order is there, filled and carrying
                // exactly one verified trade.
                Order order = StandInFixture.Wait(() =>
                {
                    var o = ChiefDealerOrderBook.ESPOrderBookInstance.GetOrderByOrderId(orderId);
                    return o != null && o.OrderState == OrderStates.Filled && o.VerifiedTrades.Count == 1 ? o : null;
                });
                Assert.Equal(StandInFixture.User, order.CustomerId);
                Assert.Equal(OrderSides.BUY, order.BuySell);
                Assert.Equal(1000000m, order.FilledAmount);
                // The trade must also reach the chief dealer's event with the same id as the
                // book's verified trade.
                Trade trade = StandInFixture.Wait(() => trades.FirstOrDefault(t => t.OrderId == orderId));
                Assert.Equal(order.VerifiedTrades.Single().TradeId, trade.TradeId);
                Assert.Equal(OrderSides.BUY, trade.BuySell);
                Assert.True(trade.Rate > 0);
            }
            finally
            {
                controller.TradesProcessed -= onTrades;
                controller.CDNotificationSubscriptionCompleted -= onSubscribed;
                // Released in finally so the next chief-dealer test starts unsubscribed.
                controller.ReleaseResources();
            }
        }

        // An End At order (OrderEntryRequestBuilder.GetEndAtTime: GTD with an end time in UTC)
        // comes back with its end time and expires at it.
        [Fact]
        public void EndAtOrderExpiresAtItsEndTime()
        {
            Assert.True(StandInFixture.Login().IsSuccessful);
            var updates = new ConcurrentQueue<OrderBase>();
            OrderUpdateEventHandler onUpdate = (s, e) => { foreach (var o in e.OrderCollection) updates.Enqueue(o); };
            Client.OrderUpdateReceived += onUpdate;
            try
            {
                // The end is two seconds ahead; the time string carries only whole seconds, so
                // sub-second ticks are cut off first, for example 12:00:05.734 becomes
                // 12:00:05.000, which lets the returned end time compare equal.
                DateTime end = DateTime.UtcNow.AddSeconds(2);
                end = end.AddTicks(-(end.Ticks % TimeSpan.TicksPerSecond));
                // A buy limit of 0.5 cannot fill at the EUR/USD rates the other tests rely on, so
                // the order rests until it expires.
                var request = new OrderRequest
                {
                    ClientOrderId = "E" + DateTime.UtcNow.Ticks, CcyPair = "EUR/USD", DealtCcy = "EUR", BuySell = OrderSides.BUY, Price = 0.5m,
                    OrderAmount = 1000000m, OrderType = OrderTypes.Limit, TimeInForce = OrderExpiryTypes.GTD, EndTime = end.ToString("yyyyMMdd-HH:mm:ss"),
                    CustomerOrg = StandInFixture.Org, CustomerId = StandInFixture.User, CustomerAccount = StandInFixture.Org + "-LE", TradeChannel = "DNET/ESP"
                };
                Assert.True(Client.SubmitOrder(request));
                // Waits for this order's expired update, ignoring its earlier states.
                OrderBase expired = StandInFixture.Wait(() => updates.FirstOrDefault(o => o.ClientOrderId == request.ClientOrderId && o.OrderState == OrderStates.Expired));
                Assert.Equal(end, expired.EndTime);
                // The expiry must not come before the end time.
                Assert.True(DateTime.UtcNow >= end);
            }
            finally
            {
                Client.OrderUpdateReceived -= onUpdate;
            }
        }

        // A broadcast alert (--alert) reaches the event DealingPageControl shows in its alert window.
        [Fact]
        public void BroadcastAlertArrivesAfterLogin()
        {
            // The clock's ticks make the text unique, so an alert left from another test cannot
            // match.
            string text = "Stand-in alert " + DateTime.UtcNow.Ticks;
            var alerts = new ConcurrentQueue<BroadcastAlertMessageEventArgs>();
            BroadcastAlertMessageEventHandler onAlert = (s, e) => alerts.Enqueue(e);
            // The alert is queued on the server before login and the handler attached too, because
            // the alert arrives after login.
            fx.Server.Alerts.Add(text);
            Client.BroadcastAlertMessageReceived += onAlert;
            try
            {
                Assert.True(StandInFixture.Login().IsSuccessful);
                StandInFixture.Wait(() => alerts.FirstOrDefault(a => a.Message == text));
            }
            finally
            {
                Client.BroadcastAlertMessageReceived -= onAlert;
                // Removed so later logins do not receive it.
                fx.Server.Alerts.Remove(text);
            }
        }

        // The stand-in's trade date reaches the event DealingPageControl.OnTradeDateChanged handles,
        // with the type it acts on and a date it parses.
        [Fact]
        public void TradeDateArrivesAfterLoginAsTheGeneralTradeDate()
        {
            var dates = new ConcurrentQueue<TradeDateUpdateEventArgs>();
            TradeDateUpdateEventHandler onDate = (s, e) => dates.Enqueue(e);
            // Attached before login, because the trade date is pushed after login.
            Client.TradeDateChanged += onDate;
            try
            {
                Assert.True(StandInFixture.Login().IsSuccessful);
                TradeDateUpdateEventArgs date = StandInFixture.Wait(() => dates.FirstOrDefault());
                Assert.Equal(NotificationMessageTypes.SERVER, date.Notification);
                // The date string parses with the yyyy-MM-dd pattern and equals today's UTC date.
                Assert.Equal(DateTime.UtcNow.Date, Converter.ConvertToDateTime(date.TradeDate, "yyyy-MM-dd"));
            }
            finally
            {
                Client.TradeDateChanged -= onDate;
            }
        }

        // An admin user's login gives AppData the stand-in's admin URL; the page AdminViewer.Launch
        // opens there names the session's user and org.
        [Fact]
        public void AdminUserGetsTheStandInAdminPage()
        {
            var response = StandInFixture.Login("secret3", "admin1");
            // Filling AppData from the login's parameters is what sets the admin portal URL.
            AppData.Update(ConnectionProperties.Instance.GetHTTPServerURL(), response.ParameterCollection);
            Assert.Equal("http://127.0.0.1:" + fx.Port + "/admin", AppData.AdminPortalURL);
            // The query names the user, the org and the current session id, as the admin viewer
            // sends them.
            string page = new WebClient().DownloadString(AppData.AdminPortalURL + "/SecurityLoginServlet?userName=admin1&namespace=" + StandInFixture.Org
                + "&jspApplication=AdminApp&sid=" + Client.GetSessionId() + "&event=Login");
            Assert.Contains("admin1 of " + StandInFixture.Org, page);
        }
    }
}
