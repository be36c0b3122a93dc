/*
 * Static checks for order-entry input that return either a bool or an InputValidationResult
 * carrying error and warning text. ValidateAmount is the core amount check. IsValidAmount and
 * ValidateOrderAmount call it, it may hand back a rewritten form of the text passed by ref, and
 * the amount combo box also relies on it. The price checks compare a price with the market bid and
 * offer or with a parent order price. Impossible values produce an error, while off-market prices
 * produce a warning that a user option can suppress. ESPDealingUtils holds the shortcut and
 * grouping decisions that these checks share with the amount combo box.
 */
using BrameVan.Portable.Finance;
using BrameVan.Common.RefData;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls;

namespace PrineLia.UI
{
    public class InputValidator
    {
        /// <summary>
        /// Validates a local copy, so the caller's string is never rewritten; no dialog is shown
        /// and the error code is discarded.
        /// </summary>
        public static bool IsValidAmount(string Amount, string CcyPair)
        {
            string AmountText = Amount;
            string ErrorCode = string.Empty;
            return ValidateAmount(ref AmountText, false, CcyPair, out ErrorCode, null);
        }

        /// <summary>
        /// The checks run in order, and the first failure stops the later ones. A blank text fails,
        /// then a group separator present while grouping is off fails, and only then is the text
        /// passed by ref to Amount.IsValid. That call sets ErrorCode and leaves AppendShortcut to
        /// decide expansion. Callback is attached only when a dialog is actually shown.
        /// </summary>
        public static bool ValidateAmount(ref string AmountText, bool ShowError, string CcyPair, out string ErrorCode, EventHandler<WindowClosedEventArgs> Callback = null)
        {
            bool IsValid = true;
            string ErrorMessage = string.Empty;
            ErrorCode = string.Empty;
            Options UserOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;
            // Null options are handled inside the helper, which returns false for them.
            bool AppendShortcut = ESPDealingUtils.ShouldAppendAutomaticUOMShortcut(UserOptions, CcyPair);
            bool UseThousandSeparator = FormatterBase.Instance.UseThousandSeparator;
            if (string.IsNullOrWhiteSpace(AmountText))
            {
                IsValid = false;
                ErrorCode = "ID_PRICE_TAKING_VALIDATION";
            }

            // Example: with grouping off and "," as the group separator, "1,000" fails here with
            // the generic code before any parsing.
            if (IsValid && !UseThousandSeparator && AmountText.Contains(FormatterBase.Instance.NumberFormatInfoObj.NumberGroupSeparator))
            {
                IsValid = false;
                ErrorCode = "ID_PRICE_TAKING_VALIDATION";
            }

            if (IsValid)
            {
                IsValid = Amount.IsValid(ref AmountText, AppendShortcut, out ErrorCode);
            }

            if (!IsValid)
            {
                // A failure with an empty error code returns false without any dialog, even when
                // ShowError is true.
                if (ShowError && !string.IsNullOrEmpty(ErrorCode))
                {
                    string innerMessage = MessageDisplayUtils.Instance.GetDisplayText(ErrorCode);
                    string appTitle = BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionTitle;
                    FXIAlertWindow fxAlertWindow = new FXIAlertWindow(appTitle, innerMessage, AlertImages.Error);
                    if (Callback != null)
                        fxAlertWindow.Closed += Callback;
                    fxAlertWindow.ShowValidationError(null, ValidationErrorWindowButtons.OK, ValidationErrorWindowButtons.OK);
                }
            }

            return IsValid;
        }

        /// <summary>
        /// Builds an error from the failing code when the amount is invalid. Otherwise it compares
        /// the amount with the pair's maximum order size. Exceeding that maximum gives only a
        /// warning, so the result has IsValid false and HasError false. No maximum is checked when
        /// options are missing or the maximum text is empty.
        /// </summary>
        public static InputValidationResult ValidateOrderAmount(string OrderAmount, string CcyPair, string DealtCcy, decimal MidRate)
        {
            string ErrorMessage = string.Empty;
            string WarningMessage = string.Empty;
            string errCd = string.Empty;

            string AmountText = OrderAmount;
            bool IsValidAmount = ValidateAmount(ref AmountText, false, CcyPair, out errCd, null);
            if (IsValidAmount)
            {
                // Built from the expanded AmountText returned by validation, not the original
                // text.
                Amount amt = new Amount(AmountText, false);
                decimal OrdrAmt = amt.AbsoluteDecimalAmount;
                Options options = (BrameVan.Portable.GlobalData.AppData.OptionsObj as Options);
                if (options != null)
                {
                    FXICcyPairOptions FXIPairoptions = options.FXIOptionsObj.GetFXICcyPairOptions(CcyPair);
                    if (FXIPairoptions != null && !String.IsNullOrEmpty(FXIPairoptions.OrderPanelOptionsObj.MaximumOrderSize))
                    {
                        Amount MaxAmt = new Amount(FXIPairoptions.OrderPanelOptionsObj.MaximumOrderSize);
                        decimal MaxAllowedAmt = MaxAmt.AbsoluteDecimalAmount;

                        // When the dealt currency is the pair's trailing currency, the amount is
                        // divided by the mid rate before comparison. Example: "EURUSD" dealt in
                        // "USD", 1,100,000 at 1.1 compares as 1,000,000. A zero mid rate compares
                        // the amount unconverted.
                        if (CcyPair.EndsWith(DealtCcy) && MidRate != 0)
                        {
                            OrdrAmt = OrdrAmt / MidRate;
                        }

                        if (OrdrAmt > MaxAllowedAmt)
                        {
                            WarningMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_PRICE_GRID_DEALING_SIZE_OVER_LIMIT_MESSAGE1", MaxAmt.AbbreviatedAmount);
                        }
                    }
                }
            }
            else
            {
                ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText(errCd);
            }

            InputValidationResult result = new InputValidationResult(ErrorMessage, WarningMessage);
            return result;
        }

        /// <summary>
        /// A non-positive price is an error worded by order type; other order types get no message.
        /// A buy limit above the offer, or a sell limit below the bid, only warns, and the warning
        /// can be suppressed. A buy stop at or below the offer, or a sell stop at or above the bid,
        /// is an error. A zero rate makes a limit order skip its check but makes a stop order fail
        /// as market rate unavailable. A positive market price is not checked further.
        /// </summary>
        public static InputValidationResult ValidatePrice(decimal Price, decimal BidRate, decimal OfferRate, OrderTypes OrderType, TradeSide TradeSide)
        {
            string ErrorMessage = string.Empty;
            string WarningMessage = string.Empty;

            Options UserOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;

            if (Price <= 0)
            {
                if (OrderType == OrderTypes.LIMIT)
                {
                    ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_LIMIT_PRICE");
                }
                else if (OrderType == OrderTypes.MARKET)
                {
                    ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_MARKET_RATE_UNAVAILABLE");
                }
                else if (OrderType == OrderTypes.STOP)
                {
                    ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_STOP_PRICE");
                }
            }
            else if (TradeSide == TradeSide.BUY)
            {
                if (OrderType == OrderTypes.LIMIT)
                {
                    if (OfferRate != 0 && Price > OfferRate)
                    {
                        if (!UserOptions.ICCOptionsObj.OrderEntryOptionsObj.DisableOffMarketPriceOrderAlert)
                        {
                            WarningMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_BID_GREATER_THAN_OFFER");
                        }
                    }
                }
                else if (OrderType == OrderTypes.STOP)
                {
                    if (OfferRate == 0)
                    {
                        ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_MARKET_RATE_UNAVAILABLE");
                    }
                    else if (Price <= OfferRate)
                    {
                        ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_BID_TRIGGER");
                    }
                }
            }
            else if (TradeSide == TradeSide.SELL)
            {
                if (OrderType == OrderTypes.LIMIT)
                {
                    if (BidRate != 0 && Price < BidRate)
                    {
                        if (!UserOptions.ICCOptionsObj.OrderEntryOptionsObj.DisableOffMarketPriceOrderAlert)
                        {
                            WarningMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_OFFER_LESSER_THAN_BID");
                        }
                    }
                }
                else if (OrderType == OrderTypes.STOP)
                {
                    if (BidRate == 0)
                    {
                        ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_MARKET_RATE_UNAVAILABLE");
                    }
                    else if (Price >= BidRate)
                    {
                        ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_OFFER_TRIGGER");
                    }
                }
            }

            InputValidationResult result = new InputValidationResult(ErrorMessage, WarningMessage);
            return result;
        }

        //to be use for Loop Limit Order from OrderEntry
        public static InputValidationResult ValidateLoopLimitOrderPrice(decimal Price, OrderSides OrderSide, decimal BidRate, decimal OfferRate)
        {
            // Mirrors the limit branch of ValidatePrice, keyed by OrderSides. The non-positive
            // message is built with the side's display name, and a zero bid or offer skips the
            // off-market warning.
            string ErrorMessage = string.Empty;
            string WarningMessage = string.Empty;

            Options UserOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;

            if (Price <= 0)
            {
                ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_LOOP_PRICE", OrderSidesDisplayNameMap.GetDisplayName(OrderSide));
            }
            else if (OrderSide == OrderSides.Buy)// LIMIT BID
            {
                if (OfferRate != 0 && Price > OfferRate)
                {
                    if (!UserOptions.ICCOptionsObj.OrderEntryOptionsObj.DisableOffMarketPriceOrderAlert)
                    {
                        WarningMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_BID_GREATER_THAN_OFFER");
                    }
                }
            }
            else if (OrderSide == OrderSides.Sell)// LIMIT OFFER
            {
                if (BidRate != 0 && Price < BidRate)
                {
                    if (!UserOptions.ICCOptionsObj.OrderEntryOptionsObj.DisableOffMarketPriceOrderAlert)
                    {
                        WarningMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_OFFER_LESSER_THAN_BID");
                    }
                }

            }

            InputValidationResult result = new InputValidationResult(ErrorMessage, WarningMessage);
            return result;
        }

        //for Loop Trigger Order from OrderEntry
        public static InputValidationResult ValidateLoopOrderPrice(decimal Price, OrderSides LoopOrderSide, decimal LoopOrderPrice)
        {
            // Compares the loop leg's price with Price. A buy loop above it, or a sell loop below
            // it, warns with both prices unless warnings are disabled. Only LoopOrderPrice is
            // checked for being positive. Example: a buy loop at 1.3000 against 1.2900 warns.
            string ErrorMessage = string.Empty;
            string WarningMessage = string.Empty;
            Options UserOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;

            if (LoopOrderPrice <= 0)
            {
                ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_LOOP_PRICE", OrderSidesDisplayNameMap.GetDisplayName(LoopOrderSide));
            }
            else if (LoopOrderSide == OrderSides.Buy)
            {
                if (LoopOrderPrice > Price)
                {
                    if (!UserOptions.ICCOptionsObj.OrderEntryOptionsObj.DisableOffMarketPriceOrderAlert)
                    {
                        WarningMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_WARNING_LOOP_BID_PRICE", LoopOrderPrice, Price);
                    }
                }
            }
            else if (LoopOrderSide == OrderSides.Sell)
            {
                if (LoopOrderPrice < Price)
                {
                    if (!UserOptions.ICCOptionsObj.OrderEntryOptionsObj.DisableOffMarketPriceOrderAlert)
                    {
                        WarningMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_WARNING_LOOP_OFFER_PRICE", LoopOrderPrice, Price);
                    }
                }
            }

            InputValidationResult result = new InputValidationResult(ErrorMessage, WarningMessage);
            return result;
        }

        /// <summary>
        /// Produces errors only, never a warning. A buy parent's stop-loss trigger must not exceed
        /// the parent price, and a sell parent's must not be below it; an equal price passes.
        /// Example: a buy parent at 1.2000 with a trigger of 1.2010 fails.
        /// </summary>
        public static InputValidationResult ValidateIfDoneSLTriggerPrice(decimal SLTriggerPrice, decimal ParentOrderPrice, TradeSide TradeSide)
        {
            string ErrorMessage = string.Empty;
            if (SLTriggerPrice <= 0)
            {
                ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_STOP_PRICE");
            }
            else if (TradeSide == TradeSide.BUY)
            {
                if (SLTriggerPrice > ParentOrderPrice)
                {
                    ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_IF_DONE_SL_TRIGGER_BID_RATE");
                }
            }
            else if (TradeSide == TradeSide.SELL)
            {
                if (SLTriggerPrice < ParentOrderPrice)
                {
                    ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_IF_DONE_SL_TRIGGER_OFFER_RATE");
                }
            }

            InputValidationResult result = new InputValidationResult(ErrorMessage, string.Empty);
            return result;
        }

        /// <summary>
        /// The take-profit rule mirrors the stop-loss rule. A buy needs a limit at or above the
        /// parent price, and a sell needs one at or below it, with equality passing.
        /// </summary>
        public static InputValidationResult ValidateIfDoneTPLimitPrice(decimal IfDoneLimitPrice, decimal ParentOrderPrice, TradeSide TradeSide)
        {
            string ErrorMessage = string.Empty;
            if (IfDoneLimitPrice <= 0)
            {
                ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_LIMIT_PRICE");
            }
            else if (TradeSide == TradeSide.BUY)
            {
                if (IfDoneLimitPrice < ParentOrderPrice)
                {
                    ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_IF_DONE_TP_LIMIT_BID_RATE");
                }
            }
            else if (TradeSide == TradeSide.SELL)
            {
                if (IfDoneLimitPrice > ParentOrderPrice)
                {
                    ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_IF_DONE_TP_LIMIT_OFFER_RATE");
                }
            }

            InputValidationResult result = new InputValidationResult(ErrorMessage, string.Empty);
            return result;
        }
    }

    /// <summary>
    /// IsValid is true only when there is neither an error nor a warning. Callers that let a
    /// warning through must test HasError rather than IsValid.
    /// </summary>
    public class InputValidationResult
    {
        /// <summary>
        /// Leaves both messages null and HasWarning false.
        /// </summary>
        public InputValidationResult()
        {
            this.HasError = false;
            this.HasError = false;
            this.IsValid = true;
        }

        public InputValidationResult(string ErrorMessage, string WarningMessage)
        {
            this.ErrorMessage = ErrorMessage;
            this.WarningMessage = WarningMessage;
            // Whitespace-only text counts as no message.
            this.HasError = !string.IsNullOrWhiteSpace(ErrorMessage);
            this.HasWarning = !string.IsNullOrWhiteSpace(WarningMessage);

            this.IsValid = !HasError && !HasWarning;
        }

        public bool IsValid { get; set; }

        public bool HasError { get; set; }

        public bool HasWarning { get; set; }

        public string ErrorMessage { get; set; }

        public string WarningMessage { get; set; }
    }

    public class ESPDealingUtils
    {
        /// <summary>
        /// Returns false for null options, for the disable-unit-shortcuts option, or for a metal
        /// pair; every other pair gets shortcut expansion.
        /// </summary>
        public static bool ShouldAppendAutomaticUOMShortcut(Options UserOptions, string CcyPair)
        {
            if (UserOptions == null || UserOptions.ICCOptionsObj.DisableAutomaticUnitShortcuts)
            {
                return false;
            }

            var data = BrameVan.Portable.GlobalData.AppData.FXIRefDataObj;
            if (BrameVan.Portable.GlobalData.AppData.IsMetalCurrencyPair(CcyPair))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the global options and then applies the same rules as the overload that takes
        /// options.
        /// </summary>
        public static bool ShouldAppendAutomaticUOMShortcut(string CcyPair)
        {
            Options UserOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;
            if (UserOptions == null || UserOptions.ICCOptionsObj.DisableAutomaticUnitShortcuts)
            {
                return false;
            }

            return ShouldAppendAutomaticUOMShortcut(UserOptions, CcyPair);
        }

        /// <summary>
        /// Returns false when grouping is off, or when the text ends with the decimal or group
        /// separator. Example: with "." as the decimal separator, "1234." is not regrouped, so the
        /// user's partial input stays as typed.
        /// </summary>
        public static bool ShouldAddThousandSeparator(string AmountText)
        {
            // Check the existing number format
            return FormatterBase.Instance.UseThousandSeparator &&
                   !AmountText.EndsWith(FormatterBase.Instance.NumberFormatInfoObj.NumberDecimalSeparator) &&
                   !AmountText.EndsWith(FormatterBase.Instance.NumberFormatInfoObj.NumberGroupSeparator);
        }
    }
}
