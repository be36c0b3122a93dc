/*
 * Declares internal types for the risk warehouse code: a record of a rate with slippage and the
 * three connection states the store moves through.
 */
using BrameVan.Portable.Finance;
using BrameVan.Portable.GridAPI;

namespace BrameVan.Common.Data
{
    internal struct PriceWithSlippage
    {
        public bool Computed;
        public RateComponents RateComponentsObj;
        public decimal MarketRateWithSlippage;
    }

    internal enum RiskWareHouseStates
    {
        Connected,
        Disconnected,
        QueryingSettings
    }
}
