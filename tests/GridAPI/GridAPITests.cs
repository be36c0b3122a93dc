using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using BrameVan.Common.GridAPI;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Serialization;
using BrameVan.Portable.Utils;
using Newtonsoft.Json.Linq;
using PrineLia.GridAPI;
using Xunit;

namespace Tests.GridAPI
{
    /// <summary>These tests set the program's global services, so they run apart from other collections.</summary>
    [CollectionDefinition("gridapi", DisableParallelization = true)]
    public class GridAPICollection { }

    [Collection("gridapi")]
    public class GridAPITests
    {
        public GridAPITests()
        {
            if (MessageLogger.Instance == null) MessageLogger.Instance = new PrineLia.Utils.AppMessageLogger();
            if (MessageDisplayUtils.Instance == null) MessageDisplayUtils.Instance = new KeyText();
            MD5CryptoService.Instance = new CommonMD5CryptoService();
        }

        [Fact]
        public void LoginSignsOnKeepsTheSsoCookieAndStartsPolling()
        {
            var requests = new List<string>();
            var polled = new ManualResetEvent(false);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext c;
                    try { c = listener.GetContext(); } catch { return; }
                    string path = c.Request.Url.AbsolutePath, body = new StreamReader(c.Request.InputStream).ReadToEnd();
                    lock (requests) requests.Add(path + " " + c.Request.Headers["Cookie"] + " " + body);
                    string reply = "{\"status\":\"OK\"}";
                    if (path.EndsWith("/sso/login")) c.Response.Headers.Add("Set-Cookie", "SSO_TOKEN=t1; Path=/");
                    if (path.EndsWith("/dealingService/initialize")) reply = "{\"status\":\"OK\",\"legalAgreementStatus\":true,\"additionalInfo\":{\"persistentOrdersEnabled\":\"false\"}}";
                    if (path == "/jmsproxy") { reply = "[]"; polled.Set(); }
                    byte[] bytes = Encoding.UTF8.GetBytes(reply);
                    c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    c.Response.Close();
                }
            }) { IsBackground = true }.Start();

            var props = new ConnectionProperties { Scheme = HttpSchems.Http, Host = "127.0.0.1", Port = port.ToString() };
            var client = (GridAPIClient)Activator.CreateInstance(typeof(GridAPIClient), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { props }, null);
            try
            {
                LoginResponse login = client.Login(new LoginRequest("u1", "p", "o1"));

                Assert.True(login.IsSuccessful, login.ErrorCode);
                Assert.Equal("false", login.ParameterCollection["PERSISTENTORDERSENABLED"]);
                Assert.True(polled.WaitOne(10000), "no poll");
                lock (requests)
                {
                    Assert.StartsWith("/fxi/fxiapi/sso/login", requests[0]);
                    Assert.Contains("\"pass\": \"83878c91171338902e0fe0fb97a8c47a\"", requests[0]);
                    Assert.Contains(requests, r => r.StartsWith("/fxi/fxiapi/dealingService/initialize SSO_TOKEN=t1"));
                }
            }
            finally
            {
                client.Logout();
                listener.Stop();
            }
        }

        [Fact]
        public void ServerConfigFileSetsTheServerUrl()
        {
            string file = Path.Combine(Path.GetTempPath(), "ServerConfig_" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file, "<ConnectionProperties><Host>127.0.0.1</Host><Scheme>Http</Scheme><Port>8080</Port><HostOption>CUSTOM</HostOption></ConnectionProperties>");
            SerializationUtils.Instance = new XmlFileSerialization();
            ConnectionPropertiesLoader.Instance = new AppConnectionPropertiesLoader();

            ConnectionProperties.Load(file);

            Assert.Equal("Http://127.0.0.1:8080", ConnectionProperties.Instance.GetHTTPServerURL());
        }

        [Fact]
        public void LoginReplyRulesDecideSuccessAndErrorCodes()
        {
            LoginResponse ok = LoginResponseProcessor.Parse("{\"status\":\"OK\",\"tenors\":\"SPOT,1W\",\"additionalInfo\":{\"adminUrl\":\"x\"}}");
            Assert.True(ok.IsSuccessful);
            Assert.Equal("SPOT,1W", ok.ParameterCollection["TENORS"]);
            Assert.Equal("x", ok.ParameterCollection["ADMINURL"]);

            LoginResponse badPassword = LoginResponseProcessor.Parse("{\"status\":\"ERROR\",\"errorCode\":\"Invalid password\"}");
            Assert.False(badPassword.IsSuccessful);
            Assert.Equal("LOGIN: AUTHENTICATION_FAILURE", badPassword.ErrorCode);

            LoginResponse expired = LoginResponseProcessor.Parse("{\"status\":\"OK\",\"changePassword\":true}");
            Assert.False(expired.IsSuccessful);
            Assert.Equal("LOGIN: changePassword", expired.ErrorCode);
        }

        [Fact]
        public void MarketDataBookSplitsQuotesBySideAndRejectsAShortHeader()
        {
            ESPQuoteBook book = MarketDataBookProcessor.Parse("[R1,5,EUR/USD,0,A,5,[0,1,1000000,LP1,1.08512,Q1,0],[1,2,2000000,LP2,1.08515,Q2]]");
            Assert.Equal("R1", book.RequestId);
            Assert.True(book.Active && book.DealtCcyBase);
            Assert.Equal(1.08512m, book.BidQuotes[0].Rate);
            Assert.Equal("Q1", book.BidQuotes[0].QuoteReferenceId);
            Assert.Equal(2000000m, book.OfferQuotes[0].Size);
            Assert.Equal("", book.OfferQuotes[0].QuoteReferenceId);

            Assert.Empty(MarketDataBookProcessor.Parse("[R1,5,EUR/USD").BidQuotes);
        }

        [Fact]
        public void RfsQuotesTakeAmountsInDealtOrderAndSkipShortQuotes()
        {
            RFSQuoteBook book = RFSPriceUpdateProcessor.Parse("RFS1|Spot|0|5|EUR/USD|1|01/17/2025|||||A|30[0|Q1|0|0|1000000|850000|LP1|1.17|1.17||[0|Q2|1|0");

            Assert.Equal("RFS1", book.RequestId);
            Assert.Equal(30, book.Expiry);
            RFSQuote bid = book.BidQuotes[0];
            Assert.Equal(850000m, bid.BaseAmount);
            Assert.Equal(1000000m, bid.TermAmount);
            Assert.Empty(book.OfferQuotes);
        }

        [Fact]
        public void OrderUpdateAppliesTypeRulesAndRecordsBadFields()
        {
            var order = new OrderBase(JObject.Parse("{\"orderId\":\"O1\",\"customerOrg\":\"o1\",\"customerAccount\":\"a1\",\"customerId\":\"u1\",\"orderType\":\"Stop\",\"limitRate\":1.1,\"stopPrice\":1.2," +
                "\"contingencyParameters\":[{\"type\":1,\"groupId\":\"G1\",\"linkedOrderIds\":[\"O2\"]},{\"type\":2,\"groupId\":\"G2\"}]}"));
            Assert.Equal(1.2m, order.Price);
            Assert.Equal(OrderContingencyTypes.OTO, order.ContingencyParamsCollection[0].ContingencyType);
            Assert.Equal("G1", order.OUOGroupId);

            var bad = new OrderBase(JObject.Parse("{\"orderId\":\"O3\",\"customerOrg\":\"o1\",\"customerAccount\":\"a1\",\"customerId\":\"u1\",\"orderType\":\"Nonsense\"}"));
            Assert.Contains(bad.Exceptions, e => e.Contains("orderType"));
        }

        [Fact]
        public void OrderRequestJsonFollowsTheOrderTypeAndExpiryRules()
        {
            var request = new OrderRequest { ClientOrderId = "C1", OrderType = OrderTypes.Stop, Price = 1.1m, StopPrice = 1.2m, TimeInForce = OrderExpiryTypes.GTD, EndTime = "20250101-10:00:00", ExpiryTime = 60 };
            JObject json = JObject.Parse(RequestMessageBuilder.CreateOrderSubmissionRequest(request));
            Assert.Null(json["limitPrice"]);
            Assert.Equal("1.2", (string)json["stopPrice"]);
            Assert.Equal("20250101-10:00:00", (string)json["executionEndTime"]);
            Assert.Null(json["expiryTime"]);
            Assert.Null(json["strategyType"]);

            JObject amend = JObject.Parse(RequestMessageBuilder.CreateOrderAmendmentRequest(new WorkingOrderAmendmentRequest { OrderId = "O1", UpdatedAmount = 5 }));
            Assert.Equal(2, amend.Count);
        }

        [Fact]
        public void OrderRequestSendsTheServerNameOfAValueThatHasOtherNames()
        {
            // GoodTillCancel and LitSwitch are other names the screens use for GTC and LIT_SWITCH.
            var request = new OrderRequest { ClientOrderId = "C1", OrderType = OrderTypes.Limit, Price = 1.1m, TimeInForce = OrderExpiryTypes.GoodTillCancel, AlgoStrategyType = AlgoStrategyTypes.LitSwitch };
            JObject json = JObject.Parse(RequestMessageBuilder.CreateOrderSubmissionRequest(request));
            Assert.Equal("GTC", (string)json["expiryType"]);
            Assert.Equal("LIT_SWITCH", (string)json["strategyType"]);
        }

        [Fact]
        public void CompactChiefDealerMessageDecodesThroughTheFieldTemplate()
        {
            // Base bits 1 (orderId), 3 (instrument) and 23 (msgType): 7 bits per number.
            ChiefDealerMessages messages = CompactMessageProcessor.Parse(@"{""data"":""{\""bitSetMap\"":{\""base\"":[10,0,0,4,0,0,0,0,0,0]},\""dataMap\"":{\""base\"":\""O1\u0001EUR/USD\u0001ORDER_SUBMITTED\""}}""}");

            Assert.Equal("O1", messages.OrderCollection[0].OrderId);
            Assert.Equal("EUR/USD", messages.OrderCollection[0].CcyPair);
        }

        class XmlFileSerialization : SerializationUtils
        {
            public override object DeserializeXML(string FileName, Type TypeObj) { using (var s = File.OpenRead(FileName)) return DeserializeXML(s, TypeObj); }
            public override object DeserializeXML(Stream StreamObj, Type TypeObj) { return new System.Xml.Serialization.XmlSerializer(TypeObj).Deserialize(StreamObj); }
            public override bool SerializeAsXML(string FileName, Type TypeObj, object ObjectToSave) { throw new NotSupportedException(); }
            public override string SerializeAsXML(Type TypeObj, object ObjectToSave) { throw new NotSupportedException(); }
            public override void SaveConnectionProperties() { }
            public override void Serialize(object ObjectToSave, string FileName) { throw new NotSupportedException(); }
            public override object Deserialize(string FileName) { throw new NotSupportedException(); }
        }

        class KeyText : MessageDisplayUtils
        {
            public override string GetDisplayText(string ResourceKey) { return ResourceKey; }
            public override string GetDisplayText(string ResourceKey, object[] ResourceValueParams) { return ResourceKey; }
        }

    }
}
