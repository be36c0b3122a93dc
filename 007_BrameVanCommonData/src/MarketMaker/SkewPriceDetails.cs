/*
 * Holds one currency pair's core bid, offer and mid rates plus the skew applied to the mid, with a
 * display object for each value. Changes to the mid or the automatic skew go through setters that
 * rebuild the matching display object and recalculate the skewed mid from the pair's skewing and
 * pricing modes. Bid and offer setters only rebuild their displays, so CalculateBestPriceSpread
 * has to be called afterwards for the spread to match. Configuration is read live from the pair's
 * CorePriceSettings, so a settings change affects cached values only when CalculateSkewedMidRate
 * runs again. The class takes no locks; SkewedPricesDataStore holds LockObj around its updates.
 */
using System;

using BrameVan.Portable.Finance;
using BrameVan.Common.RefData;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using GlobalData = BrameVan.Portable.GlobalData;

namespace BrameVan.Common.Data.MarketMaker
{
    public class SkewPriceDetails
    {
        #region Private Data Members

        /// <summary>
        /// Starts at 0, which the spread and formatting code treats as no quote.
        /// </summary>
        private decimal bidRate;
        private decimal offerRate;
        private decimal midRate; //Core Mid Rate
        private decimal computedSkewedMidRate; //Core Skewed Rate
        /// <summary>
        /// Cached displayed mid as of the last CalculateSkewedMidRate: the computed skewed mid in
        /// Normal pricing mode, or the configured manual price in Manual mode.
        /// </summary>
        private decimal manualSkewedMidRate; //Overidden Rate

        /// <summary>
        /// Every display object stays null until its rate first changes from the initial 0, because
        /// setters build them only on change.
        /// </summary>
        private MarketMakerDataSrcRate displayBidRate;
        private MarketMakerDataSrcRate displayOfferRate;
        private MarketMakerDataSrcRate displayMidRate; 
        private MarketMakerDataSrcRate displayComputedSkewedMidRate; //Core Skewed Rate
        private MarketMakerDataSrcRate displayManualSkewedMidRate; //Overidden Rate

        //Skew Details
        private string displaySkewAuto; //Core Computed Skew points
        /// <summary>
        /// Automatic skew in points, fed from the risk warehouse by the data store; used only when
        /// the skewing mode is not Manual.
        /// </summary>
        private decimal skewAuto; //Core Computed Skew points

        private FXRateBasis fxRateBasis;
        /// <summary>
        /// Supplies pricing mode, skewing mode, manual skew and manual price; never null once
        /// construction succeeds.
        /// </summary>
        private MarketMakerCcyPairConfigDetails ccypairConfigDetails;

        /// <summary>
        /// Exposed through LockObj; nothing inside this class locks it.
        /// </summary>
        private object lockObj = new Object();

        private decimal absBestPriceSpread;
        /// <summary>
        /// Signed spread in pips; negative when the offer is below the bid.
        /// </summary>
        private decimal bestPriceSpread;

        #endregion

        #region Constructor

        public SkewPriceDetails(string CurrencyPair)
        {
            this.CcyPair = CurrencyPair;

            FXIRefData fxData = GlobalData.AppData.FXIRefDataObj as FXIRefData;

            // The quote convention is read once and used for the object's whole lifetime.
            fxRateBasis = fxData.GetQuoteConvention(CurrencyPair);

            MarketMakerConfiguration configuration = GlobalData.AppData.MarketMakerConfigurationObj as MarketMakerConfiguration;
            ccypairConfigDetails = configuration.GetCcyPairConfigurationDetails(CurrencyPair);
            // Missing configuration is logged and thrown, so no instance exists without settings;
            // the repository's GetSkewDetails catches this and returns null.
            if (ccypairConfigDetails == null)
            {
                string msg = "MarketMaker: CcyPair Configuration Details not found for " + CurrencyPair + " while creating SkewPriceDetails";
                MessageLogger.Instance.LogMessage(MessageLogTypes.LOG_FILE, LogLevels.ERROR, msg);
                throw (new Exception(msg));
            }

        }

        #endregion

        #region Private Procedures

        /// <summary>
        /// Calculate the Skewed Mid Rate
        /// </summary>
        public void CalculateSkewedMidRate()
        {

            //Check if mid rate is zero and we are in the normal pricing mode then the skewed mid price = 0
            if (midRate == 0 && ccypairConfigDetails.CorePriceSettings.PricingMode == MarketMakerPricingModes.Normal)
            {
                // This early return also skips the display block below, so ManualSkewedMidRate
                // keeps its previous value in this case.
                this.ComputedSkewedMidRate = 0;
                return;
            }
            else
            {
                decimal Skew;
                //If skew is set manually, use the configured skew, else use the core computed skew points
                if (ccypairConfigDetails.CorePriceSettings.SkewingMode == MarketMakerSkewingModes.Manual)
                {
                    // In Manual skewing mode skewAuto is ignored, so risk-warehouse skew updates
                    // do not move the result.
                    Skew = ccypairConfigDetails.CorePriceSettings.Skew;
                }
                else
                {
                    Skew = this.skewAuto;
                }

                // Example: a mid of 1.10000 with skew 0 gives a skewed mid of exactly 1.10000,
                // with no conversion.
                if (Skew == 0)
                {
                    ComputedSkewedMidRate = midRate;
                }
                else
                {
                    // The skew in points is turned into a price offset by the quote convention and
                    // added, so a negative skew lowers the mid.
                    ComputedSkewedMidRate = midRate + (decimal)Utils.GetSpreadFromPoints(fxRateBasis, (double) Skew);
                }

            }

            //Set the displayed skewed mid-price
            if (!IsMidRateOverriden)
            {
                // In Normal pricing mode the displayed mid follows the computed one.
                ManualSkewedMidRate = ComputedSkewedMidRate;
            }
            else
            {
                // Manual pricing shows the configured price regardless of mid rate or skew.
                ManualSkewedMidRate =  ccypairConfigDetails.CorePriceSettings.ManualPrice;
            }
        }

        /// <summary>
        /// Calculate best price spread
        /// </summary>
        public void CalculateBestPriceSpread()
        {
            // Either side at zero means no two-sided quote, so both spread values are reset to 0.
            if (this.bidRate == 0 || this.offerRate == 0)
            {
                 absBestPriceSpread = bestPriceSpread = 0;
                return;
            }

            //Calculated as the difference between the highest bid and the lowest ask level in all areas
            decimal SpreadInPrice = this.offerRate - this.bidRate;
            // The price gap is converted to pips through double, using the pair's quote
            // convention.
            bestPriceSpread = (Decimal) Utils.GetSpreadInPips(fxRateBasis, (Double)(SpreadInPrice));
            // For example, a spread of -0.3 pips is kept here as 0.3.
            absBestPriceSpread = Math.Abs(bestPriceSpread);
        }

        #endregion

        #region Public Procedures

        /// <summary>
        /// Apply formatting to the display members
        /// </summary>
        public void ApplyFormatting()
        {
            // The null checks are needed because a display object exists only after its rate has
            // changed from 0.
            if(displayBidRate != null)
                displayBidRate.ApplyFormatting();

            if (displayOfferRate != null)
                displayOfferRate.ApplyFormatting();

            if (displayMidRate != null)
                displayMidRate.ApplyFormatting();

            if (displayComputedSkewedMidRate != null)
                displayComputedSkewedMidRate.ApplyFormatting();

            if (displayManualSkewedMidRate != null) 
                displayManualSkewedMidRate.ApplyFormatting();
        }

        #endregion

        #region Public Properties

        public String CcyPair {get; set;}
        
        /// <summary>
        /// Core Bid Rate
        /// </summary>
        public decimal BidRate 
        {
            get { return bidRate; }
            set
            {
                // Equal values skip the rebuild, so repeated identical ticks cost no formatting;
                // the spread is not recomputed here.
                if (bidRate != value)
                {
                    bidRate = value;
                    displayBidRate = new MarketMakerDataSrcRate(fxRateBasis, bidRate);
                    
                }
            }
        }

        /// <summary>
        /// Core Offer Rate
        /// </summary>
        public decimal OfferRate
        {
            get { return offerRate; }
            set
            {
                if (offerRate != value)
                {
                    offerRate = value;
                    displayOfferRate = new MarketMakerDataSrcRate(fxRateBasis, offerRate);
                }
            }
        }

        /// <summary>
        /// Core Mid Rate
        /// </summary>
        public decimal MidRate
        {
            get { return midRate; }
            set
            {
                if (midRate != value)
                {
                    midRate = value;
                    displayMidRate = new MarketMakerDataSrcRate(fxRateBasis, midRate);
                    // Setting the mid recalculates the skewed mid at once, using the configuration
                    // loaded in the constructor.
                    CalculateSkewedMidRate();
                }
            }
        }

        public decimal SkewedMidRate
        {
            // In Manual mode this reads ManualPrice straight from the current settings, so it can
            // differ from ManualSkewedMidRate until the next recalculation.
            get { return (ccypairConfigDetails.CorePriceSettings.PricingMode == MarketMakerPricingModes.Manual) ? ccypairConfigDetails.CorePriceSettings.ManualPrice : computedSkewedMidRate; }
        }

        /// <summary>
        /// Overriden Mid Rate 
        /// </summary>
        public decimal ManualSkewedMidRate
        {
            get { return manualSkewedMidRate; }
            // Private, so only CalculateSkewedMidRate writes it.
            private set
            {
                if (manualSkewedMidRate != value)
                {
                    manualSkewedMidRate = value;
                    displayManualSkewedMidRate = new MarketMakerDataSrcRate(fxRateBasis, manualSkewedMidRate);
                    // The nested recalculation assigns the same value again, and the equality
                    // check above stops it from recursing further.
                    CalculateSkewedMidRate();
                }
            }
        }

        /// <summary>
        /// (Mid Rate + Computed Skew) or Computed Skewed Rate
        /// </summary>
        public decimal ComputedSkewedMidRate
        {
            get { return computedSkewedMidRate; }
            set
            {
                if (computedSkewedMidRate != value)
                {
                    computedSkewedMidRate = value;
                    // No recalculation here, since CalculateSkewedMidRate is the caller that sets
                    // this value.
                    displayComputedSkewedMidRate = new MarketMakerDataSrcRate(fxRateBasis, computedSkewedMidRate);
                }
            }
        }

        /// <summary>
        /// Read live from configuration, not cached.
        /// </summary>
        public decimal SkewManual { get { return ccypairConfigDetails.CorePriceSettings.Skew; } }
        
        /// <summary>
        /// Core Computed Skew points
        /// </summary>
        public decimal SkewAuto
        {
            get { return skewAuto; }
            set
            {
                if (skewAuto != value)
                {
                    skewAuto = value;
                    // The display string stays null until skewAuto first changes from 0.
                    displaySkewAuto = FormatterBase.Instance.GetFormattedValue(skewAuto);
                    
                    // Recalculates even in Manual skewing mode, where the result ignores skewAuto.
                    CalculateSkewedMidRate();
                }
            }
        }

        /// <summary>
        /// Skew Mode
        /// </summary>
        public bool IsManualSkew
        {
            get { return ccypairConfigDetails.CorePriceSettings.SkewingMode == MarketMakerSkewingModes.Manual; }
        }

        public bool IsMidRateOverriden
        {
            get { return ccypairConfigDetails.CorePriceSettings.PricingMode == MarketMakerPricingModes.Manual; }
        }


        public MarketMakerDataSrcRate DisplayBidRate { get { return displayBidRate; } }
        public MarketMakerDataSrcRate DisplayOfferRate { get { return displayOfferRate; } }
        public MarketMakerDataSrcRate DisplayMidRate { get { return displayMidRate; } }
        public MarketMakerDataSrcRate DisplaySkewedMidRate
        {
            get
            {
                // The choice is made at read time from the current pricing mode, and the chosen
                // object may be null if that rate never changed from 0.
                if (IsMidRateOverriden)
                {
                    return displayManualSkewedMidRate;
                }
                else
                {
                    return displayComputedSkewedMidRate;
                }
            }
        }

        public MarketMakerDataSrcRate DisplayComputedSkewedMidRate { get { return displayComputedSkewedMidRate; } }
        public MarketMakerDataSrcRate DisplayOverridenSkewedMidRate { get { return displayManualSkewedMidRate; } }


        public String DisplaySkewAuto { get { return displaySkewAuto; } }


        /// <summary>
        /// Best Price Spread ( OfferRate - BidRate (in pips) )
        /// </summary>
        public decimal BestPriceSpread { get { return bestPriceSpread; } }

        /// <summary>
        /// Abosolute value of BestPriceSpread (i.e always positive)
        /// </summary>
        public decimal AbsoluteBestPriceSpread { get { return absBestPriceSpread; } }

        /// <summary>
        /// //Used for thread safety
        /// </summary>
        public object LockObj
        {
            get { return lockObj; }
        }
        #endregion
    }
}
