// Stand-in trading server (not part of the product): the market maker's customer-spread update,
// POST /fxi/admin/marketmaker/coreprice/streamprice/update with
// {"org","cp","std":[{"sn":stream,"ts":[{"tid","bsp","osp","st"}]}]}. An accepted update replaces
// the stream spreads the server holds for that org and pair (read back by CustomerSpreads); a body
// without a pair, or with a tier lacking its index or a spread, is refused.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace TradingServer
{
    public partial class Server
    {
        // stream spreads by "org|pair"
        readonly Dictionary<string, JArray> customerSpreads = new Dictionary<string, JArray>();

        public JArray CustomerSpreads(string org, string ccyPair)
        {
            lock (sync)
            {
                JArray streams;
                return customerSpreads.TryGetValue(org + "|" + ccyPair, out streams) ? (JArray)streams.DeepClone() : null;
            }
        }

        Reply MarketMakerAdmin(Request r, string p)
        {
            if (r.Session == null)
                return Reply.Of(Error("SESSION_NOT_FOUND", "no session for this request; log in first"));
            if (p != "/coreprice/streamprice/update")
                return NotFound("/fxi/admin/marketmaker" + p);

            JObject b = r.Json();
            JArray streams = b == null ? null : b["std"] as JArray;
            string pair = b == null ? null : (string)b["cp"];
            if (string.IsNullOrEmpty(pair) || streams == null)
                return Reply.Of(Error("INVALID_REQUEST", "cp and std are required"));
            foreach (JToken stream in streams)
            {
                JArray tiers = stream["ts"] as JArray;
                if (string.IsNullOrEmpty((string)stream["sn"]) || tiers == null)
                    return Reply.Of(Error("INVALID_REQUEST", "each stream needs sn and ts"));
                foreach (JToken tier in tiers)
                {
                    if (tier["tid"] == null || tier["bsp"] == null || tier["osp"] == null)
                        return Reply.Of(Error("INVALID_REQUEST", "each tier needs tid, bsp and osp"));
                }
            }
            customerSpreads[r.Session.User.Org + "|" + pair] = streams;
            return Reply.Of(Ok());
        }
    }
}
