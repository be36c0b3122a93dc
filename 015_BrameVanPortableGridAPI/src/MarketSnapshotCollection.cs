/*
 * Splits a snapshot response into bid and offer lists of MarketSnapshot objects. BaseResponse
 * parses the text, and each of the two JSON arrays is turned into snapshots. Only entries with
 * both a timestamp and a provider are kept. For RFSSwap trade types the sides are swapped, so bid
 * snapshots land in OfferPrices and offer snapshots in BidPrices. ApplyFormatting then formats
 * every kept snapshot.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    public class MarketSnapshotCollection
    {
        private bool isSuccessful;

        private List<MarketSnapshot> bidPrices;

        private List<MarketSnapshot> offerPrices;

        /// <summary>
        /// Leaves both lists null and IsSuccessful false.
        /// </summary>
        public MarketSnapshotCollection()
        {
        }

        public MarketSnapshotCollection(String MarketSnapshotText, MarketSnapshotQueryTradeTypes TradeType)
        {
            // The lists are created before parsing, so they exist and may be empty even when
            // parsing fails.
            this.bidPrices = new List<MarketSnapshot>();
            this.offerPrices = new List<MarketSnapshot>();

            // Any exception is logged, and snapshots already added stay. For example, a missing or
            // non-array bid element stops parsing before the offer array is read, leaving both
            // lists empty.
            try
            {
                BaseResponse responseBase = new BaseResponse(MarketSnapshotText);

                this.isSuccessful = responseBase.IsSuccessful;

                JArray BidPricesArray = responseBase.ResponseDictionary["bidSnapshotPrices"] as JArray;
                this.ExtractMarketPrices(BidPricesArray, (TradeType == MarketSnapshotQueryTradeTypes.RFSSwap) ?
                                         offerPrices : bidPrices);

                JArray OfferPricesArray = responseBase.ResponseDictionary["offerSnapshotPrices"] as JArray;
                this.ExtractMarketPrices(OfferPricesArray, (TradeType == MarketSnapshotQueryTradeTypes.RFSSwap) ?
                                         bidPrices : offerPrices);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at MarketSnapshotCollection.MarketSnapshotCollection", ex);
            }
        }

        public void ApplyFormatting()
        {
            foreach (var snap in this.bidPrices)
            {
                snap.ApplyFormatting();
            }

            foreach (var snap in this.offerPrices)
            {
                snap.ApplyFormatting();
            }
        }

        private void ExtractMarketPrices(JArray PricesArray, List<MarketSnapshot> PricesList)
        {
            for (int i = 0; i < PricesArray.Count; i++)
            {
                // A non-object entry becomes null here, and MarketSnapshot's constructor then
                // throws, ending the whole parse.
                JObject PriceObject = PricesArray[i] as JObject;

                MarketSnapshot marketSnapshotObj = new MarketSnapshot(PriceObject);

                // Entries missing a timestamp or a provider are dropped rather than stored
                // half-filled.
                if (!String.IsNullOrEmpty(marketSnapshotObj.TimeStamp) && !String.IsNullOrEmpty(marketSnapshotObj.ProviderName))
                {
                    PricesList.Add(marketSnapshotObj);
                }
            }
        }

        public bool IsSuccessful
        {
            get { return isSuccessful; }
        }

        public List<MarketSnapshot> BidPrices
        {
            get { return bidPrices; }
        }

        public List<MarketSnapshot> OfferPrices
        {
            get { return offerPrices; }
        }
    }
}
