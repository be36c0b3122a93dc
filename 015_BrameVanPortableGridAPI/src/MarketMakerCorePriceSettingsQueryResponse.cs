using System;
using System.Collections.Generic;
using BrameVan.Portable.Utils;
using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Core price settings of one pair: {"status":"OK","cp","pm","mr","sp","sm","sk","aggregationStrategy"}.
    /// A reply that is not "OK", or whose data cannot be read, leaves the data null.
    /// </summary>
    public class MarketMakerCorePriceSettingsQueryResponse : BaseResponse
    {
        public MarketMakerCorePriceSettingsQueryResponse(string JSONMessageText)
            : base(JSONMessageText)
        {
            if (!this.IsSuccessful || this.ResponseDictionary == null)
                return;
            try
            {
                this.CorePriceSettings = new MarketMakerCorePriceSettings(this.ResponseDictionary);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "FX Grid Client API: Exception at MarketMakerCorePriceSettingsQueryResponse.", ex);
            }
        }

        public MarketMakerCorePriceSettings CorePriceSettings { get; private set; }
    }
}
