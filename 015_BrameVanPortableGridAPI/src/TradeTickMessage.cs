using System;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// One market trade of a currency pair: [price, isBuy, timestamp] in a trade tick push.
    /// </summary>
    public class TradeTickMessage
    {
        public string CcyPair { get; set; }
        public decimal Price { get; set; }
        public bool BuyTrade { get; set; }
        /// <summary>Trade time, UTC milliseconds since 1970.</summary>
        public long TimeStamp { get; set; }

        /// <summary>Local time of the trade.</summary>
        public DateTime TimeTraded
        {
            get { return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(TimeStamp).ToLocalTime(); }
        }
    }
}
