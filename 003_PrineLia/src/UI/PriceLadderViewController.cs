/*
 * Adapts the shared dealing-view controller to the price ladder by overriding base hooks. It
 * builds a ladder-specific order request builder, creates two ladder price grids, and turns a
 * grid's nonzero order amounts into a string for saved layouts. Tear-off changes go only to the
 * first grid.
 */
namespace PrineLia.UI
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// PriceLadderViewController class, inherits from DealingViewControllerBase
    /// </summary>
    public class PriceLadderViewController : DealingViewControllerBase
    {
        FullBookView fullBookView;
        public PriceLadderViewController(FullBookView ViewObj)
        {
            this.fullBookView = ViewObj;
        }

        /// <summary>
        /// Method overriden to create the order builder...
        /// </summary>
        protected override void CreateOrderRequestBuilder()
        {
            orderRequestBuilder = new PriceLadderOrderRequestBuilder();
        }

        protected override void CreatePriceGrid()
        {
            // Both grids are built with the same arguments, each with its own empty list.
            this.fxPriceGrid = new FXPriceGridLadderPro(BrameVan.Portable.GlobalData.FXIViews.PRICE_LADDER, 5, new List<String>());
            this.fxPriceGrid2 = new FXPriceGridLadderPro(BrameVan.Portable.GlobalData.FXIViews.PRICE_LADDER, 5, new List<String>());
        }

        protected override string GetAmountForLayoutDetails(FXPriceGrid FXPriceGridObj)
        {
            StringBuilder amountSb = new StringBuilder();
            // Zero amounts are skipped, so level positions are not kept: amounts A, 0, B give
            // "A;B;" with a trailing separator, and all-zero levels give an empty string.
            for (int i = 0; i < FXPriceGridObj.BookDepth; i++)
            {
                BrameVan.Portable.Finance.Amount amountObj = FXPriceGridObj.GetOrderAmount(i);
                if (amountObj.AbsoluteDecimalAmount != 0)
                {
                    amountSb.Append(amountObj.AbbreviatedAmount);
                    amountSb.Append(";");
                }
            }

            return amountSb.ToString();
        }

        /// <summary>
        /// The first grid receives the inverse of TearOffState, and the second grid is left
        /// unchanged here.
        /// </summary>
        public void ApplyTearOffStateChange(Boolean TearOffState)
        {
            (fxPriceGrid as FXPriceGridLadderPro).ApplyTearOffStateChange(!TearOffState);
        }
    }
}
