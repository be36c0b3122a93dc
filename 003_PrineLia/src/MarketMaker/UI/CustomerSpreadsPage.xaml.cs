/*
 * Shows one row control per configured customer stream for the selected currency pair. Each row is
 * filled with spreads from the market maker configuration and with live prices from the customer
 * price store, and a per-tier details view can be swapped in on demand. SetCcyPair leads to
 * HandleCcyPairChange, which loads the pair's configuration, reconciles the grid rows in
 * CreateLayout, assigns stream names in PopulateControls (saved order first), then pushes prices
 * and skew-based step sizes. Configuration and price-store events re-enter through handlers that
 * filter on the selected pair and marshal to the dispatcher thread. InitializePostLogin must run
 * before SetCcyPair, and resize bursts are collapsed by a 250 ms timer before the grid height is
 * recomputed.
 */
namespace PrineLia.MarketMaker.UI
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Documents;
	using System.Windows.Ink;
	using System.Windows.Media;
	using System.Windows.Media.Animation;
    using System.Windows.Threading;

    using PrineLia.UI;
    using BrameVan.Common.Data;
    using BrameVan.Common.Data.MarketMaker;
    using BrameVan.Common.RefData;

    using BrameVan.Portable.Utils;
    using BrameVan;
    using static BrameVan.Portable.GridAPI.MarketMakerCustomerSpreads;

    public partial class CustomerSpreadsPage : UserControl
    {
        #region Private Members
        /// <summary>
        /// Currency pair used by every store lookup and event filter on this page; it stays null
        /// until SetCcyPair is called.
        /// </summary>
        private string selectedCcypair;
        /// <summary>
        /// Debounce timer: every size change restarts it, so the height is recomputed only after
        /// 250 ms pass with no further change.
        /// </summary>
        private DispatcherTimer resizeTimer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 250) };
        /// <summary>
        /// Mirrors the CustomerSpreadsControl children of streamsView in row order. CreateLayout
        /// rebuilds it after changing rows, and the theme, settings, price and spread loops all
        /// walk it.
        /// </summary>
        private List<CustomerSpreadsControl> customerSpreadControls;

        private MarketMakerConfiguration mmConfiguration;
        /// <summary>
        /// Configuration for the selected pair, reloaded on each pair change. Its
        /// StreamSpreadsCollection fixes the row count and is searched by stream name. It is null
        /// when the configuration has no entry for the pair.
        /// </summary>
        private MarketMakerCcyPairConfigDetails ccyPairConfigDetails;
        private Options userOptions;
        /// <summary>
        /// Localized text resolved once in Initialize and shown when a spread settings update
        /// fails.
        /// </summary>
        private string updateFailedErrorMsg = String.Empty;

        /// <summary>
        /// Holds HandleSkewPriceUpdate so the same delegate instance is reused each time a skew
        /// update is posted to the dispatcher.
        /// </summary>
        private Action uiUpdater;

        /// <summary>
        /// These two viewers are the alternative contents of viewTransition. Whichever is assigned
        /// decides whether the streams grid or the tier details are visible, and UpdateSpreads
        /// compares against the details viewer to decide whether to refresh it.
        /// </summary>
        private ScrollViewer streamsViewScrollViewer;
        private ScrollViewer detailsViewScrollViewer;

        /// <summary>
        /// Grid with one star-sized row per stream; each row holds one CustomerSpreadsControl
        /// placed at the matching row index.
        /// </summary>
        private Grid streamsView;
        private CustomerTierSpreadsControl detailsView;

        /// <summary>
        /// Provides DisplayMessage for update failures; it is assigned in InitializePostLogin.
        /// </summary>
        private FXIPanel owner;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomerSpreadsPage"/> class.
        /// </summary>
        public CustomerSpreadsPage()
        {
            // Builds the XAML-defined parts first; Initialize then creates the code-built views.
            // Neither step reads configuration or options, which only become available in
            // InitializePostLogin.
            this.InitializeComponent();

            this.Initialize();
        }

        #region Public Methods
        /// <summary>
        /// Initializes the post login.
        /// </summary>
        /// <param name="Owner">The owner.</param>
        public void InitializePostLogin(FXIPanel Owner)
        {
            // Options and configuration come from global data through as casts. Later methods use
            // both fields directly, so this must run before SetCcyPair or any event arrives.
            this.owner = Owner;
            this.userOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as BrameVan.Common.RefData.Options;
            this.mmConfiguration = BrameVan.Portable.GlobalData.AppData.MarketMakerConfigurationObj as MarketMakerConfiguration;

            try
            {
                // remove the event handlers, if they were already set previously, so that they will not get added twice. 
                this.mmConfiguration.CustomerSpreadSettingsUpdated -= this.OnCustomerSpreadSettingsUpdated;
                this.mmConfiguration.CustomerSpreadSettingsUpdateFailed -= this.OnCustomerSpreadSettingsUpdateFailed;
                CustomerPricesDataStore.GetInstance().PricesUpdated -= this.OnPricesUpdated;
                SkewedPricesDataStore.GetInstance().PricesUpdated -= this.OnSkewedPricesUpdated;
                this.SizeChanged -= this.OnSizeChanged;
            }
            catch (Exception)
            {
            }
            finally
            {
                // The finally block re-subscribes whether or not a removal threw.
                this.mmConfiguration.CustomerSpreadSettingsUpdateFailed += this.OnCustomerSpreadSettingsUpdateFailed;
                this.mmConfiguration.CustomerSpreadSettingsUpdated += this.OnCustomerSpreadSettingsUpdated;
                CustomerPricesDataStore.GetInstance().PricesUpdated += this.OnPricesUpdated;
                SkewedPricesDataStore.GetInstance().PricesUpdated += this.OnSkewedPricesUpdated;
                this.SizeChanged += this.OnSizeChanged;
            }

            // The details view gets the same owner and goes through the same post-login step.
            this.detailsView.InitializePostLogin(Owner);            
        }

        /// <summary>
        /// Sets the ccy pair.
        /// </summary>
        /// <param name="CcyPair">The ccy pair.</param>
        public void SetCcyPair(string CcyPair)
        {
            // The pair is stored before HandleCcyPairChange runs. That call may be deferred to the
            // dispatcher, and it reads the field when it runs, so a queued call loads whichever
            // pair was set last.
            this.selectedCcypair = CcyPair;

            this.HandleCcyPairChange();
        }

        /// <summary>
        /// Applies the theme.
        /// </summary>
        public void ApplyTheme()
        {
            // The brush is looked up by key in application resources; the as cast yields null when
            // the key is missing or the value is not a Brush.
            this.streamsView.Background = Application.Current.Resources["mmMainPanelsBackground"] as Brush;
            
            foreach (var control in this.customerSpreadControls)
            {
                control.ApplyTheme();
            }

            this.detailsView.ApplyTheme();
        }

        /// <summary>
        /// Forwards settings to each row control only; the details view is not touched here.
        /// </summary>
        public void ApplySettings()
        {
            foreach (var control in this.customerSpreadControls)
            {
                control.ApplySettings();
            }
        }

        /// <summary>
        /// Releases the resources.
        /// </summary>
        public void ReleaseResources()
        {
            // Detaches the configuration and price-store handlers, plus each row's selection and
            // spread handlers, then blanks what the rows display.
            CustomerPricesDataStore.GetInstance().PricesUpdated -= this.OnPricesUpdated;
            this.mmConfiguration.CustomerSpreadSettingsUpdated -= this.OnCustomerSpreadSettingsUpdated;
            this.mmConfiguration.CustomerSpreadSettingsUpdateFailed -= this.OnCustomerSpreadSettingsUpdateFailed;
            SkewedPricesDataStore.GetInstance().PricesUpdated -= this.OnSkewedPricesUpdated;

            foreach (var control in this.customerSpreadControls)
            {
                control.StreamSelectionChanged -= this.OnStreamSelectionChanged;
                control.SpreadChanged -= this.OnSpreadChanged;
            }

            // Clear only empties each row's display; the controls remain in the grid.
            this.Clear();
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Handles the SizeChanged event of the CustomerSpreadsPage control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SizeChangedEventArgs"/> instance containing the event data.</param>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.HandleSizeChange();
        }

        /// <summary>
        /// Handles the resizing of the control
        /// </summary>
        private void HandleSizeChange()
        {
            // Stop then Start restarts the 250 ms countdown. For example, size changes at 0, 100
            // and 200 ms produce a single tick at about 450 ms.
            this.resizeTimer.Stop();
            this.resizeTimer.Start();
        }

        /// <summary>
        /// Handles the Tick event of the ResizeTimer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnResizeTimerTick(object sender, EventArgs e)
        {
            // DispatcherTimer repeats until stopped, so stopping here gives exactly one height
            // update per burst of resizes.
            this.resizeTimer.Stop();

            this.UpdateContainerHeight();
        }

        /// <summary>
        /// Called when [prices updated].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void OnPricesUpdated(object sender, DataUpdateEventArgs e)
        {
            // The store reports which pairs changed; anything not naming the selected pair is
            // ignored. UpdateUI marshals to the UI thread itself.
            if (e.UpdatedCcyPairs == null || e.UpdatedCcyPairs.Count == 0 || ! e.UpdatedCcyPairs.Contains(this.selectedCcypair))
            {
                return;
            }

            this.UpdateUI();
        }

        /// <summary>
        /// Handles the StreamSelectionChanged event of the CustomerSpreadControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnStreamSelectionChanged(object sender, EventArgs e)
        {
            // The sender is the row whose stream selection changed; other senders are ignored.
            CustomerSpreadsControl control = sender as CustomerSpreadsControl;

            if (control == null)
            {
                return;
            }

            string selectedStream = control.GetSelectedCustomer();

            // Finds the newly chosen stream in the pair's configuration by name. If it is found,
            // that row shows the stream's lowest tier; if not, the row keeps its previous spreads.
            StreamSpreads streamSpreads = this.ccyPairConfigDetails.CustomerSpreads.StreamSpreadsCollection.FirstOrDefault(x => x.Name == selectedStream);

            if (streamSpreads != null)
            {
                // The next step refreshes prices for all rows, and the layout save then records
                // the new stream order in user options.
                control.UpdateUI(streamSpreads.GetLowestTier());
            }

            // update spreads
            this.UpdateUI();

            // save
            this.Savelayout();
        }

        /// <summary>
        /// Handles the SpreadChanged event of the streamSpreadsControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnSpreadChanged(object sender, MarketMakerCustomerSpreadEventArgs e)
        {
            // Edits are not applied locally. They go to the configuration, and the outcome comes
            // back through OnCustomerSpreadSettingsUpdated or
            // OnCustomerSpreadSettingsUpdateFailed.
            if (e == null)
            {
                return;
            }

            // update spread
            this.mmConfiguration.UpdateCustomerSpreadsSettings(this.selectedCcypair, e.Stream, e.Spread, e.IsBid, e.Tier, e.AdjustTierSpreads);
        }

        /// <summary>
        /// Called when [configuration updated].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="FXIPro.Common.RefData.MarketMakerConfigUpdateEventArgs"/> instance containing the event data.</param>
        private void OnCustomerSpreadSettingsUpdated(object sender, MarketMakerConfigUpdateEventArgs e)
        {
            // Skips updates without a pair list, or updates for other pairs. UpdateSpreads then
            // re-reads the stored pair configuration for every row.
            if (e == null || e.CcyPairs == null)
            {
                return;
            }

            if (! e.CcyPairs.Contains(this.selectedCcypair))
            {
                return;
            }

            this.UpdateSpreads();
        }

        /// <summary>
        /// Called when [skewed prices updated].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="FXIPro.Common.Data.DataUpdateEventArgs"/> instance containing the event data.</param>
        private void OnSkewedPricesUpdated(object sender, DataUpdateEventArgs e)
        {
            // Same pair filter as for customer prices; HandleSkewPriceUpdate then recomputes the
            // spinner step size.
            if (e.UpdatedCcyPairs == null || e.UpdatedCcyPairs.Count == 0 || ! e.UpdatedCcyPairs.Contains(this.selectedCcypair))
            {
                return;
            }

            if (! e.UpdatedCcyPairs.Contains(this.selectedCcypair))
            {
                return;
            }

            this.HandleSkewPriceUpdate();
        }

        /// <summary>
        /// Handles the ViewButtonClicked event of the CustomerSpreadsControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnShowAllTiersViewButtonClick(object sender, EventArgs e)
        {
            // Raised by a row's view button; the row supplies the stream whose tiers are shown.
            CustomerSpreadsControl control = sender as CustomerSpreadsControl;

            if (control == null)
            {
                return;
            }

            string selectedCustomer = control.GetSelectedCustomer();

            // An empty selection means the row has no stream yet, so there are no tiers to show.
            if (string.IsNullOrEmpty(selectedCustomer))
            {
                return;
            }

            // Tiers are loaded before the details viewer is made visible. The resize request then
            // schedules a height recompute for the new content.
            this.detailsView.ShowTiers(this.selectedCcypair, selectedCustomer);

            this.viewTransition.Content = this.detailsViewScrollViewer;

            this.HandleSizeChange();
        }

        /// <summary>
        /// Handles the ViewStreamButtonClicked event of the CustomerDetails control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnShowAllStreamsViewButtonClicked(object sender, EventArgs e)
        {
            // Switches back to the streams grid. The rows were not rebuilt, so their selections
            // and values are unchanged.
            this.viewTransition.Content = this.streamsViewScrollViewer;
            this.HandleSizeChange();
        }

        /// <summary>
        /// Called when [configuration updated failed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnCustomerSpreadSettingsUpdateFailed(object sender, EventArgs e)
        {
            // The configuration may raise this event off the UI thread. The handler re-posts
            // itself with the same arguments and returns, so DisplayMessage only runs on the
            // dispatcher thread.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action<object, EventArgs>(this.OnCustomerSpreadSettingsUpdateFailed), new[] { sender, e });
                return;
            }

            this.owner.DisplayMessage(updateFailedErrorMsg, MesssageDisplayTypes.Error_Message);
        }
        #endregion

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            // Both viewers show a vertical scroll bar only when their content is taller than the
            // viewport.
            this.streamsViewScrollViewer = new ScrollViewer();
            this.streamsViewScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

            this.detailsViewScrollViewer = new ScrollViewer();
            this.detailsViewScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

            // Top alignment lets the explicit Height from UpdateContainerHeight decide the grid's
            // size instead of stretching to the viewer.
            this.streamsView = new Grid();
            this.streamsView.Margin = new Thickness(2);
            this.streamsView.VerticalAlignment = VerticalAlignment.Top;

            this.customerSpreadControls = new List<CustomerSpreadsControl>();

            // Wired once here, unlike the post-login subscriptions, so repeated
            // InitializePostLogin calls cannot add it twice.
            this.resizeTimer.Tick += this.OnResizeTimerTick;
            this.uiUpdater = this.HandleSkewPriceUpdate;

            // One details view is created and reused for every stream. Its spread edits go through
            // the same OnSpreadChanged path as the row controls.
            this.detailsView = new CustomerTierSpreadsControl();
            this.detailsView.ViewStreamsButtonClicked += this.OnShowAllStreamsViewButtonClicked;
            this.detailsView.SpreadChanged += this.OnSpreadChanged;

            this.streamsViewScrollViewer.Content = this.streamsView;
            this.detailsViewScrollViewer.Content = this.detailsView;

            // Resolves the failure message text by its key.
            this.updateFailedErrorMsg = BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_CUSTOMER_SPREADS_UPDATE_FAILED");
        }

        /// <summary>
        /// Handles the ccy pair change.
        /// </summary>
        private void HandleCcyPairChange()
        {
            // Every public entry that changes layout ends up here, and it always does its work on
            // the dispatcher thread.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(this.HandleCcyPairChange));
                return;
            }

            // Load all customers
            this.ccyPairConfigDetails = this.mmConfiguration.GetCcyPairConfigurationDetails(this.selectedCcypair);

            // With no configuration for the pair, the grid is emptied and the method returns
            // before layout. The order after that matters: CreateLayout refreshes
            // customerSpreadControls, PopulateControls assigns stream names to those rows, and
            // only then can UpdateUI match prices to each row's stream.
            if (this.ccyPairConfigDetails == null)
            {
                this.RemoveAllRows();
                return;
            }

            // set streams view
            this.viewTransition.Content = this.streamsViewScrollViewer;

            // create grid layout
            this.CreateLayout();

            // populate
            this.PopulateControls();

            // update ui
            this.UpdateUI();

            // update skew prices
            this.HandleSkewPriceUpdate();
        }

        /// <summary>
        /// Removes all rows.
        /// </summary>
        private void RemoveAllRows()
        {
            // The list is copied with ToList, so removing children does not modify the collection
            // being enumerated.
            List<CustomerSpreadsControl> controlsToRemove = this.streamsView.Children.OfType<CustomerSpreadsControl>().ToList();

            foreach (var control in controlsToRemove)
            {
                int row = Grid.GetRow(control);

                this.streamsView.Children.Remove(control);
            }

            if (this.streamsView.RowDefinitions.Count > 0)
            {
                // Clears every row definition so the next CreateLayout starts from zero; the list
                // is cleared too, so later loops skip the removed rows.
                this.streamsView.RowDefinitions.RemoveRange(0, this.streamsView.RowDefinitions.Count);
            }

            this.customerSpreadControls.Clear();
        }

        /// <summary>
        /// Creates the layout.
        /// </summary>
        private void CreateLayout()
        {
            // Reconciles the row count with the stream count and reuses the existing rows and
            // controls. For example, 5 rows and 3 streams removes the controls in rows 3 and 4,
            // unsubscribes them, and calls RemoveRange(3, 2). With 2 rows and 4 streams, rows 2
            // and 3 are added with new controls.
            int totalStreams = this.ccyPairConfigDetails.CustomerSpreads.StreamSpreadsCollection.Count;

            // if no stream exists
            if (totalStreams == 0)
            {
                this.RemoveAllRows();
                // Zero streams gives an empty grid with zero height; RemoveAllRows has already
                // cleared the control list.
                this.streamsView.Height = 0;
                return;
            }

            // create layout
            if (totalStreams != this.streamsView.RowDefinitions.Count)
            {
                // remove rows
                if (this.streamsView.RowDefinitions.Count > totalStreams)
                {
                    int rowsToRemove = this.streamsView.RowDefinitions.Count - totalStreams;

                    List<CustomerSpreadsControl> controlsToRemove = this.streamsView.Children.OfType<CustomerSpreadsControl>().ToList();

                    foreach (var control in controlsToRemove)
                    {
                        int row = Grid.GetRow(control);

                        // Rows are zero-based, so any control at an index equal to or above the
                        // new stream count is dropped.
                        if (row >= totalStreams)
                        {
                            this.streamsView.Children.Remove(control);

                            control.StreamSelectionChanged -= this.OnStreamSelectionChanged;
                            control.SpreadChanged -= this.OnSpreadChanged;
                        }
                    }

                    this.streamsView.RowDefinitions.RemoveRange(totalStreams, rowsToRemove);
                }
                else if (totalStreams > this.streamsView.RowDefinitions.Count)
                {
                    for (int i = this.streamsView.RowDefinitions.Count; i < totalStreams; i++)
                    {
                        // Star heights split the grid's explicit height evenly among the rows.
                        this.streamsView.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                        var control = new CustomerSpreadsControl(false);

                        try
                        {
                            // A freshly created control has no subscribers, so these removals do
                            // nothing; the finally block then subscribes all three handlers.
                            control.StreamSelectionChanged -= this.OnStreamSelectionChanged;
                            control.SpreadChanged -= this.OnSpreadChanged;
                            control.ViewButtonClicked -= this.OnShowAllTiersViewButtonClick;
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            control.StreamSelectionChanged += this.OnStreamSelectionChanged;
                            control.SpreadChanged += this.OnSpreadChanged;
                            control.ViewButtonClicked += this.OnShowAllTiersViewButtonClick;
                        }

                        control.Margin = new Thickness(2, 4, 0, 0);

                        this.streamsView.Children.Add(control);

                        // Controls are appended in row order, so the list rebuilt below is ordered
                        // by row, and PopulateControls relies on that to give the nth row the nth
                        // stream.
                        Grid.SetRow(control, i);
                    }
                }
            }

            // The row count may have changed, so the grid height is recomputed right away instead
            // of waiting for a resize.
            this.UpdateContainerHeight();

            // Rebuilds the list from the grid so it includes new rows and drops removed ones.
            this.customerSpreadControls = this.streamsView.Children.OfType<CustomerSpreadsControl>().ToList();
        }

        /// <summary>
        /// Updates the height of the container.
        /// </summary>
        private void UpdateContainerHeight()
        {
            // With no rows, a zero height avoids showing an empty area of the old size.
            if (this.streamsView.RowDefinitions.Count == 0)
            {
                this.streamsView.Height = 0;
                return;
            }

            try
            {
                // Row height is a fifth of the width. Rows that fit in the height minus 4 px are
                // counted, and the height is then shared evenly among them. For example, width 600
                // and height 404 give 120, then 400/120 = 3 rows, then floor(400/3) = 133, so 5
                // streams make the grid 665 high and the viewer scrolls.
                const double WidthRatio = 0.2;

                // Before the first layout both sizes are 0, so 250 and 260 are used instead. That
                // gives a row height of 50, then 256/50 = 5 rows, then floor(256/5) = 51.
                double width = this.ActualWidth > 0 ? this.ActualWidth : 250;
                double rowHeight = width * WidthRatio;
                double actualHeight = this.ActualHeight > 0 ? this.ActualHeight : 260;

                actualHeight = actualHeight - 4;

                int rows = (int)(actualHeight / rowHeight);

                if (rows <= 0)
                {
                    // Applies when the available height is under one row height. For example,
                    // height 50 and width 500 give 46/100 = 0 rows, so 5 rows are used, and the
                    // row height becomes floor(46/5) = 9.
                    rows = 5;
                }

                rowHeight = Math.Floor(actualHeight / rows);

                this.streamsView.Height = this.streamsView.RowDefinitions.Count * rowHeight;
            }
            catch
            {
                // Sometimes, when window closes, new ActualHeight and ActualWidth are either null or infinity as it loses its window. So eat try/catch exception
            }
        }

        /// <summary>
        /// Populates the controls.
        /// </summary>
        private void PopulateControls()
        {
            // Returning on an empty collection also guarantees that streams[0] below exists.
            if (this.ccyPairConfigDetails.CustomerSpreads.StreamSpreadsCollection.Count == 0)
            {
                return;
            }

            int count = 0;

            // Stream names in configuration order; every row receives this full list as its
            // choices.
            List<string> streams = this.ccyPairConfigDetails.CustomerSpreads.StreamSpreadsCollection.Select(stream => stream.Name).ToList();

            // get current selected stream names
            MarketMakerCcyPairOptions options = this.userOptions.ICCOptionsObj.MarketMakerOptionsObj.GetCcyPairOptions(this.selectedCcypair);

            // The user's saved order for this pair is used when present; otherwise the list starts
            // empty.
            List<string> selectedStreams = new List<string>();

            if (options != null && options.SelectedStreams.Count > 0)
            {
                // This assigns the stored list itself, so the AddRange below also appends to the
                // list held in options.
                selectedStreams = options.SelectedStreams;
            }

            // get streams that are not currenlty in user options - for ones that new in config
            List<string> remainingStreams = streams.Except(selectedStreams).ToList();

            // Except yields the distinct configured names missing from the saved order, keeping
            // configuration order. For example, saved [B, A] and configured [A, B, C] become [B,
            // A, C].
            if (remainingStreams != null && remainingStreams.Count > 0)
            {
                selectedStreams.AddRange(remainingStreams);
            }

            // put stream names to the pricers in order
            foreach (CustomerSpreadsControl control in this.customerSpreadControls)
            {
                control.InitializePostLogin();

                // Row n gets entry n of the merged order; the other branches cover a merged list
                // shorter than the row count.
                string customer = streams[0];

                if (count < selectedStreams.Count)
                {
                    customer = selectedStreams[count];
                }
                else if (count < streams.Count)
                {
                    customer = streams[count];
                }

                // Each row lists every configured stream and preselects its assigned one.
                control.LoadCustomerNames(streams, customer);

                count++;
            }

            // Configured spreads are filled in first, then the shown order is saved, so newly
            // configured streams become part of the stored order.
            this.UpdateSpreads();

            this.Savelayout();
        }

        /// <summary>
        /// Updates the UI.
        /// </summary>
        private void UpdateUI()
        {
            // Marshals to the dispatcher, then takes the current price snapshot for the pair; with
            // no snapshot, every row's prices are cleared.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(this.UpdateUI));
                return;
            }

            CustomerPricesData customerPriceObj = CustomerPricesDataStore.GetInstance().GetCustomerSpreads(this.selectedCcypair);

            if (customerPriceObj == null)
            {
                this.ClearPrices();
                return;
            }

            this.UpdateUI(customerPriceObj);
        }

        /// <summary>
        /// Updates the UI.
        /// </summary>
        /// <param name="CustomerPricesDataObj">The customer price obj.</param>
        private void UpdateUI(CustomerPricesData CustomerPricesDataObj)
        {
            if (CustomerPricesDataObj == null)
            {
                return;
            }

            // Re-posts itself with the same snapshot when called off the UI thread.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action<CustomerPricesData>(this.UpdateUI), new[] { CustomerPricesDataObj });
                return;
            }

            foreach (CustomerSpreadsControl control in this.customerSpreadControls)
            {
                string customer = control.GetSelectedCustomer();

                // Each row is matched to price data by its selected stream name. Rows without a
                // match keep their previous values, and matched rows show only the top-tier data.
                CustomerSpreadsData customerSpreadDataObj = CustomerPricesDataObj.CustomerSpreadsDataList.FirstOrDefault(t => t.StreamName == customer);

                if (customerSpreadDataObj != null)
                {
                    control.UpdateUI(customerSpreadDataObj.CustomerTopTierSpreadsData);
                }
            }
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        private void Clear()
        {
            // Clears all data each row displays, while ClearPrices only removes prices when no
            // snapshot exists.
            foreach (CustomerSpreadsControl control in this.customerSpreadControls)
            {
                control.Clear();
            }
        }

        /// <summary>
        /// Clears the prices.
        /// </summary>
        public void ClearPrices()
        {
            foreach (CustomerSpreadsControl control in this.customerSpreadControls)
            {
                control.ClearPrices();
            }
        }

        /// <summary>
        /// Updates the spreads.
        /// </summary>
        private void UpdateSpreads()
        {
            // Fills each row with the lowest-tier spreads of its selected stream from the stored
            // pair configuration. The details view is refreshed only while it is the visible
            // content.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(this.UpdateSpreads));
                return;
            }

            foreach (CustomerSpreadsControl control in this.customerSpreadControls)
            {
                string selectedStream = control.GetSelectedCustomer();

                StreamSpreads streamSpreads = this.ccyPairConfigDetails.CustomerSpreads.StreamSpreadsCollection.FirstOrDefault(x => x.Name == selectedStream);

                if (streamSpreads != null)
                {
                    control.UpdateUI(streamSpreads.GetLowestTier());
                }
            }

            // Compares by reference with the viewer currently shown.
            if (this.viewTransition.Content == this.detailsViewScrollViewer)
            {
                this.detailsView.UpdateSpreads();
            }
        }

        /// <summary>
        /// Saves to user options
        /// </summary>
        private void Savelayout()
        {
            // get list of all streams
            List<string> selectedStreams = new List<string>();

            // Records the streams in row order, skipping rows with no selection, so the saved
            // order matches what PopulateControls restores.
            foreach (var control in this.customerSpreadControls)
            {
                string selectedStream = control.GetSelectedCustomer();

                if (string.IsNullOrEmpty(selectedStream))
                {
                    continue;
                }

                selectedStreams.Add(selectedStream);
            }

            // save to user options
            this.userOptions.ICCOptionsObj.MarketMakerOptionsObj.SaveStreamNames(this.selectedCcypair, selectedStreams);

            // Stamps the options with the current UTC time in ticks to mark them as changed.
            this.userOptions.ICCOptionsObj.LastModified = DateTime.UtcNow.Ticks;
        }

        /// <summary>
        /// Handles the skew price update.
        /// </summary>
        private void HandleSkewPriceUpdate()
        {
            // Posts the cached delegate when called off the UI thread.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(this.uiUpdater);
                return;
            }

            // Used when the store has no skew details for the pair.
            decimal increment = 0.1m;

            SkewPriceDetails skewPriceDetails = SkewedPricesDataStore.GetInstance().GetSkewDetails(this.selectedCcypair);

            if (skewPriceDetails != null)
            {
                // The comparison is strictly greater than 10: a spread of 12 gives a step of 1,
                // while a spread of exactly 10 keeps 0.1.
                increment = skewPriceDetails.AbsoluteBestPriceSpread > 10 ? 1 : 0.1m;
            }

            foreach (var customerSpreadsControl in this.customerSpreadControls)
            {
                // The bid and offer spinners of every row step by the same increment.
                customerSpreadsControl.priceSpreadControl.BidSpreadControl.Increment = increment;
                customerSpreadsControl.priceSpreadControl.OfferSpreadControl.Increment = increment;
            }
        }
    }
}
