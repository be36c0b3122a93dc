/*
 * Shows one editable row per configured tier of a customer spread stream for a chosen currency
 * pair, with a combo to switch streams. ShowTiers stores the pair and stream and fills the combo.
 * HandleConfigurationChange then rebuilds the grid rows (CreateLayout), fills them with configured
 * tier spreads (PopulateControls), applies live prices (UpdateUI) and sets the spin step
 * (HandleSkewPriceUpdate). Price updates arrive from the CustomerPricesDataStore singleton,
 * possibly off the UI thread, and are marshalled through the Dispatcher. A row edit is checked
 * against its neighbouring tiers and re-raised through SpreadChanged with the stream name.
 * InitializePostLogin must run before ShowTiers, because it sets the configuration object that the
 * rebuild reads.
 */
using BrameVan.Common.Data;
using BrameVan.Common.Data.MarketMaker;
using BrameVan.Common.RefData;
using BrameVan.Portable.GlobalData;
using static BrameVan.Portable.GridAPI.MarketMakerCustomerSpreads;
using BrameVan.Portable.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PrineLia.UI;
using System.Windows.Media;
using BrameVan;

namespace PrineLia.MarketMaker.UI
{
    /// <summary>
    /// Interaction logic for CustomerTierSpreadsControl.xaml
    /// </summary>
    public partial class CustomerTierSpreadsControl : UserControl
    {
        #region Private Members
        /// <summary>
        /// Currency pair whose tiers are shown; it stays empty until ShowTiers is called, and while
        /// it is empty every price update is ignored.
        /// </summary>
        private string selectedCcypair = string.Empty;
        /// <summary>
        /// Stream whose tiers are shown; set by ShowTiers, reset to the first stream by
        /// LoadStreamsCombo when the requested one is absent, and replaced when the user picks in
        /// the combo.
        /// </summary>
        private string selectedCustomerStream = string.Empty;
        #endregion Private Members

        #region Constructor

        public CustomerTierSpreadsControl()
        {
            InitializeComponent(); // this is defined in the xaml file
            // Must follow InitializeComponent, because it wires handlers onto the combo and button
            // that InitializeComponent creates.
            Initialize();
        }

        #endregion Constructor

        #region Public Members

        /// <summary>
        /// Binds to the owning panel and reads the global options and market maker configuration;
        /// ShowTiers and UpdateSpreads both read mmConfiguration, so this must be called before
        /// them.
        /// </summary>
        public void InitializePostLogin(FXIPanel Owner)
        {
            owner = Owner;
            owner.TransitionControlMargin = new System.Windows.Thickness(78, 0, 0, 0);

            userOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;
            mmConfiguration = BrameVan.Portable.GlobalData.AppData.MarketMakerConfigurationObj as MarketMakerConfiguration;
            try
            {
                // Unsubscribing first means repeated calls leave one handler per store instead of
                // stacking duplicates; the finally block re-adds them whether or not removal
                // threw.
                CustomerPricesDataStore.GetInstance().PricesUpdated -= OnPricesUpdated;
                SkewedPricesDataStore.GetInstance().PricesUpdated -= OnSkewedPricesUpdated;
            }
            catch (Exception)
            { }
            finally
            {
                CustomerPricesDataStore.GetInstance().PricesUpdated += OnPricesUpdated;
                SkewedPricesDataStore.GetInstance().PricesUpdated += OnSkewedPricesUpdated;
            }
        }

        public void ShowTiers(string CcyPair, string CustomerStream)
        {
            selectedCcypair = CcyPair;
            selectedCustomerStream = CustomerStream;

            // The combo is filled first so that selectedCustomerStream is corrected to the first
            // configured stream, if the requested one is absent, before the layout is built from
            // it.
            LoadStreamsCombo(CustomerStream);
            HandleConfigurationChange();
        }

        public void ClearPrices()
        {
            foreach (CustomerSpreadsControl control in customerSpreadControls)
            {
                control.ClearPrices();
            }
        }

        /// <summary>
        /// Re-reads the configuration for the current pair and stream and rebuilds rows, values,
        /// prices and spin steps.
        /// </summary>
        public void UpdateSpreads()
        {
            HandleConfigurationChange();
        }

        public void ApplyTheme()
        {
            this.gridUserControl.Background = Application.Current.Resources["mmMainPanelsBackground"] as Brush;

            this.textBlockStream.Foreground = Application.Current.Resources["mmpsTextForeground"] as Brush;
            this.comboStreams.Style = Application.Current.Resources["IntelliComboStyle"] as Style;
            this.buttonViewChange.Style = Application.Current.Resources["FXIImageButton"] as Style;

            foreach (CustomerSpreadsControl control in customerSpreadControls)
            {
                control.ApplyTheme();
            }
        }
        #endregion Public Members

        #region Private Members

        private void OnSkewedPricesUpdated(object sender, DataUpdateEventArgs e)
        {
        }

        /// <summary>
        /// Filters to updates that include the shown pair: an update listing EURUSD and GBPUSD
        /// refreshes while GBPUSD is shown, one listing only USDJPY is dropped; UpdateUI then reads
        /// the store itself and marshals to the UI thread.
        /// </summary>
        private void OnPricesUpdated(object sender, DataUpdateEventArgs e)
        {
            if (string.IsNullOrEmpty(selectedCcypair))
            {
                return;
            }

            if (e.UpdatedCcyPairs == null || e.UpdatedCcyPairs.Count == 0 ||
                !e.UpdatedCcyPairs.Contains(selectedCcypair))
            {
                return;
            }

            UpdateUI();
        }

        /// <summary>
        /// Row edits are re-raised outward with the current stream name filled in and
        /// AdjustTierSpreads cleared, so the listener knows which stream the tier belongs to;
        /// nothing is raised when no one has subscribed.
        /// </summary>
        private void OnSpreadChanged(object sender, MarketMakerCustomerSpreadEventArgs e)
        {
            if (SpreadChanged != null)
            {
                e.Stream = selectedCustomerStream;
                e.AdjustTierSpreads = false;
                SpreadChanged(this, e);
            }
        }

        private void OnHideDetailedViewButtonClick(object sender, EventArgs e)
        {
            if (ViewStreamsButtonClicked != null)
            {
                ViewStreamsButtonClicked(this, e);
            }
        }

        /// <summary>
        /// The args arrive by ref, so setting IsValid to false here reports the rejection back to
        /// the row control; a valid spread leaves IsValid as the row set it.
        /// </summary>
        private void OnSpreadControlSpreadValidated(object sender, ref SpreadValidateEventArgs EventArgs)
        {
            // Handle validation for the tier spread 
            bool isValidSpread = ValidateSpread(EventArgs.Tier, EventArgs.Spread, EventArgs.SpreadType);
            if (!isValidSpread)
            {
                EventArgs.IsValid = false;
                if (EventArgs.DisplayErrorMsg)
                {
                    owner.DisplayMessage(invalidSpreadMsg, MesssageDisplayTypes.Error);
                }
            }
        }

        /// <summary>
        /// Called when typed text matches no combo item. With an empty combo it returns default
        /// args; otherwise it shows an error, puts back the current stream (or the first item when
        /// no stream is set), and if that value is not in the list asks the combo to reset instead.
        /// </summary>
        private void OnStreamNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
        {
            e = new FXIComboBoxValidateEventArgs();
            if (comboStreams.Items.Count == 0)
            {
                return;
            }
            string message = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_CUSTOMER_SPREADS_CUSTOMER_SELECTION");
            FXIAlertWindow alertWindow = new FXIAlertWindow(BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionTitle, message, AlertImages.Error);
            alertWindow.ShowValidationError(null, ValidationErrorWindowButtons.OK, ValidationErrorWindowButtons.OK);

            string itemToSelect = string.IsNullOrEmpty(selectedCustomerStream) ? (comboStreams.Items[0] as string) : selectedCustomerStream;
            if (comboStreams.Items.Contains(itemToSelect))
            {
                comboStreams.EditableTextBox.Text = itemToSelect;
                comboStreams.EditableTextBox.Focus();
                comboStreams.EditableTextBox.SelectAll();
            }
            else
            {
                e.ResetValue = true;
            }
        }

        /// <summary>
        /// suspendNotifications is true while LoadStreamsCombo fills the combo, so the programmatic
        /// selection there does not trigger a second rebuild.
        /// </summary>
        private void OnStreamSelectedIndexChanged(object sender, EventArgs e)
        {
            if (suspendNotifications)
                return;

            selectedCustomerStream = comboStreams.EditableTextBox.Text;
            HandleConfigurationChange();
        }

        private void Initialize()
        {
            // One cached delegate is reused each time HandleSkewPriceUpdate re-posts itself to the
            // Dispatcher from another thread.
            uiUpdater = new Action(HandleSkewPriceUpdate);
            this.buttonViewChange.Click += new System.Windows.RoutedEventHandler(OnHideDetailedViewButtonClick);
            try
            {
                comboStreams.SelectedIndexChanged -= OnStreamSelectedIndexChanged;
                comboStreams.ItemNotFoundInList -= OnStreamNotFoundInList;
            }
            catch (Exception)
            { }
            finally
            {
                comboStreams.SelectedIndexChanged += OnStreamSelectedIndexChanged;
                comboStreams.ItemNotFoundInList += OnStreamNotFoundInList;
            }
            invalidSpreadMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_CORE_PRICE_SPREAD");
        }

        /// <summary>
        /// Fills the combo with the stream names for the selected pair. If the requested stream is
        /// among them it becomes the combo text; otherwise the first item is selected and
        /// selectedCustomerStream is reset to it. An unconfigured pair returns before the combo is
        /// cleared, so earlier items remain; a pair with no streams leaves the combo empty.
        /// </summary>
        private void LoadStreamsCombo(string streamToSelect)
        {
            ccyPairConfigDetails = mmConfiguration.GetCcyPairConfigurationDetails(selectedCcypair);
            if (ccyPairConfigDetails == null)
            {
                return;
            }

            List<string> displayNames = ccyPairConfigDetails.CustomerSpreads.StreamSpreadsCollection.Select(stream => stream.Name).ToList();
            comboStreams.Items.Clear();
            if (displayNames == null || displayNames.Count == 0)
            {
                return;
            }

            suspendNotifications = true;

            try
            {
                // Add available streams to the combo
                foreach (string item in displayNames)
                {
                    comboStreams.Items.Add(item);
                }

                if (!string.IsNullOrEmpty(streamToSelect) && displayNames.Contains(streamToSelect))
                {
                    if (comboStreams.EditableTextBox != null)
                    {
                        comboStreams.EditableTextBox.Text = streamToSelect;                        
                    }
                }
                else
                {
                    comboStreams.SelectedIndex = 0;
                    selectedCustomerStream = displayNames[0];
                }
            }
            finally
            {
                suspendNotifications = false;
            }
        }

        /// <summary>
        /// Full refresh for the current pair and stream; with no configuration for the pair, all
        /// rows are removed. The streamSpreads cached here is what ValidateSpread later compares
        /// edits against.
        /// </summary>
        private void HandleConfigurationChange()
        {
            ccyPairConfigDetails = mmConfiguration.GetCcyPairConfigurationDetails(selectedCcypair);
            if (ccyPairConfigDetails == null)
            {
                RemoveAllRows();
                return;
            }

            // Pick the selected stream 
            streamSpreads = ccyPairConfigDetails.CustomerSpreads.StreamSpreadsCollection.FirstOrDefault(t => t.Name == selectedCustomerStream);

            // Keeps the combo text in step with the stream actually displayed.
            comboStreams.EditableTextBox.Text = selectedCustomerStream;

            CreateLayout();
            PopulateControls();
            UpdateUI();
            HandleSkewPriceUpdate();
        }
        /// <summary>
        /// Makes the number of grid rows equal the number of tiers, reusing existing rows and
        /// controls. Going from 5 tiers to 3 removes rows 3 and 4 with their controls; going from 3
        /// to 5 appends rows 3 and 4 with new controls. Zero tiers removes everything and collapses
        /// the grid to height 0, which the next non-empty call clears back to its default.
        /// </summary>
        private void CreateLayout()
        {
            StreamSpreads streamToBuildLayout = ccyPairConfigDetails.CustomerSpreads.StreamSpreadsCollection.FirstOrDefault(t => t.Name == selectedCustomerStream);
            int numberOfTiers = streamToBuildLayout.TierSpreadsCollection.Count;
            if(numberOfTiers == 0)
            {
                RemoveAllRows();
                mainGrid.Height = 0;
                return;
            }
            if (mainGrid.Height == 0)
            {
                mainGrid.ClearValue(FrameworkElement.HeightProperty);
            }
            if (numberOfTiers != mainGrid.RowDefinitions.Count)
            {
                //Remove extra rows and their controls
                if (mainGrid.RowDefinitions.Count > numberOfTiers)
                {
                    int numberOfRowsToRemove = mainGrid.RowDefinitions.Count - numberOfTiers;
                    // A copy is enumerated so that removing children does not modify the
                    // collection being looped over.
                    List<CustomerSpreadsControl> controlsToRemove = new List<CustomerSpreadsControl>(mainGrid.Children.OfType<CustomerSpreadsControl>());
                    foreach (CustomerSpreadsControl control in controlsToRemove)
                    {
                        int rowIndex = Grid.GetRow(control);
                        if (rowIndex >= numberOfTiers)
                        {
                            mainGrid.Children.Remove(control);
                            control.SpreadChanged -= OnSpreadChanged;
                        }
                    }
                    // With 5 rows and 3 tiers this removes 2 rows starting at index 3.
                    mainGrid.RowDefinitions.RemoveRange(numberOfTiers, numberOfRowsToRemove);
                }
                else if (numberOfTiers > mainGrid.RowDefinitions.Count)
                {
                    // add empty rows that we need for the configured tiers
                    // add new rows for the new tiers and their controls
                    for (int rowIndex = mainGrid.RowDefinitions.Count; rowIndex < numberOfTiers; rowIndex++)
                    {
                        mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                        CustomerSpreadsControl control = new CustomerSpreadsControl(true);
                        try
                        {
                            // The control is brand new, so removing first only guarantees exactly
                            // one subscription per event.
                            control.SpreadChanged -= OnSpreadChanged;
                            control.SpreadValidated -= OnSpreadControlSpreadValidated;
                        }
                        catch (Exception)
                        { }
                        finally
                        {
                            control.SpreadChanged += OnSpreadChanged;
                            control.SpreadValidated += OnSpreadControlSpreadValidated;
                        }
                        control.Margin = new Thickness(2, 4, 0, 0);
                        mainGrid.Children.Add(control);
                        Grid.SetRow(control, rowIndex);
                    }
                }
            }
            
            // Rebuilt in grid child order; PopulateControls pairs these controls with tiers by
            // position.
            customerSpreadControls = new List<CustomerSpreadsControl>(mainGrid.Children.OfType<CustomerSpreadsControl>());
        }

        /// <summary>
        /// Pushes configured tier values into rows, pairing the i-th control with the i-th tier in
        /// collection order; it relies on CreateLayout having made the two counts equal.
        /// </summary>
        private void PopulateControls()
        {
            // Pick the selected stream
            StreamSpreads streamToDisplayOn = ccyPairConfigDetails.CustomerSpreads.StreamSpreadsCollection.FirstOrDefault(t => t.Name == selectedCustomerStream);
            if (streamToDisplayOn == null || streamToDisplayOn.TierSpreadsCollection == null || streamToDisplayOn.TierSpreadsCollection.Count == 0)
            {
                return;
            }
            int index = 0;
            foreach (CustomerSpreadsControl customerSpreadsControl in customerSpreadControls)
            {
                customerSpreadsControl.UpdateUI(streamToDisplayOn.TierSpreadsCollection[index++]);
            }
        }

        /// <summary>
        /// Empties the grid of tier controls and row definitions and clears the cached control
        /// list, so later price and theme passes touch no rows.
        /// </summary>
        private void RemoveAllRows()
        {
            List<CustomerSpreadsControl> controlsToRemove = new List<CustomerSpreadsControl>(mainGrid.Children.OfType<CustomerSpreadsControl>());
            foreach (CustomerSpreadsControl control in controlsToRemove)
            {
                mainGrid.Children.Remove(control);
            }
            if (mainGrid.RowDefinitions.Count > 0)
            {
                mainGrid.RowDefinitions.RemoveRange(0, mainGrid.RowDefinitions.Count);
            }
            customerSpreadControls.Clear();
        }

        /// <summary>
        /// Reads the latest price snapshot for the pair from the store; when none exists the rows'
        /// prices are cleared instead.
        /// </summary>
        private void UpdateUI()
        {
            CustomerPricesData data = CustomerPricesDataStore.GetInstance().GetCustomerSpreads(selectedCcypair);
            if (data == null)
            {
                ClearPrices();
                return;
            }
            UpdateUI(data);
        }

        /// <summary>
        /// Finds the price data for the selected stream, then matches each row by its Tier value,
        /// so a row with no matching tier data keeps its previous prices. Off the UI thread it
        /// re-posts itself with the same data and returns.
        /// </summary>
        private void UpdateUI(CustomerPricesData CustomerPricesDataObj)
        {
            // Update the stream with the prices as reported
            // Update prices into the controls
            if (CustomerPricesDataObj == null)
            {
                return;
            }

            // Check if UI thread
            if (!this.Dispatcher.CheckAccess())
            {
                //invoke this method on the UI thread 
                // this is async, but OK.  Chances are the next invoke will be blocked whereby UI will be updated with latest prices once again
                this.Dispatcher.BeginInvoke(new Action<CustomerPricesData>(UpdateUI), CustomerPricesDataObj);
                return;
            }

            if (string.IsNullOrEmpty(selectedCustomerStream))
                return;

            if (string.IsNullOrEmpty(selectedCcypair))
                return;

            // Update rows as per the data reefreshed
            CustomerSpreadsData streamSpreadsData = CustomerPricesDataObj.CustomerSpreadsDataList.FirstOrDefault(t => t.StreamName == selectedCustomerStream);
            if (streamSpreadsData != null)
            {
                foreach (CustomerSpreadsControl customerSpreadsControl in customerSpreadControls)
                {
                    CustomerTierSpreadsData tierSpreadsData = streamSpreadsData.TierSpreadsDataList.FirstOrDefault(t => t.Tier == customerSpreadsControl.Tier);
                    if (tierSpreadsData != null)
                    {
                        // Update the tier row
                        customerSpreadsControl.UpdateUI(tierSpreadsData);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the step of both bid and offer spin controls on every row: 1 when the pair's
        /// absolute best price spread exceeds 10, otherwise 0.1, including when no skew details
        /// exist. A spread of 12.5 gives 1; exactly 10 gives 0.1.
        /// </summary>
        private void HandleSkewPriceUpdate()
        {
            
            // Check if UI thread
            if (!this.Dispatcher.CheckAccess())
            {
                //invoke this method on the UI thread 
                // this is async, but OK.  Chances are the next invoke will be blocked whereby UI will be updated with latest prices once again
                this.Dispatcher.BeginInvoke(uiUpdater);
                return;
            }

            decimal adjustPriceDistance = 0.1m;
            SkewPriceDetails skewDetails = SkewedPricesDataStore.GetInstance().GetSkewDetails(selectedCcypair);
            if (skewDetails != null)
            {
                // Get the delta
                adjustPriceDistance = skewDetails.AbsoluteBestPriceSpread > 10m ? 1m : 0.1m;
            }
            foreach (CustomerSpreadsControl customerSpreadsControl in customerSpreadControls)
            {
                customerSpreadsControl.priceSpreadControl.BidSpreadControl.Increment = adjustPriceDistance;
                customerSpreadsControl.priceSpreadControl.OfferSpreadControl.Increment = adjustPriceDistance;
            }
        }

        /// <summary>
        /// Keeps same-side spreads non-decreasing across tiers: the value for tier n must be at
        /// least tier n-1's and at most tier n+1's, and a missing neighbour skips that check. With
        /// tier 1 bid 0.3 and tier 3 bid 0.8, a tier 2 bid of 0.5 passes while 0.2 or 0.9 fails.
        /// </summary>
        private bool ValidateSpread(int Tier, decimal Spread, MarketMakerSpreadTypes SpreadType)
        {
            TierSpreads tierBelow = GetTieredSpreadConfig(Tier - 1);
            if (tierBelow != null)
            {
                // Bid is compared only with bid; any other spread type is compared with the offer
                // spread.
                decimal tierBelowSpread = SpreadType == MarketMakerSpreadTypes.Bid ? tierBelow.BidSpread : tierBelow.OfferSpread;
                if (Spread < tierBelowSpread)
                {
                    return false;
                }
            }

            // Account for Tier Above
            TierSpreads tierAbove = GetTieredSpreadConfig(Tier + 1);
            if (tierAbove != null)
            {
                decimal tierAboveSpread = SpreadType == MarketMakerSpreadTypes.Bid ? tierAbove.BidSpread : tierAbove.OfferSpread;
                if (Spread > tierAboveSpread)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Looks up a tier by its Index in the streamSpreads cached by HandleConfigurationChange;
        /// returns null when none matches, such as one below the lowest tier.
        /// </summary>
        private TierSpreads GetTieredSpreadConfig(int Tier)
        {
            return streamSpreads.TierSpreadsCollection.FirstOrDefault(t => t.Index == Tier);
        }

        #endregion Private Members

        #region Event Handlers

        public event EventHandler ViewStreamsButtonClicked;
        /// <summary>
        /// Raised once per row edit, after OnSpreadChanged has set the stream name.
        /// </summary>
        public event EventHandler<MarketMakerCustomerSpreadEventArgs> SpreadChanged;

        #endregion Event Handlers

        #region Private Variables

        // Controls collection
        private List<CustomerSpreadsControl> customerSpreadControls = new List<CustomerSpreadsControl>();
        private MarketMakerConfiguration mmConfiguration;
        private MarketMakerCcyPairConfigDetails ccyPairConfigDetails;
        private StreamSpreads streamSpreads;
        private string invalidSpreadMsg;
        private Options userOptions;
        private Action uiUpdater;

        private FXIPanel owner;

        /// <summary>
        /// True only while LoadStreamsCombo is filling the combo.
        /// </summary>
        private bool suspendNotifications;
        #endregion Private Variables
    }
}
