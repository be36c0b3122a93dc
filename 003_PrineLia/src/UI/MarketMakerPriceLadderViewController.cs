namespace PrineLia.UI
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    using BrameVan.Common.RefData;
    using BrameVan.Portable.Utils;
    using BrameVan.Portable.GlobalData;
    using BrameVan.Portable.GridAPI;

    /// <summary>
    /// Implements methods to perform MarketMaker Price Ladder View function and interaction.
    /// </summary>
    public class MarketMakerPriceLadderViewController : DealingViewControllerBase
    {
        private FXMarketMakerLadderView ladderView;

        /// <summary>
        /// Initializes a new instance of the <see cref="MarketMakerPriceLadderViewController"/> class.
        /// </summary>
        /// <param name="ViewObj">The owning ladder view.</param>
        public MarketMakerPriceLadderViewController(FXMarketMakerLadderView ViewObj)
            : base()
        {
            // May be null, as in FXMarketMakerLadderView.Initialize.
            this.ladderView = ViewObj;
        }
       
        /// <summary>
        /// Creates OrderRequestBuilder object.
        /// </summary>
        protected override void CreateOrderRequestBuilder()
        {
            this.orderRequestBuilder = new MarketMakerPriceLadderOrderRequestBuilder();
        }
                
        /// <summary>
        /// Creates and initializes price grid.
        /// </summary>
        protected override void CreatePriceGrid()
        { 
            // Runs from the base constructor, before this class's constructor body sets
            // ladderView, so it must not depend on ladderView.
            this.fxPriceGrid = new FXMarketMakerPriceGridLadder(FXIViews.MarketMakerPriceLadderView, 5, new List<string>());
        }

        protected override string GetAmountForLayoutDetails(FXPriceGrid FXPriceGridObj)
        {
            // The ladder saves no dealt amount, so its restored layout has an empty amount and
            // RestoreLayout skips formatting.
            return string.Empty;
        }        
    }
}
