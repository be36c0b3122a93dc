/*
 * Holds one leg's forward points, spread inputs and derived forward rates, and turns them into
 * display text for binding. Update merges values from another instance,
 * MRFQRateEx.CalculateSpreadedFwdRate fills SpreadedFwdRate and SpreadedFwdPoints (and in PPP mode
 * overwrites PriceProvisionFwdSpread), and ApplyFormatting then formats the numbers with a
 * caller-supplied FXRateBasis. The Display text setters raise PropertyChanged only when the text
 * actually changes.
 */
using System.ComponentModel;
using BrameVan.Portable.Utils;
using BrameVan.Portable.Finance;

namespace BrameVan.Portable.GridAPI
{
    public class MRFQLegDetails : INotifyPropertyChanged
    {
        #region Private Veriables

        /// <summary>
        /// Backing delegate for the explicit PropertyChanged accessors below; OnPropertyChanged
        /// invokes it only when at least one handler is attached.
        /// </summary>
        private PropertyChangedEventHandler _propertyChanged;

        private decimal? fwdPoints;

        private decimal? priceProvisionFwdSpread;

        private decimal? spreadedFwdPoints;

        /// <summary>
        /// Every display string starts as "--" and keeps that text until ApplyFormatting sees a
        /// non-null source value.
        /// </summary>
        private string displayFwdPoints = "--";

        private string displaySpreadedFwdPoints = "--";

        private string displayFwdRate = "--";
        private RateComponents displayFwdRateCompnents = default(RateComponents);

        private string displaySpreadedFwdRate = "--";
        private RateComponents displaySpreadedFwdRateCompnents = default(RateComponents);

        #endregion

        #region Constructors

        public MRFQLegDetails()
        {
            IgnoreSpreads = false;
        }

        #endregion

        #region public methods
        /// <summary>
        /// Merges another leg's data into this one: nullable numbers are copied only when present,
        /// so a partial update keeps earlier values, while IsPPP, IgnoreSpreads and LegType are
        /// always overwritten. FwdRate, SpreadedFwdRate and SpreadedFwdPoints are not copied. A
        /// null argument leaves the object unchanged.
        /// </summary>
        public void Update(MRFQLegDetails MRFQLegDetailsObj)
        {
            if (MRFQLegDetailsObj == null)
            { 
                return; 
            }

            if (MRFQLegDetailsObj.FwdPoints != null)
            {
                FwdPoints = MRFQLegDetailsObj.FwdPoints.Value;
            }

            IsPPP = MRFQLegDetailsObj.IsPPP;

            if (MRFQLegDetailsObj.PriceProvisionFwdSpread != null)
            {
                PriceProvisionFwdSpread = MRFQLegDetailsObj.PriceProvisionFwdSpread.Value;
            }

            if (MRFQLegDetailsObj.PPFwdSpreadInPerOfFwdPoints != null)
            {
                PPFwdSpreadInPerOfFwdPoints = MRFQLegDetailsObj.PPFwdSpreadInPerOfFwdPoints.Value;
            }

            IgnoreSpreads = MRFQLegDetailsObj.IgnoreSpreads;

            LegType = MRFQLegDetailsObj.LegType;
        }

        /// <summary>
        /// Formats each value that is non-null; a null value leaves its display text as it was.
        /// fxRateBasisObj supplies the points and forward-rate precisions.
        /// </summary>
        public void ApplyFormatting(FXRateBasis fxRateBasisObj)
        {
            FormatterBase Formatter = FormatterBase.Instance;

            if (FwdPoints != null)
            {
                DisplayFwdPoints = Formatter.GetFormattedValue(FwdPoints.Value, fxRateBasisObj.GetDisplayPointsPrecision());
            }

            if (FwdRate != null)
            {
                int ForwardRatePrecs = fxRateBasisObj.GetForwardRatePrecision();
                // Offset passed to the component split, the extra digits a forward rate carries
                // beyond a spot rate; for example a forward precision of 6 and a spot precision of
                // 4 give 2.
                int forwardThepipStartPosition = ForwardRatePrecs - fxRateBasisObj.SpotPrecision;

                DisplayFwdRate = Formatter.GetFormattedValue(FwdRate.Value, ForwardRatePrecs);
                DisplayFwdRateCompnents = BrameVan.Portable.Finance.Utils.GetFormattedSpotRateComponents(FwdRate.Value, fxRateBasisObj, true, forwardThepipStartPosition);
            }

            if (SpreadedFwdRate != null)
            {
                int spreadedFwdRatePrecs = fxRateBasisObj.GetForwardRatePrecision();
                int spreadedThepipStartPosition = spreadedFwdRatePrecs - fxRateBasisObj.SpotPrecision;

                DisplaySpreadedFwdRate = Formatter.GetFormattedValue(SpreadedFwdRate.Value, spreadedFwdRatePrecs);
                // Assigned to the field, so unlike the display string no PropertyChanged is raised
                // for the components.
                displaySpreadedFwdRateCompnents = BrameVan.Portable.Finance.Utils.GetFormattedSpotRateComponents(SpreadedFwdRate.Value, fxRateBasisObj, true, spreadedThepipStartPosition);
            }

            if (spreadedFwdPoints != null)
            {
                DisplaySpreadedFwdPoints = Formatter.GetFormattedValue(spreadedFwdPoints.Value, fxRateBasisObj.GetDisplayPointsPrecision());
            }
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Raises PropertyChanged with the given name; only the Display text setters call it.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion


        #region public properties
        public decimal? FwdPoints
        {
            get
            {
                return fwdPoints;
            }
            // Null assignments are ignored, so once forward points are set they can be replaced
            // but never cleared.
            set
            {
                if (value != null)
                {
                    fwdPoints = value;
                }
            }
        }

        public decimal? FwdRate { get; set; }

        public decimal? SpreadedFwdPoints
        {
            get
            {
                return spreadedFwdPoints;
            }
            set
            {
                if (value != spreadedFwdPoints)
                {
                    spreadedFwdPoints = value;
                }

            }
        }

        public decimal? SpreadedFwdRate { get; set; }

        public decimal? PriceProvisionFwdSpread
        {
            get
            {
                return priceProvisionFwdSpread;
            }

            set
            {
                if (priceProvisionFwdSpread != value)
                {
                    priceProvisionFwdSpread = value;
                }
            }
        }

        public decimal? PPFwdSpreadInPerOfFwdPoints { get; set; }

        public bool IsPPP { get; set; }

        public bool IgnoreSpreads { get; set; }

        public MRFQLegTypes LegType { get; set; }


        /// <summary>
        /// The Display text setters compare before assigning so that bound views are notified only
        /// on a real change.
        /// </summary>
        public string DisplayFwdPoints
        {
            get { return displayFwdPoints; }
            set
            {
                if (displayFwdPoints != value)
                {
                    displayFwdPoints = value;
                    OnPropertyChanged("DisplayFwdPoints");
                }
            }
        }

        public string DisplayFwdRate
        {
            get { return displayFwdRate; }
            set
            {
                if (displayFwdRate != value)
                {
                    displayFwdRate = value;
                    OnPropertyChanged("DisplayFwdRate");
                }
            }
        }

        /// <summary>
        /// Stored without a change notification; consumers see new components only when they read
        /// the property again.
        /// </summary>
        public RateComponents DisplayFwdRateCompnents
        {
            get { return displayFwdRateCompnents; }
            set
            {
                    displayFwdRateCompnents = value;
            }
        }

        public string DisplaySpreadedFwdPoints
        {
            get { return displaySpreadedFwdPoints; }
            set
            {
                if (displaySpreadedFwdPoints != value)
                {
                    displaySpreadedFwdPoints = value;
                    OnPropertyChanged("DisplaySpreadedFwdPoints");
                }
            }
        }

        public string DisplaySpreadedFwdRate
        {
            get { return displaySpreadedFwdRate; }
            set
            {
                if (displaySpreadedFwdRate != value)
                {
                    displaySpreadedFwdRate = value;
                    OnPropertyChanged("DisplaySpreadedFwdRate");
                }
            }
        }

        /// <summary>
        /// Read-only; ApplyFormatting writes the backing field directly.
        /// </summary>
        public RateComponents DisplaySpreadedFwdRateCompnents
        {
            get { return displaySpreadedFwdRateCompnents; }
        }



        #endregion

        #region Events
        /// <summary>
        /// Explicit accessors route subscriptions into _propertyChanged, which OnPropertyChanged
        /// reads.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        #endregion
    }
}
