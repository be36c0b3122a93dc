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
		FillBalanceAtMarket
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
		DARK_SWITCH
	}
}
