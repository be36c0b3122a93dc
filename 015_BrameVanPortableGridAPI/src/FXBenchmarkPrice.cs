using System;
using Newtonsoft.Json.Linq;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Benchmark (mid) rate of one currency pair. In an FXB/GMR push each pair is an array
    /// [requestId, ccyPair, mid, bid, offer, priceSource]; bid, offer and price source may be
    /// left out (price source defaults to FXB).
    /// </summary>
    public class FXBenchmarkPrice
    {
        public FXBenchmarkPrice()
        {
        }

        public FXBenchmarkPrice(string RequestId, string CcyPair, decimal Mid, decimal Bid, decimal Offer, FXBenchmarkPriceSources PriceSource)
        {
            this.RequestId = RequestId;
            this.CcyPair = CcyPair;
            this.Mid = Mid;
            this.Bid = Bid;
            this.Offer = Offer;
            this.PriceSource = PriceSource;
        }

        /// <summary>
        /// Reads one pair entry of a benchmark push; TimestampText is the message's timestamp.
        /// </summary>
        public FXBenchmarkPrice(string TimestampText, JArray PriceData)
        {
            this.RequestId = (string)PriceData[0];
            this.CcyPair = (string)PriceData[1];
            this.Mid = ReadRate(PriceData, 2);
            this.Bid = ReadRate(PriceData, 3);
            this.Offer = ReadRate(PriceData, 4);
            this.PriceSource = FXBenchmarkPriceSources.FXB;
            if (PriceData.Count > 5 && PriceData[5].Type != JTokenType.Null)
            {
                this.PriceSource = (FXBenchmarkPriceSources)Enum.Parse(typeof(FXBenchmarkPriceSources), PriceData[5].ToString(), true);
            }
        }

        private static decimal ReadRate(JArray PriceData, int Index)
        {
            if (PriceData.Count <= Index || PriceData[Index].Type == JTokenType.Null)
                return 0;
            return Converter.ConvertToDecimal(((JValue)PriceData[Index]).ToString(Converter.GetDefaultCultureInfo()));
        }

        public string RequestId { get; private set; }
        public string CcyPair { get; private set; }
        public decimal Mid { get; private set; }
        public decimal Bid { get; private set; }
        public decimal Offer { get; private set; }
        public FXBenchmarkPriceSources PriceSource { get; private set; }
        /// <summary>Mid cut to the pair's spot precision (set by the data store).</summary>
        public decimal RoundedMid { get; set; }
    }
}
