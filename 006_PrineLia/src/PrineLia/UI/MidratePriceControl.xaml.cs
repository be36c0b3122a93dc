/*
 * Shows a mid-rate price as pips plus fractional pips, with bid and offer buttons that raise
 * MidRateOrderRequested to ask for an order at that mid price. Callers push state through
 * UpdatePrice, ClearPrice and DisableTrading, and each of these reruns UpdateControlsUIStates.
 * That method enables the buttons only when a price is shown, the user's trading mode is not
 * read-only and trading is not disabled. The SingleClickDealing option decides whether a single
 * left press or a double click submits. Initialize must run before the buttons are clicked,
 * because the click handlers read the options it loads.
 */
namespace PrineLia.UI
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using PrineLia.GlobalData;
    using BrameVan.Common.Data;
    using BrameVan.Common.RefData;
    using BrameVan.Portable.Finance;
    using BrameVan.Portable.GlobalData;
    using BrameVan.Portable.GridAPI;

    /// <summary>
    /// Carries the chosen side and the price object held when the button was clicked, for
    /// subscribers of MidRateOrderRequested.
    /// </summary>
    public class MidRateOrderRequestEventArgs : System.EventArgs
    {
        private BidOffer bidOffer;
        private DisplayFXBenchmarkPrice benchmarkPrice;

        public MidRateOrderRequestEventArgs(BidOffer Side, DisplayFXBenchmarkPrice BenchmarkPrice)
        {
            this.bidOffer = Side;
            this.benchmarkPrice = BenchmarkPrice;
        }
        public BidOffer OrderSide
        {
            get { return this.bidOffer; }
        }

        public DisplayFXBenchmarkPrice MidPrice
        {
            get { return this.benchmarkPrice; }
        }
    }

    public partial class MidRateTradeControl : UserControl
    {
        public delegate void OrderRequestAtMidRateEventHandler(object sender, MidRateOrderRequestEventArgs e);

        /// <summary>
        /// The last price passed to UpdatePrice. ClearPrice sets it back to null, and the submit
        /// methods refuse to raise the event while it is null.
        /// </summary>
        private DisplayFXBenchmarkPrice benchmarkPrice;
        /// <summary>
        /// Together with disableToolTipText, holds the last DisableTrading arguments so that
        /// repeated identical calls can be skipped.
        /// </summary>
        private bool disableTrading;
        private string disableToolTipText = string.Empty;
        /// <summary>
        /// Loaded by Initialize. The click handlers read FXIOptionsObj from it to pick between
        /// single-click and double-click dealing.
        /// </summary>
        protected Options userOptions;

        public MidRateTradeControl()
        {
            this.InitializeComponent();

            this.buttonBid.MouseEnter += new MouseEventHandler(this.OnBidButtonMouseEnter);
            this.buttonOffer.MouseEnter += new MouseEventHandler(this.OnOfferButtonMouseEnter);

            this.buttonBid.MouseLeave += new MouseEventHandler(this.OnTradeButtonMouseLeave);
            this.buttonOffer.MouseLeave += new MouseEventHandler(this.OnTradeButtonMouseLeave);

            // Remove any existing handlers to ensure only one single handler is triggered
            this.buttonBid.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(OnBidPreviewMouseLeftButtonDown);
            this.buttonBid.PreviewMouseDoubleClick -= new MouseButtonEventHandler(OnBidPreviewMouseDoubleClick);
            // Add handlers for single click trading option
            this.buttonBid.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(OnBidPreviewMouseLeftButtonDown);
            // Both the press and the double-click handlers stay attached to the same button, and
            // each checks SingleClickDealing, so only one of the two paths submits for a given
            // setting.
            this.buttonBid.PreviewMouseDoubleClick += new MouseButtonEventHandler(OnBidPreviewMouseDoubleClick);

            // Remove any existing handlers to ensure only one single handler is triggered
            this.buttonOffer.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(OnOfferPreviewMouseLeftButtonDown);
            this.buttonOffer.PreviewMouseDoubleClick -= new MouseButtonEventHandler(OnOfferPreviewMouseDoubleClick);
            // Add handlers for single click trading option
            this.buttonOffer.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(OnOfferPreviewMouseLeftButtonDown);
            this.buttonOffer.PreviewMouseDoubleClick += new MouseButtonEventHandler(OnOfferPreviewMouseDoubleClick);
        }

        /// <summary>
        /// The text is set before the state update because UpdateControlsUIStates decides
        /// enablement from pipsTextBlock.Text, not from the stored price.
        /// </summary>
        public void UpdatePrice(DisplayFXBenchmarkPrice BenchmarkPrice)
        {
            this.benchmarkPrice = BenchmarkPrice;

            this.pipsTextBlock.Text = BenchmarkPrice.DisplayMid.Pips;
            this.fractionalPipsTextBlock.Text = BenchmarkPrice.DisplayMid.FractionalPips;

            this.UpdateControlsUIStates();
        }

        /// <summary>
        /// "--" is the marker for no price: UpdateControlsUIStates disables the buttons on it, and
        /// the submit methods ignore clicks while it is shown.
        /// </summary>
        public void ClearPrice()
        {
            this.benchmarkPrice = null;

            this.pipsTextBlock.Text = "--";
            this.fractionalPipsTextBlock.Text = "--";

            this.UpdateControlsUIStates();
        }

        public DisplayFXBenchmarkPrice BenchmarkPriceObj
        {
            get { return this.benchmarkPrice; }
        }

        public event OrderRequestAtMidRateEventHandler MidRateOrderRequested;

        public void Initialize()
        {
            // The as cast leaves userOptions null if the global options object is not an Options
            // instance.
            this.userOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;
        }

        /// <summary>
        /// Button colours go through the hover-aware style methods, so a button under the cursor
        /// keeps its highlight brush after a theme change.
        /// </summary>
        public void ApplyTheme()
        {
            this.UpdateBidButtonStyle();
            this.borderMidOrderControl.BorderBrush = Application.Current.Resources["midOrderControlBorder"] as Brush;
            this.textBlockMidLabel.Foreground = Application.Current.Resources["midOrderLabelForeGround"] as Brush;
            this.midOrderPriceBorder.Background = Application.Current.Resources["midOrderPriceBackGround"] as SolidColorBrush;
            this.textBlockMidRate.Foreground = Application.Current.Resources["midOrderPriceForeGround"] as SolidColorBrush;
            this.pipsTextBlock.Foreground = Application.Current.Resources["midOrderPriceForeGround"] as SolidColorBrush;
            this.fractionalPipsTextBlock.Foreground = Application.Current.Resources["midOrderPriceForeGround"] as SolidColorBrush;

            this.UpdateOfferButtonStyle();
        }

        public void DisableTrading(bool Disabled, string ToolTipText)
        {
            // Refreshes only when the flag or the text changes. For example, calling
            // DisableTrading(true, "x") twice runs UpdateControlsUIStates once.
            if (Disabled != this.disableTrading || ToolTipText != this.disableToolTipText)
            {
                this.disableTrading = Disabled;
                this.disableToolTipText = ToolTipText;
                this.UpdateControlsUIStates();
            }
        }

        #region Event Handlers
        private void OnBidButtonMouseEnter(object sender, MouseEventArgs e)
        {
            this.UpdateBidButtonStyle();
        }

        private void OnOfferButtonMouseEnter(object sender, MouseEventArgs e)
        {
            this.UpdateOfferButtonStyle();
        }

        /// <summary>
        /// Shared by both buttons and ignores sender, so it recomputes both styles from IsMouseOver
        /// rather than tracking which button was left.
        /// </summary>
        private void OnTradeButtonMouseLeave(object sender, MouseEventArgs e)
        {
            this.UpdateBidButtonStyle();
            this.UpdateOfferButtonStyle();
        }

        /// <summary>
        /// Picks the highlight brushes while the cursor is over the bid button and the neutral
        /// mid-order brushes otherwise. The offer method below does the same with offer brushes.
        /// </summary>
        private void UpdateBidButtonStyle()
        {
            if (this.buttonBid.IsMouseOver)
            {
                this.buttonBid.Background = Application.Current.Resources["pcBidHighlightColor"] as SolidColorBrush;
                this.buttonBid.Foreground = Application.Current.Resources["pcBidPipsForeground"] as SolidColorBrush;
            }
            else
            {
                this.buttonBid.Background = Application.Current.Resources["midOrderButtonBackground"] as SolidColorBrush;
                this.buttonBid.Foreground = Application.Current.Resources["midOrderButtonForeground"] as SolidColorBrush;
            }
        }

        private void UpdateOfferButtonStyle()
        {
            if (this.buttonOffer.IsMouseOver)
            {
                this.buttonOffer.Background = Application.Current.Resources["pcOfferHighlightColor"] as SolidColorBrush;
                this.buttonOffer.Foreground = Application.Current.Resources["pcOfferPipsForeground"] as SolidColorBrush;
            }
            else
            {
                this.buttonOffer.Background = Application.Current.Resources["midOrderButtonBackground"] as SolidColorBrush;
                this.buttonOffer.Foreground = Application.Current.Resources["midOrderButtonForeground"] as SolidColorBrush;
            }
        }

        private void OnOfferPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // PreviewMouseDoubleClick is raised for any mouse button, so only a left double click
            // can trade.
            if (e.ChangedButton != MouseButton.Left)
                return;

            // Submits only when single-click dealing is off. When it is on, the press handler has
            // already handled the click.
            if (!this.userOptions.FXIOptionsObj.SingleClickDealing)
            {
                this.SubmitOfferAtMidOrder();
            }
        }

        private void OnBidPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
                return;

            if (!this.userOptions.FXIOptionsObj.SingleClickDealing)
            {
                this.SubmitBidAtMidOrder();
            }
        }

        private void OnOfferPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // With single-click dealing on, the first left press submits at once and no double
            // click is needed.
            if (this.userOptions.FXIOptionsObj.SingleClickDealing)
            {
                this.SubmitOfferAtMidOrder();
            }
        }

        private void OnBidPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.userOptions.FXIOptionsObj.SingleClickDealing)
            {
                this.SubmitBidAtMidOrder();
            }
        }

        private void UpdateControlsUIStates()
        {
            // Any one condition disables both buttons: no price shown, a read-only trading mode in
            // the user's permissions, or trading disabled through DisableTrading.
            if (this.pipsTextBlock.Text == "--" || BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.OCXTradingMode == OCXTradingModes.ReadOnly || this.disableTrading)
            {
                this.buttonBid.IsEnabled = false;
                this.buttonOffer.IsEnabled = false;
            }
            else
            {
                this.buttonBid.IsEnabled = true;
                this.buttonOffer.IsEnabled = true;
            }

            // The warning icon and tooltip appear only when trading is disabled and a reason text
            // was given. Disabling with a null or empty text turns the buttons off without any
            // warning.
            if (this.disableTrading && !string.IsNullOrEmpty(this.disableToolTipText))
            {
                this.textBlockWarning.Visibility = System.Windows.Visibility.Visible;
                this.toolTipWarning.Content = this.disableToolTipText;

            }
            else
            {
                this.textBlockWarning.Visibility = System.Windows.Visibility.Collapsed;
                this.toolTipWarning.Content = string.Empty;
            }
        }

        private void SubmitBidAtMidOrder()
        {
            // Rechecks both the stored price and the "--" marker, so a click cannot send a missing
            // or cleared price even when it reaches this method.
            if (this.benchmarkPrice == null || this.pipsTextBlock.Text == "--")
                return;

            // With no subscribers the click does nothing. Otherwise the event is raised with this
            // control as sender and the Bid side.
            if (this.MidRateOrderRequested != null)
            {
                MidRateOrderRequestEventArgs e1 = new MidRateOrderRequestEventArgs(BidOffer.Bid, this.benchmarkPrice);
                this.MidRateOrderRequested(this, e1);
            }
        }

        private void SubmitOfferAtMidOrder()
        {
            if (this.benchmarkPrice == null || this.pipsTextBlock.Text == "--")
                return;

            if (this.MidRateOrderRequested != null)
            {
                // Identical to the bid path except that the Offer side is sent with the same mid
                // price object.
                MidRateOrderRequestEventArgs e1 = new MidRateOrderRequestEventArgs(BidOffer.Offer, this.benchmarkPrice);
                this.MidRateOrderRequested(this, e1);
            }
        }
        #endregion
    }
}
