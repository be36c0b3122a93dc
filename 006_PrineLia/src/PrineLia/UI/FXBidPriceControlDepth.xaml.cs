/*
 * Shows one bid level of a depth book, with the price split into big figure, pips and fractional
 * pips, next to provider, size and total size. The userOrder flag switches between bid styling and
 * order styling: in order mode the provider text is blanked, total size is hidden, order brushes
 * are applied and hover no longer changes the background. UpdateTheme does the repainting, and
 * both the UserOrder setter and ApplyTheme call it. It ends by calling UpdateBackground, which
 * reloads brushes through InitializeGraphicsObjects and then picks the hover or normal brush.
 * Focus events only change the border thickness.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using BrameVan.Portable.GlobalData;
using System.Windows.Controls.Primitives;

#endregion

namespace PrineLia.UI
{
	public partial class FXBidPriceControlDepth : FXPriceControlBase
	{
		#region Private Fields

		/// <summary>
		/// When true, the control is styled as the user's own order. Change it through UserOrder so
		/// the theme is reapplied.
		/// </summary>
		private bool userOrder;
		private bool displayedOrder;
		/// <summary>
		/// Records hover state so that UpdateBackground picks the right brush after a theme change
		/// as well as on mouse events.
		/// </summary>
		private bool mouseIsOver;
		/// <summary>
		/// Holds the caller's choice so that UpdateTotalSizeVisibility can apply it again whenever
		/// the theme switches between order and bid styling.
		/// </summary>
		private bool hideTotalSize;

		#endregion

		#region Construction

		public FXBidPriceControlDepth(string UniqueId, bool BidControl, int IndexAtBook)
			: base(UniqueId, BidControl, IndexAtBook)
		{
			InitializeComponent();

			this.GotFocus += OnGotFocus;
			this.LostFocus += OnLostFocus;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Buy/sell text is not shown here: reads always return an empty string and writes are
		/// ignored.
		/// </summary>
		public override string BuySellText
		{
			get
			{
				return string.Empty;
			}
			set
			{
				;//Not required for this control.
			}
		}
		public override string BigFigure
		{
			get
			{
				return this.bigFigureTextBlock.Text;
			}
			set
			{
				this.bigFigureTextBlock.Text = value;
			}
		}
		public override string Pips
		{
			get
			{
				return this.pipsTextBlock.Text;
			}
			set
			{
				this.pipsTextBlock.Text = value;
			}
		}
		public override string FractionalPips
		{
			get
			{
				return this.fractionalPipsTextBlock.Text;
			}
			set
			{
				this.fractionalPipsTextBlock.Text = value;
			}
		}
		public override string Provider
		{
			get
			{
				return this.providerTextBlock.Text;
			}
			set
			{
				// The flag is read when the value is assigned, so UserOrder must be set before
				// Provider for the name to be blanked. Turning UserOrder on afterwards leaves the
				// existing text in place.
				if (this.userOrder)
				{
					this.providerTextBlock.Text = string.Empty;
				}
				else
				{
					this.providerTextBlock.Text = value;
				}
			}
		}
		public override string Size
		{
			get
			{
				return this.sizeTextBlock.Text;
			}
			set
			{
				this.sizeTextBlock.Text = value;
			}
		}
		public override string TotalSize
		{
			get
			{
				return this.totalSizeTextBlock.Text;
			}
			set
			{
				this.totalSizeTextBlock.Text = value;
			}
		}
		/// <summary>
		/// ValueDate is not displayed here: reads give an empty string and writes are ignored.
		/// </summary>
		public override string ValueDate
		{
			get
			{
				return string.Empty;
			}
			set
			{
				;//Not required for this control.
			}
		}
		public override PriceMovementIndicators PriceMovementIndicator
		{
			set
			{
				;//Not requred for this control
			}
		}
		/// <summary>
		/// ActualHeight is 0 until WPF has laid out the border.
		/// </summary>
		public override double ControlHeight
		{
			get
			{
				return this.ControlBorder.ActualHeight;
			}
		}
		public override bool UserOrder
		{
			get
			{
				return this.userOrder;
			}
			set
			{
				// The theme is repainted only when the value actually changes, so setting the same
				// value again does nothing.
				if (value != this.userOrder)
				{
					this.userOrder = value;
					UpdateTheme();
				}
			}
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Returns true when the point lies above the bottom edge of headerRow. For example, with a
		/// header 20 units high, Y = 15 gives true and Y = 20 gives false.
		/// </summary>
		protected override bool FilterClick(Point Pt)
		{
			if (Pt.Y < this.headerRow.ActualHeight)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// When trading is disabled, both brushes are the same resource, so hovering shows no
		/// change. User orders also get a single order brush.
		/// </summary>
		protected override void InitializeGraphicsObjects()
		{
			if (!this.userOrder)
			{
				if (this.TradingDisabled)
				{
					this.normalBackgroundColor = this.highlightBackgroundColor = Application.Current.Resources["ropcBackground"] as SolidColorBrush;
				}
				else
				{
					this.normalBackgroundColor = Application.Current.Resources["pcBidBackground"] as SolidColorBrush;
					this.highlightBackgroundColor = Application.Current.Resources["pcBidHighlightColor"] as SolidColorBrush;
				}
			}
			else
			{
				this.normalBackgroundColor = this.highlightBackgroundColor = Application.Current.Resources["pcOrderBackground"] as SolidColorBrush;
			}
		}

		#endregion

		#region Public Methods

		public override void HideSize(bool Hide)
		{
			if (Hide) this.sizeTextBlock.Visibility = Visibility.Collapsed;
			else this.sizeTextBlock.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// The choice is stored, not just applied, because a later theme change would otherwise
		/// override it.
		/// </summary>
		public override void HideTotalSize(bool Hide)
		{
			this.hideTotalSize = Hide;
			UpdateTotalSizeVisibility();
		}

		/// <summary>
		/// Total size is visible only when the caller has not hidden it and the control is not a
		/// user order.
		/// </summary>
		void UpdateTotalSizeVisibility()
		{
			if (this.hideTotalSize)
			{
				this.totalSizeTextBlock.Visibility = Visibility.Collapsed;
			}
			else
			{
				if (!this.userOrder) this.totalSizeTextBlock.Visibility = Visibility.Visible;
				else this.totalSizeTextBlock.Visibility = Visibility.Collapsed;
			}
		}

		public override void ApplyTheme()
		{
			UpdateTheme();
		}

		public override void HideProviderName(bool Hide)
		{
			if (Hide) this.providerTextBlock.Visibility = Visibility.Collapsed;
			else this.providerTextBlock.Visibility = Visibility.Visible;
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Hover changes only the background, and UpdateBackground ignores it for user orders.
		/// </summary>
		private void OnMouseEnter(object sender, MouseEventArgs e)
		{
			this.mouseIsOver = true;
			UpdateBackground();
		}

		private void OnMouseLeave(object sender, MouseEventArgs e)
		{
			this.mouseIsOver = false;
			UpdateBackground();
		}

		private void OnGotFocus(object sender, RoutedEventArgs e)
		{
			// The thickness values come from base class fields; the border brush is set in
			// UpdateTheme.
			this.ControlBorder.BorderThickness = this.focussedBorderThickness;
		}

		private void OnLostFocus(object sender, RoutedEventArgs e)
		{
			this.ControlBorder.BorderThickness = this.normalBorderThickness;
		}

		#endregion

		#region Private Methods

		void UpdateTheme()
		{
			// Any exception raised while applying brushes is caught and discarded, so brushes
			// applied before the failure stay in place.
			try
			{
				if (!userOrder)
				{
					this.ControlBorder.BorderBrush = Application.Current.Resources["pcBidFocussedBorder"] as SolidColorBrush;
					this.ControlBorder.Background = Application.Current.Resources["pcBidBackground"] as SolidColorBrush;
					this.providerRowBackground.Background = Application.Current.Resources["pcBidProviderRowBackground"] as SolidColorBrush;
					this.sizeTextBlock.Foreground = Application.Current.Resources["pcBidSizeForeground"] as SolidColorBrush;
					this.providerTextBlock.Foreground = Application.Current.Resources["pcBidProviderForeground"] as SolidColorBrush;
					this.totalSizeTextBlock.Foreground = Application.Current.Resources["pcBidTotalSizeForeground"] as SolidColorBrush;
					this.bigFigureTextBlock.Foreground = Application.Current.Resources["pcBidBigFigureForeground"] as SolidColorBrush;
					this.pipsTextBlock.Foreground = Application.Current.Resources["pcBidPipsForeground"] as SolidColorBrush;
					this.fractionalPipsTextBlock.Foreground = Application.Current.Resources["pcBidFractionalPipsForeground"] as SolidColorBrush;

					UpdateTotalSizeVisibility();
				}
				else
				{
					// The border and the background use the same resource, so the border blends
					// into the order background. The total size foreground is not set because
					// total size is collapsed for orders.
					this.ControlBorder.BorderBrush = Application.Current.Resources["pcOrderBackground"] as SolidColorBrush;
					this.ControlBorder.Background = Application.Current.Resources["pcOrderBackground"] as SolidColorBrush;
					this.providerRowBackground.Background = Application.Current.Resources["pcOrderProviderRowBackground"] as SolidColorBrush;
					this.sizeTextBlock.Foreground = Application.Current.Resources["pcOrderSizeForeground"] as SolidColorBrush;
					this.providerTextBlock.Foreground = Application.Current.Resources["pcOrderProviderForeground"] as SolidColorBrush;
					this.bigFigureTextBlock.Foreground = Application.Current.Resources["pcOrderBigFigureForeground"] as SolidColorBrush;
					this.pipsTextBlock.Foreground = Application.Current.Resources["pcOrderPipsForeground"] as SolidColorBrush;
					this.fractionalPipsTextBlock.Foreground = Application.Current.Resources["pcOrderFractionalPipsForeground"] as SolidColorBrush;

					UpdateTotalSizeVisibility();
				}

				// This runs last so that, for bid levels, the hover-dependent background replaces
				// the one set above.
				UpdateBackground();
			}
			catch { }
		}

		void UpdateBackground()
		{
			// User orders keep the order background that UpdateTheme set.
			if (this.userOrder) return;
			// Brushes are read again on every call, so a change to TradingDisabled shows on the
			// next hover or theme update.
			InitializeGraphicsObjects();
			if (this.mouseIsOver)
			{
				this.ControlBorder.Background = this.highlightBackgroundColor;
			}
			else
			{
				this.ControlBorder.Background = this.normalBackgroundColor;
			}
		}

		#endregion
	}
}
