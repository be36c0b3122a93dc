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
using System.Reflection;
using System.Threading;
using System.Xml.Serialization;
using BrameVan.Common.GridAPI;
using BrameVan.Common.Utils;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Serialization;
using BrameVan.Portable.Utils;
using PrineLia.GridAPI;
using Xunit;
using Stand = global::TradingServer;

namespace Tests.TradingServer
{
    // The client is a process-wide singleton that other test areas create too: these tests run
    // apart from other collections and start from a client of their own.
    [CollectionDefinition("standin", DisableParallelization = true)]
    public class StandInCollection : ICollectionFixture<StandInFixture> { }

    public sealed class StandInFixture : IDisposable
    {
        static readonly FieldInfo Singleton = typeof(GridAPIClient).GetField("gridAPIClient", BindingFlags.NonPublic | BindingFlags.Static);
        readonly object previousClient = Singleton.GetValue(null);
        public const string User = "trader1", Org = "ORG1", Password = "secret1";
        public readonly int Port;
        public Stand.Server Server;

        public StandInFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            StartServer();

            // 003/DealingPageControl.xaml.cs:446-461 and 598-618
            MD5CryptoService.Instance = new CommonMD5CryptoService();
            SerializationUtils.Instance = new XmlSettingsReader();
            ConnectionPropertiesLoader.Instance = new AppConnectionPropertiesLoader();
            FormatterBase.Instance = new FormatUtils();
            if (MessageLogger.Instance == null) MessageLogger.Instance = new PrineLia.Utils.AppMessageLogger();
            if (MessageDisplayUtils.Instance == null) MessageDisplayUtils.Instance = new AppMessageDisplayUtils();
            string file = Path.Combine(Path.GetTempPath(), "standin-" + Port + "-ServerConfig.xml");
            File.WriteAllText(file, "<ConnectionProperties><ID>LOCAL</ID><Host>127.0.0.1</Host><Scheme>Http</Scheme><Port>" + Port
                + "</Port><HostOption>CUSTOM</HostOption></ConnectionProperties>");
            ConnectionProperties.Load(file);
            Singleton.SetValue(null, null);
            GridAPIClient.Initialize(ConnectionProperties.Instance);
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
            });
            Server.Start();
        }

        public void Dispose()
        {
            try { GridAPIClient.Instance.Logout(); } catch { }
            Server.Stop();
            Singleton.SetValue(null, previousClient);
        }

        // Reads ServerConfig.xml as XML serialisation does; the program's own
        // PrineLia.Serialization.AppSerializationUtils (named in DealingPageControl) is not in the build.
        class XmlSettingsReader : SerializationUtils
        {
            public override object DeserializeXML(string FileName, Type TypeObj)
            {
                using (var s = File.OpenRead(FileName)) return DeserializeXML(s, TypeObj);
            }
            public override object DeserializeXML(Stream StreamObj, Type TypeObj) { return new XmlSerializer(TypeObj).Deserialize(StreamObj); }
            public override bool SerializeAsXML(string FileName, Type TypeObj, object ObjectToSave) { throw new NotSupportedException(); }
            public override string SerializeAsXML(Type TypeObj, object ObjectToSave) { throw new NotSupportedException(); }
            public override void SaveConnectionProperties() { throw new NotSupportedException(); }
            public override void Serialize(object ObjectToSave, string FileName) { throw new NotSupportedException(); }
            public override object Deserialize(string FileName) { throw new NotSupportedException(); }
        }
    }

    [Collection("standin")]
    public class StandInJobsTests
    {
        readonly StandInFixture fx;
        static GridAPIClient Client { get { return GridAPIClient.Instance; } }

        public StandInJobsTests(StandInFixture fixture) { fx = fixture; }

        // 003/UI/LoginViewController.cs:668-687
        static LoginResponse Login(string password = StandInFixture.Password)
        {
            var request = new LoginRequest(StandInFixture.User, password, StandInFixture.Org);
            request.AuthenticationMode = ConnectionProperties.Instance.AuthenticationMode;
            request.AdditionalInfo = new Dictionary<string, string> { ["APP_VERSION"] = "1.0", ["BRAND"] = "OCX" };
            return Client.Login(request);
        }

        static T Wait<T>(Func<T> probe, int ms = 15000) where T : class
        {
            var sw = Stopwatch.StartNew();
            T found;
            while ((found = probe()) == null && sw.ElapsedMilliseconds < ms) Thread.Sleep(50);
            Assert.True(found != null, "nothing arrived within " + ms + " ms");
            return found;
        }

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
            var response = Login();
            Assert.True(response.IsSuccessful, response.ErrorCode);
            Assert.Equal("RFS,OMS", response.ParameterCollection["USERPERM"]);
            Assert.Equal("OK", HeartbeatStatus(Client.GetSessionId()));
        }

        [Fact]
        public void LoginWithWrongPasswordIsRefused()
        {
            var response = Login("not-the-password");
            Assert.False(response.IsSuccessful);
            Assert.Equal("LOGIN: AUTHENTICATION_FAILURE", response.ErrorCode);
        }

        [Fact]
        public void PriceSubscriptionDeliversBook()
        {
            Assert.True(Login().IsSuccessful);
            var books = new ConcurrentQueue<ESPQuoteBook>();
            MarketBookUpdateEventHandler onBook = (s, e) => { foreach (var b in e.ESPQuoteBookCollection) books.Enqueue(b); };
            Client.MarketBookUpdateReceived += onBook;
            try
            {
                string id = NewId("B");
                Client.SubscribeForMarketBookUpdates(new[] { new MarketBookSubscriptionRequest
                {
                    RequestId = id, CcyPair = "EUR/USD", DealtCcy = "EUR", Size = 1000000m, ViewType = MarketDataViewTypes.FullBook, ProviderList = new List<string>()
                } });
                var book = Wait(() => books.FirstOrDefault(b => b.RequestId == id && b.BidQuotes.Count > 0 && b.OfferQuotes.Count > 0));
                Assert.Equal("EUR/USD", book.CcyPair);
                Assert.True(book.BidQuotes.Max(q => q.Rate) < book.OfferQuotes.Min(q => q.Rate));
            }
            finally { Client.MarketBookUpdateReceived -= onBook; }
        }

        [Fact]
        public void PlacedOrderIsFilledAtTheQuote()
        {
            Assert.True(Login().IsSuccessful);
            var acks = new ConcurrentQueue<OrderSubmissionAckEventArgs>();
            var updates = new ConcurrentQueue<OrderBase>();
            OrderSubmissionAckEventHandler onAck = (s, e) => acks.Enqueue(e);
            OrderUpdateEventHandler onUpdate = (s, e) => { foreach (var o in e.OrderCollection) updates.Enqueue(o); };
            Client.OrderSubmissionAcknowledged += onAck;
            Client.OrderUpdateReceived += onUpdate;
            try
            {
                var order = Order(OrderSides.BUY, OrderTypes.Market, 0m, OrderExpiryTypes.IOC);
                Assert.True(Client.SubmitOrder(order));
                var ack = Wait(() => acks.FirstOrDefault(a => a.OrderObj != null && a.OrderObj.ClientOrderId == order.ClientOrderId));
                Assert.True(ack.Successful, ack.ErrorCode);
                var filled = Wait(() => updates.FirstOrDefault(o => o.ClientOrderId == order.ClientOrderId && o.OrderState == OrderStates.Filled));
                var trade = Assert.Single(filled.TradeNotificationUpdates);
                Assert.Equal(filled.FillPrice, trade.Rate);
                Assert.Equal(1000000m, trade.DealtAmount);
            }
            finally
            {
                Client.OrderSubmissionAcknowledged -= onAck;
                Client.OrderUpdateReceived -= onUpdate;
            }
        }

        [Fact]
        public void RestingOrderIsCancelled()
        {
            Assert.True(Login().IsSuccessful);
            var acks = new ConcurrentQueue<OrderSubmissionAckEventArgs>();
            var cancels = new ConcurrentQueue<OrderCancellationAckEventArgs>();
            var updates = new ConcurrentQueue<OrderBase>();
            OrderSubmissionAckEventHandler onAck = (s, e) => acks.Enqueue(e);
            OrderCancellationAckEventHandler onCancel = (s, e) => cancels.Enqueue(e);
            OrderUpdateEventHandler onUpdate = (s, e) => { foreach (var o in e.OrderCollection) updates.Enqueue(o); };
            Client.OrderSubmissionAcknowledged += onAck;
            Client.OrderCancellationAcknowledged += onCancel;
            Client.OrderUpdateReceived += onUpdate;
            try
            {
                // a sell limit far above the market rests
                var order = Order(OrderSides.SELL, OrderTypes.Limit, 9.5m, OrderExpiryTypes.GTC);
                Assert.True(Client.SubmitOrder(order));
                var placed = Wait(() => acks.FirstOrDefault(a => a.OrderObj != null && a.OrderObj.ClientOrderId == order.ClientOrderId)).OrderObj;
                Assert.Equal(OrderStates.Accepted, placed.OrderState);
                Assert.True(Client.CancelOrder(new OrderCancellationRequest { OrderId = placed.OrderId }));
                Assert.True(Wait(() => cancels.FirstOrDefault()).Successful);
                Wait(() => updates.FirstOrDefault(o => o.OrderId == placed.OrderId && o.OrderState == OrderStates.Cancelled));
            }
            finally
            {
                Client.OrderSubmissionAcknowledged -= onAck;
                Client.OrderCancellationAcknowledged -= onCancel;
                Client.OrderUpdateReceived -= onUpdate;
            }
        }

        // A refusal in the reply body (HTTP 200) reaches the caller as a failed ack with the
        // server's code: the order reply, and the SM push of a price subscription.
        [Fact]
        public void ServerRefusalsReachTheCaller()
        {
            Assert.True(Login().IsSuccessful);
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
                var ack = Wait(() => acks.FirstOrDefault(a => a.RequestObj == order));
                Assert.False(ack.Successful);
                Assert.Equal("INVALID_INSTRUMENT", ack.ErrorCode);

                string id = NewId("B");
                Client.SubscribeForMarketBookUpdates(new[] { new MarketBookSubscriptionRequest { RequestId = id, CcyPair = "EUR/XXX", DealtCcy = "EUR", Size = 1m, ProviderList = new List<string>() } });
                var refused = Wait(() => subscriptions.FirstOrDefault(r => r.RequestId == id));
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
        public void RfsQuoteIsAcceptedIntoTrade()
        {
            Assert.True(Login().IsSuccessful);
            var acks = new ConcurrentQueue<RFSResponse>();
            var books = new ConcurrentQueue<RFSQuoteBook>();
            var trades = new ConcurrentQueue<Trade>();
            RFSResponseEventHandler onAck = (s, e) => acks.Enqueue(e.Response);
            RFSPriceUpdateEventHandler onBook = (s, e) => { foreach (var b in e.QuoteBookCollection) books.Enqueue(b); };
            RFSTradeNotificationEventHandler onTrade = (s, e) => { foreach (var t in e.TradeCollection) trades.Enqueue(t); };
            Client.RFSPriceRequestAcknowledged += onAck;
            Client.RFSPriceUpdateReceived += onBook;
            Client.RFSTradeNotificationReceived += onTrade;
            try
            {
                string reference = NewId("R");
                Client.SendRFSPriceRequest(new RFSPriceRequest
                {
                    ClientReferenceId = reference, CcyPair = "EUR/USD", DealtCcy = "EUR", DealtAmount = 2000000m, Expiry = 30, Tenor = "SPOT",
                    TradeSide = RFSTradeSides.TwoWay, PriceType = TradeTypes.Spot, Organization = StandInFixture.Org, Channel = "DNET/RFS"
                });
                var ack = Wait(() => acks.FirstOrDefault(a => a.ClientReferenceId == reference));
                Assert.True(ack.IsSuccessful, ack.ErrorCode);
                var offer = Wait(() => books.Where(b => b.RequestId == ack.RequestId && b.OfferQuotes.Count > 0).Select(b => b.OfferQuotes[0]).LastOrDefault());
                Client.SendRFSTradeRequest(new RFSTradeRequest(reference)
                {
                    RFSQuoteId = offer.QuoteReferenceId, TradeSide = RFSTradeSides.Buy, CcyPair = "EUR/USD", DealtCcy = "EUR", TradeChannel = "DNET/RFS"
                });
                var trade = Wait(() => trades.FirstOrDefault(t => t.RFSRequestId == ack.RequestId));
                Assert.Equal(offer.Rate, trade.Rate);
                Assert.Equal(OrderSides.BUY, trade.BuySell);
            }
            finally
            {
                Client.RFSPriceRequestAcknowledged -= onAck;
                Client.RFSPriceUpdateReceived -= onBook;
                Client.RFSTradeNotificationReceived -= onTrade;
            }
        }

        [Fact]
        public void LogoutEndsTheServerSession()
        {
            Assert.True(Login().IsSuccessful);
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
            Assert.True(Login().IsSuccessful);
            var lost = new ConcurrentQueue<string>();
            EventHandler onLost = (s, e) => lost.Enqueue("lost");
            Client.PrimaryServerDisconnected += onLost;
            try
            {
                fx.Server.Stop();
                Wait(() => lost.FirstOrDefault(), 30000);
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
