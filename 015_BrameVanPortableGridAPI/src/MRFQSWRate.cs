/*
 * Holds one side (buy or sell) of a two-leg swap quote. Update(JObject) reads that side's near,
 * far and swap points and the price-provision spreads from a JSON message into two leg objects.
 * CalculateRates then turns them into forward rates, spreaded forward rates and spreaded swap
 * points. FormatDisplayData builds display text from those results, so it shows new swap points
 * only after CalculateRates has filled SpreadedSwapPoints. Change events raised by either leg are
 * passed on through this object's own OnPropertyChanged, so a listener needs to watch only this
 * rate.
 */
using System;
using System.ComponentModel;
using BrameVan.Portable.Finance;
using BrameVan.Portable.Utils;
using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
    public class MRFQSWRate : MRFQRateEx
    {
        private MRFQLegDetails nearLeg;
        private MRFQLegDetails farLeg;
        private decimal? swapPoints;
        private decimal? spreadedSwapPoints;
        /// <summary>
        /// Shown until FormatDisplayData formats a non-null SpreadedSwapPoints value.
        /// </summary>
        private string displaySpreadedSwapPts = "--";

        public MRFQSWRate(ManualRFQRequest RequestObj, bool IsBuy)
            : base(RequestObj, IsBuy)
        {
            nearLeg = new MRFQLegDetails { LegType = MRFQLegTypes.Near };
            farLeg = new MRFQLegDetails { LegType = MRFQLegTypes.Far };

            // The legs made here are the only ones subscribed; the NearLegDetails and
            // FarLegDetails setters add no handler.
            nearLeg.PropertyChanged += OnPropertyChanged;
            farLeg.PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// Starts from this rate's side and inverts it only for the near leg when
        /// applySpreadOnNearLeg is true. For example, on the buy side with the flag set, the near
        /// leg gets false (sell side) while the far leg keeps true.
        /// </summary>
        protected override bool GetSideForApplyingSpread(MRFQLegTypes MRFQLegType)
        {
            var SideAsBool = isBuy;

            if (MRFQLegType == MRFQLegTypes.Near && applySpreadOnNearLeg != null && applySpreadOnNearLeg.Value)
            {
                SideAsBool = !SideAsBool;
            }
            return SideAsBool;
        }

        public override void Update(JObject RFQDataObj)
        {
            UpdateSpotRate(RFQDataObj);

            var nearPtsTag = "nearPts.Buy";
            var farPtsTag = "farPts.Buy";
            var swapPtTag = "swapPts.Buy";
            var farPPSPPTag = "ppFarSpreadP.Buy";
            var farPPBPTag = "ppFarSpread.Buy";
            var nearPPSPPTag = "ppNearSpreadP.Buy";
            var nearPPBPTag = "ppNearSpread.Buy";

            // The sell side reads the same fields under the ".Sell" suffix, so one message serves
            // both sides.
            if (!isBuy)
            {
                nearPtsTag = "nearPts.Sell";
                farPtsTag = "farPts.Sell";
                swapPtTag = "swapPts.Sell";
                farPPSPPTag = "ppFarSpreadP.Sell";
                farPPBPTag = "ppFarSpread.Sell";
                nearPPSPPTag = "ppNearSpreadP.Sell";
                nearPPBPTag = "ppNearSpread.Sell";
            }

            // Each field is overwritten only when its tag is present and non-null, so a partial
            // message keeps earlier values. Values go through string text in the converter's
            // default culture before decimal conversion.
            var nearPointsJV = RFQDataObj[nearPtsTag] as JValue;
            if (nearPointsJV != null && nearPointsJV.Value != null)
                nearLeg.FwdPoints = Converter.ConvertToDecimal(nearPointsJV.ToString(Converter.GetDefaultCultureInfo()));

            var farPointsJV = RFQDataObj[farPtsTag] as JValue;
            if (farPointsJV != null && farPointsJV.Value != null)
                farLeg.FwdPoints = Converter.ConvertToDecimal(farPointsJV.ToString(Converter.GetDefaultCultureInfo()));

            var swapPointsJV = RFQDataObj[swapPtTag] as JValue;
            if (swapPointsJV != null && swapPointsJV.Value != null)
                SwapPoints = Converter.ConvertToDecimal(swapPointsJV.ToString(Converter.GetDefaultCultureInfo()));

            var farPPSPPJV = RFQDataObj[farPPSPPTag] as JValue;
            if (farPPSPPJV != null && farPPSPPJV.Value != null)
                farLeg.PPFwdSpreadInPerOfFwdPoints = Converter.ConvertToDecimal(farPPSPPJV.ToString(Converter.GetDefaultCultureInfo()));

            var farPPBPJV = RFQDataObj[farPPBPTag] as JValue;
            if (farPPBPJV != null && farPPBPJV.Value != null)
                farLeg.PriceProvisionFwdSpread = Converter.ConvertToDecimal(farPPBPJV.ToString(Converter.GetDefaultCultureInfo()));

            var nearPPSPPJV = RFQDataObj[nearPPSPPTag] as JValue;
            if (nearPPSPPJV != null && nearPPSPPJV.Value != null)
                nearLeg.PPFwdSpreadInPerOfFwdPoints = Converter.ConvertToDecimal(nearPPSPPJV.ToString(Converter.GetDefaultCultureInfo()));

            var nearPPBPJV = RFQDataObj[nearPPBPTag] as JValue;
            if (nearPPBPJV != null && nearPPBPJV.Value != null)
                nearLeg.PriceProvisionFwdSpread = Converter.ConvertToDecimal(nearPPBPJV.ToString(Converter.GetDefaultCultureInfo()));

            // isPPP is read into the near leg only and copied to the far leg at the end of this
            // method.
            var isPPPJv = RFQDataObj["isPPP"] as JValue;
            if (isPPPJv != null && isPPPJv.Value != null)
                nearLeg.IsPPP = bool.Parse(RFQDataObj["isPPP"].ToString());

            // Either near-leg spread being present is enough to mark near-leg spread details as
            // received and to flip the near leg's spread side.
            if (nearLeg.PPFwdSpreadInPerOfFwdPoints != null || nearLeg.PriceProvisionFwdSpread != null) // Its to flip sides if near leg has the PP spreads
            {
                NearLegSpreadDetailsReceived = true;
                applySpreadOnNearLeg = true;
            }

            // When the far value date is on or before the spot date, the far leg's spreads are
            // ignored. Its two spread values move to the near leg, replacing any near values read
            // above, and the near leg takes the flipped side. For example, a far date equal to the
            // spot date triggers this.
            if (request.FarValueDate != null && request.SpotDate != null && request.FarValueDate <= request.SpotDate)
            {
                farLeg.IgnoreSpreads = true;
                nearLeg.PPFwdSpreadInPerOfFwdPoints = farLeg.PPFwdSpreadInPerOfFwdPoints;
                nearLeg.PriceProvisionFwdSpread = farLeg.PriceProvisionFwdSpread;
                applySpreadOnNearLeg = true;
            }

            farLeg.IsPPP = nearLeg.IsPPP;
        }

        protected override void FormatDisplayData()
        {
            base.FormatDisplayData();

            var formatter = FormatterBase.Instance;

            nearLeg.ApplyFormatting(fxRateBasisObj);
            farLeg.ApplyFormatting(fxRateBasisObj);

            if (SpreadedSwapPoints != null)
            {
                DisplaySpreadedSwapPoints = formatter.GetFormattedValue(SpreadedSwapPoints.Value,fxRateBasisObj.GetDisplayPointsPrecision());
            }
        }

        /// <summary>
        /// Copies state from another rate object after the base copy. It throws if that object is
        /// not an MRFQSWRate and returns early when its near leg is null. Swap points are copied
        /// only when non-null, but the near-leg flag is always copied.
        /// </summary>
        protected override void Update(MRFQRateEx MRFQRateExObj)
        {
            base.Update(MRFQRateExObj);

            var FXSWRateObj = MRFQRateExObj as MRFQSWRate;

            if (FXSWRateObj == null) throw new Exception("Exception at MRFQORRate.Update method. Invalid MRFQ Rate Obj");
            if (FXSWRateObj.NearLegDetails == null) return;

            nearLeg.Update(FXSWRateObj.NearLegDetails);
            farLeg.Update(FXSWRateObj.farLeg);

            if (FXSWRateObj.SwapPoints != null)
                SwapPoints = FXSWRateObj.SwapPoints.Value;

            applySpreadOnNearLeg = FXSWRateObj.applySpreadOnNearLeg;
        }

        /// <summary>
        /// Order matters: the spreaded spot comes first, the leg forward rates come from SpotRate
        /// plus each leg's points, the spread is applied per leg, and the swap points are derived
        /// last from the spreaded leg points.
        /// </summary>
        protected override void CalculateRates()
        {
            CalculateSpreadedSpotRate();

            nearLeg.FwdRate = CalculateFwdRate(SpotRate, nearLeg.FwdPoints);
            farLeg.FwdRate = CalculateFwdRate(SpotRate, farLeg.FwdPoints);

            CalculateSpreadedFwdRate(nearLeg);
            CalculateSpreadedFwdRate(farLeg);
            CalculateSpreadedSwapPoints();
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Far minus near spreaded points, with a missing value counted as 0, rounded to display
        /// precision with Math.Round's default to-even rounding. For example, 25.5 - 10.25 at
        /// precision 2 gives 15.25.
        /// </summary>
        private void CalculateSpreadedSwapPoints()
        {
            var Value = farLeg.SpreadedFwdPoints.GetValueOrDefault()-nearLeg.SpreadedFwdPoints.GetValueOrDefault();
            var precision = fxRateBasisObj.GetDisplayPointsPrecision();
            spreadedSwapPoints = Math.Round(Value, precision);
        }

        /// <summary>
        /// The setter assigns only on a reference change and raises no notification.
        /// </summary>
        public override MRFQLegDetails NearLegDetails
        {
            get
            {
                return nearLeg;
            }
            set
            {
                if (value != nearLeg)
                {
                    nearLeg=value;
                }
            }
        }

        public override MRFQLegDetails FarLegDetails
        {
            get
            {
                return farLeg;
            }
            set
            {
                if (value != farLeg)
                {
                    farLeg = value;
                }
            }
        }

        /// <summary>
        /// A null assignment is ignored, so the stored value cannot be cleared through this setter.
        /// </summary>
        public override decimal? SwapPoints
        {
            get { return swapPoints; }
            set
            {
                if (value != null)
                    swapPoints = value;
            }
        }

        /// <summary>
        /// Like SwapPoints, a null assignment leaves the last computed value in place.
        /// </summary>
        public override decimal? SpreadedSwapPoints
        {
            get { return spreadedSwapPoints; }
            set
            {
                if (value != null)
                  spreadedSwapPoints = value;
            }
        }

        public override string DisplaySpreadedSwapPoints
        {
            get { return displaySpreadedSwapPts; }
            // Raises a change notification only when the text actually differs.
            set
            {
                if (displaySpreadedSwapPts != value)
                {
                    displaySpreadedSwapPts = value;
                    OnPropertyChanged("DisplaySpreadedSwapPoints");
                }
            }
        }
    }
}
