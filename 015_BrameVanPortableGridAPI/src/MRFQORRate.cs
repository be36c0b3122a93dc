/*
 * Holds a single-leg outright rate for one side, buy or sell. Update reads the spot rate, then
 * copies the side's price-provision spread, forward points, percent spread and PPP flag from the
 * JSON quote into the near leg. CalculateRates builds on that data: it spreads the spot rate,
 * derives the leg's forward rate from SpotRate and the forward points, then computes the leg's
 * spread forward rate. Property changes raised by the near leg are re-raised as this object's own,
 * and the far leg is always null.
 */
using System;
using BrameVan.Portable.Utils;
using Newtonsoft.Json.Linq;
using System.ComponentModel;

namespace BrameVan.Portable.GridAPI
{
    public class MRFQORRate : MRFQRateEx
    {
        private MRFQLegDetails nearLeg;

        public MRFQORRate(ManualRFQRequest RequestObj, bool IsBuy)
            :
            base(RequestObj, IsBuy)
        {
            nearLeg = new MRFQLegDetails();
            // Re-raises each near-leg change through this rate, so listeners bound to the rate
            // also see leg updates.
            nearLeg.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
        }

        public override void Update(Newtonsoft.Json.Linq.JObject RFQDataObj)
        {
            UpdateSpotRate(RFQDataObj);

            // Keys default to the buy side and are switched below when isBuy is false, for example
            // otrPts.Buy becomes otrPts.Sell.
            string ppSpreadKey = "ppOtrSpread.Buy";
            string fwdPointsKey = "otrPts." + "Buy";
            string ppSpreadInPercentKey = "ppOtrSpreadP.Buy";

            if (!isBuy)
            {
                ppSpreadKey = "ppOtrSpread.Sell";
                fwdPointsKey = "otrPts." + "Sell";
                ppSpreadInPercentKey = "ppOtrSpreadP.Sell";
            }

            JValue value = RFQDataObj[ppSpreadKey] as JValue;
            // A missing key or a JSON null leaves the leg's previous value unchanged, so a partial
            // quote keeps the earlier data.
            if (value != null && value.Value != null)
            {
                nearLeg.PriceProvisionFwdSpread = Converter.ConvertToDecimal(value.ToString(Converter.GetDefaultCultureInfo()));
            }

            value = RFQDataObj[fwdPointsKey] as JValue;
            if (value != null && value.Value != null)
            {
                nearLeg.FwdPoints = Converter.ConvertToDecimal(value.ToString(Converter.GetDefaultCultureInfo()));
            }

            value = RFQDataObj[ppSpreadInPercentKey] as JValue;
            if (value != null && value.Value != null)
            {
                nearLeg.PPFwdSpreadInPerOfFwdPoints = Converter.ConvertToDecimal(value.ToString(Converter.GetDefaultCultureInfo()));
            }

            // isPPP is the same key for both sides.
            value = RFQDataObj["isPPP"] as JValue;
            if (value != null && value.Value != null)
            {
                nearLeg.IsPPP = bool.Parse(RFQDataObj["isPPP"].ToString());
            }
        }

        protected override void FormatDisplayData()
        {
            base.FormatDisplayData();
            FormatterBase formatter = FormatterBase.Instance;
            
            nearLeg.ApplyFormatting(fxRateBasisObj);
        }

        /// <summary>
        /// Copies another outright rate into this one. The base copy runs first, so a rate of any
        /// other type throws only after base fields have already changed; a source with a null near
        /// leg skips just the leg copy.
        /// </summary>
        protected override void Update(MRFQRateEx MRFQRateExObj)
        {
            base.Update(MRFQRateExObj);
            MRFQORRate orRate = MRFQRateExObj as MRFQORRate;
            if (orRate == null)
            {
                throw new Exception("Exception at MRFQORRate.Update method. Invalid MRFQ Rate Obj");
            }
            if (orRate.NearLegDetails == null)
            {
                return;
            }
            nearLeg.Update(orRate.NearLegDetails);
        }

        protected override void CalculateRates()
        {
            // Order matters: the spread spot step runs first, FwdRate must be set before
            // CalculateSpreadedFwdRate reads the leg.
            CalculateSpreadedSpotRate();
            nearLeg.FwdRate = CalculateFwdRate(SpotRate, nearLeg.FwdPoints);
            CalculateSpreadedFwdRate(nearLeg);
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged(e.PropertyName);
        }

        public override MRFQLegDetails NearLegDetails
        {
            get { return nearLeg; }
            set { }
        }

        public override MRFQLegDetails FarLegDetails
        {
            // An outright has no far leg.
            get { return null; }
            set { }
        }
    }
}
