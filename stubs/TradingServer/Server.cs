// Stand-in trading server (not part of the product): a small HTTP server on a loopback port that
// answers the calls the GridAPI client makes (login, heartbeats, long polls, reference data,
// config files, logout) with JSON computed from each request and from its in-memory state.
// Trading calls (market data, orders, RFS, trade queries) are in Trading.cs.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TradingServer
{
    public class Request
    {
        public string Method, Path;
        public NameValueCollection Query;
        public byte[] Body;
        public string ContentType;
        public Session Session;
        public string SsoToken;
        public string Text { get { return Encoding.UTF8.GetString(Body ?? new byte[0]); } }

        // The client splices some values into its JSON without escaping; a body that does not
        // parse is answered as an invalid request.
        public JObject Json()
        {
            try { return JObject.Parse(Text); } catch { return null; }
        }
    }

    public class Reply
    {
        public int Status = 200;
        public string ContentType = "application/json; charset=UTF-8";
        public byte[] Body = new byte[0];
        public List<string> Cookies = new List<string>();

        public static Reply Of(JToken json) { return new Reply { Body = Encoding.UTF8.GetBytes(json.ToString(Formatting.None)) }; }
    }

    public partial class Server : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, User> users = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        readonly Dictionary<string, User> ssoTokens = new Dictionary<string, User>();
        // uploaded files by "user_org/fileName": (timeStamp, bytes)
        readonly Dictionary<string, Tuple<string, byte[]>> files = new Dictionary<string, Tuple<string, byte[]>>();
        readonly object sync;
        Timer ticker;
        volatile bool running;
        long nextId;

        public readonly Market Market;
        public int Port { get; private set; }
        public TextWriter Log = TextWriter.Null;

        public Server(int port, int seed, IEnumerable<User> userList)
        {
            Port = port;
            Market = new Market(seed);
            sync = Market.Sync;
            foreach (var u in userList) users[u.Name + "/" + u.Org] = u;
            // Loopback only.
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            running = true;
            ticker = new Timer(_ => OnTick(), null, 250, 250);
            Task.Run(() => AcceptLoop());
        }

        public void Stop()
        {
            running = false;
            if (ticker != null) ticker.Dispose();
            try { listener.Stop(); listener.Close(); } catch { }
        }

        public void Dispose() { Stop(); }

        string NextId(string prefix) { return prefix + Interlocked.Increment(ref nextId); }

        async Task AcceptLoop()
        {
            while (running)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch { if (running) continue; return; }
                var _ = Task.Run(() => Serve(ctx));
            }
        }

        async Task Serve(HttpListenerContext ctx)
        {
            Reply reply;
            try
            {
                var req = new Request
                {
                    Method = ctx.Request.HttpMethod,
                    Path = ctx.Request.Url.AbsolutePath,
                    Query = ctx.Request.QueryString,
                    ContentType = ctx.Request.ContentType
                };
                using (var ms = new MemoryStream())
                {
                    if (ctx.Request.HasEntityBody) ctx.Request.InputStream.CopyTo(ms);
                    req.Body = ms.ToArray();
                }
                var cookie = ctx.Request.Cookies["JSESSIONID"];
                var sso = ctx.Request.Cookies["SSO_TOKEN"];
                if (sso != null) req.SsoToken = sso.Value;
                lock (sync)
                {
                    Session s;
                    if (cookie != null && sessions.TryGetValue(cookie.Value, out s) && !s.Closed) req.Session = s;
                    else if (!string.IsNullOrEmpty(req.Query["un"]))
                        req.Session = sessions.Values.Where(x => !x.Closed && x.UserOrg == req.Query["un"]).OrderByDescending(x => x.Created).FirstOrDefault();
                    if (req.Session != null) req.Session.LastSeen = DateTime.UtcNow;
                }
                reply = await Route(req);
                if (!(req.Path.EndsWith("jmsproxy") && reply.Body.Length == 2))  // empty polls are not logged
                    Log.WriteLine("{0:HH:mm:ss.fff} {1} {2} -> {3} {4}", DateTime.UtcNow, req.Method, ctx.Request.Url.PathAndQuery, reply.Status,
                        reply.ContentType.StartsWith("application/json") ? Encoding.UTF8.GetString(reply.Body) : reply.Body.Length + " bytes");
            }
            catch (Exception ex)
            {
                reply = Reply.Of(Error("SERVER_ERROR", ex.Message));
                reply.Status = 500;
            }
            try
            {
                var resp = ctx.Response;
                resp.StatusCode = reply.Status;
                resp.ContentType = reply.ContentType;
                foreach (var c in reply.Cookies) resp.Headers.Add("Set-Cookie", c);
                resp.ContentLength64 = reply.Body.Length;
                resp.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                resp.Close();
            }
            catch { }
        }

        async Task<Reply> Route(Request r)
        {
            string p = r.Path;
            if (p == "/jmsproxy") return await Poll(r, true);
            if (p == "/ss/jmsproxy") return await Poll(r, false);
            if (p.StartsWith("/fxi/admin/marketmaker/")) lock (sync) return MarketMakerAdmin(r, p.Substring("/fxi/admin/marketmaker".Length));
            if (p.StartsWith("/admin/")) lock (sync) return AdminPage(r, p.Substring("/admin".Length));
            if (!p.StartsWith("/fxi/fxiapi/")) return NotFound(p);
            p = p.Substring("/fxi/fxiapi".Length);

            lock (sync)
            {
                switch (p)
                {
                    case "/sso/login": return SsoLogin(r);
                    case "/dealingService/initialize":
                    case "/auth/login":
                    case "/auth/reLogin": return DealingLogin(r);
                    case "/sso/logout":
                    case "/auth/logout": return SsoLogout(r);
                    case "/auth/resetPassword": return ResetPassword(r);
                    case "/auth/forgotPassword": return ForgotPassword(r);
                }
                if (r.Session == null)
                    return Reply.Of(Error("SESSION_NOT_FOUND", "no session for this request; log in first"));
                switch (p)
                {
                    case "/secondaryService/initialize": r.Session.SecondaryInitialized = true; return Reply.Of(Ok());
                    case "/heartbeat": return Heartbeat(r, true);
                    case "/ss/heartbeat": return Heartbeat(r, false);
                    case "/sso/token/renew": return RenewToken(r);
                    case "/dealingService/terminate": return Terminate(r);
                    case "/refdata/supportedCcys": return SupportedCcys();
                    case "/refdata/supportedCcypairs": return SupportedCcyPairs();
                    case "/config/download": return ConfigDownload(r);
                    case "/config/upload":
                    case "/log/upload": return Upload(r, p == "/log/upload");
                    case "/fxbenchmark/subscribe": return BenchmarkSubscribe(r);
                    case "/trade/ticker/subscribe": return TickerSubscribe(r);
                    case "/trade/ticker/unsubscribe": return TickerUnsubscribe(r);
                    case "/credit/accountDetails/subscribe": return AccountDetailsSubscribe(r);
                    case "/aggFillView/subscribe":
                    case "/orderbook/view/subscribe":
                    case "/orderbook/view/unsubscribe":
                    case "/credit/accountDetails/unsubscribe":
                    case "/manualrfq/subscribe":
                    case "/marketMaker/subscribe": return Subscription(r, p);
                    case "/chiefdealer/notifications/subscribe": return ChiefDealerSubscribe(r);
                    case "/position/subscribe": return PositionSubscribe(r);
                    case "/position/unsubscribe": return PositionUnsubscribe(r);
                    case "/marketdata/subscribeBatch": return SubscribeBatch(r);
                    case "/marketdata/subscribeSwapPoint": return SubscribeSwapPoints(r);
                    case "/order/place": return PlaceOrder(r);
                    case "/order/placeorders": return PlaceOrders(r);
                    case "/order/cancel": return CancelOrder(r);
                    case "/order/masscancel": return MassCancel(r);
                    case "/order/amend": return AmendOrder(r);
                    case "/order/amend/batch": return AmendOrders(r);
                    case "/order/suspend": return SuspendResume(r, true);
                    case "/order/resume": return SuspendResume(r, false);
                    case "/order/active": return ActiveOrders(r);
                    case "/order/q": return OrdersBy(r, o => o.ClientOrderId == r.Query["clientOrderId"]);
                    case "/order/getOrdersByOrderId": return OrdersBy(r, o => Ids(r.Query["orderIds"]).Contains(o.OrderId));
                    case "/trade/confirmTrade": return ConfirmTrade(r);
                    case "/trade/q": return TradesBy(r, t => t.Time.Date == DateTime.UtcNow.Date);
                    case "/trade/getTradesByTradeId": return TradesBy(r, t => Ids(r.Query["tradeIds"]).Contains(t.TradeId));
                    case "/snapshot/market": return MarketSnapshot(r);
                    case "/refdata/mifid/users": return MifidUsers(r);
                    case "/auth/legalAgreement": return LegalAgreement(r);
                    case "/auth/legalAgreement/accept": r.Session.User.AgreementPending = false; return Reply.Of(Ok());
                    case "/rfs/subscribe": return RfsSubscribe(r);
                    case "/rfs/accept": return RfsAccept(r);
                    case "/rfs/nothingdone": return RfsWithdraw(r, null, true);
                    case "/manualrfq/messages": return ManualRfqMessages(r);
                    case "/maker/pricecontrol/channel/get":
                    case "/maker/pricecontrol/channel/set": return MarketMakerChannels(r, p.EndsWith("/set"));
                }
                if (p.StartsWith("/rfs/withdraw/")) return RfsWithdraw(r, p.Substring("/rfs/withdraw/".Length), false);
                if (p.StartsWith("/manualrfq/")) return ManualRfqCall(r, p);
            }
            return NotFound(p);
        }

        static Reply NotFound(string path)
        {
            var reply = Reply.Of(Error("UNKNOWN_REQUEST", "the stand-in does not serve " + path));
            reply.Status = 404;
            return reply;
        }

        public static JObject Ok() { return new JObject { ["status"] = "OK" }; }

        public static JObject Error(string code, string message = null)
        {
            var o = new JObject { ["status"] = "ERROR", ["errorCode"] = code };
            if (message != null) o["errorMessage"] = message;
            return o;
        }

        static HashSet<string> Ids(string list)
        {
            return new HashSet<string>((list ?? "").Split(',').Select(x => x.Trim()).Where(x => x.Length > 0));
        }

        public static long UnixMs(DateTime utc) { return (long)(utc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds; }

        // ---- login, heartbeats, logout ----

        // The password arrives as an MD5 digest of the password; hex (either case) and base64
        // forms are both taken.
        static bool PasswordMatches(string digest, string password)
        {
            if (digest == null) return false;
            byte[] md5;
            using (var h = MD5.Create()) md5 = h.ComputeHash(Encoding.UTF8.GetBytes(password));
            string hex = string.Concat(md5.Select(b => b.ToString("x2")));
            return string.Equals(digest, hex, StringComparison.OrdinalIgnoreCase) || digest == Convert.ToBase64String(md5);
        }

        // Returns the user, or sets the error code the client turns into LOGIN: AUTHENTICATION_FAILURE.
        User Authenticate(JObject body, out JObject error)
        {
            error = null;
            if (body == null) { error = Error("INVALID_REQUEST", "login body is not JSON"); return null; }
            string name = (string)body["user"], org = (string)body["org"], pass = (string)body["pass"];
            var user = users.Values.FirstOrDefault(u => string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase));
            if (user == null) { error = Error("Invalid user supplied"); return null; }
            if (!string.Equals(user.Org, org, StringComparison.OrdinalIgnoreCase)) { error = Error("Invalid user/organization supplied"); return null; }
            if (!PasswordMatches(pass, user.Password)) { error = Error("Invalid password"); return null; }
            return user;
        }

        Reply SsoLogin(Request r)
        {
            JObject error;
            var user = Authenticate(r.Json(), out error);
            if (user == null) return Reply.Of(error);
            string token = Guid.NewGuid().ToString("N");
            ssoTokens[token] = user;
            var reply = Reply.Of(new JObject { ["status"] = "OK", ["user"] = user.Name, ["org"] = user.Org });
            reply.Cookies.Add("SSO_TOKEN=" + token + "; Path=/");
            return reply;
        }

        Reply DealingLogin(Request r)
        {
            var body = r.Json();
            JObject error;
            var user = Authenticate(body, out error);
            if (user == null) return Reply.Of(error);
            User ssoUser;
            bool sso = r.SsoToken != null && ssoTokens.TryGetValue(r.SsoToken, out ssoUser) && ssoUser == user;
            string token = sso ? r.SsoToken : Guid.NewGuid().ToString("N");
            ssoTokens[token] = user;
            if (user.MustChangePassword)
            {
                // No dealing session until the password is changed; the token names the user to
                // /auth/resetPassword.
                var refused = Reply.Of(new JObject { ["status"] = "OK", ["changePassword"] = true });
                refused.Cookies.Add("SSO_TOKEN=" + token + "; Path=/");
                return refused;
            }
            var s = new Session { Id = Guid.NewGuid().ToString("N"), SsoToken = token, User = user };
            sessions[s.Id] = s;
            string brand = (string)body.SelectToken("loginParams.brand");
            var info = new JObject
            {
                ["userPerm"] = user.Permissions ?? "",
                ["persistentOrdersEnabled"] = "false",
                ["cancelOnDisconnect"] = "true",
                ["minElapsedTimeToDetectNetworkFailure"] = "5000",
                ["userDefaultLegalEntity"] = user.Account,
                ["userAssociatedLegalEntities"] = user.Account,
                ["broker"] = Dealer(user) ? "true" : "false",
                ["brokerOrg"] = "NULL",
                ["mifidEnabled"] = user.Has("MIFID") ? "true" : "false",
                ["sessionId"] = s.Id
            };
            if (AdminUser(user)) info["adminURL"] = AdminUrl();
            if (SalesDealer(user)) info["legalEntitiesForTrading"] = LegalEntitiesForTrading(user);
            var reply = Reply.Of(new JObject
            {
                ["status"] = "OK",
                ["legalAgreementStatus"] = !user.AgreementPending,
                ["changePassword"] = user.MustChangePassword,
                ["tenors"] = "TOD,TOM,SPOT,1W,2W,1M,2M,3M,6M,1Y",
                ["tenorSuffix"] = "",
                ["defaultTwapSize"] = "1000000",
                ["brandData"] = new JObject { ["brandName"] = string.IsNullOrEmpty(brand) ? "STANDIN" : brand },
                ["additionalInfo"] = info
            });
            reply.Cookies.Add("JSESSIONID=" + s.Id + "; Path=/");
            reply.Cookies.Add("SSO_TOKEN=" + s.SsoToken + "; Path=/");
            PushOrderExecution(s);
            PushTradeDate(s);
            PushAlerts(s);
            return reply;
        }

        // {"oldPassword", "newPassword"} in plain text, from the user of the session or of the SSO
        // token; the new password holds from the next login on.
        Reply ResetPassword(Request r)
        {
            User user = null;
            if (r.Session != null) user = r.Session.User;
            else if (r.SsoToken != null) ssoTokens.TryGetValue(r.SsoToken, out user);
            if (user == null) return Reply.Of(Error("SESSION_NOT_FOUND", "no session for this request; log in first"));
            var body = r.Json();
            if (body == null) return Reply.Of(Error("INVALID_REQUEST", "body is not JSON"));
            if ((string)body["oldPassword"] != user.Password) return Reply.Of(Error("Invalid old password"));
            user.Password = (string)body["newPassword"] ?? "";
            user.MustChangePassword = false;
            return Reply.Of(Ok());
        }

        // {"user", "org", "passwordAnswer"}, before any session: OK for a user the stand-in knows in
        // that org (ForgotPasswordResponseProcessor reads status and errorCode); no mail is sent.
        Reply ForgotPassword(Request r)
        {
            var body = r.Json();
            if (body == null) return Reply.Of(Error("INVALID_REQUEST", "body is not JSON"));
            return Reply.Of(users.ContainsKey((string)body["user"] + "/" + (string)body["org"]) ? Ok() : Error("Invalid user/organization supplied"));
        }

        // The agreement the client shows before a user who has not yet accepted it may deal.
        Reply LegalAgreement(Request r)
        {
            var o = Ok();
            o["legalAgreement"] = "<html><body><p>Legal agreement between the trading server stand-in and " + WebUtility.HtmlEncode(r.Session.User.Org)
                + ", for the user " + WebUtility.HtmlEncode(r.Session.User.Name) + ".</p></body></html>";
            return Reply.Of(o);
        }

        // The users of the requesting user's organisation, each an executing user and an
        // investment decision maker.
        Reply MifidUsers(Request r)
        {
            var a = new JArray();
            foreach (var u in users.Values.Where(u => string.Equals(u.Org, r.Session.User.Org, StringComparison.OrdinalIgnoreCase)).OrderBy(u => u.Name))
                a.Add(new JObject
                {
                    ["id"] = u.Name, ["name"] = u.Name, ["shortCode"] = u.Name.ToUpperInvariant(), ["organization"] = u.Org,
                    ["executingUser"] = true, ["executingFirm"] = false, ["investmentDecisionMaker"] = true
                });
            return Reply.Of(a);
        }

        // The primary heartbeat carries the server clock; past 30 minutes of a token it also asks
        // the client to renew its SSO token.
        Reply Heartbeat(Request r, bool primary)
        {
            var o = Ok();
            if (primary)
            {
                var tuples = new JArray { new JObject { ["key"] = "serverUTCTime", ["value"] = UnixMs(DateTime.UtcNow).ToString() } };
                if (DateTime.UtcNow - r.Session.Created > TimeSpan.FromMinutes(30))
                    tuples.Add(new JObject { ["key"] = "SSO_TOKEN_RENEW", ["value"] = "true" });
                o["responseTuples"] = tuples;
            }
            return Reply.Of(o);
        }

        Reply RenewToken(Request r)
        {
            ssoTokens.Remove(r.Session.SsoToken);
            r.Session.SsoToken = Guid.NewGuid().ToString("N");
            ssoTokens[r.Session.SsoToken] = r.Session.User;
            r.Session.Created = DateTime.UtcNow;
            var reply = Reply.Of(Ok());
            reply.Cookies.Add("SSO_TOKEN=" + r.Session.SsoToken + "; Path=/");
            return reply;
        }

        // Ends the dealing session: orders are not persistent (cancelOnDisconnect), so the
        // session's open orders are cancelled.
        Reply Terminate(Request r)
        {
            int cancelled = 0;
            foreach (var o in orders.Values.Where(o => o.SessionId == r.Session.Id && o.IsLive).ToList())
            {
                Finish(o, "Cancelled", true);
                cancelled++;
            }
            r.Session.Closed = true;
            var reply = Reply.Of(new JObject { ["status"] = "OK", ["cancelledOrders"] = cancelled });
            reply.Cookies.Add("JSESSIONID=; Path=/; Expires=Thu, 01 Jan 1970 00:00:00 GMT");
            return reply;
        }

        // Ends the SSO token (and any dealing session still open on it).
        Reply SsoLogout(Request r)
        {
            bool known = r.SsoToken != null && ssoTokens.Remove(r.SsoToken);
            foreach (var s in sessions.Values.Where(x => !x.Closed && x.SsoToken == r.SsoToken)) s.Closed = true;
            var reply = Reply.Of(new JObject { ["status"] = "OK", ["tokenEnded"] = known });
            reply.Cookies.Add("SSO_TOKEN=; Path=/; Expires=Thu, 01 Jan 1970 00:00:00 GMT");
            return reply;
        }

        // ---- reference data ----

        Reply SupportedCcys()
        {
            var ccys = Market.Pairs.Values.SelectMany(p => new[] { p.Base, p.Term }).Distinct().OrderBy(c => c).ToList();
            var a = new JArray();
            for (int i = 0; i < ccys.Count; i++)
                a.Add(new JObject
                {
                    ["shortName"] = ccys[i], ["instrumentType"] = "CURRENCY", ["sortOrder"] = i + 1,
                    ["roundingType"] = "HALF_UP", ["tickValue"] = ccys[i] == "JPY" ? 1m : 0.01m
                });
            return Reply.Of(a);
        }

        public JObject RefData(Pair p)
        {
            return new JObject
            {
                ["instrument"] = p.Name, ["instrumentType"] = "SPOT",
                ["spotPrecision"] = p.Precision, ["spotPointsPrecision"] = p.PointsPrecision,
                ["forwardPointsPrecision"] = 2, ["pipsFactor"] = (int)p.PipsFactor,
                ["inverseSpotPrecision"] = p.Precision, ["inverseSpotPointsPrecision"] = p.PointsPrecision,
                ["inverseForwardPointsPrecision"] = 2, ["inversePipsFactor"] = (int)p.PipsFactor,
                ["nonDeliverable"] = false, ["spotValueDate"] = Market.SpotDateText(),
                ["aggregationProviders"] = new JArray(p.Providers)
            };
        }

        Reply SupportedCcyPairs()
        {
            var providers = new JObject();
            foreach (var lp in Market.Pairs.Values.SelectMany(p => p.Providers).Distinct().OrderBy(x => x))
                providers[lp] = new JObject { ["orgIdx"] = int.Parse(lp.Substring(2)), ["longName"] = "Liquidity provider " + lp.Substring(2), ["rfsSupported"] = "true" };
            return Reply.Of(new JObject
            {
                ["ccyPairRefData"] = new JArray(Market.Pairs.Values.Select(RefData)),
                ["providerInfo"] = providers
            });
        }

        // Views subscribed per session (account details pushed from Positions.cs, ManualRfq.cs and
        // MarketMaker.cs push for theirs); the gated ones need the user's permission token (AW account
        // details, ManualRFQ, MM market maker).
        static readonly Dictionary<string, string> Gates = new Dictionary<string, string>
        {
            ["/credit/accountDetails/subscribe"] = "AW", ["/manualrfq/subscribe"] = "ManualRFQ", ["/marketMaker/subscribe"] = "MM"
        };

        Reply Subscription(Request r, string path)
        {
            string gate;
            if (Gates.TryGetValue(path, out gate) && !r.Session.User.Has(gate)) return Reply.Of(Error("NOT_PERMITTED", "permission " + gate + " missing"));
            string view = path.Substring(0, path.LastIndexOf('/'));
            bool on = !path.EndsWith("/unsubscribe");
            if (on) r.Session.Views.Add(view);
            else if (!r.Session.Views.Remove(view)) return Reply.Of(Error("NOT_SUBSCRIBED"));
            return Reply.Of(Ok());
        }

        // ---- config files ----

        // No stored file: a short body (under the client's 105-byte threshold). Stored file not
        // newer than the client's copy (timeStamp yyyyMMdd-HHmmss): "fileRequired":false within the
        // first 105 bytes of a longer body. Otherwise the stored bytes.
        Reply ConfigDownload(Request r)
        {
            string key = r.Session.UserOrg + "/" + (r.Query["fileName"] ?? "ConfigFile.zip");
            Tuple<string, byte[]> f;
            if (!files.TryGetValue(key, out f)) return Reply.Of(new JObject { ["status"] = "OK", ["file"] = "none" });
            string clientStamp = r.Query["timeStamp"];
            if (!string.IsNullOrEmpty(clientStamp) && string.CompareOrdinal(clientStamp, f.Item1) >= 0)
                return Reply.Of(new JObject
                {
                    ["status"] = "OK", ["fileRequired"] = false, ["serverTimeStamp"] = f.Item1, ["clientTimeStamp"] = clientStamp,
                    ["reason"] = "the client's copy is as new as the server's"
                });
            return new Reply { ContentType = "application/zip", Body = f.Item2 };
        }

        // multipart/form-data with one part (file1) holding the file.
        Reply Upload(Request r, bool log)
        {
            string ct = r.ContentType ?? "";
            int b = ct.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (b < 0) return Reply.Of(Error("INVALID_REQUEST", "not multipart/form-data"));
            byte[] boundary = Encoding.ASCII.GetBytes("--" + ct.Substring(b + 9).Trim('"'));
            int start = IndexOf(r.Body, boundary, 0);
            int headerEnd = start < 0 ? -1 : IndexOf(r.Body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
            int end = headerEnd < 0 ? -1 : IndexOf(r.Body, Encoding.ASCII.GetBytes("\r\n--" + Encoding.ASCII.GetString(boundary, 2, boundary.Length - 2)), headerEnd + 4);
            if (end < 0) return Reply.Of(Error("INVALID_REQUEST", "no file part"));
            var content = new byte[end - headerEnd - 4];
            Array.Copy(r.Body, headerEnd + 4, content, 0, content.Length);
            string name = r.Query["fileName"] ?? "file";
            files[r.Session.UserOrg + "/" + (log ? "log/" : "") + name] = Tuple.Create(r.Query["timeStamp"] ?? "", content);
            return Reply.Of(new JObject { ["status"] = "OK", ["fileName"] = name, ["size"] = content.Length });
        }

        static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = Math.Max(0, from); i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }
    }
}
