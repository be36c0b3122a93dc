using BrameVan.Portable.Utils;
using System.Globalization;

namespace PrineLia.UI
{
    /// <summary>
    /// Container for Dyn Rate FF range configuration
    /// </summary>
    public class FXIExecutionRange
    {
        /// <summary>
        /// These names are column identifiers, so renaming a value breaks any grid or lookup keyed
        /// on the old string.
        /// </summary>
        public const string COL_USE_RANGE = "columnUseMarketRange";
        public const string COL_DEALT_SIZE = "columnDealtSize";
        public const string COL_MARKET_RANGE = "columnMarketRange";
        public const string COL_FILL_AT_MKT_RANGESTR = "columnFillAtMarketRange";
        public const string COL_EXPIRY = "columnExpiry";

        /// <summary>
        /// Initializes a new instance of the <see cref="FXIExecutionRange"/> class.
        /// </summary>
        public FXIExecutionRange()
        {
            // MarketRange and Range start as a matching pair, "0" and 0; keep them in step when
            // changing either default.
            this.MarketRange = "0";
            this.Range = 0;

            // FillAtMktRangeStr and FillAtMktRange likewise start as the text and numeric forms of
            // the same zero.
            this.FillAtMktRangeStr = "0";
            this.FillAtMktRange = 0;

            this.Expiry = 0;

            // DecimalFormat is left null when the formatter returns no NumberFormatInfo, so
            // consumers must handle a null separator.
            NumberFormatInfo numberformatinfo = Formatter.GetNumberFormatInfoObj();
            if (numberformatinfo != null) this.DecimalFormat = numberformatinfo.NumberDecimalSeparator;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [use market range].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use market range]; otherwise, <c>false</c>.
        /// </value>
        public bool UseRange { get; set; }

        /// <summary>
        /// Gets or sets the size of the dealt.
        /// </summary>
        /// <value>
        /// The size of the dealt.
        /// </value>
        public string DealtSize { get; set; }

        /// <summary>
        /// Gets or sets the size of the dealt absolute.
        /// </summary>
        /// <value>
        /// The size of the dealt absolute.
        /// </value>
        public decimal DealtAbsoluteSize { get; set; }

        /// <summary>
        /// Gets or sets the market range.
        /// </summary>
        /// <value>
        /// The market range.
        /// </value>
        public string MarketRange { get; set; }

        /// <summary>
        /// Gets or sets the market range.
        /// </summary>
        /// <value>
        /// The market range.
        /// </value>
        public double Range { get; set; }

        /// <summary>
        /// Decimal GridColumnDecimalSeparator Format 
        /// </summary>
        /// <value>
        /// The market range Separator.
        /// </value>
        public string DecimalFormat { get; set; }
        
        /// <summary>
        /// Gets or sets the Auto Fill Wait Range.
        /// </summary>
        /// <value>
        /// The Auto Fill Wait Range.
        /// </value>
        public string FillAtMktRangeStr { get; set; }

        /// <summary>
        /// Gets or sets the Auto Fill Wait Range.
        /// </summary>
        /// <value>
        /// The Auto Fill Wait Range.
        /// </value>
        public double FillAtMktRange { get; set; }

        /// <summary>
        /// Gets or sets the Expiry.
        /// </summary>
        /// <value>
        /// The Expiry.
        /// </value>
        public int Expiry { get; set; }
    }
}
