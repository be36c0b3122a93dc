/*
 * Holds per-currency-pair pip settings for data binding: a pair name, a numeric pip value, and
 * strings for the pip tick and the decimal format. Only PipTick and DecimalFormat raise
 * PropertyChanged, and only when the new string differs from the stored one.
 */
using System.ComponentModel;

namespace PrineLia.UI
{
    public class PipIncrememnt : INotifyPropertyChanged
    {
        public PipIncrememnt()
        {
        }

        /// <summary>
        /// Writes the pipTick field directly rather than through the setter; no event can fire here
        /// anyway, since no handler is attached before construction ends.
        /// </summary>
        public PipIncrememnt(string CurrencyPair, double PipValue, string PipTickValue, string DecimalSeparator)
        {
            CcyPair = CurrencyPair;
            pipTick = PipTickValue;
            Pip = PipValue;
            DecimalFormat = DecimalSeparator;
        }

        public string CcyPair { get; set; }

        private string pipTick;
        public string PipTick
        {
            get
            {
                return pipTick;
            }
            set
            {
                if (pipTick != value)
                {
                    pipTick = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("PipTick"));
                }
            }
        }

        /// <summary>
        /// Like CcyPair, this raises no change notification, so a binding will not refresh if it
        /// changes later.
        /// </summary>
        public double Pip { get; set; }

        private string decimalFormat;
        public string DecimalFormat
        {
            get
            {
                return decimalFormat;
            }
            set
            {
                if (decimalFormat != value)
                {
                    decimalFormat = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("DecimalFormat"));
                }
            }
        }


        #region INotifyPropertyChanged implementation
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
