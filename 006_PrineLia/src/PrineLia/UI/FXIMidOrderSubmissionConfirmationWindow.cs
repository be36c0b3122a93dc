/*
 * Confirmation window for mid-rate orders. It overrides the base window's price, side and amount
 * getters using the mid-rate control's benchmark price, the request's order side and the price
 * grid's first order amount.
 */
using BrameVan.Portable.Finance;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using System.Windows;

namespace PrineLia.UI
{
    public class FXIMidOrderSubmissionConfirmationWindow : FXIOrderSubmissionConfirmationWindow
    {
        MidRateTradeControl midRateControl;
        MidRateOrderRequestEventArgs eventArgs;

        public FXIMidOrderSubmissionConfirmationWindow(FXPriceGrid FXPriceGridObj, MidRateTradeControl MidRateControlObj, MidRateOrderRequestEventArgs EventArgsObj)
        {
            // The getter overrides read these three fields, so they are assigned before Initialize
            // is called.
            this.priceGrid = FXPriceGridObj;
            this.midRateControl = MidRateControlObj;
            this.eventArgs = EventArgsObj;
            Initialize();
        }

        /// <summary>
        /// Returns "--" when the control has no benchmark price. Otherwise it joins the display
        /// mid's big figure, pips and fractional pips in that order.
        /// </summary>
        protected override string GetPrice()
        {
            string strPrice = "--";
            if (midRateControl.BenchmarkPriceObj != null)
            {
                RateComponents RateObj = midRateControl.BenchmarkPriceObj.DisplayMid;
                strPrice = RateObj.BigFigure + RateObj.Pips + RateObj.FractionalPips;
            }
            return strPrice;
        }

        /// <summary>
        /// The side label depends on whether the dealt currency is the pair's base currency. If it
        /// is the base, BID gives Buy and anything else gives Sell; if it is the other currency,
        /// the mapping flips. For example, with base EUR and dealt EUR, BID shows Buy, while with
        /// dealt USD, BID shows Sell.
        /// </summary>
        protected override string GetBuySell()
        {
            string strDealtCcy = GetDealtCcy();

            string strBuy_Sell = string.Empty;
            CurrencyPair Ccy = new CurrencyPair(GetCcyPair());
            if (Ccy.BaseCurrency == strDealtCcy)
            {
                strBuy_Sell = "SELL_TEXT_PROPER_CASE";
                if (eventArgs.OrderSide == BidOffer.BID)
                    strBuy_Sell = "BUY_TEXT_PROPER_CASE";
            }
            else
            {
                strBuy_Sell = "BUY_TEXT_PROPER_CASE";
                if (eventArgs.OrderSide == BidOffer.BID)
                    strBuy_Sell = "SELL_TEXT_PROPER_CASE";
            }
            return MessageDisplayUtils.Instance.GetDisplayText(strBuy_Sell);
        }

        /// <summary>
        /// Uses the grid's order amount at index 0, taken as an absolute value, so a negative
        /// amount displays without its sign.
        /// </summary>
        protected override string GetOrderAmount()
        {
            return FormatterBase.Instance.GetFormattedValue(priceGrid.GetOrderAmount(0).AbsoluteDecimalAmount);
        }

        /// <summary>
        /// Each read builds new event args from the stored side and the control's current benchmark
        /// price, so the price reflects the moment of reading, not the moment of construction.
        /// </summary>
        public MidRateOrderRequestEventArgs MidOrderRequestEventArgsObj
        {
            get
            {
                MidRateOrderRequestEventArgs EventArgsObj = new MidRateOrderRequestEventArgs(this.eventArgs.OrderSide, midRateControl.BenchmarkPriceObj);
                return EventArgsObj;
            }
        }

        public MidRateTradeControl MidRateControlObj
        {
            get { return midRateControl; }
        }
    }
}
