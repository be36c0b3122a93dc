/*
 * A quote variant of FXQuote that marks itself as the near leg and blanks out the amount, rate and
 * far-leg members. Each overridden getter returns a fixed zero, or null for FarLegQuote, and each
 * overridden setter discards its value. Writing 1.2345 to SpotRate and reading it back still gives
 * 0.
 */
#region Using Directives


#endregion

namespace BrameVan.Portable.GridAPI
{
    public class ESPQuote : FXQuote
    {
        public ESPQuote()
        {
            this.NearLeg = true;
        }

        public override decimal DealtAmount
        {
            get
            {
                return 0.0M;
            }
            set { }
        }

        public override decimal SettledAmount
        {
            get
            {
                return 0.0M;
            }
            set { }
        }

        public override decimal SpotRate
        {
            get
            {
                return 0.0M;
            }
            set{}
        }

        public override decimal ForwardPoints
        {
            get
            {
                return 0.0M;
            }
            set { }
        }

        public override decimal MidRate
        {
            get
            {
                return 0.0M;
            }
            set { }
        }

        public override FXQuote FarLegQuote
        {
            get
            {
                return null;
            }
            set { }
        }
    }
}
