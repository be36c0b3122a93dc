namespace BrameVan.Portable.GridAPI
{
	/// <summary>
	/// Specifies the Actions to be taken after the expiry of an Order
	/// </summary>
	public enum ActionsAtOrderExpiry
	{
		/// <summary>
		/// Cancels any unfilled remainder when the order expires.
		/// </summary>
		CancelBalance,
		/// <summary>
		/// Fills any unfilled remainder at market when the order expires.
		/// </summary>
		FillBalanceAtMarket,
		// Other names the upper parts use for the members above.
		Cancel = CancelBalance,
		Fill = FillBalanceAtMarket,
		Pull = CancelBalance,
		CancelOrder = CancelBalance,
		NOTHING = CancelBalance,
		FillAtMarketOrder = FillBalanceAtMarket
	}

	/// <summary>
	/// Defines the user selected Algo Strategies available to the user
	/// </summary>
	public enum AlgoStrategyTypes
	{
		/// <summary>
		/// No Algo strategy is being selected
		/// </summary>
		None,

		/// <summary>
		/// Look For Least Impact
		/// </summary>
		LIT_SWITCH,

		/// <summary>
		/// Look For Dark Liquidity
		/// </summary>
		DARK_SWITCH,
		// Members the upper parts use, then other names they use for members above.
		TWAP,
		DarkSwitch = DARK_SWITCH,
		LitSwitch = LIT_SWITCH,
		Unknown = None,
		UNKNOWN = None
	}
}
