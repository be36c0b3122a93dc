using System;
using System.Collections.Generic;
using BrameVan.Portable.Utils;
using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Tier definitions of one pair: {"status":"OK","cp","td":[..],"minSpEn"} (see MarketMakerCoreTieredPricesSettings).
    /// A reply that is not "OK", or whose data cannot be read, leaves the data null.
    /// </summary>
    public class MarketMakerTieredPricesConfigQueryResponse : BaseResponse
    {
        public MarketMakerTieredPricesConfigQueryResponse(string JSONMessageText)
            : base(JSONMessageText)
        {
            if (!this.IsSuccessful || this.ResponseDictionary == null)
                return;
            try
            {
                this.CoreTieredPricesSettings = new MarketMakerCoreTieredPricesSettings(this.ResponseDictionary);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "FX Grid Client API: Exception at MarketMakerTieredPricesConfigQueryResponse.", ex);
            }
        }

        public MarketMakerCoreTieredPricesSettings CoreTieredPricesSettings { get; private set; }
    }
}
