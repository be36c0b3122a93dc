/*
 * Keeps, per currency pair, the latest set of liquidity-provider bid/offer quotes and turns each
 * raw rate into display strings. The repository maps a pair to a LiquidityProvidersDataSrc and
 * creates one the first time the pair is asked for. UpdateData converts incoming
 * MarketMakerProviderCorePrice items into LiquidityProviderMarketPrice objects and swaps them into
 * that source while holding its LockObj. Each price builds two MarketMakerDataSrcRate objects from
 * the pair's quote convention, taken from the global reference data, and also works out a pip
 * spread with a display string. ApplyFormatting passes from the source to every price and then to
 * both of its rates, rebuilding the display strings from the stored numbers.
 */
using System;
using System.Collections.Generic;
using BrameVan.Portable;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using BrameVan.Common.RefData;
using BrameVan.Portable.GlobalData;
using BrameVan.Common.GridAPI;
using GlobalData = BrameVan.Portable.GlobalData;

namespace BrameVan.Common.Data.MarketMaker
{
    /// <summary>
    /// Currency Pair to LiquidityProvidersDataSrc
    /// </summary>
    class LiquidityProviderMarketPriceRepository : Dictionary<string, LiquidityProvidersDataSrc>
    {
        /// <summary>
        /// Get LiquidityProvider Data source for a given Currency Pair
        /// </summary>
        /// <param name="CcyPair"></param>
        /// <returns></returns>
        public LiquidityProvidersDataSrc GetLiquidityProvidersDataSrc(string CcyPair)
        {
            // A null or empty pair returns null without creating an entry, so callers must check
            // the result.
            if (String.IsNullOrEmpty(CcyPair))
            {
                return null;
            }

            // This check runs outside the repository lock; AddLiquidityProvidersDataSrc repeats it
            // while synchronized, so two threads racing on a new pair end up sharing one source.
            if (ContainsKey(CcyPair))
                return this[CcyPair];

            // On a miss a new empty source is created and stored, so asking for any non-empty pair
            // leaves an entry for it.
            return AddLiquidityProvidersDataSrc(CcyPair);
        }

        /// <summary>
        /// Update LiquidityProvider Rates
        /// </summary>
        /// <param name="CcyPair"></param>
        /// <param name="Rates"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void UpdateData(string CcyPair, List<MarketMakerProviderCorePrice> Rates)
        {
            //validate
            if (String.IsNullOrEmpty(CcyPair))
            {
                return;
            }

            // The whole list is built before the lock is taken, so a reader holding LockObj sees
            // either the old set or the complete new one, never a partly filled list.
            List<LiquidityProviderMarketPrice> NewLiquidityProvidersMarketRates = new List<LiquidityProviderMarketPrice>();

            // Creating the source on demand means an update for a pair not seen before is stored
            // rather than dropped.
            if (!ContainsKey(CcyPair))
                AddLiquidityProvidersDataSrc(CcyPair);
            // MethodImplOptions.Synchronized locks this repository instance for the whole call, so
            // this lookup cannot interleave with another UpdateData or add.
            LiquidityProvidersDataSrc LiquidityProvidersDataSrcObj = this[CcyPair];

            // Each quote becomes a new price object whose constructor computes the spread and all
            // display strings, so formatting cost grows with the number of providers.
            foreach (MarketMakerProviderCorePrice lp in Rates)
            {
                LiquidityProviderMarketPrice lpMarketPrice = new LiquidityProviderMarketPrice(CcyPair, lp.ProviderName, lp.BidRate, lp.OfferRate);
                NewLiquidityProvidersMarketRates.Add(lpMarketPrice);
            }

            //Lock the object for thread safety
            lock (LiquidityProvidersDataSrcObj.LockObj)
            {
                // The source's own LockObj guards its list, and readers of MarketRates need the
                // same lock to avoid reading across the swap.
                LiquidityProvidersDataSrcObj.UpdateLPRates(NewLiquidityProvidersMarketRates);
            }
        }


        /// <summary>
        /// Create LP rates for a CcyPair, if not already available
        /// Warning: MUST BE called just after a test for presence of the key for a ccypair
        /// </summary>
        /// <param name="CcyPair"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private LiquidityProvidersDataSrc AddLiquidityProvidersDataSrc(string CcyPair)
        {
            // Checked again under the synchronized lock, so an entry made by another thread
            // between the caller's check and this call is kept, not replaced.
            if (!ContainsKey(CcyPair))
                this[CcyPair] = new LiquidityProvidersDataSrc(CcyPair);

            return this[CcyPair];
        }

    }


    /// <summary>
    /// Liquidity Provider Market Rates Data Source
    /// </summary>
    public class LiquidityProvidersDataSrc
    {
        private String ccyPair;
        /// <summary>
        /// Replaced wholesale by UpdateLPRates when given a non-empty list, so a reference taken
        /// from MarketRates earlier keeps the older snapshot.
        /// </summary>
        private List<LiquidityProviderMarketPrice> marketRates;
        /// <summary>
        /// Handed out through LockObj so callers can serialise access to marketRates; the class
        /// itself takes no lock.
        /// </summary>
        private object lockObj;

        public LiquidityProvidersDataSrc(String CurrencyPair)
        {
            ccyPair = CurrencyPair;
            lockObj = new Object();
            marketRates = new List<LiquidityProviderMarketPrice>();
        }
        public void UpdateLPRates(List<LiquidityProviderMarketPrice> Rates)
        {
            // Null or empty input clears the current list in place, so anyone already holding the
            // MarketRates reference sees it become empty too.
            if (Rates == null || Rates.Count == 0)
            {
                marketRates.Clear();
                return;
            }

            // The caller's list reference is stored directly, so later changes the caller makes to
            // that list show through here.
            marketRates = Rates;
        }

        /// <summary>
        /// Applies formatting to each market rate
        /// </summary>
        public void ApplyFormatting()
        {
            //Apply Formatting
            foreach (LiquidityProviderMarketPrice item in marketRates)
            {
                // Only the bid and offer strings are rebuilt; the spread string set in the price's
                // constructor stays as it was.
                item.ApplyFormatting();
            }
        }

        public string CcyPair { get { return ccyPair; } }
        /// <summary>
        /// Returns the live list, so iteration must happen under LockObj.
        /// </summary>
        public List<LiquidityProviderMarketPrice> MarketRates { get { return marketRates; } }
        public object LockObj { get { return lockObj; } }

    }

    /// <summary>
    /// - Liquidity provider Bid/Offer Rates and Spread(with Display values)
    /// </summary>
    public class LiquidityProviderMarketPrice
    {
        private String providerName;
        /// <summary>
        /// "--" when either rate is zero; stays null when reference data is unavailable.
        /// </summary>
        private String displayPriceSpread;
        /// <summary>
        /// Spread in pips; stays 0 when either rate is 0 or reference data is missing.
        /// </summary>
        private decimal priceSpread;
        private MarketMakerDataSrcRate bidMarketRate;
        private MarketMakerDataSrcRate offerMarketRate;
        
        public LiquidityProviderMarketPrice(string CcyPair, String Provider, decimal BidRate, decimal OfferRate)
        {
            // If the global reference object is not an FXIRefData, both rates get placeholder
            // displays and no spread is computed.
            FXIRefData fxData = GlobalData.AppData.FXIRefDataObj as FXIRefData;
            if (fxData != null)
            {
                // The pair's quote convention controls how both rates and the spread are scaled
                // and split.
                var RateBasis = fxData.GetQuoteConvention(CcyPair);
                bidMarketRate = new MarketMakerDataSrcRate(RateBasis, BidRate);
                offerMarketRate = new MarketMakerDataSrcRate(RateBasis, OfferRate);

                // A zero on either side is treated as no quote, so the spread shows "--".
                if (BidRate != 0 && OfferRate != 0)
                {
                    // Offer minus bid; a crossed quote, with the offer below the bid, gives a
                    // negative spread.
                    priceSpread = OfferRate - BidRate;
                    // The price difference is converted to pips by the shared utility, passing
                    // through double and back to decimal.
                    priceSpread = (decimal)Utils.GetSpreadInPips(RateBasis, (double)(priceSpread));
                    displayPriceSpread = "0.0";
                    if (priceSpread != 0)
                    {
                        // Example: a SpotPointsPrecision of 3 gives 1 decimal place for the spread
                        // string.
                        int DecimalPlaces = RateBasis.SpotPointsPrecision - 2;
                        displayPriceSpread = FormatterBase.Instance.GetFormattedValue(priceSpread, DecimalPlaces);
                    }
                    else
                    {
                        // A zero spread keeps "0.0" and passes it through Formatter.FormatNumber
                        // instead of the precision-based formatter.
                        displayPriceSpread = Formatter.FormatNumber(displayPriceSpread);
                    }
                }
                else
                {
                    displayPriceSpread = "--";
                }
            }
            else
            {
                // Default-constructed rates hold 0 and show "--", so their ApplyFormatting does
                // nothing.
                bidMarketRate = new MarketMakerDataSrcRate();
                offerMarketRate = new MarketMakerDataSrcRate();
            }

            // Set on every path, whether or not reference data was found.
            providerName = Provider;
            
        }

        /// <summary>
        /// //formats the display of spots
        /// </summary>
        public void ApplyFormatting()
        {
            // Neither rate can be null here because both constructor branches assign them.
            bidMarketRate.ApplyFormatting();
            offerMarketRate.ApplyFormatting();
        }

        public String ProviderName { get { return providerName; } }
        public decimal PriceSpread { get { return priceSpread; } }
        public String DisplayPriceSpread { get { return displayPriceSpread; } }
        public MarketMakerDataSrcRate BidMarketRate { get { return bidMarketRate; } }
        public MarketMakerDataSrcRate OfferMarketRate { get { return offerMarketRate; } }

    }

    /// <summary>
    /// Rate details for display
    /// </summary>
    public class MarketMakerDataSrcRate
    {
        /// <summary>
        /// Pips part of the display; "--" until a non-zero rate is formatted.
        /// </summary>
        private String displayPips;
        private String displayFractionalPips;
        private String displayBigFigure;
        private decimal rate;
        private String displayRate;
        /// <summary>
        /// Stays null with the parameterless constructor, whose zero rate means ApplyFormatting
        /// never reads it.
        /// </summary>
        private FXRateBasis fxRateBasis;

        /// <summary>
        /// Constructor - initialisess blank values
        /// </summary>
        public MarketMakerDataSrcRate()
        {
            //Set display rate
            displayBigFigure = "--";
            // Unlike the other constructor, this one leaves displayRate null rather than "--".
            displayPips = "--";
            displayFractionalPips = String.Empty;
        }

        /// <summary>
        /// Actual Constructor - initialises with the rate basis and the rate, then formats the display
        /// </summary>
        /// <param name="FXRateBasisObj"></param>
        /// <param name="Rate"></param>
        public MarketMakerDataSrcRate(FXRateBasis FXRateBasisObj, decimal Rate)
        {
            fxRateBasis = FXRateBasisObj;

            //Set display rate
            displayBigFigure = "--";
            displayPips = "--";
            displayFractionalPips = String.Empty;

            // The rate is fixed at construction with no setter, so a changed rate needs a new
            // object, which is what SkewPriceDetails does.
            rate = Rate;

            // The placeholder survives a zero rate because ApplyFormatting skips zero.
            displayRate = "--";
            ApplyFormatting();
        }

        /// <summary>
        /// //formats the display for this rate object
        /// </summary>
        public void ApplyFormatting()
        {
            // Zero counts as no rate, so the "--" placeholders are kept.
            if (rate != 0)
            {
                // The utility splits the rate into big figure, pips and fractional pips according
                // to the rate basis.
                var rateComponents = Utils.GetFormattedSpotRateComponents(rate, fxRateBasis, true, 0);
                displayBigFigure = rateComponents.BigFigure;
                displayPips = rateComponents.Pips;
                displayFractionalPips = rateComponents.FractionalPips;

                // The full display rate is the three parts joined, so it always agrees with the
                // separate display properties.
                displayRate = displayBigFigure + displayPips + displayFractionalPips;
            }
        }

        public decimal Rate { get { return rate; } }
        public String DisplayBigFigure { get { return displayBigFigure; } }
        public String DisplayPips { get { return displayPips; } }
        public String DisplayFractionalPips { get { return displayFractionalPips; } }
        public String DisplayRate { get { return displayRate; } }

    }

}
