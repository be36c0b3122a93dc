// Stand-in trading server (not part of the product): the trade ticker and the benchmark mid rates,
// served on the secondary long poll (/ss/jmsproxy, which the client starts once one of these is
// subscribed). Trade-ticker subscriptions (/trade/ticker/subscribe, /trade/ticker/unsubscribe) get
// each trade booked in their pair, any user's, as a TT push read by TradeTickResponseProcessor:
// [serverTime, messageId, pair, [[rate, isBuy (the base currency bought), timeMs], ..]].
// Benchmark subscriptions (/fxbenchmark/subscribe, one price source "ps" per request) get the
// pair's mid, best bid and best offer each time the mid moves, as an FXB push (GMR for the GMR
// source) read by FXBenchmarkPriceUpdateProcessor: [serverTime, [[clientReferenceId, pair, mid,
// bid, offer, source], ..]].
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TradingServer
{
    public class TickerSubscription
    {
        public Session Session;
        public string Id, Pair;
        public JArray Ticks = new JArray();     // booked since the last poll
    }

    public class BenchmarkSubscription
    {
        public Session Session;
        public string RequestId, Pair, Source;
        public long SentVersion = -1;           // Pair.Version last sent
    }

    public partial class Server
    {
        readonly Dictionary<string, TickerSubscription> tickers = new Dictionary<string, TickerSubscription>();
        // by session id, source and pair: a pair subscribed again for a source replaces the earlier one
        readonly Dictionary<string, BenchmarkSubscription> benchmarks = new Dictionary<string, BenchmarkSubscription>();

        // {"requestList":[{clientReferenceId, currencyPair}], ..}: each item gets a status and, when
        // the pair is known, a subscription id.
        Reply FeedSubscribe(Request r, Func<string, Pair, string> subscribe)
        {
            var body = r.Json();
            if (body == null) return Reply.Of(Error("INVALID_REQUEST"));
            var list = new JArray();
            foreach (var item in (body["requestList"] as JArray) ?? new JArray())
            {
                var p = Market.Find((string)item["currencyPair"]);
                var o = new JObject { ["clientReferenceId"] = item["clientReferenceId"], ["currencyPair"] = item["currencyPair"], ["status"] = p != null ? "OK" : "ERROR" };
                if (p != null) o["subscriptionRequestId"] = subscribe((string)item["clientReferenceId"], p);
                else o["errorCode"] = "CCY_PAIR_NOT_SUPPORTED";
                list.Add(o);
            }
            return Reply.Of(new JObject { ["status"] = "OK", ["responseList"] = list });
        }

        Reply TickerSubscribe(Request r)
        {
            return FeedSubscribe(r, (reference, p) =>
            {
                var sub = new TickerSubscription { Session = r.Session, Id = NextId("TT"), Pair = p.Name };
                tickers[sub.Id] = sub;
                return sub.Id;
            });
        }

        // {"subscriptionRequestIdList":[id, ..]}: ends the session's subscriptions named.
        Reply TickerUnsubscribe(Request r)
        {
            var ids = r.Json()?["subscriptionRequestIdList"] as JArray;
            if (ids == null) return Reply.Of(Error("INVALID_REQUEST"));
            foreach (var id in ids.Select(x => (string)x))
            {
                TickerSubscription sub;
                if (id == null || !tickers.TryGetValue(id, out sub) || sub.Session != r.Session) return Reply.Of(Error("NOT_SUBSCRIBED"));
                tickers.Remove(id);
            }
            return Reply.Of(Ok());
        }

        Reply BenchmarkSubscribe(Request r)
        {
            string source = (string)r.Json()?["ps"] ?? "FXB";
            return FeedSubscribe(r, (reference, p) =>
            {
                var sub = new BenchmarkSubscription { Session = r.Session, RequestId = reference, Pair = p.Name, Source = source };
                benchmarks[r.Session.Id + "|" + source + "|" + p.Name] = sub;
                return NextId("B");
            });
        }

        // A trade booked: a tick for each session following its pair.
        void TickerBooked(Trade t)
        {
            var p = Market.Find(t.Instrument);
            bool baseBought = (t.Side == "Buy") == (t.DealtCcy == p.Base);
            foreach (var sub in tickers.Values.Where(x => !x.Session.Closed && x.Pair == t.Instrument))
                sub.Ticks.Add(new JArray(t.Rate, baseBought, UnixMs(t.Time)));
        }

        // The secondary poll's messages: the ticks booked since the last poll, and the mids of the
        // benchmark pairs that moved since last sent. The client keeps one rate per pair of a
        // batch, so a pair subscribed for several sources goes out for one per poll, the one sent
        // longest ago first.
        void CollectFeeds(Session s, JArray batch)
        {
            string now = UnixMs(DateTime.UtcNow).ToString();
            foreach (var sub in tickers.Values.Where(x => x.Session == s && x.Ticks.Count > 0))
            {
                batch.Add(new JArray("TT", new JArray(now, NextId("M"), sub.Pair, sub.Ticks), "0", ""));
                sub.Ticks = new JArray();
            }
            var rates = new Dictionary<string, JArray> { ["FXB"] = new JArray(), ["GMR"] = new JArray() };
            foreach (var sub in benchmarks.Values.Where(x => x.Session == s).OrderBy(x => x.SentVersion))
            {
                var p = Market.Find(sub.Pair);
                var list = rates[sub.Source == "GMR" ? "GMR" : "FXB"];
                if (p.Version == sub.SentVersion || list.Any(x => (string)x[1] == p.Name)) continue;
                sub.SentVersion = p.Version;
                list.Add(new JArray(sub.RequestId, p.Name, p.Mid, p.Side(true, null)[0].Rate, p.Side(false, null)[0].Rate, sub.Source));
            }
            foreach (var type in rates.Where(x => x.Value.Count > 0))
                batch.Add(new JArray(type.Key, new JArray(now, type.Value), "0", ""));
        }
    }
}
