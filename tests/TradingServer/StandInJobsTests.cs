// The GridAPI client's jobs (008/015), set up as DealingPageControl.InitializeEx does, run against
// the stand-in trading server (stubs/TradingServer) on a free loopback port.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BrameVan.Common.GridAPI;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using Xunit;
using Stand = global::TradingServer;

namespace Tests.TradingServer
{
    // The client is a process-wide singleton: the tests that talk to the server share it and run
    // apart from other collections.
    [CollectionDefinition("standin", DisableParallelization = true)]
    public class StandInCollection : ICollectionFixture<StandInFixture> { }

    public sealed class StandInFixture : IDisposable
    {
        public const string User = "trader1", Org = "ORG1", Password = "secret1";
        public readonly int Port;
        public Stand.Server Server;

        public StandInFixture()
        {
            ProgramServices.Install();
            // The stand-in serves from this process's thread pool, which the client's calls also
            // hold while they wait for their replies; the pool grows only slowly past its minimum,
            // so a burst of such calls (the market-maker page sends four at once) could keep the
            // replies past the client's 3 s time-out. Room for both, as two processes would have.
            ThreadPool.SetMinThreads(64, 64);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            StartServer();

            // As DealingPageControl.InitializeEx: the connection settings from ServerConfig.xml,
            // then the client; as LoginViewController: the user who logs in, and that user's log files.
            File.WriteAllText(AppData.ConnectionsFilePath, "<ConnectionProperties><ID>LOCAL</ID><Host>127.0.0.1</Host><Scheme>Http</Scheme><Port>" + Port
                + "</Port><HostOption>CUSTOM</HostOption></ConnectionProperties>");
            ConnectionProperties.Load(AppData.ConnectionsFilePath);
            GridAPIClient.Initialize(ConnectionProperties.Instance);
            // As the program at start (AppHelper) and DealingPageControl.InitializeEx: the shipped
            // default options in the System folder, loaded; as OnModelObjectsLoaded: the
            // formatting taken from them.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "System/def_ICCOpt.xml"), AppData.SystemDirectory + "def_ICCOpt.xml", true);
            Assert.True(BrameVan.Common.RefData.Options.Load(true));
            FormatterBase.Instance.UpdateFormattingInfo();
            UserInfo.UserName = User;
            UserInfo.UserOrganizationName = Org;
            MessageLogger.Instance.Initialize(User, Org, ApplicationInfo.ApplicatiionVersion, ApplicationInfo.ApplicationBuildTimeStamp);
        }

        // 003/UI/LoginViewController.cs:668-687
        public static LoginResponse Login(string password = Password, string user = User, string org = Org)
        {
            var request = new LoginRequest(user, password, org);
            request.AuthenticationMode = ConnectionProperties.Instance.AuthenticationMode;
            request.AdditionalInfo = new Dictionary<string, string> { ["APP_VERSION"] = "1.0", ["BRAND"] = "OCX" };
            return GridAPIClient.Instance.Login(request);
        }

        public static T Wait<T>(Func<T> probe, int ms = 15000) where T : class
        {
            var sw = Stopwatch.StartNew();
            T found;
            while ((found = probe()) == null && sw.ElapsedMilliseconds < ms) Thread.Sleep(50);
            Assert.True(found != null, "nothing arrived within " + ms + " ms");
            return found;
        }

        public void StartServer()
        {
            Server = new Stand.Server(Port, 7, new[]
            {
                new Stand.User { Name = User, Org = Org, Password = Password, Permissions = "RFS,OMS" },
                new Stand.User { Name = "newtrader", Org = Org, Password = "first1", Permissions = "RFS,OMS", MustChangePassword = true },
                new Stand.User { Name = "agreeing", Org = Org, Password = "secret2", Permissions = "RFS,OMS", AgreementPending = true },
                new Stand.User { Name = "viewer1", Org = "ORG2", Password = "secret2", Permissions = "RFS,VIEWONLY" },
                new Stand.User { Name = "dealer1", Org = "BANK1", Password = "secret2", Permissions = "MP,ManualRFQ,MM" },
                new Stand.User { Name = "margin1", Org = Org, Password = "secret3", Permissions = "RFS,OMS,AW" },
                new Stand.User { Name = "chief1", Org = Org, Password = "secret3", Permissions = "RFS,OMS,mpView" },
                new Stand.User { Name = "admin1", Org = Org, Password = "secret3", Permissions = "RFS,adminTAB" },
                new Stand.User { Name = "sales1", Org = "BANK1", Password = "secret3", Permissions = "RFS,SDT,MIFID" },
            });
            Server.Start();
        }

        public void Dispose()
        {
            try { GridAPIClient.Instance.Logout(); } catch { }
            Server.Stop();
        }
    }

    [Collection("standin")]
    public class StandInJobsTests
    {
        readonly StandInFixture fx;
        static GridAPIClient Client { get { return GridAPIClient.Instance; } }

        public StandInJobsTests(StandInFixture fixture) { fx = fixture; }

        static string NewId(string prefix) { return prefix + DateTime.UtcNow.Ticks; }

        static OrderRequest Order(OrderSides side, OrderTypes type, decimal price, OrderExpiryTypes tif)
        {
            return new OrderRequest
            {
                ClientOrderId = NewId("C"), CcyPair = "EUR/USD", DealtCcy = "EUR", BuySell = side, Price = price, OrderAmount = 1000000m,
                OrderType = type, PureMarketOrder = true, TimeInForce = tif, CustomerOrg = StandInFixture.Org, CustomerId = StandInFixture.User,
                CustomerAccount = StandInFixture.Org + "-LE", TradeChannel = "DNET/ESP"
            };
        }

        // The stand-in's answer to a heartbeat sent with the given session cookie.
        string HeartbeatStatus(string sessionId)
        {
            var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + fx.Port + "/fxi/fxiapi/heartbeat?c=0");
            request.CookieContainer = new CookieContainer();
            request.CookieContainer.Add(new Cookie("JSESSIONID", sessionId, "/", "127.0.0.1"));
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                var json = Newtonsoft.Json.Linq.JObject.Parse(reader.ReadToEnd());
                return (string)json["status"] == "OK" ? "OK" : (string)json["errorCode"];
            }
        }

        [Fact]
        public void LoginOpensSessionWithServerParameters()
        {
            var response = StandInFixture.Login();
            Assert.True(response.IsSuccessful, response.ErrorCode);
            Assert.Equal("RFS,OMS", response.ParameterCollection["USERPERM"]);
            Assert.Equal("OK", HeartbeatStatus(Client.GetSessionId()));
        }

        [Fact]
        public void LoginWithWrongPasswordIsRefused()
        {
            var response = StandInFixture.Login("not-the-password");
            Assert.False(response.IsSuccessful);
            Assert.Equal("LOGIN: AUTHENTICATION_FAILURE", response.ErrorCode);
        }

        // A refusal in the reply body (HTTP 200) reaches the caller as a failed ack with the
        // server's code: the order reply, and the SM push of a price subscription.
        [Fact]
        public void ServerRefusalsReachTheCaller()
        {
            Assert.True(StandInFixture.Login().IsSuccessful);
            var acks = new ConcurrentQueue<OrderSubmissionAckEventArgs>();
            var subscriptions = new ConcurrentQueue<MarketBookSubscriptionResponse>();
            OrderSubmissionAckEventHandler onAck = (s, e) => acks.Enqueue(e);
            MarketBookSubscriptionResponseEventHandler onSubscription = (s, e) => { foreach (var r in e.SubscriptionResponses) subscriptions.Enqueue(r); };
            Client.OrderSubmissionAcknowledged += onAck;
            Client.MarketBookSubscriptionResponseReceived += onSubscription;
            try
            {
                var order = Order(OrderSides.BUY, OrderTypes.Market, 0m, OrderExpiryTypes.IOC);
                order.CcyPair = "EUR/XXX";
                Assert.True(Client.SubmitOrder(order));
                var ack = StandInFixture.Wait(() => acks.FirstOrDefault(a => a.RequestObj == order));
                Assert.False(ack.Successful);
                Assert.Equal("INVALID_INSTRUMENT", ack.ErrorCode);

                string id = NewId("B");
                Client.SubscribeForMarketBookUpdates(new[] { new MarketBookSubscriptionRequest { RequestId = id, CcyPair = "EUR/XXX", DealtCcy = "EUR", Size = 1m, ProviderList = new List<string>() } });
                var refused = StandInFixture.Wait(() => subscriptions.FirstOrDefault(r => r.RequestId == id));
                Assert.False(refused.IsSucessful);
                Assert.Equal("CCY_PAIR_NOT_SUPPORTED", refused.ErrorCode);
            }
            finally
            {
                Client.OrderSubmissionAcknowledged -= onAck;
                Client.MarketBookSubscriptionResponseReceived -= onSubscription;
            }
        }

        [Fact]
        public void LogoutEndsTheServerSession()
        {
            Assert.True(StandInFixture.Login().IsSuccessful);
            string session = Client.GetSessionId();
            Assert.Equal("OK", HeartbeatStatus(session));
            Client.Logout();
            Assert.False(Client.GetConnectionState());
            Assert.Equal("SESSION_NOT_FOUND", HeartbeatStatus(session));
        }

        // The heartbeat session manager raises SessionDisconnected after failed heartbeats; the
        // client passes it on as PrimaryServerDisconnected (what DealingPageControl listens to).
        [Fact]
        public void LosingTheServerRaisesPrimaryServerDisconnected()
        {
            Assert.True(StandInFixture.Login().IsSuccessful);
            var lost = new ConcurrentQueue<string>();
            EventHandler onLost = (s, e) => lost.Enqueue("lost");
            Client.PrimaryServerDisconnected += onLost;
            try
            {
                fx.Server.Stop();
                StandInFixture.Wait(() => lost.FirstOrDefault(), 30000);
                Assert.False(Client.GetConnectionState());
            }
            finally
            {
                Client.PrimaryServerDisconnected -= onLost;
                fx.StartServer();
            }
        }
    }
}
