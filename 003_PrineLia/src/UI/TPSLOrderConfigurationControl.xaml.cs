/*
 * Holds four price entry controls, a take-profit limit and a stop-loss trigger for the bid (buy)
 * side and for the offer (sell) side, and lets the order entry read them by order side. The owner
 * pushes market rates through UpdateBidPriceControls and UpdateOfferPriceControls and sets the
 * quote convention and number format on all four. It also listens to the side-level focus and
 * Enter events, which merge the two controls of each side. Prices read back come straight from the
 * controls, so they hold whatever the rate updates or the user last put there.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using BrameVan.Common.Data;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;

namespace PrineLia.UI
{
    /// <summary>
    /// Price block of a TP/SL (OCO) order in the basic order entry: a take-profit limit price and
    /// a stop-loss trigger price for each side. The bid column serves buy orders, the offer column
    /// sell orders.
    /// </summary>
    public partial class TPSLOrderConfigurationControl : UserControl
    {
        /// <summary>
        /// The sender passed on is the price control that raised the event, not this control.
        /// </summary>
        public event RoutedEventHandler BidPriceControlGotFocus;
        public event RoutedEventHandler OfferPriceControlGotFocus;
        public event EventHandler BidPriceControlEnterKeyPressed;
        public event EventHandler OfferPriceControlEnterKeyPressed;

        public TPSLOrderConfigurationControl()
        {
            InitializeComponent();

            // The limit and trigger controls of a side share one handler, so the event tells
            // listeners only the side; the sender gives the exact control.
            priceControlTPLimitBid.GotFocus += OnBidGotFocus;
            priceControlTPTriggerBid.GotFocus += OnBidGotFocus;
            priceControlTPLimitOffer.GotFocus += OnOfferGotFocus;
            priceControlTPTriggerOffer.GotFocus += OnOfferGotFocus;

            priceControlTPLimitBid.EnterKeyPressed += OnBidEnterKeyPressed;
            priceControlTPTriggerBid.EnterKeyPressed += OnBidEnterKeyPressed;
            priceControlTPLimitOffer.EnterKeyPressed += OnOfferEnterKeyPressed;
            priceControlTPTriggerOffer.EnterKeyPressed += OnOfferEnterKeyPressed;
        }

        public FXPriceEntryControl GetLimitPriceControl(OrderSides OrderSide)
        {
            // Any side other than Buy gets the offer column.
            return OrderSide == OrderSides.Buy ? priceControlTPLimitBid : priceControlTPLimitOffer;
        }

        public FXPriceEntryControl GetStopPriceControl(OrderSides OrderSide)
        {
            return OrderSide == OrderSides.Buy ? priceControlTPTriggerBid : priceControlTPTriggerOffer;
        }

        /// <summary>Take-profit limit price of the side, 0 when none is entered.</summary>
        public decimal GetLimitPrice(OrderSides OrderSide)
        {
            // Reads the control's current value, whether it came from a rate update or from
            // typing.
            return GetLimitPriceControl(OrderSide).GetPrice();
        }

        /// <summary>Stop-loss trigger price of the side, 0 when none is entered.</summary>
        public decimal GetStopPrice(OrderSides OrderSide)
        {
            return GetStopPriceControl(OrderSide).GetPrice();
        }

        /// <summary>
        /// One rate fills both the limit and the trigger price of the bid side.
        /// </summary>
        public void UpdateBidPriceControls(DataSrcRate BidUpdateProperties)
        {
            UpdatePrices(BidUpdateProperties, priceControlTPLimitBid, priceControlTPTriggerBid);
        }

        public void UpdateOfferPriceControls(DataSrcRate OfferUpdateProperties)
        {
            UpdatePrices(OfferUpdateProperties, priceControlTPLimitOffer, priceControlTPTriggerOffer);
        }

        public void InitializeQuoteConvention(FXRateBasis FXBasis)
        {
            foreach (FXPriceEntryControl PriceControl in GetPriceControls())
            {
                // Every control gets the same spot precision, points precision and pips factor
                // from the pair's rate basis.
                PriceControl.InitializeQuoteConvention(FXBasis.SpotPrecision, FXBasis.SpotPointsPrecision, FXBasis.PipsFactor);
            }
        }

        public void UpdateNumberFormat()
        {
            foreach (FXPriceEntryControl PriceControl in GetPriceControls())
            {
                // Reads the formatter's current separators at each call, so this must run again
                // after the number format changes.
                PriceControl.InitializeDecimalSeparator(FormatterBase.Instance.NumberFormatInfoObj, FormatterBase.Instance.NumberStyle);
            }
        }

        public void ApplyTheme()
        {
            try
            {
                textBlockTPLimit.Foreground = Application.Current.Resources["oepTextForeColor"] as SolidColorBrush;
                textBlockSLTrigger.Foreground = Application.Current.Resources["oepTextForeColor"] as SolidColorBrush;

                // An exception from one control ends the loop and leaves the later controls in the
                // old theme; it is only logged.
                foreach (FXPriceEntryControl PriceControl in GetPriceControls())
                {
                    PriceControl.ApplyTheme();
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at TPSLOrderConfigurationControl.ApplyTheme", ex);
            }
        }

        /// <summary>
        /// Market prices fill a leg only while the user has not typed over it, as the basic price
        /// controls do; "--" marks a missing price.
        /// </summary>
        private void UpdatePrices(DataSrcRate Rate, params FXPriceEntryControl[] PriceControls)
        {
            foreach (FXPriceEntryControl PriceControl in PriceControls)
            {
                // A missing rate writes "--" even over a price the user typed.
                if (Rate == null || Rate.BigFigureWithSpread == "--")
                {
                    PriceControl.UpdatePrice("--");
                }
                else if (!PriceControl.PriceOverriden || PriceControl.GetPrice() == 0)
                {
                    // A typed price that reads 0 is refilled as well; the shown text is the big
                    // figure followed by the pips, so "1.23" and "45" give "1.2345".
                    PriceControl.UpdatePrice(Rate.BigFigureWithSpread + Rate.PipsWithSpread);
                }
            }
        }

        private FXPriceEntryControl[] GetPriceControls()
        {
            // Builds a new array on each call, limits first, then triggers.
            return new FXPriceEntryControl[] { priceControlTPLimitBid, priceControlTPLimitOffer, priceControlTPTriggerBid, priceControlTPTriggerOffer };
        }

        private void OnBidGotFocus(object sender, RoutedEventArgs e)
        {
            if (BidPriceControlGotFocus != null)
            {
                BidPriceControlGotFocus(sender, e);
            }
        }

        private void OnOfferGotFocus(object sender, RoutedEventArgs e)
        {
            if (OfferPriceControlGotFocus != null)
            {
                OfferPriceControlGotFocus(sender, e);
            }
        }

        private void OnBidEnterKeyPressed(object sender, EventArgs e)
        {
            if (BidPriceControlEnterKeyPressed != null)
            {
                BidPriceControlEnterKeyPressed(sender, e);
            }
        }

        private void OnOfferEnterKeyPressed(object sender, EventArgs e)
        {
            if (OfferPriceControlEnterKeyPressed != null)
            {
                OfferPriceControlEnterKeyPressed(sender, e);
            }
        }
    }
}
