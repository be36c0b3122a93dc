/*
 * Turns RFS quote books into rows of the per-request MarketDataBook. Aggregate walks the books by
 * request id and calls Update for each request it can resolve. Update can reorder quotes by
 * provider priority, padding placeholders for providers that sent nothing, and applies customer
 * spreads. It then wraps each quote as an RFSDataSrcRate, sizes the book to the row count, commits
 * rows through the inherited RateAggregator helpers, and fills the top-of-book spread fields.
 * Sales-dealer spreads get their own mid, pips and swap-point display strings.
 */
using System;
using System.Collections.Generic;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Common.RefData;
using BrameVan.Portable.Finance;
using Finance = BrameVan.Portable.Finance;

namespace BrameVan.Common.Data
{
    /// <summary>
    /// RFS variant of RateAggregator. It supplies RFSDataSrcRate rows and the RFS book update
    /// logic.
    /// </summary>
    class RFSRateAggregator : RateAggregator
    {
        /// <summary>
        /// Orders quotes by ProviderSortIndex when a request asks for provider-priority sorting.
        /// </summary>
        RFSQuoteProviderComparer rfsQuoteProviderComparer = new RFSQuoteProviderComparer();

        public RFSRateAggregator()
        {
            // Fills the inherited userOptions field from global app data.
            userOptions = AppData.OptionsObj as Options;
        }
        /// <summary>
        /// Factory override so base-class code creates RFS-specific rate rows.
        /// </summary>
        protected override DataSrcRate GetNewDataSrcRate()
        {
            return new RFSDataSrcRate();
        }

        /// <summary>
        /// A null collection does nothing. Books whose request id RFSRequestDetails cannot resolve
        /// are skipped. An exception in one book's Update is logged and does not stop the remaining
        /// books.
        /// </summary>
        internal virtual void Aggregate(Dictionary<string, RFSQuoteBook> RFSQuoteBookCollection)
        {
            if (RFSQuoteBookCollection == null)
                return;

            foreach (string RequestId in RFSQuoteBookCollection.Keys)
            {
                RFSQuoteBook quoteBook = RFSQuoteBookCollection[RequestId];
                RFSRequest request = RFSRequestDetails.GetRFSRequest(RequestId);
                if (request != null)
                {
                    try
                    {
                        Update(quoteBook, request);
                    }
                    catch (Exception ex)
                    {
                        MessageLogger.Instance.LogMessage("Exception at MarketBookAggregator.Aggregate. " + ex.Message + "\r\n" + ex.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// Drops a quote only when it has both a zero rate and no provider name. Provider
        /// placeholders with a zero rate are still added as rows.
        /// </summary>
        private void AddQuote(RFSQuote ProviderQuote, List<DataSrcRate> ProviderQuoteCollection, FXRateBasis FXRateBasisObj)
        {
            DataSrcRate rate = new RFSDataSrcRate(ProviderQuote, FXRateBasisObj);
            if (rate.FXQuoteObj.Rate != 0 || !String.IsNullOrEmpty(rate.FXQuoteObj.Provider))
            {
                ProviderQuoteCollection.Add(rate);
            }
        }

        /// <summary>
        /// Builds a new book from the original and appends the sorted bid and offer lists. Sorting
        /// also changes the original quote lists, because placeholders are added to them and they
        /// are sorted in place.
        /// </summary>
        private RFSQuoteBook SortRFSQuoteBookByProviderPriority(RFSQuoteBook QuoteBook, RFSRequest SubscriptionRequest)
        {
            RFSQuoteBook quoteBook = new RFSQuoteBook(QuoteBook);

            List<RFSQuote> sortedBidList = SortedQuotesByProviderPriority(QuoteBook.BidQuotes, SubscriptionRequest);
            List<RFSQuote> sortedAskList = SortedQuotesByProviderPriority(QuoteBook.OfferQuotes, SubscriptionRequest);

            quoteBook.BidQuotes.AddRange(sortedBidList);
            quoteBook.OfferQuotes.AddRange(sortedAskList);
            return quoteBook;

        }

        /// <summary>
        /// Returns the whole list sorted by priority index.
        /// </summary>
        private List<RFSQuote> SortedQuotesByProviderPriority(List<RFSQuote> RFSQuotes, RFSRequest SubscriptionRequest)
        {
            // The returned list is a new list, but it holds the same quote objects as the input
            // list, which has itself been padded and sorted.
            List<RFSQuote> sortedQuotes = new List<RFSQuote>();
            if (RFSQuotes != null && RFSQuotes.Count > 0)
            {
                // Records which configured providers actually quoted; the value 1 is only a
                // marker.
                Dictionary<string, int> TradableProvidersDic = new Dictionary<string, int>();
                foreach (RFSQuote Quote in RFSQuotes)
                {
                    // Quotes from providers missing from the priority dictionary keep whatever
                    // ProviderSortIndex they already had.
                    if (SubscriptionRequest.ProviderSortDictionary.ContainsKey(Quote.Provider))
                    {
                        Quote.ProviderSortIndex = SubscriptionRequest.ProviderSortDictionary[Quote.Provider];
                        TradableProvidersDic[Quote.Provider] = 1;                        
                    }
                }

                // Every configured provider that sent no quote gets a placeholder. E.g. priorities
                // {A:0, B:1, C:2} with quotes from B and A add a C placeholder, and the sort gives
                // A, B, C.
                foreach (string provider in SubscriptionRequest.ProviderSortDictionary.Keys)
                {
                    if (!TradableProvidersDic.ContainsKey(provider))
                    {
                        //Provider NOT Found..add empty place Holder
                        RFSQuote tempRFSQuote = new RFSQuote();
                        // Setting the provider name is what makes AddQuote keep this zero-rate
                        // placeholder as a visible row.
                        tempRFSQuote.Provider = provider;
                        tempRFSQuote.ProviderSortIndex = SubscriptionRequest.ProviderSortDictionary[provider];
                        tempRFSQuote.CcyPair = SubscriptionRequest.RFSPriceRequestObj.CcyPair;
                        tempRFSQuote.TradeType = TradeTypes.SPT;
                        RFSQuotes.Add(tempRFSQuote);
                    }
                }
            }

            RFSQuotes.Sort(rfsQuoteProviderComparer);
            sortedQuotes.AddRange(RFSQuotes);
            return sortedQuotes;
        }

        /// <summary>
        /// Does nothing unless customer spreads are enabled and a spread config exists. Every bid
        /// and offer quote, and its far leg if present, gets the flip flag and a spread update.
        /// Near legs use ValueDate and far legs use FarValueDate.
        /// </summary>
        protected void UpdateCustomerSpreads(RFSQuoteBook QuoteBook, RFSRequest SubscriptionRequest)
        {
            RFSPriceRequest rfsPriceRequest = SubscriptionRequest.RFSPriceRequestObj;
            if (!rfsPriceRequest.IsCustomerSpreadsEnabled)
                return;
            if (SubscriptionRequest.CustomerSpreadConfigObj == null)
                return;

            bool IsBidOfferRateFlipped = false;
            // Only swaps can flip. E.g. a near dealt amount of 1,000,000 against a far amount of
            // 2,000,000 marks every quote as flipped.
            if(rfsPriceRequest.PriceType == TradeTypes.SWP || rfsPriceRequest.PriceType == TradeTypes.FXS)
            {
                if (rfsPriceRequest.DealtAmount < rfsPriceRequest.FarDealtAmount)
                    IsBidOfferRateFlipped = true;
            } 

            for (int i = 0; i < QuoteBook.BidQuotes.Count; i++)
            {
                RFSQuote rfsQuote = QuoteBook.BidQuotes[i];                
                rfsQuote.IsBidOfferRateFlipped = IsBidOfferRateFlipped;
                SubscriptionRequest.CustomerSpreadConfigObj.UpdateSpread(rfsQuote, QuoteBook.ValueDate);
                if (rfsQuote.FarLegQuote != null)
                {
                    RFSQuote FarLegQuote = rfsQuote.FarLegQuote as RFSQuote;
                    FarLegQuote.IsBidOfferRateFlipped = IsBidOfferRateFlipped;
                    SubscriptionRequest.CustomerSpreadConfigObj.UpdateSpread(FarLegQuote, QuoteBook.FarValueDate);
                }
            }

            for (int i = 0; i < QuoteBook.OfferQuotes.Count; i++)
            {
                RFSQuote rfsQuote = QuoteBook.OfferQuotes[i];
                rfsQuote.IsBidOfferRateFlipped = IsBidOfferRateFlipped;
                SubscriptionRequest.CustomerSpreadConfigObj.UpdateSpread(rfsQuote, QuoteBook.ValueDate);

                if (rfsQuote.FarLegQuote != null)
                {
                    RFSQuote FarLegQuote = rfsQuote.FarLegQuote as RFSQuote;
                    FarLegQuote.IsBidOfferRateFlipped = IsBidOfferRateFlipped;
                    SubscriptionRequest.CustomerSpreadConfigObj.UpdateSpread(FarLegQuote, QuoteBook.FarValueDate);
                }
            }
        }

        /// <summary>
        /// Step order matters. Priority sorting and customer spreads change the quotes before they
        /// are wrapped as rows. Rows are committed before the top-of-book spreads are read.
        /// Leftover rows are cleared last.
        /// </summary>
        protected void Update(RFSQuoteBook QuoteBook, RFSRequest SubscriptionRequest)
        {

            // No reference data means no quote convention can be looked up, so the update is
            // skipped.
            if (AppData.FXIRefDataObj == null)
                return;
            if (SubscriptionRequest.SortBookByProviderPriority)
                QuoteBook = SortRFSQuoteBookByProviderPriority(QuoteBook,SubscriptionRequest);

            FXRateBasis fxRateBasisObj = (AppData.FXIRefDataObj as FXIRefData).GetQuoteConvention(QuoteBook.CcyPair);

            // The target book is found in the RFS data holder by request id and currency pair.
            MarketDataBook MarketBookCollection = DataSrcHolder.GetRFSInstance().GetMarketDataBookByReferenceId(QuoteBook.RequestId, QuoteBook.CcyPair);

            if(SubscriptionRequest == null)
            {
                MessageLogger.Instance.LogMessage("SubscriptionRequest is null at MarketBookAggregator.Update.");
                return;
            }

            RFSPriceRequest rfsPriceRequest = SubscriptionRequest.RFSPriceRequestObj;
            if (rfsPriceRequest.IsCustomerSpreadsEnabled)
            {
                UpdateCustomerSpreads(QuoteBook, SubscriptionRequest);   
            }
            
            // Depth comes from the longer side; e.g. 3 bids and 5 offers give 5 rows.
            int maxRows = Math.Max(QuoteBook.BidQuotes.Count, QuoteBook.OfferQuotes.Count);
            ValidateBookDepth(MarketBookCollection, maxRows);

            List<DataSrcRate> DataSrcRateBid = new List<DataSrcRate>();
            List<DataSrcRate> DataSrcRateOffer = new List<DataSrcRate>();
            
            RFSQuote curBid = new RFSQuote();
            RFSQuote curOffer = new RFSQuote();
            for (int i = 0; i < maxRows; i++)
            {
                // Both sides are walked in step; once the shorter side runs out, only the longer
                // side adds rows.
                if (i < QuoteBook.BidQuotes.Count)
                {
                    curBid = QuoteBook.BidQuotes[i];
                    AddQuote(curBid, DataSrcRateBid, fxRateBasisObj);
                }
                if (i < QuoteBook.OfferQuotes.Count)
                {
                    curOffer = QuoteBook.OfferQuotes[i];
                    AddQuote(curOffer, DataSrcRateOffer, fxRateBasisObj);
                }
            }
            // Turbo mode also sets a day-month display date.
            MarketBookCollection.ValueDate = QuoteBook.ValueDate;
            if (SubscriptionRequest.TurboMode)
                MarketBookCollection.DisplayValueDate = FormatterBase.Instance.GetFormattedDate(MarketBookCollection.ValueDate, "dd-MMM");
            MarketBookCollection.FarValueDate = QuoteBook.FarValueDate;
            UpdateTimeStamp(MarketBookCollection, QuoteBook.TimeStamp);

            DataSrcRate curBidDataSrcRate = null;
            DataSrcRate curOfferDataSrcRate = null;

            // AddQuote can drop quotes, so the book is resized to the rows actually built. E.g. 5
            // offers with one dropped, and 3 bids, give 4 rows instead of 5.
            int maxProviderQuoteRows = Math.Max(DataSrcRateBid.Count, DataSrcRateOffer.Count);
            if (maxRows != maxProviderQuoteRows)
            {
                ValidateBookDepth(MarketBookCollection, maxProviderQuoteRows);
                maxRows = maxProviderQuoteRows;
            }
            DataSrcRate BidTOB = null;
            DataSrcRate OfferTOB = null;

            // The row at index 0 of each side becomes that side's top of book for the spread
            // calculations.
            for (int i = 0; i < maxRows; i++)
            {
                if (i < DataSrcRateBid.Count)
                {
                    curBidDataSrcRate = CommitChanges(DataSrcRateBid, MarketBookCollection.BidRates, i);
                    if (BidTOB == null)
                        BidTOB = curBidDataSrcRate;
                }

                if (i < DataSrcRateOffer.Count)
                {
                    curOfferDataSrcRate = CommitChanges(DataSrcRateOffer, MarketBookCollection.OfferRates, i);                    
                    if (OfferTOB == null)
                        OfferTOB = curOfferDataSrcRate;
                }
            }

            // The plain price spread is computed only for SPT and FWD requests. The sales-dealer
            // spread is computed whenever customer spreads are enabled.
            if ((SubscriptionRequest.RFSPriceRequestObj.PriceType == TradeTypes.SPT || SubscriptionRequest.RFSPriceRequestObj.PriceType == TradeTypes.FWD))
            {
                ComputePriceSpread(MarketBookCollection, BidTOB, OfferTOB, fxRateBasisObj);
            }

            if (SubscriptionRequest.RFSPriceRequestObj.IsCustomerSpreadsEnabled)
            {
                ComputeSalesDealerPriceSpread(MarketBookCollection, BidTOB, OfferTOB, fxRateBasisObj);
            }

            MarketBookCollection.Expiry = QuoteBook.Expiry;

            // Each side is handed the number of rows committed in this update and the last row
            // committed.
            ClearPrices(MarketBookCollection.BidRates, DataSrcRateBid.Count, curBidDataSrcRate);
            ClearPrices(MarketBookCollection.OfferRates, DataSrcRateOffer.Count, curOfferDataSrcRate);

        }

        /// <summary>
        /// A null book does nothing. If either top-of-book rate or its SalesDealerRate is missing,
        /// all sales-dealer fields are set to zero or "--". Otherwise the rate spread is offer
        /// minus bid, converted to pips for the pair's convention, and the mid is their average.
        /// E.g. bid 1.2500 and offer 1.2502 give a mid of 1.2501.
        /// </summary>
        protected void ComputeSalesDealerPriceSpread(MarketDataBook MarketBookCollection, DataSrcRate BidTOB, DataSrcRate OfferTOB, FXRateBasis FXRateBasisObj)
        {
            if (MarketBookCollection == null)
                return;
            decimal amt = 0;
            string displayAmt = "0.0";
            // Formatted zero, used wherever a computed value is zero.
            displayAmt = Formatter.FormatNumber(displayAmt);
            if (BidTOB == null || BidTOB.SalesDealerRate == 0 ||
                    OfferTOB == null || OfferTOB.SalesDealerRate == 0)
            {
                MarketBookCollection.SalesDealerRateSpread = amt;
                MarketBookCollection.DisplaySDRateSpread = "--";
                MarketBookCollection.MidRate = 0;
                MarketBookCollection.DisplaySDMidRateBigFigure = "--";
                MarketBookCollection.DisplaySDMidRatePips = "--";

                MarketBookCollection.SalesDealerSwapPointsSpread = 0;
                MarketBookCollection.DisplaySDSwapPointsSpread = "--";
                MarketBookCollection.DisplaySDMidSwapPoints = "--";
                return;
            }
            amt = (OfferTOB.SalesDealerRate - BidTOB.SalesDealerRate);
            amt = (decimal)Finance.Utils.GetSpreadInPips(FXRateBasisObj, (double)amt);
            MarketBookCollection.SalesDealerRateSpread = amt;

            MarketBookCollection.SalesDealerMidRate = (OfferTOB.SalesDealerRate + BidTOB.SalesDealerRate) / 2;
            // The extra digits that forward mids carry beyond spot; e.g. a forward precision of 6
            // and a spot precision of 4 pass 2.
            int pricePrecisionDifference = FXRateBasisObj.GetMidForwardRatePrecision() - FXRateBasisObj.SpotPrecision;
            Finance.RateComponents rateComponents = Finance.Utils.GetFormattedSpotRateComponents(MarketBookCollection.SalesDealerMidRate, FXRateBasisObj, false, pricePrecisionDifference);
            MarketBookCollection.DisplaySDMidRateBigFigure = rateComponents.BigFigure;
            MarketBookCollection.DisplaySDMidRatePips = rateComponents.Pips;
           
            if (OfferTOB.FXQuoteObj != null && BidTOB.FXQuoteObj != null)
            {
                // Swap-point fields are set only when both top-of-book quotes are SWP or FXS;
                // otherwise they show "--".
                if ((OfferTOB.FXQuoteObj.TradeType == TradeTypes.SWP || OfferTOB.FXQuoteObj.TradeType == TradeTypes.FXS) &&
                            (BidTOB.FXQuoteObj.TradeType == TradeTypes.SWP || BidTOB.FXQuoteObj.TradeType == TradeTypes.FXS))
                {
                    if(OfferTOB.SalesDealerSwapPoints != 0 || BidTOB.SalesDealerSwapPoints != 0)
                    {                       
                        // Bid minus offer, unlike the rate spread. E.g. bid points 12.5 and offer
                        // points 10.5 give 2.0, and a mid of 11.5 shown with one more digit than
                        // ForwardPointsPrecision.
                        MarketBookCollection.SalesDealerSwapPointsSpread = (BidTOB.SalesDealerSwapPoints - OfferTOB.SalesDealerSwapPoints);
                        MarketBookCollection.DisplaySDSwapPointsSpread = FormatterBase.Instance.GetFormattedValue(MarketBookCollection.SalesDealerSwapPointsSpread, FXRateBasisObj.GetDisplayPointsPrecision());

                        decimal swapPointsMidRate = (OfferTOB.SalesDealerSwapPoints + BidTOB.SalesDealerSwapPoints) / 2;
                        MarketBookCollection.DisplaySDMidSwapPoints = FormatterBase.Instance.GetFormattedValue(swapPointsMidRate, FXRateBasisObj.ForwardPointsPrecision + 1);
                    }
                    else if(OfferTOB.SalesDealerSwapPoints == 0 && BidTOB.SalesDealerSwapPoints == 0)
                    {
                        MarketBookCollection.SalesDealerSwapPointsSpread = 0;
                        MarketBookCollection.DisplaySDSwapPointsSpread = displayAmt;
                        MarketBookCollection.DisplaySDMidSwapPoints = displayAmt;
                    }              
                }
                else
                {
                    MarketBookCollection.SalesDealerSwapPointsSpread = 0;
                    MarketBookCollection.DisplaySDSwapPointsSpread = "--";
                }
            }
            else
            {
                MarketBookCollection.SalesDealerSwapPointsSpread = 0;
                MarketBookCollection.DisplaySDSwapPointsSpread = "--";
            }


            // A zero pip spread shows the formatted zero rather than the padded value.
            if (FXRateBasisObj == null || amt == 0)
            {
                MarketBookCollection.DisplaySDRateSpread = displayAmt;
                return;
            }
            // E.g. a SpotPointsPrecision of 5 formats the pip spread to 3 decimals.
            int precision = FXRateBasisObj.SpotPointsPrecision - 2;
            displayAmt = Finance.Utils.GetFormattedRate((double)amt, precision);
            try
            {
                // Counts the digits after the dot; with no dot, IndexOf gives -1 and the whole
                // string is counted. E.g. "1.8" at precision 3 pads to "1.800". Any exception
                // leaves displayAmt as it was at that moment.
                int currPrecision = displayAmt.Substring(displayAmt.IndexOf(".") + 1).Length;
                // Pad with trailing zeros, e.g. when displayAmt=1.8 and precision =6
                if (currPrecision < precision)
                {
                    int newLength = displayAmt.Length + (precision - currPrecision);
                    displayAmt = displayAmt.PadRight(newLength, '0');
                }
                displayAmt = Formatter.FormatNumber(displayAmt);
            }
            catch
            {
                //// do nothing.
            }
            MarketBookCollection.DisplaySDRateSpread = displayAmt;
        }
    }

    /// <summary>
    /// Orders quotes by ascending ProviderSortIndex. Equal indices compare as 0, and List.Sort is
    /// not stable, so quotes with the same index can come out in any order.
    /// </summary>
    public class RFSQuoteProviderComparer : IComparer<RFSQuote>
    {
        public int Compare(RFSQuote x, RFSQuote y)
        {
            if (x.ProviderSortIndex == y.ProviderSortIndex)
            {
                return 0;
            }

            if (x.ProviderSortIndex > y.ProviderSortIndex)
            {
                return 1;
            }

            return -1;
        }
    }
}
