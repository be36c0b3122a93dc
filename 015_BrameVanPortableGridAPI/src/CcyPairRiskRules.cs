/*
 * Turns a JSON risk-rules response into a list of per-currency-pair rule objects, and wraps that
 * list with a success flag for event delivery. The collection constructor checks the status field,
 * then builds one CcyPairRiskRules per array element; each of those reads its own keys from its
 * JSON object. Parse failures at either level are logged rather than thrown, so callers always get
 * an object back, possibly empty or partly filled. The rule class also derives display values from
 * its stored limits.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BrameVan.Portable.Utils;
using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
	/// <summary>
	/// A list of rule sets, filled only by its JSON constructor; an empty list means either a
	/// non-OK status or a failure before the first element was added.
	/// </summary>
	public class CcyPairRiskRulesCollection : List<CcyPairRiskRules>
	{
		#region Constructors
		/// <summary>
		/// Expects a whole response text with a status key and a rule array. Any exception (bad
		/// JSON, missing array, non-object element) is logged and swallowed, so the list keeps
		/// whatever rules were added before the failure.
		/// </summary>
		public CcyPairRiskRulesCollection(string JSONMessageText)
		{
			try
			{
				JObject JSONObj = JObject.Parse(JSONMessageText);
				string StatusStr = (string)JSONObj[STATUS_KEY];
				// Any status other than exactly "OK", including a missing key (null), leaves the
				// list empty without logging.
				if (StatusStr != RESPONSE_OK)
				{
					return;
				}
				// A missing array key yields null here, and the following Count access throws,
				// which lands in the catch below.
				JArray CcyPairRiskRulesArr = (JArray)JSONObj[CCY_PAIR_RISK_RULES_ARR_KEY];
				for (int count = 0; count < CcyPairRiskRulesArr.Count; count++)
				{
					JObject CcyPairRiskRulesObj = (JObject)CcyPairRiskRulesArr[count];
					CcyPairRiskRules NewRule = new CcyPairRiskRules(CcyPairRiskRulesObj);
					base.Add(NewRule);
				}
			}
			catch (Exception e)
			{
				MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at CcyPairRiskRulesCollection.CcyPairRiskRulesCollection", e);
			}
		}
		#endregion

		#region Private variables in the incoming JSON messages making up the structure
		private const string STATUS_KEY = "status";
		private const string RESPONSE_OK = "OK";
		private const string CCY_PAIR_RISK_RULES_ARR_KEY = "cpRiskRules"; 
		#endregion
	}

	public class CcyPairRiskRules
	{
		#region Constructors
		/// <summary>
		/// Copies each stored field from another instance field by field; being protected, only
		/// derived types can call it.
		/// </summary>
		protected CcyPairRiskRules(CcyPairRiskRules CcyPairRiskRulesObj)
		{
			this.ccyPairName = CcyPairRiskRulesObj.ccyPairName;
			this.longPositionMaxLimit = CcyPairRiskRulesObj.longPositionMaxLimit;
			this.shortPositionMaxLimit = CcyPairRiskRulesObj.shortPositionMaxLimit;
			this.longPositionMaintenanceLimit = CcyPairRiskRulesObj.longPositionMaintenanceLimit;
			this.shortPositionMaintenanceLimit = CcyPairRiskRulesObj.shortPositionMaintenanceLimit;
			this.unrealizedPnLStopLoss = CcyPairRiskRulesObj.unrealizedPnLStopLoss;
			this.unrealizedPnLTakeProfit = CcyPairRiskRulesObj.unrealizedPnLTakeProfit;
			this.isActive = CcyPairRiskRulesObj.isActive;
			this.riskMode = CcyPairRiskRulesObj.riskMode;
		}

		/// <summary>
		/// Reads the fields in this order; a missing or non-numeric key makes its cast throw, so
		/// fields before it keep their parsed values while later ones stay at their defaults (null,
		/// 0 or false). The failure is logged and the object is still created.
		/// </summary>
		public CcyPairRiskRules(JObject RiskRulesDataCollection)
		{
			try
			{
				this.ccyPairName = (string)RiskRulesDataCollection[CCY_PAIR_KEY];
				this.longPositionMaxLimit = (decimal)RiskRulesDataCollection[MAX_LIMIT_LONG_KEY];
				this.shortPositionMaxLimit = (decimal)RiskRulesDataCollection[MAX_LIMIT_SHORT_KEY];
				this.longPositionMaintenanceLimit = (decimal)RiskRulesDataCollection[MAINT_LIMIT_LONG_KEY];
				this.shortPositionMaintenanceLimit = (decimal)RiskRulesDataCollection[MAINT_LIMIT_SHORT_KEY];
				this.unrealizedPnLStopLoss = (decimal)RiskRulesDataCollection[UPNL_STOP_LOSS_KEY];
				this.unrealizedPnLTakeProfit = (decimal)RiskRulesDataCollection[UPNL_TAKE_PROFIT_KEY];
				this.isActive = (bool)RiskRulesDataCollection[ACTIVE_KEY];
				this.riskMode = (string)RiskRulesDataCollection[RISK_MODE_KEY];
			}
			catch (Exception e)
			{
				MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at CcyPairRiskRules.CcyPairRiskRules", e);
			}
		} 
		#endregion
	
		#region Protected Variables
		//These names are the key values in the incoming JSON message
		private const string CCY_PAIR_KEY = "currencyPair";
		private const string MAX_LIMIT_LONG_KEY ="maxLimitLong";
		private const string MAX_LIMIT_SHORT_KEY = "maxLimitShort";
		private const string MAINT_LIMIT_LONG_KEY = "maintenanceLimitLongValue";
		private const string MAINT_LIMIT_SHORT_KEY = "maintenanceLimitShortValue";
		private const string UPNL_STOP_LOSS_KEY = "uPNLStopLoss";
		private const string UPNL_TAKE_PROFIT_KEY = "uPNLTakeProfit";
		private const string ACTIVE_KEY = "active";
		private const string RISK_MODE_KEY = "riskMode";
		protected string ccyPairName;
		protected decimal longPositionMaxLimit;
		protected decimal shortPositionMaxLimit;
		protected decimal longPositionMaintenanceLimit;
		protected decimal shortPositionMaintenanceLimit;
		protected decimal unrealizedPnLTakeProfit;
		protected decimal unrealizedPnLStopLoss;
		protected bool isActive;
		protected string riskMode;

		#endregion

		#region Public Properties
		public string CcyPairName { get { return this.ccyPairName; } }
        /// <summary>
        /// Returns the Maximum Position limit allowed for a long position
        /// </summary>
		public decimal LongPositionMaxLimit { get { return this.longPositionMaxLimit; } }
		
        /// <summary>
        /// Returns the Maximum Position limit allowed for a short position. 
        /// </summary>
        public decimal ShortPositionMaxLimit { get { return this.shortPositionMaxLimit; } }
		public decimal LongPositionMaintenanceLimit { get { return this.longPositionMaintenanceLimit; } }
		public decimal ShortPositionMaintenanceLimit { get { return this.shortPositionMaintenanceLimit; } }
		public decimal UnrealizedPnLTakeProfitLimit { get { return this.unrealizedPnLTakeProfit; } }
		public decimal UnrealizedPnLStopLossLimit { get { return this.unrealizedPnLStopLoss; } }
		/// <summary>
		/// Uses the larger magnitude of take-profit and stop-loss, signed like the take-profit
		/// value. Example: take-profit 500, stop-loss -200 gives 500 here and -500 from the
		/// stop-loss display limit, so both show the same scale.
		/// </summary>
		public decimal UnrealizedPnLTakeProfitDisplayLimit
		{
			get
			{
				decimal TempDisp = Math.Max(Math.Abs(this.unrealizedPnLTakeProfit), Math.Abs(this.unrealizedPnLStopLoss));
				if (this.unrealizedPnLTakeProfit < 0)
				{
					TempDisp *= -1;
				}
				return TempDisp;
			}
		}
		/// <summary>
		/// Same magnitude as the take-profit display limit, but carrying the sign of the stop-loss
		/// value.
		/// </summary>
		public decimal UnrealizedPnLStopLossDisplayLimit
		{
			get
			{
				decimal TempDisp = Math.Max(Math.Abs(this.unrealizedPnLTakeProfit), Math.Abs(this.unrealizedPnLStopLoss));
				if (this.unrealizedPnLStopLoss < 0)
				{
					TempDisp *= -1;
				}
				return TempDisp;
			}
		}
		/// <summary>
		/// Ratio of the short limit to the long limit, always non-negative; short 2,000,000 and
		/// long 1,000,000 give 2. Either limit being zero returns 1 instead of dividing by zero.
		/// </summary>
		public decimal LongPositionDistributionFactor
		{
			get
			{
				if (this.shortPositionMaxLimit == 0M || this.longPositionMaxLimit == 0M)
				{
					return 1M;
				}
				return Math.Abs(this.ShortPositionMaxLimit / this.longPositionMaxLimit);
			}
		}
		public bool IsActive { get { return this.isActive; } }
		public string RiskMode { get { return this.riskMode; } }
		#endregion
	}

	/// <summary>
	/// Pairs the rule collection with a flag for whether the request succeeded; the collection may
	/// be null or empty.
	/// </summary>
	public class RiskPolicyRulesEventArgs
	{
		#region Private variables
		private bool successful;
		private CcyPairRiskRulesCollection riskRulesCollection;
		#endregion

		#region Public Properties
		public bool RequestSuccessful { get { return this.successful; } }
		public CcyPairRiskRulesCollection CcyPairRiskRulesCollectionObj { get { return this.riskRulesCollection; } }
		#endregion

		#region Constructors
		public RiskPolicyRulesEventArgs(bool Successful, CcyPairRiskRulesCollection RiskRulesCollection)
		{
			this.successful = Successful;
			this.riskRulesCollection = RiskRulesCollection;
		}
		#endregion
	}
}
