#region Namespaces.

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Windows;
using System.Windows.Controls;
using PrineLia.UI;
using BrameVan.Common.GridAPI;
using BrameVan.Portable.GridAPI;

#endregion

namespace PrineLia
{
	/// <summary>
	/// Used to select the style of the position grid row container.
	/// </summary>
	public class PositionMessagesStyleSelector : StyleSelector
	{
		#region Enums, Constants and Types.

		#endregion

		#region Fields.

		#endregion

		#region Properties.

		/// <summary>
		/// Gets and set long position row style.
		/// </summary>
		public static Style LongPositionRowStyle { get; set; }

		/// <summary>
		/// Gets and set short position row style.
		/// </summary>
		public static Style ShortPositionRowStyle { get; set; }

		/// <summary>
		/// Gets and set flat position row style.
		/// </summary>
		public static Style FlatPositionRowStyle { get; set; }
		
		#endregion

		#region Routed Event Definitions.

		#endregion

		#region Construction and Destruction.

		#endregion

		#region Implementation of Interfaces.

		#endregion

		#region Overrides.

		/// <summary>
		/// Selects the style of the position row.
		/// </summary>
		/// 
		/// <param name="item">
		/// Object to consider when choosing the desired container.
		/// </param>
		/// 
		/// <param name="container">
		/// The container element for which the style is applied.
		/// </param>
		/// 
		/// <returns>
		/// Position style.
		/// </returns>
		public override Style SelectStyle( object item , DependencyObject container )
		{
			//Cast as position to get the long short.
			FXPosition Item = item as FXPosition;
			// Only row containers are styled; cell containers get the base style.
			GridViewRow gridRow = container as GridViewRow;

			//No item.
			if ( Item == null || gridRow == null || LongPositionRowStyle == null ||
				ShortPositionRowStyle == null || FlatPositionRowStyle == null )
			{
				// All three position styles must be set; if any one is missing, every position row
				// gets the base style.
				return base.SelectStyle( item , container );
			}

			// The match on LongShort is exact and case-sensitive, so "long" or "LONG" is not
			// treated as "Long".
			Style S = null;
			switch ( Item.LongShort )
			{
				case ( "Long" ):
					S = LongPositionRowStyle;
					break;
				case ( "Short" ):
					S = ShortPositionRowStyle;
					break;
				// Any value other than "Long" or "Short", including null or an empty string, is
				// styled as flat.
				default:
					S = FlatPositionRowStyle;
					break;
			}

			// Never null here, since all three styles were checked above.
			return S;
		}

		#endregion

		#region Methods.

		#endregion

		#region Events handlers.

		#endregion
	}

	#region Trade Blotter RowStyleSelector

	/// <summary>
	/// Used to select the style of the trade blotter grid row container.
	/// </summary>
	public class TradeOrderBlotterRowStyleSelector : StyleSelector
	{
		#region Enums, Constants and Types.

		#endregion

		#region Fields.

		#endregion

		#region Properties.

		/// <summary>
		/// Gets or sets and set trade row style.
		/// </summary>
		public static Style NewTradeRowStyle { get; set; }

		/// <summary>
		/// Gets or sets and set default row style.
		/// </summary>
		public static Style DefaultRowStyle { get; set; }

		/// <summary>
		/// Gets or sets and set buy alternate row style.
		/// </summary>
		public static Style BuyAlternateRowStyle { get; set; }

		/// <summary>
		/// Gets or sets and set sell alternate row style.
		/// </summary>
		public static Style SellAlternateRowStyle { get; set; }

		/// <summary>
		/// Gets and set buy trade style.
		/// </summary>
		public static Style BuyTradeStyle { get; set; }

		/// <summary>
		/// Gets and set sell trade style.
		/// </summary>
		public static Style SellTradeStyle { get; set; }
		
		#endregion

		#region Routed Event Definitions.

		#endregion

		#region Construction and Destruction.

		#endregion

		#region Implementation of Interfaces.

		#endregion

		#region Overrides.

		/// <summary>
		/// Selects the style of the trade.
		/// </summary>
		/// 
		/// <param name="item">
		/// Object to consider when choosing the desired container.
		/// </param>
		/// 
		/// <param name="container">
		/// The container element for which the style is applied.
		/// </param>
		/// 
		/// <returns>
		/// Trade style.
		/// </returns>
		public override Style SelectStyle( object item , DependencyObject container )
		{
			// Nullable so that an item that is neither a Trade nor an Order leaves BuySell null,
			// which sends it to the base style.
			OrderSides? BuySell = null;
			// Stays null for orders, so an Order is never styled as a new trade.
			bool? IsNew = null;

			// Trade is tested before Order; an object that is both is read as a Trade.
			if ( item is Trade )
			{
				Trade objTrade = item as Trade;
				BuySell = objTrade.BuySell;
				IsNew = objTrade.IsNewTrade;
			}
			else if ( item is Order )
			{
				Order objOrder = item as Order;
				BuySell = objOrder.BuySell;
			}

			//Cast as grid row to check alternation.
			GridViewRow gridRow = container as GridViewRow;

			//No item.
			if ( BuySell == null || gridRow == null || NewTradeRowStyle == null ||
				DefaultRowStyle == null || BuyAlternateRowStyle == null ||
				SellAlternateRowStyle == null || BuyTradeStyle == null 
				|| SellTradeStyle == null )
			{
				// All six styles must be set; if any one is missing, every row gets the base
				// style.
				return base.SelectStyle( item , container );
			}

			//Check if the item is a new trade.
			if ( IsNew != null && IsNew == true )
			{
				// A new trade takes precedence over both side and alternation, so new alternating
				// rows are not shaded by side.
				return NewTradeRowStyle;
			}

			//is the item alternate.
			if ( gridRow.IsAlternating )
			{
				//buy
				if ( BuySell == OrderSides.Buy )
				{
					// Alternating rows pick their style from side only; any non-buy side, not just
					// sell, gets the sell alternate style.
					return BuyAlternateRowStyle;
				}
				
				//sell
				return SellAlternateRowStyle;
			}

			//buy
			if ( BuySell == OrderSides.Buy )
			{
				// On non-alternating rows, any side other than buy also falls to SellTradeStyle
				// below.
				return BuyTradeStyle;
			}

			//sell
			return SellTradeStyle;
		}

		#endregion

		#region Methods.

		#endregion

		#region Events handlers.

		#endregion
	}

	#endregion

	#region Manual RFQ Blotter RowStyleSelector

	/// <summary>
	/// Used to select the style of the manual rfq blotter grid row container.
	/// </summary>
	public class ManualRFQStyleSelector : StyleSelector
	{
		#region Enums, Constants and Types.

		#endregion

		#region Fields.

		#endregion

		#region Properties.

		/// <summary>
		/// Gets and set buy trade style.
		/// </summary>
		public static Style BuyTradeStyle { get; set; }

		/// <summary>
		/// Gets and set sell trade style.
		/// </summary>
		public static Style SellTradeStyle { get; set; }
		
		#endregion

		#region Routed Event Definitions.

		#endregion

		#region Construction and Destruction.

		#endregion

		#region Implementation of Interfaces.

		#endregion

		#region Overrides.

		/// <summary>
		/// Selects the style of the manual rfq.
		/// </summary>
		/// 
		/// <param name="item">
		/// Object to consider when choosing the desired container.
		/// </param>
		/// 
		/// <param name="container">
		/// The container element for which the style is applied.
		/// </param>
		/// 
		/// <returns>
		/// Manul rfq blotter style.
		/// </returns>
		public override Style SelectStyle( object item , DependencyObject container )
		{
			// The style properties above are never read; every row gets the base style.
			return base.SelectStyle( item , container );
		}

		#endregion

		#region Methods.

		#endregion

		#region Events handlers.

		#endregion
	}

	#endregion
}
