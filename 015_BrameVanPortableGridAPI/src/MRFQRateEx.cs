/*
 * Abstract base for one side, buy or sell, of a manual RFQ quote: it keeps the spot, market and
 * spread values, derives spreaded spot and forward rates, and formats them for display. The
 * constructor fixes the side and looks up the FXRateBasis for the request's currency pair, which
 * every later calculation and format depends on. Subclasses parse incoming JSON in
 * Update(JObject), can use UpdateSpotRate to read the side's spot fields, and implement
 * CalculateRates with the spread helpers on their NearLegDetails and FarLegDetails. UpdateRates
 * merges values from another instance, recalculates, then reformats, and the Display text setters
 * notify bound views when text changes.
 */
using BrameVan.Portable.Finance;
using BrameVan.Portable.MathUtils;
using BrameVan.Portable.Utils;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace BrameVan.Portable.GridAPI
{
    public abstract class MRFQRateEx : INotifyPropertyChanged
    {
        #region Private Veriables
        private PropertyChangedEventHandler _propertyChanged;

        protected decimal? priceProvisionSpotSpread;

        protected decimal? spotRate;

        protected decimal? marketRate;

        protected bool isBuy;
        /// <summary>
        /// Obtained in the constructor with an "as" cast, so it stays null if the formatter returns
        /// a basis of another type.
        /// </summary>
        protected FXRateBasis fxRateBasisObj;
        protected ManualRFQRequest request;
        /// <summary>
        /// Not read or written by any code in this class.
        /// </summary>
        protected bool? applySpreadOnNearLeg;
        protected RateComponents displaySpotRateCompnents = default(RateComponents);

        protected string displaySpotRate = "--";
        protected string displayMarketRate = "--";
        protected RateComponents displayMarketRateCompnents = default(RateComponents);

        protected string displaySpreadedSpotRate = "--";
        protected RateComponents displaySpreadedSpotRateCompnents = default(RateComponents);

        #endregion

        #region Constructors
        /// <summary>
        /// Needs RequestObj non-null, since its CcyPair is read at once to fetch the rate basis.
        /// </summary>
        public MRFQRateEx(ManualRFQRequest RequestObj, bool IsBuy)
        {
            request = RequestObj;
            isBuy = IsBuy;
            fxRateBasisObj = FormatterBase.Instance.GetFXRateBasis(request.CcyPair) as FXRateBasis;
        }
        #endregion

        #region abstract methods
        public abstract void Update(JObject RFQDataObj);
        #endregion

        #region abstract properties
        public abstract MRFQLegDetails NearLegDetails { get; set; }

        public abstract MRFQLegDetails FarLegDetails { get; set; }
        #endregion

        #region virtual properties
        public virtual bool NearLegSpreadDetailsReceived { get; set; }
        #endregion


        #region public properties
        /// <summary>
        /// Default has no swap points: the getter returns null and the setter discards the value,
        /// so only an overriding subclass stores one.
        /// </summary>
        public virtual decimal? SwapPoints
        {
            get { return null; }
            set { }
        }

        public virtual decimal? SpreadedSwapPoints
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// Default always shows "--"; assignments are discarded unless a subclass overrides.
        /// </summary>
        public virtual String DisplaySpreadedSwapPoints
        {
            get { return "--"; }
            set { }
        }

        public decimal? MarketRate
        {
            get { return marketRate; }
            set
            {
                if (marketRate != value)
                {
                    marketRate = value;
                }
            }
        }

        public decimal? SpotRate
        {
            get
            {
                return spotRate;
            }
            set
            {
                if (spotRate != value)
                {
                    spotRate = value;
                }
            }
        }

        public decimal? PriceProvisionSpotSpread
        {
            get
            {
                return priceProvisionSpotSpread;
            }
            set
            {
                if (priceProvisionSpotSpread != value)
                {
                    priceProvisionSpotSpread = value;
                }
            }
        }

        /// <summary>
        /// Set only by CalculateSpreadedSpotRate; CalculateSpreadedFwdRate returns early while it
        /// is null.
        /// </summary>
        public decimal? SpreadedSpotRate { get; set; }

        /// <summary>
        /// Display text setters raise PropertyChanged only when the string differs from the current
        /// one.
        /// </summary>
        public string DisplayMarketRate
        {
            get { return displayMarketRate; }
            set
            {
                if (displayMarketRate != value)
                {
                    displayMarketRate = value;
                    OnPropertyChanged("DisplayMarketRate");
                }
            }
        }
        public string DisplaySpotRate
        {
            get { return displaySpotRate; }
            set
            {
                if (displaySpotRate != value)
                {
                    displaySpotRate = value;
                    OnPropertyChanged("DisplaySpotRate");
                }
            }
        }

        public string DisplaySpreadedSpotRate
        {
            get { return displaySpreadedSpotRate; }
            set
            {
                if (displaySpreadedSpotRate != value)
                {
                    displaySpreadedSpotRate = value;
                    OnPropertyChanged("DisplaySpreadedSpotRate");
                }
            }
        }

        public RateComponents DisplaySpreadedSpotRateCompnents
        {
            get { return displaySpreadedSpotRateCompnents; }
        }

        public RateComponents DisplayMarketRateCompnents
        {
            get { return displayMarketRateCompnents; }
        }

        public RateComponents DisplaySpotRateCompnents
        {
            get { return displaySpotRateCompnents; }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Reformats the current values without recalculating them.
        /// </summary>
        public void ApplyFormatting()
        {
            FormatDisplayData();
        }
        /// <summary>
        /// Order matters: values are merged first, rates are derived from the merged inputs, and
        /// formatting runs last so the display text reflects the new rates.
        /// </summary>
        public void UpdateRates(MRFQRateEx MRFQRateExObj)
        {
            Update(MRFQRateExObj);
            CalculateRates();
            FormatDisplayData();
        }
        #endregion

        #region Protected methods

        protected abstract void CalculateRates();

        /// <summary>
        /// Formats spot, market and spreaded spot rates with the pair's precision; a null rate
        /// keeps its previous text. The component fields are written directly, so they raise no
        /// PropertyChanged.
        /// </summary>
        protected virtual void FormatDisplayData()
        {
            FormatterBase Formatter = FormatterBase.Instance;
            if (SpotRate != null)
            {
                DisplaySpotRate = Formatter.GetFormattedPrice(spotRate.Value, fxRateBasisObj.CcyPairString, true);
                displaySpotRateCompnents = BrameVan.Portable.Finance.Utils.GetFormattedSpotRateComponents(spotRate.Value, fxRateBasisObj, true, 0);
            }

            if (MarketRate != null)
            {
                DisplayMarketRate = Formatter.GetFormattedPrice(marketRate.Value, fxRateBasisObj.CcyPairString, true);
                displayMarketRateCompnents = BrameVan.Portable.Finance.Utils.GetFormattedSpotRateComponents(marketRate.Value, fxRateBasisObj, true, 0);
            }

            if (SpreadedSpotRate != null)
            {
                DisplaySpreadedSpotRate = Formatter.GetFormattedPrice(SpreadedSpotRate.Value, fxRateBasisObj.CcyPairString, true);
                displaySpreadedSpotRateCompnents = BrameVan.Portable.Finance.Utils.GetFormattedSpotRateComponents(SpreadedSpotRate.Value, fxRateBasisObj, true, 0);
            }
        }

        /// <summary>
        /// Merge step used by UpdateRates: rates and the spot spread are copied only when non-null,
        /// while NearLegSpreadDetailsReceived is always taken from the source. A null argument
        /// throws, since its properties are read without a check.
        /// </summary>
        protected virtual void Update(MRFQRateEx MRFQRateExObj)
        {
            if (MRFQRateExObj.SpotRate != null)
            {
                SpotRate = MRFQRateExObj.SpotRate.Value;
            }
            if (MRFQRateExObj.MarketRate != null)
            {
                MarketRate = MRFQRateExObj.MarketRate.Value;
            }
            if (MRFQRateExObj.PriceProvisionSpotSpread != null)
            {
                PriceProvisionSpotSpread = MRFQRateExObj.PriceProvisionSpotSpread.Value;
            }
            NearLegSpreadDetailsReceived = MRFQRateExObj.NearLegSpreadDetailsReceived;
        }

        /// <summary>
        /// Chooses the JSON keys for this side, e.g. "spotRate.Buy" or "spotRate.Sell". The JObject
        /// indexer treats each key as one property name including the dot, not as a path. A missing
        /// key, a non-value token or a JSON null leaves the current value unchanged; values are
        /// converted through text in the converter's default culture.
        /// </summary>
        protected void UpdateSpotRate(JObject RFQDataObj)
        {

            string spotRateBuyNode = "spotRate.Buy";
            string marketRateBuyNOde = "marketRate.Buy";
            string ppSpotSpreadBuyNode = "ppSpotSpread.Buy";
            if (!isBuy)
            {
                spotRateBuyNode = "spotRate.Sell";
                marketRateBuyNOde = "marketRate.Sell";
                ppSpotSpreadBuyNode = "ppSpotSpread.Sell";
            }

            JValue SpotRateObj = RFQDataObj[spotRateBuyNode] as JValue;
            if (SpotRateObj != null && SpotRateObj.Value != null)
            {
                SpotRate = Converter.ConvertToDecimal(SpotRateObj.ToString(Converter.GetDefaultCultureInfo()));
            }

            JValue MarketRateObj = RFQDataObj[marketRateBuyNOde] as JValue;
            if (MarketRateObj != null && MarketRateObj.Value != null)
            {
                MarketRate = Converter.ConvertToDecimal(MarketRateObj.ToString(Converter.GetDefaultCultureInfo()));
            }

            JValue PriceProvisionSpotSpreadObj = RFQDataObj[ppSpotSpreadBuyNode] as JValue;
            if (PriceProvisionSpotSpreadObj != null && PriceProvisionSpotSpreadObj.Value != null)
            {
                PriceProvisionSpotSpread = Converter.ConvertToDecimal(PriceProvisionSpotSpreadObj.ToString(Converter.GetDefaultCultureInfo()));
            }

        }

        /// <summary>
        /// The spot spread, converted by GetAbsolutePips (0 when unset), is subtracted on the buy
        /// side and added on the sell side, then rounded to spot precision with a different
        /// MathUtil.round mode for each side. For example, if the margin converts to 0.0002, a buy
        /// spot of 1.2345 gives 1.2343 and a sell gives 1.2347. A null spot leaves the spreaded
        /// spot null.
        /// </summary>
        protected void CalculateSpreadedSpotRate()
        {
            if (spotRate != null)
            {
                Decimal SpreadMargin = Finance.Utils.GetAbsolutePips(priceProvisionSpotSpread ?? 0, fxRateBasisObj.CcyPairString);

                if (isBuy)
                {
                    SpreadedSpotRate = spotRate.Value - SpreadMargin;

                    SpreadedSpotRate = MathUtil.round(SpreadedSpotRate.Value, fxRateBasisObj.SpotPrecision, 3);
                }
                else
                {
                    SpreadedSpotRate = spotRate.Value + SpreadMargin;

                    SpreadedSpotRate = MathUtil.round(SpreadedSpotRate.Value, fxRateBasisObj.SpotPrecision, 2);
                }
            }
            else
            {
                SpreadedSpotRate = spotRate;
            }
        }

        /// <summary>
        /// Returns null when the spot is null, the spot itself when the points are null, and
        /// otherwise spot plus the points converted by GetAbsolutePips.
        /// </summary>
        protected decimal? CalculateFwdRate(decimal? SpotRateObj, decimal? PointsObj)
        {
           

            decimal? FrdRate;

            FrdRate = null;
            if (SpotRateObj != null)
            {
                if (PointsObj != null)
                {
                    decimal DecPoints = Finance.Utils.GetAbsolutePips(PointsObj.Value, fxRateBasisObj.CcyPairString);
                    FrdRate = SpotRateObj.Value + DecPoints;
                }
                else
                {
                    FrdRate = SpotRateObj.Value;
                }
            }
            else
            {
                FrdRate = null;
            }
            return FrdRate;
        }

        /// <summary>
        /// Returns the spread to apply to a leg's forward points, already converted by
        /// GetAbsolutePips; a null leg or IgnoreSpreads gives 0.
        /// </summary>
        protected decimal GetAbsoluteFwdPointsSpread(MRFQLegDetails MRFQLegDetailsObj)
        {
            decimal AbsoluteFwdPointsSpread = 0;
            if (MRFQLegDetailsObj == null || MRFQLegDetailsObj.IgnoreSpreads)
            {
                return AbsoluteFwdPointsSpread;
            }

            // In PPP mode the spread is a fraction of the points: for example FwdPoints of -40
            // with PPFwdSpreadInPerOfFwdPoints of 0.05 gives 2. That value is written back into
            // the leg's PriceProvisionFwdSpread before conversion and rounding to forward
            // precision. If either input is zero or null the result is 0 and the leg is left
            // unchanged.
            if (MRFQLegDetailsObj.IsPPP)
            {
                decimal CalSpreadMargin;
                if (MRFQLegDetailsObj.FwdPoints.GetValueOrDefault() != 0 && MRFQLegDetailsObj.PPFwdSpreadInPerOfFwdPoints.GetValueOrDefault() != 0)
                {
                    CalSpreadMargin = Math.Abs(MRFQLegDetailsObj.FwdPoints.Value) * MRFQLegDetailsObj.PPFwdSpreadInPerOfFwdPoints.Value;
                    MRFQLegDetailsObj.PriceProvisionFwdSpread = CalSpreadMargin;
                    AbsoluteFwdPointsSpread = Finance.Utils.GetAbsolutePips(CalSpreadMargin, fxRateBasisObj.CcyPairString);
                    AbsoluteFwdPointsSpread = Math.Round(AbsoluteFwdPointsSpread, fxRateBasisObj.GetForwardRatePrecision());
                }
            }
            else
            {
                // Otherwise the leg's own PriceProvisionFwdSpread is used, 0 when unset, with no
                // extra rounding.
                AbsoluteFwdPointsSpread = Finance.Utils.GetAbsolutePips(MRFQLegDetailsObj.PriceProvisionFwdSpread ?? 0, fxRateBasisObj.CcyPairString);
            }

            return AbsoluteFwdPointsSpread;
        }

        /// <summary>
        /// Needs CalculateSpreadedSpotRate to have run first; with no spreaded spot the leg is left
        /// untouched. On the side chosen by GetSideForApplyingSpread, the spread is subtracted from
        /// the converted points for buy and added for sell. The margin is added to the spreaded
        /// spot and rounded to forward precision. For example, converted points 0.0040 and spread
        /// 0.0002 give a buy margin of 0.0038, so a spreaded spot of 1.2343 becomes 1.2381.
        /// </summary>
        protected void CalculateSpreadedFwdRate(MRFQLegDetails MRFQLegDetailsObj)
        {
            if (SpreadedSpotRate == null)
            {
                return;
            }
            decimal AbsoluteFwdPointsSpread = GetAbsoluteFwdPointsSpread(MRFQLegDetailsObj);
            decimal AbsFwdPoints = Finance.Utils.GetAbsolutePips(MRFQLegDetailsObj.FwdPoints ?? 0, fxRateBasisObj.CcyPairString);
            decimal Margin = 0;
            bool IsBUyApplySpread = GetSideForApplyingSpread(MRFQLegDetailsObj.LegType);

            if (IsBUyApplySpread)
            {
                Margin = AbsFwdPoints - AbsoluteFwdPointsSpread;
                MRFQLegDetailsObj.SpreadedFwdRate = SpreadedSpotRate + Margin;
                MRFQLegDetailsObj.SpreadedFwdRate = MathUtil.round((MRFQLegDetailsObj.SpreadedFwdRate).Value, fxRateBasisObj.GetForwardRatePrecision(), 3);
            }
            else
            {
                Margin = AbsFwdPoints + AbsoluteFwdPointsSpread;
                MRFQLegDetailsObj.SpreadedFwdRate = SpreadedSpotRate + Margin;
                MRFQLegDetailsObj.SpreadedFwdRate = MathUtil.round((MRFQLegDetailsObj.SpreadedFwdRate).Value, fxRateBasisObj.GetForwardRatePrecision(), 2);
            }
            // The same margin, converted back to points, becomes the leg's SpreadedFwdPoints, so
            // rate and points stay consistent.
            MRFQLegDetailsObj.SpreadedFwdPoints = Finance.Utils.GetForwardPointsInPips(Margin, fxRateBasisObj);
        }



        /// <summary>
        /// Default uses the quote's side for every leg; subclasses can override it to choose a side
        /// per leg type.
        /// </summary>
        protected virtual bool GetSideForApplyingSpread(MRFQLegTypes MRFQLegType)
        {
            return isBuy;
        }

        /// <summary>
        /// Raises PropertyChanged with the given name when at least one handler is attached; the
        /// Display text setters call it.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion


        #region Events
        /// <summary>
        /// Explicit accessors store subscribers in _propertyChanged for OnPropertyChanged to
        /// invoke.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        #endregion
    }
}
