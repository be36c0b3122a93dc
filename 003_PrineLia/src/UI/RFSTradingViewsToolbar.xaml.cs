/*
 * Keeps one of three toggle buttons checked for the current trading view and raises
 * TradingViewToggled when the user clicks one. A click runs through SelectView, the same method
 * callers use to set the view in code, so both paths re-check the buttons and report the view to
 * the panel link controller. The last selected view is remembered so that a controller attached
 * later is told it at once.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;

namespace PrineLia.UI
{
    /// <summary>
    /// Title-bar toolbar of the RFS trading window: switches between the spot/outright, swap and
    /// swap-points views and shows the RFS panel link.
    /// </summary>
    public partial class RFSTradingViewsToolbar : UserControl
    {
        /// <summary>
        /// CurrentView is always one of the three button views, never the compact view.
        /// </summary>
        public delegate void TradingViewToggledEventHandler(object sender, FXIViews CurrentView);

        public event TradingViewToggledEventHandler TradingViewToggled;

        /// <summary>
        /// Maps each button to its view; the keys drive click wiring, check state and theming
        /// alike.
        /// </summary>
        private Dictionary<ToggleButton, FXIViews> viewButtons;
        private RFSPanelLinkController rfsPanelLinkController;
        /// <summary>
        /// Starts at spot/outright, so a controller set before any SelectView is told that view.
        /// </summary>
        private FXIViews selectedView = FXIViews.RFSSpotOutright;

        public RFSTradingViewsToolbar()
        {
            InitializeComponent();

            viewButtons = new Dictionary<ToggleButton, FXIViews>()
            {
                { buttonSpotOutright, FXIViews.RFSSpotOutright },
                { buttonSwap, FXIViews.RFSSwap },
                { buttonSwapPoints, FXIViews.RFSSwapPoints }
            };

            foreach (ToggleButton button in viewButtons.Keys)
            {
                button.Click += OnViewButtonClick;
            }
        }

        /// <summary>
        /// Hides the views the user's permissions take away.
        /// </summary>
        public void InitializePostLogin()
        {
            // Reads the logged-in user's permissions, so AppData.UserPermissionsObj must be set
            // before this runs; hiding a button does not change the selected view.
            buttonSpotOutright.Visibility = AppData.UserPermissionsObj.HideRFSSpotOutrightModule ? Visibility.Collapsed : Visibility.Visible;
            buttonSwap.Visibility = AppData.UserPermissionsObj.HideRFSSwapModule ? Visibility.Collapsed : Visibility.Visible;
            buttonSwapPoints.Visibility = AppData.UserPermissionsObj.HideRFSSwapPointsModule ? Visibility.Collapsed : Visibility.Visible;
        }

        public void SelectView(FXIViews SelectedView)
        {
            // The compact spot view is the spot/outright view.
            if (SelectedView == FXIViews.RFSSpotOutrightCompact)
            {
                SelectedView = FXIViews.RFSSpotOutright;
            }

            selectedView = SelectedView;
            foreach (KeyValuePair<ToggleButton, FXIViews> entry in viewButtons)
            {
                // One button ends up checked for a button view; any other view leaves all three
                // unchecked.
                entry.Key.IsChecked = entry.Value == SelectedView;
            }

            if (rfsPanelLinkController != null)
            {
                // The hash code identifies this toolbar to the shared controller.
                rfsPanelLinkController.SetActiveView(this.GetHashCode(), SelectedView);
            }
        }

        /// <summary>
        /// The link indicator binds to the controller; the shown view is reported to it at once.
        /// </summary>
        public void SetRFSPanelLinkController(RFSPanelLinkController RFSPanelLinkController)
        {
            rfsPanelLinkController = RFSPanelLinkController;
            ellipsePanelLink.DataContext = RFSPanelLinkController;
            if (rfsPanelLinkController != null)
            {
                rfsPanelLinkController.SetActiveView(this.GetHashCode(), selectedView);
            }
        }

        public void ApplyTheme()
        {
            try
            {
                foreach (ToggleButton button in viewButtons.Keys)
                {
                    // A missing resource gives a null style through the cast rather than an
                    // exception, so only thrown errors reach the log below.
                    button.Style = Application.Current.Resources["FXIToggleButtonStyle"] as Style;
                }

                borderSeparator.Background = Application.Current.Resources["mpVerticalSeparatorBackground"] as SolidColorBrush;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at RFSTradingViewsToolbar.ApplyTheme", ex);
            }
        }

        private void OnViewButtonClick(object sender, RoutedEventArgs e)
        {
            // A ToggleButton flips its own check state before Click, so clicking the checked
            // button would uncheck it; SelectView then sets every state back from the map.
            FXIViews View = viewButtons[(ToggleButton)sender];
            SelectView(View);

            if (TradingViewToggled != null)
            {
                TradingViewToggled(this, View);
            }
        }
    }
}
