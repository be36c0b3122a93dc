/*
 * Carries lists of orders and trades together; the history variant adds a separate list of active
 * orders, and the notification variant has the same shape as the base. Each list is held by
 * reference, not copied, so later changes to a passed list show through the properties.
 */
using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
	public class ChiefDealerMessages
	{
		#region Constructors

		public ChiefDealerMessages(List<OrderBase> OrderList, List<Trade> TradeList)
		{
			this.orderList = OrderList;
			this.tradeList = TradeList;
		}

		#endregion

		#region Private Variables
		private List<OrderBase> orderList;
		private List<Trade> tradeList;

		#endregion

		#region Public Properties
		public List<OrderBase> OrderCollection { get { return this.orderList; } }
		public List<Trade> TradeCollection { get { return this.tradeList; } }
		#endregion
	}

	public class TradeHistoryData : ChiefDealerMessages
	{
		#region Constructors
		/// <summary>
		/// The closed-order list becomes the base order collection, while active orders are kept
		/// apart in their own list.
		/// </summary>
		public TradeHistoryData(List<OrderBase> ClosedOrderList, List<Trade> TradeList, List<OrderBase> ActiveOrderList)
			: base(ClosedOrderList, TradeList)
		{
			this.activeOrderList = ActiveOrderList;
		}
		#endregion

		#region Private Variables
		private List<OrderBase> activeOrderList;
		#endregion

		#region Public Properties
		public List<OrderBase> ActiveOrderCollection { get { return this.activeOrderList; } }
		#endregion
	}

	public class ChiefDealerNotificationEventArgs : ChiefDealerMessages
	{
		public ChiefDealerNotificationEventArgs(List<OrderBase> OrderList, List<Trade> TradeList)
			: base(OrderList, TradeList)
		{ }

	}
}
