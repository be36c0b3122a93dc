/*
 * Shows a grid of currency-pair rows with live bid, offer and time. InitializePostLogin must run
 * first, because it loads the options that ApplySettings and RestoreLayout read. RestoreLayout
 * rebuilds the rows and requests a subscription for each one through the DealingViewConfigUpdated
 * event. It also attaches to market book updates. Each update whose view id matches a row's Id is
 * queued on the grid's dispatcher, and UpdateMarketData then copies the top bid and offer into
 * that row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Data;
using Telerik.Windows.Controls;

using BrameVan.Portable;
using BrameVan;

namespace PrineLia.UI
{
    public partial class PricesViewControl : UserControl
    {
        #region Fields

        /// <summary>
        /// Backing field for DealingViewConfigUpdated, invoked directly by MakeSubscription.
        /// </summary>
        private DealingViewConfigUpdateEventHandler dealingViewConfigUpdate;

        /// <summary>
        /// The updater is passed to Dispatcher.BeginInvoke, so UpdateMarketData runs on the grid's
        /// UI thread even when the update arrives on another thread.
        /// </summary>
        private delegate void MarketDataUIUpdateDelegate(PricesRowData RowData);
        private RadObservableCollection<PricesRowData> pricesRowDataCollection;
        private MarketDataUIUpdateDelegate marketDataUpdater;

        // object (copy)of the user options, masks the shared object available via GlobalData, to avoid multi-thread conflicts
        private BrameVan.Common.RefData.Options userOptions;

        /// <summary>
        /// Remembers the combo box that failed validation, so the handler for the alert closing can
        /// return focus to it.
        /// </summary>
        private FXIComboBox fxiComboBox;
        #endregion

        #region Construction
        public PricesViewControl()
        {
            InitializeComponent();

            pricesRowDataCollection = new RadObservableCollection<PricesRowData>();
            // The grid binds to this collection, so adding or clearing rows here changes the
            // visible rows.
            priceGridView.ItemsSource = pricesRowDataCollection;

            marketDataUpdater = new MarketDataUIUpdateDelegate(UpdateMarketData);
        }

        #endregion

        #region Event

        public event DealingViewConfigUpdateEventHandler DealingViewConfigUpdated
        {
            add
            {
                // Adds the handler without a lock. Combine builds a new delegate, and
                // CompareExchange stores it only if the field still holds the value read. If
                // another thread changed the field in between, the loop retries with the newer
                // value.
                DealingViewConfigUpdateEventHandler previousEvent = dealingViewConfigUpdate;
                DealingViewConfigUpdateEventHandler currentEvent = null;
                do
                {
                    currentEvent = previousEvent;
                    DealingViewConfigUpdateEventHandler newEvent = (DealingViewConfigUpdateEventHandler)Delegate.Combine(currentEvent, value);
                    previousEvent = System.Threading.Interlocked.CompareExchange<DealingViewConfigUpdateEventHandler>(ref dealingViewConfigUpdate, newEvent, currentEvent);
                }
                while (previousEvent != currentEvent);
            }
            remove
            {
                DealingViewConfigUpdateEventHandler previousEvent = dealingViewConfigUpdate;
                DealingViewConfigUpdateEventHandler currentEvent = null;
                do
                {
                    currentEvent = previousEvent;
                    // Remove works like add. Delegate.Remove returns null once the last handler is
                    // gone, so the field goes back to null.
                    DealingViewConfigUpdateEventHandler newEvent = (DealingViewConfigUpdateEventHandler)Delegate.Remove(currentEvent, value);
                    previousEvent = System.Threading.Interlocked.CompareExchange<DealingViewConfigUpdateEventHandler>(ref dealingViewConfigUpdate, newEvent, currentEvent);
                }
                while (previousEvent != currentEvent);
            }
        }
        #endregion

        #region Init
        /// <summary>
        /// Initiate the view controls after the volatile data (rates) is updated from the server
        /// </summary>
        public void InitializePostLogin()
        {
            // get option object
            userOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as BrameVan.Common.RefData.Options;
            // Old rows are dropped here. RestoreLayout is what builds new ones.
            pricesRowDataCollection.Clear();
        }
        #endregion

        #region Public Methods        
        public void ApplyTheme()
        {
            // Both brushes are looked up by resource key. If a key is missing or the resource is
            // not a SolidColorBrush, `as` yields null.
            viewContainer.Background = Application.Current.Resources["pgBackground"] as SolidColorBrush;
            viewContainer.BorderBrush = Application.Current.Resources["pgBorderBrush"] as SolidColorBrush;

            foreach (PricesRowData RowData in pricesRowDataCollection)
            {
                RowData.ApplyTheme();
            }
        }
        /// <summary>
        /// Gives every row the current pair list and keeps its selected pair. The change handler is
        /// detached while the list and index are replaced, so a CcyPairChanged raised by those
        /// setters does not trigger a new subscription. A pair no longer in the list gets IndexOf's
        /// -1, which is not clamped here, unlike in RestoreLayout.
        /// </summary>
        internal void ApplySettings()
        {
            // Apply the currency pairs
            List<String> ccyPairList = userOptions.FXIOptionsObj.GetCcyPairList();

            // Update each row managed from here
            foreach (PricesRowData RowData in pricesRowDataCollection)
            {
                // Store the current ccy pair for the row
                string CurrCcyPair = RowData.SelectedCcyPair;

                // Unsubscribe to selection changed
                RowData.CcyPairChanged -= OnRowDataCcyPairChanged;

                // Update the options
                RowData.CcyPairs = ccyPairList;

                // Update the index
                RowData.SelectedCcyPairIndex = RowData.CcyPairs.IndexOf(CurrCcyPair);

                // OK Now subscribe to selection changed
                RowData.CcyPairChanged += OnRowDataCcyPairChanged;
            }
        }

        internal void HandleNumberFormattingChange()
        {
        }


        internal void ClearPrices()
        {
            foreach (PricesRowData RowData in pricesRowDataCollection)
            {
                // These placeholders stay until the next UpdateMarketData for the row replaces
                // them.
                RowData.CurrentBid = "--";
                RowData.CurrentOffer = "--";
                RowData.LastUpdated = String.Empty;
            }
        }
        internal void ReleaseResources()
        {
            // Counterpart of the registration at the end of RestoreLayout. After this, no further
            // rows are queued for refresh from market book updates.
            BrameVan.Common.Data.ESPMarketDataBookCollection.MarketBookUpdateAvailable -= OnMarketBookUpdateAvailable;
        }

        /// <summary>
        /// Returns a list of strings for layout that can be saved 
        /// </summary>
        /// <returns></returns>
        public List<String> GetLayoutDetails()
        {
            // Clone it
            return pricesRowDataCollection.Select(x => x.SelectedCcyPair).ToList();
        }


        /// <summary>
        /// Restores the layout represented by the list of strings
        /// </summary>
        /// <param name="CcyPairs">List of ccy pairs to restore</param>
        internal void RestoreLayout(List<String> CcyPairs)
        {
            // Apply the currency pairs
            List<String> ccyPairList = userOptions.FXIOptionsObj.GetCcyPairList();

            // All about removing and adding again
            pricesRowDataCollection.Clear();
            // Creates one row per saved pair, in the saved order. A saved pair missing from the
            // options list falls back to index 0. For example, saved ["EURUSD","XYZ"] against the
            // list ["AUDUSD","EURUSD"] gives indices 1 and 0.
            for (int counter = 0; counter < CcyPairs.Count; counter++)
            {
                //Make a new entry
                PricesRowData RowData = new PricesRowData();
                // The row shows the build time until a market book with a timestamp replaces it.
                RowData.LastUpdated = System.DateTime.Now.ToString("HH:mm:ss");
                
                // Every row gets the same List instance.
                RowData.CcyPairs = ccyPairList;

                int index = ccyPairList.IndexOf(CcyPairs[counter]);

                // Some defaults
                index = index < 0 ? 0 : index;
                // The index is set before the change handler is attached, so setting it here
                // cannot reach OnRowDataCcyPairChanged. The subscription is requested explicitly
                // below instead.
                RowData.SelectedCcyPairIndex = index;

                // Subscribe to change
                RowData.CcyPairChanged += OnRowDataCcyPairChanged;

                // Finally add it
                pricesRowDataCollection.Add(RowData);

                // Now make a subscription for the logged on user
                MakeSubscription(RowData);
            }

            // Register fot the MBs from fxicore
            try
            {
                // Removing before adding keeps a single registration when RestoreLayout runs more
                // than once. Removing a handler that is not attached does nothing. The finally
                // block makes sure the handler is added even if the removal throws.
                BrameVan.Common.Data.ESPMarketDataBookCollection.MarketBookUpdateAvailable -= OnMarketBookUpdateAvailable;
            }
            finally
            {
                BrameVan.Common.Data.ESPMarketDataBookCollection.MarketBookUpdateAvailable += OnMarketBookUpdateAvailable;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Records the combo box, shows a warning alert, and sets the out arguments to cancel the
        /// entry and reset the box's value.
        /// </summary>
        private void OnCcyPairNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
        {
            this.fxiComboBox = sender as FXIComboBox;
            e = new FXIComboBoxValidateEventArgs();

            string msg = BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_ESP_CCY_PAIR_NOT_VALID");
            string title = BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionTitle;
            FXIAlertWindow objAlertWindow = new FXIAlertWindow(title, msg, AlertImages.Warning);

            objAlertWindow.ShowValidationError(null, ValidationErrorWindowButtons.Close, ValidationErrorWindowButtons.Close);

            e.Cancel = true;
            e.ResetValue = true;
        }

        private void OnCcyPairValidationAlertWindowClosed(object sender, WindowClosedEventArgs e)
        {
            // The combo box is cleared after focusing, so a later close without a new validation
            // failure does nothing.
            if (this.fxiComboBox != null)
            {
                this.fxiComboBox.Focus();
                this.fxiComboBox = null;
            }
        }

        /// <summary>
        /// A pair change first requests the new subscription, then queues a refresh. If no book
        /// exists yet for the row's Id, UpdateMarketData returns without changes, and the row is
        /// filled later by OnMarketBookUpdateAvailable.
        /// </summary>
        private void OnRowDataCcyPairChanged(object sender, EventArgs e)
        {
            PricesRowData RowData = sender as PricesRowData;
            if (RowData == null)
            {
                return;
            }
            /// Step1 - Make subscriptions
            MakeSubscription(RowData);

            /// Step2 - Call the Dispatcher to Update our own UI label
            priceGridView.Dispatcher.BeginInvoke(marketDataUpdater, RowData);
        }

        /// <summary>
        /// The dictionary keys are view ids, and only rows whose Id is a key are refreshed. The
        /// values are not read. Each refresh is queued on the dispatcher instead of run here.
        /// </summary>
        void OnMarketBookUpdateAvailable(object sender, Dictionary<string, int> UpdatedViewIds)
        {
            for (int counter = 0; counter < pricesRowDataCollection.Count; counter++)
            {
                if (UpdatedViewIds.ContainsKey(pricesRowDataCollection[counter].Id))
                {
                    priceGridView.Dispatcher.BeginInvoke(marketDataUpdater, pricesRowDataCollection[counter]);
                }
            }
        }

        /// <summary>
        /// Builds a single-entry request for the row's selected pair and raises
        /// DealingViewConfigUpdated with it. With no handler attached, nothing is requested.
        /// </summary>
        private void MakeSubscription(PricesRowData RowData)
        {
            DealingViewConfigUpdateInfo pg_DealingViewConfigUpdateInfo = new DealingViewConfigUpdateInfo();
            pg_DealingViewConfigUpdateInfo.CcyPair = RowData.SelectedCcyPair;

            // Default it to spot for the time !!
            pg_DealingViewConfigUpdateInfo.Tenor = "SPOT";

            // Because we have hard coded values for the live rates
            // Doesn't really matter for tenors other than spot 
            BrameVan.Portable.Finance.CurrencyPair objCurrencyPair = new BrameVan.Portable.Finance.CurrencyPair(RowData.SelectedCcyPair);

            // The dealt currency is the base currency of the selected pair.
            pg_DealingViewConfigUpdateInfo.DealtCcy = objCurrencyPair.BaseCurrency;

            // For Gold and silver take 1000
            if (BrameVan.Portable.GlobalData.AppData.IsMetalCurrencyPair(RowData.SelectedCcyPair))
            {
                // Metal pairs use a dealt amount of 1000, and all other pairs use 1,000,000.
                pg_DealingViewConfigUpdateInfo.DealtAmount = 1000;
            }
            else
            {
                pg_DealingViewConfigUpdateInfo.DealtAmount = 1000000;
            }

            // The row's Id is the key later used to match update view ids and to look up the row's
            // market data book.
            pg_DealingViewConfigUpdateInfo.ID = RowData.Id;
            pg_DealingViewConfigUpdateInfo.MarketDataViewType = BrameVan.Portable.GridAPI.MarketDataViewTypes.MARKETDATA_FULL;
            pg_DealingViewConfigUpdateInfo.FXIView = BrameVan.Portable.GlobalData.FXIViews.ESP;
            pg_DealingViewConfigUpdateInfo.ModifiedProperty = DealingViewConfigProperties.CcyPairChanged;
            pg_DealingViewConfigUpdateInfo.ExcludeFromPanelLinking = true;

            DealingViewConfigUpdateEventArgs args = new DealingViewConfigUpdateEventArgs();

            List<DealingViewConfigUpdateInfo> pg_DealingViewConfigUpdateInfoList = new List<DealingViewConfigUpdateInfo>() { pg_DealingViewConfigUpdateInfo };

            args.DealingViewConfigUpdateList = pg_DealingViewConfigUpdateInfoList.ToArray();

            // The event is raised synchronously on the calling thread.
            if (dealingViewConfigUpdate != null)
            {
                dealingViewConfigUpdate(this, args);
            }
        }

        /// <summary>
        /// Shows only the first bid and first offer rate. Each price string is the big figure with
        /// spread followed by the pips with spread.
        /// </summary>
        private void UpdateMarketData(PricesRowData RowData)
        {
            if (RowData == null)
            {
                return;
            }

            // Rows with no book yet keep their current values.
            BrameVan.Common.Data.MarketDataBook marketDataBook = BrameVan.Common.Data.DataSrcHolder.GetInstance().GetMarketDataBookByViewId(RowData.Id);

            if (marketDataBook == null)
            {
                return; 
            }

            bool isUpdated = false;

            if (marketDataBook.BidRates.Count > 0)
            {
                BrameVan.Common.Data.DataSrcRate rate = marketDataBook.BidRates[0];
                RowData.CurrentBid = rate.BigFigureWithSpread + rate.PipsWithSpread;

                isUpdated = true;
            }

            if (marketDataBook.OfferRates.Count > 0)
            {
                BrameVan.Common.Data.DataSrcRate rate = marketDataBook.OfferRates[0];
                RowData.CurrentOffer = rate.BigFigureWithSpread + rate.PipsWithSpread;

                isUpdated = true;
            }

            // The time is updated only if at least one side changed and the book carries a real
            // timestamp. Otherwise the previous LastUpdated text stays.
            if (isUpdated && marketDataBook != null && marketDataBook.TimeStamp != DateTime.MinValue)
            {
                RowData.LastUpdated = marketDataBook.TimeStamp.ToString("HH:mm:ss");
            }
        }
        #endregion
    }
}
