/*
 * Shows a price ladder for one currency pair: one row per configured price tier, each with its own
 * editable order amount, bid and offer price controls, a spread display and an override button.
 * The tier sizes come from the pair's semicolon-separated tier setting, so SetBookDepth creates or
 * removes rows to match that count, raises ViewsChanged with the affected view IDs and then
 * re-registers every row through HandleViewLoad. Incoming market book updates are matched to rows
 * by the bid control's UID, and both price controls in a row share that UID. Each row's amount
 * box, override button and mid rate live in a LadderRowDetails entry indexed by book index, and
 * handlers find their row through the control's Tag.
 */
using PrineLia.GlobalData;
using BrameVan.Common.Data;
using BrameVan.Common.GridAPI;
using BrameVan.Common.RefData;
using BrameVan.Common.Utils;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;

using System;
using BrameVan;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Telerik.Windows;
using Telerik.Windows.Controls;

namespace PrineLia.UI
{
    public class FXPriceGridLadderPro : FXPriceGridDirect
    {
        /// <summary>
        /// Prefix for each row's amount container name; a unique suffix is appended per row.
        /// </summary>
        private string ORDER_AMOUNT_CONTAINER_NAME_PREFIX = "orderSizeComboContainer";
        /// <summary>
        /// Normal width of a row's amount container; it switches to the extended width while that
        /// row's override button is visible.
        /// </summary>
        private const int ORDER_AMOUNT_COMBO_CONTAINER_WIDTH = 62;
        private const int ORDER_AMOUNT_COMBO_CONTAINER_EXTENDED_WIDTH = 86;
        /// <summary>
        /// Minimum number of row slots used when sharing out the scroll viewer height, so a short
        /// ladder keeps the row size of a five-row ladder.
        /// </summary>
        private const int STANDARD_ROWS_COUNT = 5;
        public event EventHandler<ViewsChangedEventArgs> ViewsChanged;

        public Thickness LADDER_BID_COLUMN_MARGIN = new Thickness(4, 4, 4, 4);
        public Thickness LADDER_OFFER_COLUMN_MARGIN = new Thickness(4, 4, 4, 4);

        /// <summary>
        /// One entry per ladder row, indexed by book index; it is the ItemsSource of the ladder
        /// items control, whose item template renders the row's controls.
        /// </summary>
        private ObservableCollection<LadderRowDetails> ladderRows = new ObservableCollection<LadderRowDetails>();
        private Thickness ORDER_AMOUNT_COMBO_CONTAINER_MARGIN = new Thickness(0, 4, 0, 0);
        private Thickness ORDER_AMOUNT_COMBO_CONTAINER_EXTENDED_MARGIN = new Thickness(24, 0, 0, 0);

        private bool isAttached;
        private ItemsControl ladderItemsControl;
        private FXIAmountTextBox amountControlValidated;

        /// <summary>
        /// Scroll viewer height below which rows fall back to the fixed 43-pixel height; set once
        /// in the constructor.
        /// </summary>
        private readonly double LADDER_MIN_HEIGHT;

        /// <summary>
        /// Reshapes the base grid layout for the ladder: hides the base amount combo and override
        /// column, collapses the top-of-book row and lets the book depth row take the remaining
        /// height.
        /// </summary>
        public FXPriceGridLadderPro(FXIViews DealingViewType, int BookDepth, List<string> ProviderList)
            : base(DealingViewType, BookDepth, ProviderList)
        {
            //Control tweaks
            comboCcyPairContainer.Width = new GridLength(100.0);
            overrideBtnContainer.Width = new GridLength(0);
            comboOrderAmount.Visibility = Visibility.Hidden;
            valueDateTextBlock.Visibility = Visibility.Visible;
            columnPadding.Width = new GridLength(1, GridUnitType.Star);
            rowHeaderTOBSection.Height = rowHeaderSection.Height;
            rowTOBSection.Height = new GridLength(0);
            rowPaddingMidMargin.Height = new GridLength(0);
            rowBookDepthSection.Height = new GridLength(1, GridUnitType.Star);

            // The ladder items control comes from the control's resources and replaces the scroll
            // viewer content, so rows render through its template rather than the base grid.
            ladderItemsControl = Resources["ladderItemsControl"] as ItemsControl;
            ladderItemsControl.ItemsSource = ladderRows;
            scrollViewer.Content = ladderItemsControl;

            // Layout depends on the scroll viewer's actual height, so every resize recomputes row
            // heights.
            SizeChanged += OnFXPriceGridLadderProSizeChanged;

            LADDER_MIN_HEIGHT = 215.0;
        }

        /// <summary>
        /// The passed depth is replaced by the number of tier sizes for the selected pair, so
        /// callers passing 1 still get one row per tier; with no pair selected nothing changes.
        /// </summary>
        protected override void SetBookDepth(int BookDepth)
        {
            if (string.IsNullOrWhiteSpace(selectedCcyPair))
                return;

            BookDepth = GetLadderSizes().Count();
            this.BookDepth = BookDepth;

            // Growing: new rows are appended from the current count up to the new depth. For
            // example, tiers "1M;5M;10M" with one existing row create rows 1 and 2 and report
            // their two IDs as Added.
            if (BookDepth > ladderRows.Count)
            {
                int rowtIndex = 0;
                if (ladderRows.Count > 0)
                    rowtIndex = ladderRows.Count;

                List<string> viewIdList = new List<string>();

                for (int index = rowtIndex; index < BookDepth; index++)
                {
                    int i = index;

                    // Only the first row is built as a top-of-book control.
                    bool TopOfTheBookControl = i == 0 ? true : false;

                    // The same ID is passed to both the bid and the offer control, so a row has a
                    // single view ID for subscription and updates.
                    string uniqueId = GetUID(i);
                    viewIdList.Add(uniqueId);

                    //create a UI row
                    ladderRows.Add(new LadderRowDetails());

                    //create & add order amount controls
                    CreateOrderAmountControls(index, i);

                    //create & add order price controls
                    FXPriceControlBase BidControl = CreatePriceControl(TopOfTheBookControl, uniqueId, true, i);
                    FXPriceControlBase OfferControl = CreatePriceControl(TopOfTheBookControl, uniqueId, false, i);
                    AddPriceControls(BidControl, OfferControl, TopOfTheBookControl, i);

                    CreateSpreadControl(i, BidControl);
                    StoreRowControlDetails(i, BidControl, OfferControl);
                }

                if (ViewsChanged != null)
                {
                    ViewsChanged(this, new ViewsChangedEventArgs() { EventType = ViewsChangedEventType.Added, NewViewIds = viewIdList });
                }
            }
            else if (BookDepth < ladderRows.Count)
            {
                List<string> viewIdList = new List<string>();
                int max = ladderRows.Count;
                for (int i = max - 1; i >= BookDepth; i--)
                {
                    viewIdList.Add(GetUID(i));

                    //remove UI row
                    ladderRows.RemoveAt(i);
                }

                if (ViewsChanged != null)
                {
                    ViewsChanged(this, new ViewsChangedEventArgs() { EventType = ViewsChangedEventType.Deleted, OldViewIds = viewIdList });
                }
            }

            // Re-registers every remaining row for pricing and then recomputes row heights for the
            // new row count.
            HandleViewLoad();
            ApplyLayoutChange();
        }

        /// <summary>
        /// The row item template already places the bid and offer controls, so nothing is added to
        /// the base grid here.
        /// </summary>
        protected override void AddPriceControls(FXPriceControlBase BidControl, FXPriceControlBase OfferControl, bool TOBControl, int BookIndex)
        {
            //do nothing
            //No need to add BidControl & OfferControl since they have already been added to UIElement via ladderItemControl item template.
        }

        /// <summary>
        /// Builds the row's spread display, registers it in vwapSpreadControls under the book index
        /// for UpdateSpreadOnUI, and stores the container on the row so the template can show it.
        /// </summary>
        protected override void CreateSpreadControl(int BookIndex, FXPriceControlBase AssociatedPriceControl)
        {
            SpreadControl spreadControl = new SpreadControl();
            spreadControl.VerticalAlignment = VerticalAlignment.Bottom;
            vwapSpreadControls[BookIndex] = spreadControl;

            spreadControlsContainer = new SpreadControlsContainer();
            Grid.SetRow(spreadControlsContainer, BookIndex);
            Grid.SetColumn(spreadControlsContainer, 4);
            Grid.SetColumnSpan(spreadControlsContainer, 2);
            spreadControlsContainer.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            spreadControlsContainer.Margin = new Thickness(0, 0, 0, 6);
            spreadControlsContainer.vwapSpreadContainer.Child = spreadControl;

            // The spread container reacts to the price control's size through this handler.
            AssociatedPriceControl.SizeChanged += OnPriceControlAssociatedWithSpreadControlSizeChanged;

            ladderRows[BookIndex].SpreadControlsContainer = spreadControlsContainer;
        }

        protected override void SetProviderLogoColumnWidth()
        {
            //do nothing
        }

        protected override void CreateProviderLogoControl(int RowIndex, int BookIndex)
        {
            //do nothing
        }

        protected override void UpdateProviderLogoControls()
        {
            //do nothing
        }

        protected override void SetOrderAmountColumnWidth()
        {
            //do nothing
        }

        /// <summary>
        /// Builds the row's editable amount box and hidden override button inside a small
        /// horizontal panel; Tag holds the book index so the text, focus and click handlers can
        /// locate the row.
        /// </summary>
        protected override void CreateOrderAmountControls(int RowIndex, int BookIndex)
        {
            FXIAmountTextBox orderAmountTextBox = new FXIAmountTextBox() 
            { 
                Tag = BookIndex, 
                HorizontalContentAlignment = HorizontalAlignment.Center, 
                TextAlignment = TextAlignment.Center, 
                VerticalAlignment = System.Windows.VerticalAlignment.Top, 
                MaxLength = 10,
                Height = 18.0,
                Width = 60.0,
                FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily,
                Style =  Application.Current.Resources["FXITextBoxStyle"] as Style,
            };

            // Applies to the base combo, which this view hides; the row boxes use a MaxLength of
            // 10.
            OrderAmountCombo.MaxLength = 12; //This is done to correctly format 

            StackPanel orderSizeComboContainer = new StackPanel()
            {
                Name = ORDER_AMOUNT_CONTAINER_NAME_PREFIX + CommonUtils.CreateUniqueViewIdentifier(),
                Background = new SolidColorBrush(Colors.Transparent),
                Width = ORDER_AMOUNT_COMBO_CONTAINER_WIDTH,
                Height = 18.0,
                Margin = ORDER_AMOUNT_COMBO_CONTAINER_MARGIN,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Orientation = Orientation.Horizontal,
            };

            orderSizeComboContainer.Children.Add(orderAmountTextBox);
            // Keeps the amount panel above overlapping row content.
            System.Windows.Controls.Panel.SetZIndex(orderSizeComboContainer, 100);

            // Every new row starts at 1M until LoadLadderCombo or LoadOrderAmountCombo overwrite
            // it with the configured tier sizes.
            orderAmountTextBox.Text = "1M";
            orderAmountTextBox.BringIntoView();

            // Text changes reformat and apply the amount while typing; losing focus validates it
            // strictly and reverts it if invalid.
            orderAmountTextBox.TextChanged += OnOrderAmountTextBoxTextChanged;
            orderAmountTextBox.LostKeyboardFocus += OnOrderAmountComboLostFocus;


            // Hidden until UpdateMaxOrderAmountOverrideButton shows it for this row.
            Button overrideButton = new Button() { Tag = BookIndex, Width = 22, Margin = new Thickness(2, 0, 0, 0), HorizontalAlignment = HorizontalAlignment.Right, Style = Application.Current.Resources["FXIOverrideButtonStyle"] as Style, Visibility = Visibility.Hidden };
            orderSizeComboContainer.Children.Add(overrideButton);
            overrideButton.Click += OnOverrideButtonClick;

            ladderRows[BookIndex].OrderAmountTextBox = orderAmountTextBox;
            ladderRows[BookIndex].OverrideButton = overrideButton;
            ladderRows[BookIndex].OrderAmountComboContainer = orderSizeComboContainer;
        }

        protected override void StoreRowControlDetails(int BookIndex, FXPriceControlBase BidControl, FXPriceControlBase OfferControl)
        {
            ladderRows[BookIndex].BidControl = BidControl;
            ladderRows[BookIndex].OfferControl = OfferControl;
        }

        /// <summary>
        /// Creates the ladder-specific bid or offer control with its column margin, hides the size
        /// displays, and shows the provider name only when the user's permissions allow it.
        /// </summary>
        protected override FXPriceControlBase CreatePriceControl(bool TopOfTheBookControl, string UniqueId, bool BidControl, int BookIndex)
        {
            FXPriceControlBase FXPriceControlBaseObj = null;

            if (BidControl)
            {
                FXPriceControlBaseObj = new FXBidPriceControlLadder(UniqueId, BidControl, BookIndex);
                FXPriceControlBaseObj.Margin = LADDER_BID_COLUMN_MARGIN;
            }
            else
            {
                FXPriceControlBaseObj = new FXOfferPriceControlLadder(UniqueId, BidControl, BookIndex);
                FXPriceControlBaseObj.Margin = LADDER_OFFER_COLUMN_MARGIN;
            }

            FXPriceControlBaseObj.HideSize(true);
            FXPriceControlBaseObj.HideTotalSize(true);
            FXPriceControlBaseObj.Initialize();

            bool hideProviderName = !(AppData.UserPermissionsObj.DisplayProviderNameInTradingUI);
            FXPriceControlBaseObj.HideProviderName(hideProviderName);

            FXPriceControlBaseObj.OrderRequested += OnOrderRequested;

            return FXPriceControlBaseObj;
        }

        /// <summary>
        /// Providers are passed for subscription only in test mode; otherwise null is returned.
        /// </summary>
        protected override List<string> GetProvidersForSubscription(int RowIndex)
        {
            if (AppData.UserPermissionsObj.EnableTestMode)
            {
                return base.GetProvidersForSubscription(RowIndex);
            }

            return null;
        }

        protected override void ResetDealtAmountOnOrderSubmission()
        {
            //do nothing
        }

        /// <summary>
        /// After the base theme is applied, each row's amount box gets the text box style again so
        /// it follows the new theme resources.
        /// </summary>
        public override void ApplyTheme()
        {
            base.ApplyTheme();

            foreach (LadderRowDetails lrd in ladderRows)
            {
                IEnumerable<FXIAmountTextBox> lstOrderAmountTextBox = lrd.OrderAmountComboContainer.ChildrenOfType<FXIAmountTextBox>();
                if (lstOrderAmountTextBox != null && lstOrderAmountTextBox.Count() > 0)
                {
                    foreach (FXIAmountTextBox orderAmountTextBox in lstOrderAmountTextBox)
                    {
                        orderAmountTextBox.Style = Application.Current.Resources["FXITextBoxStyle"] as Style;
                    }
                }
            }

            ApplyPriceControlsTheme();
        }

        protected override void UpdateTradingState()
        {
            base.UpdateTradingState();

            ApplyPriceControlsTheme();
        }

        /// <summary>
        /// Clears every row's prices and refreshes an open order confirmation window if it belongs
        /// to one of this ladder's price controls.
        /// </summary>
        public override void ClearPrices()
        {
            base.ClearPrices();

            foreach (LadderRowDetails lrd in ladderRows)
            {
                lrd.BidControl.ClearPrice();
                lrd.OfferControl.ClearPrice();

                if (ordersubmitConfirmWindow != null && (ordersubmitConfirmWindow.FXPriceControlBaseObj == lrd.BidControl || ordersubmitConfirmWindow.FXPriceControlBaseObj == lrd.OfferControl))
                {
                    ordersubmitConfirmWindow.UpdatePrice();
                }
            }
        }

        /// <summary>
        /// Parses the row's amount text; whether a unit shortcut is appended automatically depends
        /// on the user options and the selected pair. Empty text or any exception while reading or
        /// parsing yields zero.
        /// </summary>
        public override Amount GetOrderAmount(int BookIndex)
        {
            try
            {
                FXIAmountTextBox orderAmountTextBox = ladderRows[BookIndex].OrderAmountTextBox;

                if (string.IsNullOrEmpty(orderAmountTextBox.Text))
                {
                    return new Amount(0m);
                }

                Amount amt = new Amount(orderAmountTextBox.Text, ESPDealingUtils.ShouldAppendAutomaticUOMShortcut(userOptions, selectedCcyPair));

                return amt;
            }
            catch { }

            return new Amount(0m);
        }

        /// <summary>
        /// Rebuilds the rows from the current tier settings, refreshes the pair list, reloads the
        /// tier amounts, then recomputes the max notional limit and each row's override button
        /// state.
        /// </summary>
        public override void ApplySettings()
        {
            SetBookDepth(1);
            ReloadCcyPairs();

            LoadLadderCombo();
            UpdateMaxNotionalAmount();

            ValidateMaxOrderAmountOverrideButton();
        }

        /// <summary>
        /// Reformats each row's amount for the new number format; if the current text cannot be
        /// converted, the row falls back to its configured tier size.
        /// </summary>
        public override void HandleNumberFormattingChange()
        {
            GetLadderSizes();

            IEnumerable<FXIAmountTextBox> lstOrderAmountTextBox = ladderRows.Select(i => { return i.OrderAmountTextBox; });
            foreach (FXIAmountTextBox orderAmountTextBox in lstOrderAmountTextBox)
            {
                string tempAmount = orderAmountTextBox.Text;
                if (FormatterBase.Instance.GetFormattedAmountOnNumberFormatChange(ref tempAmount, false /* false to be consistent with cbo control*/))
                {
                    if (tempAmount != orderAmountTextBox.Text)
                    {
                        orderAmountTextBox.Text = tempAmount;
                    }
                }
                else
                {
                    int rowIndex = (int)orderAmountTextBox.Tag;
                    orderAmountTextBox.Text = GetLadderSize(rowIndex);
                }

                // Keeps the last valid amount in step with the reformatted text, so a later revert
                // restores the new format.
                orderAmountTextBox.LastSelectedValidAmount = orderAmountTextBox.Text;
            }
        }

        /// <summary>
        /// Each row's view ID is added to viewIdList if absent and the dealt currency change is
        /// reported per row; override button states are then rechecked since max order limits
        /// depend on the dealt currency.
        /// </summary>
        protected override void HandleDealtCcyChange()
        {
            foreach (LadderRowDetails lrd in ladderRows)
            {
                FXPriceControlBase FXPriceControlObj = lrd.BidControl;
                if (!viewIdList.Contains(FXPriceControlObj.UID))
                {
                    viewIdList.Add(FXPriceControlObj.UID);
                }

                HandleConfigurationChange(DealingViewConfigProperties.DealtCcy, lrd.BidControl.UID, lrd.BidControl.BookIndex);
            }

            ValidateMaxOrderAmountOverrideButton();
        }

        protected override void HandleCcyPairChange()
        {
            //Recreate tob control since we assume that ccy change would bring in new pricing or new ccy pair config
            //(irrespective of whether ccy pair has actually changed)
            SetBookDepth(1);

            foreach (LadderRowDetails lrd in ladderRows)
            {
                FXPriceControlBase FXPriceControlObj = lrd.BidControl;
                if (!viewIdList.Contains(FXPriceControlObj.UID))
                {
                    viewIdList.Add(FXPriceControlObj.UID);
                }

                HandleConfigurationChange(DealingViewConfigProperties.CcyPair, lrd.BidControl.UID, lrd.BidControl.BookIndex);
            }

            // The max notional limit is updated before the tier amounts are reloaded for the new
            // pair.
            UpdateMaxNotionalAmount();
            LoadLadderCombo();

            // Cleared so the old pair's value date does not stay on screen until the first market
            // book for the new pair arrives.
            valueDateTextBlock.Text = string.Empty;
        }

        public override void HandlePreferredProviderChange()
        {
            foreach (LadderRowDetails lrd in ladderRows)
            {
                FXPriceControlBase FXPriceControlObj = lrd.BidControl;
                if (!viewIdList.Contains(FXPriceControlObj.UID))
                {
                    viewIdList.Add(FXPriceControlObj.UID);
                }

                HandleConfigurationChange(DealingViewConfigProperties.Providers, lrd.BidControl.UID, lrd.BidControl.BookIndex);
            }
        }

        /// <summary>
        /// Rebuilds viewIdList from scratch so it holds exactly one ID per current row, then
        /// reports a view load for each.
        /// </summary>
        protected override void HandleViewLoad()
        {
            viewIdList.Clear();

            foreach (LadderRowDetails lrd in ladderRows)
            {
                FXPriceControlBase FXPriceControlObj = lrd.BidControl;
                if (!viewIdList.Contains(FXPriceControlObj.UID))
                {
                    viewIdList.Add(FXPriceControlObj.UID);
                }

                HandleConfigurationChange(DealingViewConfigProperties.ViewLoad, FXPriceControlObj.UID, FXPriceControlObj.BookIndex);
            }
        }

        /// <summary>
        /// Resets rows to the tier sizes, then, when a dealt amount string is given, applies its
        /// semicolon-separated amounts by row. For example, "1M;2M" with three rows gives row 0
        /// "1M" and rows 1 and 2 "2M".
        /// </summary>
        protected override void LoadOrderAmountCombo(string DealtAmount)
        {
            try
            {
                LoadLadderCombo();

                //Don't load if the user has switched between standard and advanced order ticket view (before manual submission),
                //instead the default ladders size will be shown
                if (string.IsNullOrEmpty(DealtAmount))
                {
                    return;
                }

                List<string> orderAmountBySizes = DealtAmount.Split(';').ToList<string>();

                IEnumerable<FXIAmountTextBox> lstOrderAmountTextBox = ladderRows.Select(i => { return i.OrderAmountTextBox; });
                string error = string.Empty; //Just a dummy variable required to used for validator functions
                foreach (FXIAmountTextBox orderAmountTextBox in lstOrderAmountTextBox)
                {
                    int bookIndex = (int)orderAmountTextBox.Tag;
                    // Rows past the end of the list reuse its last entry.
                    string orderAmount = bookIndex > orderAmountBySizes.Count - 1 ? orderAmountBySizes[orderAmountBySizes.Count - 1] : orderAmountBySizes[bookIndex];

                    if (!string.IsNullOrWhiteSpace(orderAmount))
                    {
                        try
                        {
                            // Abbreviated amounts only have their decimal indicator localised;
                            // other amounts are formatted from culture-invariant form. A
                            // formatting failure is logged and the raw text is still validated
                            // below.
                            if (Validator.IsAbbreviatedAmout(orderAmount))
                            {
                                orderAmount = FormatterBase.Instance.ReplaceDecimalIndicator(orderAmount);
                            }
                            else
                            {
                                orderAmount = FormatterBase.Instance.GetFormattedAmountFromCultureInvariant(orderAmount);
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Failed to get formatted amount", ex);
                        }
                    }

                    // Only amounts that pass validation replace the text; an invalid entry leaves
                    // that row at its tier size.
                    if (!string.IsNullOrEmpty(orderAmount) && Amount.IsValid(orderAmount, out error))
                    {
                        orderAmountTextBox.LastSelectedValidAmount = orderAmountTextBox.Text = orderAmount;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FXPriceGridLadderPro.LoadOrderAmountCombo ", ex);
            }
        }

        /// <summary>
        /// Uses only the first bid or offer rate of the book. When that rate cannot fill the
        /// requested size, the row's mid rate is set to zero and null is returned so no price is
        /// shown.
        /// </summary>
        protected override DataSrcRate GetMarketData(MarketDataBook MarketDataBookObj, FXPriceControlBase PriceControl)
        {
            DataSrcRate MarketData = null;
            if (PriceControl.IsBidControl)
            {
                if (MarketDataBookObj.BidRates != null && MarketDataBookObj.BidRates.Count > 0)
                {
                    MarketData = MarketDataBookObj.BidRates[0];
                }
            }
            else
            {
                if (MarketDataBookObj.OfferRates != null && MarketDataBookObj.OfferRates.Count > 0)
                {
                    MarketData = MarketDataBookObj.OfferRates[0];
                }
            }

            decimal SelectedOrderAmount = MarketDataBookObj.ForSize;
            if (MarketData != null && MarketData.IsLessThanRequestedSize)
            {
                UpdateMidRate(PriceControl.BookIndex, 0);
                return null;
            }

            UpdateMidRate(PriceControl.BookIndex, MarketDataBookObj.MidRate);

            return MarketData;
        }

        /// <summary>
        /// Updates arrive off the UI thread, so the work is queued on the dispatcher; a row is
        /// refreshed when its UID is in the update set, and both controls share that UID.
        /// </summary>
        protected override void OnMarketBookUpdateAvailable(object sender, Dictionary<string, int> UpdatedViewIds)
        {
            priceControlContainer.Dispatcher.BeginInvoke(new Action<Dictionary<string, int>>(
                (viewIds) =>
                {
                    foreach (LadderRowDetails lrd in ladderRows)
                    {
                        if (viewIds.ContainsKey(lrd.BidControl.UID))
                        {
                            UpdatePriceControlUI(lrd.BidControl);
                        }

                        if (viewIds.ContainsKey(lrd.OfferControl.UID))
                        {
                            UpdatePriceControlUI(lrd.OfferControl);
                        }
                    }
                }
            ), UpdatedViewIds);
        }

        /// <summary>
        /// A zero price shows "--" as the spread instead of a computed value.
        /// </summary>
        protected override void UpdateSpreadOnUI(MarketDataBook MarketDataBookObj, FXPriceControlBase PriceControl)
        {
            if (PriceControl.Price == 0 && vwapSpreadControls.ContainsKey(PriceControl.BookIndex))
            {
                SpreadControl sp = vwapSpreadControls[PriceControl.BookIndex];
                sp.SetSpread("--", false);
                return;
            }

            UpdateSpreadOnUI(MarketDataBookObj, PriceControl.BookIndex);
        }

        protected override decimal GetSelectedOrderAmountValue(int BookIndex)
        {
            return ladderRows[BookIndex].DealtAmountInBase;
        }

        protected override decimal GetMideRate(int BookIndex)
        {
            return ladderRows[BookIndex].MidRate;
        }

        /// <summary>
        /// While the override button is shown the row's bid and offer controls are disabled and the
        /// amount panel widens to make room for it; hiding it reverses both. Width is only
        /// reassigned when it differs.
        /// </summary>
        protected override void UpdateMaxOrderAmountOverrideButton(int BookIndex, bool ShowButton)
        {
            if (ShowButton)
            {
                ladderRows[BookIndex].BidControl.IsEnabled = false;
                ladderRows[BookIndex].OfferControl.IsEnabled = false;
                ladderRows[BookIndex].OverrideButton.Visibility = Visibility.Visible;
                if (ladderRows[BookIndex].OrderAmountComboContainer.Width != ORDER_AMOUNT_COMBO_CONTAINER_EXTENDED_WIDTH)
                {
                    ladderRows[BookIndex].OrderAmountComboContainer.Width = ORDER_AMOUNT_COMBO_CONTAINER_EXTENDED_WIDTH;
                    ladderRows[BookIndex].OrderAmountComboContainer.Margin = ORDER_AMOUNT_COMBO_CONTAINER_EXTENDED_MARGIN;
                }
            }
            else
            {
                ladderRows[BookIndex].BidControl.IsEnabled = true;
                ladderRows[BookIndex].OfferControl.IsEnabled = true;
                ladderRows[BookIndex].OverrideButton.Visibility = Visibility.Hidden;
                if (ladderRows[BookIndex].OrderAmountComboContainer.Width != ORDER_AMOUNT_COMBO_CONTAINER_WIDTH)
                {
                    ladderRows[BookIndex].OrderAmountComboContainer.Width = ORDER_AMOUNT_COMBO_CONTAINER_WIDTH;
                    ladderRows[BookIndex].OrderAmountComboContainer.Margin = ORDER_AMOUNT_COMBO_CONTAINER_MARGIN;
                }
            }
        }

        /// <summary>
        /// Stores the row's new mid rate and rechecks its override button when the mid rate
        /// switches between zero and non-zero, or on every update when the dealt currency is the
        /// pair's variable currency.
        /// </summary>
        protected void UpdateMidRate(int BookIndex, decimal MidRate)
        {
            decimal lastMidRate = ladderRows[BookIndex].MidRate;
            ladderRows[BookIndex].MidRate = MidRate;

            // Verify if Mid Rate changed
            // Or
            // If form not yet initialized and a new preferred ccy pair obj is set or selected dealt currency set
            //      In this case only and only call UpdateMaxOrderAmountOverrideButton
            // Or
            // If the selected dealt ccy is variable ccy
            //      In this case, we need to first call UpdateMaxNotionalAmount & UpdateMaxOrderAmountOverrideButton
            //      since that is done via UpdateConvertedDealtAmounts
            if ((lastMidRate == 0 && MidRate != 0) || (MidRate == 0 && lastMidRate != 0) ||
                (selectedCurrencyPairObj != null && !string.IsNullOrEmpty(selectedDealtCcy) && selectedCurrencyPairObj.VariableCurrency == selectedDealtCcy)
               )
            {
                UpdateMaxOrderAmountOverrideButton(BookIndex);
            }

        }

        protected override bool IsUserClickedOverrideButton(int BookIndex)
        {
            return ladderRows[BookIndex].UserClickedOverrideButton;
        }

        /// <summary>
        /// The same tooltip text is applied to every row's override button.
        /// </summary>
        protected override void UpdateDealtAmountOverrideButtonToolTip(string ToolTipString)
        {
            foreach (LadderRowDetails lrd in ladderRows)
            {
                ToolTipService.SetToolTip(lrd.OverrideButton, ToolTipString);
            }
        }

        protected override void ValidateMaxOrderAmountOverrideButton()
        {
            for (int i = 0; i < ladderRows.Count; i++)
            {
                UpdateMaxOrderAmountOverrideButton(i);
            }
        }

        /// <summary>
        /// Clicks whose source is a text box's internal text view skip the base handling, so
        /// clicking into an amount box does not trigger it.
        /// </summary>
        protected override void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MessageLogger.Instance.LogMessage("test:" + e.OriginalSource.ToString());
            if (e.OriginalSource.GetType().FullName != "System.Windows.Controls.TextBoxView")
            {
                base.OnMouseLeftButtonUp(sender, e);
            }
        }

        /// <summary>
        /// The value date is only overwritten when the book carries one, so an empty value keeps
        /// the last shown date.
        /// </summary>
        protected override void UpdateValueDataOnUI(MarketDataBook MarketDataBookObj, FXPriceControlBase PriceControl)
        {
            if (MarketDataBookObj != null)
            {
                if (!string.IsNullOrEmpty(MarketDataBookObj.DisplayValueDate))
                {
                    valueDateTextBlock.Text = MarketDataBookObj.DisplayValueDate;
                }
            }
        }

        //called by parent view when flyout state changes
        public void ApplyTearOffStateChange(bool IsAttached)
        {
            // Stores the attach state and re-runs the layout calculation.
            this.isAttached = IsAttached;
            ApplyLayoutChange();
        }

        private void OnFXPriceGridLadderProSizeChanged(object sender, SizeChangedEventArgs e)
        {
            ApplyLayoutChange();
        }

        /// <summary>
        /// Validates leniently on each keystroke; empty or invalid text is left as typed for the
        /// lost-focus handler to resolve.
        /// </summary>
        private void OnOrderAmountTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            FXIAmountTextBox textBox = sender as FXIAmountTextBox;
            string orderAmount = textBox.Text;

            if (string.IsNullOrEmpty(orderAmount))
                return;

            string error = string.Empty;
            if (!InputValidator.ValidateAmount(ref orderAmount, false, comboCcyPair.Text, out error))
                return;

            if (ESPDealingUtils.ShouldAddThousandSeparator(orderAmount))
            {
                orderAmount = FormatterBase.Instance.AddThousandSeparator(orderAmount);

                if (orderAmount != textBox.Text)
                {
                    // The handler is detached while the text is replaced, otherwise setting Text
                    // would re-enter this method.
                    textBox.TextChanged -= OnOrderAmountTextBoxTextChanged;

                    int caretIndex = textBox.CaretIndex;
                    // A caret at the end of the text is recomputed from the reformatted length;
                    // any other caret position is kept as it was.
                    caretIndex = caretIndex == textBox.Text.Length ? orderAmount.Length + 1 : caretIndex;

                    textBox.Text = orderAmount;
                    textBox.CaretIndex = caretIndex;

                    textBox.TextChanged += OnOrderAmountTextBoxTextChanged;
                }
            }

            // A valid amount becomes the revert target and is applied to this row at once.
            textBox.LastSelectedValidAmount = orderAmount;

            HandleOrderAmountChange((int)textBox.Tag);
        }

        private void OnOrderAmountComboLostFocus(object sender, RoutedEventArgs e)
        {
            FXIAmountTextBox textBox = sender as FXIAmountTextBox;

            // Focus moving to an element inside the box itself is not a real loss of focus, so
            // nothing is validated.
            if (textBox.IsKeyboardFocusWithin)
            {
                return;
            }

            string orderAmount = textBox.Text;

            string error = string.Empty;
            // Strict validation: on failure the box reverts to its last valid amount, the event is
            // marked handled and focus is put back with the text selected so the user can correct
            // it.
            if (!InputValidator.ValidateAmount(ref orderAmount, true, comboCcyPair.Text, out error))
            {
                //Revert amount combo to its last selected combo value
                if (!string.IsNullOrEmpty(textBox.LastSelectedValidAmount))
                {
                    string lastValidAmount = textBox.LastSelectedValidAmount;
                    textBox.Text = lastValidAmount;
                }

                e.Handled = true;

                textBox.Focus();
                textBox.SelectAll();

                return;
            }

            if (orderAmount != textBox.Text)
            {
                textBox.Text = orderAmount;
            }

            textBox.LastSelectedValidAmount = orderAmount;
            // The normalized amount is also kept as the grid-wide selected amount before the base
            // amount change handling runs.
            selectedOrderAmount = orderAmount;
            HandleOrderAmountChange();
        }

        /// <summary>
        /// Acts only when an invalid amount was flagged; clears the flag and restores the last
        /// valid amount into the box being validated, then refocuses it.
        /// </summary>
        private void OnValidationErrorMessageWindowClosed(object sender, WindowClosedEventArgs e)
        {
            if (!amountInvalid)
                return;

            amountInvalid = false;

            //Revert amount combo to its last selected combo value
            if (amountControlValidated == null)
                return;

            if (!string.IsNullOrEmpty(amountControlValidated.LastSelectedValidAmount))
            {
                string lastValidAmount = amountControlValidated.LastSelectedValidAmount;
                amountControlValidated.Text = lastValidAmount;
            }

            amountControlValidated.Focus();
            amountControlValidated.SelectAll();
        }

        /// <summary>
        /// A changed amount clears the row's earlier override, so a new amount above the limit has
        /// to be overridden again before it can trade; the new amount is then reported and the
        /// button state rechecked.
        /// </summary>
        private void HandleOrderAmountChange(int RowIndex)
        {
            decimal dealtAmountInBase = GetOrderAmount(RowIndex).AbsoluteDecimalAmount;
            if (dealtAmountInBase != ladderRows[RowIndex].DealtAmountInBase)
            {
                ladderRows[RowIndex].UserClickedOverrideButton = false;
            }

            ladderRows[RowIndex].DealtAmountInBase = dealtAmountInBase;

            HandleConfigurationChange(DealingViewConfigProperties.DealtAmount, GetUID(RowIndex), RowIndex);

            UpdateMaxOrderAmountOverrideButton(RowIndex);
        }

        /// <summary>
        /// The button's Tag holds its row index; the row is marked as overridden so the button
        /// check can re-enable trading for that row.
        /// </summary>
        private void OnOverrideButtonClick(object sender, RoutedEventArgs e)
        {
            Button btn = e.OriginalSource as Button;
            if (btn != null && btn.Tag != null)
            {
                int RowIndex = int.Parse(btn.Tag.ToString());
                ladderRows[RowIndex].UserClickedOverrideButton = true;
                UpdateMaxOrderAmountOverrideButton(RowIndex);

                MessageLogger.Instance.LogMessage(MessageLogTypes.APP, "User clicked override icon to place " + selectedCcyPair + " order for " + ladderRows[RowIndex].DealtAmountInBase + " from Ladder");
            }
        }

        /// <summary>
        /// Sets each row's box to its tier size, with rows past the last tier reusing it. For
        /// example, tiers "1M;5M;10M" give row 4 "10M". Nothing happens when user options are not
        /// loaded or there are no tiers.
        /// </summary>
        private void LoadLadderCombo()
        {
            IEnumerable<FXIAmountTextBox> lstOrderAmountTextBox = ladderRows.Select(i => { return i.OrderAmountTextBox; });

            if (userOptions == null)
                return;

            List<string> ladderSizes = GetLadderSizes().ToList();
            for (int i = 0; i < ladderSizes.Count; i++)
            {
                if (!string.IsNullOrEmpty(ladderSizes[i]))
                {
                    ladderSizes[i] = FormatterBase.Instance.ReplaceDecimalIndicator(ladderSizes[i]);
                }
            }

            foreach (FXIAmountTextBox orderAmountTextBox in lstOrderAmountTextBox)
            {
                if (ladderSizes.Count > 0 && orderAmountTextBox.Tag != null)
                {
                    int rowIndex = (int)orderAmountTextBox.Tag;
                    orderAmountTextBox.Text = rowIndex > ladderSizes.Count - 1 ? ladderSizes[ladderSizes.Count - 1] : ladderSizes[rowIndex];
                }
            }
        }

        /// <summary>
        /// Looks up the latest market book for the control's view ID and, if one exists, redraws
        /// the price and then the spread.
        /// </summary>
        private void UpdatePriceControlUI(FXPriceControlBase PriceControlBase)
        {
            MarketDataBook MarketDataBookObj = DataSrcHolder.GetInstance().GetMarketDataBookByViewId(PriceControlBase.UID);
            if (MarketDataBookObj != null)
            {
                UpdateUI(MarketDataBookObj, PriceControlBase);
                UpdateSpreadOnUI(MarketDataBookObj, PriceControlBase);
            }
        }

        /// <summary>
        /// Returns the tier size for a row, with rows beyond the list taking the last tier.
        /// </summary>
        private string GetLadderSize(int RowIndex)
        {
            List<string> sizes = GetLadderSizes().ToList();
            string size = RowIndex > sizes.Count - 1 ? sizes[sizes.Count - 1] : sizes[RowIndex];

            return size;
        }

        /// <summary>
        /// Splits the selected pair's tier setting on semicolons; with no options for the pair the
        /// result is empty.
        /// </summary>
        private IEnumerable<string> GetLadderSizes()
        {
            IEnumerable<string> sizes = Enumerable.Empty<string>();

            FXICcyPairOptions ccyPairOptions = userOptions.FXIOptionsObj.GetFXICcyPairOptions(selectedCcyPair);
            if (ccyPairOptions != null)
            {
                sizes = ccyPairOptions.PricePanelOptionsObj.PriceTiersSizes.Split(';');
            }

            return sizes;
        }

        /// <summary>
        /// Shares the scroll viewer height among at least five row slots, never below 43 pixels.
        /// For example, a 300-pixel viewer with three rows gives 300 / 5 = 60 per row and no scroll
        /// bar; with ten rows 30 is raised to 43 and the scroll bar turns on. At or below 215
        /// pixels rows stay at 43.
        /// </summary>
        private void ApplyLayoutChange()
        {
            //Get size required to draw ladder to have fixed set of rows
            double rowHeight = 43.0;
            if (scrollViewer.ActualHeight > LADDER_MIN_HEIGHT)
            {
                int rowsCount = ladderRows.Count <= STANDARD_ROWS_COUNT ? STANDARD_ROWS_COUNT : ladderRows.Count;
                rowHeight = scrollViewer.ActualHeight / rowsCount;

                if (rowHeight < 43.0)
                {
                    rowHeight = 43.0;
                }
            }

            foreach (LadderRowDetails lrd in ladderRows)
            {
                lrd.RowHeight = rowHeight;
            }

            // Rows at the minimum height may not all fit, so scrolling is allowed only then;
            // stretched rows fill the viewer exactly.
            if (rowHeight == 43.0)
            {
                scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            }
            else
            {
                scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }

            UpdateLayout();
        }

        /// <summary>
        /// Trading is disabled on every row while the base amount override button is visible or the
        /// selected pair is in the disabled list; each price control then gets that state, the
        /// current display mode and a theme refresh.
        /// </summary>
        private void ApplyPriceControlsTheme()
        {
            bool disabled = false;

            if (btnAmountOverride.Visibility == Visibility.Visible)
            {
                disabled = true;
            }
            else
            {
                string ccypair = comboCcyPair.Text;
                if (disabledCcyPairs != null && disabledCcyPairs.Contains(ccypair))
                    disabled = true;
            }

            foreach (LadderRowDetails lrd in ladderRows)
            {
                lrd.BidControl.TradingDisabled = disabled;
                lrd.BidControl.PriceDisplayMode = priceDisplayMode;
                lrd.BidControl.ApplyTheme();

                lrd.OfferControl.TradingDisabled = disabled;
                lrd.OfferControl.PriceDisplayMode = priceDisplayMode;
                lrd.OfferControl.ApplyTheme();
            }
        }
    }
}
