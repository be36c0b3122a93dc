/*
 * Specialises the dealing view controller for the full book view by supplying a full-book order
 * request builder and full-book price grids through the base class's Create overrides, and by
 * reading the layout amount from the order amount combo.
 */
using BrameVan.Portable.Utils;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace PrineLia.UI
{
    public class FullBookViewController : DealingViewControllerBase
    {
        private FullBookView fullBookView;

        public FullBookViewController(FullBookView ViewObj)
        {
            fullBookView = ViewObj;
        }

        public FXPriceGridFullBook PriceGrid { get; set; }

        #region Protected MEthods

        protected override void CreateOrderRequestBuilder()
        {
            orderRequestBuilder = new FullBookOrderRequestBuilder();
        }

        /// <summary>
        /// PriceGrid and fxPriceGrid refer to the same instance, while fxPriceGrid2 is a separate
        /// instance; both start with empty lists.
        /// </summary>
        protected override void CreatePriceGrid()
        {
            PriceGrid = new FXPriceGridFullBook(new List<string>());
            fxPriceGrid = PriceGrid;

            fxPriceGrid2 = new FXPriceGridFullBook(new List<string>());
        }

       

        /// <summary>
        /// Returns the order amount combo text with its formatting removed by FormatterBase.
        /// </summary>
        protected override  string GetAmountForLayoutDetails(FXPriceGrid FXPriceGridObj)
        {
            return FormatterBase.Instance.GetUnFormattedAmount(FXPriceGridObj.OrderAmountCombo.Text);
        }

        #endregion

    }
}
