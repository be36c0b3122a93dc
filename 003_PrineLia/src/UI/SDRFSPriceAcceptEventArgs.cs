using System;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;

namespace PrineLia.UI
{
    /// <summary>
    /// SDRFSPriceAcceptEventArgs
    /// </summary>
    class SDRFSPriceAcceptEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the customer price.
        /// </summary>
        /// <value>
        /// The customer price.
        /// </value>
        public decimal CustomerPrice { get; set; }

        /// <summary>
        /// Gets or sets the spot spread.
        /// </summary>
        /// <value>
        /// The spot spread.
        /// </value>
        public decimal? SpotSpread { get; set; }

        /// <summary>
        /// Gets or sets the forward spread.
        /// </summary>
        /// <value>
        /// The forward spread.
        /// </value>
        public decimal? ForwardSpread { get; set; }

        /// <summary>
        /// Gets or sets the far leg forward spread.
        /// </summary>
        /// <value>
        /// The far leg forward spread.
        /// </value>
        public decimal? FarLegForwardSpread { get; set; }

        /// <summary>
        /// Gets or sets the trade side.
        /// </summary>
        /// <value>
        /// The trade side.
        /// </value>
        public RFSTradeSides TradeSide { get; set; }

        /// <summary>
        /// Gets or sets the quote id.
        /// </summary>
        /// <value>
        /// The quote id.
        /// </value>
        public string QuoteId { get; set; }

        /// <summary>
        /// Gets or sets the provider.
        /// </summary>
        /// <value>
        /// The provider.
        /// </value>
        public string Provider { get; set; }

        /// <summary>
        /// Gets or sets the FX i view.
        /// </summary>
        /// <value>
        /// The FX i view.
        /// </value>
        public FXIViews FXIView { get; set; }

        /// <summary>
        /// Gets or sets the npft. The NPFT field for far leg
        /// </summary>
        public bool? NPFT { get; set; }

        /// <summary>
        /// Gets or sets the sft. The SFT field for far leg
        /// </summary>
        public bool? SFT { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [is sales rate wrose than customer rate].
        /// </summary>
        /// <value>
        /// <c>true</c> if [is sales rate wrose than customer rate]; otherwise, <c>false</c>.
        /// </value>
        public bool IsSalesRateWroseThanCustomerRate { get; set; }
    }
}
