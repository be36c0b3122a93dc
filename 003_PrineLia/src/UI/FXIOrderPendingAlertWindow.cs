/*
 * Two alert windows built on the submission-pending alert window, which supplies the layout and
 * calls the overrides below for the caption, message, e-mail text and log lines. One window shows
 * an order with fills pending confirmation; the other shows an RFS request whose trade
 * confirmation is delayed. Each constructor stores its object before calling PopulateControls,
 * because the overrides read that field. Both message methods return empty text when the object is
 * null.
 */
using BrameVan;
using BrameVan.Common.GridAPI;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;

namespace PrineLia.UI
{
    /// <summary>
    /// Alert for an order whose fills are pending confirmation: the submission-pending alert
    /// window (text, support contacts, e-mail link) with the pending order's texts.
    /// </summary>
    public class FXIOrderPendingAlertWindow : FXIOrderSubmissionPendingAlertWindow, INotificationWindow
    {
        /// <summary>
        /// Set only in the constructor, so the window shows one order for its whole life.
        /// </summary>
        private Order order;

        public FXIOrderPendingAlertWindow(Order OrderObj)
            : base()
        {
            order = OrderObj;
            PopulateControls();
        }

        public Order OrderObj
        {
            get { return order; }
        }

        protected override string GetWindowCaption()
        {
            return MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_STATE_PENDING");
        }

        /// <summary>Same slots as the audit message of an OrderPending event.</summary>
        protected override string GetDisplayMessage()
        {
            if (order == null)
            {
                return string.Empty;
            }

            CurrencyPair Pair = new CurrencyPair(order.CcyPair);
            // The counter currency is the side of the pair the order was not dealt in. For a
            // EUR/USD order dealt in USD it is EUR; dealt in EUR it is USD.
            string OtherCcy = Pair.BaseCurrency == order.DealtCcy ? Pair.VariableCurrency : Pair.BaseCurrency;

            // The eight arguments, in order, are: side, order amount, dealt currency, counter
            // currency, price, then the filled, unfilled and pending amounts, each formatted for
            // the dealt currency.
            return MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_PENDING_TRADING_EVENT", new object[] {
                order.DisplayBuySell, order.DisplayOrderAmount, order.DealtCcy, OtherCcy, order.DisplayPrice,
                FormatterBase.Instance.GetFormattedAmount(order.FilledAmountReceived, order.DealtCcy),
                FormatterBase.Instance.GetFormattedAmount(order.UnfilledAmountReceived, order.DealtCcy),
                FormatterBase.Instance.GetFormattedAmount(order.PendingAmount, order.DealtCcy) });
        }

        protected override string GetEmailContent()
        {
            // The displayed message has no order id, so the e-mail text puts the id in front of
            // it.
            return order.OrderId + " " + GetDisplayMessage();
        }

        protected override void LogMessageOnOKButtonClick()
        {
            // The order id in the log line ties the user's acknowledgement to the order.
            MessageLogger.Instance.LogMessage(MessageLogTypes.INFORMATION, "User clicked ok button in order pending alert window. Order Id: " + order.OrderId);
        }

        protected override void LogMessageOnWindowClosing()
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.INFORMATION, "Closing order pending alert window. Order Id: " + order.OrderId);
        }
    }

    /// <summary>
    /// Alert for an RFS trade whose confirmation is delayed: the submission-pending alert window
    /// with the RFS request's texts.
    /// </summary>
    public class FXITradeConfirmationDelayedAlertWindow : FXIOrderSubmissionPendingAlertWindow, INotificationWindow
    {
        private RFSRequest rfsRequest;

        public FXITradeConfirmationDelayedAlertWindow(RFSRequest RFSRequestObj)
            : base()
        {
            rfsRequest = RFSRequestObj;
            PopulateControls();
        }

        protected override string GetWindowCaption()
        {
            return MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_STATE_DELAYED");
        }

        protected override string GetDisplayMessage()
        {
            if (rfsRequest == null)
            {
                return string.Empty;
            }

            // When the price request is absent, the pair and the dealt currency become empty
            // strings.
            RFSPriceRequest PriceRequest = rfsRequest.RFSPriceRequestObj;
            // The six arguments, in order, are: transaction id, pair, dealt currency, reference
            // id, time stamp and error code.
            return MessageDisplayUtils.Instance.GetDisplayText("ID_TRADE_CONFIRMATION_DELAY_EVENT", new object[] {
                rfsRequest.TransactionId, PriceRequest != null ? PriceRequest.CcyPair : string.Empty,
                PriceRequest != null ? PriceRequest.DealtCcy : string.Empty, rfsRequest.ReferenceId,
                rfsRequest.DisplayTimeStamp, rfsRequest.ErrorCode });
        }

        protected override string GetEmailContent()
        {
            // The message already carries the transaction and reference ids, so, unlike the order
            // alert, nothing is added in front.
            return GetDisplayMessage();
        }

        protected override void LogMessageOnOKButtonClick()
        {
            // The transaction id in the log line ties the user's acknowledgement to the RFS
            // request.
            MessageLogger.Instance.LogMessage(MessageLogTypes.INFORMATION, "User clicked ok button in trade confirmation delayed alert window. Transaction Id: " + rfsRequest.TransactionId);
        }

        protected override void LogMessageOnWindowClosing()
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.INFORMATION, "Closing trade confirmation delayed alert window. Transaction Id: " + rfsRequest.TransactionId);
        }
    }
}
