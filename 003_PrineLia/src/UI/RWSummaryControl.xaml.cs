/*
 * Shows a risk warehouse summary for one currency pair (yield, volume, realized and unrealized
 * PNL, net position) with an auto-hedging toggle, and sends risk-mode changes to the grid API.
 * InitializePostLogin must run first: it stores the owner panel and subscribes to data-store and
 * acknowledgement events, which ReleaseResources removes again. SetCcyPair picks the pair. Store
 * updates then flow through UpdateSummary, which moves to the UI thread and copies the pair's
 * snapshot into the text blocks and the toggle. Two flags, userUpdatingRiskMode and
 * suspendUpdates, hold back snapshot-driven changes while a risk-mode request is waiting for its
 * acknowledgement.
 */
using PrineLia.GlobalData;
using BrameVan.Common.Data;
using BrameVan.Common.GridAPI;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PrineLia.UI
{
    /// <summary>
    /// Read-only pair of decimal bounds, fixed at construction.
    /// </summary>
    internal class SkewRange
    {
        private decimal minValue;
        private decimal maxValue;

        /// <summary>
        /// Stores both bounds as given; nothing checks that MinValue is not greater than MaxValue.
        /// </summary>
        internal SkewRange(decimal MinValue, decimal MaxValue)
        {
            minValue = MinValue;
            maxValue = MaxValue;
        }

        public decimal Min
        {
            get
            {
                return minValue;
            }
        }

        public decimal Max
        {
            get
            {
                return maxValue;
            }
        }
    }

    /// <summary>
    /// Interaction logic for RWSummaryControl.xaml
    /// </summary>
    public partial class RWSummaryControl : UserControl
    {
        /// <summary>
        /// Null until SetCcyPair runs, and the parameterless UpdateSummary does nothing while it is
        /// null or empty.
        /// </summary>
        private string selectedCcyPair = null;
        /// <summary>
        /// The last risk mode read from a snapshot, starting at BothSidesOn; a toggle click is
        /// compared against it to skip requests that change nothing.
        /// </summary>
        private RiskModes activeRiskMode = RiskModes.BothSidesOn;
        /// <summary>
        /// True from a user's risk-mode request until its acknowledgement; while set, snapshots
        /// still update the figures but do not overwrite activeRiskMode or the toggle.
        /// </summary>
        private bool userUpdatingRiskMode = false;
        private FXIPanel ownerControl;
        public event RiskModeUpdateEventHandler RiskModeUpdated;
        /// <summary>
        /// While true, UpdateSummary drops every snapshot. TurnOnRiskMode and TurnOffRiskMode set
        /// it; SetCcyPair and a risk-mode acknowledgement clear it.
        /// </summary>
        private bool suspendUpdates;

        public RWSummaryControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must run before the session, settings and acknowledgement handlers, which all use
        /// ownerControl. Each call adds the subscriptions again, so calling it twice without
        /// ReleaseResources would run each handler twice per event.
        /// </summary>
        public void InitializePostLogin(FXIPanel Owner)
        {
            ownerControl = Owner;
            RiskWarehouseDataStore.GetInstance().RiskWareHouseDataUpdateAvailable += OnRiskWareHouseDataUpdateAvailable;

            RiskWarehouseDataStore.GetInstance().FormattingUpdated += OnDataStoreFormattingUpdated;

            GridAPIClient.Instance.RiskWarehousePolicyRiskModeUpdateAcknowledged += OnRiskModeUpdateAcknowledged;

            // Sets a margin of 260 left and 4 top on the owner panel's transition control.
            ownerControl.TransitionControlMargin = new Thickness(260, 4, 0, 0);

            this.buttonToggleAutoHedging.Click += OnAutoHedgingButtonClick;
        }

        /// <summary>
        /// For example, a reporting currency of USD gives "(USD/M)" for yield and "(USD)" for
        /// volume and both PNL labels. Re-running SetCcyPair then reloads the rules and summary,
        /// which also clears suspendUpdates.
        /// </summary>
        public void HandleRiskWarehouseSettingsUpdated()
        {
            RiskWarehouseSettings LocalSettings = RiskWarehouseDataStore.GetInstance().GetSettings();
            if (LocalSettings != null)
            {
                this.textBlockYieldCcy.Text = "(" + LocalSettings.ReportingCurrency + "/M)";
                this.textBlockVolumeCcy.Text = "(" + LocalSettings.ReportingCurrency + ")";
                this.textBlockRealizedPNLCcy.Text = textBlockVolumeCcy.Text;
                this.textBlockUnrealizedPNLCcy.Text = textBlockVolumeCcy.Text;
            }

            if (!string.IsNullOrEmpty(selectedCcyPair))
            {
                SetCcyPair(selectedCcyPair);
            }
        }

        /// <summary>
        /// Pulls the selected pair's data from the store; the private overload does the UI work on
        /// the dispatcher thread.
        /// </summary>
        public void UpdateSummary()
        {
            if (string.IsNullOrEmpty(selectedCcyPair))
            {
                return;
            }

            RiskWarehouseData LocalDataObj = RiskWarehouseDataStore.GetInstance().GetRiskWarehouseData(selectedCcyPair);
            UpdateSummary(LocalDataObj);
        }

        /// <summary>
        /// Always applies the normal value and background-free brushes, so applying a theme while
        /// the warehouse is disabled gives the figures their enabled colours while the mask stays
        /// visible.
        /// </summary>
        public void ApplyTheme()
        {
            this.rwPositionPnLControl.ApplyTheme();

            textBlockYield.Foreground = Application.Current.Resources["mmRWSummaryValueForeColor"] as SolidColorBrush;
            textBlockYieldLabel.Foreground = Application.Current.Resources["mmRWSummaryLabelForeColor"] as SolidColorBrush;
            textBlockYieldCcy.Foreground = Application.Current.Resources["mmRWSummaryLabelForeColor"] as SolidColorBrush;

            textBlockVolume.Foreground = Application.Current.Resources["mmRWSummaryValueForeColor"] as SolidColorBrush;
            textBlockVolumeLabel.Foreground = Application.Current.Resources["mmRWSummaryLabelForeColor"] as SolidColorBrush;
            textBlockVolumeCcy.Foreground = Application.Current.Resources["mmRWSummaryLabelForeColor"] as SolidColorBrush;

            textBlockRealizedPNL.Foreground = Application.Current.Resources["mmRWSummaryValueForeColor"] as SolidColorBrush;
            textBlockRealizedPNLLabel.Foreground = Application.Current.Resources["mmRWSummaryLabelForeColor"] as SolidColorBrush;
            textBlockRealizedPNLCcy.Foreground = Application.Current.Resources["mmRWSummaryLabelForeColor"] as SolidColorBrush;

            textBlockUnrealizedPNL.Foreground = Application.Current.Resources["mmRWSummaryValueForeColor"] as SolidColorBrush;
            textBlockUnrealizedPNLLabel.Foreground = Application.Current.Resources["mmRWSummaryLabelForeColor"] as SolidColorBrush;
            textBlockUnrealizedPNLCcy.Foreground = Application.Current.Resources["mmRWSummaryLabelForeColor"] as SolidColorBrush;

            textBlockPosition.Foreground = Application.Current.Resources["mmRWSummaryPositionForeColor"] as SolidColorBrush;

            this.textBlockAutoHedging.Foreground = Application.Current.Resources["mmRWAutoHedgingLabelForeColor"] as SolidColorBrush;
        }

        /// <summary>
        /// Rules are pushed before the summary. Clearing suspendUpdates here means a pair change
        /// ends any pause set by TurnOnRiskMode or TurnOffRiskMode.
        /// </summary>
        public void SetCcyPair(string CcyPair)
        {
            selectedCcyPair = CcyPair;

            CcyPairRiskRulesData CcyPairRiskRulesDataObj = RiskWarehouseDataStore.GetInstance().GetCcyPairRiskRules(selectedCcyPair);
            suspendUpdates = false;

            UpdateRules(CcyPairRiskRulesDataObj);
            UpdateSummary();
        }

        /// <summary>
        /// Besides enabling the area, the overload called here logs and sends a BothSidesOn request
        /// to the grid API. Summary updates stay suspended until that request is acknowledged or a
        /// pair is selected.
        /// </summary>
        public void TurnOnRiskMode()
        {
            this.buttonToggleAutoHedging.IsChecked = true;
            suspendUpdates = true;
            UpdateWarehouseDisabledState(RiskModes.BothSidesOn); // To make sure that the warehouse area is enabled
        }

        /// <summary>
        /// Disables the area and sends a RiskOff request. Unlike TurnOnRiskMode it leaves the
        /// toggle as it is.
        /// </summary>
        public void TurnOffRiskMode()
        {
            suspendUpdates = true;
            UpdateWarehouseDisabledState(RiskModes.RiskOff);
        }

        /// <summary>
        /// Re-queues itself on the UI thread when called from another thread, then resets every
        /// figure to "--".
        /// </summary>
        public void Clear()
        {
            if(!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(Clear));
                return;
            }

            this.textBlockYield.Text = "--";
            this.textBlockVolume.Text = "--";
            this.textBlockRealizedPNL.Text = "--";
            this.textBlockUnrealizedPNL.Text = "--";
            this.textBlockPosition.Text = "--";

            this.rwPositionPnLControl.Clear();
        }

        public void ReleaseResources()
        {
            RiskWarehouseDataStore.GetInstance().RiskWareHouseDataUpdateAvailable -= OnRiskWareHouseDataUpdateAvailable;
            RiskWarehouseDataStore.GetInstance().FormattingUpdated -= OnDataStoreFormattingUpdated;
            GridAPIClient.Instance.RiskWarehousePolicyRiskModeUpdateAcknowledged -= OnRiskModeUpdateAcknowledged;
            this.buttonToggleAutoHedging.Click -= OnAutoHedgingButtonClick;
        }

        public void ApplySettings()
        {
            this.rwPositionPnLControl.ApplySettings();
        }

        /// <summary>
        /// Enables the warehouse area and removes the owner's static message; exceptions are logged
        /// rather than rethrown to the caller.
        /// </summary>
        public void HandleRiskWarehouseSessionRestored()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(HandleRiskWarehouseSessionRestored));
                return;
            }
            try
            {
                EnabledWarehouse();
                ownerControl.ClearStaticMessage();
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at RWSummaryControl.HandleRiskWarehouseSessionRestored ", ex);
            }
        }

        /// <summary>
        /// Resets the figures, shows the disconnected text as a static error on the owner, then
        /// greys the area. Exceptions are logged, not rethrown.
        /// </summary>
        public void HandleRiskWarehouseSessionDisconnected()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(HandleRiskWarehouseSessionDisconnected));
                return;
            }

            try
            {
                Clear();
                string LocalMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_RISK_WARE_HOUSE_DISCONNECTED");
                ownerControl.DisplayStaticMessage(LocalMessage, MesssageDisplayTypes.ERROR_MESSAGE);
                DisabledWarehouse();
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at RWSummaryControl.HandleRiskWarehouseSessionDisconnected ", ex);
            }
        }

        /// <summary>
        /// Runs on whatever thread the store raises from; UpdateSummary handles the move to the UI
        /// thread.
        /// </summary>
        private void OnRiskWareHouseDataUpdateAvailable(object sender, DataUpdateEventArgs e)
        {
            UpdateSummary();
        }

        private void OnDataStoreFormattingUpdated(object sender, EventArgs e)
        {
            this.rwPositionPnLControl.ApplySettings();
        }

        /// <summary>
        /// A null argument is dropped before marshalling. The same handler is queued on the UI
        /// thread with the original sender and arguments.
        /// </summary>
        private void OnRiskModeUpdateAcknowledged(object sender, RiskWarehouseRiskModeUpdateEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new EventHandler<RiskWarehouseRiskModeUpdateEventArgs>(OnRiskModeUpdateAcknowledged), sender, e);
                return;
            }

            // Any acknowledgement, successful or not, resumes snapshot updates and lets snapshots
            // drive the toggle again.
            suspendUpdates = false;
            userUpdatingRiskMode = false;
            if (!e.RequestSuccessful)
            {
                string DisplayMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_DISPLAY_RISK_MODE_UPDATE_FAILED");
                ownerControl.DisplayMessage(DisplayMessage, MesssageDisplayTypes.ERROR_MESSAGE);
            }
        }

        /// <summary>
        /// Checked maps to BothSidesOn and unchecked to BothSidesOff. For example, with
        /// activeRiskMode at RiskOff, unchecking gives BothSidesOff, which differs, so a request is
        /// sent.
        /// </summary>
        private void OnAutoHedgingButtonClick(object sender, RoutedEventArgs e)
        {
            RiskModes UpdatedRiskMode = RiskModes.BothSidesOn;
            if(this.buttonToggleAutoHedging.IsChecked.Value)
            {
                UpdatedRiskMode = RiskModes.BothSidesOn;
            }
            else
            {
                UpdatedRiskMode = RiskModes.BothSidesOff;
            }

            if (UpdatedRiskMode == this.activeRiskMode)
            {
                return;
            }

            UpdateRiskMode(UpdatedRiskMode);
        }

        /// <summary>
        /// Needs a non-null data object. A null snapshot is still passed to rwPositionPnLControl,
        /// and every figure then shows "--".
        /// </summary>
        private void UpdateSummary(RiskWarehouseData RiskWarehouseDataObj)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<RiskWarehouseData>(UpdateSummary), RiskWarehouseDataObj);
                return;
            }
            if (suspendUpdates) {
                return;
            }

            this.rwPositionPnLControl.Update(RiskWarehouseDataObj.CcyPairSnapShot);

            string DisplayYield = "--";
            string DisplayVolume = "--";
            string DisplayRealizedPNL = "--";
            string DisplayUnrealizedPNL = "--";
            string DisplayNetPosition = "--";

            if (RiskWarehouseDataObj.CcyPairSnapShot != null)
            {
                DisplayYield = RiskWarehouseDataObj.CcyPairSnapShot.DisplayYield;
                DisplayVolume = RiskWarehouseDataObj.CcyPairSnapShot.DisplayVolume;
                DisplayRealizedPNL = RiskWarehouseDataObj.CcyPairSnapShot.DisplayRealizedPNL;
                DisplayUnrealizedPNL = RiskWarehouseDataObj.CcyPairSnapShot.DisplayUnrealizedPNL;
                DisplayNetPosition = RiskWarehouseDataObj.CcyPairSnapShot.DisplayNetOpenPosition;
            }

            this.textBlockYield.Text = DisplayYield;
            this.textBlockVolume.Text = DisplayVolume;
            this.textBlockRealizedPNL.Text = DisplayRealizedPNL;
            this.textBlockUnrealizedPNL.Text = DisplayUnrealizedPNL;
            this.textBlockPosition.Text = DisplayNetPosition;

            // The toggle is set only for BothSidesOn and BothSidesOff; for any other mode it keeps
            // its state, but listeners are still told the mode and the enabled state is refreshed.
            if (RiskWarehouseDataObj.CcyPairSnapShot != null && !userUpdatingRiskMode)
            {
                activeRiskMode = RiskWarehouseDataObj.CcyPairSnapShot.RiskMode;

                switch (activeRiskMode)
                {
                    case RiskModes.BothSidesOn:
                        this.buttonToggleAutoHedging.IsChecked = true;
                        break;
                    case RiskModes.BothSidesOff:
                        this.buttonToggleAutoHedging.IsChecked = false;
                        break;
                }
                if (RiskModeUpdated != null)
                {
                    RiskModeUpdated(this, activeRiskMode);
                }
                UpdateWarehouseDisabledState();
            }
        }

        /// <summary>
        /// Rules go to the child control even when null; a null rule set also clears that control.
        /// </summary>
        private void UpdateRules(CcyPairRiskRulesData CcyPairRiskRulesDataObj)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<CcyPairRiskRulesData>(UpdateRules), CcyPairRiskRulesDataObj);
                return;
            }

            this.rwPositionPnLControl.UpdateRules(CcyPairRiskRulesDataObj);

            if (CcyPairRiskRulesDataObj == null)
            {
                this.rwPositionPnLControl.Clear();
            }
        }

        /// <summary>
        /// The visual state is refreshed from activeRiskMode, which still holds the previous mode
        /// here because it only changes when a snapshot arrives. The flag is raised before the
        /// request so that snapshots arriving meanwhile do not reset the toggle.
        /// </summary>
        private void UpdateRiskMode(RiskModes SelectedRiskMode)
        {
            if (SelectedRiskMode == this.activeRiskMode)
            {
                return;
            }
            UpdateWarehouseDisabledState();
            userUpdatingRiskMode = true;
            MessageLogger.Instance.LogMessage("RiskMode updated by user:" + selectedCcyPair + "|" + SelectedRiskMode.ToString());
            GridAPIClient.Instance.UpdateRiskWarehousePolicyRiskMode(this.selectedCcyPair, SelectedRiskMode);
        }

        /// <summary>
        /// Changes only the visual state, from activeRiskMode: RiskOff disables, and every other
        /// mode enables.
        /// </summary>
        private void UpdateWarehouseDisabledState()
        {
            if (this.activeRiskMode == RiskModes.RiskOff)
            {
                DisabledWarehouse();
            }
            else
            {
                EnabledWarehouse();
            }
        }

        /// <summary>
        /// Unlike the parameterless version, this overload also logs and sends the given mode to
        /// the grid API for the selected pair.
        /// </summary>
        private void UpdateWarehouseDisabledState(RiskModes SelectedRiskMode)
        {
            if (SelectedRiskMode == RiskModes.RiskOff)
            {
                DisabledWarehouse();
            }
            else
            {
                EnabledWarehouse();
            }
            MessageLogger.Instance.LogMessage("RiskMode updated by user:" + selectedCcyPair + "|" + SelectedRiskMode.ToString());
            GridAPIClient.Instance.UpdateRiskWarehousePolicyRiskMode(this.selectedCcyPair, SelectedRiskMode);
        }

        /// <summary>
        /// Shows the mask, switches the figures and background to the risk-off brushes, and puts
        /// the child control into risk-off mode.
        /// </summary>
        private void DisabledWarehouse()
        {
            this.disableMask.Visibility = Visibility.Visible;

            textBlockYield.Foreground = Application.Current.Resources["mmRWSummaryValueForeColorOnRiskOff"] as SolidColorBrush;
            textBlockVolume.Foreground = Application.Current.Resources["mmRWSummaryValueForeColorOnRiskOff"] as SolidColorBrush;
            textBlockRealizedPNL.Foreground = Application.Current.Resources["mmRWSummaryValueForeColorOnRiskOff"] as SolidColorBrush;
            textBlockUnrealizedPNL.Foreground = Application.Current.Resources["mmRWSummaryValueForeColorOnRiskOff"] as SolidColorBrush;

            textBlockPosition.Foreground = Application.Current.Resources["mmRWSummaryPositionForeColorOnRiskOff"] as SolidColorBrush;

            this.borderRWSummaryBg.Background = Application.Current.Resources["mmRWSummaryBackColorOnRiskOff"] as SolidColorBrush;

            this.rwPositionPnLControl.TurnOffRiskMode();
        }

        /// <summary>
        /// Mirror of DisabledWarehouse: hides the mask, restores the normal brushes and turns the
        /// child control's risk mode back on.
        /// </summary>
        private void EnabledWarehouse()
        {
            this.disableMask.Visibility = Visibility.Collapsed;

            textBlockYield.Foreground = Application.Current.Resources["mmRWSummaryValueForeColor"] as SolidColorBrush;
            textBlockVolume.Foreground = Application.Current.Resources["mmRWSummaryValueForeColor"] as SolidColorBrush;
            textBlockRealizedPNL.Foreground = Application.Current.Resources["mmRWSummaryValueForeColor"] as SolidColorBrush;
            textBlockUnrealizedPNL.Foreground = Application.Current.Resources["mmRWSummaryValueForeColor"] as SolidColorBrush;

            textBlockPosition.Foreground = Application.Current.Resources["mmRWSummaryPositionForeColor"] as SolidColorBrush;

            this.borderRWSummaryBg.Background = Application.Current.Resources["mmRWSummaryBackColor"] as SolidColorBrush;

            this.rwPositionPnLControl.TurnOnRiskMode();
        }
    }
}
