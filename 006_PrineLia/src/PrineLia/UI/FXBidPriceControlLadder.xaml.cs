/*
 * Shows one bid price on a ladder, with the price split into big figure, pips and fractional pips,
 * next to provider, size and total size. Unlike the depth control, it has no user-order mode.
 * ApplyTheme sets the border and text brushes from application resources and then calls
 * UpdateBackground. UpdateBackground reloads the background brushes through
 * InitializeGraphicsObjects and picks the highlight or normal brush based on hover state. Mouse
 * events toggle the hover state, and focus events only change the border thickness.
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
	public partial class FXBidPriceControlLadder : FXPriceControlBase
	{
		#region Private Fields

		/// <summary>
		/// Records hover state so that a theme change repaints with the right hover brush.
		/// </summary>
		private bool mouseIsOver;

		#endregion

		#region Construction

		public FXBidPriceControlLadder(string UniqueId, bool BidControl, int IndexAtBook)
			: base(UniqueId, BidControl, IndexAtBook)
		{
			InitializeComponent();

			this.GotFocus += OnGotFocus;
			this.LostFocus += OnLostFocus;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Buy/sell text is not shown here: reads give an empty string and writes are ignored.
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
				this.providerTextBlock.Text = value;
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
		/// ValueDate is not displayed: reads give an empty string and writes are ignored.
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

		#endregion

		#region Protected Methods

		/// <summary>
		/// When trading is disabled, both brushes are the same resource, so hovering produces no
		/// visible change.
		/// </summary>
		protected override void InitializeGraphicsObjects()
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

		#endregion

		#region Public Methods

		public override void HideSize(bool Hide)
		{
			if (Hide) this.sizeTextBlock.Visibility = Visibility.Collapsed;
			else this.sizeTextBlock.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Visibility is set directly with no stored flag. ApplyTheme does not touch visibility, so
		/// the choice survives theme changes.
		/// </summary>
		public override void HideTotalSize(bool Hide)
		{
			if (Hide) this.totalSizeTextBlock.Visibility = Visibility.Collapsed;
			else this.totalSizeTextBlock.Visibility = Visibility.Visible;
		}

		public override void HideProviderName(bool Hide)
		{
			if (Hide) this.providerTextBlock.Visibility = Visibility.Collapsed;
			else this.providerTextBlock.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// There is no try block here, so an exception during theming reaches the caller. Each
		/// resource is cast with "as", so a resource that is not a Brush becomes null for that
		/// element.
		/// </summary>
		public override void ApplyTheme()
		{
			this.ControlBorder.BorderBrush = Application.Current.Resources["pcBidFocussedBorder"] as Brush;
			this.providerTextBlock.Foreground = Application.Current.Resources["pcBidProviderForeground"] as Brush;
			this.sizeTextBlock.Foreground = Application.Current.Resources["pcBidSizeForeground"] as Brush;
			this.totalSizeTextBlock.Foreground = Application.Current.Resources["pcBidTotalSizeForeground"] as Brush;
			this.bigFigureTextBlock.Foreground = Application.Current.Resources["pcBidBigFigureForeground"] as Brush;
			this.pipsTextBlock.Foreground = Application.Current.Resources["pcBidPipsForeground"] as Brush;
			this.fractionalPipsTextBlock.Foreground = Application.Current.Resources["pcBidFractionalPipsForeground"] as Brush;
			// The background is set last, after InitializeGraphicsObjects reloads the brushes, so
			// the current TradingDisabled state is honoured.
			UpdateBackground();
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Hover switches the background between the highlight brush and the normal brush.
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

		#endregion

		#region Private Methods

		/// <summary>
		/// Brushes are read again on every call, so a change to TradingDisabled takes effect on the
		/// next hover or theme application.
		/// </summary>
		void UpdateBackground()
		{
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

		/// <summary>
		/// Focus changes only the thickness; the border brush comes from ApplyTheme.
		/// </summary>
		void OnGotFocus(object sender, RoutedEventArgs e)
		{
			this.ControlBorder.BorderThickness = this.focussedBorderThickness;
		}

		void OnLostFocus(object sender, RoutedEventArgs e)
		{
			this.ControlBorder.BorderThickness = this.normalBorderThickness;
		}

		#endregion
	}
}
