/*
 * Declares one tier row of market-maker core prices. It has a settable tier number and increment
 * offset, and raises events when its spread is updated or validated. Its two UpdateUI overloads
 * take either tier price data or a tiered price configuration.
 */
using BrameVan.Common.Data.MarketMaker;
using BrameVan.Portable.GridAPI;
using System;
using BrameVan;

namespace PrineLia.MarketMaker.UI
{
    public interface ICorePriceTierControl
    {
        int Tier { get; set; }
        decimal IncrementOffset { get; set; }

        event EventHandler<MarketMakerCorePriceTierSpreadEventArgs> SpreadUpdated;
        event SpreadValidationEventHandler SpreadValidated;

        void InitializePostLogin();

        void Clear();
        void ClearPrices();
        void UpdateUI(CorePricesTierData CorePricesTierDataObj);
        void ApplyTheme();
        void UpdateUI(MarketMakerTieredPricesConfig TieredPricesConfigObj);
        void ApplySettings();
    }
}
