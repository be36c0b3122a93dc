/*
 * Merges streamed provider quote books with the user's own resting orders into the shared market
 * data books that a rate display reads. Aggregate resolves each request's subscription and picks
 * the matching order book, then Update builds one sorted list per side. The lists are given colour
 * groups and cumulative volumes, then committed into the book's bid and offer rate slots, with the
 * spread taken from the first non-FXI entries. Partial-depth subscriptions also flag levels
 * smaller than the requested size. GetPriceWithSlippage widens a rate by the configured market
 * range.
 */
using System;
using System.Collections.Generic;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.MathUtils;
using BrameVan.Portable.Utils;
using BrameVan.Common.RefData;

namespace BrameVan.Common.Data
{
    class ESPRateAggregator : RateAggregator
    {
        /// <summary>
        /// Cached value-date lookup; read through GetESPCcyPairValueDateCollection, which fetches
        /// the instance again if this is null.
        /// </summary>
        ESPCcyPairValueDates espCcyPairValueDateCollection;

        public ESPRateAggregator()
        {
            // The as-cast leaves userOptions null when the options object is of another type,
            // which is why AddQuote checks GetUserOptions() for null.
            userOptions = AppData.OptionsObj as Options;
            espCcyPairValueDateCollection = ESPCcyPairValueDates.GetInstance();
        }

        /// <summary>
        /// Aggregate() is the external interface that performs inplice updates upon given market book collection (from provider aggregator
        /// or fxidirect aggregator), merging the arguments with current state of data store.
        /// </summary>
        internal virtual void Aggregate(Dictionary<string, ESPQuoteBook> ESPQuoteBookCollection, Dictionary<string, ESPOrderBook> ESPOrderBookCollection)
        {
            // Both dictionaries must be present; a null order-book dictionary stops the whole pass
            // even though only the quote books drive the loop.
            if (ESPQuoteBookCollection == null || ESPOrderBookCollection == null) return;
            List<String> ccyList = new List<String>();

            foreach (string reqId in ESPQuoteBookCollection.Keys)
            {
                ESPQuoteBook provBook = ESPQuoteBookCollection[reqId];
                // Empty order book by default, so views other than Normal and FullDepth show
                // provider quotes only, with no user orders merged in.
                ESPOrderBook userBook = new ESPOrderBook();
                // Requests with no known subscription are skipped rather than aggregated without
                // settings.
                MarketBookSubscriptionRequest sbReq = SubscriptionDetails.GetSubscriptionRequest(reqId);
                if (sbReq == null)
                    continue;

                if (sbReq.ViewType == MarketDataViewTypes.Normal || sbReq.ViewType == MarketDataViewTypes.FullDepth)
                {
                    if (ESPOrderBookCollection != null && ESPOrderBookCollection.ContainsKey(provBook.CcyPair))
                        userBook = ESPOrderBookCollection[provBook.CcyPair];
                }
                // Each request is guarded on its own, so an exception in one book is logged and
                // the remaining books are still updated.
                try
                {
                    Update(provBook, userBook, sbReq);
                    if (!ccyList.Contains(sbReq.CcyPair)) 
                        ccyList.Add(sbReq.CcyPair);
                }
                catch (Exception exp)
                {
                    MessageLogger.Instance.LogMessage("Exception at MarketBookAggregator.Aggregate. " + exp.Message + "\r\n" + exp.StackTrace);
                }
            }
        }

        ESPCcyPairValueDates GetESPCcyPairValueDateCollection()
        {
            if (espCcyPairValueDateCollection == null)
                espCcyPairValueDateCollection = ESPCcyPairValueDates.GetInstance();
            return espCcyPairValueDateCollection;
        }

        protected override DataSrcRate GetNewDataSrcRate()
        {
            return new ESPDataSrcRate();
        }

        /// <summary>
        /// Builds each side by walking quotes best-first and inserting user orders ahead of any
        /// quote they match or better. Leftover orders are appended, then the side is coloured and
        /// totalled. Finally the merged lists are committed into the book's rate slots.
        /// </summary>
        protected void Update(ESPQuoteBook QuoteBook, ESPOrderBook OrderBook, MarketBookSubscriptionRequest SubscriptionRequest)
        {
            if (AppData.FXIRefDataObj == null)
                return;
            FXRateBasis quoteConvention = ((Common.RefData.FXIRefData)AppData.FXIRefDataObj).GetQuoteConvention(QuoteBook.CcyPair);
            bool dealtCcyIsBase = QuoteBook.DealtCcyBase;
            OrderBook.UpdateDealtAmount(dealtCcyIsBase);

            MarketDataBook mb = DataSrcHolder.GetInstance().GetMarketDataBookByReferenceId(QuoteBook.RequestId, QuoteBook.CcyPair);

            if (SubscriptionRequest == null)
            {
                MessageLogger.Instance.LogMessage("SubscriptionRequest is null at MarketBookAggregator.Update.");
            }
            else
            {
                // With no subscription the book keeps its previous ForSize and the update still
                // proceeds.
                mb.ForSize = SubscriptionRequest.Size;
            }

            int quoteCount = Math.Max(QuoteBook.BidQuotes.Count, QuoteBook.OfferQuotes.Count);

            ValidateBookDepth(mb, quoteCount);

            List<DataSrcRate> bidOrders = new List<DataSrcRate>();
            List<DataSrcRate> offerOrders = new List<DataSrcRate>();

            // The order lists are copied because AddQuote removes orders as it consumes them, and
            // the caller's order book lists must stay intact.
            if (OrderBook.BidOrders != null)
                bidOrders = new List<DataSrcRate>(OrderBook.BidOrders);

            if (OrderBook.OfferOrders != null)
                offerOrders = new List<DataSrcRate>(OrderBook.OfferOrders);

            List<DataSrcRate> bidCollection = new List<DataSrcRate>();
            List<DataSrcRate> offerCollection = new List<DataSrcRate>();

            ESPQuote bidTOB = new ESPQuote();
            ESPQuote offerTOB = new ESPQuote();

            for (int i = 0; i < quoteCount; i++)
            {
                if (i < QuoteBook.BidQuotes.Count)
                {
                    ESPQuote quote = QuoteBook.BidQuotes[i];
                    AddQuote(quote, bidOrders, bidCollection, quoteConvention);
                    // Index 0 is the top of book for each side and decides whether a value date is
                    // shown.
                    if (i == 0)
                        bidTOB = quote;
                }
                if (i < QuoteBook.OfferQuotes.Count)
                {
                    ESPQuote quote = QuoteBook.OfferQuotes[i];
                    AddQuote(quote, offerOrders, offerCollection, quoteConvention);
                    if (i == 0)
                        offerTOB = quote;
                }
            }

            UpdateValueDate(mb, bidTOB, offerTOB);
            UpdateTimeStamp(mb, QuoteBook.TimeStamp);
            // Orders worse than every provider quote were not consumed by AddQuote and go at the
            // tail of their side.
            AddUserOrdes(bidOrders, bidCollection);
            AddUserOrdes(offerOrders, offerCollection);
            UpdateTotalVoulmeAndBackColor(bidCollection, quoteConvention);
            UpdateTotalVoulmeAndBackColor(offerCollection, quoteConvention);

            DataSrcRate bidRate = null;
            DataSrcRate offerRate = null;

            int maxCount = Math.Max(bidCollection.Count, offerCollection.Count);

            // For example, 3 quotes plus 2 unconsumed bid orders give 5 bid entries, so the book
            // depth grows from 3 to 5 before committing.
            if (quoteCount != maxCount)
            {
                ValidateBookDepth(mb, maxCount);
                quoteCount = maxCount;
            }

            DataSrcRate firstProviderBid = null;
            DataSrcRate firstProviderOffer = null;

            for (int i = 0; i < quoteCount; i++)
            {
                if (i < bidCollection.Count)
                {
                    bidRate = CommitChanges(bidCollection, mb.BidRates, i);
                    // The spread uses the best provider price on each side, skipping entries whose
                    // provider is "FXI".
                    if (firstProviderBid == null && bidRate.FXQuoteObj.Provider != "FXI")
                        firstProviderBid = bidRate;
                }
                if (i < offerCollection.Count)
                {
                    offerRate = CommitChanges(offerCollection, mb.OfferRates, i);
                    if (firstProviderOffer == null && offerRate.FXQuoteObj.Provider != "FXI")
                        firstProviderOffer = offerRate;
                }
            }

            ComputePriceSpread(mb, firstProviderBid, firstProviderOffer, quoteConvention);

            if (SubscriptionRequest != null && SubscriptionRequest.ViewType == MarketDataViewTypes.PartialDepth)
            {
                HidePricesWithPartialLiquidity(bidCollection, SubscriptionRequest.Size);
                HidePricesWithPartialLiquidity(offerCollection, SubscriptionRequest.Size);
                // The book is flagged when the top entry of either side is below the requested
                // size.
                if ((bidCollection.Count > 0 && bidCollection[0].IsLessThanRequestedSize) || (offerCollection.Count > 0 && offerCollection[0].IsLessThanRequestedSize))
                    mb.IsLessThanRequestedSize = true;
                else
                    mb.IsLessThanRequestedSize = false;
            }

            // bidRate and offerRate are the last rates committed; they are passed with the counts
            // used so ClearPrices can deal with the slots beyond them.
            ClearPrices(mb.BidRates, bidCollection.Count, bidRate);
            ClearPrices(mb.OfferRates, offerCollection.Count, offerRate);
        }

        /// <summary>
        /// Rates with display type RateNotTradable keep whatever flag they already had.
        /// </summary>
        void HidePricesWithPartialLiquidity(List<DataSrcRate> DataSrcRates, decimal SubscriptionSize)
        {
            foreach (DataSrcRate dataSrcrate in DataSrcRates)
            {
                if (dataSrcrate.DisplayType != RateControlDisplayTypes.RateNotTradable)
                {
                    if (dataSrcrate.FXQuoteObj.Size < SubscriptionSize)
                        dataSrcrate.IsLessThanRequestedSize = true;
                    else
                        dataSrcrate.IsLessThanRequestedSize = false;
                }
            }
        }

        void UpdateValueDate(MarketDataBook MarketBookCollection, ESPQuote BidTOB, ESPQuote OfferTOB)
        {
            if (MarketBookCollection == null) return;

            DateTime valueDate = DateTime.MinValue;
            // When both top-of-book rates are zero the value date is reset to DateTime.MinValue
            // and DisplayValueDate is left as it was.
            if (BidTOB.Rate == 0 && OfferTOB.Rate == 0)
            {
                MarketBookCollection.ValueDate = valueDate;
            }
            else
            {
                // The value date depends only on the currency pair and the default tenor, not on
                // the quotes themselves.
                MarketBookCollection.ValueDate = GetESPCcyPairValueDateCollection().GetValueDate(new MarketDataBookIdentifier(MarketBookCollection.CcyPair, AppData.DefaultTenor, string.Empty));
                MarketBookCollection.DisplayValueDate = FormatterBase.Instance.GetFormattedDate(MarketBookCollection.ValueDate, "dd-MMM");
            }
        }

        /// <summary>
        /// UserOrders is expected sorted best-first like the quotes. Orders at least as good as
        /// this quote move into the output before it: for a bid, 1.1002 goes ahead of a 1.1000
        /// quote, and 1.0998 stops the loop and waits for a later quote.
        /// </summary>
        void AddQuote(ESPQuote ProviderQuote, List<DataSrcRate> UserOrders, List<DataSrcRate> ProviderQuoteCollection, FXRateBasis FXRateBasisObj)
        {
            if (UserOrders != null && UserOrders.Count > 0)
            {
                while (UserOrders.Count > 0)
                {
                    DataSrcRate order = UserOrders[0];
                    if ((ProviderQuote.IsBid && order.FXQuoteObj.Rate < ProviderQuote.Rate) || (!ProviderQuote.IsBid && order.FXQuoteObj.Rate > ProviderQuote.Rate))
                    {
                        break;
                    }
                    else
                    {
                        UserOrders.RemoveAt(0);
                        ProviderQuoteCollection.Add(order);
                    }
                }
            }

            // Zero-size quotes are dropped only when the user option explicitly turns off their
            // display; they are kept when no options are loaded.
            bool displayZeroSizes = true;
            if (GetUserOptions() != null && GetUserOptions().FXIOptionsObj.DisplayZeroSizes == false && ProviderQuote.Size == 0)
                displayZeroSizes = false;

            if (displayZeroSizes)
            {
                DataSrcRate provRate = new ESPDataSrcRate(ProviderQuote, FXRateBasisObj);
                // Quotes whose converted rate is zero are never added.
                if (provRate.FXQuoteObj.Rate != 0)
                    ProviderQuoteCollection.Add(provRate);
            }
        }

        void AddUserOrdes(List<DataSrcRate> UserOrders, List<DataSrcRate> TargetCollection)
        {
            if (UserOrders == null) return;
            for (int i = 0; i < UserOrders.Count; i++)
            {
                DataSrcRate order = UserOrders[i];
                TargetCollection.Add(order);
            }
        }

        /// <summary>
        /// Walks the sorted side in runs of equal rate and toggles the colour group between 1 and 2
        /// whenever the rate changes. Each run's entries get the running volume total up to and
        /// including that run, which gives a cumulative depth. For example, sizes 1M and 2M at 1.10
        /// and then 3M at 1.09 give totals of 3M for both 1.10 entries and 6M for the 1.09 entry.
        /// </summary>
        protected virtual void UpdateTotalVoulmeAndBackColor(List<DataSrcRate> SortedQuotes, FXRateBasis FXRateBasisObj)
        {
            int rateCount = SortedQuotes.Count;
            int startIndex = 0;
            int curIndex = startIndex;
            decimal totalVolume = 0.0M;
            decimal rateVolume = 0.0M;
            string providerName = string.Empty;
            decimal size = 0.0M;
            decimal prevRate = -1.0M;
            decimal rate = 0.0M;
            decimal providerRate = 0.0M;
            string currentBigFigure = string.Empty;
            string prevBigFigure = string.Empty;
            int grpRed = 1;
            int grpBlue = 2;

            while (curIndex < rateCount)
            {
                // startIndex and curIndex hold the same value at the top of each pass, so this is
                // the first entry of the next run.
                DataSrcRate sortedQuote = SortedQuotes[startIndex];
                sortedQuote.ShowBigFigure = false;
                rate = sortedQuote.FXQuoteObj.Rate;
                currentBigFigure = sortedQuote.BigFigure;
                providerName = sortedQuote.FXQuoteObj.Provider;

                if (prevRate != rate && prevRate != -1.0M)
                {
                    int tmp = grpRed;
                    grpRed = grpBlue;
                    grpBlue = tmp;
                    // The big figure is shown only where it changes between price levels, and
                    // never on the first entry or on a "--" placeholder.
                    if (startIndex != 0 && prevBigFigure != string.Empty && currentBigFigure != prevBigFigure && sortedQuote.BigFigure != "--")
                    {
                        sortedQuote.ShowBigFigure = true;
                    }
                }

                // FXI entries take the current colour but have no TotalVolume set. Because they
                // set prevRate to their own rate, a provider entry at the same price that follows
                // keeps the same colour.
                if (providerName == "FXI")
                {
                    //Skip IB orders, doesn't contribute to the total volume.
                    curIndex++;
                    startIndex = curIndex;
                    prevRate = rate;
                    sortedQuote.PriceGroup = grpRed;
                    prevBigFigure = currentBigFigure;
                    continue;
                }

                size = sortedQuote.FXQuoteObj.Size;
                totalVolume += size;
                rateVolume = size;

                // Extends the run over following entries at the same rate, stopping at the first
                // different rate or FXI entry; curIndex ends on the run's last entry.
                for (int i = startIndex + 1; i < rateCount; i++)
                {
                    DataSrcRate nextQuote = SortedQuotes[i];
                    nextQuote.ShowBigFigure = false;
                    providerName = nextQuote.FXQuoteObj.Provider;
                    providerRate = nextQuote.FXQuoteObj.Rate;
                    if (rate != providerRate || providerName == "FXI")
                        break;
                    curIndex = i;
                    size = nextQuote.FXQuoteObj.Size;
                    totalVolume += size;
                    rateVolume += size;
                }

                for (int i = startIndex; i <= curIndex; i++)
                {
                    DataSrcRate nextQuote = SortedQuotes[i];
                    providerName = nextQuote.FXQuoteObj.Provider;
                    nextQuote.PriceGroup = grpRed;
                    // Entries whose big figure is "--" get no total volume text.
                    if (nextQuote.BigFigure != "--")
                        nextQuote.TotalVolume = FormatterBase.Instance.GetFormattedAbbreviatedAmount(totalVolume, false, 0);
                }

                if (curIndex == rateCount) return;
                curIndex++;
                startIndex = curIndex;
                prevRate = rate;
                prevBigFigure = currentBigFigure;
            }
        }

        /// <summary>
        /// Sells move the rate down by the configured range and buys move it up, each then rounded
        /// to the pair's spot precision; for example, a sell at 1.2500 with a range of 0.0003
        /// becomes 1.2497. With a zero size, a non-positive rate, a failed range lookup or no rate
        /// basis, the market rate comes back unchanged and Computed is not set.
        /// </summary>
        PriceWithSlippage GetPriceWithSlippage(decimal MktRate, string CcyPairName, decimal Size, FXRateBasis FXRateBasisObj, TradeSide Side)
        {
            PriceWithSlippage priceWithSlippage = new PriceWithSlippage();
            priceWithSlippage.MarketRateWithSlippage = MktRate;
            if (Size == 0.0M || MktRate <= 0.0M)
                return priceWithSlippage;
            decimal priceSlippage = 0.0M;

            try
            {
                priceSlippage = GetUserOptions().GetTotalMarketRange(CcyPairName, Size);
            }
            catch (Exception exp)
            {
                MessageLogger.Instance.LogMessage("Exception at MarketBookAggregator.GetPriceWithSlippage. " + exp.Message + "\r\n" + exp.StackTrace);
            }

            if (priceSlippage > 0.0M && FXRateBasisObj != null)
            {
                priceWithSlippage.Computed = true;
                decimal slippageImpactedRate = 0;
                if (Side == TradeSide.Sell)
                {
                    slippageImpactedRate = MktRate - priceSlippage;
                    slippageImpactedRate = (decimal)MathUtil.round((double)slippageImpactedRate, FXRateBasisObj.SpotPrecision, 3);
                }
                else
                {
                    slippageImpactedRate = MktRate + priceSlippage;
                    slippageImpactedRate = (decimal)MathUtil.round((double)slippageImpactedRate, FXRateBasisObj.SpotPrecision, 2);
                }

                // Splits the adjusted rate into display components using the pair's rate basis.
                RateComponents slippageRateComponents = BrameVan.Portable.Finance.Utils.GetFormattedSpotRateComponents(slippageImpactedRate, FXRateBasisObj, false);

                priceWithSlippage.MarketRateWithSlippage = slippageImpactedRate;
                priceWithSlippage.RateComponentsObj = slippageRateComponents;
            }
            return priceWithSlippage;
        }
    }
}
