/*
 * A price entry control that behaves like FXPriceEntryControl but right-aligns the text of its
 * inherited flowDoc.
 */
#region Using Directives

using System.Windows;

#endregion

namespace PrineLia.UI
{
	public class AmendOrderPriceEntryControl : FXPriceEntryControl
	{
		#region Construction

		public AmendOrderPriceEntryControl(): base()
		{
			this.flowDoc.TextAlignment = TextAlignment.Right;
		}

		#endregion
	}
}
