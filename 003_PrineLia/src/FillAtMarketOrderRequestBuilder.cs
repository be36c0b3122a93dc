/*
 * Turns a fill-at-market event, which carries an order, a trade channel and a view id, into an
 * order request. GetOrderRequest checks the event, stores it in fields along with the current user
 * options and its order, and then calls the inherited parameterless GetOrderRequest. The overrides
 * below read those fields, so they only work after that setup. The request is fill-or-kill and
 * immediate-or-cancel, sent to "OCX" and priced at the top of the book for the order's side. Its
 * market range comes from execution-range options chosen by currency pair and amount.
 */
using System.Collections.Generic;
using PrineLia.UI;
using BrameVan.Common.Data;
using BrameVan.Common.OrderManagement;
using BrameVan.Common.RefData;
using BrameVan.Common.Subscriptions;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;

namespace PrineLia
{
    public class FillAtMarketOrderRequestBuilder : OrderRequestBuilder
    {
        /// <summary>
        /// These three fields are null until GetOrderRequest(FillAtMarktEventArgs) sets them, and
        /// most overrides dereference them.
        /// </summary>
        private BrameVan.Common.GridAPI.Order order;
        private Options userOptions;
        private FillAtMarktEventArgs fillAtMarktEventArgs;


        /// <summary>
        /// Returns null without touching any fields when the event is null, has a null or empty
        /// TradeChannel, or has no OrderObj. Any exception thrown while the request is built, such
        /// as the one from GetPrice, passes through to the caller.
        /// </summary>
        public OrderRequest GetOrderRequest(FillAtMarktEventArgs FillAtMarktEventArgsObj)
        {
            if (FillAtMarktEventArgsObj == null || string.IsNullOrEmpty(FillAtMarktEventArgsObj.TradeChannel) || FillAtMarktEventArgsObj.OrderObj == null)
            {
                return null;
            }
            this.fillAtMarktEventArgs = FillAtMarktEventArgsObj;
            // The `as` cast gives null if the global options object is not an Options, and
            // GetCustomerAccount, GetMarketRange and GetPreferredProviders would then fail on
            // userOptions.
            userOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;
            order = FillAtMarktEventArgsObj.OrderObj;
            // The fields must be set before this call because the overrides below read them.
            OrderRequest order1 = GetOrderRequest();

            return order1;
        }

        protected override string GetCcyPair()
        {
            return order.CcyPair;
        }

        protected override List<ContingencyParams> GetContingencyParams()
        {
            return null;
        }

        protected override string GetCustomerAccount()
        {
            return userOptions.ICCOptionsObj.SelectedLegalEntity;
        }

        protected override string GetCustomerId()
        {
            return BrameVan.Portable.GlobalData.UserInfo.UserName;
        }

        protected override string GetCustomerOrg()
        {
            return BrameVan.Portable.GlobalData.UserInfo.UserOrganizationName;
        }

        protected override string GetDealtCcy()
        {
            return order.DealtCcy;
        }

        protected override string GetECNName()
        {
            return "OCX";
        }

        protected override string GetEndTime()
        {
            return string.Empty;
        }

        protected override List<OrderExecutionStrategies> GetExecutionStrategies()
        {
            // The fill-or-kill strategy, together with the immediate-or-cancel time in force,
            // means the order is never left resting.
            return new List<OrderExecutionStrategies> { OrderExecutionStrategies.FillOrKill };
        }

        protected override string GetExecutionStrategyName()
        {
            return string.Empty;
        }

        protected override TradingAlgo GetExecutionStrategyParams()
        {
            return null;
        }

        private decimal EXPIRY_TIME_INTERVAL = 60000M;
        protected override decimal GetExpiryTime()
        {
            return EXPIRY_TIME_INTERVAL;
        }

        protected override string GetFixingDate()
        {
            return string.Empty;
        }

        protected override string GetFixingTenor()
        {
            return string.Empty;
        }

        protected override decimal GetMarketRange()
        {
            // The range lookup can call GetPrice, so a missing market rate can raise its alert and
            // exception from here as well.
            FXIExecutionRangeOptions executionRangeOption = GetExecutionRangeOptions();
            decimal marketRange = (decimal)executionRangeOption.FillAtMarketRange;
            
            // In fast-market mode the configured range is scaled, so a FillAtMarketRange of 2 with
            // a multiplier of 1.5 gives 3.
            if (BrameVan.Portable.GlobalData.AppData.IsFastMarketEnabled)
                marketRange = marketRange * (decimal)userOptions.FXIOptionsObj.FastMarketMultiplier;
            return marketRange;
        }

        protected override decimal GetMaxShowSize()
        {
            // For the FXPRICING product the show size is 0; for other products the whole order
            // amount is shown.
            if (BrameVan.Portable.GlobalData.ApplicationInfo.ProductCode == BrameVan.Portable.GlobalData.ProductCodes.FXPRICING)
                return 0;
            else
                return order.OrderAmount;
        }

        protected override string GetMetaData()
        {
            return string.Empty;
        }

        protected override decimal GetMinQuantity()
        {
            return 0;
        }

        protected override decimal GetOrderAmount()
        {
            return order.OrderAmount;
        }

        protected override string GetOrderNotes()
        {
            return string.Empty;
        }

        protected override OrderSides GetOrderSide()
        {
            return order.BuySell;
        }

        protected override OrderTypes GetOrderType()
        {
            // The order type is None. The strategy list and time in force decide how it executes.
            OrderTypes orderType = OrderTypes.None;
            return orderType;
        }

        protected override List<string> GetPreferredProviders()
        {
            // A preferred provider is given only in test mode and only when one is configured;
            // otherwise null is returned.
            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.EnableTestMode
                && !string.IsNullOrEmpty(userOptions.FXIOptionsObj.TestModePreferredProvider))
            {
                return new List<string> { userOptions.FXIOptionsObj.TestModePreferredProvider };
            }
            return null;
        }

        protected override decimal GetPrice()
        {
            // The price comes from the top-of-book subscription for the event's view. A buy takes
            // the offer side and a sell takes the bid side.
            MarketDataBook mdBook = TOBSubscriptionHelper.GetInstance(fillAtMarktEventArgs.ViewId).GetPriceForCcyPair(GetCcyPair());
            List<DataSrcRate> rates = order.BuySell == OrderSides.Buy ? mdBook.OfferRates : mdBook.BidRates;
            // The book's first entry is used as the best rate, and a missing entry or a zero rate
            // is treated as having no market.
            if (rates == null || rates.Count == 0 || rates[0] == null
                || rates[0].FXQuoteObj == null || rates[0].FXQuoteObj.Rate == 0)
            {
                // The warning is shown to the user before the exception is thrown, so the failure
                // is reported even if the caller only catches the exception.
                var validationPopup = new FXIAlertWindow(
                    MessageDisplayUtils.Instance.GetDisplayText("ID_VALIDATION_ERROR_CAPTION"),
                    MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_MARKET_RATE_UNAVAILABLE"),
                    AlertImages.Warning);
                validationPopup.ShowValidationError(null,
                    ValidationErrorWindowButtons.Okay,
                    ValidationErrorWindowButtons.Okay);

                throw new System.Exception("Rates Not Available");
            }
            return rates[0].FXQuoteObj.Rate;
        }

        protected override string GetSpotSpread()
        {
            return string.Empty;
        }

        protected override string GetStartTime()
        {
            return string.Empty;
        }

        protected override decimal GetStopPrice()
        {
            return 0M;
        }

        protected override string GetTenor()
        {
            return AppData.DefaultTenor;
        }

        protected override OrderExpiryTypes GetTimeInForce()
        {
            return OrderExpiryTypes.ImmediateOrCancel;
        }

        protected override int GetTimeInRiskeNet()
        {
            return 0;
        }

        protected override string GetTradeChannel()
        {
            return fillAtMarktEventArgs.TradeChannel;
        }

        protected override string GetValueDate()
        {
            return string.Empty;
        }

        protected override string GetViewId()
        {
            return fillAtMarktEventArgs.ViewId;
        }

        protected override bool IsDirectedOrder
        {
            get { return false; }
        }

        protected override bool IsPureMarketOrder
        {
            get { return false; }
        }

        protected override bool IsManualOrder
        {
            get { return false; }
        }

        protected override string GetFixingName()
        {
            return string.Empty;
        }

        protected override AlgoStrategyTypes GetAlgoStrategyType()
        {
            return AlgoStrategyTypes.None;
        }
        
        private FXIExecutionRangeOptions GetExecutionRangeOptions()
        {
            // The amount starts in the dealt currency, which is the amount the range thresholds
            // are looked up by.
            decimal amount = order.OrderAmount;
            string ccyPair = GetCcyPair();
            FXICcyPairOptions ccyPairOptions = userOptions.FXIOptionsObj.GetFXICcyPairOptions(ccyPair);

            CurrencyPair ccyPairInfo = new CurrencyPair(ccyPair);
            // When the order is dealt in the term currency and the pair's option asks for it, the
            // amount is divided by the market price to convert it into base-currency units. For
            // example, 1,100,000 in the term currency at a price of 1.10 is looked up as
            // 1,000,000. This branch is the one that needs a live price.
            if (ccyPairInfo.BaseCurrency != GetDealtCcy() && ccyPairOptions.PricePanelOptionsObj.AdjustMktRangeForTermCcyTrading)
            {
                var fxRate = GetPrice();
                amount = amount / fxRate;
            }

            // The decimal amount is cast to double because the lookup takes a double.
            FXIExecutionRangeOptions executionRangeOption = userOptions.FXIOptionsObj.GetExecutionRange(ccyPair, (double)amount);
            return executionRangeOption;
        }
    }
}
