/*
 * Builds an order request from the state of an FX price grid and one of its price controls. The
 * public GetOrderRequest stores the grid, the control, the user options, the absolute order amount
 * and the control's price in fields, then calls the inherited parameterless GetOrderRequest. The
 * overrides below read those fields and the grid's widgets to supply each part of the request.
 * Many attributes are fixed values, while market range, order type, show size, expiry and time in
 * force come from per-pair and per-user options. FullBookOrderRequestBuilder adds only the trade
 * channel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using BrameVan.Portable.GridAPI;
using BrameVan.Common.RefData;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Finance;


namespace PrineLia.UI
{
    /// <summary>
    /// For creating the order requests - porting functionaloty from FXPriceGrid to here;
    /// </summary>
    public abstract class FXPriceGridOrderRequestBuilder : OrderRequestBuilder
    {
        #region DataMembers

        /// <summary>
        /// Cast from the global options in GetOrderRequest; the option-based overrides dereference
        /// it, so they depend on GetOrderRequest having run first.
        /// </summary>
        protected Options userOptions = null;
        protected FXPriceControlBase priceControl;
        protected FXPriceGrid fxPriceGrid;
        /// <summary>
        /// Absolute amount of the grid's order for the control's book, so it is never negative
        /// whichever side is traded.
        /// </summary>
        protected decimal orderAmount = 0;

        /// <summary>
        /// Cached control price, checked for zero in GetOrderRequest; the GetPrice override
        /// re-reads the control rather than this field.
        /// </summary>
        private decimal price = 0;

        #endregion

        public OrderRequest GetOrderRequest(FXPriceControlBase PriceControlObj, FXPriceGrid FXPriceGridObj)
        {
            OrderRequest retOrderRequest = null;
            try
            {
                // Fields are assigned before the null checks, so a rejected call still replaces
                // the state left by a previous call.
                this.fxPriceGrid = FXPriceGridObj;
                this.priceControl = PriceControlObj;

                userOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;

                // Missing input returns null without logging; only exceptions reach the log below.
                if (PriceControlObj == null || FXPriceGridObj == null || userOptions == null)
                {
                    return null;
                }


                orderAmount = (decimal)this.fxPriceGrid.GetOrderAmount(PriceControlObj.BookIndex).AbsoluteAmount;

                this.price = GetPrice(this.priceControl);

                // A zero price rejects the order before any request is built, and keeps the price
                // divisor in GetExecutionRangeOptions away from zero at that point.
                if (this.price == 0)
                {
                    return null;
                }

                retOrderRequest = GetOrderRequest();
            }
            catch (Exception exc)
            {
                // Any exception thrown while building is logged and swallowed; the caller sees
                // null, as it does for rejected input.
                MessageLogger.Instance.LogException(MessageLogTypes.DEFAULT, "Exception at FXPriceGridOrderRequestCreator.GetOrderRequest:", exc);
            }
            return retOrderRequest;
        }

        #region Partial Methods Implementing Abstract OrderRequest

        protected override string GetCcyPair()
        {
            // The currency pair is whatever text the grid's combo box currently shows.
            return fxPriceGrid.CcyPairCombo.Text;
        }

        protected override Decimal GetPrice()
        {
            return GetPrice(this.priceControl);
        }

        protected override string GetDealtCcy()
        {
            // The dealt currency is the button's content when that is a string; otherwise the cast
            // yields null.
            return this.fxPriceGrid.DealtCcyButton.Content as string;
        }

        protected override Decimal GetOrderAmount()
        {
            return orderAmount;
        }

        protected override string GetCustomerId()
        {
            return BrameVan.Portable.GlobalData.UserInfo.UserName;
        }

        protected override string GetCustomerOrg()
        {
            return BrameVan.Portable.GlobalData.UserInfo.UserOrganizationName;
        }

        protected override List<OrderExecutionStrategies> GetExecutionStrategies()
        {
            return new List<OrderExecutionStrategies>() { OrderExecutionStrategies.BESTPARTIAL, OrderExecutionStrategies.BESTIMMED };
        }

        protected override Decimal GetMarketRange()
        {
            // The range is looked up for the amount after any term-currency conversion done in
            // GetExecutionRangeOptions.
            FXIExecutionRangeOptions ranges = this.GetExecutionRangeOptions();
            Decimal retMarketRange = (decimal)ranges.MarketRange;

            // In fast-market mode the configured range is scaled, e.g. a range of 5 with a
            // multiplier of 2 gives 10.
            if (BrameVan.Portable.GlobalData.AppData.IsFastMarketEnabled)
            {
                retMarketRange *= (decimal)userOptions.FXIOptionsObj.FastMarketMultiplier;
            }

            return retMarketRange;                  
        }

        protected override Decimal GetMaxShowSize()
        {
            FXICcyPairOptions fxiCcyOpts = userOptions.FXIOptionsObj.GetFXICcyPairOptions(fxPriceGrid.CcyPairCombo.Text);
            // With no default show size configured, the whole order amount is shown.
            if (string.IsNullOrEmpty(fxiCcyOpts.OrderPanelOptionsObj.DefaultShowSize))
            {
                return orderAmount;
            }

            Decimal retMaxShowSize = fxiCcyOpts.OrderPanelOptionsObj.DefaultShowSizeAmount.AbsoluteDecimalAmount;
            // Show size is capped at the order amount: a default of 5,000,000 on a 2,000,000 order
            // yields 2,000,000.
            if (retMaxShowSize > orderAmount)
            {
                retMaxShowSize = orderAmount;
            }

            return retMaxShowSize;                    
        }

        protected override string GetCustomerAccount()
        {
            return userOptions.ICCOptionsObj.SelectedLegalEntity;
        }

        protected override Decimal GetMinQuantity()
        {
            return 0;
        }

        protected override OrderSides GetOrderSide()
        {
            // A bid control sells, since taking the bid means selling into it; any other control
            // buys.
            if (this.priceControl.IsBidControl)
            {
                return OrderSides.Sell;
            }
            else
            {
                return OrderSides.Buy;
            }
        }

        protected override OrderTypes GetOrderType()
        {
            OrderTypes retOrderType = OrderTypes.PegMarket;

            FXIExecutionRangeOptions ranges = this.GetExecutionRangeOptions();
            // A zero market range leaves no room around the price, so a Limit order is sent; any
            // other range gives PegMarket.
            if (ranges.MarketRange == 0)
            {
                retOrderType = OrderTypes.Limit;
            }

            return retOrderType;
        }

        protected override List<string> GetPreferredProviders()
        {
            // A preferred provider is returned only in test mode with a provider configured;
            // otherwise the list is null.
            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.EnableTestMode && !string.IsNullOrEmpty(userOptions.FXIOptionsObj.TestModePreferredProvider))
            {
                return new List<string> { userOptions.FXIOptionsObj.TestModePreferredProvider };
            }

            return null;
        }

        protected override TradingAlgo GetExecutionStrategyParams()
        {
            return null;            
        }

        /// <summary>
        /// Expiry is converted to milliseconds (×1000), only for TTLFromAcceptance. The expiry
        /// type comes from GetTimeInForce, so an empty setting counts as GTC.
        /// </summary>
        protected override decimal GetExpiryTime()
        {
            OrderExpiryTypes orderExpiryType = GetTimeInForce();
            if (orderExpiryType == OrderExpiryTypes.TTLFromAcceptance)
            {
                // This lookup uses the raw order amount, without the term-currency conversion
                // applied in GetExecutionRangeOptions.
                FXIExecutionRangeOptions ranges = userOptions.FXIOptionsObj.GetExecutionRange(GetCcyPair(), (double)this.orderAmount);
                return ranges.Expiry * 1000;
            }

            return 0;
        }

        protected override OrderExpiryTypes GetTimeInForce()
        {
           if (string.IsNullOrEmpty(userOptions.ICCOptionsObj.PriceTakingOptionsObj.MarketOrderTimeInForce))
           {
               return OrderExpiryTypes.GTC;
           }

           // Parsing ignores case, so "gtc" matches GTC; a name matching no member throws
           // ArgumentException.
           return (OrderExpiryTypes) Enum.Parse(typeof(OrderExpiryTypes), userOptions.ICCOptionsObj.PriceTakingOptionsObj.MarketOrderTimeInForce, true);
        }

        protected override bool IsPureMarketOrder
        {
            get
            {
                return false;
            }
        }

        protected override bool IsManualOrder
        {
            get
            {
                return false;                
            }
        }

        protected override string GetEndTime()
        {
            return string.Empty;
        }

        protected override string GetTenor()
        {
            return BrameVan.Portable.GlobalData.AppData.DefaultTenor;
        }

        protected override string GetValueDate()
        {
            return string.Empty;
        }

        protected override string GetSpotSpread()
        {
            return string.Empty;
        }

        protected override List<ContingencyParams> GetContingencyParams()
        {
            return null;
        }

        protected override string GetFixingDate()
        {
            return string.Empty;
        }

        protected override string GetFixingTenor()
        {
            return string.Empty;
        }

        protected override string GetMetaData()
        {
            return string.Empty;
        }

        protected override string GetOrderNotes()
        {
            return string.Empty;
        }

        protected override string GetStartTime()
        {
            return string.Empty;
        }

        protected override decimal GetStopPrice()
        {
            return 0;
        }

        protected override string GetECNName()
        {
            return "OCX";
        }

        protected override int GetTimeInRiskeNet()
        {
            return 0;
        }

        protected override bool IsDirectedOrder
        {
            get
            {
                return false;
            }
        }

        protected override string GetExecutionStrategyName()
        {
            return string.Empty;
        }       

        protected override string GetViewId()
        {
            string retViewStr = string.Empty;
            // Only the view stored under key 0 is used; a null map or a missing key yields an
            // empty string.
            Dictionary<int, string> viewIds = fxPriceGrid.GetViewIds();
            if (viewIds != null && viewIds.ContainsKey(0))
            {
                retViewStr = viewIds[0];
            }
            return retViewStr;
        }

        protected override string GetFixingName()
        {
            return string.Empty;
        }
        #endregion

        protected decimal GetPrice(FXPriceControlBase PriceControl)
        {
            return PriceControl.Price;
        }

        private FXIExecutionRangeOptions GetExecutionRangeOptions()
        {
            // Starts from the dealt amount and is converted only when trading in the term currency
            // with adjustment enabled.
            decimal lclOrderAmount = this.orderAmount;

            string ccyPair = this.GetCcyPair();
            FXICcyPairOptions fxiCcyOpts = userOptions.FXIOptionsObj.GetFXICcyPairOptions(ccyPair);
            CurrencyPair ccyPairObj = new CurrencyPair(ccyPair);

            // When the dealt currency is not the base currency and the pair's options ask for it,
            // the amount is turned into base-currency units by dividing by the price, e.g.
            // 1,300,000 at 1.30 gives 1,000,000.
            if (ccyPairObj.BaseCurrency != this.GetDealtCcy() && fxiCcyOpts.PricePanelOptionsObj.AdjustMktRangeForTermCcyTrading)
            {
                decimal price = this.GetPrice();
                lclOrderAmount = this.orderAmount / price;
            }

            // The lookup keys on the combo text again; ccyPair above was read from the same combo.
            FXIExecutionRangeOptions ranges = userOptions.FXIOptionsObj.GetExecutionRange(fxPriceGrid.CcyPairCombo.Text, (double)lclOrderAmount);

            return ranges;
        }

        protected override AlgoStrategyTypes GetAlgoStrategyType()
        {
            return AlgoStrategyTypes.Unknown; 
        }
    }

    #region Full Book Specific Overrides

    /// <summary>
    /// Full-book variant: identical to the base builder except for the trade channel it reports.
    /// </summary>
    class FullBookOrderRequestBuilder : FXPriceGridOrderRequestBuilder
    {
        protected override string GetTradeChannel()
        {
            return "OCX/DT/FB";
        }
    }

    #endregion
}
