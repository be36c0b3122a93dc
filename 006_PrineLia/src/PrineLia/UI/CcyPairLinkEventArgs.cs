using System;

using BrameVan.Portable.GlobalData;

namespace PrineLia.UI
{
    /// <summary>
    /// Represents the event data for the Currency Pair actioned event
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    public class CcyPairLinkEventArgs : EventArgs
    {
        /// <summary>
        /// The CCY pair
        /// </summary>
        private string ccyPair;
        /// <summary>
        /// The FXI view
        /// </summary>
        private FXIViews fxiView;
        /// <summary>
        /// The panel link
        /// </summary>
        private PanelLinks panelLink;

        /// <summary>
        /// Initializes a new instance of the <see cref="CcyPairLinkEventArgs" /> class.
        /// </summary>
        /// <param name="CcyPair">The CCY pair.</param>
        /// <param name="DealingView">The dealing view.</param>
        /// <param name="PanelLinkType">Type of the panel link.</param>
        public CcyPairLinkEventArgs(string CcyPair, FXIViews DealingView, PanelLinks PanelLinkType)
        {
            // All three values are fixed here. The properties have no setters, so every handler of
            // one event sees the same pair, view and link.
            ccyPair = CcyPair;
            fxiView = DealingView;
            panelLink = PanelLinkType;
        }

        /// <summary>
        /// Gets the name of the CCY pair.
        /// </summary>
        /// <value>
        /// The name of the CCY pair.
        /// </value>
        public string CcyPairName
        {
            get
            {
                // Passed through unchecked from the constructor, so this may be null or empty.
                return ccyPair;
            }
        }

        /// <summary>
        /// Gets the FXI view.
        /// </summary>
        /// <value>
        /// The FXI view.
        /// </value>
        public FXIViews FXIView
        {
            get
            {
                return fxiView;
            }
        }

        /// <summary>
        /// Gets the type of the panel link.
        /// </summary>
        /// <value>
        /// The type of the panel link.
        /// </value>
        public PanelLinks PanelLink
        {
            get
            {
                return panelLink;
            }
        }
    }
}
