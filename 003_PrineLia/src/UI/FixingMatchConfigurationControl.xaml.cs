/*
 * Lets the user pick a fixing source and builds the time-in-force choices that go with it. After
 * login, InitializePostLogin turns each venue in the fixing reference data into its fixing name,
 * drops venues without a name, and fills the combo box; a single name is shown as plain text
 * instead. When the fill finishes, and on each later selection change, PopulateTimeInForce runs
 * and FixingSourceChanged is raised. suspendEvents stops the handler from running part-way through
 * the fill, and the expiry-type event from orderTIFControl turns the TWAP fill option on or off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BrameVan.Common.RefData;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GridAPI;

namespace PrineLia.UI
{
    public partial class FixingMatchConfigurationControl : UserControl
    {
        /// <summary>
        /// Set by InitializePostLogin; GetFixingNameFromVenu and PopulateTimeInForce read it, so
        /// they need that call to have run first.
        /// </summary>
        private FXIRefData fxiRefData;
        /// <summary>
        /// True only while PopulateVenus rebuilds the combo, so selection changes fired by Clear,
        /// Add and the default selection return early; the finally block resets it.
        /// </summary>
        private bool suspendEvents;

        public FixingMatchConfigurationControl()
        {
            this.InitializeComponent();
            InitializeUI();
        }

        #region IConfigurableControl

        public void InitializePostLogin()
        {
            fxiRefData = AppData.FXIRefDataObj as FXIRefData;
            List<string> lstOrderMatchingTypes = fxiRefData.RiskNetRefData.FixingRiskNetDataCollection.GetVenues();
            string defaultMatchType = fxiRefData.RiskNetRefData.FixingRiskNetDataCollection.GetDefaultVenue();

            List<string> lstFilteredMatchingTypes = new List<string>();
            foreach (string venu in lstOrderMatchingTypes)
            {
                // A venue whose details have no name maps to an empty string and is left out, so
                // the combo holds only named fixings.
                string fixingName = GetFixingNameFromVenu(venu);
                if (!string.IsNullOrEmpty(fixingName))
                {
                    lstFilteredMatchingTypes.Add(fixingName);
                }
            }
            // The default venue is turned into a fixing name in the same way, because the combo
            // items are names and PopulateVenus compares the default against them.
            string defaultFixingSource = GetFixingNameFromVenu(defaultMatchType);
            PopulateVenus(lstFilteredMatchingTypes, defaultFixingSource);
        }

        /// <summary>
        /// Method to Apply Selected Theme
        /// </summary>
        public void ApplyTheme()
        {
            orderTIFControl.ApplyTheme();
            separator1.ApplyTheme();

            textBlockMatchDetails.Foreground = Application.Current.Resources["oepTextForeColor"] as System.Windows.Media.SolidColorBrush;
            textBlockFixingSource.Foreground = Application.Current.Resources["oepTextForeColor"] as System.Windows.Media.SolidColorBrush;
            comboFixingSources.Style = Application.Current.Resources["FXIComboBoxStyle"] as Style;
            comboFixingSources.ItemContainerStyle = Application.Current.Resources["FXIComboItemContainerStyle"] as Style;
            groupBoxExpiryAction.Style = Application.Current.Resources["FXIGroupBoxStyle"] as Style;
            radioBtnFillUsingTWAP.Style = Application.Current.Resources["FXIRadioButtonStyle"] as Style;
            radioBtnCancelBalance.Style = Application.Current.Resources["FXIRadioButtonStyle"] as Style;
        }
        
        public string GetSelectedFixingSource()
        {
            string selectedFixingSource = string.Empty;
            // With two or more items the combo is the control in use; with one item the name was
            // written to textBlockFixingSource by PopulateVenus, so it is read from there.
            if ((comboFixingSources.Items != null) && (comboFixingSources.Items.Count > 1))
            {
                selectedFixingSource = comboFixingSources.SelectedItem.ToString();
            }
            else
            {
                selectedFixingSource = textBlockFixingSource.Text;
            }

            return selectedFixingSource;
        }
        #endregion


        private void OnOrderExpiryTimeParamsChanged(OrderExpiryTimeChangedEventArgs ExpiryTimeChangedEventArgs)
        {
            // Only GOOD_TILL_FIXING allows filling the balance by TWAP; any other expiry type
            // disables that option and checks cancel-balance, so the disabled option cannot stay
            // selected.
            if (ExpiryTimeChangedEventArgs.OrderExpiryType == OrderExpiryTypes.GOOD_TILL_FIXING)
            {
                radioBtnFillUsingTWAP.IsEnabled = true;
            } 
            else
            {
                radioBtnFillUsingTWAP.IsEnabled = false;
                radioBtnCancelBalance.IsChecked = true;
            }
        }

        private void OnFixingSourceSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            HandleFixingSourceSelectionChanged();
        }

        #region Utility Methods

        private void InitializeUI()
        {
            orderTIFControl.AdjustLayoutForFixing();
            // The default good-till-time span is two minutes (hours 0, minutes 2, seconds 0).
            orderTIFControl.DefaultGTTTimeSpan = new TimeSpan(0, 2, 0);
            comboFixingSources.SelectionChanged += OnFixingSourceSelectionChanged;
            orderTIFControl.ExpiryTimeParamsChanged += OnOrderExpiryTimeParamsChanged;
        }

        private void PopulateTimeInForce()
        {
            string selectedFixingSource = GetSelectedFixingSource();
            if (string.IsNullOrEmpty(selectedFixingSource))
            {
                return;
            }

            // The lookup is by fixing name rather than by venue, because the selection holds the
            // name produced by GetFixingNameFromVenu.
            RiskNetData riskNetData = fxiRefData.RiskNetRefData.FixingRiskNetDataCollection.GetRiskNetReferenceDataByFixingName(selectedFixingSource);
            RiskNetMatchTypes orderMatchType = riskNetData.MatchType;
            string gttFix = OrderExpiryTypesDisplayNameMap.GOOD_TILL_FIXING_FULL_DISPLAY_NAME;

            List<string> lstTIFValues;
            // MAKE gives a choice of good-till-cancel or good-till-fixing, with good-till-fixing
            // preselected; every other match type gets only good-till-fixing, shown as a fixed
            // value.
            if (orderMatchType == RiskNetMatchTypes.MAKE)
            {
                lstTIFValues = new List<string>();
                lstTIFValues.Add(OrderExpiryTypesDisplayNameMap.GetDisplayValue(OrderExpiryTypes.GOOD_TILL_CANCEL));
                lstTIFValues.Add(gttFix);
                orderTIFControl.LoadTIFValues(lstTIFValues);
                orderTIFControl.comboTimeInForce.SelectedItem = gttFix;
            }
            else
            {
                lstTIFValues = new List<string>();
                lstTIFValues.Add(gttFix);
                orderTIFControl.LoadTIFValues(lstTIFValues);
                orderTIFControl.ShowFixedTIF(gttFix);
            }
        }

        private void HandleFixingSourceSelectionChanged()
        {
            if (suspendEvents)
            {
                return;
            }

            // The time-in-force list is rebuilt before listeners are told, so a
            // FixingSourceChanged handler already sees the new TIF values.
            PopulateTimeInForce();
            if (FixingSourceChanged != null)
            { 
                FixingSourceChanged(this, new EventArgs()); 
            }
        }


        private void PopulateVenus(List<string> VenuNames, string DefaultVenu)
        {
            // A null or empty list returns before the combo is touched, and FixingSourceChanged is
            // not raised.
            if ((VenuNames == null) || (VenuNames.Count == 0))
            {
                return;
            }

            suspendEvents = true;
            try
            {
                comboFixingSources.Items.Clear();
                foreach (string eachVenu in VenuNames)
                {
                    if (!string.IsNullOrEmpty(eachVenu))
                    {
                        comboFixingSources.Items.Add(eachVenu);
                    }
                }

                // For example, items A and B with default B select B; with default C, or no
                // default, index 0 (A) is selected. A single item is shown in the text block and
                // the combo is not made visible.
                if (comboFixingSources.Items.Count > 1)
                {
                    comboFixingSources.Visibility = Visibility.Visible;
                    if (!string.IsNullOrEmpty(DefaultVenu) && comboFixingSources.Items.Contains(DefaultVenu))
                    {
                        comboFixingSources.SelectedItem = DefaultVenu;
                    }
                    else
                    {
                        comboFixingSources.SelectedIndex = 0;
                    }
                }
                else
                {
                    textBlockFixingSource.Text = comboFixingSources.Items[0] as string;
                    textBlockFixingSource.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception while populating fixing venus", ex);
            }
            finally
            {
                suspendEvents = false;
            }

            // Runs once after suspendEvents is cleared, so the TIF values and listeners are
            // updated once for the whole fill and not for each item added.
            HandleFixingSourceSelectionChanged();
        }

        private string GetFixingNameFromVenu(string fixingVenu)
        {
            string fixingName = string.Empty;
            if (string.IsNullOrEmpty(fixingVenu))
            {
                return fixingName;
            }

            FixingDetails fixingDetails = fxiRefData.RiskNetRefData.FixingRiskNetDataCollection.GetRiskNetReferenceData(fixingVenu).FixingDetailsObj;
            if ((fixingDetails != null) && !string.IsNullOrEmpty(fixingDetails.Name))
            {
                fixingName = fixingDetails.Name;
            }

            return fixingName;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised by HandleFixingSourceSelectionChanged after the time-in-force values are
        /// refreshed, except while suspendEvents is set.
        /// </summary>
        public event EventHandler FixingSourceChanged;

        #endregion
    }
}
