/*
 * Maps six toggle buttons to the views they select and raises TradingViewToggled when one is
 * clicked, with SelectView checking only the matching button. The panel-link combo lists the
 * PanelLinks values and raises PanelLinkChanged only for a user's choice. SetPanelLinkColor and
 * SelectView let the owner show a restored state without an event being raised back.
 * InitializePostLogin and ChangedState only change which buttons are visible.
 */
using System;
using System.Linq;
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
    /// Title-bar toolbar of an ESP trading views container: switches the shown view (board, full
    /// book, ladder, prices, price grid, chart) and picks the panel link.
    /// </summary>
    public partial class ESPTradingViewsToolbar : UserControl
    {
        public delegate void TradingViewToggledEventHandler(object sender, FXIViews CurrentView);
        public delegate void PanelLinkChangedEventHandler(object sender, PanelLinks PanelLinkColor);

        public event TradingViewToggledEventHandler TradingViewToggled;
        public event PanelLinkChangedEventHandler PanelLinkChanged;

        /// <summary>
        /// The click handler and SelectView both work from this map, so a new view button needs an
        /// entry here as well as in the XAML.
        /// </summary>
        private Dictionary<ToggleButton, FXIViews> viewButtons;
        /// <summary>
        /// True only while SetPanelLinkColor assigns the selection, so that change is not reported
        /// as a user choice.
        /// </summary>
        private bool settingPanelLink;

        public ESPTradingViewsToolbar()
        {
            InitializeComponent();

            viewButtons = new Dictionary<ToggleButton, FXIViews>()
            {
                { buttonFXBoard, FXIViews.FXBoard },
                { buttonFullBook, FXIViews.FullBook },
                { buttonLadder, FXIViews.Ladder },
                { buttonPrices, FXIViews.Prices },
                { buttonPriceGrid, FXIViews.PriceGrid },
                { buttonChart, FXIViews.Charts }
            };

            foreach (ToggleButton button in viewButtons.Keys)
            {
                button.Click += OnViewButtonClick;
            }

            // Enum.GetValues returns one entry per name, so Distinct drops repeats when two names
            // share a value. The items are PanelLinks values, so SelectedItem casts straight back
            // to the enum.
            comboPanelLink.ItemsSource = Enum.GetValues(typeof(PanelLinks)).Cast<PanelLinks>().Distinct().ToList();
            comboPanelLink.SelectionChanged += OnPanelLinkSelectionChanged;
        }

        /// <summary>
        /// The user's Hide*Module permissions collapse the matching view buttons, the views that
        /// ESPTradingViewsContainer.RestoreLayout falls back from.
        /// </summary>
        public void InitializePostLogin()
        {
            buttonFullBook.Visibility = AppData.UserPermissionsObj.HideFullBookModule ? Visibility.Collapsed : Visibility.Visible;
            buttonLadder.Visibility = AppData.UserPermissionsObj.HideLadderModule ? Visibility.Collapsed : Visibility.Visible;
            buttonPrices.Visibility = AppData.UserPermissionsObj.HideWatchlistModule ? Visibility.Collapsed : Visibility.Visible;
            buttonChart.Visibility = AppData.UserPermissionsObj.HideChartsModule ? Visibility.Collapsed : Visibility.Visible;
        }

        public void SelectView(FXIViews SelectedView)
        {
            // A view with no entry in the map leaves every button unchecked.
            foreach (KeyValuePair<ToggleButton, FXIViews> entry in viewButtons)
            {
                entry.Key.IsChecked = entry.Value == SelectedView;
            }
        }

        public void SetPanelLinkColor(PanelLinks PanelLink)
        {
            settingPanelLink = true;
            try
            {
                // Setting SelectedItem raises SelectionChanged at once, while the flag is still
                // set.
                comboPanelLink.SelectedItem = PanelLink;
            }
            finally
            {
                // The finally clears the flag even if a handler throws. Otherwise every later user
                // choice would be ignored.
                settingPanelLink = false;
            }
        }

        /// <summary>
        /// FullView shows every part; OnlyPanelLink hides the view buttons (the board toolbar
        /// takes over while the board is detached); WithoutFXBoard hides only the board button.
        /// </summary>
        public void ChangedState(FXTradingViewToolbarState State)
        {
            panelViews.Visibility = State == FXTradingViewToolbarState.OnlyPanelLink ? Visibility.Collapsed : Visibility.Visible;
            // The separator follows the view panel, so it is hidden whenever the view buttons are.
            borderSeparator.Visibility = panelViews.Visibility;
            // In OnlyPanelLink the board button is set visible, but it still stays hidden because
            // its whole panel is collapsed.
            buttonFXBoard.Visibility = State == FXTradingViewToolbarState.WithoutFXBoard ? Visibility.Collapsed : Visibility.Visible;
        }

        public void ApplyTheme()
        {
            try
            {
                foreach (ToggleButton button in viewButtons.Keys)
                {
                    // The as-cast gives null for a missing key, which resets the button to its
                    // default style instead of throwing.
                    button.Style = Application.Current.Resources["FXIToggleButtonStyle"] as Style;
                }

                borderSeparator.Background = Application.Current.Resources["mpVerticalSeparatorBackground"] as SolidColorBrush;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at ESPTradingViewsToolbar.ApplyTheme", ex);
            }
        }

        private void OnViewButtonClick(object sender, RoutedEventArgs e)
        {
            // Only the mapped buttons get this handler, so the cast and the lookup always find an
            // entry.
            FXIViews View = viewButtons[(ToggleButton)sender];
            // Clicking a ToggleButton that is already checked unchecks it, so the clicked view is
            // checked again here.
            SelectView(View);

            if (TradingViewToggled != null)
            {
                TradingViewToggled(this, View);
            }
        }

        private void OnPanelLinkSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips the change made by SetPanelLinkColor, and also a selection that has been
            // cleared.
            if (settingPanelLink || comboPanelLink.SelectedItem == null)
            {
                return;
            }

            if (PanelLinkChanged != null)
            {
                PanelLinkChanged(this, (PanelLinks)comboPanelLink.SelectedItem);
            }
        }
    }
}
