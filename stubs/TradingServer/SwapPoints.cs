// Stand-in trading server (not part of the product): the swap-points board. A subscription for a
// pair's tenors is answered, then the pair's swap points per tenor are pushed (MDSF), computed as
// the RFS swap quotes compute their forward points.
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace TradingServer
{
    public partial class Server
    {
        // {"reqID", "instrument", "tenor": "ON,TN,1M,..."}, answered [{"status", "reqID"}] (the
        // client strips the brackets), then one MDSF push "[reqID,ts,pair[tenor,bid,offer]...]" as
        // SwapPointsUpdateProcessor and SwapPointsUpdateData read it: each tenor's far-leg forward
        // points less its near leg's, as a rate difference (DisplaySwapPointsData scales it to pips).
        Reply SubscribeSwapPoints(Request r)
        {
            var b = r.Json();
            if (b == null) return Reply.Of(new JArray(Error("INVALID_REQUEST")));
            string id = (string)b["reqID"];
            var p = Market.Find((string)b["instrument"]);
            if (string.IsNullOrEmpty(id)) return Reply.Of(new JArray(Error("INVALID_REQUEST_ID")));
            if (p == null) return Reply.Of(new JArray(Error("CCY_PAIR_NOT_SUPPORTED")));
            var sb = new StringBuilder("[").Append(id).Append(',').Append(UnixMs(DateTime.UtcNow)).Append(',').Append(p.Name);
            foreach (string tenor in ((string)b["tenor"] ?? "").Split(',').Select(x => x.Trim()).Where(x => x.Length > 0))
            {
                var legs = SwapLegs(tenor);
                if (legs == null) return Reply.Of(new JArray(Error("INVALID_TENOR", tenor)));
                string points = ((ForwardPips(p, legs.Item2) - ForwardPips(p, legs.Item1)) * p.Pip).ToString(Inv);
                sb.Append('[').Append(tenor).Append(',').Append(points).Append(',').Append(points).Append(']');
            }
            r.Session.Primary.Add(new Push { Type = "MDSF", Payload = sb.Append(']').ToString() });
            var ok = Ok();
            ok["reqID"] = id;
            return Reply.Of(new JArray(ok));
        }

        // A tenor's near and far value dates: the shortcuts as the client's board maps them
        // (RFSUtils.GetNearAndFarTenorForTenorShortCut: ON is TOD to TOM, TN TOM to SPOT, SN SPOT
        // to 1D), any other tenor from SPOT; null when not understood.
        static Tuple<DateTime, DateTime> SwapLegs(string tenor)
        {
            string[] legs;
            switch (tenor.ToUpperInvariant().Replace("/", ""))
            {
                case "ON": legs = new[] { "TOD", "TOM" }; break;
                case "TN": legs = new[] { "TOM", "SPOT" }; break;
                case "SN": legs = new[] { "SPOT", "1D" }; break;
                default: legs = new[] { "SPOT", tenor }; break;
            }
            DateTime? near = Market.ValueDate(legs[0]), far = Market.ValueDate(legs[1]);
            return near == null || far == null ? null : Tuple.Create(near.Value, far.Value);
        }
    }
}
