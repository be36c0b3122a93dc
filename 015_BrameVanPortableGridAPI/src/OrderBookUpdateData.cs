using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// One order book view update (OBV push), kept as the JSON object the server sent.
    /// </summary>
    public class OrderBookUpdateData
    {
        public OrderBookUpdateData(JObject Data)
        {
            this.Data = Data;
        }

        public JObject Data { get; private set; }
    }
}
