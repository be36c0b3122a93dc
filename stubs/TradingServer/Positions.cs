// Stand-in trading server (not part of the product): positions and account details computed from
// the booked trades, revalued at the market's mids. Position subscriptions (/position/subscribe,
// /position/unsubscribe) get a PM push per currency pair, read by PositionsMessageProcessor: the
// pair's net position, its value dates under it and, when the request groups by user ("*" as
// customerId) or legal entity (positionLevel LE), each user's or account's under those; on subscribe
// and after each trade of the subscription's scope. A subscription beyond the user's own trades
// needs CDPOS. Account-details subscribers (AW) get an ADE push, read by
// AccountDetailsUpdateProcessor, with the user's account in USD: a starting balance plus the
// realised P&L of the user's trades, their unrealised P&L, and the margin their open positions use;
// on subscribe and after each of the user's trades.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TradingServer
{
    public class PositionSubscription
    {
        public Session Session;
        public string Id, ClientReferenceId, Trader, PnlCurrency;   // Trader: null for all the org's users
        public Func<Trade, string> Owner;                            // the third level's key; null for none
        public bool ByTradeDate;
        public DateTime? From, To;
    }

    // The trades of one pair netted: base amounts bought and sold, with their term amounts. P&L is in
    // the term currency, by average cost: what was bought and sold against each other is realised,
    // the open rest is valued at the mid.
    public class NetPosition
    {
        public decimal Buy, BuyTerm, Sell, SellTerm;

        public NetPosition(IEnumerable<Trade> trades, Pair p)
        {
            foreach (var t in trades)
            {
                bool dealtBase = t.DealtCcy == p.Base;
                decimal baseAmount = dealtBase ? t.DealtAmount : t.DealtAmount / t.Rate, term = baseAmount * t.Rate;
                // the side is that of the dealt currency, as orders are worked
                if ((t.Side == "Buy") == dealtBase) { Buy += baseAmount; BuyTerm += term; }
                else { Sell += baseAmount; SellTerm += term; }
            }
        }

        public decimal Open { get { return Buy - Sell; } }
        public decimal AvgBuy { get { return Buy == 0 ? 0 : BuyTerm / Buy; } }
        public decimal AvgSell { get { return Sell == 0 ? 0 : SellTerm / Sell; } }
        public decimal AvgRate { get { return Buy + Sell == 0 ? 0 : (BuyTerm + SellTerm) / (Buy + Sell); } }
        public decimal Realised { get { return Math.Min(Buy, Sell) * (AvgSell - AvgBuy); } }
        public decimal Unrealised(decimal mid) { return Open * (mid - (Open > 0 ? AvgBuy : AvgSell)); }
    }

    public partial class Server
    {
        const decimal StartingBalance = 1000000m;   // USD, each user's account before any trade
        const decimal MarginRate = 0.02m;           // of an open position's USD value
        const string AccountView = "/credit/accountDetails";
        readonly Dictionary<string, PositionSubscription> positionSubscriptions = new Dictionary<string, PositionSubscription>();

        // USD per unit of the currency at the mids; null for a currency no pair prices.
        decimal? UsdPer(string ccy)
        {
            if (ccy == "USD") return 1m;
            var p = Market.Find(ccy + "/USD");
            if (p != null) return p.Mid;
            p = Market.Find("USD/" + ccy);
            return p == null ? (decimal?)null : 1m / p.Mid;
        }

        // ---- positions ----

        // {clientReferenceId, customerOrg, customerId, customerAccount, positionLevel (ORG, USER, LE),
        // pnlCurrency, fromValueDate/toValueDate or fromTradeDate/toTradeDate (MM/dd/yyyy)}; answered
        // with the subscription's positionRequestId, then the positions as PM pushes.
        Reply PositionSubscribe(Request r)
        {
            var body = r.Json();
            if (body == null) return Reply.Of(Error("INVALID_REQUEST"));
            var user = r.Session.User;
            string level = (string)body["positionLevel"] ?? "USER", id = (string)body["customerId"] ?? user.Name, pnl = (string)body["pnlCurrency"];
            if (!string.Equals((string)body["customerOrg"] ?? user.Org, user.Org, StringComparison.OrdinalIgnoreCase)) return Reply.Of(Error("INVALID_CUSTOMER_ORG"));
            var sub = new PositionSubscription
            {
                Session = r.Session, Id = NextId("P"), ClientReferenceId = (string)body["clientReferenceId"],
                Trader = level == "USER" && id != "*" ? id : null, PnlCurrency = pnl != null && UsdPer(pnl) != null ? pnl : null,
                Owner = level == "LE" ? t => t.Account : level == "USER" && id == "*" ? t => t.Trader : (Func<Trade, string>)null,
                ByTradeDate = body["fromTradeDate"] != null || body["toTradeDate"] != null
            };
            if (!string.Equals(sub.Trader, user.Name, StringComparison.OrdinalIgnoreCase) && !user.Has("CDPOS")) return Reply.Of(Error("NOT_PERMITTED", "permission CDPOS missing"));
            sub.From = Date(body[sub.ByTradeDate ? "fromTradeDate" : "fromValueDate"]);
            sub.To = Date(body[sub.ByTradeDate ? "toTradeDate" : "toValueDate"]);
            positionSubscriptions[sub.Id] = sub;
            PushPositions(sub);
            return Reply.Of(new JObject { ["status"] = "OK", ["positionRequestId"] = sub.Id, ["clientReferenceId"] = sub.ClientReferenceId });
        }

        static DateTime? Date(JToken t)
        {
            DateTime d;
            return t != null && DateTime.TryParseExact((string)t, "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : (DateTime?)null;
        }

        Reply PositionUnsubscribe(Request r)
        {
            string id = (string)r.Json()?["positionRequestId"];
            PositionSubscription sub;
            if (id == null || !positionSubscriptions.TryGetValue(id, out sub) || sub.Session != r.Session) return Reply.Of(Error("NOT_SUBSCRIBED"));
            positionSubscriptions.Remove(id);
            return Reply.Of(Ok());
        }

        bool InScope(PositionSubscription sub, Trade t)
        {
            var date = sub.ByTradeDate ? t.Time.Date : t.ValueDate.Date;
            return string.Equals(t.Org, sub.Session.User.Org, StringComparison.OrdinalIgnoreCase) && (sub.Trader == null || string.Equals(t.Trader, sub.Trader, StringComparison.OrdinalIgnoreCase))
                && (sub.From == null || date >= sub.From) && (sub.To == null || date <= sub.To);
        }

        // A trade booked: every open subscription it falls in gets its positions again.
        void PositionsBooked(Trade t)
        {
            foreach (var sub in positionSubscriptions.Values.Where(x => !x.Session.Closed && InScope(x, t)))
                PushPositions(sub);
        }

        // A trade's legs: a swap's far leg is a trade of its own on the other side, at its far date.
        static IEnumerable<Trade> Legs(Trade t)
        {
            yield return t;
            if (t.TradeType == "Swap")
                yield return new Trade
                {
                    TradeId = t.TradeId, Instrument = t.Instrument, DealtCcy = t.DealtCcy, Side = t.Side == "Buy" ? "Sell" : "Buy", Provider = t.Provider,
                    Org = t.Org, Trader = t.Trader, Account = t.Account, DealtAmount = t.FarDealtAmount, Rate = t.FarRate, Time = t.Time, ValueDate = t.FarValueDate
                };
        }

        void PushPositions(PositionSubscription sub)
        {
            foreach (var pair in trades.Values.Where(t => InScope(sub, t)).SelectMany(Legs).GroupBy(t => t.Instrument))
            {
                var p = Market.Find(pair.Key);
                var root = PositionNode(sub, 1, p, pair, null, null);
                root["children"] = new JArray(pair.GroupBy(t => t.ValueDate.Date).OrderBy(g => g.Key).Select(date =>
                {
                    var node = PositionNode(sub, 2, p, date, date.Key, null);
                    if (sub.Owner != null)
                        node["children"] = new JArray(date.GroupBy(sub.Owner).OrderBy(g => g.Key).Select(g => PositionNode(sub, 3, p, g, date.Key, g.Key)));
                    return node;
                }));
                sub.Session.Primary.Add(new Push { Type = "PM", Payload = root });
            }
        }

        // One node of the position tree, in the fields PositionsMessageProcessor reads.
        JObject PositionNode(PositionSubscription sub, int level, Pair p, IEnumerable<Trade> group, DateTime? valueDate, string owner)
        {
            var list = group.ToList();
            var net = new NetPosition(list, p);
            string pnlCcy = sub.PnlCurrency ?? p.Term;
            decimal toPnl = UsdPer(p.Term).Value / UsdPer(pnlCcy).Value;
            Func<IEnumerable<string>, string> one = xs => xs.Distinct().Count() == 1 ? xs.First() : "";
            var node = new JObject
            {
                ["clientReferenceId"] = sub.ClientReferenceId, ["aggregateLevel"] = level, ["instrument"] = p.Name,
                ["tradeDate"] = list.Max(t => t.Time).ToString("MM/dd/yyyy", Inv), ["valueDate"] = valueDate == null ? "" : valueDate.Value.ToString("MM/dd/yyyy", Inv),
                ["counterPartyOrg"] = one(list.Select(t => t.Provider)), ["customerAccount"] = one(list.Select(t => t.Account)),
                ["customerId"] = one(list.Select(t => t.Trader)), ["customerOrg"] = sub.Session.User.Org,
                ["positionSide"] = net.Open > 0 ? "Long" : net.Open < 0 ? "Short" : "",
                ["netOpenBase"] = Math.Round(Math.Abs(net.Open), 2), ["baseBuyAmt"] = Math.Round(net.Buy, 2), ["avgBuyRate"] = Math.Round(net.AvgBuy, p.Precision + 2),
                ["baseSellAmt"] = Math.Round(net.Sell, 2), ["avgSellRate"] = Math.Round(net.AvgSell, p.Precision + 2), ["avgRate"] = Math.Round(net.AvgRate, p.Precision + 2),
                ["profitLoss"] = Math.Round(net.Realised * toPnl, 2), ["unrealizedPnL"] = Math.Round(net.Unrealised(p.Mid) * toPnl, 2), ["pnlCurrency"] = pnlCcy
            };
            if (owner != null) node["accountOwnerName"] = owner;
            return node;
        }

        // ---- account details ----

        Reply AccountDetailsSubscribe(Request r)
        {
            var reply = Subscription(r, AccountView + "/subscribe");
            if (r.Session.Views.Contains(AccountView)) r.Session.Primary.Add(AccountDetails(r.Session.User));
            return reply;
        }

        // A trade booked: its trader's account-details subscribers get the account again.
        void AccountDetailsBooked(Trade t)
        {
            foreach (var s in sessions.Values.Where(x => !x.Closed && x.Views.Contains(AccountView) && Owns(x.User, t)))
                s.Primary.Add(AccountDetails(s.User));
        }

        static bool Owns(User user, Trade t)
        {
            return string.Equals(t.Trader, user.Name, StringComparison.OrdinalIgnoreCase) && string.Equals(t.Org, user.Org, StringComparison.OrdinalIgnoreCase);
        }

        Push AccountDetails(User user)
        {
            decimal realised = 0m, unrealised = 0m, margin = 0m;
            foreach (var pair in trades.Values.Where(t => Owns(user, t)).SelectMany(Legs).GroupBy(t => t.Instrument))
            {
                var p = Market.Find(pair.Key);
                var net = new NetPosition(pair, p);
                decimal termUsd = UsdPer(p.Term).Value;
                realised += net.Realised * termUsd;
                unrealised += net.Unrealised(p.Mid) * termUsd;
                margin += Math.Abs(net.Open) * UsdPer(p.Base).Value * MarginRate;
            }
            realised = Math.Round(realised, 2);
            unrealised = Math.Round(unrealised, 2);
            margin = Math.Round(margin, 2);
            decimal balance = StartingBalance + realised, current = balance + unrealised;
            var account = new JObject
            {
                ["currency"] = "USD", ["legalEntity"] = user.Account, ["accountBalance"] = balance, ["currentBalance"] = current,
                ["marginUsed"] = margin, ["marginAvailable"] = current - margin, ["unrealizedPnL"] = unrealised
            };
            return new Push { Type = "ADE", Payload = new JObject { ["events"] = new JArray(account) } };
        }
    }
}
