using System.Xml.Serialization;
using BrameVan.Common.RefData;
using BrameVan.Portable.Finance;
using BrameVan.Portable.Utils;

namespace BrameVan.Common.RefData
{
    /// <summary>
    /// This class will hold various tenor specific settings per currency pair.
    /// Each FXICcyPairOptions will have the default FXITenorOptions and a sepcifi FXITenorOptions
    /// for each tenor (if available)
    /// </summary>
    public class FXITenorOptions
    {
        /// <summary>
        /// Holds the tenor name
        /// </summary>
        private string tenorName;

        /// <summary>
        /// specific the dealt currency of this currency pair
        /// </summary>
        private string dealtCurrency;

        /// <summary>
        /// Specifies what the last traded of bid order size in this currency pair tenor
        /// </summary>
        private string lastDealtBidSize;

        /// <summary>
        /// Specifies what the last traded of offer order size in this currency pair tenor
        /// </summary>
        private string lastDealtOfferSize;

        /// <summary>
        /// Last Order size selected for the bid side by the user
        /// </summary>
        private string lastBidOrderSize;

        /// <summary>
        /// Last Order size selected for the Offer side by the user
        /// </summary>
        private string lastOfferOrderSize;

        /// <summary>
        /// Default constructor
        /// </summary>
        public FXITenorOptions()
        {
            // Every field starts as an empty string rather than null, so a deserialised or blank
            // instance gives callers non-null sizes.
            tenorName = string.Empty;
            dealtCurrency = string.Empty;
            lastDealtBidSize = string.Empty;
            lastDealtOfferSize = string.Empty;
            lastBidOrderSize = string.Empty;
            lastOfferOrderSize = string.Empty;
        }

        /// <summary>
        /// Constructor to initialize FXITenorOptions
        /// </summary>
        /// <param name="TenorName">TenorName</param>
        /// <param name="FXICcyPairOptionsObj">FXICcyPairOptions</param>
        public FXITenorOptions(string TenorName, FXICcyPairOptions FXICcyPairOptionsObj)
        {
            // Used when GetFXITenorOptions creates a tenor on first use. Throws if the parent or
            // its panel options are null.
            tenorName = TenorName;
            // Reading DealtCurrency here can fill in and cache the parent's dealt currency as a
            // side effect.
            dealtCurrency = FXICcyPairOptionsObj.DealtCurrency;
            lastDealtBidSize = FXICcyPairOptionsObj.PricePanelOptionsObj.LastDealtBidSize;
            lastDealtOfferSize = FXICcyPairOptionsObj.PricePanelOptionsObj.LastDealtOfferSize;
            // Both order sides start from the single order-panel default size; only later user
            // choices make bid and offer differ.
            lastBidOrderSize = FXICcyPairOptionsObj.OrderPanelOptionsObj.DefaultSize;
            lastOfferOrderSize = FXICcyPairOptionsObj.OrderPanelOptionsObj.DefaultSize;
        }

        /// <summary>
        /// Gives a copy whose sizes can change without touching this instance; every field is a
        /// string, so a memberwise copy holds nothing shared that can change.
        /// </summary>
        public FXITenorOptions Clone()
        {
            return (FXITenorOptions)this.MemberwiseClone();
        }

        /// <summary>
        /// Replaces the decimal indicator in the stored size values
        /// </summary>
        public void ConvertDecimalSeparator()
        {
            // The sizes are stored as text, so the decimal indicator is rewritten in place; this
            // covers values saved under another decimal separator.
            lastDealtBidSize = Formatter.ReplaceDecimalIndicator(lastDealtBidSize);
            lastDealtOfferSize = Formatter.ReplaceDecimalIndicator(lastDealtOfferSize);
            lastBidOrderSize = Formatter.ReplaceDecimalIndicator(lastBidOrderSize);
            lastOfferOrderSize = Formatter.ReplaceDecimalIndicator(lastOfferOrderSize);
        }

        /// <summary>
        /// Get or Set the Tenor
        /// </summary>
        public string TenorName
        {
            get { return tenorName; }
            set { tenorName = value; }
        }

        /// <summary>
        /// Get or Set the dealt currency of this currency pair
        /// </summary>
        public string DealtCurrency
        {
            get { return dealtCurrency; }
            set { dealtCurrency = value; }
        }

        /// <summary>
        /// Get or Set the last traded bid order size.
        /// </summary>
        public string LastDealtBidSize
        {
            get { return lastDealtBidSize; }
            set { lastDealtBidSize = value; }
        }

        /// <summary>
        /// Get or Set the last traded offer order size.
        /// </summary>
        public string LastDealtOfferSize
        {
            get { return lastDealtOfferSize; }
            set { lastDealtOfferSize = value; }
        }

        /// <summary>
        /// Get or Set the last selected bid order size.
        /// </summary>
        public string LastBidOrderSize
        {
            get { return lastBidOrderSize; }
            set { lastBidOrderSize = value; }
        }

        /// <summary>
        /// Get or Set the last selected offer order size.
        /// </summary>
        public string LastOfferOrderSize
        {
            get { return lastOfferOrderSize; }
            set { lastOfferOrderSize = value; }
        }
    }
}
