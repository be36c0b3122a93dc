/*
 * A bindable drop-down entry that pairs its display text with a decimal value, plus a
 * fractional-pips string and a highlight flag. The DisplayText, FractionalPips and Highlight
 * setters go through OnPropertyChanged and fire only on an actual change, while Value is set
 * silently.
 */
using System.ComponentModel;

namespace PrineLia.UI
{
    public class QODropDownItem : INotifyPropertyChanged
    {
        string displayText;
        decimal itemValue;
        string fractionalPips;
        bool highlight;

        /// <summary>
        /// A new item shows "--" with value 0, no highlight and an empty fractional-pips string;
        /// nothing is raised here because no handler can be attached yet.
        /// </summary>
        public QODropDownItem()
        {
            displayText = "--";
            Value = 0;
            highlight = false;
            fractionalPips = string.Empty;
        }

        /// <summary>
        /// Skips raising the event when no handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public string FractionalPips
        {
            get
            {
                return fractionalPips;
            }
            set
            {
                if (fractionalPips != value)
                {
                    fractionalPips = value;
                    OnPropertyChanged("FractionalPips");
                }
            }
        }

        public string DisplayText
        {
            get
            {
                return displayText;
            }
            set
            {
                if (value != displayText)
                {
                    displayText = value;
                    OnPropertyChanged("DisplayText");
                }
            }
        }

        public bool Highlight
        {
            get
            {
                return highlight;
            }
            set
            {
                if (highlight != value)
                {
                    highlight = value;
                    OnPropertyChanged("Highlight");
                }
            }
        }

        /// <summary>
        /// Raises no PropertyChanged, so UI bound to Value will not refresh when it changes.
        /// </summary>
        public decimal Value
        {
            get
            {
                return itemValue;
            }
            set
            {
                itemValue = value;
            }
        }

        #region INotifyPropertyChanged implementation
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion

    }
}
