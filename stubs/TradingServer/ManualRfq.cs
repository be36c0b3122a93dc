// Stand-in trading server (not part of the product): manual RFQs, the requests a dealer prices by
// hand. A request is made at start by --manual-rfq ORG:PAIR:AMOUNT[:SIDE[:TENOR]] (AddManualRfq):
// it goes to the dealers of ORG (users with the ManualRFQ permission) and comes from the first user
// of another org. Dealers get each change as an MRFQ push (after /manualrfq/subscribe) and read the
// open requests with GET /manualrfq/messages and one with GET /manualrfq/messages/<id>; they act on
// one with POST /manualrfq/doworkflow/<ACTION>/<id>:
//   OPEN     NEW -> PENDING, the dealer takes it (owner)     CLOSE  the owner lets go; PENDING -> NEW
//   QUOTE    the owner's price (body: spotRate.Buy/Sell ...)  -> QUOTED
//   WITHDRAW QUOTED -> PENDING, the price is taken back      OFF    the dealer declines it -> OFF
// A request taken by one dealer refuses the others. Its expiry runs from its first delivery to a
// dealer; an open request past it becomes EXPIRED.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace TradingServer
{
    public class ManualRfq
    {
        public string Id, DealerOrg, Customer, CustomerOrg, Pair, DealtCcy, Side, Tenor, State = "NEW", Owner;
        public decimal Amount;
        public DateTime ValueDate;
        public int ExpirySeconds = 120;
        public DateTime? Expires;       // set at the first delivery to a dealer
        public JObject Quote;           // the price the owner sent, while it stands

        public bool IsOpen { get { return State == "NEW" || State == "PENDING" || State == "QUOTED"; } }
    }

    public partial class Server
    {
        readonly Dictionary<string, ManualRfq> manualRfqs = new Dictionary<string, ManualRfq>();
        Timer manualRfqTimer;

        public static bool Dealer(User u)
        {
            return u.Has("ManualRFQ");
        }

        // ORG:PAIR:AMOUNT[:SIDE[:TENOR]], SIDE 2-way (default), Buy or Sell, TENOR SPOT (default)
        // or a tenor or date the market knows. Returns the new request's id.
        public string AddManualRfq(string spec)
        {
            var parts = (spec ?? "").Split(':');
            decimal amount;
            if (parts.Length < 3 || parts[0] == "" || !decimal.TryParse(parts[2], NumberStyles.Number, CultureInfo.InvariantCulture, out amount) || amount <= 0)
                throw new ArgumentException("--manual-rfq wants ORG:PAIR:AMOUNT[:SIDE[:TENOR]]");
            var p = Market.Find(parts[1]);
            if (p == null) throw new ArgumentException("unknown pair " + parts[1]);
            string side = parts.Length > 3 ? new[] { "2-way", "Buy", "Sell" }.FirstOrDefault(s => string.Equals(s, parts[3], StringComparison.OrdinalIgnoreCase)) : "2-way";
            if (side == null) throw new ArgumentException("side is 2-way, Buy or Sell");
            string tenor = parts.Length > 4 ? parts[4].ToUpperInvariant() : "SPOT";
            var valueDate = Market.ValueDate(tenor);
            if (valueDate == null) throw new ArgumentException("unknown tenor " + tenor);
            lock (sync)
            {
                var customer = users.Values.FirstOrDefault(u => !string.Equals(u.Org, parts[0], StringComparison.OrdinalIgnoreCase));
                var q = new ManualRfq
                {
                    Id = NextId("MRFQ"), DealerOrg = parts[0], Customer = customer == null ? "customer" : customer.Name,
                    CustomerOrg = customer == null ? "CUSTOMER" : customer.Org, Pair = p.Name, DealtCcy = p.Base, Side = side,
                    Tenor = tenor, ValueDate = valueDate.Value, Amount = amount
                };
                manualRfqs[q.Id] = q;
                PushManualRfq(q);
                return q.Id;
            }
        }

        IEnumerable<Session> DealerSessions(string org)
        {
            return sessions.Values.Where(s => !s.Closed && s.Views.Contains("/manualrfq") && string.Equals(s.User.Org, org, StringComparison.OrdinalIgnoreCase));
        }

        void PushManualRfq(ManualRfq q)
        {
            foreach (var s in DealerSessions(q.DealerOrg))
                s.Primary.Add(new Push { Type = "MRFQ", Payload = ManualRfqJson(q).ToString(Newtonsoft.Json.Formatting.None) });
        }

        // The request as the client reads it (ManualRFQRequest): the owner's price while it stands,
        // else the market's best bid (Buy) and offer (Sell).
        JObject ManualRfqJson(ManualRfq q)
        {
            var p = Market.Find(q.Pair);
            var now = DateTime.UtcNow;
            if (q.Expires == null)
            {
                q.Expires = now.AddSeconds(q.ExpirySeconds);
                if (manualRfqTimer == null) manualRfqTimer = new Timer(_ => ExpireManualRfqs(), null, 250, 250);
            }
            bool spot = q.Tenor == "SPOT";
            var o = new JObject
            {
                ["id"] = q.Id, ["ttype"] = spot ? "FXSpot" : "FXOutright", ["mState"] = q.State, ["mChannel"] = "DNET/RFQ", ["channelDisplay"] = "RFQ",
                ["cptyOrgSN"] = q.CustomerOrg, ["cptyOrgLN"] = q.CustomerOrg, ["cptyLN"] = q.CustomerOrg + "-LE", ["user"] = q.Customer,
                ["owner"] = q.Owner ?? "", ["ccyPair"] = q.Pair, ["dCcy"] = q.DealtCcy, ["side"] = q.Side, ["dAmt"] = q.Amount,
                ["spotDate"] = Market.SpotDate().ToString("MM/dd/yyyy", Inv), ["valueTenor"] = q.Tenor, ["valueDate"] = q.ValueDate.ToString("MM/dd/yyyy", Inv),
                ["midRateNear"] = p.Mid, ["expiry"] = Math.Max(0, (long)(q.Expires.Value - now).TotalMilliseconds), ["isMTF"] = "false"
            };
            if (q.Quote != null)
            {
                foreach (var f in q.Quote.Properties()) if (o[f.Name] == null) o[f.Name] = f.Value;
                return o;
            }
            decimal bid = p.Side(true, null)[0].Rate, offer = p.Side(false, null)[0].Rate;
            o["spotRate.Buy"] = o["marketRate.Buy"] = bid;
            o["spotRate.Sell"] = o["marketRate.Sell"] = offer;
            if (!spot) o["otrPts.Buy"] = o["otrPts.Sell"] = ForwardPips(p, q.ValueDate);
            return o;
        }

        void ExpireManualRfqs()
        {
            if (!running) { manualRfqTimer.Dispose(); return; }
            lock (sync)
            {
                foreach (var q in manualRfqs.Values.Where(x => x.IsOpen && x.Expires <= DateTime.UtcNow))
                {
                    q.State = "EXPIRED";
                    q.Owner = null;
                    PushManualRfq(q);
                }
            }
        }

        ManualRfq FindManualRfq(Request r, string id)
        {
            ManualRfq q;
            return id != null && manualRfqs.TryGetValue(id, out q) && string.Equals(q.DealerOrg, r.Session.User.Org, StringComparison.OrdinalIgnoreCase) ? q : null;
        }

        // GET /manualrfq/messages: the org's open requests; data is the JSON array as a string.
        Reply ManualRfqMessages(Request r)
        {
            if (!Dealer(r.Session.User)) return Reply.Of(Error("NOT_PERMITTED", "permission ManualRFQ missing"));
            var open = manualRfqs.Values.Where(q => q.IsOpen && string.Equals(q.DealerOrg, r.Session.User.Org, StringComparison.OrdinalIgnoreCase));
            return Reply.Of(new JObject { ["status"] = "OK", ["data"] = new JArray(open.Select(ManualRfqJson)).ToString(Newtonsoft.Json.Formatting.None) });
        }

        // /manualrfq/messages/<id> and /manualrfq/doworkflow/<ACTION>/<id>
        Reply ManualRfqCall(Request r, string path)
        {
            if (!Dealer(r.Session.User)) return Reply.Of(Error("NOT_PERMITTED", "permission ManualRFQ missing"));
            var parts = path.Split('/');
            if (parts.Length == 4 && parts[2] == "messages")
            {
                var found = FindManualRfq(r, parts[3]);
                return Reply.Of(found == null ? Error("REQUEST_NOT_FOUND")
                    : new JObject { ["status"] = "OK", ["data"] = ManualRfqJson(found).ToString(Newtonsoft.Json.Formatting.None) });
            }
            if (parts.Length != 5 || parts[2] != "doworkflow") return NotFound("/fxi/fxiapi" + path);
            var q = FindManualRfq(r, parts[4]);
            if (q == null) return Reply.Of(Error("REQUEST_NOT_FOUND"));
            if (!q.IsOpen) return Reply.Of(Error("REQUEST_CLOSED", "the request is " + q.State));
            string user = r.Session.User.Name;
            if (q.Owner != null && q.Owner != user) return Reply.Of(Error("REQUEST_LOCKED", "being priced by " + q.Owner));
            switch (parts[3])
            {
                case "OPEN":
                    if (q.State == "NEW") q.State = "PENDING";
                    q.Owner = user;
                    break;
                case "CLOSE":
                    if (q.State == "PENDING") q.State = "NEW";
                    q.Owner = null;
                    break;
                case "QUOTE":
                    if (q.Owner == null) return Reply.Of(Error("REQUEST_NOT_OPEN", "OPEN the request before quoting"));
                    var b = r.Json();
                    string error = b == null ? "INVALID_REQUEST" : QuoteError(q, b);
                    if (error != null) return Reply.Of(Error(error));
                    q.Quote = b;
                    q.State = "QUOTED";
                    break;
                case "WITHDRAW":
                    if (q.State != "QUOTED") return Reply.Of(Error("NOT_QUOTED"));
                    q.Quote = null;
                    q.State = "PENDING";
                    q.Owner = user;
                    break;
                case "OFF":
                    q.State = "OFF";
                    q.Owner = null;
                    break;
                default:
                    return Reply.Of(Error("UNKNOWN_ACTION", parts[3]));
            }
            PushManualRfq(q);
            return Reply.Of(Ok());
        }

        // A price needs a positive spot rate for each side asked for; a two-way price's bid may
        // not be above its offer.
        static string QuoteError(ManualRfq q, JObject b)
        {
            decimal bid = Num(b["spotRate.Buy"]), offer = Num(b["spotRate.Sell"]);
            if ((q.Side != "Sell" && bid <= 0) || (q.Side != "Buy" && offer <= 0)) return "INVALID_PRICE";
            if (q.Side == "2-way" && bid > offer) return "INVALID_PRICE";
            return null;
        }
    }
}
