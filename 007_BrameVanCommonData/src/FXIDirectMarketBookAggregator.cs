/*
 * Direct-feed variant of the ESP aggregation. Every quote book goes through the inherited Update
 * with an empty order book, so only provider quotes are shown. Colouring is simplified: the first
 * entry is group 1, entries matching the best rate found after it are group 2, and all others are
 * group 0, with no total volumes computed.
 */
using System;
using System.Collections.Generic;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;

namespace BrameVan.Common.Data
{
    class FXIDirectMarketBookAggregator : ESPRateAggregator
    {
        internal override void Aggregate(Dictionary<string, ESPQuoteBook> ESPQuoteBookCollection, Dictionary<string, ESPOrderBook> ESPOrderBookCollection)
        {
            if (ESPQuoteBookCollection == null) return;
            List<String> ccyList = new List<String>();

            foreach (string reqId in ESPQuoteBookCollection.Keys)
            {
                ESPQuoteBook provBook = ESPQuoteBookCollection[reqId];
                // Always empty, whatever the subscription's view type, so no user orders are ever
                // merged.
                ESPOrderBook userBook = new ESPOrderBook();
                MarketBookSubscriptionRequest sbReq = SubscriptionDetails.GetSubscriptionRequest(reqId);
                try
                {
                    Update(provBook, userBook, sbReq);
                    if (!ccyList.Contains(sbReq.CcyPair))
                        ccyList.Add(sbReq.CcyPair);
                }
                catch (Exception exp)
                {
                    MessageLogger.Instance.LogMessage("Exception at FXIDirectMarketBookAggregator.Aggregate. " + exp.Message + "\r\n" + exp.StackTrace);
                }
            }
        }

        /// <summary>
        /// The first pass marks every non-zero entry to show its big figure and finds the best rate
        /// after index 0, meaning the highest bid or lowest offer. For bids 1.10, 1.09 and 1.11,
        /// that best rate is 1.11, so index 2 becomes group 2 and index 1 group 0.
        /// </summary>
        protected override void UpdateTotalVoulmeAndBackColor(List<DataSrcRate> SortedQuotes, FXRateBasis FXRateBasisObj)
        {
            int grpRed = 1;
            int grpBlue = 2;
            int grpBlack = 0;

            decimal prevRate = -1.0M;

            for (int i = 0; i < SortedQuotes.Count; i++)
            {
                DataSrcRate sortedQuote = SortedQuotes[i];

                if (sortedQuote == null || sortedQuote.FXQuoteObj.Rate == 0)
                {
                    continue;
                }
                sortedQuote.ShowBigFigure = true;

                // Index 0 is coloured directly and left out of the best-rate search.
                if (i == 0)
                    sortedQuote.PriceGroup = grpRed;
                else if (prevRate == -1.0M)
                    prevRate = sortedQuote.FXQuoteObj.Rate;
                else if(sortedQuote.FXQuoteObj.IsBid && sortedQuote.FXQuoteObj.Rate > prevRate)
                        prevRate = sortedQuote.FXQuoteObj.Rate;
                else if(!sortedQuote.FXQuoteObj.IsBid && sortedQuote.FXQuoteObj.Rate < prevRate)
                        prevRate = sortedQuote.FXQuoteObj.Rate;
            }

            // This pass skips the zero-rate check of the first pass.
            for (int i = 1; i < SortedQuotes.Count; i++)
            {
                // Index 0 keeps the group set in the first pass.
                DataSrcRate sortedQuote = SortedQuotes[i];
                if (sortedQuote == null)
                    continue;

                if (sortedQuote.FXQuoteObj.Rate == prevRate)
                    sortedQuote.PriceGroup = grpBlue;
                else
                    sortedQuote.PriceGroup = grpBlack;
            }
        }
    }
}
