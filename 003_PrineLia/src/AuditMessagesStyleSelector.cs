#region Namespaces.

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Windows;
using System.Windows.Controls;
using BrameVan.Portable.GridAPI;

#endregion

namespace PrineLia
{
	/// <summary>
	/// Used to select the style of the audit messages grid row container.
	/// </summary>
	public class AuditMessagesStyleSelector : StyleSelector
	{
		#region Enums, Constants and Types.

		#endregion

		#region Fields.

		#endregion

		#region Properties.

		/// <summary>
		/// Gets and set alternate trade verified style.
		/// </summary>
		public static Style AlternateTradeVerfiedRowStyle { get; set; }

		/// <summary>
		/// Gets and set trade verified style.
		/// </summary>
		public static Style TradeVerfiedRowStyle { get; set; }

		/// <summary>
		/// Gets and set alternate default row style.
		/// </summary>
		public static Style AlternateDefaultRowStyle { get; set; }
		
		#endregion

		#region Routed Event Definitions.

		#endregion

		#region Construction and Destruction.

		#endregion

		#region Implementation of Interfaces.

		#endregion

		#region Overrides.

		/// <summary>
		/// Selects the style of the audit messages row.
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
		/// Audit Message style.
		/// </returns>
		public override Style SelectStyle( object item , DependencyObject container )
		{
			//Cast as Audit Message to get the trading event.
			AuditMessage Item = item as AuditMessage;
			// The row is needed to read IsAlternating; a non-row container gets the base style.
			GridViewRow gridRow = container as GridViewRow;

			//No item.
			if ( Item == null || gridRow == null )
			{
				// The three styles are not null-checked, so a verified or alternating row may be
				// given a null style.
				return base.SelectStyle( item , container );
			}
			
			//Check if the item is a trade verified.
			if ( Item.TradingEvent == TradingEvents.TRADE_VERIFIED || 
				Item.TradingEvent == TradingEvents.FINAL_TRADE_VERIFIED )
			{
				//Alternate trade verified style.
				if ( gridRow.IsAlternating )
				{
					// Verified events take precedence over plain alternation, so a verified row
					// that alternates uses the alternate verified style.
					return AlternateTradeVerfiedRowStyle;
				}
					
				return TradeVerfiedRowStyle;
			}

			//is the item alternate.
			if ( gridRow.IsAlternating )
			{
				// A non-verified row that alternates gets the alternate default style; other rows
				// fall to the base style.
				return AlternateDefaultRowStyle;
			}

			// Reached only for non-verified, non-alternating rows.
			return base.SelectStyle( item , container );
		}

		#endregion

		#region Methods.

		#endregion

		#region Events handlers.

		#endregion
	}
}
