/*
 * Declares what a spot/outright RFS entry panel exposes to its trade view. It exposes its amount
 * combo box, tenor date picker and tenor text, the selected currency pair, the dealt currency and
 * a pair-change event, along with calls for setup, layout, MiFID, accounts, trade side and
 * validation.
 */
using PrineLia.UI;
using BrameVan.Portable.GlobalData;
using System;
using System.Windows;
using System.Windows.Controls;
using PrineLia.GlobalData;

namespace PrineLia
{
    public interface IRFSSpotOutrightConfiguration
    {
        FXIComboBox ComboBoxAmount { get; }
        FXITenorDatePicker TenorDatePicker { get; }
        Border TenorDateTextBlockContainer { get; }
        TextBlock TenorDateTextBlock { get; }
        event EventHandler CcyPairChanged;
        string SelectedCcyPair { get; }
        string DealtCcy { get; }
        void InitializePostLogin();
        void ApplyTheme();
        void ApplySettings();

        void RestoreLayout(RFSSpotOutrightTradeViewLayout LayoutObj);
        /// <summary>
        /// Here IsVisible is passed with the control, whereas the swap contract's ConfigMiFID takes
        /// only the control.
        /// </summary>
        void ConfigMiFID(RFSMiFIDControl MiFIDControl, bool IsVisible);
        void LoadAccounts(string SelectedLegalEntity);
        string GetSelectedLegalEntity();
        RFSTradeSides GetTradeSide();
        UI.ValidationResult ValidateInputParameters();
    }
}
