/*
 * Shared helpers for building a bid/offer market data book, with new rows supplied by the derived
 * class through GetNewDataSrcRate. Collections are padded up to a minimum depth, rows from a given
 * depth are cleared and given a fallback price group, and each newly built row is committed into
 * its slot. The top-of-book row also gets a price movement arrow when the user option allows it.
 * Millisecond offsets become UTC timestamps from a 1970 base, and the top-of-book bid and offer
 * give the book's spread in pips and its mid rate. User options are fetched lazily and cached.
 */
using System;
using System.Collections.Generic;

using BrameVan.Common.RefData;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;

namespace BrameVan.Common.Data
{
    abstract class RateAggregator
    {
        /// <summary>
        /// Cached by GetUserOptions on first successful read.
        /// </summary>
        protected Options userOptions;

        /* To be overridden in respective derived classes */
        protected abstract DataSrcRate GetNewDataSrcRate();

        /// <summary>
        /// Pads both sides of the book; MarketBook must not be null.
        /// </summary>
        protected void ValidateBookDepth(MarketDataBook MarketBook, int MinBookDepth)
        {
            this.ValidateBookDepth(MarketBook.BidRates, MinBookDepth);
            this.ValidateBookDepth(MarketBook.OfferRates, MinBookDepth);
        }

        protected void ValidateBookDepth(DataSrcRates RatesCollection, int MinBookDepth)
        {
            // Rows are only added, never removed: 3 rows with a minimum of 5 gives 2 new rows, and
            // 6 rows are left as they are.
            if (RatesCollection.Count < MinBookDepth)
            {
                int rowsCnt = MinBookDepth - RatesCollection.Count;
                for (int i = 0; i < rowsCnt; i++)
                {
                    RatesCollection.AddRate(GetNewDataSrcRate());
                }
            }
        }

        /// <summary>
        /// Ticks holds milliseconds after baseDateTime, not DateTime ticks; 0 means no time and
        /// gives DateTime.MinValue, while 1000 gives one second after the base.
        /// </summary>
        protected void UpdateTimeStamp(MarketDataBook MarketBookCollection, long Ticks)
        {
            if (Ticks == 0)
            {
                MarketBookCollection.TimeStamp = DateTime.MinValue;
                return;
            }

            // The base date has unspecified kind, so the result is rebuilt from its tick count as
            // UTC.
            MarketBookCollection.TimeStamp = new DateTime(this.baseDateTime.AddMilliseconds(Ticks).Ticks, DateTimeKind.Utc);
        }

        protected Options GetUserOptions()
        {
            if (this.userOptions == null)
            {
                // If OptionsObj is not an Options the cache stays null and the lookup repeats on
                // the next call.
                this.userOptions = AppData.OptionsObj as Options;
            }
            return this.userOptions;
        }

        protected void UpdatePriceMovementIndicator(DataSrcRate CurrentRate, DataSrcRate NewRate)
        {
            if (CurrentRate == null || NewRate == null)
                return;

            // The indicator is reset first, so equal rates, a current row without a quote, or an
            // exception while comparing all leave 0; a higher new rate gives +1 and a lower one
            // gives -1.
            NewRate.PriceMovementIndicator = 0;
            if (CurrentRate.FXQuoteObj == null)
                return;

            try
            {
                if (NewRate.FXQuoteObj.Rate > CurrentRate.FXQuoteObj.Rate)
                    NewRate.PriceMovementIndicator = +1;
                if (NewRate.FXQuoteObj.Rate < CurrentRate.FXQuoteObj.Rate)
                    NewRate.PriceMovementIndicator = -1;
            }
            catch (Exception)
            {
                
            }
        }


        /// <summary>
        /// Clear rates on each update. Default is Inactive.
        /// If the previous update is Inactive, change the PriceGroup to IndicativeBelow
        /// </summary>
        /// <param name="RatesCollection"></param>
        protected void ClearPrices(DataSrcRates RatesCollection, int FromDepth, DataSrcRate LastValidQuoteData)
        {
            if (RatesCollection == null)
                return;

            if (FromDepth >= RatesCollection.Count)
                return;
            
            int priceGroupState = (int)PriceGroupType.Inactive;

            // With no last valid quote, the cleared rows get Inactive.
            if (LastValidQuoteData != null && LastValidQuoteData.PriceGroup == (int)PriceGroupType.Inactive)
                priceGroupState = (int)PriceGroupType.IndicativeBelow;
                        
            // Clears rows from FromDepth to the end, e.g. 5 rows and FromDepth 2 clears rows 2, 3
            // and 4, each set to the same price group.
            for (int i = FromDepth; i < RatesCollection.Count; i++)
            {
                RatesCollection[i].Clear();
                RatesCollection[i].PriceGroup = priceGroupState;                
            }
        }

        /// <summary>
        /// Checks if we need to show price movement indicator for Depth row. We compare Newly arrived rate to the existing rate at the depth
        /// </summary>
        /// <param name="Source"></param>
        /// <param name="Target"></param>
        /// <param name="UpdateIndex"></param>
        /// <returns></returns>
        protected DataSrcRate CommitChanges(List<DataSrcRate> Source, DataSrcRates Target, int UpdateIndex)
        {
            // Returns the committed row, or null when either list is null or the index lies beyond
            // the source list.
            if (Source == null || Target == null)
                return null;
            
            if (UpdateIndex >= Source.Count)
                return null;
            
            var newRate = Source[UpdateIndex];            
            
            if (UpdateIndex > Target.Count)
            {
                /* Some serious bug is present is the code! Target.Count need to be set in sync to Book Depth */
                BrameVan.Portable.Utils.MessageLogger.Instance.LogMessage("Exception at RateAggregator.CommitChanges. Target collection out of index.");
                return newRate;
            }

            // Only the top-of-book row is compared against the row it replaces.
            if (UpdateIndex == 0)
            {
                UpdatePriceMovementIndicator(Target[UpdateIndex], newRate);
            }

            /* Check if the user has set to display price movement indicators */
            if (!this.GetUserOptions().ICCOptionsObj.ShowPriceMovementIndicator)
            {
                newRate.PriceMovementIndicator = 0;
            }

            // The row records its own position before it replaces the old row in the target
            // collection.
            newRate.BookIndex = UpdateIndex;
            Target[UpdateIndex] = newRate;

            return newRate;
        }

        /// <summary>
        /// Compute Offer - Bid i.e. Price spread when TOB rates are passed
        /// </summary>
        /// <param name="BidTOB"></param>
        /// <param name="OfferTOB"></param>
        protected void ComputePriceSpread(MarketDataBook MarketBookCollection, DataSrcRate BidTOB, DataSrcRate OfferTOB, FXRateBasis FXRateBasisObj)
        {
            // A missing or zero-rate top-of-book side gives a spread of 0 shown as "--". Otherwise
            // the offer-minus-bid difference is turned into pips, and the mid is the plain
            // average, e.g. bid 1.2345 and offer 1.2347 give a mid of 1.2346.
            if (MarketBookCollection == null)
            {                    
                return;
            }

            decimal priceSpread = 0;
            // This localized zero text is what gets displayed when the spread is 0 or the rate
            // basis is null.
            string priceSpreadStr = "0.0";

            /* Localization */
            priceSpreadStr = BrameVan.Portable.Utils.Formatter.FormatNumber(priceSpreadStr);

            if (BidTOB == null || BidTOB.MarketRateWithSlippage == 0 || OfferTOB == null || OfferTOB.MarketRateWithSlippage == 0)
            {
                MarketBookCollection.PriceSpread = priceSpread;
                MarketBookCollection.DisplayPriceSpread = "--";
                return;
            }            

            priceSpread = OfferTOB.MarketRateWithSlippage - BidTOB.MarketRateWithSlippage;

            priceSpread = (decimal)Utils.GetSpreadInPips(FXRateBasisObj, decimal.ToDouble(priceSpread));

            MarketBookCollection.MidRate = (OfferTOB.MarketRateWithSlippage + BidTOB.MarketRateWithSlippage) / 2;

            MarketBookCollection.PriceSpread = priceSpread;

            // MidRate and PriceSpread have already been stored by this point, even for a null rate
            // basis.
            if (FXRateBasisObj == null || priceSpread == 0)
            {
                MarketBookCollection.DisplayPriceSpread = priceSpreadStr;
                return;
            }

            /* This is done to display 1.0 inplace of 1 */
            int factor = FXRateBasisObj.SpotPointsPrecision - 2;
            // Decimals shown are SpotPointsPrecision minus 2; with a factor of 2, "1.5" is padded
            // to "1.50".
            priceSpreadStr = Utils.GetFormattedRate((double)priceSpread, factor);

            // If padding or number formatting throws, the text produced up to that step is
            // displayed.
            try
            {
                int decimalPlaces = priceSpreadStr.Substring(priceSpreadStr.IndexOf(".") + 1).Length;
                if (decimalPlaces < factor)
                {
                    var cnt = (priceSpreadStr.Length + (factor - decimalPlaces));
                    priceSpreadStr = priceSpreadStr.PadRight((int)cnt, '0');
                }

                /* Format 1000000 to 1,000,000 */
                priceSpreadStr = BrameVan.Portable.Utils.Formatter.FormatNumber(priceSpreadStr);
            }
            catch
            {
            }

            MarketBookCollection.DisplayPriceSpread = priceSpreadStr;
        }

        /// <summary>
        /// Base for UpdateTimeStamp's millisecond offsets.
        /// </summary>
        protected DateTime baseDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
    }
}
