/*
 * Shows a set of order-type buttons and two dropdown split buttons, one for stop orders and one
 * for algo orders, keeps one selected OrderTypes value, and raises OrderTypeSelectionChanged when
 * it changes. The constructor tags each plain button with its order type, selects LIMIT, paints
 * the buttons and then wires up the click handlers. UpdateOrderTypes then hides buttons, fills the
 * two dropdowns and moves the loop button, based on the allowed collection, the user permissions
 * and the RiskNet reference-data flags. Every route that changes the selection (button click,
 * dropdown click, UpdateOrderTypes) goes through ProcessOrderTypeSelectionChange, which repaints
 * the buttons first and then notifies subscribers. Theme brushes are cached in fields and read
 * again by ApplyTheme.
 */
namespace PrineLia.UI
{
    using BrameVan.Common.RefData;
    using BrameVan.Portable.GlobalData;
    using BrameVan.Portable.GridAPI;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Telerik.Windows.Controls;

    public partial class OrderTypesControl : UserControl
    {
        /// <summary>
        /// The second argument carries the newly selected order type, which is also readable
        /// afterwards through OrderTypeSelected.
        /// </summary>
        public delegate void OrderTypeSelectionChangeEventHandler(object sender, OrderTypes OrderTypeSelected);

        /// <summary>
        /// These display names are built once per instance. The dropdown click handlers turn the
        /// split button's current Content text back into an order type by comparing it with these
        /// same strings, so the dropdown items must be built from these fields.
        /// </summary>
        private readonly string TWAP_DISP_NAME = OrderTypesDisplayNameMap.GetDisplayName(OrderTypes.ALGO_TIME_WEIGHTED);
        private readonly string LIT_SWITCH_DISP_NAME = OrderTypesDisplayNameMap.GetDisplayName(OrderTypes.ALGO_HIT_LIT_POOLS);
        private readonly string DARK_SWITCH_DISP_NAME = OrderTypesDisplayNameMap.GetDisplayName(OrderTypes.ALGO_HIT_DARK_POOLS);
        private readonly string STP_DISP_NAME = OrderTypesDisplayNameMap.GetDisplayName(OrderTypes.STOP);
        private readonly string STP_LMT_DISP_NAME = OrderTypesDisplayNameMap.GetDisplayName(OrderTypes.STOP_LIMIT);
        private readonly string LOOP_DISP_NAME = OrderTypesDisplayNameMap.GetDisplayName(OrderTypes.LOOP);
        
        /// <summary>
        /// Backing delegate for the custom event accessors below. It is null until something
        /// subscribes, which is why ProcessOrderTypeSelectionChange checks it before invoking.
        /// </summary>
        private OrderTypeSelectionChangeEventHandler orderTypeSelectionChangedEventHandler = null;

        /// <summary>
        /// Starts as LIMIT in Initialize. After that it changes only through the click handlers and
        /// UpdateOrderTypes.
        /// </summary>
        private OrderTypes selectedOrderType;

        /// <summary>
        /// Unselected and selected brushes used by UpdateButtonStates and ResetButtonColors. The as
        /// casts leave a field null if a resource is missing or is not a SolidColorBrush.
        /// </summary>
        private Brush btnBackColor;
        private Brush btnForeColor;
        private Brush selectedBtnBackColor;
        private Brush selectedBtnForeColor;

        public OrderTypesControl()
        {
            InitializeComponent();
            // Initialize uses the named XAML elements, so it has to run after InitializeComponent
            // has created them.
            Initialize();
        }

        private void Initialize()
        {
            // cache the color brush
            btnBackColor = (Application.Current.Resources["oepOrderTypeButtonBackground"] as SolidColorBrush);
            btnForeColor = (Application.Current.Resources["oepOrderTypeButtonForeground"] as SolidColorBrush);
            selectedBtnBackColor = (Application.Current.Resources["oepOrderTypeSelectedButtonBackground"] as SolidColorBrush);
            selectedBtnForeColor = (Application.Current.Resources["oepOrderTypeSelectedButtonForeground"] as SolidColorBrush);

            // The tags let OnOrderTypeButtonClicked read the order type straight from the sender.
            // The stop and algo split buttons get no tag because their own handlers pick the type
            // from the selected dropdown text.
            buttonLimitOrderType.Tag = OrderTypes.LIMIT;
            buttonMarketOrderType.Tag = OrderTypes.MARKET;
            buttonPegOrderType.Tag = OrderTypes.PEGGED;
            buttonNonFixingRiskNetOrderType.Tag = OrderTypes.ALGO_NON_FIXING_RISKNET;
            buttonFixingRiskNetOrderType.Tag = OrderTypes.ALGO_FIXING_RISKNET;
            buttonTPSLOrderType.Tag = OrderTypes.TrueProfitStopLoss;
            buttonLoopOrderType.Tag = OrderTypes.LOOP;

            selectedOrderType = OrderTypes.LIMIT;

            // This paints the initial LIMIT highlight. No subscriber can be attached yet during
            // construction, so no event reaches anyone here.
            ProcessOrderTypeSelectionChange();

            SubscribeToControlEvents();
        }

        private void SubscribeToControlEvents()
        {
            buttonLimitOrderType.Click += OnOrderTypeButtonClicked;
            buttonMarketOrderType.Click += OnOrderTypeButtonClicked;
            stopOrdersMenuButton.Click += OnStopOrderTypeButtonClicked;
            buttonPegOrderType.Click += OnOrderTypeButtonClicked;
            buttonNonFixingRiskNetOrderType.Click += OnOrderTypeButtonClicked;
            buttonFixingRiskNetOrderType.Click += OnOrderTypeButtonClicked;
            buttonTPSLOrderType.Click += OnOrderTypeButtonClicked;
            buttonLoopOrderType.Click += OnOrderTypeButtonClicked;
            algoOrdersMenuButton.Click += OnAlgoOrderTypeButtonClicked;
        }

        public void InitializePostLogin()
        {
        }

        /// <summary>
        /// Does nothing if the collection is null or empty. Otherwise it only ever collapses
        /// elements, zeroes row heights and moves the loop button, so a later call with a larger
        /// collection does not bring back anything hidden by an earlier call.
        /// </summary>
        public void UpdateOrderTypes(List<OrderTypes> OrderTypeCollection, OrderTypes DefaultOrderType)
        {
            if (OrderTypeCollection ==  null || OrderTypeCollection.Count == 0)
                return;

            FXIRefData fxiRefObj = BrameVan.Portable.GlobalData.AppData.FXIRefDataObj as FXIRefData;

            // set the default order type
            selectedOrderType = DefaultOrderType;
            // Falls back to the first allowed type. For example, with the collection [MARKET,
            // STOP] and the default LIMIT, the selection becomes MARKET.
            if (!(OrderTypeCollection.Contains(DefaultOrderType)))
            {
                selectedOrderType = OrderTypeCollection[0];
            }

            // fire the order type selection changed event
            ProcessOrderTypeSelectionChange();
            
            // if no advanced order types are present hide the second row
            if (!(OrderTypeCollection.Contains(OrderTypes.ALGO_NON_FIXING_RISKNET) || 
                OrderTypeCollection.Contains(OrderTypes.ALGO_FIXING_RISKNET) || 
                OrderTypeCollection.Contains(OrderTypes.ALGO_TIME_WEIGHTED) ||
                OrderTypeCollection.Contains(OrderTypes.PEGGED) ||
                OrderTypeCollection.Contains(OrderTypes.ALGO_HIT_LIT_POOLS) ||
                OrderTypeCollection.Contains(OrderTypes.ALGO_HIT_DARK_POOLS)))
            {
                rowAdvancedOrderTypes.Height = new GridLength(0);
            }

            if (!(OrderTypeCollection.Contains(OrderTypes.LIMIT)))
            {
                buttonLimitOrderType.Visibility = System.Windows.Visibility.Collapsed;
            }

            if (!(OrderTypeCollection.Contains(OrderTypes.MARKET)))
            {
                buttonMarketOrderType.Visibility = System.Windows.Visibility.Collapsed;
            }

            // The stop split button is collapsed when neither stop type is allowed. Otherwise its
            // dropdown lists only the allowed ones, in STOP then STOP_LIMIT order, and the first
            // one is shown; for example, with only STOP_LIMIT allowed, STOP_LIMIT is the single
            // item and the default.
            if ((!(OrderTypeCollection.Contains(OrderTypes.STOP)) &&
                !(OrderTypeCollection.Contains(OrderTypes.STOP_LIMIT))))
            {
                stopOrdersMenuButton.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                var items = new List<string>();

                if (OrderTypeCollection.Contains(OrderTypes.STOP))
                {
                    items.Add(STP_DISP_NAME);
                }

                if (OrderTypeCollection.Contains(OrderTypes.STOP_LIMIT))
                {
                    items.Add(STP_LMT_DISP_NAME);
                }

                stopOrdersMenuButton.SetDropdownContent(items, items.FirstOrDefault());               
            }

            if (!(OrderTypeCollection.Contains(OrderTypes.PEGGED)))
            {
                buttonPegOrderType.Visibility = System.Windows.Visibility.Collapsed;
            }        

            // TWAP needs only to be in the collection. Lit pools also need ClobEnabled and dark
            // pools also need RiskNetEnabled from the reference data. The dropdown is filled even
            // when the list is empty, in which case the default passed is null.
            var algoItems = new List<string>();
            if (OrderTypeCollection.Contains(OrderTypes.ALGO_TIME_WEIGHTED))
            {
                algoItems.Add(TWAP_DISP_NAME);
            }

            if (OrderTypeCollection.Contains(OrderTypes.ALGO_HIT_LIT_POOLS) && fxiRefObj.RiskNetRefData.ClobEnabled)
            {
                algoItems.Add(LIT_SWITCH_DISP_NAME);
            }

            if (OrderTypeCollection.Contains(OrderTypes.ALGO_HIT_DARK_POOLS) && fxiRefObj.RiskNetRefData.RiskNetEnabled)
            {
                algoItems.Add(DARK_SWITCH_DISP_NAME);
            }
           
            algoOrdersMenuButton.SetDropdownContent(algoItems, algoItems.FirstOrDefault());

            // With no algo entries left, the whole algo panel is collapsed, not just the split
            // button.
            if (algoItems.Count == 0)
            {
                algoOrdersPanel.Visibility = System.Windows.Visibility.Collapsed;
            }

            // The two RiskNet buttons are shown based on user permissions, not on the collection.
            // Their reference-data flags only enable or disable them, so a button can stay visible
            // but disabled.
            if (!BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowNonFixingRiskNetOrders)
            {
                buttonNonFixingRiskNetOrderType.Visibility = System.Windows.Visibility.Collapsed;
            }

            buttonNonFixingRiskNetOrderType.IsEnabled = fxiRefObj.RiskNetRefData.RiskNetEnabled;

            if (!BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowOCXFixingOrders)
            {
                buttonFixingRiskNetOrderType.Visibility = System.Windows.Visibility.Collapsed;
            }

            buttonFixingRiskNetOrderType.IsEnabled = fxiRefObj.RiskNetRefData.FixingEnabled;

            if (!BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowTPSLOrders)
            {
                buttonTPSLOrderType.Visibility = System.Windows.Visibility.Collapsed;
            }

            // This permission check comes after the collection check above, so either one on its
            // own can collapse the stop button.
            if (!BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowStopOrders)
            {
                stopOrdersMenuButton.Visibility = System.Windows.Visibility.Collapsed;
            }

            // Without the permission, the loop button and its own row are both removed. With it,
            // the button is placed by layout: into the main panel if fewer than four of its
            // children are visible, else into the advanced panel if none of that panel's children
            // are visible, else into grid row 1 when the algo panel is collapsed, and otherwise it
            // stays in its own row.
            if (!(BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ShowLoopOrders))
            {
                buttonLoopOrderType.Visibility = System.Windows.Visibility.Collapsed;
                rowLoopOrderType.Height = new GridLength(0);
            }
            else
            {
                if (orderTypeSelectionPanel.Children.OfType <FrameworkElement>().Where(i => i.Visibility == System.Windows.Visibility.Visible).Count() < 4)
                {
                    rowLoopOrderType.Height = new GridLength(0);
                    // The button has to leave the grid before it is added to the panel, because a
                    // WPF element can have only one logical parent and adding it while still
                    // parented throws.
                    grid.Children.Remove(buttonLoopOrderType);
                    orderTypeSelectionPanel.Children.Add(buttonLoopOrderType);
                }
                else
                {
                    if (advancedOrderTypeSelectionPanel.Children.OfType<FrameworkElement>().Where(i => i.Visibility == System.Windows.Visibility.Visible).Count() == 0)
                    {
                        rowLoopOrderType.Height = new GridLength(0);
                        grid.Children.Remove(buttonLoopOrderType);
                        advancedOrderTypeSelectionPanel.Children.Add(buttonLoopOrderType);
                    }
                    else
                    {
                        if (algoOrdersPanel.Visibility == Visibility.Collapsed)
                        {
                            rowLoopOrderType.Height = new GridLength(0);
                            // In this case the button stays a child of grid but moves to row 1
                            // with right alignment, so its own row can be zeroed.
                            Grid.SetRow(buttonLoopOrderType, 1);
                            buttonLoopOrderType.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Styles and brushes are read again from the current resources. UpdateButtonStates runs
        /// last so that the current selection is repainted with the new brushes instead of the old
        /// cached ones.
        /// </summary>
        public void ApplyTheme()
        {
            buttonLimitOrderType.Style = Application.Current.Resources["FXIOrderTypesButtonStyle"] as Style;
            buttonMarketOrderType.Style = Application.Current.Resources["FXIOrderTypesButtonStyle"] as Style;
            stopOrdersMenuButton.ApplyTheme();
            buttonPegOrderType.Style = Application.Current.Resources["FXIOrderTypesButtonStyle"] as Style;
            buttonNonFixingRiskNetOrderType.Style = Application.Current.Resources["FXIOrderTypesButtonStyle"] as Style;            
            buttonFixingRiskNetOrderType.Style = Application.Current.Resources["FXIOrderTypesButtonStyle"] as Style;
            buttonTPSLOrderType.Style = Application.Current.Resources["FXIOrderTypesButtonStyle"] as Style;
            buttonLoopOrderType.Style = Application.Current.Resources["FXIOrderTypesButtonStyle"] as Style;
            algoOrdersMenuButton.ApplyTheme();

            textBlockAlgos.Foreground = (Application.Current.Resources["oepTextForeColor"] as SolidColorBrush);

            btnBackColor = (Application.Current.Resources["oepOrderTypeButtonBackground"] as SolidColorBrush);
            btnForeColor = (Application.Current.Resources["oepOrderTypeButtonForeground"] as SolidColorBrush);

            selectedBtnBackColor = (Application.Current.Resources["oepOrderTypeSelectedButtonBackground"] as SolidColorBrush);
            selectedBtnForeColor = (Application.Current.Resources["oepOrderTypeSelectedButtonForeground"] as SolidColorBrush);
            UpdateButtonStates();
        }

        public OrderTypes OrderTypeSelected
        {
            get
            {
                return selectedOrderType;
            }
        }

        #region UI Event handlers

        /// <summary>
        /// A click on an untagged button, or on the button that is already selected, is ignored and
        /// raises no event.
        /// </summary>
        private void OnOrderTypeButtonClicked(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;

            if (btn.Tag == null)
                return;

            OrderTypes NewOrderType = (OrderTypes)btn.Tag;

            if (NewOrderType == this.selectedOrderType)
                return;

            this.selectedOrderType = NewOrderType;

            ProcessOrderTypeSelectionChange();
        }

        /// <summary>
        /// Unlike the plain buttons, this always raises the event, even when the same algo is
        /// picked again. If the content matches none of the three names, the selection stays as it
        /// was but the event still fires.
        /// </summary>
        private void OnAlgoOrderTypeButtonClicked(object sender, RoutedEventArgs e)
        {
            if (algoOrdersMenuButton.Content.ToString() == TWAP_DISP_NAME)
            {
                selectedOrderType = OrderTypes.ALGO_TIME_WEIGHTED;
            }
            else if (algoOrdersMenuButton.Content.ToString() == LIT_SWITCH_DISP_NAME)
            {
                selectedOrderType = OrderTypes.ALGO_HIT_LIT_POOLS;
            }
            else if (algoOrdersMenuButton.Content.ToString() == DARK_SWITCH_DISP_NAME)
            {
                selectedOrderType = OrderTypes.ALGO_HIT_DARK_POOLS;
            }

            ProcessOrderTypeSelectionChange();
        }

        /// <summary>
        /// Works the same way as the algo handler, for the two stop types.
        /// </summary>
        private void OnStopOrderTypeButtonClicked(object sender, RoutedEventArgs e)
        {
            if (stopOrdersMenuButton.Content.ToString() == STP_DISP_NAME)
            {
                selectedOrderType = OrderTypes.STOP;
            }
            else if (stopOrdersMenuButton.Content.ToString() == STP_LMT_DISP_NAME)
            {
                selectedOrderType = OrderTypes.STOP_LIMIT;
            }
            ProcessOrderTypeSelectionChange();
        }
        #endregion

        #region Event Sinks
        /// <summary>
        /// The repaint comes before the notification, so the buttons already show the new selection
        /// when subscribers run.
        /// </summary>
        private void ProcessOrderTypeSelectionChange()
        {
            UpdateButtonStates();

            if (orderTypeSelectionChangedEventHandler != null)
            {
                orderTypeSelectionChangedEventHandler(this, selectedOrderType);
            }
        }

        /// <summary>
        /// Custom accessors add and remove handlers on the private delegate field that
        /// ProcessOrderTypeSelectionChange invokes.
        /// </summary>
        public event OrderTypeSelectionChangeEventHandler OrderTypeSelectionChanged
        {
            add
            {
                orderTypeSelectionChangedEventHandler += value;
            }

            remove
            {
                orderTypeSelectionChangedEventHandler -= value;
            }
        }

        #endregion

        #region UI Update

        /// <summary>
        /// First every button is reset to the unselected brushes, then only the selected one is
        /// highlighted. The split buttons are highlighted with Highlight rather than with brushes.
        /// </summary>
        private void UpdateButtonStates()
        {
            ResetButtonColors(orderTypeSelectionPanel);
            ResetButtonColors(advancedOrderTypeSelectionPanel);
            algoOrdersMenuButton.ClearHighlight();

            // ResetButtonColors only walks the two stack panels, so the loop button needs its own
            // reset while it still sits in grid.
            if (buttonLoopOrderType.Parent is Grid)
            {
                buttonLoopOrderType.Foreground = this.btnForeColor;
                buttonLoopOrderType.Background = this.btnBackColor;
            }
            
            RadButton selectedTypeButton = null;
            switch (selectedOrderType)
            {
                case OrderTypes.LIMIT:
                    selectedTypeButton = this.buttonLimitOrderType;
                    break;
                case OrderTypes.MARKET:
                    selectedTypeButton = this.buttonMarketOrderType;
                    break;
                case OrderTypes.STOP:
                case OrderTypes.STOP_LIMIT:
                    selectedTypeButton = null;
                    stopOrdersMenuButton.Highlight();
                    break;
                case OrderTypes.PEGGED:
                    selectedTypeButton = this.buttonPegOrderType;
                    break;
                case OrderTypes.ALGO_NON_FIXING_RISKNET:
                    selectedTypeButton = this.buttonNonFixingRiskNetOrderType;
                    break;
                case OrderTypes.ALGO_FIXING_RISKNET:
                    selectedTypeButton = this.buttonFixingRiskNetOrderType;
                    break;
                case OrderTypes.TrueProfitStopLoss:
                    selectedTypeButton = this.buttonTPSLOrderType;
                    break;
                case OrderTypes.LOOP:
                    selectedTypeButton = this.buttonLoopOrderType;
                    break;
                case OrderTypes.ALGO_TIME_WEIGHTED:
                case OrderTypes.ALGO_HIT_LIT_POOLS:
                case OrderTypes.ALGO_HIT_DARK_POOLS:
                    selectedTypeButton = null;
                    algoOrdersMenuButton.Highlight();
                    break;
                default:
                    selectedTypeButton = null;
                    break;
            }

            if (selectedTypeButton != null)
            {
                selectedTypeButton.Foreground = selectedBtnForeColor;
                selectedTypeButton.Background = selectedBtnBackColor;
                // When a plain button is selected, the algo split button goes back to its default
                // content.
                algoOrdersMenuButton.SetDefaultContent();
            }
        }

        /// <summary>
        /// The check compares exact runtime types, so a class derived from RadButton is not reset.
        /// Finding any FXISplitButton in the panel clears the highlight on both split buttons,
        /// whichever one it is.
        /// </summary>
        private void ResetButtonColors(StackPanel ButtonContainer)
        {
            foreach (var el in ButtonContainer.Children)
            {
                Type buttonType = el.GetType();

                if (buttonType == typeof(RadButton))
                {
                    (el as RadButton).Foreground = this.btnForeColor;
                    (el as RadButton).Background = this.btnBackColor;
                }
                else if (buttonType == typeof(FXISplitButton))
                {
                    algoOrdersMenuButton.ClearHighlight();
                    stopOrdersMenuButton.ClearHighlight();
                }
            }
        }
        #endregion
    }
}
