/*
 * Shows the orders blotter grid, bound to the shared order repository, and turns row button clicks
 * into requests that other code handles through events. Each click handler reads the order id from
 * the button's CommandParameter and looks the order up in the repository. It returns quietly when
 * the button, id or order is missing or the order's state rules the action out, and raises its
 * event only when there are subscribers. The amend handler opens a popup itself, marks the order
 * as being amended and disables trading on the dealing page until one of its close paths runs.
 * InitializePostLogin fills the grid, hooks export and sets the ViewId that fill and amend
 * requests carry.
 */
namespace PrineLia.UI
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using BrameVan.Common.OrderManagement;
    using BrameVan.Portable.GlobalData;
    using BrameVan.Portable.GridAPI;
    using BrameVan.Portable.Utils;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView;

    /// <summary>
    /// Interaction logic for OrdersView.xaml
	/// </summary>
    public partial class OrdersView : UserControl
    {
        /// <summary>
        /// Built in the constructor with this view and exposed through Helper as its base type; its
        /// own post-login setup runs last in InitializePostLogin.
        /// </summary>
        private OrdersViewHelper helper; 

        /// <summary>
        /// Event that gets triggered when Cancel an order is requested
        /// </summary>
        public event EventHandler<OrderCancelEventArgs> CancelOrderRequested;

        /// <summary>
        /// Event that gets triggered when Fill at Market for an order is requested
        /// </summary>
        public event EventHandler<FillAtMarktEventArgs> OrderFillAtMarketRequested;

        /// <summary>
        /// Event that gets triggered when Suspend / Resume for an order is requested
        /// </summary>
        public event EventHandler<SupendResumeRequestEventArgs> OrderSuspendResumeRequested;

        /// <summary>
        /// Initializes a new instance of the OrdersView class.
        /// </summary>
        public OrdersView()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent, so the controls declared in XAML already exist when
            // the helper receives this view.
            helper = new OrdersViewHelper(this);
        }

        /// <summary>
        /// Initialize the current view post login
        /// </summary>
        public void InitializePostLogin()
        {
            // A fresh id on each call; fill requests and the amend view read it, so later requests
            // use the newest value.
            ViewId = CommonUtils.CreateUniqueViewIdentifier();
            // The grid shows the same collection that every click handler searches, so a visible
            // row's id can be found there.
            this.ordersGridView.ItemsSource = BlottersDataStrore.Instance.OrdersRepository;

			this.ordersGridView.ElementExporting += OnElementExporting;

            helper.InitializePostLogin();
        }

		/// <summary>
		/// On element exporting
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Event</param>
		private void OnElementExporting(object sender, GridViewElementExportingEventArgs e)
		{
			try
			{
				if (e.Element == ExportElement.Cell || e.Element == ExportElement.HeaderCell)
				{
					// For cells and header cells the context is the column; any other context
					// leaves the element exported unchanged.
					GridViewDataColumn column = e.Context as GridViewDataColumn;

					if (column != null)
					{
						if(column.UniqueName == "columnCancel" || column.UniqueName == "columnFillAtMarket" || column.UniqueName == "columnAmend" || column.UniqueName == "columnSuspendResume")
						{
							// Drops both the header and the cells of the four action-button
							// columns, so the exported sheet holds only order data.
							e.Cancel = true;
						}
						else if (column.UniqueName == "columnSubmissionTime" || column.UniqueName == "columnStartTime" || column.UniqueName == "columnExpiry" || column.UniqueName == "columnLastModified")
						{
							// The header cells of these columns are prefixed as well. A value such
							// as "10:15:30" is written as " 10:15:30"; a non-string value gives
							// null here and exports as a single space.
							string timeStr = e.Value as string;

							// Append a blank character before time otherwise Excel is changing the format of time strings
							e.Value = " " + timeStr;
						}
					}
				}
			}
			catch (Exception exception)
			{
				// The exception is logged and not rethrown, so it does not escape into the grid's
				// export.
				MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OrdersView.OnElementExporting:", exception);
			}
		}
		/// <summary>
		/// On OFF button clicked
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Event</param>
		private void OnOFFButtonClicked(object sender, RoutedEventArgs e)
        {
            // The handler is wired to row buttons; any other sender is ignored.
            RadButton button = sender as RadButton;

            if (button == null)
            {
                return;
            }

            string orderId = button.CommandParameter as string;

            if (string.IsNullOrEmpty(orderId))
            {
                return;
            }

            // Linear search of the repository; if two orders share an id, the first one wins.
            BrameVan.Common.GridAPI.Order orderToCancel = BlottersDataStrore.Instance.OrdersRepository.FirstOrDefault(o => o.OrderId == orderId);
           
            if (orderToCancel == null)
            {
                return;
            }

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Orders Blotter, User Clicked OFF Button, OrderId: " + orderToCancel.OrderId);

            // With no subscriber the click is only logged; the cancellation itself belongs to
            // whoever handles this event.
            if (this.CancelOrderRequested != null)
            {
                this.CancelOrderRequested(this, new OrderCancelEventArgs
                {
                   OrderId = orderToCancel.OrderId,
                   IsLoggedInUserOrder = orderToCancel.IsLoggedInUserOrder
                });
            }
        }
	
		/// <summary>
		/// On fill at mkt button clicked
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Event</param>
		private void OnFillAtMktButtonClick(object sender, RoutedEventArgs e)
        {
            RadButton button = sender as RadButton;

            if (button == null)
            {
                return;
            }

            string orderId = button.CommandParameter as string;

            if (string.IsNullOrEmpty(orderId))
            {
                return;
            }

            BrameVan.Common.GridAPI.Order orderToFill = BlottersDataStrore.Instance.OrdersRepository.FirstOrDefault(o => o.OrderId == orderId);

            if (orderToFill == null)
            {
                return;
            }

            // A closed order is rejected unless it is still PendingExecution; an order that is not
            // closed passes in any state.
            if (orderToFill.IsClosed && (orderToFill.OrderState != OrderStates.PendingExecution))
            {
                return;
            }

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Orders Blotter, User Clicked On Fill @ MKT Button, OrderId: " + orderToFill.OrderId);

            if (this.OrderFillAtMarketRequested != null)
            {
                // Default channel string, replaced only when the product code is MM; it goes to
                // the subscriber with the order and view id.
                string tapiTradeChannel = "OCX/DT/OB/FM";
                if (ApplicationInfo.ProductCode == ProductCodes.MM)
                {
                    tapiTradeChannel = "MM/DT/OB/FM";
                }

                FillAtMarktEventArgs fillAtMarketEventArgs = new FillAtMarktEventArgs
                    {
                        OrderObj = orderToFill,
                        ViewId = ViewId,
                        TradeChannel = tapiTradeChannel,
                        IsLoggedInUserOrder = orderToFill.IsLoggedInUserOrder
                    };
               
                this.OrderFillAtMarketRequested(this, fillAtMarketEventArgs);
            }
        }

		/// <summary>
		/// On suspend resume button clicked
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Event</param>
		private void OnSuspendResumeButtonClick(object sender, RoutedEventArgs e)
        {
            RadButton button = sender as RadButton;

            if (button == null)
            {
                return;
            }

            string orderId = button.CommandParameter as string;

            if (string.IsNullOrEmpty(orderId))
            {
                return;
            }

            BrameVan.Common.GridAPI.Order orderToSuspend = BlottersDataStrore.Instance.OrdersRepository.FirstOrDefault(o => o.OrderId == orderId);

            // Closed orders can be neither suspended nor resumed.
            if (orderToSuspend == null || orderToSuspend.IsClosed)
            {
                return;
            }

            if (this.OrderSuspendResumeRequested != null)
            {
                SupendResumeRequestEventArgs args = new SupendResumeRequestEventArgs();
                // The action toggles: a Suspended order is resumed, an order in any other state is
                // suspended.
                args.SuspendResumeAction = orderToSuspend.OrderState == OrderStates.Suspended ? SuspendResumeActions.Resume : SuspendResumeActions.Suspend;
                args.FXIView = FXIViews.OrdersBlotter;
                args.OrderId = orderToSuspend.OrderId;
                args.IsLoggedInUserOrder = orderToSuspend.IsLoggedInUserOrder;
                
                // Logs the button's own label, so the log shows what the user clicked.
                MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, "Orders Blotter: User Clicked " + button.Content.ToString() + ", OrderId: " + orderToSuspend.OrderId);

                this.OrderSuspendResumeRequested(this, args);
            }
        }

		/// <summary>
		/// On amend button click, which opens the Amend order view 
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Event args</param>
		private void OnAmendButtonClick(object sender, RoutedEventArgs e)
        {
            RadButton amendBtn = sender as RadButton;

            if (amendBtn == null)
            {
                return;
            }
            string orderToAmendId = amendBtn.CommandParameter as string;

            if (string.IsNullOrEmpty(orderToAmendId))
            {
                return;
            }

            BrameVan.Common.GridAPI.Order orderToAmend = BlottersDataStrore.Instance.OrdersRepository.FirstOrDefault(o => o.OrderId == orderToAmendId);
            if (orderToAmend == null || orderToAmend.IsClosed)
            {
                return;
            }

            // Set before the window opens and cleared only in amendViewCloseAction below.
            orderToAmend.AmendmentIsInProgress = true;

            // Takes the first dealing page found among the main window's children; without one,
            // trading is simply not toggled.
            DealingPageControl dealingPage = Application.Current.MainWindow.ChildrenOfType<DealingPageControl>().FirstOrDefault();

            if (dealingPage != null)
            {
                dealingPage.DisableTrading();
            }

            string dialogTitle = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_AMEND_TITLE");

            // Fallback title when the display text lookup gives nothing usable.
            if (string.IsNullOrWhiteSpace(dialogTitle))
            {
                dialogTitle = "Order Amendment";
            }

            RadWindow win = new RadWindow { Header = dialogTitle, HideMinimizeButton = true, ResizeMode = ResizeMode.NoResize };
            win.Style = Application.Current.Resources["FXIWindowStyle"] as Style;

            win.Owner = Application.Current.MainWindow;
            win.IsTopmost = true;

            OrderAmendView orderAmendView = new OrderAmendView(orderToAmend, this.ViewId);

            // The cleanup shared by all four close paths. It can run twice for one amendment, for
            // example when an Amend event closes the window and the window's Closed handler then
            // calls it again. The IsOpen check stops a second Close, while resetting the flag and
            // re-enabling trading simply repeat.
            Action amendViewCloseAction = () =>
            {
                orderToAmend.AmendmentIsInProgress = false;

                if (win.IsOpen)
                {
                    win.Close();
                }

                if (dealingPage != null)
                {
                    dealingPage.EnableTrading();
                }
            };

            // Positioned on Loaded because only then are the window's actual sizes known. The
            // window goes left of the button when it fits, otherwise right of it, and above when
            // it fits, otherwise below. Example: a button at screen X 900 and a window 400 wide
            // give Left 500; a button at X 300 gives Left 300 plus the button's width.
            win.Loaded += (obj, args) =>
            {
                Point position = amendBtn.PointToScreen(new Point(0, 0));
                Point windowPosition = new Point(0, 0);

                if (position.X > win.ActualWidth)
                {
                    windowPosition.X = position.X - win.ActualWidth;
                }
                else
                {
                    windowPosition.X = position.X + amendBtn.ActualWidth;
                }

                if (position.Y > win.ActualHeight)
                {
                    windowPosition.Y = position.Y - win.ActualHeight;
                }
                else
                {
                    windowPosition.Y = position.Y + amendBtn.ActualHeight;
                }

                win.Left = windowPosition.X;
                win.Top = windowPosition.Y;
            };

            win.Closed += (obj, args) =>
            {
                amendViewCloseAction();
            };

            orderAmendView.Cancel += (obj, args) =>
            {
                amendViewCloseAction();
            };

            orderAmendView.Amend += (obj, args) =>
            {
                amendViewCloseAction();
            };

            orderAmendView.Close += (obj, args) =>
            {
                amendViewCloseAction();
            };
            
            // Manual startup location lets the Left and Top set in the Loaded handler take effect.
            win.WindowStartupLocation = WindowStartupLocation.Manual;
            win.Content = orderAmendView;
            win.Owner = Application.Current.MainWindow; 

            // Show is non-modal, so the method returns at once; the event handlers wired above do
            // the cleanup later.
            win.Show();
        }

        /// <summary>
        /// Applying theme to orders blotter
        /// </summary>
        internal void ApplyTheme()
        {
            // Resources are read with "as", so a missing key or a resource of another type sets
            // the property to null.
            this.gridOrdersBlotter.Background = Application.Current.Resources["FXIBlotterGridBackColor"] as SolidColorBrush;
            this.ordersGridView.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;

        }
        
        #region Monitoring child view member implementation

        /// <summary>
        /// Gets the helper instance
        /// </summary>
        public MonitoringChildViewHelperBase Helper
        {
            get
            {
                return this.helper;
            }
        }

        /// <summary>
        /// Gets or sets the view id 
        /// </summary>
        public string ViewId { get; set; }

        #endregion
    }
}
