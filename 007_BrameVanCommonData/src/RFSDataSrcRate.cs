/*
 * Builds the Rates Grid row for a live RFS quote, in two passes that both read the stored quote.
 * Update fills the inherited market fields: amounts, mid, spot, forward and swap points, chosen by
 * trade type. UpdateSalesDealerRates then applies the quote's customer spreads to get the
 * sales-dealer spot rate, all-in rate, forward points and swap points. The near-leg step must run
 * before the swap step, because swap points subtract the near-leg absolute forward points.
 * Initialize resets the dealer fields to 0 and "--", Clear also attaches an empty quote, and
 * CopyProperties moves a finished row's values into this one.
 */
using System;

using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Finance;
using BrameVan.Portable.MathUtils;
using BrameVan.Portable.Utils;

namespace BrameVan.Common.Data
{
    /// <summary>
    /// This class defines a representation of RFS quote to display on Rates Grid.
    /// </summary>
    public class RFSDataSrcRate: DataSrcRate
    {
        /// <summary>
        /// Live RFS quote data received from the ECN
        /// </summary>
        private RFSQuote rfsQuote = null;

        #region SalesDealer protected variables
        /// <summary>
        /// Live spot (or the spot-trade rate) moved by the customer spot spread and rounded to spot
        /// precision; stays 0 until UpdateSalesDealerRates runs.
        /// </summary>
        protected decimal salesDealerSpotRate = 0;

        /// <summary>
        /// Display strings start as "--" so a row without a computed value shows a placeholder;
        /// Initialize restores the same text.
        /// </summary>
        protected string displaySDSpotRateBigfigure = "--";     
        protected string displaySDSpotRatePips = "--";

        /// <summary>
        /// Equals salesDealerSpotRate for Spot trades; for other trades it is that spot plus the
        /// near-leg absolute forward points, rounded to forward-rate precision.
        /// </summary>
        protected decimal salesDealerRate = 0;
        protected string displaySDRateBigfigure = "--";
        protected string displaySDRatePips = "--";
        
        /// <summary>
        /// salesDealerForwardPoints is in pips; sdNearLegAbsForwardPoints keeps the unconverted
        /// value, which UpdateSalesDealerSwapPoints subtracts from the far leg.
        /// </summary>
        protected decimal salesDealerForwardPoints = 0;
        protected string displaySDForwardPoints = "--";
        protected decimal sdNearLegAbsForwardPoints = 0;
        
        protected decimal sdFarLegForwardPoints = 0;
        protected decimal sdFarLegAbsForwardPoints = 0;
        
        /// <summary>
        /// sdAbsSwapPoints is the unscaled far-minus-near difference; sdSwapPoints is that
        /// difference times PipsFactor, rounded to display precision.
        /// </summary>
        protected decimal sdSwapPoints = 0;
        protected decimal sdAbsSwapPoints = 0;
        protected string displaySDSwapPoints = "--";
        #endregion

        /// <summary>
        /// Leaves every field at its initializer and attaches no quote, so FXQuoteObj returns null
        /// for this row.
        /// </summary>
        public RFSDataSrcRate()
        {
        }

        /// <summary>
        /// Creates a new DataSrcRate representational object based on the passed live data.
        /// This constructor is used in the datagrid to display the data.
        /// </summary>
        /// <param name="RFSQuoteObj"></param>
        /// <param name="FXRateBasisObj"></param>
        public RFSDataSrcRate(RFSQuote RFSQuoteObj, FXRateBasis FXRateBasisObj)
        {
            this.dealtCcyBase = true;   

            // The quote must be stored before the two update calls, since both read rfsQuote
            // without a null check.
            this.rfsQuote = RFSQuoteObj;

            // Both calls dereference FXRateBasisObj, so a null rate basis throws here.
            Update(FXRateBasisObj);            
            UpdateSalesDealerRates(FXRateBasisObj);
        }

        /// <summary>
        /// Runs the base reset first, then puts every dealer value back to 0 or "--" and drops the
        /// quote, leaving FXQuoteObj null until a quote is assigned again.
        /// </summary>
        protected override void  Initialize()
        {
            base.Initialize();

            this.salesDealerRate = 0;
            this.salesDealerSpotRate = 0;
            this.salesDealerForwardPoints = 0;

            this.sdFarLegAbsForwardPoints = 0;
            this.sdFarLegForwardPoints = 0;

            this.displaySDRateBigfigure = "--";
            this.displaySDRatePips = "--";

            this.displaySDSpotRateBigfigure = "--";
            this.displaySDSpotRatePips = "--";

            this.sdNearLegAbsForwardPoints = 0;
            this.displaySDForwardPoints = "--";

            this.sdSwapPoints = 0;
            this.displaySDSwapPoints = "--";

            rfsQuote = null;
        }
        
        public override void UpdateDealtAmount(bool DealtCcyBase)
        {
        }

        /// <summary>
        /// Takes over the source row's displayed values, its quote and its sales-dealer figures.
        /// </summary>
        public override void CopyProperties(DataSrcRate DataSrcRateSourceObj)
        {
            this.EnableUserInput = DataSrcRateSourceObj.EnableUserInput;
            this.DisplayType = DataSrcRateSourceObj.DisplayType;
            this.OrderHandlingType = DataSrcRateSourceObj.OrderHandlingType;
            this.OrderType = DataSrcRateSourceObj.OrderType;
            this.ProviderName = DataSrcRateSourceObj.ProviderName;
            this.ProviderShortName = DataSrcRateSourceObj.ProviderShortName;
            this.BigFigure = DataSrcRateSourceObj.BigFigure;
            this.Pips = DataSrcRateSourceObj.Pips;
            this.PriceGroup = DataSrcRateSourceObj.PriceGroup;
            this.PriceMovementIndicator = DataSrcRateSourceObj.PriceMovementIndicator;
            this.ShowBigFigure = DataSrcRateSourceObj.ShowBigFigure;
            this.Volume = DataSrcRateSourceObj.Volume;
            this.TotalVolume = DataSrcRateSourceObj.TotalVolume;
            // The "as" cast yields null when the source row holds a quote of another type; the
            // next line then sets MarketRateWithSlippage to 0, which ComputePriceSpread treats as
            // no price.
            this.rfsQuote = DataSrcRateSourceObj.FXQuoteObj as RFSQuote;
            this.MarketRateWithSlippage = this.rfsQuote != null ? this.rfsQuote.Rate : 0;
            // Only the dealer values behind public properties and their display strings are
            // copied; the absolute forward and swap point fields keep this row's values.
            this.salesDealerSpotRate = DataSrcRateSourceObj.SalesDealerSpotRate;
            this.salesDealerRate = DataSrcRateSourceObj.SalesDealerRate;
            this.salesDealerForwardPoints = DataSrcRateSourceObj.SalesDealerForwardPoints;
            this.sdSwapPoints = DataSrcRateSourceObj.SalesDealerSwapPoints;
            this.displaySDSpotRateBigfigure = DataSrcRateSourceObj.DisplaySDSpotRateBigfigure;
            this.displaySDSpotRatePips = DataSrcRateSourceObj.DisplaySDSpotRatePips;
            this.displaySDRateBigfigure = DataSrcRateSourceObj.DisplaySDRateBigfigure;
            this.displaySDRatePips = DataSrcRateSourceObj.DisplaySDRatePips;
            this.displaySDForwardPoints = DataSrcRateSourceObj.DisplaySDForwardPoints;
            this.displaySDSwapPoints = DataSrcRateSourceObj.DisplaySDSwapPoints;
        }

        /// <summary>
        /// Unlike Initialize alone, this leaves a new empty RFSQuote attached, so FXQuoteObj is
        /// non-null after a row is cleared by RateAggregator.ClearPrices.
        /// </summary>
        public override void Clear()
        {
            Initialize();

            this.rfsQuote = new RFSQuote();
        }

        /// <summary>
        /// Amounts are set for every trade type; Spot quotes and quotes with NearLeg false return
        /// right after that, so only near-leg forward and swap quotes get mid, spot and points.
        /// </summary>
        protected override void Update(FXRateBasis FXRateBasisObj)
        {
            base.Update(FXRateBasisObj);

            // The pair is parsed from the quote's pair text; each amount is formatted for its own
            // currency and followed by a space and that currency code.
            CurrencyPair ccyPair = new CurrencyPair(this.rfsQuote.CcyPair);

            displayBaseAmount = FormatterBase.Instance.GetFormattedAmount(rfsQuote.BaseAmount, ccyPair.BaseCurrency) + " " + ccyPair.BaseCurrency;
            displayTermAmount = FormatterBase.Instance.GetFormattedAmount(rfsQuote.TermAmount, ccyPair.VariableCurrency) + " " + ccyPair.VariableCurrency;

            if (this.rfsQuote.TradeType == TradeTypes.Spot || !rfsQuote.NearLeg)
            {
                return;
            }
            
            // Display points precision is read before any trade-type branch, so FXRateBasisObj is
            // dereferenced here even though later code checks it for null.
            int points = FXRateBasisObj.GetDisplayPointsPrecision();

            // Forward quotes only: the mid rate is rounded to mid-forward precision, with a
            // different third argument to MathUtil.round for bid and offer, then split into big
            // figure and pips.
            if (this.rfsQuote.TradeType == TradeTypes.Forward)
            {
                decimal midRate = this.rfsQuote.MidRate;
                if (FXRateBasisObj != null)
                {
                    if (this.rfsQuote.IsBid)
                        midRate = MathUtil.round(midRate, FXRateBasisObj.GetMidForwardRatePrecision(), 3);
                    else
                        midRate = MathUtil.round(midRate, FXRateBasisObj.GetMidForwardRatePrecision(), 2);
                }

                // Number of digits the mid-forward precision has beyond spot precision, e.g. 6 and
                // 4 give 2; plain spot splits elsewhere pass 0.
                int spotFactor = FXRateBasisObj.GetMidForwardRatePrecision() - FXRateBasisObj.SpotPrecision;
                
                RateComponents rateComp = Utils.GetFormattedSpotRateComponents(midRate, FXRateBasisObj, false, spotFactor);
                this.displayMidRateBigFigure = rateComp.BigFigure;
                this.displayMidRatePips = rateComp.Pips;

                // The flag is only ever set here, never cleared, when the mid big figure differs
                // from the row's big figure.
                if (this.displayMidRateBigFigure != this.bigFigure)
                    this.isMidRateBigFigureDifferent = true;
            }

            // Swap, NDSwap and Forward quotes share the rounded spot rate, its big figure and
            // pips, and the near-leg forward points converted to pips.
            if (this.rfsQuote.TradeType == TradeTypes.Swap || this.rfsQuote.TradeType == TradeTypes.NDSwap || this.rfsQuote.TradeType == TradeTypes.Forward)
            {
                this.spotRate = this.rfsQuote.SpotRate;
                if (FXRateBasisObj != null)
                {
                    if (this.rfsQuote.IsBid)
                        this.spotRate = MathUtil.round(this.spotRate, FXRateBasisObj.SpotPrecision, 3);
                    else
                        this.spotRate = MathUtil.round(this.spotRate, FXRateBasisObj.SpotPrecision, 2);
                }
                this.displaySpotRate = FormatterBase.Instance.GetFormattedValue(this.spotRate, FXRateBasisObj.SpotPrecision);

                RateComponents rateComp = Utils.GetFormattedSpotRateComponents(this.spotRate, FXRateBasisObj, false, 0);
                this.displaySpotRateBigfigure = rateComp.BigFigure;
                this.displaySpotRatePips = rateComp.Pips;

                this.nearLegForwardPoints = Utils.GetForwardPointsInPips(this.rfsQuote.ForwardPoints, FXRateBasisObj);
                this.displayNearLegForwardPoints = FormatterBase.Instance.GetFormattedValue(this.nearLegForwardPoints, points);
            }
            
            // Swap and NDSwap quotes also need far-leg data: raw and scaled swap points, far-leg
            // forward points in pips, mid swap points and the far-leg amounts.
            if (this.rfsQuote.TradeType == TradeTypes.Swap || this.rfsQuote.TradeType == TradeTypes.NDSwap)
            {
                UpdateSwapPoints(FXRateBasisObj);

                this.farLegForwardPoints = Utils.GetForwardPointsInPips(this.rfsQuote.FarLegQuote.ForwardPoints, FXRateBasisObj);
                this.displayFarLegForwardPoints = FormatterBase.Instance.GetFormattedValue(this.farLegForwardPoints, points);

                this.midSwapPoints = GetScaledMidSwapPoints(FXRateBasisObj);
                // Shown with one more decimal than ForwardPointsPrecision, matching the rounding
                // in GetScaledMidSwapPoints.
                this.displayMidSwapPoints = FormatterBase.Instance.GetFormattedValue(this.midSwapPoints, FXRateBasisObj.ForwardPointsPrecision + 1);
                
                this.displayFarBaseAmount = FormatterBase.Instance.GetFormattedAmount(this.rfsQuote.FarLegQuote.BaseAmount, ccyPair.BaseCurrency) + " " + ccyPair.BaseCurrency;
                this.displayFarTermAmount = FormatterBase.Instance.GetFormattedAmount(this.rfsQuote.FarLegQuote.TermAmount, ccyPair.VariableCurrency) + " " + ccyPair.VariableCurrency;
            }
        }

        /// <summary>
        /// The starting rate is the quote's Rate for Spot trades and its SpotRate otherwise. A bid
        /// adds the customer spot spread and an offer subtracts it, e.g. live 1.2345 with spread
        /// 0.0002 gives 1.2347 for a bid and 1.2343 for an offer.
        /// </summary>
        private void UpdateSalesDealerRates(FXRateBasis FXRateBasisObj)
        {
            decimal liveRate = 0;
            liveRate = this.rfsQuote.TradeType == TradeTypes.Spot ? this.rfsQuote.Rate : this.rfsQuote.SpotRate;

            /* Handle the case for Flipped quotes */
            if (!this.rfsQuote.IsBidOfferRateFlipped)
            {
                if (this.rfsQuote.IsBid)
                    this.salesDealerSpotRate = MathUtil.round((liveRate + this.rfsQuote.CustomerSpotSpread), FXRateBasisObj.SpotPrecision, 3);
                else
                    this.salesDealerSpotRate = MathUtil.round((liveRate - this.rfsQuote.CustomerSpotSpread), FXRateBasisObj.SpotPrecision, 2);
            }
            else
            {
                // For flipped quotes the side and spread come from the far-leg quote; the "as"
                // cast result is used without a null check.
                RFSQuote farQuote = this.rfsQuote.FarLegQuote as RFSQuote;
                if (farQuote.IsBid)
                    this.salesDealerSpotRate = MathUtil.round((liveRate + farQuote.CustomerSpotSpread), FXRateBasisObj.SpotPrecision, 3);
                else
                    this.salesDealerSpotRate = MathUtil.round((liveRate - farQuote.CustomerSpotSpread), FXRateBasisObj.SpotPrecision, 2);
            }
            
            var formattedSpotRateComponents = Utils.GetFormattedSpotRateComponents(this.salesDealerSpotRate, FXRateBasisObj, false, 0);
            // Both the spot and all-in display fields start from the dealer spot components; for
            // non-spot trades the near-leg step overwrites the all-in ones.
            this.displaySDRateBigfigure = this.displaySDSpotRateBigfigure = formattedSpotRateComponents.BigFigure;
            this.displaySDRatePips = this.displaySDSpotRatePips = formattedSpotRateComponents.Pips;
            
            // Spot trades keep this value as their final dealer rate; other trades replace it in
            // UpdateSalesDealerNearLegCompoents.
            this.salesDealerRate = this.salesDealerSpotRate;

            if (this.rfsQuote.TradeType != TradeTypes.Spot)
            {
                // Must precede the swap step, which reads sdNearLegAbsForwardPoints set here.
                UpdateSalesDealerNearLegCompoents(FXRateBasisObj);

                if (this.rfsQuote.TradeType == TradeTypes.Swap || this.rfsQuote.TradeType == TradeTypes.NDSwap)
                    UpdateSalesDealerSwapPoints(FXRateBasisObj);                
            }
        }
        
        /// <summary>
        /// Far-leg forward points plus the far spread for a bid, minus it for an offer, less the
        /// near-leg absolute points, then scaled by PipsFactor. E.g. far 0.0050 minus near 0.0020
        /// is 0.0030, which becomes 30 with a PipsFactor of 10000, rounded to display precision.
        /// </summary>
        private void UpdateSalesDealerSwapPoints(FXRateBasis FXRateBasisObj)
        {
            RFSQuote farQuote = (RFSQuote)this.rfsQuote.FarLegQuote;
            decimal customerFarLegFwdPtsSpread = farQuote.CustomerFwdPointsSpread;
            
            /* Use the CustomerFwdPointsSpread for calculating salesdealer Swap Points */
            if (farQuote.IsBid)
                sdFarLegAbsForwardPoints = farQuote.ForwardPoints + customerFarLegFwdPtsSpread;
            else
                sdFarLegAbsForwardPoints = farQuote.ForwardPoints - customerFarLegFwdPtsSpread;

            this.sdAbsSwapPoints = this.sdFarLegAbsForwardPoints - this.sdNearLegAbsForwardPoints;

            int points = FXRateBasisObj.GetDisplayPointsPrecision();
            sdSwapPoints = this.sdAbsSwapPoints * (decimal)FXRateBasisObj.PipsFactor;
            sdSwapPoints = Math.Round(this.sdSwapPoints, points);

            displaySDSwapPoints = FormatterBase.Instance.GetFormattedValue(this.sdSwapPoints, points);
        }

        /// <summary>
        /// Near-leg absolute points are the quote's forward points plus the customer forward spread
        /// for a bid, minus it for an offer, added to the dealer spot. E.g. dealer spot 1.2347, bid
        /// forward points 0.0015 and spread 0.0001 give 0.0016 and a dealer rate of 1.2363.
        /// </summary>
        private void UpdateSalesDealerNearLegCompoents(FXRateBasis FXRateBasisObj)
        {
            int rateFactor = FXRateBasisObj.GetForwardRatePrecision();
            // Digits of forward-rate precision beyond spot precision, passed to the component
            // split of the all-in rate.
            int spotFactor = rateFactor - FXRateBasisObj.SpotPrecision;
            decimal customerFwdPtsSpread = this.rfsQuote.CustomerFwdPointsSpread;
            
            if (this.rfsQuote.IsBid)
            {
                /* Use the CustomerFwdPointsSpread for calculating salesdealer forward points */
                this.sdNearLegAbsForwardPoints = this.FXQuoteObj.ForwardPoints + customerFwdPtsSpread;
                this.salesDealerRate = this.salesDealerSpotRate + this.sdNearLegAbsForwardPoints;                          
                this.salesDealerRate = MathUtil.round(this.salesDealerRate, rateFactor, 3);
            }
            else
            {
                /* Use the CustomerFwdPointsSpread for calculating salesdealer forward points */
                this.sdNearLegAbsForwardPoints = this.FXQuoteObj.ForwardPoints - customerFwdPtsSpread;
                this.salesDealerRate = this.salesDealerSpotRate + this.sdNearLegAbsForwardPoints;
                this.salesDealerRate = MathUtil.round(this.salesDealerRate, rateFactor, 2);
            }

            // The dealer forward points are shown in pips, not as the absolute rate difference
            // used in the dealer rate sum.
            this.salesDealerForwardPoints = Utils.GetForwardPointsInPips(this.sdNearLegAbsForwardPoints, FXRateBasisObj);
            displaySDForwardPoints = FormatterBase.Instance.GetFormattedValue(this.salesDealerForwardPoints, FXRateBasisObj.GetDisplayPointsPrecision());

            var formattedSpotRateComponents = Utils.GetFormattedSpotRateComponents(this.salesDealerRate, FXRateBasisObj, false, spotFactor);
            this.displaySDRateBigfigure = formattedSpotRateComponents.BigFigure;
            this.displaySDRatePips = formattedSpotRateComponents.Pips;
        }

        /// <summary>
        /// Returns 0 for a null basis, quote or far leg, for Spot or Forward trades, and for
        /// far-leg quotes; otherwise (far mid − near mid) × PipsFactor, e.g. 1.2380 − 1.2350 =
        /// 0.0030, which gives 30 with a PipsFactor of 10000.
        /// </summary>
        private decimal GetScaledMidSwapPoints(FXRateBasis FXRateBasisObj)
        {
            decimal midSwap = 0.0m;

            if (FXRateBasisObj == null || rfsQuote == null || rfsQuote.FarLegQuote == null)
                return midSwap;

            if (rfsQuote.TradeType == TradeTypes.Spot || rfsQuote.TradeType == TradeTypes.Forward)
                return midSwap;

            if (!rfsQuote.NearLeg)
                return midSwap;

            // On an exception the method returns whatever midSwap holds at that point: 0 if the
            // product failed, or the unrounded product if only the rounding failed.
            try
            {
                var precision = FXRateBasisObj.ForwardPointsPrecision;
                precision ++;
                midSwap = (rfsQuote.FarLegQuote.MidRate - rfsQuote.MidRate) * (decimal)FXRateBasisObj.PipsFactor;
                midSwap = Math.Round(midSwap, precision);
            }
            catch (Exception)
            {
                return midSwap;
            }

            return midSwap;
        }

        
        /// <summary>
        /// Same guards as GetScaledMidSwapPoints. It fills the inherited raw swap points (far minus
        /// near forward points), their PipsFactor-scaled and rounded value and its display text; an
        /// exception is swallowed and leaves the fields that were already set.
        /// </summary>
        private void UpdateSwapPoints(FXRateBasis FXRateBasisObj)
        {
            if (FXRateBasisObj == null || rfsQuote == null || rfsQuote.FarLegQuote == null)
                return;

            if (rfsQuote.TradeType == TradeTypes.Spot || rfsQuote.TradeType == TradeTypes.Forward)
                return;

            if (!rfsQuote.NearLeg)
                return;

            try
            {
                var points = FXRateBasisObj.GetDisplayPointsPrecision();

                swapPoints = (this.rfsQuote.FarLegQuote.ForwardPoints - this.rfsQuote.ForwardPoints);

                scaledSwapPoints = swapPoints * (decimal)FXRateBasisObj.PipsFactor;
                scaledSwapPoints = Math.Round(scaledSwapPoints, points);

                displayScaledSwapPoints = FormatterBase.Instance.GetFormattedValue(this.scaledSwapPoints, points);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the stored RFS quote, which is null after Initialize or the parameterless
        /// constructor.
        /// </summary>
        public override FXQuote FXQuoteObj
        {
            get
            {
                return rfsQuote;
            }
        }

        /// <summary>
        /// These setters only store the value and do not rebuild any display string; CopyProperties
        /// reads the matching getters of the source row.
        /// </summary>
        public override decimal SalesDealerSpotRate
        {
            get
            {
                return this.salesDealerSpotRate;
            }

            set
            {
                this.salesDealerSpotRate = value;
            }
        }

        public override decimal SalesDealerRate
        {
            get
            {
                return this.salesDealerRate;
            }

            set
            {
                this.salesDealerRate = value;
            }
        }

        public override decimal SalesDealerForwardPoints
        {
            get
            {
                return this.salesDealerForwardPoints;
            }

            set
            {
                this.salesDealerForwardPoints = value;
            }
        }

        public override string DisplaySDSpotRateBigfigure
        {
            get
            {
                return this.displaySDSpotRateBigfigure;
            }

            set
            {
                this.displaySDSpotRateBigfigure = value;
            }
        }

        public override string DisplaySDSpotRatePips
        {
            get
            {
                return this.displaySDSpotRatePips;
            }

            set
            {
                this.displaySDSpotRatePips = value;
            }
        }

        public override string DisplaySDRateBigfigure
        {
            get
            {
                return this.displaySDRateBigfigure;
            }

            set
            {
                this.displaySDRateBigfigure = value;
            }
        }

        public override string DisplaySDRatePips
        {
            get
            {
                return this.displaySDRatePips;
            }

            set
            {
                this.displaySDRatePips = value;
            }
        }

        public override string DisplaySDForwardPoints
        {
            get
            {
                return this.displaySDForwardPoints;
            }

            set
            {
                this.displaySDForwardPoints = value;
            }
        }
        
        public override decimal SalesDealerSwapPoints
        {
            get
            {
                return this.sdSwapPoints;
            }

            set
            {
                this.sdSwapPoints = value;
            }
        }
        
        public override string DisplaySDSwapPoints
        {
            get
            {
                return this.displaySDSwapPoints;
            }

            set
            {
                this.displaySDSwapPoints = value;
            }
        }
       
    }
}
