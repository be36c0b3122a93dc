/*
 * Holds a spot-only rate. Update reads just the spot rate from the JSON quote, and CalculateRates
 * only spreads that spot rate, while formatting and copying defer entirely to the base class. The
 * far leg is always null.
 */
using BrameVan.Portable.Utils;
using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
    public class MRFQSPRate : MRFQRateEx
    {
        private MRFQLegDetails nearLeg;

        public MRFQSPRate(ManualRFQRequest RequestObj, bool IsBuy)
            :
            base(RequestObj, IsBuy)
        {
            // Created empty so NearLegDetails never returns null; nothing in this class fills it.
            nearLeg = new MRFQLegDetails();
        }

        public override void Update(Newtonsoft.Json.Linq.JObject RFQDataObj)
        {
            UpdateSpotRate(RFQDataObj);
        }
        
        protected override void FormatDisplayData()
        {
            base.FormatDisplayData();
        }

        protected override void Update(MRFQRateEx MRFQRateExObj)
        {
            base.Update(MRFQRateExObj);
        }

        protected override void CalculateRates()
        {
            CalculateSpreadedSpotRate();
        }

        public override MRFQLegDetails NearLegDetails
        {
            get { return nearLeg; }
            set { }
        }

        public override MRFQLegDetails FarLegDetails
        {
            get { return null; }
            set { }
        }
    }
}
