/*
 * Holds customer spread settings for each provider, parsed from a JSON object, and applies them to
 * incoming RFS quotes. The constructor turns each top-level property into a ProviderSpreadConfig
 * keyed by its provider name. UpdateSpread looks up the quote's provider and passes down the rate
 * basis set through FXRateBasisObj. That provider config then writes the spot and forward-point
 * spreads onto the quote, and the result is logged. FXRateBasisObj should be set before
 * UpdateSpread, because the provider config reads its precision to round the spreads.
 */
using System;
using System.Collections.Generic;
using BrameVan.Portable.Utils;
using BrameVan.Portable.Finance;
using BrameVan.Portable.MathUtils;
using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
    public class CustomerSpreadConfig
    {
        private FXRateBasis fxRateBasisObj;
        private Dictionary<string, ProviderSpreadConfig> providerSpreads = new Dictionary<string, ProviderSpreadConfig>();

        public CustomerSpreadConfig(JObject JSONObject)
        {
            if (JSONObject == null)
            {
                return;
            }
            
            foreach (JProperty propObj in JSONObject.Children<JProperty>())
            {
                ProviderSpreadConfig providerSpreadConfig = new ProviderSpreadConfig(propObj);
                // If two properties give the same provider name, the later one replaces the
                // earlier one, because the indexer overwrites.
                providerSpreads[providerSpreadConfig.Provider] = providerSpreadConfig;
            }
        }

        public void UpdateSpread(RFSQuote RFSQuoteObj, DateTime ValueDate)
        {             
            // A quote without a reference id is left unchanged and nothing is logged.
            if (RFSQuoteObj == null || string.IsNullOrEmpty(RFSQuoteObj.QuoteReferenceId))
            {
                return;
            }

            // For a provider with no configuration, no spread is applied and the quote keeps
            // whatever spread values it already had.
            if (!providerSpreads.ContainsKey(RFSQuoteObj.Provider))
            {
                return;
            }

            // The basis is copied onto the provider config on every call, so a basis assigned here
            // after construction still reaches the rounding done there.
            providerSpreads[RFSQuoteObj.Provider].FXRateBasisObj = fxRateBasisObj;
            providerSpreads[RFSQuoteObj.Provider].UpdateSpread(RFSQuoteObj, ValueDate);
            // Writes a pipe-delimited history record: spot rate, forward points, bid flag,
            // reference id, value date, and then the two customer spreads just written.
            MessageLogger.Instance.LogMessage(MessageLogTypes.HISTORY, LogLevels.INFO,
                "Customer Spread: " 
                + RFSQuoteObj.SpotRate
                + "|"
                + RFSQuoteObj.ForwardPoints.ToString()
                + "|"
                + RFSQuoteObj.IsBid
                + "|"
                + RFSQuoteObj.QuoteReferenceId
                + "|"
                + ValueDate.Date.ToString("yyyy-MM-dd")
                + "|"
                + RFSQuoteObj.CustomerSpotSpread.ToString()
                + "|" 
                + RFSQuoteObj.CustomerFwdPointsSpread.ToString() 
                );
        }

        public FXRateBasis FXRateBasisObj
        {
            get { return fxRateBasisObj; }
            set { fxRateBasisObj = value; }
        }
    }
}
