/*
 * Builds a pop-up about one order in code: a bold caption, a text with the order details and a
 * centred row of buttons whose OK closes the window. The constructor sets the order, builds the
 * controls and fills the texts from two overridable methods, so a subclass only supplies the
 * caption. The expired-order window adds a Fill @ MKT button that raises an event; the
 * cancelled-order window adds nothing. Both choose a partial or a none caption from the order's
 * filled amount.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using BrameVan;
using BrameVan.Common.GridAPI;
using BrameVan.Portable.Finance;
using BrameVan.Portable.Utils;

namespace PrineLia.UI
{
    /// <summary>
    /// Notification pop-up about one order (expired, cancelled): a header, the order details and
    /// an OK button. The layout is built in code; the subclasses give the texts.
    /// </summary>
    public abstract class OrderNotificationWindow : NotificationWindowBase, INotificationWindow
    {
        /// <summary>
        /// Field initializers run before the base constructor body, so these controls, and a
        /// subclass's own button fields, exist before the layout is built.
        /// </summary>
        protected readonly TextBlock textBlockHeader = new TextBlock() { Margin = new Thickness(5), TextWrapping = TextWrapping.Wrap, FontWeight = FontWeights.Bold };
        protected readonly TextBlock textBlockAlertText = new TextBlock() { Margin = new Thickness(5), TextWrapping = TextWrapping.Wrap };
        protected readonly StackPanel buttonPanel = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(5) };
        protected readonly Button buttonOK = new Button() { Content = "OK", MinWidth = 75, Margin = new Thickness(2) };

        protected OrderNotificationWindow(Order OrderObj)
        {
            // Set first because GetWindowCaption and GetDisplayMessage, called below, read it.
            this.OrderObj = OrderObj;

            StackPanel Root = new StackPanel() { MinWidth = 300 };
            Root.Children.Add(textBlockHeader);
            Root.Children.Add(textBlockAlertText);
            Root.Children.Add(buttonPanel);
            // OK is the only button here; the expired window inserts its button in front of it.
            buttonPanel.Children.Add(buttonOK);
            this.Content = Root;
            this.SizeToContent = true;

            buttonOK.Click += (s, e) => this.Close();

            // These virtual calls run the subclass overrides before the subclass constructor body;
            // the overrides only read OrderObj, which is already set.
            this.Header = GetWindowCaption();
            textBlockHeader.Text = GetWindowCaption();
            textBlockAlertText.Text = GetDisplayMessage();
            // Styles only the buttons present now, which is why the expired window calls
            // ApplyTheme again after adding its button.
            ApplyTheme();
        }

        public Order OrderObj { get; private set; }

        protected abstract string GetWindowCaption();

        /// <summary>Side, amount, pair, price and the filled part of the order.</summary>
        protected virtual string GetDisplayMessage()
        {
            // With no order the text is empty, while the caption still comes from the subclass.
            if (OrderObj == null)
            {
                return string.Empty;
            }

            // Three lines: the order id; side, amount, dealt currency, pair and price; then type,
            // state and filled / unfilled amounts, both formatted in the dealt currency.
            return OrderObj.OrderId + Environment.NewLine
                + OrderObj.DisplayBuySell + " " + OrderObj.DisplayOrderAmount + " " + OrderObj.DealtCcy + " " + OrderObj.CcyPair
                + " @ " + OrderObj.DisplayPrice + Environment.NewLine
                + OrderObj.DisplayOrderType + ", " + OrderObj.DisplayOrderState + ", "
                + FormatterBase.Instance.GetFormattedAmount(OrderObj.FilledAmountReceived, OrderObj.DealtCcy) + " / "
                + FormatterBase.Instance.GetFormattedAmount(OrderObj.UnfilledAmountReceived, OrderObj.DealtCcy);
        }

        public void ApplyTheme()
        {
            try
            {
                this.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                this.Style = Application.Current.Resources["AlertWindowStyle"] as Style;
                textBlockHeader.Foreground = Application.Current.Resources["awForeColor"] as Brush;
                textBlockAlertText.Foreground = Application.Current.Resources["awForeColor"] as Brush;

                // Casts every child to Button, so the panel may hold only buttons.
                foreach (Button ButtonObj in buttonPanel.Children)
                {
                    ButtonObj.Style = Application.Current.Resources["FXIButtonStyle"] as Style;
                }
            }
            catch (Exception Ex)
            {
                // GetType().Name logs the actual subclass, e.g. FXIOrderExpiredNotificationWindow.
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at " + GetType().Name + ".ApplyTheme. ", Ex);
            }
        }

        /// <summary>
        /// Left empty; nothing in these windows depends on settings.
        /// </summary>
        public void ApplySettings()
        {
        }
    }

    /// <summary>
    /// An order expired; the user may fill the rest at market (DisplayAlertController acts on
    /// OrderFillAtMarketRequested).
    /// </summary>
    public class FXIOrderExpiredNotificationWindow : OrderNotificationWindow
    {
        private readonly Button buttonFillAtMarket = new Button() { Content = "Fill @ MKT", MinWidth = 75, Margin = new Thickness(2) };

        public event EventHandler OrderFillAtMarketRequested;

        public FXIOrderExpiredNotificationWindow(Order OrderObj)
            : base(OrderObj)
        {
            // Index 0 puts Fill @ MKT to the left of OK.
            buttonPanel.Children.Insert(0, buttonFillAtMarket);
            // Disabled when there is no order or the order does not allow filling at market.
            buttonFillAtMarket.IsEnabled = OrderObj != null && OrderObj.AllowFillAtMarket;
            buttonFillAtMarket.Click += OnFillAtMarketClick;
            ApplyTheme();
        }

        protected override string GetWindowCaption()
        {
            // A non-zero filled amount picks the partial-expiry text; zero, or no order, picks the
            // none text.
            return MessageDisplayUtils.Instance.GetDisplayText(OrderObj != null && OrderObj.FilledAmountReceived != 0 ? "ID_ORDER_STATE_EXPIRED_PARTIAL" : "ID_ORDER_STATE_EXPIRED_NONE");
        }

        private void OnFillAtMarketClick(object sender, RoutedEventArgs e)
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "Order expired alert: user clicked Fill @ MKT, OrderId: " + OrderObj.OrderId);

            // The window does not close itself, and the event carries no data, so the handler must
            // take the order from this window's OrderObj.
            if (OrderFillAtMarketRequested != null)
            {
                OrderFillAtMarketRequested(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>An order was cancelled (by the user, the system or the broker).</summary>
    public class FXIOrderCancelledNotificationWindow : OrderNotificationWindow
    {
        public FXIOrderCancelledNotificationWindow(Order OrderObj)
            : base(OrderObj)
        {
        }

        protected override string GetWindowCaption()
        {
            // The same rule as the expired window: a non-zero filled amount picks the partial
            // text.
            return MessageDisplayUtils.Instance.GetDisplayText(OrderObj != null && OrderObj.FilledAmountReceived != 0 ? "ID_ORDER_STATE_CANCELLED_PARTIAL" : "ID_ORDER_STATE_CANCELLED_NONE");
        }
    }
}
