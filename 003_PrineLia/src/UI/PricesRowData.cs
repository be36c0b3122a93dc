/*
 * View-model for one WPF price row, holding a list of currency pairs, the chosen pair, bid and
 * offer display strings and a combo style. Bound properties raise PropertyChanged when set to a
 * new value. Choosing a pair by index or by name both go through UpdateSelectedCcyPair, which
 * stores the pair name and, when a listener exists, resets bid and offer to "--" before raising
 * CcyPairChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using BrameVan.Portable.Utils;

namespace PrineLia.UI
{
    public class PricesRowData : INotifyPropertyChanged
    {
        private List<string> ccyPairs = new List<string>();
        /// <summary>
        /// "--" is the placeholder shown until a price is set, and ClearData restores it.
        /// </summary>
        private string currentBid = "--";
        private string currentOffer = "--";
        private string id;
        private string lastUpdated;
        private int selectedCcyPairIndex;
        private string selectedCcyPair;
        private Style comboStyle;

        public PricesRowData()
        {            
            // Created once per instance; Id has no setter, so a row keeps this identifier for its
            // lifetime.
            id = CommonUtils.CreateUniqueViewIdentifier();
            // The `as` cast yields null if the resource is missing or not a Style; ApplyTheme
            // repeats this lookup later.
            comboStyle = Application.Current.Resources["IntelliComboStyle"] as Style;
        }

        public string Id
        {
            get { return id; }
        }

        public string LastUpdated
        {
            get
            {
                return lastUpdated;
            }
            set
            {
                // Returning on an equal value avoids raising PropertyChanged when nothing changed.
                if (lastUpdated == value)
                    return;
                lastUpdated = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("LastUpdated"));
            }
        }

        public List<string> CcyPairs
        {
            get
            {
                return ccyPairs;
            }
            set
            {
                // Replacing the list does not reset selectedCcyPairIndex or selectedCcyPair.
                ccyPairs = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("CcyPairs"));
            }
        }

        public int SelectedCcyPairIndex
        {
            get
            {
                return selectedCcyPairIndex;
            }
            set
            {
                // -1 is the WPF selector value for no selection; it is ignored, so the last valid
                // choice stays in place.
                if (value != -1)
                {
                    selectedCcyPairIndex = value;
                    UpdateSelectedCcyPair();
                }
            }
        }

        public string SelectedCcyPair
        {
            get
            {
                return selectedCcyPair;
            }
            set
            {
                // Only a new name that is in the list is accepted and turned into an index. For
                // example, with pairs A and B, setting B stores index 1, and then B becomes
                // selectedCcyPair.
                if (value != selectedCcyPair && ccyPairs.Contains(value))
                {
                    selectedCcyPairIndex = ccyPairs.IndexOf(value);
                    UpdateSelectedCcyPair();
                }
            }
        }

        public string CurrentBid
        {
            get
            {
                return currentBid;
            }
            set
            {
                if (currentBid == value)
                    return;
                currentBid = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("CurrentBid"));
            }
        }

        public string CurrentOffer
        {
            get
            {
                return currentOffer;
            }
            set
            {
                if (currentOffer == value)
                    return;
                currentOffer = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("CurrentOffer"));
            }
        }

        public Style IntelliComboStyle
        {
            get
            {
                return comboStyle;
            }

            set
            {
                comboStyle = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("IntelliComboStyle"));
            }
        }

        /// <summary>
        /// Raised only after bid and offer have been reset to "--".
        /// </summary>
        internal event EventHandler CcyPairChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public void ClearData()
        {
            // Fields are written directly, so no PropertyChanged is raised for this reset.
            currentBid = "--";
            currentOffer = "--";
        }

        public void ClearMarketData()
        {
            currentBid = "--";
            currentOffer = "--";
        }

        public void ApplyTheme()
        {
            IntelliComboStyle = Application.Current.Resources["IntelliComboStyle"] as Style;
        }

        private void UpdateSelectedCcyPair()
        {
            // An index past the end of the list is ignored, leaving the previous pair selected.
            if (selectedCcyPairIndex < ccyPairs.Count)
            {
                string ccyPair = ccyPairs[selectedCcyPairIndex];
                if (ccyPair == SelectedCcyPair)
                    return;
                selectedCcyPair = ccyPair;
                // The pair is stored even without a listener, but bid and offer are cleared only
                // when someone is listening.
                if (CcyPairChanged != null)
                {
                    ClearData();
                    CcyPairChanged(this, new System.EventArgs());
                }
            }
        }
    }
}
