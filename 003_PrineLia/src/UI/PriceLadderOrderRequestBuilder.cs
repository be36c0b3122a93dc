/*
 * Overrides only the price grid builder's trade channel, always returning one fixed string.
 */
namespace PrineLia.UI
{
    internal class PriceLadderOrderRequestBuilder : FXPriceGridOrderRequestBuilder
    {
        public PriceLadderOrderRequestBuilder()
            : base()
        {
        }

        protected override string GetTradeChannel() {
            return "OCX/DT/LD";
        }
    }
}
