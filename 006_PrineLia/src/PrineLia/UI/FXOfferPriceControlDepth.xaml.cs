/*
 * Shows one offer-side depth level as a tile: big figure, pips, fractional pips, size, total size
 * and provider. BuySellText, ValueDate and PriceMovementIndicator are accepted but have nothing to
 * display; their getters return empty strings. Setting UserOrder to a new value calls UpdateTheme,
 * which applies market or order brushes and refreshes total size visibility. UpdateTheme then
 * calls UpdateBackground, which rebuilds the brushes through InitializeGraphicsObjects and picks
 * one by hover state. Gaining and losing focus swap the border thickness.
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
	public partial class FXOfferPriceControlDepth : FXPriceControlBase
	{
		private bool userOrder = false;
		private bool displayedOrder = false;
		/// <summary>
		/// This is the user's hide choice. UpdateTotalSizeVisibility combines it with userOrder, so
		/// order mode can hide the total size without losing the choice.
		/// </summary>
		private bool hideTotalSize = false;
		private bool mouseIsOver = false;

		public FXOfferPriceControlDepth(string UniqueId, bool BidControl, int IndexAtBook) : base(UniqueId, BidControl, IndexAtBook)
		{
			InitializeComponent();
				
			this.GotFocus += new RoutedEventHandler(OnGotFocus);
			this.LostFocus += new RoutedEventHandler(OnLostFocus);
		}					
				
		#region Control Properties
		/// <summary>
		/// This layout has no buy or sell label, so the getter returns empty and the setter drops
		/// the value.
		/// </summary>
		override public string BuySellText
		{
			get
			{
				return (string.Empty);
			}
			set
			{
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
				// In order mode the text is blanked. Text set before UserOrder became true stays
				// until the next assignment, because switching mode does not reapply it.
				if (userOrder)
					providerTextBlock.Text = string.Empty;
				else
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

		/// <summary>
		/// There is no value date display; the value is dropped.
		/// </summary>
		override public string ValueDate
		{
			get
			{
				return (string.Empty);
			}
			set
			{
			}
		}

		public override PriceMovementIndicators PriceMovementIndicator
		{
			set
			{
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
				// The theme is rebuilt only when the flag really changes.
				if (value != userOrder)
				{
					userOrder = value;									
					UpdateTheme();
				}
			}
		}

		/// <summary>
		/// The logic matches the bid tile but has no display-mode branch. An order uses one brush
		/// for both slots, and disabled trading uses the read-only brush for both, so hovering
		/// shows no change.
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

				normalBackgroundColor = Application.Current.Resources["pcOfferBackground"] as SolidColorBrush;
				highlightBackgroundColor = Application.Current.Resources["pcOfferHighlightColor"] as SolidColorBrush;
				return;
			}

			normalBackgroundColor = highlightBackgroundColor = Application.Current.Resources["pcOrderBackground"] as SolidColorBrush;					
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
			hideTotalSize = Hide;
			UpdateTotalSizeVisibility();
		}

		/// <summary>
		/// Updates the visibility of the total size.
		/// </summary>
		private void UpdateTotalSizeVisibility()
		{
			// The total size shows only when the user has not hidden it and the tile is not an
			// order. For example, hide=false with userOrder=false shows it, and either flag true
			// collapses it.
			if (hideTotalSize)
				totalSizeTextBlock.Visibility = Visibility.Collapsed;
			else if (!userOrder)
				totalSizeTextBlock.Visibility = Visibility.Visible;
			else
				totalSizeTextBlock.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Every offer brush depends on the mode, so UpdateTheme does all the work.
		/// </summary>
		public override void ApplyTheme()
		{			
			UpdateTheme();
		}
		#endregion

		#region Event Handling
		public override void HideProviderName(bool Hide)
		{
			// No flag is stored, so UpdateTheme never changes provider visibility and this setting
			// holds across mode switches.
			if (Hide)
				providerTextBlock.Visibility = Visibility.Collapsed;
			else
				providerTextBlock.Visibility = Visibility.Visible;
		}

		protected override bool FilterClick(Point Pt)
		{
			// It returns true for points above the header row's height, marking header clicks as
			// not for dealing.
			if (Pt.Y < headerRow.ActualHeight)
				return (true);

			return (false);
		}

		void OnMouseEnter(object sender, MouseEventArgs e)
		{
			// The tile highlights only outside order mode, because UpdateBackground returns early
			// for orders.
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
		#endregion

		#region Implementation
		/// <summary>
		/// Applies the brushes for offer or order mode, refreshes the total size visibility for the
		/// new mode, then sets the background.
		/// </summary>
		private void UpdateTheme()
		{
			try
			{
				if (!userOrder)
				{					
					ControlBorder.BorderBrush = Application.Current.Resources["pcOfferFocussedBorder"] as Brush;
					ControlBorder.Background = Application.Current.Resources["pcOfferBackground"] as SolidColorBrush;
					providerRowBackground.Background = Application.Current.Resources["pcOfferProviderRowBackground"] as SolidColorBrush;

					totalSizeTextBlock.Foreground = Application.Current.Resources["pcOfferTotalSizeForeground"] as SolidColorBrush;
					sizeTextBlock.Foreground = Application.Current.Resources["pcOfferSizeForeground"] as SolidColorBrush;
					providerTextBlock.Foreground = Application.Current.Resources["pcOfferProviderForeground"] as SolidColorBrush;
					bigFigureTextBlock.Foreground = Application.Current.Resources["pcOfferBigFigureForeground"] as SolidColorBrush;
					pipsTextBlock.Foreground = Application.Current.Resources["pcOfferPipsForeground"] as SolidColorBrush;
					fractionalPipsTextBlock.Foreground = Application.Current.Resources["pcOfferFractionalPipsForeground"] as SolidColorBrush;

					UpdateTotalSizeVisibility();
				}
				else
				{					
					ControlBorder.BorderBrush = Application.Current.Resources["pcOrderBackground"] as Brush;
					ControlBorder.Background = Application.Current.Resources["pcOrderBackground"] as SolidColorBrush;
					providerRowBackground.Background = Application.Current.Resources["pcOrderProviderRowBackground"] as SolidColorBrush;

					sizeTextBlock.Foreground = Application.Current.Resources["pcOrderSizeForeground"] as SolidColorBrush;
					providerTextBlock.Foreground = Application.Current.Resources["pcOrderProviderForeground"] as SolidColorBrush;
					bigFigureTextBlock.Foreground = Application.Current.Resources["pcOrderBigFigureForeground"] as SolidColorBrush;
					pipsTextBlock.Foreground = Application.Current.Resources["pcOrderPipsForeground"] as SolidColorBrush;
					fractionalPipsTextBlock.Foreground = Application.Current.Resources["pcOrderFractionalPipsForeground"] as SolidColorBrush;
					
					UpdateTotalSizeVisibility();
				}

				UpdateBackground();
			}
			catch {}
		}

		private void UpdateBackground()
		{
			// An order keeps the order background that UpdateTheme set.
			if (userOrder)
				return;

			// The brushes are rebuilt each time, so a TradingDisabled change shows at the next
			// hover or theme update.
			InitializeGraphicsObjects();

			if (mouseIsOver)
				ControlBorder.Background = highlightBackgroundColor;
			else
				ControlBorder.Background = normalBackgroundColor;
		}		
		#endregion
	}
}
