using System;

namespace BrameVan
{
    /// <summary>
    /// Event argument for SpreadValidate class
    /// </summary>
    public class SpreadValidateEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor for SpreadValidateEventArgs class
        /// </summary>
        public SpreadValidateEventArgs()
        {
            // Error messages are shown by default; set this to false to validate without showing
            // anything in the control.
            DisplayErrorMsg = true;
        }

        /// <summary>
        /// Spread
        /// </summary>
        public decimal Spread { get; set; }

        /// <summary>
        /// Price Tier
        /// </summary>
        public int Tier { get; set; }

        /// <summary>
        /// True if Validated
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// To enable Error well not to display the error message in the control
        /// </summary>
        public bool DisplayErrorMsg { get; set; }

        /// <summary>
        /// This will denote to which spread does the above validation should be done to
        /// </summary>
        public MarketMakerSpreadTypes SpreadType { get; set; }
    }
}
