// Stand-in trading server (not part of the product): market-data subscriptions, orders, fills,
// trades and their market snapshots, RFS quotes and the long polls that carry their push messages
// (SM, RM, OM, RFSF, RFST, RFSE). Every book, fill and quote is computed from the moving quotes of
// Market.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace TradingServer
{
    public class Order
    {
        public string OrderId, ClientOrderId, TransactionId, SessionId, Instrument, DealtCcy, Side, Type, Tif;
        public string Org, UserId, Account, TradeChannel, State = "Accepted", ExecState = "ACTIVE", CancelledBy = "", MetaData;
        public decimal Amount, Limit, Stop, Range, MinQty, MaxShow, Filled, FillRate, ExpiryTime;
        // Fields of the request that the order reply carries back as sent.
        public JObject Echo = new JObject();
        public decimal? OrigRate, OrigAmount;
        public bool Triggered, CancelBySystem;
        public DateTime Submitted = DateTime.UtcNow, Modified = DateTime.UtcNow, ExpiresAt = DateTime.MaxValue;
        // The accepted order is event 1, so its placement reply is older than every update that
        // follows it, also when it reaches the client after them (0 is an update with no number).
        public int Seq = 1;
        public List<Trade> Trades = new List<Trade>();
        public bool IsLive { get { return State != "Filled" && State != "Cancelled" && State != "Expired" && State != "Rejected"; } }
    }

    public class Trade
    {
        public string TradeId, OrderId, RequestId, Instrument, DealtCcy, Side, Provider, Org, Trader, Account, TradeType = "Spot", Tenor = "SPOT";
        public decimal DealtAmount, Rate, SpotRate, ForwardPoints;
        public decimal FarDealtAmount, FarRate, FarForwardPoints;   // a swap's far leg
        public DateTime Time = DateTime.UtcNow, ValueDate, FarValueDate;
        public bool Confirmed;
        // The market at the trade, for the market-snapshot query: the book's (or the RFS quotes')
        // bid and offer levels, at BookTime.
        public List<Level> Bids, Offers;
        public DateTime BookTime;
    }

    public partial class Server
    {
        readonly Dictionary<string, Order> orders = new Dictionary<string, Order>();
        readonly Dictionary<string, Trade> trades = new Dictionary<string, Trade>();
        // The order types the client's builders send, by their code: market (a market range
        // included), limit, stop, stop-limit, pegged (the mid orders) and stream (a loop's next
        // order, a limit at the loop's price).
        static readonly Dictionary<int, string> OrderTypeNames = new Dictionary<int, string>
        {
            [0] = "Market", [1] = "Limit", [2] = "Stop", [3] = "StopLimit", [1005] = "PEG", [1010] = "Stream"
        };
        static readonly string[] EchoedFields = { "execFlags", "orderNotes", "executionStrategyName", "strategyType", "omsOrder" };
        static readonly string[] ExpiryNames = { "GTC", "IOC", "FOK", "GTD", "DO", "GTF" };
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        // An enum sent as its index or its name (any case); null when neither.
        static string EnumName(JToken t, string[] names)
        {
            if (t == null || t.Type == JTokenType.Null) return null;
            string s = t.ToString();
            int i;
            if (int.TryParse(s, out i)) return i >= 0 && i < names.Length ? names[i] : null;
            return names.FirstOrDefault(n => string.Equals(n, s.Replace("_", ""), StringComparison.OrdinalIgnoreCase));
        }

        static string OrderTypeName(JToken t)
        {
            int code;
            string name;
            if (t != null && int.TryParse(t.ToString(), out code)) return OrderTypeNames.TryGetValue(code, out name) ? name : null;
            return EnumName(t, OrderTypeNames.Values.ToArray());
        }

        static decimal Num(JToken t)
        {
            decimal d;
            return t != null && t.Type != JTokenType.Null && decimal.TryParse(t.ToString(), NumberStyles.Any, Inv, out d) ? d : 0m;
        }

        void PushTo(string userOrg, string type, JToken payload, bool ack)
        {
            foreach (var s in sessions.Values.Where(x => !x.Closed && x.UserOrg == userOrg))
                s.Primary.Add(new Push { Type = type, Payload = payload, AckId = ack ? NextId("A") : null });
        }

        void OnTick()
        {
            try
            {
                Market.Step();
                lock (sync)
                {
                    // A session silent for a minute is taken as disconnected: it ends and, orders
                    // not being persistent, its open orders are cancelled.
                    foreach (var s in sessions.Values.Where(x => !x.Closed && DateTime.UtcNow - x.LastSeen > TimeSpan.FromMinutes(1)).ToList())
                    {
                        foreach (var o in orders.Values.Where(x => x.SessionId == s.Id && x.IsLive).ToList()) Finish(o, "Cancelled", true);
                        s.Closed = true;
                    }
                    foreach (var o in orders.Values.Where(x => x.IsLive && x.State != "Suspended").ToList()) Work(o);
                    foreach (var s in sessions.Values.Where(x => !x.Closed))
                        foreach (var q in s.Rfs.Values.Where(x => x.State == "Active" && DateTime.UtcNow >= x.Expires))
                        {
                            q.State = "Expired";
                            s.Primary.Add(new Push { Type = "RFSE", Payload = RfsEvent(q, "REQUEST_EXPIRED") });
                        }
                }
            }
            catch (Exception ex) { Log.WriteLine("tick: " + ex); }
        }

        // ---- long polls ----

        // Holds the poll up to wMs (at most 5 s) until something is waiting: queued pushes first,
        // then a fresh book (RM) for each subscription whose pair moved since it was last sent and
        // a fresh RFS quote (RFSF) for each active request. Ids listed in ackIdList are dropped;
        // a message wanting an ack is sent again if no ack came within 10 s. The secondary poll
        // carries the trade ticks and benchmark rates (Feeds.cs).
        async Task<Reply> Poll(Request r, bool primary)
        {
            int wait;
            if (!int.TryParse(r.Query["wMs"], out wait)) wait = 1000;
            DateTime until = DateTime.UtcNow.AddMilliseconds(Math.Min(Math.Max(wait, 0), 5000));
            if (r.Session == null)
                return Reply.Of(new JArray { new JArray("FL", new JObject { ["data"] = new JObject { ["reason"] = "SESSION_NOT_FOUND" }.ToString(Newtonsoft.Json.Formatting.None) }) });
            lock (sync)
            {
                var acked = Ids(r.Query["ackIdList"]);
                r.Session.Primary.RemoveAll(m => m.AckId != null && acked.Contains(m.AckId) && m.Sends > 0);
            }
            while (true)
            {
                var batch = new JArray();
                lock (sync)
                {
                    if (primary && !r.Session.Closed) Collect(r.Session, batch);
                    else if (!r.Session.Closed) CollectFeeds(r.Session, batch);
                }
                if (batch.Count > 0 || DateTime.UtcNow >= until) return Reply.Of(batch);
                await Task.Delay(50);
            }
        }

        void Collect(Session s, JArray batch)
        {
            var now = DateTime.UtcNow;
            foreach (var m in s.Primary.ToList())
            {
                if (m.Sends > 0 && (m.AckId == null || now - m.SentAt < TimeSpan.FromSeconds(10))) continue;
                batch.Add(new JArray(m.Type, m.Payload, m.AckId == null ? "0" : "1", m.AckId ?? ""));
                m.Sends++;
                m.SentAt = now;
            }
            s.Primary.RemoveAll(m => m.AckId == null && m.Sends > 0);
            foreach (var b in s.Books.Values)
            {
                var p = Market.Find(b.Instrument);
                if (p.Version == b.SentVersion) continue;
                b.SentVersion = p.Version;
                batch.Add(new JArray("RM", Book(b, p), "0", ""));
            }
            foreach (var q in s.Rfs.Values.Where(x => x.State == "Active"))
            {
                var p = Market.Find(q.Instrument);
                if (p.Version == q.SentVersion) continue;
                q.SentVersion = p.Version;
                batch.Add(new JArray("RFSF", RfsBook(q, p), "0", ""));
            }
            MarketMakerPrices(s, batch);
        }

        // ---- market data ----

        // requestList items: reqType 0 snapshot (one book), 1 subscribe, 2 unsubscribe. Each item
        // is answered by an SM push; books follow as RM pushes.
        Reply SubscribeBatch(Request r)
        {
            var body = r.Json();
            var list = body == null ? null : body["requestList"] as JArray;
            if (list == null) return Reply.Of(Error("INVALID_REQUEST", "requestList missing"));
            var refData = new JArray();
            foreach (JObject item in list.OfType<JObject>())
            {
                string id = (string)item["reqID"];
                var p = Market.Find((string)item["instrument"]);
                int reqType = (int)Num(item["reqType"]);
                var providers = ((item["providers"] as JArray) ?? new JArray()).Select(x => (string)x).ToList();
                string error = null;
                if (string.IsNullOrEmpty(id)) error = "INVALID_REQUEST_ID";
                else if (p == null) error = "CCY_PAIR_NOT_SUPPORTED";
                else if (providers.Any(x => !p.Providers.Contains(x))) error = "PROVIDER_NOT_SUPPORTED";
                else if ((string)item["dealtInstrument"] != p.Base && (string)item["dealtInstrument"] != p.Term) error = "INVALID_DEALT_CCY";
                var sm = new JObject { ["status"] = error == null ? "OK" : "ERROR", ["id"] = id ?? "" };
                if (error != null) sm["errorCode"] = error;
                r.Session.Primary.Add(new Push { Type = "SM", Payload = sm.ToString(Newtonsoft.Json.Formatting.None) });
                if (error != null) continue;
                if (!refData.Any(x => (string)x["instrument"] == p.Name)) refData.Add(RefData(p));
                if (reqType == 2) { r.Session.Books.Remove(id); continue; }
                var sizes = item["sizes"] as JArray;
                var sub = new BookSubscription
                {
                    RequestId = id, Instrument = p.Name, DealtCcy = (string)item["dealtInstrument"], View = (int)Num(item["view"]),
                    Depth = Math.Max(1, (int)Num(item["depth"])), Size = sizes != null && sizes.Count > 0 ? Num(sizes[0]) : Num(item["requestedSize"]),
                    Providers = providers
                };
                if (reqType == 1) r.Session.Books[id] = sub;
                else r.Session.Primary.Add(new Push { Type = "RM", Payload = Book(sub, p) });
            }
            return Reply.Of(new JObject { ["status"] = "OK", ["ccyPairRefDataList"] = refData });
        }

        // [bookId,ts,pair,0|1 (dealt is base|term),A,precision,[side,tier,size,provider,rate,quoteId,0],...]
        // Views: 0 Aggregated (levels of equal rate merged), 1 FullBook and 4 multi-tier (every
        // provider tier), 3 BestPrice (top of book), 2 VWAP and 5 PriceAtSize (one quote for the
        // requested size at its volume-weighted rate).
        string Book(BookSubscription b, Pair p)
        {
            var sb = new StringBuilder();
            sb.Append('[').Append(b.RequestId).Append(',').Append(UnixMs(DateTime.UtcNow)).Append(',').Append(p.Name).Append(',')
              .Append(b.DealtCcy == p.Term ? "1" : "0").Append(",A,").Append(p.Precision);
            foreach (bool bid in new[] { true, false })
            {
                var levels = p.Side(bid, b.Providers);
                switch (b.View)
                {
                    case 0:
                        levels = levels.GroupBy(l => l.Rate).Select(g => new Level { Provider = g.First().Provider, Tier = g.First().Tier, Size = g.Sum(l => l.Size), Rate = g.Key }).ToList();
                        break;
                    case 3:
                        levels = levels.Take(1).ToList();
                        break;
                    case 2:
                    case 5:
                        decimal want = b.Size > 0 ? b.Size : 1000000m, got = 0m, cost = 0m;
                        foreach (var l in levels)
                        {
                            decimal take = Math.Min(l.Size, want - got);
                            got += take; cost += take * l.Rate;
                            if (got >= want) break;
                        }
                        levels = got >= want ? new List<Level> { new Level { Provider = "VWAP", Tier = 1, Size = want, Rate = p.Round(cost / got) } } : new List<Level>();
                        break;
                }
                foreach (var l in levels.Take(b.Depth))
                    sb.Append(",[").Append(bid ? "0" : "1").Append(',').Append(l.Tier).Append(',').Append(l.Size.ToString(Inv)).Append(',')
                      .Append(l.Provider).Append(',').Append(l.Rate.ToString(Inv)).Append(',').Append(NextId("Q")).Append(",0]");
            }
            return sb.Append(']').ToString();
        }

        // ---- orders ----

        Order NewOrder(JObject o, Session s, out string error)
        {
            error = null;
            var p = Market.Find((string)o["instrument"]);
            var order = new Order
            {
                OrderId = NextId("O"), TransactionId = NextId("FXI"), SessionId = s.Id, ClientOrderId = (string)o["clientOrderId"],
                Instrument = p == null ? (string)o["instrument"] : p.Name, DealtCcy = (string)o["dealtInstrument"],
                Side = EnumName(o["orderSide"], new[] { "BUY", "SELL" }), Type = OrderTypeName(o["orderType"]),
                Tif = EnumName(o["expiryType"], ExpiryNames) ?? "GTC", Amount = Num(o["amount"]), Limit = Num(o["limitPrice"]),
                Stop = Num(o["stopPrice"]), Range = Num(o["marketRange"]), MinQty = Num(o["minQty"]), MaxShow = Num(o["maxShow"]),
                Org = (string)o["customerOrg"] ?? s.User.Org, UserId = (string)o["customerId"] ?? s.User.Name,
                Account = (string)o["customerAccount"] ?? s.User.Account, TradeChannel = (string)o["tradeChannel"] ?? "",
                MetaData = (string)o["orderMetadata"]
            };
            foreach (string field in EchoedFields)
                if (o[field] != null) order.Echo[field] = o[field].DeepClone();
            if (p == null) error = "INVALID_INSTRUMENT";
            else if (order.DealtCcy != p.Base && order.DealtCcy != p.Term) error = "INVALID_DEALT_CCY";
            else if (order.Side == null) error = "INVALID_ORDER_SIDE";
            else if (order.Type == null) error = "ORDER_TYPE_NOT_SUPPORTED";
            else if (order.Amount <= 0) error = "INVALID_AMOUNT";
            else if ((order.Type == "Limit" || order.Type == "StopLimit") && order.Limit <= 0) error = "INVALID_LIMIT_PRICE";
            else if ((order.Type == "Stop" || order.Type == "StopLimit") && order.Stop <= 0) error = "INVALID_STOP_PRICE";
            else if (!string.Equals(order.Org, s.User.Org, StringComparison.OrdinalIgnoreCase)) error = "INVALID_CUSTOMER_ORG";
            if (error != null) return null;
            if (order.Tif == "GTD")
            {
                // expiryTime: milliseconds from now; executionEndTime (End At): yyyyMMdd-HH:mm:ss, UTC
                order.ExpiryTime = Num(o["expiryTime"]);
                DateTime end;
                if (order.ExpiryTime > 0) order.ExpiresAt = DateTime.UtcNow.AddMilliseconds((double)order.ExpiryTime);
                else if (DateTime.TryParseExact((string)o["executionEndTime"], "yyyyMMdd-HH:mm:ss", Inv, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out end)) order.ExpiresAt = end;
            }
            orders[order.OrderId] = order;
            PushChiefDealerOrder(order);
            return order;
        }

        // The End At time of an order sent with executionEndTime, in the given format; "" for others.
        static string EndAt(Order o, string format)
        {
            return o.Tif == "GTD" && o.ExpiryTime <= 0 && o.ExpiresAt != DateTime.MaxValue ? o.ExpiresAt.ToString(format, Inv) : "";
        }

        Reply PlaceOrder(Request r)
        {
            var body = r.Json();
            if (body == null) return Reply.Of(Error("INVALID_REQUEST"));
            string error;
            var o = NewOrder(body, r.Session, out error);
            if (o == null) return Reply.Of(Error(error));
            var reply = Reply.Of(new JObject { ["status"] = "OK", ["order"] = OrderJson(o) });
            Work(o);
            return reply;
        }

        Reply PlaceOrders(Request r)
        {
            var list = r.Json()?["orderList"] as JArray;
            if (list == null) return Reply.Of(Error("INVALID_REQUEST"));
            var results = new JArray();
            var placed = new List<Order>();
            foreach (JObject item in list.OfType<JObject>())
            {
                string error;
                var o = NewOrder(item, r.Session, out error);
                var res = o == null ? Error(error) : new JObject { ["status"] = "OK", ["order"] = OrderJson(o) };
                if (o == null) res["order"] = new JObject { ["customerOrder"] = item["clientOrderId"] };
                results.Add(res);
                if (o != null) placed.Add(o);
            }
            placed.ForEach(Work);
            return Reply.Of(new JObject { ["status"] = "OK", ["orderResponses"] = results });
        }

        // Executes the order when the current quote allows it: a market order at once (within
        // marketRange of its price when a range is given), a limit or stream order when the offer
        // (buying the base currency) or bid (selling it) reaches the limit, a stop order once that
        // side touches the stop, a pegged order at the mid once the mid is within its limit (at
        // once when it has none). IOC/FOK orders that cannot execute now are cancelled; GTD orders
        // expire at their time.
        void Work(Order o)
        {
            if (!o.IsLive || o.State == "Suspended") return;
            var p = Market.Find(o.Instrument);
            // the side is that of the dealt currency: buying the term currency sells the base
            bool buy = (o.Side == "BUY") == (o.DealtCcy == p.Base);
            decimal baseAmount = o.DealtCcy == p.Base ? o.Amount - o.Filled : (o.Amount - o.Filled) / p.Mid;
            var level = p.DealingLevel(buy, baseAmount, null);
            if (DateTime.UtcNow >= o.ExpiresAt) { Finish(o, "Expired", true); return; }
            if ((o.Type == "Stop" || o.Type == "StopLimit") && !o.Triggered)
            {
                if (buy ? level.Rate >= o.Stop : level.Rate <= o.Stop) o.Triggered = true;
                else { if (o.Tif == "IOC" || o.Tif == "FOK") Finish(o, "Cancelled", true); return; }
            }
            bool ok;
            decimal rate = level.Rate;
            switch (o.Type)
            {
                case "Market":
                case "Stop":
                    ok = o.Range <= 0 || o.Limit <= 0 || Math.Abs(level.Rate - o.Limit) <= o.Range;
                    break;
                case "PEG":
                    rate = p.Round(p.Mid);
                    ok = o.Limit <= 0 || (buy ? rate <= o.Limit : rate >= o.Limit);
                    break;
                default:
                    ok = buy ? level.Rate <= o.Limit : level.Rate >= o.Limit;
                    break;
            }
            if (!ok)
            {
                if (o.Tif == "IOC" || o.Tif == "FOK" || o.Type == "Market" || o.Type == "Stop") Finish(o, "Cancelled", true);
                return;
            }
            var t = NewTrade(p, o.Side == "BUY", o.DealtCcy, o.Amount - o.Filled, rate, level.Provider, o.Org, o.UserId, o.Account, Market.SpotDate());
            t.OrderId = o.OrderId;
            o.Trades.Add(t);
            o.FillRate = rate;
            o.Filled = o.Amount;
            Finish(o, "Filled", false);
            Booked(t);
        }

        void Finish(Order o, string state, bool bySystem)
        {
            o.State = state;
            o.ExecState = "INACTIVE";
            o.CancelBySystem = bySystem && state != "Filled";
            if (bySystem && state == "Cancelled") o.CancelledBy = "SYSTEM";
            Changed(o);
        }

        void Changed(Order o)
        {
            o.Modified = DateTime.UtcNow;
            o.Seq++;
            var owner = sessions.Values.FirstOrDefault(s => s.Id == o.SessionId);
            if (owner != null) PushTo(owner.UserOrg, "OM", OrderJson(o), true);
            PushChiefDealerOrder(o);
        }

        Trade NewTrade(Pair p, bool buy, string dealtCcy, decimal amount, decimal rate, string provider, string org, string trader, string account, DateTime valueDate, string tradeId = null)
        {
            var t = new Trade
            {
                TradeId = tradeId ?? NextId("FXI"), Instrument = p.Name, DealtCcy = dealtCcy, Side = buy ? "Buy" : "Sell", Provider = provider,
                Org = org, Trader = trader, Account = account, DealtAmount = amount, Rate = rate, SpotRate = rate, ValueDate = valueDate,
                Bids = p.Side(true, null), Offers = p.Side(false, null)
            };
            t.BookTime = t.Time;
            trades[t.TradeId] = t;
            return t;
        }

        // A trade just booked, complete: each area pushes what it changes to the sessions that
        // follow it.
        void Booked(Trade t)
        {
            TickerBooked(t);
            PositionsBooked(t);
            AccountDetailsBooked(t);
            PushChiefDealerTrade(t);
        }

        JObject TradeJson(Trade t)
        {
            var p = Market.Find(t.Instrument);
            bool dealtBase = t.DealtCcy == p.Base;
            decimal settled = Math.Round(dealtBase ? t.DealtAmount * t.Rate : t.DealtAmount / t.Rate, 2);
            var j = new JObject
            {
                ["orderId"] = t.OrderId ?? "", ["tradeId"] = t.TradeId, ["orderSide"] = t.Side, ["maker"] = false,
                ["tradeType"] = t.TradeType, ["tenor"] = t.Tenor,
                ["tradeDate"] = t.Time.ToString("MM/dd/yyyy", Inv), ["valueDate"] = t.ValueDate.ToString("MM/dd/yyyy", Inv),
                ["executionTime"] = t.Time.ToString("MM/dd/yyyy HH:mm:ss:fff", Inv) + " GMT",
                ["status"] = t.Confirmed ? "Confirmed" : "Verified", ["instrument"] = t.Instrument, ["dealtIns"] = t.DealtCcy,
                ["dealtAmount"] = t.DealtAmount, ["settledAmount"] = settled,
                ["baseAmount"] = dealtBase ? t.DealtAmount : settled, ["termAmount"] = dealtBase ? settled : t.DealtAmount,
                ["spotRate"] = t.SpotRate, ["rate"] = t.Rate, ["forwardPoints"] = t.ForwardPoints,
                ["customerOrg"] = t.Org, ["customerAccount"] = t.Account, ["trader"] = t.Trader,
                ["counterParty"] = t.Provider, ["cptyTradeId"] = "C" + t.TradeId, ["counterPartyAccount"] = t.Provider + "-LE"
            };
            if (t.RequestId != null) j["requestId"] = t.RequestId;
            // A swap's far leg, in the fields the client's trade parser (Trade.Update) reads; the
            // client makes it a trade of its own, on the other side (Trade.GetFarLegTrade).
            if (t.TradeType == "Swap")
            {
                decimal farSettled = Math.Round(dealtBase ? t.FarDealtAmount * t.FarRate : t.FarDealtAmount / t.FarRate, 2);
                j["farTenor"] = t.FarValueDate.ToString("MM/dd/yyyy", Inv);
                j["farValueDate"] = t.FarValueDate.ToString("MM/dd/yyyy", Inv);
                j["farRate"] = t.FarRate;
                j["farForwardPoints"] = t.FarForwardPoints;
                j["swapPoints"] = t.FarForwardPoints - t.ForwardPoints;
                j["farDealtAmount"] = t.FarDealtAmount;
                j["farSettledAmount"] = farSettled;
                j["farBaseAmount"] = dealtBase ? t.FarDealtAmount : farSettled;
                j["farTermAmount"] = dealtBase ? farSettled : t.FarDealtAmount;
            }
            return j;
        }

        JObject OrderJson(Order o)
        {
            var j = new JObject
            {
                ["customerOrder"] = o.ClientOrderId ?? "", ["orderId"] = o.OrderId, ["transactionId"] = o.TransactionId,
                ["instrument"] = o.Instrument, ["currency"] = o.DealtCcy, ["orderType"] = o.Type, ["limitRate"] = o.Limit,
                ["stopPrice"] = o.Stop, ["range"] = o.Range, ["minQuantity"] = o.MinQty, ["maxShow"] = o.MaxShow,
                ["execFlags"] = new JArray(), ["orderSide"] = o.Side, ["amount"] = o.Amount, ["timeInForce"] = o.Tif,
                ["expiryTime"] = o.ExpiryTime,
                ["customerOrg"] = o.Org, ["customerAccount"] = o.Account, ["customerId"] = o.UserId,
                ["fillRate"] = o.Filled > 0 ? (JToken)o.FillRate : "", ["filledAmount"] = o.Filled, ["unfilledAmount"] = o.Amount - o.Filled,
                ["pendingAmount"] = "0", ["triggerReached"] = o.Triggered, ["orderStatus"] = o.State, ["executionState"] = o.ExecState,
                ["tradeDate"] = o.Submitted.ToString("yyyy-MM-dd", Inv), ["valueDate"] = Market.SpotDate().ToString("MM/dd/yyyy", Inv),
                ["fixingDate"] = "", ["orderSubmissionTimeInMillis"] = UnixMs(o.Submitted), ["orderTimeInMillis"] = UnixMs(o.Modified),
                ["executionStartTime"] = "", ["executionEndTime"] = EndAt(o, "yyyyMMdd-HH:mm:ss.fff"), ["tradeClassification"] = "FXSPOT",
                ["cancelBySystem"] = o.CancelBySystem, ["cancelledBy"] = o.CancelledBy, ["eventSeqId"] = o.Seq,
                ["tradeIds"] = new JArray(o.Trades.Select(t => t.TradeId)), ["tradeChannel"] = o.TradeChannel,
                ["acceptedTrade"] = null, ["trades"] = new JArray(o.Trades.Select(TradeJson))
            };
            foreach (var field in o.Echo) j[field.Key] = field.Value.DeepClone();
            if (o.MetaData != null) j["orderMetaData"] = o.MetaData;
            if (o.OrigRate.HasValue) j["origOrderRate"] = o.OrigRate.Value;
            if (o.OrigAmount.HasValue) j["origOrderAmount"] = o.OrigAmount.Value;
            return j;
        }

        // An order of the caller's organisation, or the error code for it.
        Order FindOrder(Session s, string id, out string error)
        {
            Order o;
            error = null;
            if (id == null || !orders.TryGetValue(id, out o) || !string.Equals(o.Org, s.User.Org, StringComparison.OrdinalIgnoreCase)) { error = "ORDER_NOT_FOUND"; return null; }
            if (!o.IsLive) { error = "ORDER_NOT_ACTIVE"; return null; }
            return o;
        }

        Reply CancelOrder(Request r)
        {
            string error;
            var o = FindOrder(r.Session, r.Query["oid"], out error);
            if (o == null) return Reply.Of(Error(error));
            o.CancelledBy = r.Session.User.Name;
            Finish(o, "Cancelled", false);
            return Reply.Of(new JObject { ["status"] = "OK", ["orderId"] = o.OrderId });
        }

        // Cancels the live orders matching the given customer / customerOrg / customerAccount.
        Reply MassCancel(Request r)
        {
            var body = r.Json() ?? new JObject();
            string user = (string)body["customer"], org = (string)body["customerOrg"] ?? r.Session.User.Org, account = (string)body["customerAccount"];
            if (!string.Equals(org, r.Session.User.Org, StringComparison.OrdinalIgnoreCase)) return Reply.Of(Error("INVALID_CUSTOMER_ORG"));
            var hit = orders.Values.Where(o => o.IsLive && string.Equals(o.Org, org, StringComparison.OrdinalIgnoreCase)
                && (user == null || o.UserId == user) && (account == null || o.Account == account)).ToList();
            foreach (var o in hit) { o.CancelledBy = r.Session.User.Name; Finish(o, "Cancelled", false); }
            return Reply.Of(new JObject { ["status"] = "OK", ["cancelledOrders"] = hit.Count });
        }

        JObject Amend(Session s, JObject body)
        {
            if (body == null) return Error("INVALID_REQUEST");
            string error;
            var o = FindOrder(s, (string)body["orderId"], out error);
            if (o == null) return Error(error);
            decimal rate = Num(body["newOrderRate"]), amount = Num(body["newOrderAmount"]), trigger = Num(body["newTriggerRate"]);
            if (amount > 0 && amount <= o.Filled) return Error("INVALID_AMOUNT");
            if (trigger > 0 && o.Type != "Stop" && o.Type != "StopLimit") return Error("INVALID_STOP_PRICE");
            if (!o.OrigRate.HasValue) { o.OrigRate = o.Limit; o.OrigAmount = o.Amount; }
            if (rate > 0) o.Limit = rate;
            if (amount > 0) o.Amount = amount;
            if (trigger > 0) o.Stop = trigger;
            if (body["orderMetaData"] != null) o.MetaData = (string)body["orderMetaData"];
            if (o.State != "Suspended") o.State = "Amended";
            Changed(o);
            Work(o);
            return new JObject { ["status"] = "OK", ["orderId"] = o.OrderId };
        }

        Reply AmendOrder(Request r) { return Reply.Of(Amend(r.Session, r.Json())); }

        Reply AmendOrders(Request r)
        {
            var list = r.Json()?["orderList"] as JArray;
            if (list == null) return Reply.Of(Error("INVALID_REQUEST"));
            return Reply.Of(new JObject { ["status"] = "OK", ["orderResponses"] = new JArray(list.Select(x => Amend(r.Session, x as JObject))) });
        }

        // A suspended order stops executing (executionState STOPPED) until it is resumed.
        Reply SuspendResume(Request r, bool suspend)
        {
            string error;
            var o = FindOrder(r.Session, r.Query["oid"], out error);
            if (o == null) return Reply.Of(Error(error));
            if (suspend == (o.State == "Suspended")) return Reply.Of(Error(suspend ? "ORDER_ALREADY_SUSPENDED" : "ORDER_NOT_SUSPENDED"));
            o.State = suspend ? "Suspended" : "Resumed";
            o.ExecState = suspend ? "STOPPED" : "ACTIVE";
            Changed(o);
            Work(o);
            return Reply.Of(new JObject { ["status"] = "OK", ["orderId"] = o.OrderId });
        }

        Reply ActiveOrders(Request r)
        {
            bool orgLevel = string.Equals(r.Query["orgLevel"], "true", StringComparison.OrdinalIgnoreCase);
            return OrdersBy(r, o => o.IsLive && (orgLevel || o.UserId == r.Session.User.Name));
        }

        Reply OrdersBy(Request r, Func<Order, bool> match)
        {
            return Reply.Of(new JArray(orders.Values.Where(o => string.Equals(o.Org, r.Session.User.Org, StringComparison.OrdinalIgnoreCase) && match(o)).Select(OrderJson)));
        }

        Reply TradesBy(Request r, Func<Trade, bool> match)
        {
            return Reply.Of(new JArray(trades.Values.Where(t => Sees(r.Session, t) && match(t)).Select(TradeJson)));
        }

        // A trade of the session's org, or one its user dealt for a customer org (a sales dealer's).
        static bool Sees(Session s, Trade t)
        {
            return string.Equals(t.Org, s.User.Org, StringComparison.OrdinalIgnoreCase) || string.Equals(t.Trader, s.User.Name, StringComparison.OrdinalIgnoreCase);
        }

        Reply ConfirmTrade(Request r)
        {
            Trade t;
            string id = r.Query["transactionId"];
            if (id == null || !trades.TryGetValue(id, out t) || !Sees(r.Session, t))
                return Reply.Of(Error("TRADE_NOT_FOUND"));
            if (t.Confirmed) return Reply.Of(Error("TRADE_ALREADY_CONFIRMED"));
            t.Confirmed = true;
            return Reply.Of(new JObject { ["status"] = "OK", ["tradeId"] = t.TradeId });
        }

        // The market of the pair at a trade of the caller's organisation, as the trade keeps it:
        // {bidSnapshotPrices, offerSnapshotPrices: [{provider, tier, size, rate, timeStamp}]}.
        // Outright quotes (type RFSOutright) carry the spot rate as rate and the outright rate as
        // farRate, their difference being the forward points; swap quotes (RFSSwap) the near rate
        // as rate and the far rate as farRate, their difference being the swap points.
        Reply MarketSnapshot(Request r)
        {
            Trade t;
            string id = r.Query["tradeId"];
            if (id == null || !trades.TryGetValue(id, out t) || !Sees(r.Session, t))
                return Reply.Of(Error("TRADE_NOT_FOUND"));
            bool outright = r.Query["type"] == "RFSOutright", swap = r.Query["type"] == "RFSSwap";
            Func<Level, JObject> price = l =>
            {
                var j = new JObject { ["provider"] = l.Provider, ["tier"] = l.Tier, ["size"] = l.Size, ["rate"] = swap ? l.Rate + t.ForwardPoints : l.Rate, ["timeStamp"] = t.BookTime.ToString("MM/dd/yyyy HH:mm:ss:fff", Inv) };
                if (outright || swap) j["farRate"] = l.Rate + (swap ? t.FarForwardPoints : t.ForwardPoints);
                return j;
            };
            return Reply.Of(new JObject { ["status"] = "OK", ["bidSnapshotPrices"] = new JArray(t.Bids.Select(price)), ["offerSnapshotPrices"] = new JArray(t.Offers.Select(price)) });
        }

        // ---- RFS ----

        static readonly string[] RfsSides = { "Buy", "Sell", "TwoWay" };
        static readonly string[] TradeTypes = { "Spot", "Outright", "NDF", "Swap", "FwdFwd" };

        Reply RfsSubscribe(Request r)
        {
            var b = r.Json();
            if (b == null) return Reply.Of(Error("INVALID_REQUEST"));
            var p = Market.Find((string)b["instrument"]);
            var q = new RfsRequest
            {
                RequestId = NextId("RFS"), TransactionId = NextId("T"), Instrument = (string)b["instrument"], DealtCcy = (string)b["dealtInstrument"],
                Amount = Num(b["amount"]), ExpirySeconds = Math.Max(1, (int)Num(b["expiryInSecs"] ?? 30)), Depth = Math.Max(1, (int)Num(b["depth"] ?? 1)),
                Side = EnumName(b["sideType"], RfsSides), TradeType = EnumName(b["priceType"], TradeTypes),
                Account = (string)b["customerAccount"] ?? r.Session.User.Account, Org = (string)b["customerOrg"] ?? r.Session.User.Org,
                Channel = (string)b["channel"], Providers = ((b["providers"] as JArray) ?? new JArray()).Select(x => (string)x).ToList()
            };
            var vd = Market.ValueDate((string)b["nearValueDate"]);
            // A swap's far leg: farValueDate (a date or a tenor) and farDealtAmount.
            bool swap = q.TradeType == "Swap";
            var fvd = Market.ValueDate((string)b["farValueDate"]);
            q.FarAmount = Num(b["farDealtAmount"]);
            string error = null;
            if (p == null) error = "CCY_PAIR_NOT_SUPPORTED";
            else if (q.DealtCcy != p.Base && q.DealtCcy != p.Term) error = "INVALID_DEALT_CCY";
            else if (q.Amount <= 0) error = "INVALID_AMOUNT";
            else if (q.Side == null) error = "INVALID_SIDE";
            else if (q.TradeType != "Spot" && q.TradeType != "Outright" && !swap) error = "PRICE_TYPE_NOT_SUPPORTED";
            else if (vd == null || vd.Value < DateTime.UtcNow.Date) error = "INVALID_VALUE_DATE";
            else if (swap && (fvd == null || fvd.Value <= vd.Value)) error = "INVALID_VALUE_DATE";
            else if (swap && q.FarAmount <= 0) error = "INVALID_AMOUNT";
            else if (q.Providers.Any(x => !p.Providers.Contains(x))) error = "PROVIDER_NOT_SUPPORTED";
            else if (!string.Equals(q.Org, r.Session.User.Org, StringComparison.OrdinalIgnoreCase) && !DealsFor(r.Session.User, q.Org)) error = "INVALID_CUSTOMER_ORG";
            if (error != null) return Reply.Of(Error(error));
            q.ValueDate = vd.Value;
            if (swap) q.FarValueDate = fvd.Value;
            q.Expires = DateTime.UtcNow.AddSeconds(q.ExpirySeconds);
            r.Session.Rfs[q.RequestId] = q;
            return Reply.Of(RfsAck(q));
        }

        static JObject RfsAck(RfsRequest q)
        {
            return new JObject
            {
                ["status"] = "OK", ["requestId"] = q.RequestId, ["transactionId"] = q.TransactionId,
                ["expiryTimeInSeconds"] = Math.Max(0, (int)Math.Ceiling((q.Expires - DateTime.UtcNow).TotalSeconds)),
                ["rfsMessage"] = new JObject { ["eventTime"] = DateTime.UtcNow.ToString("yyyy/MM/dd HH:mm:ss", Inv) }
            };
        }

        static JObject RfsEvent(RfsRequest q, string ev)
        {
            return new JObject { ["requestId"] = q.RequestId, ["rfsEvent"] = ev, ["errorCode"] = "", ["rfsMessage"] = new JObject { ["eventTime"] = DateTime.UtcNow.ToString("yyyy/MM/dd HH:mm:ss", Inv) } };
        }

        // Forward points (in pips) grow with the days from spot to the value date.
        static decimal ForwardPips(Pair p, DateTime valueDate)
        {
            return Math.Round(p.CarryPipsPerDay * (decimal)(valueDate - Market.SpotDate()).TotalDays, 2);
        }

        // As the client's RFS quote parser (RFSPriceUpdateProcessor) reads it:
        // requestId|type|0|ts|pair|0 or 1 (dealt base or term)|valueDate||farValueDate|||A|secondsLeft, then per quote
        // [0 near/1 far leg|quoteId|0 bid/1 offer|0|dealtAmount|settledAmount|provider|rate|spotRate|fwdPoints|mid].
        // Forward points are the rate's difference from the spot rate (RFSDataSrcRate scales them
        // to pips), to two decimals of a pip: a forward rate has that many more decimals than spot.
        // A swap quotes both legs on one spot rate: the far leg under the near leg's quote id, on
        // the other side (RFSQuoteBook.ProcessFarLegQuotes), for the far amount.
        string RfsBook(RfsRequest q, Pair p)
        {
            var now = DateTime.UtcNow;
            foreach (var old in q.Quotes.Values.Where(x => now - x.Sent > TimeSpan.FromSeconds(3)).ToList()) q.Quotes.Remove(old.Id);
            bool swap = q.TradeType == "Swap";
            decimal fwd = q.TradeType == "Spot" ? 0m : ForwardPips(p, q.ValueDate) * p.Pip, farFwd = swap ? ForwardPips(p, q.FarValueDate) * p.Pip : 0m;
            var sb = new StringBuilder();
            sb.Append(q.RequestId).Append('|').Append(q.TradeType).Append("|0|").Append(UnixMs(now)).Append('|').Append(p.Name).Append('|')
              .Append(q.DealtCcy == p.Term ? "1" : "0").Append('|').Append(q.ValueDate.ToString("MM/dd/yyyy", Inv)).Append("||")
              .Append(swap ? q.FarValueDate.ToString("MM/dd/yyyy", Inv) : "").Append("|||A|")
              .Append(Math.Max(0, (int)Math.Ceiling((q.Expires - now).TotalSeconds)));
            Action<string, RfsQuote, bool, decimal, decimal, decimal> leg = (near, quote, bid, amount, rate, points) =>
            {
                decimal settled = Math.Round(q.DealtCcy == p.Base ? amount * rate : amount / rate, 2);
                sb.Append('[').Append(near).Append('|').Append(quote.Id).Append('|').Append(bid ? "0" : "1").Append("|0|").Append(amount.ToString(Inv)).Append('|')
                  .Append(settled.ToString(Inv)).Append('|').Append(quote.Provider).Append('|').Append(rate.ToString(Inv)).Append('|')
                  .Append(quote.SpotRate.ToString(Inv)).Append('|').Append(points == 0 ? "" : points.ToString(Inv)).Append('|').Append(quote.Mid.ToString(Inv)).Append(']');
            };
            decimal baseAmount = q.DealtCcy == p.Base ? q.Amount : q.Amount / p.Mid;
            foreach (bool bid in new[] { true, false })
            {
                if ((bid && q.Side == "Buy") || (!bid && q.Side == "Sell")) continue;
                // each provider's price for the whole amount: its first tier that can take it, else its largest
                var levels = p.Side(bid, q.Providers).GroupBy(l => l.Provider)
                    .Select(g => g.OrderBy(l => l.Tier).FirstOrDefault(l => l.Size >= baseAmount) ?? g.OrderBy(l => l.Tier).Last())
                    .OrderBy(l => bid ? -l.Rate : l.Rate).Take(q.Depth).ToList();
                foreach (var l in levels)
                {
                    var quote = new RfsQuote
                    {
                        Id = NextId("RQ"), Provider = l.Provider, Bid = bid, SpotRate = l.Rate, ForwardPoints = fwd, Rate = l.Rate + fwd,
                        FarForwardPoints = farFwd, FarRate = l.Rate + farFwd, Mid = p.Mid, Sent = now
                    };
                    q.Quotes[quote.Id] = quote;
                    leg("0", quote, bid, q.Amount, quote.Rate, fwd);
                    if (swap) leg("1", quote, !bid, q.FarAmount, quote.FarRate, farFwd);
                }
            }
            return sb.ToString();
        }

        // Accepting a quote sent in the last 3 s of an active request books a trade at that
        // quote: an offer quote is a customer buy, a bid quote a customer sell (a swap's near leg;
        // its far leg the other way). The trade is booked under the request's transaction id,
        // which the sales-dealer ticket matches it by (SDTradingWindow.OnTradesProcessed), pushed
        // as RFST and the request ends.
        Reply RfsAccept(Request r)
        {
            var b = r.Json();
            if (b == null) return Reply.Of(Error("INVALID_REQUEST"));
            string quoteId = (string)b["quoteId"];
            var q = r.Session.Rfs.Values.FirstOrDefault(x => x.Quotes.ContainsKey(quoteId ?? ""));
            if (q == null) return Reply.Of(Error("QUOTE_NOT_FOUND"));
            if (q.State != "Active") return Reply.Of(Error("REQUEST_NOT_ACTIVE"));
            var quote = q.Quotes[quoteId];
            if (DateTime.UtcNow - quote.Sent > TimeSpan.FromSeconds(3)) return Reply.Of(Error("QUOTE_EXPIRED"));
            var p = Market.Find(q.Instrument);
            var t = NewTrade(p, !quote.Bid, q.DealtCcy, q.Amount, quote.Rate, quote.Provider, q.Org, r.Session.User.Name, q.Account, q.ValueDate, q.TransactionId);
            t.RequestId = q.RequestId;
            if (q.TradeType == "Swap")
            {
                t.FarDealtAmount = q.FarAmount;
                t.FarRate = quote.FarRate;
                t.FarForwardPoints = quote.FarForwardPoints;
                t.FarValueDate = q.FarValueDate;
            }
            t.SpotRate = quote.SpotRate;
            t.ForwardPoints = quote.ForwardPoints;
            t.TradeType = q.TradeType;
            t.Tenor = q.TradeType == "Spot" ? "SPOT" : q.ValueDate.ToString("MM/dd/yyyy", Inv);
            // The market at the trade: the quotes sent with the accepted one, at their spot rates.
            Func<bool, List<Level>> quoted = bid => q.Quotes.Values.Where(x => x.Sent == quote.Sent && x.Bid == bid)
                .Select(x => new Level { Provider = x.Provider, Tier = 1, Size = q.Amount, Rate = x.SpotRate }).ToList();
            t.Bids = quoted(true);
            t.Offers = quoted(false);
            t.BookTime = quote.Sent;
            q.State = "Traded";
            PushTo(r.Session.UserOrg, "RFST", new JObject { ["trades"] = new JArray(TradeJson(t)) }, true);
            Booked(t);
            var ack = RfsAck(q);
            ack["tradeId"] = t.TradeId;
            return Reply.Of(ack);
        }

        // withdraw/<requestId> and nothingdone {"requestId",...} end an active request.
        Reply RfsWithdraw(Request r, string id, bool nothingDone)
        {
            if (nothingDone) id = (string)r.Json()?["requestId"];
            RfsRequest q;
            if (id == null || !r.Session.Rfs.TryGetValue(id, out q)) return Reply.Of(Error("REQUEST_NOT_FOUND"));
            if (q.State != "Active") return Reply.Of(Error("REQUEST_NOT_ACTIVE"));
            q.State = nothingDone ? "NothingDone" : "Withdrawn";
            return Reply.Of(RfsAck(q));
        }
    }
}
