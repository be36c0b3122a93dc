using System;
using BrameVan;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;

using BrameVan.Common;
using BrameVan.Common.Utils;
using BrameVan.Common.Data;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GlobalData;
using BrameVan.Common.GridAPI;


namespace PrineLia.UI
{
    public class FXPriceGridDirect : FXPriceGrid
    {
        public const Int32 PROVIDER_LOGO_COLUMN_INDEX = 2;
        public const Int32 PROVIDER_LOGO_COLUMN_WIDTH = 54;
        public const Int32 PROVIDER_LOGO_SEPARATOR_WIDTH = 2;
        /// <summary>
        /// A public instance field despite the constant style name, so it can be changed per
        /// instance.
        /// </summary>
        public Thickness PROVIDER_LOGO_MARGIN = new Thickness(4, 1, 4, 1);

        // represents the delegate to update the UI
        private delegate void UpdateUIDelegate(Dictionary<String, Int32> UpdatedViewIds);
        /// <summary>
        /// The delegate is kept in a field so every market update posted to the dispatcher reuses
        /// the same instance.
        /// </summary>
        private UpdateUIDelegate uiUpdater;

        protected List<String> viewIdList = new List<String>();

        /// <summary>
        /// Create an instance of the control
        /// </summary>
        /// <param name="BookDepth">The fixed depth of the orderbook</param>
        public FXPriceGridDirect(FXIViews DealingViewType, Int32 BookDepth, List<String> ProviderList)
            : base(DealingViewType, BookDepth, ProviderList)
        {
            this.uiUpdater = new UpdateUIDelegate(UpdateUI);
        }

        /// <summary>
        /// Gets the view id for the book index
        /// </summary>
        /// <param name="BookIndex">The book index for which the id is sought</param>
        /// <returns>Unique id for the book index</returns>
        protected override String GetUID(Int32 BookIndex)
        {
            // use the book index here rather than create a new view id every time this method is called
            // this is because invoking the method for top of book will create a new id and then invoking the method for book depth will create another for the book depth
            // this means that the subscriptions will be wrong
            if (viewIdCollection.ContainsKey(BookIndex))
            {
                return viewIdCollection[BookIndex];
            }

            // create a unique id for the row
            String uid = CommonUtils.CreateUniqueViewIdentifier();
            // The id is stored before returning so later calls for this index find it.
            viewIdCollection[BookIndex] = uid;
            return uid;
        }

        /// <summary>
        /// Set the provider logo column width
        /// </summary>
        protected override void SetProviderLogoColumnWidth()
        {
            this.providerColumn.Width = new GridLength(PROVIDER_LOGO_COLUMN_WIDTH);
            this.providerSeparatorColumn.Width = new GridLength(PROVIDER_LOGO_SEPARATOR_WIDTH);
        }

        /// <summary>
        /// Create the provider logo column width
        /// </summary>
        /// <param name="RowIndex">Row index of the provider to create</param>
        /// <param name="BookIndex">Book index of the provider to be created</param>
        protected override void CreateProviderLogoControl(Int32 RowIndex, Int32 BookIndex)
        {
            FXProviderLogoControl providerLogoControl = new FXProviderLogoControl();
            providerLogoControl.Margin = this.PROVIDER_LOGO_MARGIN;
            Grid.SetRow(providerLogoControl, RowIndex);
            Grid.SetColumn(providerLogoControl, PROVIDER_LOGO_COLUMN_INDEX);
            providerLogoControl.ProviderName = GetProviderAt(BookIndex);
            this.priceControlContainer.Children.Add(providerLogoControl);
        }

        /// <summary>
        /// Update the provider logos
        /// </summary>
        protected override void UpdateProviderLogoControls()
        {
            // Logos are matched to providers in the order they appear among the children, not by
            // their grid row, so logos must be added in book index order.
            Int32 bookIndex = 0; 
            for(Int32 controlIndex = 0; controlIndex < this.priceControlContainer.Children.Count; controlIndex++)
            {
                FXProviderLogoControl providerLogo = null;
                // An exact type match, so controls derived from FXProviderLogoControl are not
                // counted.
                if (this.priceControlContainer.Children[controlIndex].GetType() == typeof(FXProviderLogoControl))
                {
                    providerLogo = this.priceControlContainer.Children[controlIndex] as FXProviderLogoControl;
                }

                if (providerLogo != null)
                {
                    providerLogo.ProviderName = GetProviderAt(bookIndex);
                    bookIndex += 1;
                }
            }
        }

        /// <summary>
        /// Create a new instance pf the price control
        /// </summary>
        /// <param name="TopOfTheBookControl">Indicates whether the created instance is used in top of the book</param>
        /// <param name="UniqueId">The unique identifier for the control</param>
        /// <param name="BidControl">Indicates whether the created instance is the bid control</param>
        /// <param name="BookIndex">The book index for the control</param>
        protected override FXPriceControlBase CreatePriceControl(Boolean TopOfTheBookControl, String UniqueId, Boolean BidControl, Int32 BookIndex)
        {
            FXPriceControlDirect priceControl = new FXPriceControlDirect(UniqueId, BidControl, BookIndex);
            return priceControl;
        }

        /// <summary>
        /// Add the price control to the row specified
        /// </summary>
        /// <param name="BidControl">Bid Control</param>
        /// <param name="OfferControl">Offer Control</param>
        /// <param name="BookIndex">Index at which this price controls will be added</param>
        protected override void AddPriceControls(FXPriceControlBase BidControl, FXPriceControlBase OfferControl, Boolean TOBControl, Int32 BookIndex)
        {
            // Each book index is its own row here; there is no separate top of book section in
            // this grid.
            Int32 rowIndex = BookIndex;
            Grid.SetRow(BidControl, rowIndex);
            Grid.SetColumn(BidControl, 4);
            // These controls are not given OnOrderRequested handlers or Initialize here, unlike
            // the full book grid.
            this.bookDepthPriceControlContainer.Children.Add(BidControl);

            Grid.SetRow(OfferControl, rowIndex);
            Grid.SetColumn(OfferControl, 5);
            this.bookDepthPriceControlContainer.Children.Add(OfferControl);
        }

        /// <summary>
        /// Create the spread control instance
        /// </summary>
        /// <param name="BookIndex">The index position of the book</param>
        protected override void CreateSpreadControl(Int32 BookIndex, FXPriceControlBase AssociatedPriceControl)
        {
            if (!SpreadDisplayRequired(BookIndex))
            {
                return;
            }

            SpreadControl spreadControlObj = new SpreadControl();
            spreadControlObj.VerticalAlignment = VerticalAlignment.Bottom;
            this.vwapSpreadControls[BookIndex] = spreadControlObj;
            // The container field is overwritten on each call, so it refers only to the most
            // recently created spread container.
            spreadControlsContainer = new SpreadControlsContainer();
            Grid.SetRow(spreadControlsContainer, BookIndex);
            Grid.SetColumn(spreadControlsContainer, 4);
            Grid.SetColumnSpan(spreadControlsContainer, 2);
            spreadControlsContainer.VerticalAlignment = VerticalAlignment.Bottom;
            // Bottom aligned with a bottom margin of 6 until the associated price control's size
            // handler adjusts its position.
            spreadControlsContainer.Margin = new Thickness(0, 0, 0, 6);
            spreadControlsContainer.vwapSpreadContainer.Child = spreadControlObj;
            bookDepthPriceControlContainer.Children.Add(spreadControlsContainer);

            // subscribe to size changed event to vertically center the spread container with the associated price control
            AssociatedPriceControl.SizeChanged += OnPriceControlAssociatedWithSpreadControlSizeChanged;
        }

        /// <summary>
        /// Determines if spread display is required
        /// </summary>
        /// <param name="BookIndex">BookIndex for which the spread is being checked for</param>
        /// <returns></returns>
        protected override Boolean SpreadDisplayRequired(Int32 BookIndex)
        {
            return true;
        }

        /// <summary>
        /// Called when the view has been loaded - this methods gets the cached data from the server
        /// </summary>
        protected override void HandleViewLoad()
        {
            this.viewIdList.Clear();
            // Bid and offer in a row share one UID, so the UID check sends only one view load per
            // row.
            for (Int32 i = 0, n = this.bookDepthPriceControlContainer.Children.Count; i < n; i++)
            {
                if (this.bookDepthPriceControlContainer.Children[i] is FXPriceControlBase)
                {
                    FXPriceControlBase priceControl = this.bookDepthPriceControlContainer.Children[i] as FXPriceControlBase;

                    if (priceControl != null)
                    {
                        // viewIdList is cleared above, so each load rebuilds the list of known
                        // view ids from the current controls.
                        if (!this.viewIdList.Contains(priceControl.UID))
                        {
                            this.viewIdList.Add(priceControl.UID);

                            HandleConfigurationChange(DealingViewConfigProperties.ViewLoad, priceControl.UID, priceControl.BookIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when there is a change in the preferred provider
        /// </summary>
        public override void HandlePreferredProviderChange()
        {
            // For each of the book rows, 
            for (Int32 i = 0, n = this.bookDepthPriceControlContainer.Children.Count; i < n; i++)
            {
                if (this.bookDepthPriceControlContainer.Children[i] is FXPriceControlBase)
                {
                    FXPriceControlBase priceControl = this.bookDepthPriceControlContainer.Children[i] as FXPriceControlBase;

                    if (priceControl != null)
                    {
                        // Unlike the other handlers this sends one change per control, so a row's
                        // shared UID is sent twice, once for bid and once for offer.
                        HandleConfigurationChange(DealingViewConfigProperties.Providers, priceControl.UID, priceControl.BookIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Called when the ccy pair selection is changed
        /// </summary>
        protected override void HandleCcyPairChange()
        {
            for (Int32 i = 0, n = this.bookDepthPriceControlContainer.Children.Count; i < n; i++)
            {
                if (this.bookDepthPriceControlContainer.Children[i] is FXPriceControlBase)
                {
                    FXPriceControlBase priceControl = this.bookDepthPriceControlContainer.Children[i] as FXPriceControlBase;

                    if (priceControl != null)
                    {
                        if (!this.viewIdList.Contains(priceControl.UID))
                        {
                            this.viewIdList.Add(priceControl.UID);
                        }

                        // Sent for both bid and offer of each row, while viewIdList keeps each UID
                        // once.
                        HandleConfigurationChange(DealingViewConfigProperties.CcyPair, priceControl.UID, priceControl.BookIndex);
                    }
                }
            }
        }

        protected override void HandleOrderAmountChange()
        {
        }

        /// <summary>
        /// Called when preferred delaer ccy (base ccy / terms ccy / delivery ccy) is changed
        /// </summary>
        protected override void HandleDealtCcyChange()
        {
            for (Int32 i = 0, n = this.bookDepthPriceControlContainer.Children.Count; i < n; i++)
            {
                if (this.bookDepthPriceControlContainer.Children[i] is FXPriceControlBase)
                {
                    FXPriceControlBase priceControl = this.bookDepthPriceControlContainer.Children[i] as FXPriceControlBase;

                    if (priceControl != null)
                    {
                        if (!this.viewIdList.Contains(priceControl.UID))
                        {
                            this.viewIdList.Add(priceControl.UID);
                        }

                        HandleConfigurationChange(DealingViewConfigProperties.DealtCcy, priceControl.UID, priceControl.BookIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Get the provider id list for a row index: 
        ///    For Direct Price Control, that is the provider for each row in the book depth.
        ///        In this case, row index corresponds to provider index in the provider control's view provider list "this.subscriptionProviderList"
        ///    For all other Control, that is All the subscription providers - in the format used for subscription requests
        /// </summary>
        /// <param name="RowIndex">The row index for which the provider id list is required</param>
        /// <returns>Provider id list for the row index</returns>
        protected override List<string> GetProvidersForSubscription(Int32 RowIndex)
        {
            // In test mode every row subscribes with the base provider list instead of one
            // provider per row.
            if(AppData.UserPermissionsObj.EnableTestMode == true)
            {
                return base.GetProvidersForSubscription(RowIndex);
            }
            
            // Returns null for rows beyond the provider list or when there is no list, so a row
            // without a provider has no provider ids.
            if (this.subscriptionProviderList == null || RowIndex >= this.subscriptionProviderList.Count)
            {
                return null;
            }

            // One provider per row: row index matches the position in subscriptionProviderList.
            List<String> providerIds = new List<String>() { this.subscriptionProviderList[RowIndex] };

            return providerIds;
        }

        /// <summary>
        /// Called when the data source is updated with data for specified views (ids)
        /// </summary>
        /// <param name="UpdatedViewIds">Ids that are associated with the views in this price grid</param>
        protected override void OnMarketBookUpdateAvailable(Object sender, Dictionary<String, Int32> UpdatedViewIds)
        {
            // Market data arrives off the UI thread, so the update is posted asynchronously to the
            // container's dispatcher.
            this.priceControlContainer.Dispatcher.BeginInvoke(this.uiUpdater, UpdatedViewIds);
        }

        /// <summary>
        /// Enables UI update
        /// </summary>
        /// <param name="UpdatedViewIds">Collection containing the identifiers whose views need to be updated</param>
        private void UpdateUI(Dictionary<String, Int32> UpdatedViewIds)
        {
            for (Int32 i = 0, n = this.bookDepthPriceControlContainer.Children.Count; i < n; i++)
            {
                if (this.bookDepthPriceControlContainer.Children[i] is FXPriceControlBase)
                {
                    FXPriceControlBase priceControl = this.bookDepthPriceControlContainer.Children[i] as FXPriceControlBase;

                    // Only controls whose view id is in the update set are refreshed; other rows
                    // keep their last prices.
                    if (priceControl != null && UpdatedViewIds.ContainsKey(priceControl.UID))
                    {
                        MarketDataBook marketDataBookObj = DataSrcHolder.GetInstance().GetMarketDataBookByViewId(priceControl.UID);

                        // No book for the view id leaves the control unchanged.
                        if (marketDataBookObj != null)
                        {
                            // the Market Data requirement is different for spread and the Bids and Offers in the Direct grid, so they are handled here
                            UpdateUI(marketDataBookObj, priceControl);
                            // the Market Data requirement is different for spread and the Bids and Offers in the Direct grid, so they are handled here
                            UpdateSpreadOnUI(marketDataBookObj, priceControl);
                        }
                    }
                }
            }
        }

        protected virtual void UpdateSpreadOnUI(MarketDataBook MarketDataBookObj, FXPriceControlBase PriceControl)
        {
            UpdateSpreadOnUI(MarketDataBookObj, PriceControl.BookIndex);
        }

        /// <summary>
        /// Gets the market data rate for the updated view ids
        /// </summary>
        /// <param name="MarketDataBookObj">Market data book object containing the market data</param>
        /// <param name="PriceControl">Instance of a price control object</param>
        /// <returns>DataSrcRate element based on the price control Bid or ask</returns>
        protected override DataSrcRate GetMarketData(MarketDataBook MarketDataBookObj, FXPriceControlBase PriceControl)
        {
            DataSrcRate dataSrcRateObj = null;

            if (PriceControl.IsBidControl)
            {
                if (MarketDataBookObj.BidRates != null && MarketDataBookObj.BidRates.Count > 0)
                {
                    // Only the first rate is used, since each row shows a single provider's best
                    // price.
                    dataSrcRateObj = MarketDataBookObj.BidRates[0];
                }
            }
            else
            {
                if (MarketDataBookObj.OfferRates != null && MarketDataBookObj.OfferRates.Count > 0)
                {
                    dataSrcRateObj = MarketDataBookObj.OfferRates[0];
                }
            }

            return dataSrcRateObj;
        }

        /// <summary>
        /// Update the value fragment of the control with values from the updated market data book object
        /// </summary>
        /// <param name="MarketDataBookObj">Market Data Book object that contains the updated market data</param>
        /// <param name="PriceControl">Instance of a price control object that requires updates</param>
        protected override void UpdateValueDataOnUI(MarketDataBook MarketDataBookObj, FXPriceControlBase PriceControl)
        {
            // Do nothing
        }

        /// <summary>
        /// Gets the provider for the price control at the BookIndex
        /// </summary>
        /// <param name="BookIndex">The price control book index for which the provider is required</param>
        /// <returns>Provider at the BookIndex for the price control</returns>
        private String GetProviderAt(Int32 BookIndex)
        {
            // An empty name is returned for rows beyond the provider list, leaving that logo
            // blank.
            if (subscriptionProviderList == null || BookIndex >= subscriptionProviderList.Count)
            {
                return String.Empty;
            }

            return this.subscriptionProviderList[BookIndex];
        }
    }
}
