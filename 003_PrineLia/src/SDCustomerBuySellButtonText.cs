/*
 * Holds the text, term currency and term-currency visibility for a customer buy/sell button,
 * raising PropertyChanged whenever one of them actually changes so bound WPF views refresh.
 */
using System.ComponentModel;
using System.Windows;

namespace PrineLia
{
    public class SDCustomerBuySellButtonText : INotifyPropertyChanged
    {
        private string buySellText = string.Empty;
        public string BuySellText
        {
            get { return buySellText; }
            set
            {
                // Assigning the text it already holds raises no event; only a real change
                // notifies.
                if (buySellText != value)
                {
                    buySellText = value;
                    this.Notify("BuySellText");
                }
            }
        }

        private string termCcy = string.Empty;
        public string TermCcy
        {
            get { return termCcy; }
            set
            {
                if (termCcy != value)
                {
                    termCcy = value;
                    this.Notify("TermCcy");
                }
            }
        }

        /// <summary>
        /// Starts Collapsed, so the term currency stays hidden until a caller sets it visible.
        /// </summary>
        private Visibility termCcyVisibility = Visibility.Collapsed;
        public Visibility TermCcyVisibility
        {
            get { return termCcyVisibility; }
            set
            {
                if (termCcyVisibility != value)
                {
                    termCcyVisibility = value;
                    this.Notify("TermCcyVisibility");
                }
            }
        }

        #region NotifyPropertyChanged
        /// <summary>
        /// Backing delegate for the explicit PropertyChanged accessors; Notify invokes it directly.
        /// </summary>
        private PropertyChangedEventHandler pc;
        private void Notify(string PropertyName)
        {
            // The delegate is null while no handler is subscribed, so nothing is raised then.
            if (pc != null)
            {
                pc(this, new PropertyChangedEventArgs(PropertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { pc += value; }
            remove { pc -= value; }
        }
        #endregion
    }
}
