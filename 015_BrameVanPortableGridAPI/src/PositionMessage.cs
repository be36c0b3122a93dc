/*
 * Holds one position row, with most numbers kept both as decimals and as separate display texts.
 * Nothing links a decimal to its text twin, so each must be set on its own. Counterparty, trader,
 * account and organization turn a null assignment into an empty string, so they never return null.
 * The other string properties accept null as given, and only start out empty.
 */
using System;

namespace BrameVan.Portable.GridAPI
{
	public class PositionMessage
	{
		#region  Private variables

		/// <summary>
		/// DateTime.MinValue marks a value date that has not been set.
		/// </summary>
		private DateTime valueDate = DateTime.MinValue;
		private string counterparty = string.Empty;
		private string trader = string.Empty;
		private string account = string.Empty;
		private string organization = string.Empty;
		string longShort = string.Empty;
		string netAmountText = string.Empty;
		string positionRateText = string.Empty;
		string netBuyAmountText = string.Empty;
		string avgBuyRateText = string.Empty;
		string netSellAmountText = string.Empty;
		string avgSellRateText = string.Empty;
		string avgRateText = string.Empty;
		string realizedPNLText = string.Empty;
		string unRealizedPNLText = string.Empty;
		string pnlCcy = string.Empty;
		string accountOwnerName = string.Empty;
		/// <summary>
		/// Starts at 1 unless a caller assigns another grouping level.
		/// </summary>
		int groupBySummaryLevel = 1;
		#endregion

		#region Public properties

		public string CCYPair { get; set; }
		public string TradeDate { get; set; }
		public string RequestId { get; set; }
		public DateTime ValueDate
		{
			get { return this.valueDate; }
			set { this.valueDate = value; }
		}
		public string Counterparty
		{
			get { return this.counterparty; }
			set
			{
				if (value != null)
				{
					this.counterparty = value;
				}
				else
				{
					this.counterparty = string.Empty;
				}
			}
		}
		public string Trader
		{
			get { return this.trader; }
			set
			{
				if (value != null)
				{
					this.trader = value;
				}
				else
				{
					this.trader = string.Empty;
				}
			}
		}
		public string Account
		{
			get { return this.account; }
			set
			{
				if (value != null)
				{
					this.account = value;
				}
				else
				{
					this.account = string.Empty;
				}
			}
		}
		public string Organization
		{
			get { return this.organization; }
			set
			{
				if (value != null)
				{
					this.organization = value;
				}
				else
				{
					this.organization = string.Empty;
				}
			}
		}
		public string LongShort
		{
			get { return this.longShort; }
			set { this.longShort = value; }
		}
		public decimal NetAmount { get; set; }
		public string NetAmountText
		{
			get { return this.netAmountText; }
			set { this.netAmountText = value; }
		}
		public decimal PositionRate { get; set; }
		public string PositionRateText
		{
			get { return this.positionRateText; }
			set { this.positionRateText = value; }
		}
		public decimal NetBuyAmount { get; set; }
		public string NetBuyAmountText
		{
			get { return this.netBuyAmountText; }
			set { this.netBuyAmountText = value; }
		}
		public decimal AvgBuyRate { get; set; }
		public string AvgBuyRateText
		{
			get { return this.avgBuyRateText; }
			set { this.avgBuyRateText = value; }
		}
		public decimal NetSellAmount { get; set; }
		public string NetSellAmountText
		{
			get { return this.netSellAmountText; }
			set { this.netSellAmountText = value; }
		}
		public decimal AvgSellRate { get; set; }
		public string AvgSellRateText
		{
			get { return this.avgSellRateText; }
			set { this.avgSellRateText = value; }
		}
		public decimal AvgRate { get; set; }
		public string AvgRateText
		{
			get { return this.avgRateText; }
			set { this.avgRateText = value; }
		}
		public decimal RealizedPNL { get; set; }
		public string RealizedPNLText
		{
			get { return this.realizedPNLText; }
			set { this.realizedPNLText = value; }
		}
		/// <summary>
		/// Nullable, unlike the other amounts, so an unknown unrealized PnL can be told apart from
		/// zero.
		/// </summary>
		public decimal? UnRealizedPNL { get; set; }
		public string UnRealizedPNLText
		{
			get { return this.unRealizedPNLText; }
			set { this.unRealizedPNLText = value; }
		}
		public int GroupBySummaryLevel
		{
			get { return this.groupBySummaryLevel; }
			set { this.groupBySummaryLevel = value; }
		}
		public string PNLCcy
		{
			get { return this.pnlCcy; }
			set { this.pnlCcy = value; }
		}
		public string AccountOwnerName
		{
			get { return this.accountOwnerName; }
			set { this.accountOwnerName = value; }
		}
		/// <summary>
		/// Both nullable; they stay null until assigned.
		/// </summary>
		public decimal? MarketRateToClose { get; set; }
		public decimal? SpotMTMPNL { get; set; }
		#endregion
	}
}
