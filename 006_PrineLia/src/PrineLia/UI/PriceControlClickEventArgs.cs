using System;

using PrineLia.UI;

namespace PrineLia.UI
{
    /// <summary>
    /// Represents the data for the event raised when price control is clicked
    /// </summary>
    public class PriceControlClickEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the clicked price control
        /// </summary>
        public FXPriceControlBase FXPriceControlBase { get; set; }

        /// <summary>
        /// Gets or sets parent price grid of the clicked control
        /// </summary>
        public FXPriceGrid FXPriceGridObj { get; set; }

    }

    /// <summary>
    /// Represents the data for the event raised when rfs price control is clicked
    /// </summary>
    public class RFSPriceControlClickEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the clicked price control
        /// </summary>
        public FXPriceControlBase FXPriceControlBase { get; set; }

        /// <summary>
        /// Gets or sets the true if its NPFT order otherwise false.
        /// </summary>
        public bool? NPFT { get; set; }

        /// <summary>
        /// Like NPFT, this stays null unless the raiser sets it, and null is distinct from false.
        /// </summary>
        public bool? SFT { get; set; }
    }
}
