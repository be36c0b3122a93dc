namespace PrineLia.UI
{
    using System;

    /// <summary>
    /// One point of the tick chart of a currency pair: the bid/offer rates, or a bid/offer trade
    /// tick, at a time.
    /// A side that has no value is null and is not plotted. XValue is the point's position on
    /// the chart, given when the data source is trimmed.
    /// </summary>
    public class ChartData
    {
        public string CcyPair { get; set; }

        public double? BidRate { get; set; }

        public double? OfferRate { get; set; }

        public double? BidTradeTick { get; set; }

        public double? OfferTradeTick { get; set; }

        public DateTime TimeStamp { get; set; }

        public int? XValue { get; set; }
    }
}
