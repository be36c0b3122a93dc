/*
 * Parses an organization's risk warehouse settings from a JSON reply: active policy, supported
 * pairs, the list of policies, skew flag and reporting currency. Each policy parses its own
 * object. Errors are logged, not thrown, so callers always receive an object.
 */
using System;
using System.Collections.Generic;

using BrameVan.Portable.Utils;
using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
	public class RiskWarehouseSettings
	{
		#region Constructors

		/// <summary>
		/// A non-OK status returns with every field at its default (null lists, null strings,
		/// false). Fields are filled in order, so an exception part way through leaves the earlier
		/// ones set and the later ones default. The policy list can hold only the policies parsed
		/// before the failure.
		/// </summary>
		public RiskWarehouseSettings(string JSONMessageText)
		{
			try
			{
				JObject JSONObj = JObject.Parse(JSONMessageText);
				string statusStr = (string)JSONObj[STATUS_KEY];
				if (statusStr != RESPONSE_OK)
				{
					return;
				}
				JObject responseObj = (JObject)JSONObj[ORG_RESPONSE_KEY];

				this.activePolicyName = (string)responseObj[ACTIVE_POLICY_NAME_KEY];

				JArray ccyPairArray = (JArray)responseObj[CCY_PAIR_SUPPORTED_ARR_KEY];
				// ToObject converts each array element to a string; a missing array key makes this
				// line throw.
				this.ccyPairsSupported = ccyPairArray.ToObject<List<string>>();

				this.policies = new List<RiskWareHousePolicy>();
				JArray polArray = (JArray)responseObj[RISK_POLICY_ARR_KEY];
				for (int count = 0; count < polArray.Count; count++)
				{
					RiskWareHousePolicy PolicyObj = new RiskWareHousePolicy((JObject)polArray[count]);
					this.policies.Add(PolicyObj);
				}

				// A missing key throws here, after the policies are already stored, which leaves
				// the reporting currency null.
				this.skewEnabled = (bool)responseObj[SKEW_ENABLED_KEY];
				this.reportingCurrency = (string)responseObj[REPORTING_CURRENCY_KEY];
			}
			catch (Exception e)
			{
				MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at RiskWarehouseSettings.RiskWarehouseSettings", e);
			}
		} 
		#endregion

		#region Private Variables
		private List<string> ccyPairsSupported;
		private List<RiskWareHousePolicy> policies;
		private string activePolicyName;
		private bool skewEnabled;
		private string reportingCurrency;

		//Key names in the incoming JSON messages making up the structure
		private const string STATUS_KEY = "status";
		private const string RESPONSE_OK = "OK";
		private const string ORG_RESPONSE_KEY = "orgSettings";
		private const string ACTIVE_POLICY_NAME_KEY = "activePolicy";
		private const string CCY_PAIR_SUPPORTED_ARR_KEY = "supportedCurrencyPairs";
		private const string RISK_POLICY_ARR_KEY = "riskPolicies";
		private const string SKEW_ENABLED_KEY = "skewEnabled";
		private const string REPORTING_CURRENCY_KEY = "reportingCurrency";
		 
		#endregion

		#region Public Properties
		public List<string> SupportedCcyPairs
		{
			get { return this.ccyPairsSupported; }
			set { this.ccyPairsSupported = value; }
		}
		public List<RiskWareHousePolicy> RiskPolicies { get { return this.policies; } }
		public string ActivePolicyName { get { return this.activePolicyName; } }
		public bool SkewEnabled { get { return this.skewEnabled; } }
		public string ReportingCurrency { get { return this.reportingCurrency; } }
		#endregion
	}

	public class RiskWareHousePolicy
	{
		#region Constructors
		/// <summary>
		/// A null object returns early with both names null and no log entry. A missing key sets
		/// only that name to null.
		/// </summary>
		public RiskWareHousePolicy(JObject PolicyData)
		{
			if (PolicyData == null)
			{
				return;
			}
			try
			{
				this.name = (string)PolicyData[NAME_KEY];
				this.displayName = (string)PolicyData[DISPLAY_NAME_KEY];
			}
			catch (Exception e)
			{
				MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at RiskWareHousePolicy.RRiskWareHousePolicy", e);
			}
		} 
		#endregion

		#region  Private Variables
		private string name;
		private string displayName;

		//Key names in the incoming JSON messages
		private const string NAME_KEY = "policyName";
		private const string DISPLAY_NAME_KEY = "policyDisplayName";
		#endregion

		#region Public Properties
		public string Name { get { return this.name; } }
		public string DisplayName { get { return this.displayName; } }
		#endregion
	}

	public class RiskWarehouseSettingsEventArgs
	{
		#region Constructors

		/// <summary>
		/// Pairs the settings with a success flag; the settings object may be partly filled or
		/// null.
		/// </summary>
		public RiskWarehouseSettingsEventArgs(bool Successful, RiskWarehouseSettings Settings)
		{
			this.successful = Successful;
			this.settings = Settings;
		} 
		#endregion

		#region Private Variables
		private bool successful;
		private RiskWarehouseSettings settings;
		#endregion

		#region Public Properties
		public bool RequestSuccessful { get { return this.successful; } }
		public RiskWarehouseSettings RiskWarehouseSettingsObj { get { return this.settings; } }
		#endregion
	}
}
