using System;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Trade history query: today's trades (trade/q) or, with UseTradeDetailsQuery, the detailed
    /// query from FromTimestamp (UTC ms; 0 = unused) or from FromDate to ToDate (MinValue = unused).
    /// </summary>
    public class TradeHistoryRequest
    {
        public bool UseTradeDetailsQuery { get; set; }
        public long FromTimestamp { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
    }
}
