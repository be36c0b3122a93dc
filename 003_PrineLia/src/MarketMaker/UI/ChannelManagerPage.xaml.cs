/*
 * Shows and edits the channel states of one currency pair: two workflow toggles (ESP and RFS) and
 * one ChannelManagerControl row per configured channel. InitializePostLogin must run before
 * SetCcyPair, because CreateLayout and PopulateControls read mmConfiguration, which is null until
 * then. SetCcyPair and configuration updates run CreateLayout, which makes the grid rows match the
 * channel count, and then PopulateControls, which sorts channels by display preference and pushes
 * each to its row. Toggle clicks call UpdateChannelState but do not redraw anything; the view
 * refreshes only when the configuration raises ChannelStateUpdated for the selected pair. Resizes
 * are debounced before the channel grid height is recomputed.
 */
using PrineLia.UI;
using BrameVan.Common.RefData;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace PrineLia.MarketMaker.UI
{
    /// <summary>
    /// Interaction logic for ChannelManagerPage.xaml
    /// </summary>
    public partial class ChannelManagerPage
    {
        /// <summary>
        /// Mirrors the ChannelManagerControl children of gridChannels in insertion order.
        /// PopulateControls addresses it by sorted position, so it must be refreshed after every
        /// row change.
        /// </summary>
        private List<ChannelManagerControl> channelManagerControls;
        /// <summary>
        /// Debounce timer: each size change restarts it, so the height is recomputed only once 250
        /// ms have passed without a further resize.
        /// </summary>
        private DispatcherTimer resizeTimer = new DispatcherTimer() { Interval = new TimeSpan(0, 0, 0, 0, 250) };
        private MarketMakerConfiguration mmConfiguration;
        private string selectedCcyPair;
        private string updateFailedErrorMsg = string.Empty;

        public ChannelManagerPage()
        {
            InitializeComponent();
            Initialize();
            ApplyTheme();
        }

        /// <summary>
        /// Removes the handlers before adding them so that repeated calls leave one subscription
        /// each. Removing a handler that was never added does not throw.
        /// </summary>
        public void InitializePostLogin()
        {
            mmConfiguration = AppData.MarketMakerConfigurationObj as MarketMakerConfiguration;

            try
            {
                mmConfiguration.ChannelStateUpdated -= OnChannelStateUpdated;
                mmConfiguration.ChannelStateUpdateFailed -= OnChannelStateUpdateFailed;
            }
            catch (Exception)
            {
            }
            finally
            {
                mmConfiguration.ChannelStateUpdated += OnChannelStateUpdated;
                mmConfiguration.ChannelStateUpdateFailed += OnChannelStateUpdateFailed;
            }

            this.SizeChanged += OnSizeChanged;
        }

        /// <summary>
        /// All later toggle clicks and update filtering apply to this pair.
        /// </summary>
        public void SetCcyPair(string CcyPair)
        {
            selectedCcyPair = CcyPair;

            CreateLayout();
            PopulateControls();
        }

        public void ApplyTheme()
        {
            gridMain.Background = Application.Current.Resources["mmMainPanelsBackground"] as System.Windows.Media.Brush;

            espLabelTextBlock.Foreground = Application.Current.Resources["mmcmTextForeground"] as System.Windows.Media.SolidColorBrush;
            rfsLabelTextBlock.Foreground = Application.Current.Resources["mmcmTextForeground"] as System.Windows.Media.SolidColorBrush;

            espToggleButton.Style = Application.Current.Resources["FXIToggleButtonStyle"] as System.Windows.Style;
            rfsToggleButton.Style = Application.Current.Resources["FXIToggleButtonStyle"] as System.Windows.Style;

            channelManagerPanel.ApplyTheme();
            borderChannelManager.Background = Application.Current.Resources["mmRWControlBackColor"] as System.Windows.Media.SolidColorBrush;
            borderChannerMangerPanelBg.Background = Application.Current.Resources["mmPanelBackground"] as System.Windows.Media.SolidColorBrush;

            pricingWorkflowPanel.ApplyTheme();
            borderPricingWorkFlow.Background = Application.Current.Resources["mmRWControlBackColor"] as System.Windows.Media.SolidColorBrush;
            gridPricingWorkFlow.Background = Application.Current.Resources["mmPanelBackground"] as System.Windows.Media.SolidColorBrush;
        }

        /// <summary>
        /// Detaches the page from the configuration's events and drops all channel rows. ESP and
        /// RFS clicks stop reaching the configuration after this.
        /// </summary>
        internal void ReleaseResources()
        {
            RemoveAllChannelManagerControls();

            espToggleButton.Click -= OnESPToggleButtonClick;
            rfsToggleButton.Click -= OnRFSToggleButtonClick;
            mmConfiguration.ChannelStateUpdated -= OnChannelStateUpdated;
            mmConfiguration.ChannelStateUpdateFailed -= OnChannelStateUpdateFailed;
        }

        internal void ApplySettings()
        {
        }

        internal void Clear()
        {
            RemoveAllChannelManagerControls();
        }

        /// <summary>
        /// Re-running PopulateControls makes each row call UpdateUI again, which looks up the
        /// channel logos in the reloaded resources.
        /// </summary>
        public void HandleResourcesLoaded()
        {
            if (channelManagerControls.Count > 0)
            {
                PopulateControls();
            }
        }

        /// <summary>
        /// Updates for other pairs, or with no pairs, are ignored.
        /// </summary>
        private void OnChannelStateUpdated(object sender, MarketMakerConfigUpdateEventArgs e)
        {
            if (e == null || e.CcyPairs == null || e.CcyPairs.Count == 0)
            {
                return;
            }

            if (!e.CcyPairs.Contains(selectedCcyPair))
            {
                return;
            }

            HandleConfigurationChange();
        }
        /// <summary>
        /// Configuration events can arrive off the UI thread. BeginInvoke queues this same method
        /// on the dispatcher and returns at once, so the rebuild happens later on the UI thread.
        /// </summary>
        private void HandleConfigurationChange()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(
                                        new System.Action(HandleConfigurationChange),
                                        System.Windows.Threading.DispatcherPriority.Normal,
                                        null);
                return;
            }

            CreateLayout();
            PopulateControls();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            HandleSizeChange();
        }

        private void HandleSizeChange()
        {
            resizeTimer.Stop();
            resizeTimer.Start();
        }

        private void OnResizeTimerTick(object sender, EventArgs e)
        {
            resizeTimer.Stop();
            UpdateContainerHeight();
        }

        /// <summary>
        /// The new toggle state maps false to CLOSED; true and null both map to OPEN. The row's
        /// mask has already changed locally, but its state is confirmed only through the
        /// configuration's update event.
        /// </summary>
        private void OnChannelStateToggleClicked(object sender, EventArgs e)
        {
            if (sender == null)
            {
                return;
            }

            ChannelManagerControl control = sender as ChannelManagerControl;

            if(control == null)
            {
                return;
            }

            var value = control.buttonChannelStateToggle.IsChecked == false ?
                        MarketMakerChannelStates.CLOSED :
                        MarketMakerChannelStates.OPEN;

            mmConfiguration.UpdateChannelState(selectedCcyPair, control.ChannelName, value);
        }
        /// <summary>
        /// Sends the RFS workflow state under the fixed channel name "RFS". The ESP handler below
        /// does the same with "ESP".
        /// </summary>
        private void OnRFSToggleButtonClick(object sender, RoutedEventArgs e)
        {
            var value = rfsToggleButton.IsChecked == false ?
                        MarketMakerChannelStates.CLOSED :
                        MarketMakerChannelStates.OPEN;

            mmConfiguration.UpdateChannelState(selectedCcyPair, "RFS", value);
        }

        private void OnESPToggleButtonClick(object sender, RoutedEventArgs e)
        {
            var value = espToggleButton.IsChecked == false ?
                        MarketMakerChannelStates.CLOSED :
                        MarketMakerChannelStates.OPEN;

            mmConfiguration.UpdateChannelState(selectedCcyPair, "ESP", value);
        }

        /// <summary>
        /// Marshals to the UI thread with the same arguments, then shows the message text loaded in
        /// Initialize.
        /// </summary>
        private void OnChannelStateUpdateFailed(object sender, EventArgs e)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(
                                        new System.Action<object, EventArgs>(OnChannelStateUpdateFailed),
                                        System.Windows.Threading.DispatcherPriority.Normal,
                                        sender,
                                        e);
                return;
            }

            channelManagerPanel.DisplayMessage(updateFailedErrorMsg, MesssageDisplayTypes.Error);
        }

        /// <summary>
        /// Makes the number of grid rows and controls equal to the number of configured channels.
        /// Existing controls are reused and only relabelled later by PopulateControls. Missing
        /// configuration or channel states hide the whole page.
        /// </summary>
        private void CreateLayout()
        {
            MarketMakerCcyPairConfigDetails details = mmConfiguration.GetCcyPairConfigurationDetails(selectedCcyPair);
            if (details == null || details.ChannelSettings == null || details.ChannelSettings.ChannelStates == null)
            {
                HideAll();
                return;
            }
            
            int requiredRowCount = details.ChannelSettings.ChannelStates.Count;
            
            if (requiredRowCount != this.gridChannels.RowDefinitions.Count)
            {
                // remove rows
                if (this.gridChannels.RowDefinitions.Count > requiredRowCount)
                {
                    // Example: with 5 rows and 3 channels, the controls in rows 3 and 4 are
                    // removed and detached, then RemoveRange(3, 2) drops those two row
                    // definitions.
                    int rowsToRemove = this.gridChannels.RowDefinitions.Count - requiredRowCount;

                    // find the children of the rows that need to be removed and remove them
                    List<ChannelManagerControl> ListCtrlsToRemove = this.gridChannels.Children.OfType<ChannelManagerControl>().ToList();

                    foreach (ChannelManagerControl ctrl in ListCtrlsToRemove)
                    {
                        int nRow = Grid.GetRow(ctrl);
                        if (nRow >= requiredRowCount)
                        {
                            this.gridChannels.Children.Remove(ctrl);

                            ctrl.ChannelStateToggleClicked -= OnChannelStateToggleClicked;
                        }
                    }

                    this.gridChannels.RowDefinitions.RemoveRange(requiredRowCount, rowsToRemove);
                }
                else if (requiredRowCount > this.gridChannels.RowDefinitions.Count)
                {
                    // add rows 
                    for (int i = this.gridChannels.RowDefinitions.Count; i < requiredRowCount; i++)
                    {
                        this.gridChannels.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                        ChannelManagerControl ctrl = new ChannelManagerControl();
                        ctrl.ChannelStateToggleClicked += OnChannelStateToggleClicked;
                        ctrl.Margin = new Thickness(2, 4, 0, 0);
                        
                        this.gridChannels.Children.Add(ctrl);
                        Grid.SetRow(ctrl, i);
                    }
                }
            }

            // Undoes any earlier HideAll once valid channel data exists.
            gridMain.Visibility = System.Windows.Visibility.Visible;

            UpdateContainerHeight();

            // Rows are added and removed only at the end, so position i in this list corresponds
            // to grid row i.
            channelManagerControls = this.gridChannels.Children.OfType<ChannelManagerControl>().ToList();
        }

        /// <summary>
        /// Sets the grid to a height of row count times a per-row height. The per-row height is a
        /// quarter of the page height less 82 pixels, rounded down and capped at 58. Example:
        /// ActualHeight 300 gives 218, then 54, so 3 rows make a height of 162. ActualHeight 500
        /// gives 104, capped to 58. A height of 82 or less uses 200, which gives 50 per row.
        /// </summary>
        private void UpdateContainerHeight()
        {
            // update the height of the view
            if (this.gridChannels.RowDefinitions.Count == 0)
            {
                this.gridChannels.Height = 0;
                return;
            }

            try
            {
                // pixels available to distribute among each control
                double pixelsAvailable = this.ActualHeight - 82;

                if (pixelsAvailable <= 0)
                {
                    pixelsAvailable = 200;
                }

                int controlToScreenHeightFactor = 4;

                // element height, rounded off
                double nearestHeightLimit = Math.Floor(pixelsAvailable / controlToScreenHeightFactor);

                if (nearestHeightLimit > 58)
                {
                    nearestHeightLimit = 58;
                }

                // set the grid height to have it's components cascade
                this.gridChannels.Height = this.gridChannels.RowDefinitions.Count * nearestHeightLimit;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Marshals to the UI thread like HandleConfigurationChange. It assumes CreateLayout has
        /// already created at least one control per channel, because the loop below indexes
        /// channelManagerControls by position.
        /// </summary>
        private void PopulateControls()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(
                                        new System.Action(PopulateControls),
                                        System.Windows.Threading.DispatcherPriority.Normal,
                                        null);
                return;
            }

            MarketMakerCcyPairConfigDetails details = mmConfiguration.GetCcyPairConfigurationDetails(selectedCcyPair);
            if (details == null || details.ChannelSettings == null)
            {
                MessageLogger.Instance.LogMessage(string.Format("MarketMaker: Channel Manager controls are not populated. Configuration not found for '{0}'", selectedCcyPair));

                HideAll();
                return;
            }

            espToggleButton.IsChecked = details.ChannelSettings.ESPWorkflowState == MarketMakerChannelStates.OPEN;
            rfsToggleButton.IsChecked = details.ChannelSettings.RFSWorkflowState == MarketMakerChannelStates.OPEN;

            // The ESP and RFS toggles are already updated at this point, even when there are no
            // channel states to show.
            if (details.ChannelSettings.ChannelStates == null)
            {
                return;
            }

            // create display objects by merging the configured values and display preference
            List<MarketMakerChannel> list = new List<MarketMakerChannel>();

            // Known channels get fixed display indices: FXI 5, FXall 10, 360T 15, BBG 20. Any
            // other channel gets 100. OrderBy is stable, so channels with the same index keep the
            // dictionary's enumeration order. Example: BBG, X, FXI are shown as FXI, BBG, X.
            foreach (KeyValuePair<string, MarketMakerChannelStates> kv in details.ChannelSettings.ChannelStates)
            {
                // default index 
                int index = 100;

                switch (kv.Key)
                {
                    case "FXI": index = 5; break;
                    case "FXall": index = 10; break;
                    case "360T": index = 15; break;
                    case "BBG": index = 20; break;
                }

                MarketMakerChannel mmc = new MarketMakerChannel
                {
                    Name = kv.Key,
                    Index = index,
                    ChannelState = kv.Value
                };

                list.Add(mmc);
            }

            // order by display preference
            List<MarketMakerChannel> orderedList = list.OrderBy(ch => ch.Index).ToList();

            // alter control states
            for (int i = 0; i < orderedList.Count; i++)
            {
                channelManagerControls[i].UpdateUI(orderedList[i].Name, orderedList[i].ChannelState);
            }
        }

        /// <summary>
        /// Removes every row and control and detaches each control's handler, leaving an empty grid
        /// for the next CreateLayout.
        /// </summary>
        private void RemoveAllChannelManagerControls()
        {
            // find the children of the rows that need to be removed and remove them
            List<ChannelManagerControl> ListControls = this.gridChannels.Children.OfType<ChannelManagerControl>().ToList();

            foreach (ChannelManagerControl control in ListControls)
            {
                this.gridChannels.Children.Remove(control);
                control.ChannelStateToggleClicked -= OnChannelStateToggleClicked;
            }

            // remove all rows
            if (this.gridChannels.RowDefinitions.Count > 0)
            {
                this.gridChannels.RowDefinitions.RemoveRange(0, this.gridChannels.RowDefinitions.Count);
            }

            channelManagerControls.Clear();
        }

        private void HideAll()
        {
            gridMain.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Uses the same remove-then-add pattern as InitializePostLogin for the toggle and timer
        /// handlers, and loads the update-failure message text once.
        /// </summary>
        private void Initialize()
        {
            channelManagerControls = new List<ChannelManagerControl>();

            try
            {
                espToggleButton.Click -= OnESPToggleButtonClick;
                rfsToggleButton.Click -= OnRFSToggleButtonClick;
                resizeTimer.Tick -= OnResizeTimerTick;
            }
            catch (Exception)
            {
            }
            finally
            {
                espToggleButton.Click += OnESPToggleButtonClick;
                rfsToggleButton.Click += OnRFSToggleButtonClick;
                resizeTimer.Tick += OnResizeTimerTick;
            }

            updateFailedErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_CHANNEL_UPDATE_FAILED");
        }
    }

    /// <summary>
    /// Pairs a channel's name and state with its display index. The index defaults to 100, matching
    /// the fallback used for unknown channels.
    /// </summary>
    internal class MarketMakerChannel
    {
        public MarketMakerChannel()
        {
            Index = 100;
        }

        public string Name { get; set; }
        public int Index { get; set; }
        public MarketMakerChannelStates ChannelState { get; set; }
    }
}
