using System;
using System.Collections.Generic;
using BrameVan.Portable.Utils;
using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Customer spreads of one pair: {"status":"OK","cp","std":[..]} (see MarketMakerCustomerSpreads).
    /// A reply that is not "OK", or whose data cannot be read, leaves the data null.
    /// </summary>
    public class MarketMakerCustomerSpreadsQueryResponse : BaseResponse
    {
        public MarketMakerCustomerSpreadsQueryResponse(string JSONMessageText)
            : base(JSONMessageText)
        {
            if (!this.IsSuccessful || this.ResponseDictionary == null)
                return;
            try
            {
                this.CustomerSpreads = new MarketMakerCustomerSpreads(this.ResponseDictionary);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "FX Grid Client API: Exception at MarketMakerCustomerSpreadsQueryResponse.", ex);
            }
        }

        public MarketMakerCustomerSpreads CustomerSpreads { get; private set; }
    }
}
