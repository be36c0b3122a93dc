/*
 * Shows the bid and offer rates and the bid and offer spreads for one tier, in one of two modes
 * fixed at construction: a tier view with a tier label, or a customer view with a customer combo
 * and a view button. The constructor stores the mode before InitializeComponent and Initialize,
 * and Initialize then wires the child controls' events. Spread edits go through HandleSpreadChange
 * and out as SpreadChanged, carrying the tier and the selected customer. Spread validation is
 * passed upward with the tier and the side written onto the args. The UpdateUI overloads push data
 * in, and the suppression flags keep writes made by code from being raised as user changes.
 */
using PrineLia.UI;
using BrameVan.Common.Data.MarketMaker;
using BrameVan.Common.RefData;
using BrameVan.Portable;
using BrameVan.Portable.GridAPI;
using static BrameVan.Portable.GridAPI.MarketMakerCustomerSpreads;
using BrameVan.Portable.Utils;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BrameVan;

namespace PrineLia.MarketMaker.UI
{
    /// <summary>
    /// Interaction logic for CustomerSpreadsControl.xaml
    /// </summary>
    public partial class CustomerSpreadsControl : UserControl
    {
        #region Events
        /// <summary>
        /// Raised after the customer combo's selection changes, but not while LoadCustomerNames is
        /// rebuilding the list.
        /// </summary>
        public event EventHandler StreamSelectionChanged;
        public event EventHandler<MarketMakerCustomerSpreadEventArgs> SpreadChanged;
        public event EventHandler ViewButtonClicked;
        /// <summary>
        /// Handlers receive the args by ref, so any change they make travels back through the
        /// forwarding methods to the spread control that raised the validation.
        /// </summary>
        public event SpreadValidationEventHandler SpreadValidated;
        #endregion Events

        #region Fields
        /// <summary>
        /// The text put back into the combo when an unknown customer is typed; it is updated on
        /// each accepted selection and after each reload.
        /// </summary>
        private string lastValidCustomerSelected = string.Empty;
        private bool suspendNotifications;
        /// <summary>
        /// Null until InitializePostLogin runs, and also null if the global options object is not
        /// an Options.
        /// </summary>
        private Options userOptions;
        #endregion Fields

        #region Constructor
        public CustomerSpreadsControl(bool TierSpreadsView)
        {
            // Set before Initialize runs, because Initialize reads it to choose which header
            // elements are visible.
            this.tierSpreadsView = TierSpreadsView;
            InitializeComponent();
            Initialize();
        }
        #endregion Constructor

        #region Private methods

        /// <summary>
        /// Handles the situation when an invalid customer stream is  selected
        /// </summary>
        private void OnCustomerNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
        {
            // The out parameter has to be assigned, so a default value is returned; the real
            // handling is the alert and the text reset below.
            e = default(FXIComboBoxValidateEventArgs);

            string message = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_CUSTOMER_SPREADS_CUSTOMER_SELECTION");

            FXIAlertWindow alertBox = new FXIAlertWindow(BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionTitle, message, AlertImages.Info);
            alertBox.ShowValidationError(null, ValidationErrorWindowButtons.None, ValidationErrorWindowButtons.None);

            // Falls back to the first item when no valid customer has been recorded. For example,
            // with items {"A","B"} and nothing recorded, the box reverts to "A".
            string lastValidText = string.IsNullOrEmpty(lastValidCustomerSelected) ? this.comboCustomers.Items[0] as string : lastValidCustomerSelected;
            this.comboCustomers.EditableTextBox.Text = lastValidText;
            this.comboCustomers.EditableTextBox.Focus();
            // Selecting all the text means the next keystroke replaces the restored name.
            this.comboCustomers.EditableTextBox.SelectAll();
        }

        /// <summary>
        /// Handles selection change
        /// </summary>
        private void OnCustomerSelectedIndexChanged(object sender, EventArgs e)
        {
            if (suspendNotifications)
            {
                return;
            }
            // Recorded before the event is raised, so a later invalid entry reverts to this name;
            // in the tier view this records an empty string.
            lastValidCustomerSelected = GetSelectedCustomer();
            if (StreamSelectionChanged != null)
            {
                StreamSelectionChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Handles offer spread control Spread Update event
        /// </summary>
        private void OnOfferSpreadUpdated(object sender, EventArgs e)
        {
            // The flag tells HandleSpreadChange which side's spread to read and report.
            HandleSpreadChange(false);
        }

        /// <summary>
        /// Handles bidspread control Spread Update  event
        /// </summary>
        private void OnBidSpreadUpdated(object sender, EventArgs e)
        {
            HandleSpreadChange(true);
        }
        #endregion Private methods

        #region Public
        /// <summary>
        /// Handle the postlogin
        /// </summary>
        public void InitializePostLogin()
        {
            this.userOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;
        }

        /// <summary>
        /// Clears the spread boxes as well, whereas ClearPrices leaves the spreads showing.
        /// </summary>
        public void Clear()
        {
            bidPriceControl.ClearPrice();
            offerPriceControl.ClearPrice();
            priceSpreadControl.Clear();
        }

        internal void ClearPrices()
        {
            bidPriceControl.ClearPrice();
            offerPriceControl.ClearPrice();
        }

        public void LoadCustomerNames(List<string> CustomerNames, string SelectedCustomer)
        {
            // A null or empty list leaves the combo, its selection and lastValidCustomerSelected
            // unchanged.
            if (CustomerNames == null || CustomerNames.Count == 0)
            {
                return;
            }

            // Set before the items are cleared, so any SelectedIndexChanged raised during the
            // rebuild is ignored and does not reach StreamSelectionChanged.
            suspendNotifications = true;
            try
            {
                this.comboCustomers.Items.Clear();
                foreach (string customerName in CustomerNames)
                {
                    this.comboCustomers.Items.Add(customerName);
                }

                // For example, with names {"A","B"}, a request for "B" shows "B", while a request
                // for "C" or an empty string selects index 0, which is "A".
                if (!string.IsNullOrEmpty(SelectedCustomer) && CustomerNames.Contains(SelectedCustomer))
                {
                    // The requested customer is applied through the editable text; if there is no
                    // text box, the selection is left as the rebuild left it.
                    if (this.comboCustomers.EditableTextBox != null)
                    {
                        this.comboCustomers.EditableTextBox.Text = SelectedCustomer;
                    }
                }
                else
                {
                    this.comboCustomers.SelectedIndex = 0;
                }
            }
            finally
            {
                // The flag is reset in finally, so an exception during the rebuild cannot leave
                // notifications switched off. The remembered name is taken from what the combo now
                // shows.
                suspendNotifications = false;
                lastValidCustomerSelected = this.comboCustomers.Text;
            }
        }

        /// <summary>
        /// Gets the selected customer 
        /// </summary>
        /// <returns></returns>
        public string GetSelectedCustomer()
        {
            // The tier spreads view has no customer selection
            if (tierSpreadsView)
            {
                return string.Empty;
            }

            // Reads the typed text rather than the selected item, so it returns whatever the box
            // currently displays.
            return comboCustomers.EditableTextBox.Text;
        }

        /// <summary>
        /// Gets the tier index of the control
        /// </summary>
        public int Tier
        {
            // Holds the value last set by UpdateUI(TierSpreads), or 0 before that overload has
            // run.
            get
            {
                return tier;
            }
        }
        #endregion Public

        #region View Button

		#region Tier Change View Button

		/// <summary>
		/// Raises event on click of the view button on control.
		/// </summary>
		private void OnViewButtonClick(object sender, RoutedEventArgs e)
		{
            if (ViewButtonClicked != null)
                this.ViewButtonClicked(this, new EventArgs());
        }
        #endregion Tier Change View Button

        #endregion View Button

        #region Spread Control changed event
        /// <summary>
        /// The tier and the offer side are written onto the args before they are forwarded, so a
        /// handler can validate against the right tier; with no subscriber the args go back
        /// unchanged.
        /// </summary>
        private void OnOfferSpreadControlSpreadValidated(object sender, ref SpreadValidateEventArgs EventArgs)
        {
            if (this.SpreadValidated != null)
            {
                EventArgs.Tier = this.Tier;
                EventArgs.SpreadType = MarketMakerSpreadTypes.OfferSpread;
                this.SpreadValidated(this, ref EventArgs);
            }
        }

        /// <summary>
        /// Same as the offer handler, but tags the args as the bid side.
        /// </summary>
        private void OnBidSpreadControlSpreadValidated(object sender, ref SpreadValidateEventArgs EventArgs)
        {
            if (this.SpreadValidated != null)
            {
                EventArgs.Tier = this.Tier;
                EventArgs.SpreadType = MarketMakerSpreadTypes.BidSpread;
                this.SpreadValidated(this, ref EventArgs);
            }
        }

        #endregion Spread Control changed event

        #region Control Initializer

        private void Initialize()
        {
            if (tierSpreadsView == true)
            {
                textBlockTier.Visibility = Visibility.Visible;
                comboCustomers.Visibility = Visibility.Collapsed;
                buttonViewChange.Visibility = Visibility.Collapsed;
            }
            else
            {
                textBlockTier.Visibility = Visibility.Collapsed;
                comboCustomers.Visibility = Visibility.Visible;
                buttonViewChange.Visibility = Visibility.Visible;
            }

            // Gives the combo one entry before LoadCustomerNames runs; LoadCustomerNames clears
            // it.
            comboCustomers.Items.Add("CUSTOMER1");

            // Both spread boxes accept negative values.
            priceSpreadControl.BidSpreadControl.DoNotAllowNegativeSpread = false;
            priceSpreadControl.OfferSpreadControl.DoNotAllowNegativeSpread = false;

			// Unsubscribe the events to prevent  multiple handlers
			try
			{
				// Removing each handler before adding it keeps one attachment per handler if
				// Initialize runs again. The adds sit in finally, so they still run if a removal
				// throws.
				comboCustomers.SelectedIndexChanged -= OnCustomerSelectedIndexChanged;
				comboCustomers.ItemNotFoundInList -= OnCustomerNotFoundInList;

				// Events for spread boxes
				priceSpreadControl.BidSpreadControl.SpreadUpdated -= OnBidSpreadUpdated;
				priceSpreadControl.OfferSpreadControl.SpreadUpdated -= OnOfferSpreadUpdated;

				priceSpreadControl.BidSpreadControl.SpreadValidated -= OnBidSpreadControlSpreadValidated;
				priceSpreadControl.OfferSpreadControl.SpreadValidated -= OnOfferSpreadControlSpreadValidated;

				// View change event
				buttonViewChange.Click -= OnViewButtonClick;
			}
			catch (Exception)
			{
			}
			finally
			{
				// Events for customer selection
				comboCustomers.SelectedIndexChanged += OnCustomerSelectedIndexChanged;
				comboCustomers.ItemNotFoundInList += OnCustomerNotFoundInList;

				// Events for Spread Control
				priceSpreadControl.BidSpreadControl.SpreadUpdated += OnBidSpreadUpdated;
				priceSpreadControl.OfferSpreadControl.SpreadUpdated += OnOfferSpreadUpdated;

				buttonViewChange.Click += OnViewButtonClick;

				priceSpreadControl.BidSpreadControl.SpreadValidated += OnBidSpreadControlSpreadValidated;
				priceSpreadControl.OfferSpreadControl.SpreadValidated += OnOfferSpreadControlSpreadValidated;
			}
		}

        private void HandleSpreadChange(bool IsBidSpread)
        {
            // True only while UpdateUI(TierSpreads) writes the spreads, so those writes are not
            // reported back as user edits.
            if (this.supressEvents == true)
            {
                return;
            }

            decimal spreadValue = IsBidSpread ?
                this.priceSpreadControl.BidSpread : this.priceSpreadControl.OfferSpread;

            // For example, a bid spread of 1.5 edited on tier 2 with customer "A" selected gives
            // IsBid true, Spread 1.5, Stream "A" and Tier 2; in the tier view Stream is empty.
            MarketMakerCustomerSpreadEventArgs eventArg = new MarketMakerCustomerSpreadEventArgs()
            {
                IsBid = IsBidSpread,
                Spread = spreadValue,
                Stream = GetSelectedCustomer(),
                Tier = this.Tier
            };

            if (this.SpreadChanged != null)
            {
                this.SpreadChanged(this, eventArg);
            }
        }
        #endregion Control Initializer

        #region Data Binding

        private bool supressEvents = false;
        private bool tierSpreadsView;

        // zero based tier index of the control
        private int tier;

        /// <summary>
        /// Updates the control UI from the spreads object
        /// </summary>
        public void UpdateUI(TierSpreads TierSpreadsObj)
        {
            // A null object leaves both the display and the tier unchanged.
            if(TierSpreadsObj == null)
            {
                return;
            }

            supressEvents = true;
            // The tier is taken from the data object's index, so Tier and the later event args
            // follow the last object shown.
            tier = TierSpreadsObj.Index;
            if (tierSpreadsView == true)
            {
                // The tier label is visible only in the tier view, so the label text is updated
                // only in that mode.
                this.textBlockTier.Text = TierSpreadsObj.DisplayTierSize;
            }
            this.priceSpreadControl.BidSpread = TierSpreadsObj.BidSpread;
            this.priceSpreadControl.OfferSpread = TierSpreadsObj.OfferSpread;

            supressEvents = false;
        }

        /// <summary>
        /// Updates the control UI from the spreads object
        /// </summary>
        public void UpdateUI(CustomerTierSpreadsData CustomerSpreadsDataObj)
        {
            // Calls from other threads are re-posted to the UI thread asynchronously and return at
            // once, so the update appears later.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action<CustomerTierSpreadsData>(UpdateUI), CustomerSpreadsDataObj);
                return;
            }
            if(CustomerSpreadsDataObj == null)
            {
                // A null object clears both rates but leaves the spreads as they are.
                ClearPrices();
                return;
            }

            UpdateRate(this.bidPriceControl, CustomerSpreadsDataObj.BidRate);
            UpdateRate(this.offerPriceControl, CustomerSpreadsDataObj.OfferRate);
            // Unlike the tier overload, this write is not wrapped in supressEvents.
            this.priceSpreadControl.Spread = CustomerSpreadsDataObj.DisplaySpread;
        }

        /// <summary>
        /// Update the customer rates
        /// </summary>
        private void UpdateRate(FXPriceControlBasicBase FXPriceControlBasicBaseObj, MarketMakerDataSrcRate DataSrcRate)
        {
            // A null control is ignored, and a null rate clears that control.
            if(FXPriceControlBasicBaseObj == null)
            {
                return;
            }

            if (DataSrcRate == null)
            {
                // Need to clear the values in the control
                FXPriceControlBasicBaseObj.ClearPrice();
                return;
            }

            // The rate is shown in three display parts: big figure, pips and fractional pips.
            FXPriceControlBasicBaseObj.BigFigure = DataSrcRate.DisplayBigFigure;
            FXPriceControlBasicBaseObj.Pips = DataSrcRate.DisplayPips;
            FXPriceControlBasicBaseObj.FractionalPips = DataSrcRate.DisplayFractionalPips;
        }
        #endregion Data Binding

        /// <summary>
        /// Reapply theme
        /// </summary>
        public void ApplyTheme()
        {
            // Resources are looked up by key, and the as casts give null when a key is missing or
            // holds another type.
            this.gridCustomerSpreadsControl.Background = Application.Current.Resources["mmPanelBackground"] as Brush;
            this.comboCustomers.Style = Application.Current.Resources["IntelliComboStyle"] as Style;

            this.bidPriceControl.ApplyTheme();
            this.offerPriceControl.ApplyTheme();

            this.priceSpreadControl.ApplyTheme();
        }

        /// <summary>
        /// Settings are reapplied only to the two spread boxes, not to the price controls.
        /// </summary>
        public void ApplySettings()
        {
            priceSpreadControl.BidSpreadControl.ApplySettings();
            priceSpreadControl.OfferSpreadControl.ApplySettings();
        }
    }
}
