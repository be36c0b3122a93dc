/*
 * Turns a market maker pair query reply into a list of pair strings, reading the "cps" array from
 * the dictionary the base class exposes once its constructor has run.
 */
using System;
using System.Collections.Generic;
using BrameVan.Portable.Utils;
using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Market maker currency pairs: {"status":"OK","cps":["EUR/USD",...]}.
    /// A reply that is not "OK", or whose data cannot be read, leaves the data null.
    /// </summary>
    public class MarketMakerCcyPairQueryResponse : BaseResponse
    {
        public MarketMakerCcyPairQueryResponse(string JSONMessageText)
            : base(JSONMessageText)
        {
            if (!this.IsSuccessful || this.ResponseDictionary == null)
                return;
            try
            {
                JArray ccyPairs = (JArray)this.ResponseDictionary["cps"];
                List<string> ccyPairList = new List<string>();
                for (int i = 0; i < ccyPairs.Count; i++)
                {
                    ccyPairList.Add(ccyPairs[i].ToString());
                }
                // Assigned only after every element is copied, so a failure midway leaves
                // CcyPairList null rather than partly filled.
                this.CcyPairList = ccyPairList;
            }
            catch (Exception ex)
            {
                // Failures, such as "cps" not being an array, are logged at debug level and not
                // rethrown.
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "FX Grid Client API: Exception at MarketMakerCcyPairQueryResponse.", ex);
            }
        }

        public List<string> CcyPairList { get; private set; }
    }
}
