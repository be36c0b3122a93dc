/*
 * Declares what a swap RFS entry panel exposes to its trade view. Near and far legs each have a
 * date picker, a tenor text container and block, and an amount combo box, and the panel also
 * exposes a mismatched-swap toggle and a provider grid. It carries the same currency-pair, setup,
 * theme, layout, account, trade-side and validation calls as the spot panel. Also defines the
 * two-valued SkewState enum.
 */
using PrineLia.UI;
using BrameVan.Portable.GlobalData;
using System;
using System.Windows.Controls;

namespace PrineLia
{
    public interface IRFSSwapConfiguration
    {
        Grid ProviderGrid { get; }
        FXITenorDatePicker NearDatePicker { get; }
        Border NearDateTenorTextBlockContainer { get; }
        TextBlock NearDateTenorTextBlock { get; }
        FXIComboBox ComboBoxNearAmount { get; }

        FXITenorDatePicker FarDatePicker { get; }
        Border FarDateTenorTextBlockContainer { get; }
        TextBlock FarDateTenorTextBlock { get; }
        FXIComboBox ComboBoxFarAmount { get; }
        FXIToggleTransparentImageButton ButtonMismatchedSwap { get; }

        event EventHandler CcyPairChanged;
        string SelectedCcyPair { get; }
        string DealtCcy { get; }
        void InitializePostLogin();
        void ConfigMiFID(RFSMiFIDControl MiFIDControl);
        void ApplyTheme();
        void ApplySettings();
        void RestoreLayout(RFSSwapTradeViewLayout LayoutObj);
        /// <summary>
        /// Unlike the spot/outright contract, this one lets callers set the currency pair as well
        /// as read it.
        /// </summary>
        void SetCcyPair(string CcyPair);
        UI.ValidationResult ValidateInputParameters();
        RFSTradeSides GetTradeSide();

        void LoadAccounts(string SelectedLegalEntity);
        string GetSelectedLegalEntity();
    }

    public enum SkewState
    {
        Positive = 0,
        Negative = 1
    }
}
