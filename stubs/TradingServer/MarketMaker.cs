// Stand-in trading server (not part of the product): the market maker's configuration, kept per
// org (the session's, which brokerOrgName and org must name) and pair, as the market-maker pages
// load and change it. Under /fxi/admin/marketmaker/coreprice:
//   broker/get                   {"cps":[pair,..]}             broker/create {"org","cps"}
//   provider/get?ccyPair         {"cp","ps":{lp:"on|off"}}     provider/create {"org","cp","ps"}
//   tierprice/get?ccyPair        {"cp","td":[{"ta","bosp","bidsp","offersp"}],"minSpEn"}
//                                                              tierprice/create {"org","cp","td","minSpEn"}
//   pricing/get?ccyPair          {"cp","pm","mr","sp","sm","sk","aggregationStrategy"}
//                                                              pricing/create, same fields and "org"
//   streamprice/get?ccyPair      {"cp","std":[{"sn","ts":[{"tid","ta","bsp","osp","st"}]}]}
//                                                              streamprice/update {"org","cp","std"}
// and POST /fxi/fxiapi/maker/pricecontrol/channel/get [pair,..] {"channelSettings":[{"CurrencyPair",
// "ESP","RFS",<channel>:"ON|OFF",..}]}, channel/set with one such object.
// What the org has not set comes from the market: every pair it quotes; each pair's providers on;
// one tier per market tier (1, 2, 3 million) at the market's spread for that size; the core price
// in AUTO mode at the market's best spread; one customer stream and one channel, ON, per org of the
// other users, with zero spreads. In AUTO mode the core price is the market's mid as it moves.
// An update is answered {"status":"OK"} when accepted and replaces what the org had; a refused one
// gets an error code and changes nothing.
// Streams (MarketMakerUpdatesProcessor reads them), to the org's sessions that called
// /marketMaker/subscribe: after each accepted change, the setting as its get reply gives it (MMBV
// {"cps"}, MMPV {"cp","ps"}, MMTPV {"cp","td","minSpEn"}, MMCPV the pricing, MMSPV {"cp","std"}, MMCS
// [channel settings]); and at each poll, for each of the org's pairs whose quotes or configuration
// changed since they were last sent, its prices (MMCPD, MMTPD; see MarketMakerPrices).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TradingServer
{
    public partial class Server
    {
        // by "org|kind" (kind "cps") or "org|pair|kind" (ps, td, cpr, std, ch), as last set
        readonly Dictionary<string, JToken> marketMaker = new Dictionary<string, JToken>(StringComparer.OrdinalIgnoreCase);
        // "sessionId|pair" -> the quotes' version and marketMakerChanges its prices were last sent at
        readonly Dictionary<string, string> marketMakerSent = new Dictionary<string, string>();
        long marketMakerChanges;
        static readonly string[] ChannelStateNames = { "ON", "OFF", "OPEN", "CLOSED" };

        JToken Stored(string key)
        {
            JToken t;
            return marketMaker.TryGetValue(key, out t) ? t.DeepClone() : null;
        }

        List<string> Customers(string org)
        {
            return users.Values.Select(u => u.Org).Where(o => !string.Equals(o, org, StringComparison.OrdinalIgnoreCase))
                .Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(o => o).ToList();
        }

        JToken MarketMakerPairs(string org)
        {
            return Stored(org + "|cps") ?? new JArray(Market.Pairs.Keys);
        }

        JToken ProviderStates(string org, Pair p)
        {
            return Stored(org + "|" + p.Name + "|ps") ?? new JObject(p.Providers.Select(lp => new JProperty(lp, "on")));
        }

        JArray Tiers(string org, Pair p)
        {
            var td = Stored(org + "|" + p.Name + "|td") as JArray;
            if (td != null) return td;
            td = new JArray();
            for (int t = 0; t < Pair.Tiers; t++)
            {
                decimal spread = p.SpreadPips + 0.6m * t;
                td.Add(new JObject { ["ta"] = 1000000m * (t + 1), ["bosp"] = spread, ["bidsp"] = spread / 2, ["offersp"] = spread / 2 });
            }
            return td;
        }

        JObject CorePrice(string org, Pair p)
        {
            var o = Stored(org + "|" + p.Name + "|cpr") as JObject
                ?? new JObject { ["pm"] = "AUTO", ["sp"] = p.SpreadPips, ["sm"] = "AUTO", ["sk"] = 0m, ["aggregationStrategy"] = "BestPriceMidRate" };
            if (string.Equals((string)o["pm"], "AUTO", StringComparison.OrdinalIgnoreCase)) o["mr"] = p.Mid;
            o["cp"] = p.Name;
            return o;
        }

        JArray Streams(string org, Pair p)
        {
            var tiers = Tiers(org, p);
            var std = Stored(org + "|" + p.Name + "|std") as JArray
                ?? new JArray(Customers(org).Select(c => new JObject
                {
                    ["sn"] = c, ["ts"] = new JArray(tiers.Select((t, i) => new JObject { ["tid"] = i + 1, ["bsp"] = 0m, ["osp"] = 0m, ["st"] = "PIPS" }))
                }));
            foreach (var tier in std.SelectMany(s => (s["ts"] as JArray) ?? new JArray()))
            {
                int i = (int)tier["tid"] - 1;
                if (i >= 0 && i < tiers.Count) tier["ta"] = tiers[i]["ta"];
            }
            return std;
        }

        JObject Channels(string org, Pair p)
        {
            var o = Stored(org + "|" + p.Name + "|ch") as JObject;
            if (o != null) return o;
            o = new JObject { ["CurrencyPair"] = p.Name, ["ESP"] = "ON", ["RFS"] = "ON" };
            foreach (var c in Customers(org)) o[c] = "ON";
            return o;
        }

        Reply MarketMakerAdmin(Request r, string p)
        {
            if (r.Session == null)
                return Reply.Of(Error("SESSION_NOT_FOUND", "no session for this request; log in first"));
            string org = r.Session.User.Org;
            bool get = p.EndsWith("/get");
            JObject b = get ? null : r.Json();
            string named = get ? r.Query["brokerOrgName"] : (string)b?["org"];
            if (!get && b == null) return Reply.Of(Error("INVALID_REQUEST", "body is not JSON"));
            if (!string.Equals(named, org, StringComparison.OrdinalIgnoreCase)) return Reply.Of(Error("NOT_PERMITTED", "the session's org is " + org));

            if (p == "/coreprice/broker/get")
                return Reply.Of(new JObject { ["status"] = "OK", ["cps"] = MarketMakerPairs(org) });
            if (p == "/coreprice/broker/create")
            {
                var cps = b["cps"] as JArray;
                if (cps == null || cps.Any(c => Market.Find((string)c) == null)) return Reply.Of(Error("CCY_PAIR_NOT_SUPPORTED"));
                marketMaker[org + "|cps"] = cps;
                MarketMakerChanged(org, "MMBV", new JObject { ["cps"] = MarketMakerPairs(org) });
                return Reply.Of(Ok());
            }

            var pair = Market.Find(get ? r.Query["ccyPair"] : (string)b["cp"]);
            if (pair == null) return Reply.Of(Error("CCY_PAIR_NOT_SUPPORTED"));
            string key = org + "|" + pair.Name + "|";
            switch (p)
            {
                case "/coreprice/provider/get":
                    return Reply.Of(new JObject { ["status"] = "OK", ["cp"] = pair.Name, ["ps"] = ProviderStates(org, pair) });
                case "/coreprice/tierprice/get":
                    return Reply.Of(new JObject { ["status"] = "OK", ["cp"] = pair.Name, ["td"] = Tiers(org, pair), ["minSpEn"] = Stored(key + "minSpEn") ?? false });
                case "/coreprice/pricing/get":
                    var cpr = CorePrice(org, pair);
                    cpr["status"] = "OK";
                    return Reply.Of(cpr);
                case "/coreprice/streamprice/get":
                    return Reply.Of(new JObject { ["status"] = "OK", ["cp"] = pair.Name, ["std"] = Streams(org, pair) });

                case "/coreprice/provider/create":
                    var states = b["ps"] as JObject;
                    if (states == null || states.Properties().Any(x => !pair.Providers.Contains(x.Name)))
                        return Reply.Of(Error("PROVIDER_NOT_SUPPORTED"));
                    if (states.Properties().Any(x => (string)x.Value != "on" && (string)x.Value != "off"))
                        return Reply.Of(Error("INVALID_REQUEST", "a provider is on or off"));
                    marketMaker[key + "ps"] = states;
                    MarketMakerChanged(org, "MMPV", new JObject { ["cp"] = pair.Name, ["ps"] = ProviderStates(org, pair) });
                    return Reply.Of(Ok());
                case "/coreprice/tierprice/create":
                    var td = b["td"] as JArray;
                    if (td == null || td.Count == 0 || td.Any(t => Num(t["ta"]) <= 0 || Num(t["bosp"]) < 0))
                        return Reply.Of(Error("INVALID_REQUEST", "each tier needs a positive ta and a bosp of at least 0"));
                    marketMaker[key + "td"] = new JArray(td.Select(t => new JObject { ["ta"] = Num(t["ta"]), ["bosp"] = Num(t["bosp"]), ["bidsp"] = Num(t["bidsp"]), ["offersp"] = Num(t["offersp"]) }));
                    marketMaker[key + "minSpEn"] = b["minSpEn"] != null && (bool)b["minSpEn"];
                    MarketMakerChanged(org, "MMTPV", new JObject { ["cp"] = pair.Name, ["td"] = Tiers(org, pair), ["minSpEn"] = Stored(key + "minSpEn") });
                    return Reply.Of(Ok());
                case "/coreprice/pricing/create":
                    string pm = Mode(b["pm"]), sm = Mode(b["sm"]);
                    string strategy = (string)b["aggregationStrategy"];
                    if (pm == null || sm == null || !new[] { "BestPriceMidRate", "WeightedAverage", "AdjustedWeightedAverage" }.Contains(strategy))
                        return Reply.Of(Error("INVALID_REQUEST", "pm and sm are AUTO or MANUAL; aggregationStrategy BestPriceMidRate, WeightedAverage or AdjustedWeightedAverage"));
                    if (pm == "MANUAL" && Num(b["mr"]) <= 0) return Reply.Of(Error("INVALID_PRICE", "a MANUAL price needs mr"));
                    marketMaker[key + "cpr"] = new JObject
                    {
                        ["pm"] = pm, ["mr"] = Num(b["mr"]), ["sp"] = Num(b["sp"]), ["sm"] = sm, ["sk"] = Num(b["sk"]), ["aggregationStrategy"] = strategy
                    };
                    MarketMakerChanged(org, "MMCPV", CorePrice(org, pair));
                    return Reply.Of(Ok());
                case "/coreprice/streamprice/update":
                    var streams = b["std"] as JArray;
                    if (streams == null) return Reply.Of(Error("INVALID_REQUEST", "cp and std are required"));
                    foreach (JToken stream in streams)
                    {
                        JArray tiers = stream["ts"] as JArray;
                        if (string.IsNullOrEmpty((string)stream["sn"]) || tiers == null)
                            return Reply.Of(Error("INVALID_REQUEST", "each stream needs sn and ts"));
                        if (tiers.Any(tier => tier["tid"] == null || tier["bsp"] == null || tier["osp"] == null))
                            return Reply.Of(Error("INVALID_REQUEST", "each tier needs tid, bsp and osp"));
                    }
                    marketMaker[key + "std"] = streams;
                    MarketMakerChanged(org, "MMSPV", new JObject { ["cp"] = pair.Name, ["std"] = Streams(org, pair) });
                    return Reply.Of(Ok());
            }
            return NotFound("/fxi/admin/marketmaker" + p);
        }

        static string Mode(JToken t)
        {
            string s = ((string)t ?? "").ToUpperInvariant();
            return s == "AUTO" || s == "MANUAL" ? s : null;
        }

        // channel/get: the pairs asked for that the market quotes. channel/set: every state ON,
        // OFF, OPEN or CLOSED (kept as ON or OFF).
        Reply MarketMakerChannels(Request r, bool set)
        {
            string org = r.Session.User.Org;
            JToken body;
            try { body = JToken.Parse(r.Text); } catch { body = null; }
            if (!set)
            {
                var asked = body as JArray;
                if (asked == null) return Reply.Of(Error("INVALID_REQUEST", "body is a list of pairs"));
                var list = asked.Select(x => Market.Find((string)x)).Where(x => x != null).Select(x => Channels(org, x));
                return Reply.Of(new JObject { ["status"] = "OK", ["channelSettings"] = new JArray(list) });
            }
            var o = body as JObject;
            var pair = o == null ? null : Market.Find((string)o["CurrencyPair"]);
            if (pair == null) return Reply.Of(Error("CCY_PAIR_NOT_SUPPORTED"));
            var kept = new JObject { ["CurrencyPair"] = pair.Name };
            foreach (var c in o.Properties().Where(x => x.Name != "CurrencyPair"))
            {
                int i = Array.FindIndex(ChannelStateNames, n => string.Equals(n, (string)c.Value, StringComparison.OrdinalIgnoreCase));
                if (i < 0) return Reply.Of(Error("INVALID_REQUEST", c.Name + " is ON or OFF"));
                kept[c.Name] = ChannelStateNames[i % 2];
            }
            marketMaker[org + "|" + pair.Name + "|ch"] = kept;
            MarketMakerChanged(org, "MMCS", new JArray(Channels(org, pair)));
            return Reply.Of(Ok());
        }

        IEnumerable<Session> MarketMakerSessions(string org)
        {
            return sessions.Values.Where(s => !s.Closed && s.Views.Contains("/marketMaker") && string.Equals(s.User.Org, org, StringComparison.OrdinalIgnoreCase));
        }

        // A change accepted: its setting goes to the org's market-maker sessions, and the prices
        // computed from it are sent again at their next poll.
        void MarketMakerChanged(string org, string type, JToken setting)
        {
            marketMakerChanges++;
            foreach (var s in MarketMakerSessions(org)) s.Primary.Add(new Push { Type = type, Payload = setting });
        }

        // The org's core price from the providers it has on (bid and offer 0 when none is): the
        // best bid and offer for BestPriceMidRate; otherwise (WeightedAverage, and
        // AdjustedWeightedAverage, whose adjustment rests on risk data the stand-in does not keep)
        // each side's rates over every tier of those providers, weighted by size.
        void CoreRates(string org, Pair p, string strategy, out decimal bid, out decimal offer)
        {
            var states = ProviderStates(org, p);
            var on = p.Providers.Where(lp => (string)states[lp] == "on").ToList();
            bid = offer = 0m;
            if (on.Count == 0) return;
            var bids = p.Side(true, on);
            var offers = p.Side(false, on);
            if (strategy == "BestPriceMidRate")
            {
                bid = bids[0].Rate;
                offer = offers[0].Rate;
                return;
            }
            bid = p.Round(bids.Sum(l => l.Size * l.Rate) / bids.Sum(l => l.Size));
            offer = p.Round(offers.Sum(l => l.Size * l.Rate) / offers.Sum(l => l.Size));
        }

        // For the session's org, each pair it makes prices in, when its quotes or the org's
        // configuration changed since last sent:
        //   MMCPD {"cp","bid","offer","mid","lps":[{"lp","bid","offer"}]} (MarketMakerCorePrices):
        //         each provider's best bid and offer, and the core price (CoreRates) with its mid;
        //   MMTPD {"cp","tp":[{"ta","bid","offer"}]} (MarketMakerTierPriceCollection): per tier, a
        //         centre (the core mid, or the manual rate mr in MANUAL pricing, moved by the skew sk
        //         in pips in MANUAL skewing) less the tier's bid spread and plus its offer spread,
        //         in pips (for WeightedAverage half its bid/offer spread bosp each side).
        void MarketMakerPrices(Session s, JArray batch)
        {
            if (!s.Views.Contains("/marketMaker")) return;
            string org = s.User.Org;
            foreach (var p in MarketMakerPairs(org).Select(x => Market.Find((string)x)).Where(x => x != null))
            {
                string key = s.Id + "|" + p.Name, stamp = p.Version + "/" + marketMakerChanges, sent;
                if (marketMakerSent.TryGetValue(key, out sent) && sent == stamp) continue;
                marketMakerSent[key] = stamp;
                var settings = CorePrice(org, p);
                string strategy = (string)settings["aggregationStrategy"];
                decimal bid, offer;
                CoreRates(org, p, strategy, out bid, out offer);
                var core = new JObject
                {
                    ["cp"] = p.Name,
                    ["lps"] = new JArray(p.Providers.Select(lp => new JObject { ["lp"] = lp, ["bid"] = p.Side(true, new[] { lp })[0].Rate, ["offer"] = p.Side(false, new[] { lp })[0].Rate }))
                };
                if (bid > 0)
                {
                    core["bid"] = bid;
                    core["offer"] = offer;
                    core["mid"] = (bid + offer) / 2;
                }
                batch.Add(new JArray("MMCPD", core, "0", ""));

                decimal centre = (string)settings["pm"] == "MANUAL" ? Num(settings["mr"]) : (bid + offer) / 2;
                if ((string)settings["sm"] == "MANUAL") centre += Num(settings["sk"]) * p.Pip;
                bool common = strategy == "WeightedAverage";
                var tiers = new JArray();
                if (centre > 0)
                    foreach (var t in Tiers(org, p))
                        tiers.Add(new JObject
                        {
                            ["ta"] = t["ta"],
                            ["bid"] = p.Round(centre - (common ? Num(t["bosp"]) / 2 : Num(t["bidsp"])) * p.Pip),
                            ["offer"] = p.Round(centre + (common ? Num(t["bosp"]) / 2 : Num(t["offersp"])) * p.Pip)
                        });
                batch.Add(new JArray("MMTPD", new JObject { ["cp"] = p.Name, ["tp"] = tiers }, "0", ""));
            }
        }
    }
}
