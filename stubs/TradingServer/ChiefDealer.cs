// Stand-in trading server (not part of the product): chief-dealer notifications. A session of a
// user with mpView (the organisation's orders and trades) or dbView (its trades) subscribes with
// /chiefdealer/notifications/subscribe; from then on each change of an order of another user of
// its org (placed, amended, suspended, resumed, filled, cancelled, expired; mpView only) and each
// trade booked for another user of its org is pushed to it as an NH message,
// {"data": compact message}, in the form CompactMessageProcessor expands with the client's
// CD_Msg_Template.xml: {"bitSetMap":{"base":[..]},"dataMap":{"base":".."}}, bit n (7 bits to an
// integer) set for each template field n sent, the values of the fields set joined by U+0001.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TradingServer
{
    public partial class Server
    {
        // The fields of CD_Msg_Template.xml by bit index.
        static readonly string[] CompactFields =
        {
            "externalRequestId", "orderId", "tradeId", "instrument", "dealtCurrency", "omsOrder", "isMaker", "orderType", "price",
            "TriggerRate", "MarketRange", "DisplayLimit", "side", "dealtAmount", "timeInForce", "expiryTime", "customerOrg",
            "customerAccount", "customerId", "fillPrice", "cumQty", "leavesQty", "pendingAmount", "msgType", "ordStatus",
            "executionState", "tradeDate", "valueDate", "fixingDate", "sendingTime", "lastModified", "TWAPSTABS", "TWAPETABS",
            "CancelledBy", "OrigOrderRate", "OrigOrderAmount", "EventSeqId", "cParams", "orderMetaData", "TWAPSTN", "orderNotes",
            "tradeChannel", "tradeType", "tenor", "settledAmount", "spotRate", "forwardPoints", "swapPoints", "cptyOrg", "cptyTradeId",
            "cptyAccount", "maskedLP", "UTI", "MR", "MSR", "MFP", "requestId", "farTenor", "farValueDate", "farRate", "farForwardPoints",
            "farDealtAmount", "farSettledAmount", "farBaseAmount", "farTermAmount", "FMR", "FMFP", "rateid", "status"
        };
        const string ChiefDealerView = "/chiefdealer/notifications";

        // The client's permission names: mpView shows the org's orders and trades, dbView its trades.
        static bool ChiefDealer(User u, bool orders)
        {
            return u.Has("mpView") || (!orders && u.Has("dbView"));
        }

        Reply ChiefDealerSubscribe(Request r)
        {
            if (!ChiefDealer(r.Session.User, false)) return Reply.Of(Error("NOT_PERMITTED", "permission mpView or dbView missing"));
            r.Session.Views.Add(ChiefDealerView);
            return Reply.Of(Ok());
        }

        void PushChiefDealer(string org, string user, bool order, Dictionary<string, string> fields)
        {
            string payload = null;
            foreach (var s in sessions.Values.Where(x => !x.Closed && x.Views.Contains(ChiefDealerView) && ChiefDealer(x.User, order)
                && string.Equals(x.User.Org, org, StringComparison.OrdinalIgnoreCase) && !string.Equals(x.User.Name, user, StringComparison.OrdinalIgnoreCase)))
                s.Primary.Add(new Push { Type = "NH", Payload = payload = payload ?? new JObject { ["data"] = Compact(fields) }.ToString(Formatting.None) });
        }

        static string Compact(Dictionary<string, string> fields)
        {
            var bits = new int[(CompactFields.Length + 6) / 7];
            var values = new List<string>();
            for (int i = 0; i < CompactFields.Length; i++)
            {
                string v;
                if (!fields.TryGetValue(CompactFields[i], out v) || v == null) continue;
                bits[i / 7] |= 1 << (i % 7);
                values.Add(v);
            }
            // dataMap last: the parser trims the closing brackets of the text and puts back two braces.
            return new JObject { ["bitSetMap"] = new JObject { ["base"] = new JArray(bits) }, ["dataMap"] = new JObject { ["base"] = string.Join("\u0001", values) } }
                .ToString(Formatting.None);
        }

        static string Gmt(DateTime utc) { return utc.ToString("yyyy-MM-dd HH:mm:ss:fff", Inv) + " GMT"; }

        static string D(decimal d) { return d.ToString(Inv); }

        // An order as OrderBase reads the compact message: side BID for a buy, the state as msgType.
        void PushChiefDealerOrder(Order o)
        {
            var f = new Dictionary<string, string>
            {
                ["externalRequestId"] = o.ClientOrderId, ["orderId"] = o.OrderId, ["tradeId"] = o.TransactionId, ["instrument"] = o.Instrument,
                ["dealtCurrency"] = o.DealtCcy, ["isMaker"] = "false", ["orderType"] = o.Type, ["price"] = D(o.Limit), ["TriggerRate"] = D(o.Stop),
                ["MarketRange"] = D(o.Range), ["DisplayLimit"] = D(o.MaxShow), ["side"] = o.Side == "BUY" ? "BID" : "OFFER",
                ["dealtAmount"] = D(o.Amount), ["timeInForce"] = o.Tif, ["expiryTime"] = D(o.ExpiryTime), ["customerOrg"] = o.Org,
                ["customerAccount"] = o.Account, ["customerId"] = o.UserId, ["fillPrice"] = o.Filled > 0 ? D(o.FillRate) : "",
                ["cumQty"] = D(o.Filled), ["leavesQty"] = D(o.Amount - o.Filled), ["pendingAmount"] = "0",
                ["msgType"] = o.State == "Accepted" ? "ORDER_SUBMITTED" : "ORDER_" + o.State.ToUpperInvariant(), ["ordStatus"] = o.State,
                ["executionState"] = o.ExecState, ["tradeDate"] = o.Submitted.ToString("yyyy-MM-dd", Inv),
                ["valueDate"] = Market.SpotDate().ToString("MM/dd/yyyy", Inv), ["sendingTime"] = Gmt(o.Submitted), ["lastModified"] = Gmt(o.Modified),
                ["EventSeqId"] = o.Seq.ToString(Inv), ["tradeChannel"] = o.TradeChannel, ["orderMetaData"] = o.MetaData,
                ["TWAPETABS"] = EndAt(o, "yyyyMMdd-HH:mm:ss")
            };
            if (o.CancelledBy != "") f["CancelledBy"] = o.CancelledBy;
            if (o.OrigRate.HasValue) f["OrigOrderRate"] = D(o.OrigRate.Value);
            if (o.OrigAmount.HasValue) f["OrigOrderAmount"] = D(o.OrigAmount.Value);
            PushChiefDealer(o.Org, o.UserId, true, f);
        }

        // A trade as Trade reads the compact message: side BID for a sell, orderType RFQ for an
        // RFS trade.
        void PushChiefDealerTrade(Trade t)
        {
            var p = Market.Find(t.Instrument);
            decimal settled = Math.Round(t.DealtCcy == p.Base ? t.DealtAmount * t.Rate : t.DealtAmount / t.Rate, 2);
            var f = new Dictionary<string, string>
            {
                ["orderId"] = t.OrderId, ["tradeId"] = t.TradeId, ["instrument"] = t.Instrument, ["dealtCurrency"] = t.DealtCcy, ["isMaker"] = "false",
                ["orderType"] = t.RequestId != null ? "RFQ" : null, ["side"] = t.Side == "Buy" ? "OFFER" : "BID", ["dealtAmount"] = D(t.DealtAmount),
                ["customerOrg"] = t.Org, ["customerAccount"] = t.Account, ["customerId"] = t.Trader, ["msgType"] = "TRADE_VERIFIED",
                ["tradeDate"] = t.Time.ToString("yyyy-MM-dd", Inv), ["valueDate"] = t.ValueDate.ToString("yyyy-MM-dd", Inv), ["sendingTime"] = Gmt(t.Time),
                ["tradeType"] = t.TradeType == "Swap" ? "FXSpotFwd" : "FX" + t.TradeType, ["tenor"] = t.Tenor, ["settledAmount"] = D(settled),
                ["spotRate"] = D(t.SpotRate), ["price"] = D(t.Rate), ["forwardPoints"] = D(t.ForwardPoints), ["cptyOrg"] = t.Provider,
                ["cptyTradeId"] = "C" + t.TradeId, ["cptyAccount"] = t.Provider + "-LE", ["requestId"] = t.RequestId
            };
            PushChiefDealer(t.Org, t.Trader, false, f);
        }
    }
}
