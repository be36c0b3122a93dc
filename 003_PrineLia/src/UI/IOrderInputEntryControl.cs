/*
 * Declares the internal contract for an order entry control. It handles market-book, benchmark,
 * currency-pair, order-type, reset and keypad input, and raises OrderSubmitRequested. It also
 * covers validation, request-parameter updates, confirmation text and the reset after an order is
 * submitted.
 */
using System;
using BrameVan.Portable.GlobalData;

namespace PrineLia.UI
{
    internal interface IOrderInputEntryControl
    {
        event EventHandler OrderSubmitRequested;

        void HandleMarketBookUpdateAvailable();
        void HandleBenchMarkUpdateAvailable();
        void HandleCurrencyPairChange();
        void HandleOrderTypeSelectionChange();
        void HandleResetButtonClick();
        void ApplySettings();
        string GetDealtCcy();
        double GetControlHeight();
        ValidationResult ValidateInputControls();
        void LoadUI();
        void ClearPrices( );
        void ApplyTheme( );
        void UpdateOrderRequestParameters( );
        void ResetAfterOrderSubmission( );
        string GetOrderConfirmationMessage( );
        void HandleKeyPadCommand( KeypadCommands KeypadCommand );
    }
}
