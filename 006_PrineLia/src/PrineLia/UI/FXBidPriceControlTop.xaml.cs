/*
 * Shows the bid side of an FX price as a tile, with the price split into big figure, pips and
 * fractional pips, plus size, total size, provider, value date and an optional additional price
 * strip. The overridden properties write straight into the named text blocks. Setting UserOrder to
 * a new value calls UpdateTheme, which swaps between market and order brushes and visibility.
 * UpdateTheme then calls UpdateBackground, which rebuilds the normal and highlight brushes through
 * InitializeGraphicsObjects and picks one by hover state. A left click on ControlBorder below the
 * header row raises an order request, on a single or a double click depending on the
 * SingleClickDealing option.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using BrameVan.Portable.GlobalData;

using Telerik.Windows.Controls;
using BrameVan.Common.Utils;
using PrineLia.GlobalData;

namespace PrineLia.UI
{
	public partial class FXBidPriceControlTop : FXPriceControlBase
	{
		/// <summary>
		/// When true, the tile uses order colours and hides total size. Hover highlighting is also
		/// skipped because UpdateBackground returns early.
		/// </summary>
		private bool userOrder = false;
		private bool displayedOrder = false;
		/// <summary>
		/// These flags keep the user's hide choices so that a theme refresh or a change of mode
		/// does not show again what was hidden.
		/// </summary>
		private bool displayTotalSize = true, displayProvider = true;
		/// <summary>
		/// Set by the enter and leave handlers; UpdateBackground uses it to choose between the
		/// highlight brush and the normal brush.
		/// </summary>
		private bool mouseIsOver = false;

		public FXBidPriceControlTop(string UniqueId, bool BidControl, int IndexAtBook) : base(UniqueId, BidControl, IndexAtBook)
		{
			InitializeComponent();

			this.GotFocus += new RoutedEventHandler(OnGotFocus);
			this.LostFocus += new RoutedEventHandler(OnLostFocus);
		}					
				
		/// <summary>
		/// Clicks in the header strip are ignored. With a header 20 high, a click at Y=12 returns
		/// true and is dropped, while Y=25 returns false and goes on to dealing.
		/// </summary>
		protected override bool FilterClick(Point Pt)
		{
			if (Pt.Y < headerRow.ActualHeight)
				return (true);

			return (false);
		}

        /// <summary>
        /// Each handler is removed before it is added so that repeated calls leave one
        /// subscription, not a growing chain; removing a handler that was never attached does
        /// nothing.
        /// </summary>
        protected override void ConnectToEvents()
        {
            try
            {
                tobPriceContainer.MouseLeftButtonDown -= new MouseButtonEventHandler(OnTOBMouseLeftButtonDown);
                ControlBorder.MouseLeftButtonDown -= new MouseButtonEventHandler(OnMouseLeftButtonDown);
            }
            finally
            {
                tobPriceContainer.MouseLeftButtonDown += new MouseButtonEventHandler(OnTOBMouseLeftButtonDown);
                ControlBorder.MouseLeftButtonDown += new MouseButtonEventHandler(OnMouseLeftButtonDown);
            }
        }

		#region Control Properties
		override public string BuySellText
		{
			get
			{
				return (sellTextBlock.Text);
			}
			set
			{
				sellTextBlock.Text = value;
			}
		}

		override public string BigFigure
		{
			get
			{
				return (bigFigureTextBlock.Text);
			}
			set
			{
				bigFigureTextBlock.Text = value;
			}
		}

		override public string Pips
		{
			get
			{
				return (pipsTextBlock.Text);
			}
			set
			{
				pipsTextBlock.Text = value;
			}
		}

		override public string FractionalPips
		{
			get
			{
				return (fractionalPipsTextBlock.Text);
			}
			set
			{
				fractionalPipsTextBlock.Text = value;
			}
		}

		override public string Provider
		{
			get
			{
				return (providerTextBlock.Text);
			}
			set
			{
				providerTextBlock.Text = value;
			}
		}

		override public string Size
		{
			get
			{
				return (sizeTextBlock.Text);
			}
			set
			{
				sizeTextBlock.Text = value;
			}
		}

		override public string TotalSize
		{
			get
			{
				return (totalSizeTextBlock.Text);
			}
			set
			{
				totalSizeTextBlock.Text = value;
			}
		}

		override public string ValueDate
		{
			get
			{
				return (valueDateTextBlock.Text);
			}
			set
			{
				valueDateTextBlock.Text = value;
			}
		}

		/// <summary>
		/// Only a setter exists. Same hides both arrows, and Up or Down shows just its own arrow.
		/// </summary>
		public override PriceMovementIndicators PriceMovementIndicator
		{
			set
			{
				switch (value)
				{
					case PriceMovementIndicators.Same:
					priceUpIndicator.Visibility = Visibility.Collapsed;
					priceDownIndicator.Visibility = Visibility.Collapsed;
					break;

					case PriceMovementIndicators.Up:
					priceUpIndicator.Visibility = Visibility.Visible;
					priceDownIndicator.Visibility = Visibility.Collapsed;
					break;

					case PriceMovementIndicators.Down:
					priceUpIndicator.Visibility = Visibility.Collapsed;
					priceDownIndicator.Visibility = Visibility.Visible;
					break;
				}
			}
		}

		override public string AdditionalPips
		{
			get
			{
				return (tobPipsTextBlock.Text);
			}
			set
			{
				tobPipsTextBlock.Text = value;
			}
		}

		override public string AdditionalFractionalPips
		{
			get
			{
				return (tobFractionalPipsTextBlock.Text);
			}
			set
			{
				tobFractionalPipsTextBlock.Text = value;
			}
		}

		override public double ControlHeight
		{
			get
			{
				return (ControlBorder.ActualHeight);
			}
		}

		public override bool UserOrder
		{
			get
			{
				return (userOrder);
			}

			set
			{
				// The theme is rebuilt only on a real change, so setting the same value again
				// costs nothing.
				if (value != userOrder)
				{
					userOrder = value;
					UpdateTheme();
				}
			}
		}
		#endregion

		#region Event Handling
		/// <summary>
		/// Shows or collapses the additional price strip. When total size is hidden, the size text
		/// also moves: into column 1, centred, while the strip shows, and into column 2, right
		/// aligned with a 4 px right margin, while it is collapsed. A false DisplaySpread centres
		/// the strip's price; true leaves its alignment as it is.
		/// </summary>
		public override void EnableAdditionalPriceDisplay(bool Enable, bool DisplaySpread)
		{
			if (Enable)
			{
				tobPriceContainer.Visibility = Visibility.Visible;
				borderTOBPrice.Visibility = Visibility.Visible;

				if (!DisplaySpread)
				{
					tobPriceViewBox.HorizontalAlignment = HorizontalAlignment.Center;
					tobPriceTextBlock.TextAlignment = TextAlignment.Center;
				}

				if (!displayTotalSize)
				{
					Grid.SetColumn(sizeTextViewBox, 1);
					sizeTextViewBox.HorizontalAlignment = HorizontalAlignment.Center;
					sizeTextBlock.TextAlignment = TextAlignment.Center;
					sizeTextBlock.Margin = new Thickness(0, 0, 0, 0);
				}								
			}
			else
			{
				tobPriceContainer.Visibility = Visibility.Collapsed;
				borderTOBPrice.Visibility = Visibility.Collapsed;

				if (!displayTotalSize)
				{
					Grid.SetColumn(sizeTextViewBox, 2);
					sizeTextViewBox.HorizontalAlignment = HorizontalAlignment.Right;
					sizeTextBlock.TextAlignment = TextAlignment.Right;
					sizeTextBlock.Margin = new Thickness(0, 0, 4, 0);
				}
			}
		}

		/// <summary>
		/// Sets the brushes that are the same in both modes (the strip and the sell label), then
		/// lets UpdateTheme apply the brushes that depend on the mode.
		/// </summary>
		public override void ApplyTheme()
		{
			borderTOBPrice.Background = Application.Current.Resources["pgTOBPriceBackground"] as Brush;
			tobPriceContainer.Background = Application.Current.Resources["pgTOBPriceBackground"] as Brush;

			tobPipsTextBlock.Foreground = Application.Current.Resources["pgTOBBidPipsForeground"] as Brush;
			tobFractionalPipsTextBlock.Foreground = Application.Current.Resources["pgTOBFractionalPipsForeground"] as Brush;

            sellTextBlock.Foreground = Application.Current.Resources["pcSellTextForeground"] as Brush;

			UpdateTheme();
		}

		/// <summary>
		/// Fills normalBackgroundColor and highlightBackgroundColor. An order gets one order brush
		/// for both. Disabled trading gets the same read-only brush for both, so hovering changes
		/// nothing. Otherwise the normal brush depends on ESP or RFS mode; any other mode leaves
		/// the earlier normal brush in place.
		/// </summary>
		protected override void InitializeGraphicsObjects()
		{
			if (!userOrder)
			{
				if (TradingDisabled)
				{
					normalBackgroundColor = highlightBackgroundColor = Application.Current.Resources["ropcBackground"] as SolidColorBrush;
					return;
				}

				switch (PriceDisplayMode)
				{
					case PriceDisplayModes.ESP:
					normalBackgroundColor = Application.Current.Resources["pcBidBackground"] as SolidColorBrush;
					break;

					case PriceDisplayModes.RFS:
					normalBackgroundColor = Application.Current.Resources["pcFABidBackground"] as SolidColorBrush;
					break;
				}
				
				highlightBackgroundColor = Application.Current.Resources["pcBidHighlightColor"] as SolidColorBrush;
				return;
			}

			normalBackgroundColor = highlightBackgroundColor = Application.Current.Resources["pcOrderBackground"] as SolidColorBrush;					
		}					
		#endregion

		#region Event Handling
		public override void UpdateAspectRatio(bool IncreaseHeight)
		{
		}
					
		public override void DisplayBuySellLabels(bool Display)
		{						
			sellTextBlock.Visibility = Display ? Visibility.Visible : Visibility.Collapsed;
		}
					
		public override void HideSize(bool Hide)
		{
			if (Hide)
				sizeTextBlock.Visibility = Visibility.Collapsed;
			else
				sizeTextBlock.Visibility = Visibility.Visible;			
		}

		public override void HideTotalSize(bool Hide)
		{
			// The flag is kept so that ShowTotalSize and EnableAdditionalPriceDisplay honour this
			// choice later.
			displayTotalSize = !Hide;

			if (Hide)
				totalSizeTextBlock.Visibility = Visibility.Collapsed;
			else
				totalSizeTextBlock.Visibility = Visibility.Visible;
		}

		public override void HideProviderName(bool Hide)
		{
			displayProvider = !Hide;
			UpdateProviderVisibility();
		}

		#region Event Handling
		void OnMouseEnter(object sender, MouseEventArgs e)
		{
			mouseIsOver = true;
			UpdateBackground();
		}

		void OnMouseLeave(object sender, MouseEventArgs e)
		{
			mouseIsOver = false;
			UpdateBackground();
		}

		void OnGotFocus(object sender, System.Windows.RoutedEventArgs e)
		{
			ControlBorder.BorderThickness = this.focussedBorderThickness;
		}

		void OnLostFocus(object sender, System.Windows.RoutedEventArgs e)
		{
			ControlBorder.BorderThickness = this.normalBorderThickness;
		}

		void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// The position is taken relative to the sender, so the header test uses the border's
			// own coordinates.
			Point Pt = e.GetPosition(sender as UIElement);
			if (FilterClick(Pt))
				return;

			// With SingleClickDealing on, the first press (ClickCount 1) deals and the second
			// press of a double click is ignored. With it off, only ClickCount 2 deals.
			if (e.ClickCount == 2)
			{
				if (!UserOptions.FXIOptionsObj.SingleClickDealing)
					NotifyOrderRequest();
			}
			else if (e.ClickCount == 1 && UserOptions.FXIOptionsObj.SingleClickDealing)
				NotifyOrderRequest();
		}
		#endregion

		/// <summary>
		/// This overload hides the total size without touching displayTotalSize, so the user's
		/// choice survives a return from order mode.
		/// </summary>
		private void HideTotalSize()
		{
			totalSizeTextBlock.Visibility = Visibility.Collapsed;
		}

		private void ShowTotalSize()
		{
			// It shows the total size again only if the user has not hidden it.
			if (displayTotalSize)
				totalSizeTextBlock.Visibility = Visibility.Visible;
		}

		private void UpdateProviderVisibility()
		{
			// In order mode with the provider enabled, visibility is left exactly as it was.
			if (displayProvider)
			{
				if (!userOrder)
					providerTextBlock.Visibility = Visibility.Visible;
			}
			else
				providerTextBlock.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Applies the brushes for market or order mode, then total size and provider visibility,
		/// then the background. Order mode does not reassign the value date and total size
		/// foregrounds.
		/// </summary>
		private void UpdateTheme()
		{
			try
			{
				if (!userOrder)
				{
					ControlBorder.BorderBrush = Application.Current.Resources["pcBidFocussedBorder"] as SolidColorBrush;
					// In market mode UpdateBackground replaces this brush at the end. In order
					// mode it returns early, so the order brush set below stays.
					ControlBorder.Background = Application.Current.Resources["pcBidBackground"] as SolidColorBrush;
					providerRowBackground.Background = Application.Current.Resources["pcBidProviderRowBackground"] as SolidColorBrush;

					sizeTextBlock.Foreground = Application.Current.Resources["pcBidSizeForeground"] as SolidColorBrush;
					providerTextBlock.Foreground = Application.Current.Resources["pcBidProviderForeground"] as SolidColorBrush;
					totalSizeTextBlock.Foreground = Application.Current.Resources["pcBidTotalSizeForeground"] as SolidColorBrush;
					valueDateTextBlock.Foreground = Application.Current.Resources["pcBidValueDateForeground"] as SolidColorBrush;
					bigFigureTextBlock.Foreground = Application.Current.Resources["pcBidBigFigureForeground"] as SolidColorBrush;
					pipsTextBlock.Foreground = Application.Current.Resources["pcBidPipsForeground"] as SolidColorBrush;
					fractionalPipsTextBlock.Foreground = Application.Current.Resources["pcBidFractionalPipsForeground"] as SolidColorBrush;

					ShowTotalSize();
					UpdateProviderVisibility();
				}
				else
				{
					ControlBorder.BorderBrush = Application.Current.Resources["pcOrderBackground"] as SolidColorBrush;
					ControlBorder.Background = Application.Current.Resources["pcOrderBackground"] as SolidColorBrush;
					providerRowBackground.Background = Application.Current.Resources["pcOrderProviderRowBackground"] as SolidColorBrush;

					sizeTextBlock.Foreground = Application.Current.Resources["pcOrderSizeForeground"] as SolidColorBrush;
					providerTextBlock.Foreground = Application.Current.Resources["pcOrderProviderForeground"] as SolidColorBrush;
					bigFigureTextBlock.Foreground = Application.Current.Resources["pcOrderBigFigureForeground"] as SolidColorBrush;
					pipsTextBlock.Foreground = Application.Current.Resources["pcOrderPipsForeground"] as SolidColorBrush;
					fractionalPipsTextBlock.Foreground = Application.Current.Resources["pcOrderFractionalPipsForeground"] as SolidColorBrush;

					HideTotalSize();
					UpdateProviderVisibility();					
				}

				UpdateBackground();
			}
			catch {}
		}

		private void UpdateBackground()
		{
			// An order keeps the fixed background that UpdateTheme set.
			if (userOrder)
				return;

			// The brushes are rebuilt on every call, so a change to TradingDisabled or
			// PriceDisplayMode shows at the next hover or theme update.
			InitializeGraphicsObjects();

			if (mouseIsOver)
				ControlBorder.Background = highlightBackgroundColor;
			else
				ControlBorder.Background = normalBackgroundColor;
		}

		private void OnTOBMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			//Mark as handled so that it doesn't bubble up the visual tree to the ControlBorder button handler.
			e.Handled = true;				
		}				
		#endregion
    }
}
