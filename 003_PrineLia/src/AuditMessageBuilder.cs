/*
 * Turns Order, Trade and RFSRequest objects into AuditMessage entries, whose DisplayTradingEvent
 * and LogMessage text come from MessageDisplayUtils.Instance lookups by resource key. Each
 * GetAuditMessage overload fills the identifying fields only when ReGenerate is false, always sets
 * the display timestamp, then picks a message key and an ordered object array from the trading
 * event and the price or trade type. It either builds the array inline or hands off to a private
 * helper. The helpers share one pattern: work out the counter currency and the side as seen from
 * the dealt currency, format amounts, tenors and rates through FormatterBase.Instance, and put
 * each value at the index the chosen key expects.
 */
using System;
using System.Linq;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.GlobalData;
using BrameVan.Common.GridAPI;
using BrameVan.Portable.Utils;
using BrameVan.Portable.Finance;

namespace PrineLia
{
    /// <summary>
    /// Every member is static and works only from its arguments plus the MessageDisplayUtils and
    /// FormatterBase singletons, so nothing is kept between calls and the methods can be called in
    /// any order.
    /// </summary>
    internal class AuditMessageBuilder
    {
        /// <summary>
        /// Method to return a new AuditMessage instance from an Order instance
        /// </summary>
        /// <param name="OrderObj"></param>
        /// <param name="ReGenerate"> flag to incidcate whether this is being called to regenerate the AuditMessage for LogOn of a new user</param>
        /// <returns></returns>
        public static AuditMessage GetAuditMessage(Order OrderObj, bool ReGenerate = false)
        {
            // A null order yields a null message rather than an empty one, so callers must handle
            // a null result.
            if (OrderObj == null)
            {
                return null;
            }
            AuditMessage objMessage = new AuditMessage();
            // When ReGenerate is true, OrderId, TradeId, TimeStamp, Source, Formatter, Version and
            // the trading-event fields are not set and keep whatever a new AuditMessage starts
            // with. Only DisplayTimeStamp and LogMessage are filled on that path.
            if (ReGenerate == false)
            {
                objMessage.OrderId = OrderObj.OrderId;
                objMessage.TradeId = OrderObj.TransactionId;
                // Worked case: an order with event OrderCancelled and LastModifiedTime set gets
                // LastModifiedTime as its TimeStamp. An OrderSubmitted order keeps TimeSubmitted
                // even if LastModifiedTime is set. DateTime.MinValue serves as the "not set"
                // marker, so an unset modification time falls back to TimeSubmitted.
                objMessage.TimeStamp = OrderObj.TimeSubmitted;
                //For a pending order (order submitted event, but not recieved by fx) changes from the actual display event
                //should not be noted, as the submission time in this case should still be noted from order submitted event
                //This is the requirenment in the actual current fxi
                if (OrderObj.TradingEvent != TradingEvents.OrderSubmitted)
                {
                    if (OrderObj.LastModifiedTime != DateTime.MinValue)
                    {
                        objMessage.TimeStamp = OrderObj.LastModifiedTime;
                    }
                }
                objMessage.CustomerAccount = OrderObj.CustomerAccount;
                objMessage.Trader = OrderObj.CustomerId;
                objMessage.TradingEvent = OrderObj.TradingEvent;
                // For orders the TurboMode argument is always false, so only IsOmsOrder can change
                // the display key. For an OMS order with OrderCancelled, it turns the cancelled
                // label into the rejected one.
                objMessage.DisplayTradingEvent = GetDisplayText(objMessage.TradingEvent, false, OrderObj.IsOmsOrder);
                // Source gets the result of OrderObj.Clone(), while the Trade and RFS overloads
                // store the passed object itself.
                objMessage.Source = OrderObj.Clone();
                objMessage.Formatter = FormatterBase.Instance;
                objMessage.Version = OrderObj.Version;
            }

            //For a pending order (order submitted event, but not recieved by fx) changes from the actual display event
            //should not be noted, as the submission time in this case should still be noted from order submitted event
            //This is the requirenment in the actual current fxi
            objMessage.DisplayTimeStamp = OrderObj.DisplayTimeSubmitted;
            // Same rule as the TimeStamp above, but here the display value is a string, so "not
            // set" means null or empty rather than DateTime.MinValue.
            if (OrderObj.TradingEvent != TradingEvents.OrderSubmitted)
            {
                if (string.IsNullOrEmpty(OrderObj.DisplayLastModifiedTime) == false)
                {
                    objMessage.DisplayTimeStamp = OrderObj.DisplayLastModifiedTime;
                }
            }

            // The counter currency is whichever side of the pair is not dealt. With base EUR and
            // variable USD, dealing EUR gives varCcy USD, and dealing USD gives varCcy EUR.
            CurrencyPair ccyPair = new CurrencyPair(OrderObj.CcyPair);
            string varCcy = string.Empty;
            // The side is taken from the order's own GetBuySellInDealtCurrency, unlike the Trade
            // overload, which flips BuySell itself when the dealt currency is not the base.
            OrderSides displaysSideDealtCcy = OrderObj.GetBuySellInDealtCurrency();
            if (ccyPair.BaseCurrency == OrderObj.DealtCcy)
            {
                varCcy = ccyPair.VariableCurrency;
            }
            else
            {
                varCcy = ccyPair.BaseCurrency;
            }

            // A Sell in dealt-currency terms shows the OFFER text; any other side falls to the BID
            // text.
            string displayBuySell = MessageDisplayUtils.Instance.GetDisplayText(displaysSideDealtCcy == OrderSides.Sell ? "OFFER_TEXT_PROPER_CASE" : "BID_TEXT_PROPER_CASE");
            object[] values = new object[8];
            // Events not named in this switch, and TradeVerified, Rejected and DealerMessage,
            // leave LogMessage unset. Those messages carry only the identifying fields and the
            // display event text.
            switch (OrderObj.TradingEvent)
            {
                case TradingEvents.OrderSubmitted:
                    objMessage.LogMessage = GetOrderSubmissionLogMessage(OrderObj);
                    break;
                case TradingEvents.OrderSubmissionFailed:
                    // Failure events share a six-slot layout: bid/offer text, order amount, dealt
                    // currency, counter currency, the literal SPOT, and the ECN name at index 5.
                    values = new object[6];
                    values.SetValue(displayBuySell, 0);
                    values.SetValue(OrderObj.DisplayOrderAmount, 1);
                    values.SetValue(OrderObj.DealtCcy, 2);
                    values.SetValue(varCcy, 3);
                    values.SetValue("SPOT", 4);
                    values.SetValue(OrderObj.ECNName, 5);
                    objMessage.LogMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_SUBMISSION_FAILED_TRADING_EVENT", values);
                    break;
                case TradingEvents.TradeConfirmationDelay:
                    values = new object[6];
                    values.SetValue(displayBuySell, 0);
                    values.SetValue(OrderObj.DisplayOrderAmount, 1);
                    values.SetValue(OrderObj.DealtCcy, 2);
                    values.SetValue(varCcy, 3);
                    values.SetValue("SPOT", 4);
                    values.SetValue(OrderObj.ECNName, 5);
                    objMessage.LogMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_TRADE_CONFIRMATION_DELAY_EVENT", values);
                    break;
                // Both cancel events report the unfilled amount instead of the order amount, and
                // put CancelledBy at index 5 where the failure cases put the ECN name.
                case TradingEvents.OrderCancelled:
                case TradingEvents.BoOrderCancelled:
                    //Broker Order Cancelled
                    values = new object[6];
                    values.SetValue(displayBuySell, 0);
                    values.SetValue(OrderObj.DisplayUnfilledAmountReceived, 1);
                    values.SetValue(OrderObj.DealtCcy, 2);
                    values.SetValue(varCcy, 3);
                    string displayExecutionStrategyType1 = "SPOT";
                    values.SetValue(displayExecutionStrategyType1, 4);
                    values.SetValue(OrderObj.CancelledBy, 5);

                    //Unsolicited cancel for an oms order :  Compliance Officer/Broker Cancelled your {4} {0} [{1} {2} to {3}] Order. 
                    //Please contact support if you have any questions.
                    //non oms order : Broker Cancelled your {0} [{1} {2} to {3}] Order. Please contact support if 
                    //you have any questions.
                    string actionId1 = string.Empty; 
                    // Key choice: an OMS order with plain OrderCancelled gets the OMS key, with
                    // its unsolicited variant when UnsolicitedCancellation is set. A
                    // BoOrderCancelled event, or any non-OMS order, gets the ordinary cancelled
                    // key or its unsolicited variant. So a BoOrderCancelled on an OMS order still
                    // uses the non-OMS text.
                    if (OrderObj.IsOmsOrder && OrderObj.TradingEvent == TradingEvents.OrderCancelled)
                    {
                        actionId1 = "ID_OMS_ORDER_CANCELLED_TRADING_EVENT";
                        if (OrderObj.UnsolicitedCancellation)
                        {
                            actionId1 = "ID_UNSOLICITED_OMS_ORDER_CANCELLED_TRADING_EVENT";
                        }
                    }
                    else
                    {
                        actionId1 = "ID_ORDER_CANCELLED_TRADING_EVENT";
                        if (OrderObj.UnsolicitedCancellation)
                        {
                            actionId1 = "ID_UNSOLICITED_ORDER_CANCELLED_TRADING_EVENT";
                        }
                    }
                    objMessage.LogMessage = MessageDisplayUtils.Instance.GetDisplayText(actionId1, values);
                    break;
                // Cancellation failure reuses the cancel layout with the unfilled amount, but puts
                // the ECN name rather than CancelledBy at index 5.
                case TradingEvents.OrderCancellationFailed:
                    values = new object[6];
                    values.SetValue(displayBuySell, 0);
                    values.SetValue(OrderObj.DisplayUnfilledAmountReceived, 1);
                    values.SetValue(OrderObj.DealtCcy, 2);
                    values.SetValue(varCcy, 3);
                    string displayExecutionStrategyType2 = "SPOT";
                    values.SetValue(displayExecutionStrategyType2, 4);
                    values.SetValue(OrderObj.ECNName, 5);
                    objMessage.LogMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_CANCELLATION_FAILED_TRADING_EVENT", values);
                    break;
                case TradingEvents.OrderUpdated:
                    // Updates carry no side or rate: new amount, dealt currency, counter currency,
                    // then the original amount at index 3 so the text can show before and after.
                    values = new object[4];
                    values.SetValue(OrderObj.DisplayOrderAmount, 0);
                    values.SetValue(OrderObj.DealtCcy, 1);
                    values.SetValue(varCcy, 2);
                    values.SetValue(OrderObj.DisplayOriginalAmount, 3);
                    objMessage.LogMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_UPDATEDED_TRADING_EVENT", values);
                    break;
                case TradingEvents.OrderPending:
                    // Market-range orders show the market rate in the rate slot, and all other
                    // strategies show the order price.
                    string displayRate1 = OrderObj.DisplayPrice;
                    if (OrderObj.ExecutionStrategyType == OrderTypes.MKTRange)
                    {
                        displayRate1 = OrderObj.DisplayMarketRate;
                    }
                    values = new object[8];
                    values.SetValue(displayBuySell, 0);
                    values.SetValue(OrderObj.DisplayOrderAmount, 1);
                    values.SetValue(OrderObj.DealtCcy, 2);
                    values.SetValue(varCcy, 3);
                    values.SetValue(displayRate1, 4);
                    // Filled, unfilled and pending amounts are formatted here from raw values
                    // using the dealt currency. The other slots use the order's own pre-formatted
                    // Display strings.
                    values.SetValue(FormatterBase.Instance.GetFormattedAmount(OrderObj.FilledAmountReceived, OrderObj.DealtCcy), 5);
                    values.SetValue(FormatterBase.Instance.GetFormattedAmount(OrderObj.UnfilledAmountReceived, OrderObj.DealtCcy), 6);
                    values.SetValue(FormatterBase.Instance.GetFormattedAmount(OrderObj.PendingAmount, OrderObj.DealtCcy), 7);
                    objMessage.LogMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_PENDING_TRADING_EVENT", values);
                    break;
                case TradingEvents.OrderAmended:
                    objMessage.LogMessage = GetOrderAmendedLogMessage(OrderObj);
                    break;
                case TradingEvents.TradeVerified:
                    break;
                case TradingEvents.Rejected:
                    break;
                case TradingEvents.DealerMessage:
                    break;
            }
            return objMessage;
        }

        /// <summary>
        /// method to generate a new AuditMessage instance from a trade instance
        /// </summary>
        /// <param name="TradeObj"></param>
        /// <param name="ReGenerate"></param>
        /// <returns></returns>
        public static AuditMessage GetAuditMessage(Trade TradeObj, bool ReGenerate = false)
        {
            if (TradeObj == null)
            {
                return null;
            }
            //far leg trades for swaps should not create a Log entry
            if ((TradeObj.TradeType == TradeTypes.FixedSwaps || TradeObj.TradeType == TradeTypes.FloatSwaps) && TradeObj.IsFarLegTrade == true)
            {
                return null;
            }

            AuditMessage objMessage = new AuditMessage();
            // As in the order overload, regeneration leaves the identifying fields, Maker and
            // Source at their defaults and only refreshes the display timestamp and LogMessage.
            if (ReGenerate == false)
            {
                objMessage.OrderId = TradeObj.OrderId;
                objMessage.TradeId = TradeObj.TradeId;
                objMessage.TradingEvent = TradeObj.TradingEvent;
                // The trade's IsFullAmountTrade flag goes into GetDisplayText's TurboMode
                // parameter. For TradeIndication and the RFS events, that flag picks the
                // RFS_TURBO_ label key.
                objMessage.DisplayTradingEvent = GetDisplayText(objMessage.TradingEvent, TradeObj.IsFullAmountTrade);
                objMessage.TimeStamp = TradeObj.ExecutionTime;
                objMessage.CustomerAccount = TradeObj.CustomerAccount;
                objMessage.Trader = TradeObj.Trader;
                // Maker is stored as localized text, not as the boolean, so a Maker trade gets the
                // MAKER text and every other trade the TAKER text.
                objMessage.Maker = MessageDisplayUtils.Instance.GetDisplayText(TradeObj.Maker == true ? "MAKER_TEXT_PROPER_CASE" : "TAKER_TEXT_PROPER_CASE");
                objMessage.Source = TradeObj;
                objMessage.Formatter = FormatterBase.Instance;
            }
            objMessage.DisplayTimeStamp = TradeObj.DisplayExecutionTime;

            // Worked case with base EUR and variable USD: a Buy dealt in EUR shows Buy with
            // counter currency USD. A Buy dealt in USD flips to Sell with counter currency EUR, so
            // the side always reads from the dealt currency's point of view.
            OrderSides displaysSideDealtCcy = OrderSides.Buy;
            CurrencyPair ccyPair = new CurrencyPair(TradeObj.CcyPair);
            string varCcy = string.Empty;

            if (ccyPair.BaseCurrency == TradeObj.DealtCcy)
            {
                displaysSideDealtCcy = TradeObj.BuySell;
                varCcy = ccyPair.VariableCurrency;
            }
            else
            {
                displaysSideDealtCcy = TradeObj.BuySell == OrderSides.Buy ? OrderSides.Sell : OrderSides.Buy;
                varCcy = ccyPair.BaseCurrency;
            }

            // The Rejected flag is checked before the event, so a rejected trade never reaches the
            // event-specific layouts. Non-rejected trades with an event other than the four
            // handled below get no LogMessage.
            if (TradeObj.Rejected == false)
            {
                if (TradeObj.TradingEvent == TradingEvents.TradeVerified)
                {
                    // Verified trades use eleven slots, adding the order amount at index 2 and the
                    // order transaction id at index 6 alongside the dealt amount and the
                    // counterparty details.
                    object[] values = new object[11];
                    values.SetValue(Converter.ConvertToString(displaysSideDealtCcy), 0);
                    values.SetValue(TradeObj.DisplayDealtAmount, 1);
                    values.SetValue(TradeObj.DisplayOrderAmount, 2);
                    values.SetValue(TradeObj.DealtCcy, 3);
                    // The counter amount is the term amount when the base currency is dealt and
                    // the base amount otherwise, so it is always in varCcy.
                    values.SetValue(ccyPair.BaseCurrency == TradeObj.DealtCcy ? TradeObj.DisplayTermAmount : TradeObj.DisplayBaseAmount, 4);
                    values.SetValue(varCcy, 5);
                    values.SetValue(TradeObj.OrderTransactionId, 6);
                    values.SetValue(TradeObj.DisplayValueDate, 7);
                    values.SetValue(TradeObj.CounterParty, 8);
                    values.SetValue(TradeObj.CounterPartyAccount, 9);
                    values.SetValue(TradeObj.CptyTradeId, 10);
                    objMessage.LogMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_TRADE_VERIFIED_TRADING_EVENT", values);
                }
                else if (TradeObj.TradingEvent == TradingEvents.TradeIndication)
                {
                    // Swap indications use the two-leg builder. Far-leg swap trades never get this
                    // far because of the early return above.
                    if (TradeObj.TradeType == TradeTypes.FixedSwaps || TradeObj.TradeType == TradeTypes.FloatSwaps)
                    {
                        objMessage.LogMessage = GetRFSSwapTradeVerifiedLogMessage(TradeObj);
                    }
                    else
                    {
                        // Non-swap indications drop the order amount and use the trade's own
                        // TradeId at index 5 where the verified layout uses the order transaction
                        // id.
                        object[] values = new object[10];
                        values.SetValue(Converter.ConvertToString(displaysSideDealtCcy), 0);
                        values.SetValue(TradeObj.DisplayDealtAmount, 1);
                        values.SetValue(TradeObj.DealtCcy, 2);
                        values.SetValue(ccyPair.BaseCurrency == TradeObj.DealtCcy ? TradeObj.DisplayTermAmount : TradeObj.DisplayBaseAmount, 3);
                        values.SetValue(varCcy, 4);
                        values.SetValue(TradeObj.TradeId, 5);
                        values.SetValue(TradeObj.DisplayValueDate, 6);
                        values.SetValue(TradeObj.CounterParty, 7);
                        values.SetValue(TradeObj.CounterPartyAccount, 8);
                        values.SetValue(TradeObj.CptyTradeId, 9);
                        objMessage.LogMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_RFS_TRADE_VERIFIED_TRADING_EVENT", values);
                    }
                }
                else if (TradeObj.TradingEvent == TradingEvents.TradeCancelled)
                {
                    // Cancelled trades show trade and value dates but no counter amount or
                    // counterparty.
                    object[] values = new object[6]; 
                    values.SetValue(Converter.ConvertToString(displaysSideDealtCcy), 0);
                    values.SetValue(TradeObj.DisplayDealtAmount, 1);
                    values.SetValue(TradeObj.DealtCcy, 2);
                    values.SetValue(varCcy, 3);
                    values.SetValue(TradeObj.DisplayTradeDate, 4);
                    values.SetValue(TradeObj.DisplayValueDate, 5);
                    objMessage.LogMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_TRADE_CANCELLED_TRADING_EVENT", values);
                }
                else if (TradeObj.TradingEvent == TradingEvents.RFSTradeCancelled)
                {
                    // The RFS cancellation text is given only the trade id.
                    object[] values = new object[1]; 
                    values.SetValue(TradeObj.TradeId, 0);
                    objMessage.LogMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_RFS_TRADE_CANCELLED_TRADING_EVENT", values);
                }
            }
            else
            {
                // The rejected layout ends with the counterparty at index 6 and the RejectReason
                // at index 7. It uses the same RFS rejected key for every rejected trade.
                object[] values = new object[8];
                values.SetValue(Converter.ConvertToString(displaysSideDealtCcy), 0);
                values.SetValue(TradeObj.DisplayDealtAmount, 1);
                values.SetValue(TradeObj.DealtCcy, 2);
                values.SetValue(varCcy, 3);
                values.SetValue(TradeObj.DisplayValueDate, 4);
                values.SetValue(TradeObj.TradeId, 5);
                values.SetValue(TradeObj.CounterParty, 6);
                values.SetValue(TradeObj.RejectReason, 7);
                objMessage.LogMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_RFS_TRADE_REJECTED_TRADING_EVENT", values);
            }
            return objMessage;
        }

        /// <summary>
        /// method to generate a new AuditMessage instance from a RFSRequest instance
        /// </summary>
        /// <param name="RFSRequestObj"></param>
        /// <param name="ReGenerate"></param>
        /// <returns></returns>
        internal static AuditMessage GetAuditMessage(RFSRequest RFSRequestObj, bool ReGenerate = false)
        {
            AuditMessage objMessage = new AuditMessage();
            if (ReGenerate == false)
            {
                // RFS entries carry no order id: the request's TransactionId fills TradeId and
                // Version is fixed at 1.
                objMessage.OrderId = string.Empty;
                //Trade Id = Request Id
                objMessage.TradeId = RFSRequestObj.TransactionId;
                objMessage.TimeStamp = RFSRequestObj.TimeStamp;
                objMessage.CustomerAccount = RFSRequestObj.CustomerAccount;
                objMessage.Trader = RFSRequestObj.CustomerId;
                objMessage.TradingEvent = RFSRequestObj.TradingEvent;
                // Here TurboMode is the request's own flag, so turbo requests get the RFS_TURBO_
                // display label for every RFS event except RFSTradeCancelled.
                objMessage.DisplayTradingEvent = GetDisplayText(objMessage.TradingEvent, RFSRequestObj.TurboMode);
                objMessage.Source = RFSRequestObj;
                objMessage.Formatter = FormatterBase.Instance;
                objMessage.Version = 1;
            }

            objMessage.DisplayTimeStamp = RFSRequestObj.DisplayTimeStamp;

            // Events outside these seven, for example RFSTradeRejected, get a display label from
            // GetDisplayText but no LogMessage.
            switch (RFSRequestObj.TradingEvent)
            {
                case TradingEvents.RFSSubmitted:
                    objMessage.LogMessage = GetRFSSubmittedLogMessage(RFSRequestObj);
                    break;

                case TradingEvents.RFSSubmissionFailed:
                    objMessage.LogMessage = GetRFSSubmissionFailedLogMessage(RFSRequestObj);
                    break;

                case TradingEvents.RFSWithdrawn:
                    objMessage.LogMessage = GetRFSWithdrawnLogMessage(RFSRequestObj);
                    break;

                case TradingEvents.RFSExpired:
                    objMessage.LogMessage = GetRFSExpiredLogMessage(RFSRequestObj);
                    break;

                case TradingEvents.RFSTradeRequestSubmitted:
                    objMessage.LogMessage = GetRFSTradeRequestSubmittedLogMessage(RFSRequestObj);
                    break;

                case TradingEvents.RFSTradeRequestFailed:
                    objMessage.LogMessage = GetRFSTradeRequestFailedLogMessage(RFSRequestObj);
                    break;

                case TradingEvents.RFSTradeConfirmationDelay:
                    objMessage.LogMessage = GetRFSTradeConfirmationDelayedLogMessage(RFSRequestObj);
                    break;
            }
            return objMessage;
        }

        /// <summary>
        /// Spot and Forwards requests get a seven-slot single-leg message that includes the
        /// provider and accepted price. Fixed and float swaps get an eleven-slot two-leg message.
        /// Any other price type returns an empty string.
        /// </summary>
        private static string GetRFSTradeConfirmationDelayedLogMessage(RFSRequest RFSRequestObj)
        {
            string retVal = string.Empty;
            // A missing request or missing TradeRequest yields an empty string, since the side,
            // currencies, provider and price all come from TradeRequest.
            if (RFSRequestObj == null || RFSRequestObj.TradeRequest == null)
            {
                return retVal;
            }

            // The tenor text wins when present. Otherwise the formatted ValueDate is used, but
            // only when a formatter exists; without one the tenor stays null or empty.
            string displayTenor = RFSRequestObj.RFSPriceRequestObj.Tenor;
            string dealtAmountStr = string.Empty;
            FormatterBase formatter = FormatterBase.Instance;
            if (formatter != null)
            {
                dealtAmountStr = formatter.GetFormattedAmount(RFSRequestObj.RFSPriceRequestObj.DealtAmount,
                    RFSRequestObj.RFSPriceRequestObj.DealtCcy);
                if (string.IsNullOrEmpty(displayTenor))
                {
                    displayTenor = formatter.GetFormattedDate(RFSRequestObj.RFSPriceRequestObj.ValueDate);
                }
            }

            // Amounts and tenors come from RFSPriceRequestObj, while currencies, side, provider
            // and accepted price come from TradeRequest.
            CurrencyPair ccyPair = new CurrencyPair(RFSRequestObj.TradeRequest.CcyPair);
            string varCcy = ccyPair.BaseCurrency == RFSRequestObj.TradeRequest.DealtCcy ? ccyPair.VariableCurrency : ccyPair.BaseCurrency;

            string rate = string.Empty;

            if (RFSRequestObj.RFSPriceRequestObj.PriceType == TradeTypes.Spot || RFSRequestObj.RFSPriceRequestObj.PriceType == TradeTypes.Forwards)
            {
                // The third GetFormattedPrice argument is true for this single-leg branch and
                // false for the swap branch below.
                rate = formatter.GetFormattedPrice(RFSRequestObj.TradeRequest.AcceptedPrice, RFSRequestObj.TradeRequest.CcyPair, true);

                object[] values = new object[7];
                values.SetValue(RFSTradeSidesDisplayNameMap.GetDisplayName(RFSRequestObj.TradeRequest.GetBuySellInDealtCurrency()), 0);
                values.SetValue(dealtAmountStr, 1);
                values.SetValue(RFSRequestObj.TradeRequest.DealtCcy, 2);
                values.SetValue(varCcy, 3);
                values.SetValue(displayTenor, 4);
                values.SetValue(RFSRequestObj.TradeRequest.Provider, 5);
                values.SetValue(rate, 6);
                retVal = MessageDisplayUtils.Instance.GetDisplayText("ID_TRADE_CONFIRMATION_DELAYED_BLOTTER_MESSAGE", values);
            }
            else if (RFSRequestObj.RFSPriceRequestObj.PriceType == TradeTypes.FixedSwaps || RFSRequestObj.RFSPriceRequestObj.PriceType == TradeTypes.FloatSwaps)
            {
                string tradeSide = string.Empty;
                string tradesSideDealtCcy = string.Empty;
                string farDealtAmountStr = string.Empty;

                // Worked case with base EUR and variable USD: a Buy dealt in EUR gives near side
                // Sell and far side Buy. A Buy dealt in USD flips both to near Buy and far Sell.
                // The two legs always show opposite sides.
                CurrencyPair cp = new CurrencyPair(RFSRequestObj.TradeRequest.CcyPair);

                //final first leg flipping
                RFSTradeSides tradeSideFinal = RFSRequestObj.TradeRequest.TradeSide == RFSTradeSides.Buy ? RFSTradeSides.Sell : RFSTradeSides.Buy;
                RFSTradeSides tradeSideDealCcyFinal = RFSRequestObj.TradeRequest.TradeSide;
                //if the dealt ccy is the variable ccy of this ccyPair, then flip to get values on basis of this ccy
                if (cp.VariableCurrency == RFSRequestObj.TradeRequest.DealtCcy)
                {
                    tradeSideFinal = tradeSideFinal == RFSTradeSides.Buy ? RFSTradeSides.Sell : RFSTradeSides.Buy;
                    tradeSideDealCcyFinal = tradeSideDealCcyFinal == RFSTradeSides.Buy ? RFSTradeSides.Sell : RFSTradeSides.Buy;
                }

                //get display values for the trade side for first leg
                tradeSide = RFSTradeSidesDisplayNameMap.GetDisplayName(tradeSideFinal);
                tradesSideDealtCcy = RFSTradeSidesDisplayNameMap.GetDisplayName(tradeSideDealCcyFinal);

                // The counter currency for the swap text is the non-dealt side of the pair, the
                // same rule as varCcy above.
                string termCcy = cp.BaseCurrency == RFSRequestObj.TradeRequest.DealtCcy ? cp.VariableCurrency : cp.BaseCurrency;

                string firstLegTenor = RFSRequestObj.RFSPriceRequestObj.Tenor;
                string farTenor = RFSRequestObj.RFSPriceRequestObj.FarTenor;

                string farLegRate = string.Empty;

                if (formatter != null)
                {
                    farDealtAmountStr = formatter.GetFormattedAmount(RFSRequestObj.RFSPriceRequestObj.FarDealtAmount, RFSRequestObj.RFSPriceRequestObj.DealtCcy);
                    farLegRate = formatter.GetFormattedPrice(RFSRequestObj.TradeRequest.AcceptedPrice, RFSRequestObj.TradeRequest.CcyPair, false);
                }

                // The swap branch falls back to dates only when the date is not DateTime.MinValue,
                // so a missing tenor with no date stays null or empty.
                if (string.IsNullOrEmpty(firstLegTenor))
                {
                    if (RFSRequestObj.RFSPriceRequestObj.ValueDate != DateTime.MinValue)
                    {
                        firstLegTenor = formatter.GetFormattedDate(RFSRequestObj.RFSPriceRequestObj.ValueDate);
                    }
                }

                if (string.IsNullOrEmpty(farTenor))
                {
                    if (RFSRequestObj.RFSPriceRequestObj.FarValueDate != DateTime.MinValue)
                    {
                        farTenor = formatter.GetFormattedDate(RFSRequestObj.RFSPriceRequestObj.FarValueDate);
                    }
                }


                // Slot layout: near side, near amount, dealt currency, near tenor, far side, far
                // amount, dealt currency again, far tenor, counter currency, provider, and the
                // accepted price at index 10.
                object[] values = new object[11];
                values.SetValue(tradeSide, 0);
                values.SetValue(dealtAmountStr, 1);
                values.SetValue(RFSRequestObj.TradeRequest.DealtCcy, 2);
                values.SetValue(firstLegTenor, 3);
                values.SetValue(tradesSideDealtCcy, 4);
                values.SetValue(farDealtAmountStr, 5);
                values.SetValue(RFSRequestObj.TradeRequest.DealtCcy, 6);
                values.SetValue(farTenor, 7);
                values.SetValue(termCcy, 8);
                values.SetValue(RFSRequestObj.TradeRequest.Provider, 9);
                values.SetValue(farLegRate, 10);

                retVal = MessageDisplayUtils.Instance.GetDisplayText("ID_RFS_SWAP_TRADE_CONFIRMATION_DELAYED_BLOTTER_MESSAGE", values);
            }

            return retVal;
        }

        /// <summary>
        /// Failed trade requests use the same builders as submitted ones and differ only in the
        /// message key.
        /// </summary>
        private static string GetRFSTradeRequestFailedLogMessage(RFSRequest RFSRequestObj)
        {
            string retVal = string.Empty;
            if (RFSRequestObj.RFSPriceRequestObj.PriceType == TradeTypes.FixedSwaps || RFSRequestObj.RFSPriceRequestObj.PriceType == TradeTypes.FloatSwaps)
            {
                retVal = GetRFSSwapTradeRequestLogMessage(RFSRequestObj, "ID_RFS_TRADE_REQUEST_SUBMISSION_FAILED_TRADING_EVENT_SWAP");
            }
            else
            {
                retVal = GetRFSTradeRequestLogMessage(RFSRequestObj, "ID_RFS_TRADE_REQUEST_SUBMISSION_FAILED_TRADING_EVENT");
            }

            return retVal;
        }

        /// <summary>
        /// Fixed and float swaps get the two-leg trade-request text; every other price type gets
        /// the single-leg text with a rate.
        /// </summary>
        private static string GetRFSTradeRequestSubmittedLogMessage(RFSRequest RFSRequestObj)
        {
            string retVal = string.Empty;
            if (RFSRequestObj.RFSPriceRequestObj.PriceType == TradeTypes.FixedSwaps || RFSRequestObj.RFSPriceRequestObj.PriceType == TradeTypes.FloatSwaps)
            {
                retVal = GetRFSSwapTradeRequestLogMessage(RFSRequestObj, "ID_RFS_TRADE_REQUEST_SUBMITTED_TRADING_EVENT_SWAP");
            }
            else
            {
                retVal = GetRFSTradeRequestLogMessage(RFSRequestObj, "ID_RFS_TRADE_REQUEST_SUBMITTED_TRADING_EVENT");
            }

            return retVal;
        }

        /// <summary>
        /// Swaps use the price-request builder, which shows both legs. Other types use
        /// GetRFSRequestLogMessage with a turbo-specific key.
        /// </summary>
        private static string GetRFSSubmittedLogMessage(RFSRequest RFSRequestObj)
        {
            string retVal = string.Empty;
            if (RFSRequestObj.RFSPriceRequestObj.PriceType == TradeTypes.FixedSwaps || RFSRequestObj.RFSPriceRequestObj.PriceType == TradeTypes.FloatSwaps)
            {
                retVal = GetRFSSwapPriceRequestLogMessage(RFSRequestObj, "ID_RFS_SUBMITTED_SWAP");
            }
            else
            {
                // The turbo flag picks the key here and is also passed on so that the side slot is
                // blanked.
                string actionId = RFSRequestObj.TurboMode ? "ID_RFS_TURBO_SUBMITTED_SPOT" : "ID_RFS_SUBMITTED_SPOT";
                retVal = GetRFSRequestLogMessage(RFSRequestObj, actionId, RFSRequestObj.TurboMode);
            }

            return retVal;
        }

        /// <summary>
        /// Same split as submission, with failure keys.
        /// </summary>
        private static string GetRFSSubmissionFailedLogMessage(RFSRequest RFSRequestObj)
        {
            string retVal = string.Empty;
            if (RFSRequestObj.RFSPriceRequestObj.PriceType == TradeTypes.FixedSwaps || RFSRequestObj.RFSPriceRequestObj.PriceType == TradeTypes.FloatSwaps)
            {
                retVal = GetRFSSwapPriceRequestLogMessage(RFSRequestObj, "ID_RFS_SUBMISSION_FAILED_SWAP");
            }
            else
            {
                string actionId = RFSRequestObj.TurboMode ? "ID_RFS_TURBO_SUBMISSION_FAILED_SPOT" : "ID_RFS_SUBMISSION_FAILED_SPOT";
                retVal = GetRFSRequestLogMessage(RFSRequestObj, actionId, RFSRequestObj.TurboMode);
            }

            return retVal;
        }

        private static string GetRFSExpiredLogMessage(RFSRequest RFSRequestObj)
        {
            string retVal = string.Empty;
            if (RFSRequestObj.RFSPriceRequestObj.PriceType == TradeTypes.FixedSwaps || RFSRequestObj.RFSPriceRequestObj.PriceType == TradeTypes.FloatSwaps)
            {
                // Expired and withdrawn swaps use the withdraw builder, which merges both legs'
                // sides into one slot. Submitted and failed swaps use the price-request builder,
                // which gives each leg its own side slot.
                retVal = GetRFSSwapPriceWithdrawLogMessage(RFSRequestObj, "ID_RFS_REQUEST_EXPIRED_SWAP");
            }
            else
            {
                string actionId = RFSRequestObj.TurboMode ? "ID_RFS_TURBO_REQUEST_EXPIRED_SPOT" : "ID_RFS_REQUEST_EXPIRED_SPOT";
                retVal = GetRFSRequestLogMessage(RFSRequestObj, actionId, RFSRequestObj.TurboMode);
            }

            return retVal;
        }

        /// <summary>
        /// Same split as expiry, with withdrawn keys.
        /// </summary>
        private static string GetRFSWithdrawnLogMessage(RFSRequest RFSRequestObj)
        {
            string retVal = string.Empty;
            if (RFSRequestObj.RFSPriceRequestObj.PriceType == TradeTypes.FixedSwaps || RFSRequestObj.RFSPriceRequestObj.PriceType == TradeTypes.FloatSwaps)
            {
                retVal = GetRFSSwapPriceWithdrawLogMessage(RFSRequestObj, "ID_RFS_REQUEST_WITHDRAWN_SWAP");
            }
            else
            {
                string actionId = RFSRequestObj.TurboMode ? "ID_RFS_TURBO_REQUEST_WITHDRAWN_SPOT" : "ID_RFS_REQUEST_WITHDRAWN_SPOT";
                retVal = GetRFSRequestLogMessage(RFSRequestObj, actionId, RFSRequestObj.TurboMode);
            }

            return retVal;
        }

        /// <summary>
        /// construct the blotter message for Submitted, Submission Failed , and Withdrawn for a spot RFS request
        /// </summary>
        /// <param name="RFSRequestObj"></param>
        /// <param name="MsgKey"></param>
        /// <param name="TurboMode"></param>
        /// <returns></returns>
        private static string GetRFSRequestLogMessage(RFSRequest RFSRequestObj, string MsgKey, bool TurboMode = false)
        {
            string retVal = string.Empty;
            string dealtAmountStr = string.Empty;
            string displayTenor = RFSRequestObj.RFSPriceRequestObj.Tenor;

            FormatterBase formatter = FormatterBase.Instance;
            if (formatter != null)
            {
                dealtAmountStr = formatter.GetFormattedAmount(RFSRequestObj.RFSPriceRequestObj.DealtAmount, RFSRequestObj.RFSPriceRequestObj.DealtCcy);
                if (string.IsNullOrEmpty(displayTenor))
                {
                    // Unlike the swap builders, this fallback does not test for DateTime.MinValue,
                    // so an unset ValueDate is still formatted.
                    displayTenor = formatter.GetFormattedDate(RFSRequestObj.RFSPriceRequestObj.ValueDate);
                }
            }

            object[] values = new object[5];
            values.SetValue(RFSRequestObj.RFSPriceRequestObj.CcyPair, 0);
            values.SetValue(RFSRequestObj.RFSPriceRequestObj.DealtCcy, 1);
            // Turbo requests get an empty string in the side slot, so the text shows no side for
            // them.
            values.SetValue(TurboMode ? string.Empty : RFSTradeSidesDisplayNameMap.GetDisplayName(RFSRequestObj.RFSPriceRequestObj.TradeSide), 2);
            values.SetValue(dealtAmountStr, 3);
            values.SetValue(displayTenor, 4);
            retVal = MessageDisplayUtils.Instance.GetDisplayText(MsgKey, values);

            return retVal;
        }

        /// <summary>
        /// A missing request or TradeRequest yields an empty string.
        /// </summary>
        private static string GetRFSTradeRequestLogMessage(RFSRequest RFSRequestObj, string MsgKey)
        {
            string retVal = string.Empty;
            if (RFSRequestObj == null || RFSRequestObj.TradeRequest == null)
            {
                return retVal;
            }

            string dealtAmountStr = string.Empty;
            string displayTenor = RFSRequestObj.RFSPriceRequestObj.Tenor;

            FormatterBase formatter = FormatterBase.Instance;
            if (formatter != null)
            {
                dealtAmountStr = formatter.GetFormattedAmount(RFSRequestObj.RFSPriceRequestObj.DealtAmount,
                    RFSRequestObj.RFSPriceRequestObj.DealtCcy);
                if (string.IsNullOrEmpty(displayTenor))
                {
                    displayTenor = formatter.GetFormattedDate(RFSRequestObj.RFSPriceRequestObj.ValueDate);
                }
            }

            CurrencyPair ccyPair = new CurrencyPair(RFSRequestObj.TradeRequest.CcyPair);
            string varCcy = ccyPair.BaseCurrency == RFSRequestObj.TradeRequest.DealtCcy ? ccyPair.VariableCurrency : ccyPair.BaseCurrency;

            // The third GetFormattedPrice argument is true only for Spot price types, so a
            // Forwards request gets the same call as the swap builders.
            bool isSpotReq = RFSRequestObj.RFSPriceRequestObj.PriceType == TradeTypes.Spot;
            string rate = formatter.GetFormattedPrice(RFSRequestObj.TradeRequest.AcceptedPrice, RFSRequestObj.TradeRequest.CcyPair, isSpotReq);

            // Six slots: dealt-currency side, amount, dealt currency, counter currency, tenor and
            // the accepted price at index 5.
            object[] values = new object[6];
            values.SetValue(RFSTradeSidesDisplayNameMap.GetDisplayName(RFSRequestObj.TradeRequest.GetBuySellInDealtCurrency()), 0);
            values.SetValue(dealtAmountStr, 1);
            values.SetValue(RFSRequestObj.TradeRequest.DealtCcy, 2);
            values.SetValue(varCcy, 3);
            values.SetValue(displayTenor, 4);
            values.SetValue(rate, 5);
            retVal = MessageDisplayUtils.Instance.GetDisplayText(MsgKey, values);

            return retVal;
        }

        /// <summary>
        /// construct the blotter message for an order of type submission
        /// </summary>
        /// <param name="OrderObj"></param>
        /// <returns></returns>
        private static string GetOrderSubmissionLogMessage(Order OrderObj)
        {
            string retVal = string.Empty;

            string varCcy = string.Empty;
            OrderSides displaysSideDealtCcy = OrderObj.GetBuySellInDealtCurrency();

            CurrencyPair ccyPair = new CurrencyPair(OrderObj.CcyPair);
            varCcy = ccyPair.BaseCurrency == OrderObj.DealtCcy ? ccyPair.VariableCurrency : ccyPair.BaseCurrency;
            string displayBuySell = MessageDisplayUtils.Instance.GetDisplayText(displaysSideDealtCcy == OrderSides.Sell ? "OFFER_TEXT_PROPER_CASE" : "BID_TEXT_PROPER_CASE");

            string actionId = "ID_ORDER_SUBMITTED_TRADING_EVENT";
            object[] values = new object[7];

            #region Logic to modify action message Id
            // Market-range orders use the market-range layout only once MarketRangeReceived is
            // true. Before that they fall to the default layout with the plain order price.
            if (OrderObj.ExecutionStrategyType == OrderTypes.MKTRange && OrderObj.MarketRangeReceived == true)
            {
                actionId = "ID_MKT_ORDER_SUBMITTED_TRADING_EVENT";
                values = new object[8];
                values.SetValue(OrderObj.DisplayMarketRate, 0);
                values.SetValue(displayBuySell, 1);
                values.SetValue(Converter.ConvertToString(displaysSideDealtCcy), 2);
                values.SetValue(OrderObj.DisplayOrderAmount, 3);
                values.SetValue(OrderObj.DealtCcy, 4);
                values.SetValue(varCcy, 5);
                values.SetValue("SPOT", 6);
                values.SetValue(OrderObj.DisplayMarketRange, 7);
            }
            else if (OrderObj.ExecutionStrategyType == OrderTypes.STPThresholdLmt || OrderObj.ExecutionStrategyType == OrderTypes.STP)
            {
                actionId = "ID_STP_ORDER_SUBMITTED_TRADING_EVENT";
                // A plain STP order gets the STP_LMT key, and STPThresholdLmt keeps the STP key.
                // Both add the stop price at index 7.
                if (OrderObj.ExecutionStrategyType == OrderTypes.STP)
                {
                    actionId = "ID_STP_LMT_ORDER_SUBMITTED_TRADING_EVENT";
                }
                values = new object[8];
                values.SetValue(OrderObj.DisplayPrice, 0);
                values.SetValue(displayBuySell, 1);
                values.SetValue(Converter.ConvertToString(displaysSideDealtCcy), 2);
                values.SetValue(OrderObj.DisplayOrderAmount, 3);
                values.SetValue(OrderObj.DealtCcy, 4);
                values.SetValue(varCcy, 5);
                values.SetValue("SPOT", 6);
                values.SetValue(OrderObj.DisplayStopPrice, 7);
            }
            else if (OrderObj.ExecutionStrategyType == OrderTypes.NetAmount)
            {
                // Net-amount orders leave the price slot empty and keep the seven-slot array from
                // above.
                values.SetValue(string.Empty, 0);
                values.SetValue(displayBuySell, 1);
                values.SetValue(Converter.ConvertToString(displaysSideDealtCcy), 2);
                values.SetValue(OrderObj.DisplayOrderAmount, 3);
                values.SetValue(OrderObj.DealtCcy, 4);
                values.SetValue(varCcy, 5);
                values.SetValue("SPOT", 6);
            }
            else
            {
                values.SetValue(OrderObj.DisplayPrice, 0);
                values.SetValue(displayBuySell, 1);
                values.SetValue(Converter.ConvertToString(displaysSideDealtCcy), 2);
                values.SetValue(OrderObj.DisplayOrderAmount, 3);
                values.SetValue(OrderObj.DealtCcy, 4);
                values.SetValue(varCcy, 5);
                values.SetValue("SPOT", 6);
            }
            #endregion
            
            retVal = MessageDisplayUtils.Instance.GetDisplayText(actionId, values);
            
            return retVal;
        }

        /// <summary>
        /// construct the blotter message for an amended order
        /// </summary>
        /// <param name="OrderObj"></param>
        /// <returns></returns>
        private static string GetOrderAmendedLogMessage(Order OrderObj)
        {
            string retVal = string.Empty;

            string varCcy = string.Empty;
            OrderSides displaysSideDealtCcy = OrderObj.GetBuySellInDealtCurrency();

            CurrencyPair ccyPair = new CurrencyPair(OrderObj.CcyPair);
            varCcy = ccyPair.BaseCurrency == OrderObj.DealtCcy ? ccyPair.VariableCurrency : ccyPair.BaseCurrency;
            string displayBuySell = MessageDisplayUtils.Instance.GetDisplayText(displaysSideDealtCcy == OrderSides.Sell ? "OFFER_TEXT_PROPER_CASE" : "BID_TEXT_PROPER_CASE");

            string actionId = "ID_LIMIT_ORDER_AMENDED_TRADING_EVENT";
            // The default limit layout has nine slots, with the original price at index 7 and the
            // original amount at index 8.
            object[] values = new object[9];

            string originalPrice;
            #region Logic to modify action message Id
            // Market-range orders need MarketRangeReceived here too; the range sits at index 7,
            // pushing the originals to 8 and 9.
            if (OrderObj.ExecutionStrategyType == OrderTypes.MKTRange && OrderObj.MarketRangeReceived == true)
            {
                values = new object[10];
                actionId = "ID_MKT_ORDER_AMENDED_TRADING_EVENT";
                values.SetValue(OrderObj.DisplayMarketRate, 0);
                values.SetValue(displayBuySell, 1);
                values.SetValue(Converter.ConvertToString(displaysSideDealtCcy), 2);
                values.SetValue(OrderObj.DisplayOrderAmount, 3);
                values.SetValue(OrderObj.DealtCcy, 4);
                values.SetValue(varCcy, 5);
                values.SetValue("SPOT", 6);
                values.SetValue(OrderObj.DisplayMarketRange, 7);

                originalPrice = string.IsNullOrEmpty(OrderObj.DisplayOriginalPrice) ? "N/A" : OrderObj.DisplayOriginalPrice;
                values.SetValue(originalPrice, 8);
                values.SetValue(OrderObj.DisplayOriginalAmount, 9);
            }
            else if (OrderObj.ExecutionStrategyType == OrderTypes.STPThresholdLmt)
            {
                // Only STPThresholdLmt gets the STP amended key and stop price. A plain STP order
                // falls to the default limit layout, unlike in GetOrderSubmissionLogMessage.
                values = new object[10];
                actionId = "ID_STP_ORDER_AMENDED_TRADING_EVENT";
                values.SetValue(OrderObj.DisplayPrice, 0);
                values.SetValue(displayBuySell, 1);
                values.SetValue(Converter.ConvertToString(displaysSideDealtCcy), 2);
                values.SetValue(OrderObj.DisplayOrderAmount, 3);
                values.SetValue(OrderObj.DealtCcy, 4);
                values.SetValue(varCcy, 5);
                values.SetValue("SPOT", 6);
                values.SetValue(OrderObj.DisplayStopPrice, 7);

                originalPrice = string.IsNullOrEmpty(OrderObj.DisplayOriginalPrice) ? "N/A" : OrderObj.DisplayOriginalPrice;
                values.SetValue(originalPrice, 8);
                values.SetValue(OrderObj.DisplayOriginalAmount, 9);
            }
            else
            {
                // The default covers every other strategy, including STP and net-amount orders,
                // and always shows DisplayPrice.
                values.SetValue(OrderObj.DisplayPrice, 0);
                values.SetValue(displayBuySell, 1);
                values.SetValue(Converter.ConvertToString(displaysSideDealtCcy), 2);
                values.SetValue(OrderObj.DisplayOrderAmount, 3);
                values.SetValue(OrderObj.DealtCcy, 4);
                values.SetValue(varCcy, 5);
                values.SetValue("SPOT", 6);
                originalPrice = string.IsNullOrEmpty(OrderObj.DisplayOriginalPrice) ? "N/A" : OrderObj.DisplayOriginalPrice;
                values.SetValue(originalPrice, 7);
                values.SetValue(OrderObj.DisplayOriginalAmount, 8);
            }

            #endregion

            retVal = MessageDisplayUtils.Instance.GetDisplayText(actionId, values);

            return retVal;
        }
        /// <summary>
        /// Maps an event to a label key and looks it up. TurboMode only changes RFS keys, and
        /// IsOmsOrder only changes OrderCancelled.
        /// </summary>
        private static string GetDisplayText(TradingEvents TradingEvent, bool TurboMode = false, bool IsOmsOrder = false)
        {
            string text = string.Empty;
            switch (TradingEvent)
            {
                case TradingEvents.OrderSubmitted:
                    text = "ORDER_SUBMITTED_PROPER_CASE";
                    break;
                case TradingEvents.OrderSubmissionFailed:
                    text = "ORDER_SUBMISSION_FAILED_PROPER_CASE";
                    break;
                case TradingEvents.OrderCancelled:
                    text = "ORDER_CANCELLED_PROPER_CASE";
                    // An OMS order's cancellation is labelled with the rejected text, while its
                    // message body still uses the cancelled keys in GetAuditMessage.
                    if (IsOmsOrder)
                    {
                        text = "ORDER_REJECTED_PROPER_CASE";
                    }
                    break;
                case TradingEvents.BoOrderCancelled:
                    // BoOrderCancelled always gets the cancelled label, even for OMS orders.
                    text = "ORDER_CANCELLED_PROPER_CASE";
                    break;
                case TradingEvents.TradeVerified:
                    text = "TRADE_VERIFIED_PROPER_CASE";
                    break;
                case TradingEvents.TradeCancelled:
                    text = "TRADE_CANCELLED_PROPER_CASE";
                    break;
                case TradingEvents.Rejected:
                    text = "TRADE_REJECTED_PROPER_CASE";
                    break;
                case TradingEvents.TradeConfirmationDelay:
                    text = "DEAL_CONFIRMATION_DELAYED_PROPER_CASE";
                    break;
                case TradingEvents.OrderUpdated:
                    text = "ORDER_UPDATED_PROPER_CASE";
                    break;
                case TradingEvents.OrderPending:
                    text = "ORDER_PENDING_PROPER_CASE";
                    break;
                case TradingEvents.OrderAmended:
                    text = "ORDER_AMENDED_PROPER_CASE";
                    break;
                case TradingEvents.RFSSubmitted:
                    text = (TurboMode ? "RFS_TURBO_SUBMITTED_PROPER_CASE" : "RFS_SUBMITTED_PROPER_CASE");
                    break;
                case TradingEvents.RFSSubmissionFailed:
                    text = (TurboMode ? "RFS_TURBO_SUBMISSION_FAILED_PROPER_CASE" : "RFS_SUBMISSION_FAILED_PROPER_CASE");
                    break;
                case TradingEvents.RFSWithdrawn:
                    text = (TurboMode ? "RFS_TURBO_WITHDRAWN_PROPER_CASE" : "RFS_WITHDRAWN_PROPER_CASE");
                    break;
                case TradingEvents.RFSExpired:
                    text = (TurboMode ? "RFS_TURBO_EXPIRED_PROPER_CASE" : "RFS_EXPIRED_PROPER_CASE");
                    break;
                case TradingEvents.RFSTradeRequestSubmitted:
                    text = (TurboMode ? "RFS_TURBO_TRADE_REQUEST_SUBMITTED_PROPER_CASE" : "RFS_TRADE_REQUEST_SUBMITTED_PROPER_CASE");
                    break;
                case TradingEvents.RFSTradeRequestFailed:
                    text = (TurboMode ? "RFS_TURBO_TRADE_REQUEST_FAILED_PROPER_CASE" : "RFS_TRADE_REQUEST_FAILED_PROPER_CASE");
                    break;
                case TradingEvents.RFSTradeRejected:
                    text = (TurboMode ? "RFS_TURBO_TRADE_REJECTED_PROPER_CASE" : "RFS_TRADE_REJECTED_PROPER_CASE");
                    break;
                // TradeIndication uses the RFS trade-verified labels, so it shows as a verified
                // RFS trade rather than a plain TradeVerified.
                case TradingEvents.TradeIndication:
                    text = (TurboMode ? "RFS_TURBO_TRADE_VERIFIED_PROPER_CASE" : "RFS_TRADE_VERIFIED_PROPER_CASE");
                    break;
                case TradingEvents.RFSTradeConfirmationDelay:
                    text = (TurboMode ? "RFS_TURBO_TRADE_CONFIRM_DELAYED_PROPER_CASE" : "RFS_TRADE_CONFIRM_DELAYED_PROPER_CASE");
                    break;
                case TradingEvents.RFSTradeCancelled:
                    // RFSTradeCancelled has no turbo variant.
                    text = "RFS_TRADE_CANCELLED_PROPER_CASE";
                    break;
            }
            string result = string.Empty;
            // Events outside the switch leave the key empty, and the lookup is skipped so the
            // label is an empty string.
            if (!string.IsNullOrEmpty(text))
            {
                result = MessageDisplayUtils.Instance.GetDisplayText(text);
            }
            return result;
        }
        

        /// <summary>
        /// construct the blotter message for Submitted, Submission Failed , and Withdrawn for a swap RFS request
        /// </summary>
        /// <param name="RFSRequestObj"></param>
        /// <param name="MsgKey"></param>
        /// <returns></returns>
        private static string GetRFSSwapPriceRequestLogMessage(RFSRequest RFSRequestObj, string MsgKey)
        {
            string retVal = string.Empty;
            string firstLegDealtAmountStr = string.Empty;
            string farDealtAmountStr = string.Empty;
            string firstLegTenor = RFSRequestObj.RFSPriceRequestObj.Tenor;
            string farTenor = RFSRequestObj.RFSPriceRequestObj.FarTenor;
            FormatterBase formatter = FormatterBase.Instance;
            string tradesSide = string.Empty;
            string tradesSideDealtCcy = string.Empty;

            if (formatter != null)
            {
                firstLegDealtAmountStr = formatter.GetFormattedAmount(RFSRequestObj.RFSPriceRequestObj.DealtAmount, RFSRequestObj.RFSPriceRequestObj.DealtCcy);
                farDealtAmountStr = formatter.GetFormattedAmount(RFSRequestObj.RFSPriceRequestObj.FarDealtAmount, RFSRequestObj.RFSPriceRequestObj.DealtCcy);
            }

            // As in the other swap builders, the tenor falls back to a formatted date only when
            // the date is not DateTime.MinValue.
            if (string.IsNullOrEmpty(firstLegTenor))
            {
                if (RFSRequestObj.RFSPriceRequestObj.ValueDate != DateTime.MinValue)
                {
                    firstLegTenor = formatter.GetFormattedDate(RFSRequestObj.RFSPriceRequestObj.ValueDate);
                }
            }

            if (string.IsNullOrEmpty(farTenor))
            {
                if (RFSRequestObj.RFSPriceRequestObj.FarValueDate != DateTime.MinValue)
                {
                    farTenor = formatter.GetFormattedDate(RFSRequestObj.RFSPriceRequestObj.FarValueDate);
                }
            }
            // Mid has no opposite, so both leg slots get the same display name.
            if (RFSRequestObj.RFSPriceRequestObj.TradeSide == RFSTradeSides.Mid)
            {
                tradesSide = RFSTradeSidesDisplayNameMap.GetDisplayName(RFSRequestObj.RFSPriceRequestObj.TradeSide);
                tradesSideDealtCcy = tradesSide;
            }
            else
            {
                // Worked case: request side Buy gives a near-leg Sell and a far-leg Buy. This
                // builder does not flip again for a variable dealt currency the way the
                // trade-request builders do.
                RFSTradeSides tradeSideDealCcyFinal = RFSRequestObj.RFSPriceRequestObj.TradeSide;
                CurrencyPair ccyPair = new CurrencyPair(RFSRequestObj.RFSPriceRequestObj.CcyPair);
                //final first leg flipping
                RFSTradeSides tradeSideFinal = tradeSideDealCcyFinal == RFSTradeSides.Buy ? RFSTradeSides.Sell : RFSTradeSides.Buy;

                //get display values for the trade side for first leg
                tradesSide = RFSTradeSidesDisplayNameMap.GetDisplayName(tradeSideFinal);
                tradesSideDealtCcy = RFSTradeSidesDisplayNameMap.GetDisplayName(tradeSideDealCcyFinal);
            }
            
            object[] values = new object[7];
            values.SetValue(RFSRequestObj.RFSPriceRequestObj.CcyPair, 0); //1st Leg Trading Pair
            values.SetValue(tradesSide, 1); //1st Leg Buy Sell Side
            values.SetValue(firstLegDealtAmountStr, 2); //1st Leg Amount
            values.SetValue(firstLegTenor, 3); //1st Leg Settlment Date
            values.SetValue(tradesSideDealtCcy, 4); //2nd Leg Buy Sell Side
            values.SetValue(farDealtAmountStr, 5); //2nd Leg Amount
            values.SetValue(farTenor, 6); //2nd Leg Settlment Date
            retVal = MessageDisplayUtils.Instance.GetDisplayText(MsgKey, values);

            return retVal;
        }
        /// <summary>
        /// Puts both sides into one slot after the dealt currency, and puts the amounts and tenors
        /// in pairs, in a seven-slot layout that differs from GetRFSSwapPriceRequestLogMessage.
        /// </summary>
        private static string GetRFSSwapPriceWithdrawLogMessage(RFSRequest RFSRequestObj, string MsgKey)
        {
            string retVal = string.Empty;
            string firstLegDealtAmountStr = string.Empty;
            string farDealtAmountStr = string.Empty;
            string firstLegTenor = RFSRequestObj.RFSPriceRequestObj.Tenor;
            string farTenor = RFSRequestObj.RFSPriceRequestObj.FarTenor;

            FormatterBase formatter = FormatterBase.Instance;
            if (formatter != null)
            {
                firstLegDealtAmountStr = formatter.GetFormattedAmount(RFSRequestObj.RFSPriceRequestObj.DealtAmount, RFSRequestObj.RFSPriceRequestObj.DealtCcy);
                farDealtAmountStr = formatter.GetFormattedAmount(RFSRequestObj.RFSPriceRequestObj.FarDealtAmount, RFSRequestObj.RFSPriceRequestObj.DealtCcy);
            }

            if (string.IsNullOrEmpty(firstLegTenor))
            {
                if (RFSRequestObj.RFSPriceRequestObj.ValueDate != DateTime.MinValue)
                {
                    firstLegTenor = formatter.GetFormattedDate(RFSRequestObj.RFSPriceRequestObj.ValueDate);
                }
            }

            if (string.IsNullOrEmpty(farTenor))
            {
                if (RFSRequestObj.RFSPriceRequestObj.FarValueDate != DateTime.MinValue)
                {
                    farTenor = formatter.GetFormattedDate(RFSRequestObj.RFSPriceRequestObj.FarValueDate);
                }
            }

            // The request side's display name is the starting value. For Mid it is used alone.
            string tradesSideDealtCcy = RFSTradeSidesDisplayNameMap.GetDisplayName(RFSRequestObj.RFSPriceRequestObj.TradeSide);

            //get the combined side values for the second leg
            if (RFSRequestObj.RFSPriceRequestObj.TradeSide != RFSTradeSides.Mid)
            {
                RFSTradeSides tradeSideDealCcy2ndLegFinal = RFSRequestObj.RFSPriceRequestObj.TradeSide == RFSTradeSides.Buy ? RFSTradeSides.Sell : RFSTradeSides.Buy;
                tradesSideDealtCcy = RFSTradeSidesDisplayNameMap.GetDisplayName(tradeSideDealCcy2ndLegFinal) + "/" + tradesSideDealtCcy;
            }
            object[] values = new object[7];
            values.SetValue(RFSRequestObj.RFSPriceRequestObj.CcyPair, 0); //1st Leg Trading Pair
            values.SetValue(RFSRequestObj.RFSPriceRequestObj.DealtCcy, 1); //Currency
            values.SetValue(tradesSideDealtCcy, 2); //First Leg Buy Sell Side+Combined Sides
            values.SetValue(firstLegDealtAmountStr, 3);// Amount
            values.SetValue(farDealtAmountStr, 4); //Far Amount
            values.SetValue(firstLegTenor, 5); //Tenor
            values.SetValue(farTenor, 6); //Far Tenor
            retVal = MessageDisplayUtils.Instance.GetDisplayText(MsgKey, values);

            return retVal;
        }

        /// <summary>
        /// The two-leg trade-request text differs from the confirmation-delayed swap text only in
        /// leaving out the provider. The accepted price moves to index 9.
        /// </summary>
        private static string GetRFSSwapTradeRequestLogMessage(RFSRequest RFSRequestObj, string MsgKey)
        {
            string retVal = string.Empty;
            string firstLegDealtAmountStr = string.Empty;
            string farDealtAmountStr = string.Empty;
            string rate = string.Empty;

            CurrencyPair ccyPair = new CurrencyPair(RFSRequestObj.TradeRequest.CcyPair);

            //final first leg flipping
            RFSTradeSides tradeSideFinal = RFSRequestObj.TradeRequest.TradeSide == RFSTradeSides.Buy ? RFSTradeSides.Sell : RFSTradeSides.Buy;
            RFSTradeSides tradesSideDeatCcyFinal = RFSRequestObj.TradeRequest.TradeSide;
            //if the dealt ccy is the variable ccy of this ccyPair, then flip to get values on basis of this ccy
            if (ccyPair.VariableCurrency == RFSRequestObj.TradeRequest.DealtCcy)
            {
                tradeSideFinal = tradeSideFinal == RFSTradeSides.Buy ? RFSTradeSides.Sell : RFSTradeSides.Buy;
                tradesSideDeatCcyFinal = tradesSideDeatCcyFinal == RFSTradeSides.Buy ? RFSTradeSides.Sell : RFSTradeSides.Buy;
            }

            //get display values for the trade side for first leg
            string tradeSide = RFSTradeSidesDisplayNameMap.GetDisplayName(tradeSideFinal);
            string tradesSideDealtCcy = RFSTradeSidesDisplayNameMap.GetDisplayName(tradesSideDeatCcyFinal);

            string termCcy = ccyPair.BaseCurrency == RFSRequestObj.TradeRequest.DealtCcy ? ccyPair.VariableCurrency : ccyPair.BaseCurrency;

            string firstLegTenor = RFSRequestObj.RFSPriceRequestObj.Tenor;
            string farTenor = RFSRequestObj.RFSPriceRequestObj.FarTenor;

            FormatterBase formatter = FormatterBase.Instance;
            if (formatter != null)
            {
                firstLegDealtAmountStr = formatter.GetFormattedAmount(RFSRequestObj.RFSPriceRequestObj.DealtAmount, RFSRequestObj.RFSPriceRequestObj.DealtCcy);
                farDealtAmountStr = formatter.GetFormattedAmount(RFSRequestObj.RFSPriceRequestObj.FarDealtAmount, RFSRequestObj.RFSPriceRequestObj.DealtCcy);
                // The rate is formatted with false as the third GetFormattedPrice argument, the
                // same as the other swap paths, and only when a formatter exists; otherwise it
                // stays empty.
                rate = FormatterBase.Instance.GetFormattedPrice(RFSRequestObj.TradeRequest.AcceptedPrice, RFSRequestObj.TradeRequest.CcyPair, false);
            }

            if (string.IsNullOrEmpty(firstLegTenor))
            {
                if (RFSRequestObj.RFSPriceRequestObj.ValueDate != DateTime.MinValue)
                {
                    firstLegTenor = formatter.GetFormattedDate(RFSRequestObj.RFSPriceRequestObj.ValueDate);
                }
            }

            if (string.IsNullOrEmpty(farTenor))
            {
                if (RFSRequestObj.RFSPriceRequestObj.FarValueDate != DateTime.MinValue)
                {
                    farTenor = formatter.GetFormattedDate(RFSRequestObj.RFSPriceRequestObj.FarValueDate);
                }
            }

            // Slot layout: near side, near amount, dealt currency, near tenor, far side, far
            // amount, dealt currency again, far tenor, counter currency, rate.
            object[] values = new object[10];
            values.SetValue(tradeSide, 0);
            values.SetValue(firstLegDealtAmountStr, 1);
            values.SetValue(RFSRequestObj.TradeRequest.DealtCcy, 2);
            values.SetValue(firstLegTenor, 3);
            values.SetValue(tradesSideDealtCcy, 4);
            values.SetValue(farDealtAmountStr, 5);
            values.SetValue(RFSRequestObj.TradeRequest.DealtCcy, 6);
            values.SetValue(farTenor, 7);
            values.SetValue(termCcy, 8);
            values.SetValue(rate, 9);
            retVal = MessageDisplayUtils.Instance.GetDisplayText(MsgKey, values);

            return retVal;
        }

        /// <summary>
        /// Builds the sixteen-slot two-leg text from a near-leg swap trade. The near leg uses the
        /// trade side as seen from the dealt currency, and the far leg uses its opposite. Each leg
        /// shows its own counter amount.
        /// </summary>
        private static string GetRFSSwapTradeVerifiedLogMessage(Trade TradeObj)
        {
            CurrencyPair ccyPair = new CurrencyPair(TradeObj.CcyPair);

            string varCcy = string.Empty;
            OrderSides tradeSide = OrderSides.Buy;

            // Same rule as the single-leg trade text: keep BuySell when the base is dealt,
            // otherwise flip it. For example, a Sell dealt in the variable currency shows Buy on
            // the near leg and Sell on the far leg.
            if (ccyPair.BaseCurrency == TradeObj.DealtCcy)
            {
                tradeSide = TradeObj.BuySell;
                varCcy = ccyPair.VariableCurrency;
            }
            else
            {
                tradeSide = TradeObj.BuySell == OrderSides.Buy ? OrderSides.Sell : OrderSides.Buy;
                varCcy = ccyPair.BaseCurrency;
            }

            OrderSides tradeSideDealCcy2ndLeg = tradeSide == OrderSides.Buy ? OrderSides.Sell : OrderSides.Buy;

            // Tenor names are preferred, and each leg falls back to the trade's own display value
            // date when its tenor is null or empty.
            string firstLegTenor = TradeObj.Tenor;
            if (string.IsNullOrEmpty(firstLegTenor))
            {
                firstLegTenor = TradeObj.DisplayValueDate;
            }

            string farTenor = TradeObj.FarTenor;
            if (string.IsNullOrEmpty(farTenor))
            {
                farTenor = TradeObj.DisplayFarValueDate;
            }
            // Indices 0 to 5 describe the near leg, 6 to 11 the far leg in the same order, and 12
            // to 15 the trade id and counterparty details.
            object[] values = new object[16];
            values.SetValue(Converter.ConvertToString(tradeSide), 0);
            values.SetValue(TradeObj.DisplayDealtAmount, 1);
            values.SetValue(TradeObj.DealtCcy, 2);
            values.SetValue(ccyPair.BaseCurrency == TradeObj.DealtCcy ? TradeObj.DisplayTermAmount : TradeObj.DisplayBaseAmount, 3);
            values.SetValue(varCcy, 4);
            values.SetValue(firstLegTenor, 5);

            values.SetValue(Converter.ConvertToString(tradeSideDealCcy2ndLeg), 6);
            values.SetValue(TradeObj.DisplayFarDealtAmount, 7);
            values.SetValue(TradeObj.DealtCcy, 8);
            // The far counter amount follows the same base-or-term rule as the near leg, so both
            // legs show it in varCcy.
            values.SetValue(ccyPair.BaseCurrency == TradeObj.DealtCcy ? TradeObj.DisplayFarTermAmount : TradeObj.DisplayFarBaseAmount, 9);
            values.SetValue(varCcy, 10);
            values.SetValue(farTenor, 11);

            values.SetValue(TradeObj.TradeId, 12);
            values.SetValue(TradeObj.CounterParty, 13);
            values.SetValue(TradeObj.CounterPartyAccount, 14);
            values.SetValue(TradeObj.CptyTradeId, 15);
            string retVal = MessageDisplayUtils.Instance.GetDisplayText("ID_RFS_TRADE_VERIFIED_TRADING_EVENT_SWAP", values);

            return retVal;
        }
    }
}
