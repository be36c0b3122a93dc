using System.Windows.Controls;

namespace PrineLia.UI
{
    /// <summary>
    /// Whenever a new quote line is generated, there are some information associated with the UI. 
    /// This information includes input values which the user is typing and focussed on currently
    /// </summary>
    public class LadderRowDetails : Telerik.Windows.Controls.ViewModelBase
    {
        /// <summary>
        /// Lower bound in points for the height of a ladder row.
        /// </summary>
        public const double ROW_MIN_HEIGHT = 43.0;

        /// <summary>
        /// Override button of the row
        /// </summary>
        public System.Windows.Controls.Button OverrideButton
        {
            get;
            set;
        }



        /// <summary>
        /// Bid Control control
        /// </summary>
        public FXPriceControlBase BidControl
        { get; set; }

        /// <summary>
        /// Offer Control control
        /// </summary>
        public FXPriceControlBase OfferControl
        { get; set; }

        /// <summary>
        /// MidRate for the row
        /// </summary>
        public decimal MidRate
        {
            get;
            set;
        }

        /// <summary>
        /// DealtAmountInBase specific for the row
        /// </summary>
        public decimal DealtAmountInBase
        {
            get;
            set;
        }

        /// <summary>
        /// To check wether user changed the mid-rate or not
        /// </summary>
        public bool UserClickedOverrideButton
        {
            get;
            set;
        }

        public FXIAmountTextBox OrderAmountTextBox { get; set; }
        public StackPanel OrderAmountComboContainer { get; set; }
        public SpreadControlsContainer SpreadControlsContainer { get; set; }

        /// <summary>
        /// Kept as a backing field so setting RowHeight raises change notification and the bound
        /// grid row resizes.
        /// </summary>
        private double rowHeight;

        /// <summary>
        /// To calculate the each row height in the grid
        /// </summary>
        public double RowHeight
        {
            get
            {
                return rowHeight;
            }
            set
            {
                // The value is stored without being clamped to ROW_MIN_HEIGHT, and the
                // notification is raised even when the value is unchanged.
                rowHeight = value;
                this.OnPropertyChanged("RowHeight");
            }
        }
    }
}
