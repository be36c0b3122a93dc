/*
 * Gives orders from this builder a fixed trade channel and a maximum show size of zero, both
 * overriding the price grid builder.
 */
namespace PrineLia.UI
{
    class MarketMakerPriceLadderOrderRequestBuilder : FXPriceGridOrderRequestBuilder
    {
        public MarketMakerPriceLadderOrderRequestBuilder()
        {
        }

        protected override string GetTradeChannel()
        {
            return "MM/DT/LD";
        }

        protected override decimal GetMaxShowSize()
        {
            return 0;
        }
    }
}
