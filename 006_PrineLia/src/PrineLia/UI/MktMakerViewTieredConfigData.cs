/*
 * Holds one tier row of a market maker configuration: the tier number, its size with separate
 * display text, and mid, bid and offer spreads. Setters raise change notifications, and the spread
 * and display size setters then validate the new value. Validation goes through static handler
 * delegates shared by every row and records or clears an error keyed by the property name. The
 * spread display strings are derived from the decimals, and HandleNumberFormatChange re-raises
 * them when the number format changes. Deletion goes through one static command that every row
 * exposes, and the class also defines that command type.
 */
#region Using Directives

using System;
using BrameVan;
using BrameVan.Common.Data;
using System.Globalization;
using System.Windows.Input;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GridAPI;

#endregion

namespace PrineLia.UI
{
    public class MktMakerViewTieredConfigData : MktMakerViewBase
    {
        #region Member variables

        /// <summary>
        /// Static, so one command instance serves every row; it must be assigned before a grid
        /// binds DeleteCommand, or the binding gets null.
        /// </summary>
        public static GridViewDeleteCommand GridViewDeleteCommand;

        private int tier;

        private decimal size;
        private decimal spread;

        /// <summary>
        /// The size of the current tier that is to be displayed. This should usally be the same
        /// as the model level amount. But the tiered config in the model may provide values in
        /// plain english instead of Eg. it may provide "10M" instead of 10000000. If the user enters
        /// the value in this manner, that is the value used all through the application GUI. So it
        /// must be saved seperately to be displayed again.
        /// </summary>
        private string displaySize;
        #endregion

        #region Public properties

        public int Tier
        {
            get
            {
                return tier;
            }
            set
            {
                tier = value;
                NotifyPropertyChanged(this, "Tier");
            }
        }

        public decimal Size
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
                NotifyPropertyChanged(this, "Size");


            }
        }
        public string DisplaySize
        {
            get
            {
                return displaySize;
            }
            set
            {
                // A null value always passes, so assigning null again still notifies and
                // re-validates; assigning the same non-null text does nothing.
                if (value != displaySize || value == null)
                {
                    displaySize = value;
                    NotifyPropertyChanged(this, "DisplaySize");

                    // Validation runs after the notification, so the error state for "DisplaySize"
                    // is updated for the text that was just shown.
                    ValidateLimit();
                }
            }
        }
        /// <summary>
        /// Does nothing while no limit handler is set; otherwise the handler's verdict either
        /// records its message as the "DisplaySize" error or clears that error.
        /// </summary>
        private void ValidateLimit()
        {

            if (ValidateLimitHandler != null)
            {
                string newMessage;
                bool isValid = ValidateLimitHandler(DisplaySize, out newMessage);

                if (!isValid)
                {
                    AddError("DisplaySize", newMessage);
                }
                else
                {
                    RemoveError("DisplaySize");
                }

            }


        }
        /// <summary>
        /// Handlers return true when the text is acceptable and report the reason through
        /// ErrorMessage; the spread form also returns a parsed value and is told which spread type
        /// it is checking.
        /// </summary>
        public delegate bool LimitValidationDelegate(string NewLimit, out string ErrorMessage);
        public delegate bool SpreadValidationDelegate(string NewSpread, out decimal Spread, out string ErrorMessage, MarketMakerSpreadTypes MarketMakerSpreadType);
        /// <summary>
        /// Static, so setting a handler changes validation for every row at once; a null handler
        /// turns that validation off.
        /// </summary>
        public static LimitValidationDelegate ValidateLimitHandler;
        public static SpreadValidationDelegate ValidateSpreadHandler;

        public decimal Spread
        {
            get
            {
                return spread;
            }
            set
            {
                // An unchanged value skips both the notification and the validation.
                if (value != spread)
                {
                    spread = value;
                    NotifyPropertyChanged(this, "Spread");

                    ValidateSpread();
                }
            }
        }

        public string DisplaySpread
        {
            get
            {
                // The "0.0#" pattern keeps at least one and at most two decimals, so 2 becomes
                // "2.0" and 1.234 becomes "1.23"; the invariant text uses a period, which
                // ReplaceDecimalIndicator then receives.
                return Formatter.ReplaceDecimalIndicator(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.0#}", Spread));
            }
        }

        public decimal BidSpread
        {
            get
            {
                return bidSpread;
            }
            set
            {
                if (value != bidSpread)
                {
                    bidSpread = value;
                    NotifyPropertyChanged(this, "BidSpread");
                    ValidateBidSpread();
                }
            }
        }
        public string DisplayBidSpread
        {
            get
            {
                return Formatter.ReplaceDecimalIndicator(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.0#}", BidSpread));
            }
        }

        private void ValidateSpread()
        {

            if (ValidateSpreadHandler != null)
            {
                decimal newSpread;
                string newMessage;
                // The current Spread is turned back into formatted text and checked as a Mid
                // spread; the outcome sets or clears the "Spread" error.
                bool isValid = ValidateSpreadHandler(FormatterBase.Instance.GetFormattedValue(Spread), out newSpread, out newMessage, MarketMakerSpreadTypes.Mid);

                if (!isValid)
                {
                    AddError("Spread", newMessage);
                }
                else
                {
                    RemoveError("Spread");
                }

            }
        }
        private void ValidateBidSpread()
        {

            if (ValidateSpreadHandler != null)
            {
                decimal newSpread;
                string newMessage;
                // Same check as ValidateSpread, but for the bid value with the Bid type and the
                // "BidSpread" error key.
                bool isValid = ValidateSpreadHandler(FormatterBase.Instance.GetFormattedValue(BidSpread), out newSpread, out newMessage, MarketMakerSpreadTypes.Bid);

                if (!isValid)
                {
                    AddError("BidSpread", newMessage);
                }
                else
                {
                    RemoveError("BidSpread");
                }

            }
        }
        private void ValidateOfferSpread()
        {

            if (ValidateSpreadHandler != null)
            {
                decimal newSpread;
                string newMessage;
                // Same check again for the offer value with the Offer type and the "OfferSpread"
                // error key.
                bool isValid = ValidateSpreadHandler(FormatterBase.Instance.GetFormattedValue(OfferSpread), out newSpread, out newMessage, MarketMakerSpreadTypes.Offer);



                if (!isValid)
                {
                    AddError("OfferSpread", newMessage);
                }
                else
                {
                    RemoveError("OfferSpread");
                }

            }
        }
        public decimal OfferSpread
        {
            get
            {
                return offerSpread;
            }
            set
            {
                if (value != offerSpread)
                {
                    offerSpread = value;
                    NotifyPropertyChanged(this, "OfferSpread");
                    ValidateOfferSpread();
                }
            }
        }
        public string DisplayOfferSpread
        {
            get
            {
                return Formatter.ReplaceDecimalIndicator(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.0#}", OfferSpread));
            }
        }

        public string DecimalFormat
        {
            get
            {
                return decimalFormat;
            }
            set
            {
                decimalFormat = value;
                NotifyPropertyChanged(this, "DecimalFormat");
            }
        }

        private string decimalFormat;
        private decimal bidSpread;
        private decimal offerSpread;


        /// <summary>
        /// Returns the shared static command, so every row binds to the same instance and the
        /// command parameter tells which row is meant.
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return GridViewDeleteCommand;
            }
        }

        /// <summary>
        /// Writes the field directly, with no notification and no validation, unlike the
        /// DisplaySize setter.
        /// </summary>
        public void SetDisplaySize(string Amount)
        {
            displaySize = Amount;
        }

        #endregion

        #region Constructors

        public MktMakerViewTieredConfigData()
        {

        }

        /// <summary>
        /// Fields are assigned directly, so building a row raises no notifications and runs no
        /// validation on its initial values.
        /// </summary>
        public MktMakerViewTieredConfigData(int Tier, decimal Size, string DisplaySize, decimal Spread, decimal bidSpread, decimal offerSpread)
        {


            this.tier = Tier;
            this.size = Size;
            this.displaySize = DisplaySize;
            this.spread = Spread;

            this.bidSpread = bidSpread;
            this.offerSpread = offerSpread;
        }
        #endregion


        /// <summary>
        /// Stores the current decimal separator in DecimalFormat, then re-raises the three spread
        /// display strings so bindings re-read them. The size text is reformatted in place through
        /// the ref field before DisplaySize is announced, so listeners see the new text.
        /// </summary>
        public void HandleNumberFormatChange()
        {
            this.DecimalFormat = Formatter.GetNumberFormatInfoObj().NumberDecimalSeparator;

            NotifyPropertyChanged(this, "DisplaySpread");
            NotifyPropertyChanged(this, "DisplayBidSpread");
            NotifyPropertyChanged(this, "DisplayOfferSpread");
            FormatterBase.Instance.GetFormattedAmountOnNumberFormatChange(ref displaySize, false);
            NotifyPropertyChanged(this, "DisplaySize");
        }

        /// <summary>
        /// Maps a spread type to the matching value; any type other than Mid, Bid or Offer returns
        /// 0.
        /// </summary>
        public decimal GetSpread(MarketMakerSpreadTypes MarketMakerSpreadType)
        {
            decimal spread = 0;
            if (MarketMakerSpreadType == MarketMakerSpreadTypes.Mid)
            {
                spread = this.Spread;
            }
            else if (MarketMakerSpreadType == MarketMakerSpreadTypes.Bid)
            {
                spread = this.BidSpread;
            }
            else if (MarketMakerSpreadType == MarketMakerSpreadTypes.Offer)
            {
                spread = this.OfferSpread;
            }

            return spread;
        }

    }


    /// <summary>
    /// Wraps a predicate and an action supplied by the owner so they can be bound as an ICommand.
    /// </summary>
    public class GridViewDeleteCommand : ICommand
    {
        public GridViewDeleteCommand(Func<object, bool> CanExecute, Action<object> Execute)
        {
            this.canExecute = CanExecute;
            this.executeAction = Execute;
        }

        #region ICommand Members
        /// <summary>
        /// With no predicate supplied, the command reports that it cannot execute.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            bool returnValue = false;

            if (canExecute != null)
            {
                returnValue = canExecute(parameter);
            }

            return returnValue;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// With no action supplied, executing does nothing.
        /// </summary>
        public void Execute(object parameter)
        {
            if (executeAction != null)
            {
                executeAction(parameter);
            }
        }


        #endregion
        private Func<object, bool> canExecute;
        private Action<object> executeAction;
    }

}
