/*
 * Shows one Trade in named text blocks and keeps tradeObj and tradeType as the shared state.
 * CreateTradeTicketDetails builds a view for the trade's type and fills it through Populate.
 * UpdateTradeTicketDetails copies another view's trade into this one. UpdateTradeTicketLayout
 * hides rows according to tradeType, and Populate does not call it, so it runs after the trade is
 * set. GetPrintDocument hands the held trade to HtmlTradeTicketPrinter to fill an HTML template.
 */
namespace PrineLia.UI
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using BrameVan.Portable.Finance;
    using BrameVan.Portable.GridAPI;
    using BrameVan.Portable.Utils;

    /// <summary>
    /// The body of the trade ticket: the details of one trade (the far leg too for swaps). Its
    /// print form is the trade ticket template filled by HtmlTradeTicketPrinter.
    /// </summary>
    public partial class TradeTicketDetails : UserControl
    {
        /// <summary>
        /// Decides which rows the layout shows; the constructor sets it, and Populate and
        /// UpdateTradeTicketDetails overwrite it.
        /// </summary>
        private TradeTypes tradeType;
        /// <summary>
        /// Stays null until Populate runs; while it is null, TradeId is empty and GetPrintDocument
        /// returns the template unchanged.
        /// </summary>
        private Trade tradeObj;

        /// <summary>
        /// Defaults to Spot, so the layout hides all forward and far-leg rows until a trade sets
        /// another type.
        /// </summary>
        public TradeTicketDetails()
            : this(TradeTypes.Spot)
        {
        }

        public TradeTicketDetails(TradeTypes TradeType)
        {
            InitializeComponent();
            tradeType = TradeType;
        }

        public static TradeTicketDetails CreateTradeTicketDetails(Trade TradeObj)
        {
            TradeTicketDetails details = new TradeTicketDetails(TradeObj.TradeType);
            details.Populate(TradeObj);
            return details;
        }

        /// <summary>
        /// Shows the trade of another details view (the copy used for printing).
        /// </summary>
        public void UpdateTradeTicketDetails(TradeTicketDetails Source)
        {
            // The type is copied even when Source holds no trade; the texts then keep whatever
            // they showed before.
            tradeType = Source.tradeType;
            if (Source.tradeObj != null)
            {
                Populate(Source.tradeObj);
            }
        }

        /// <summary>
        /// Outright rows for outrights and swaps, far-leg rows for the two-leg types only.
        /// </summary>
        public void UpdateTradeTicketLayout()
        {
            // Swap gives twoLegs and forward, so all three rows show; Outright or NDF shows only
            // the outright row; Spot sets all three to zero height.
            bool twoLegs = tradeType == TradeTypes.Swap || tradeType == TradeTypes.NDSwap || tradeType == TradeTypes.FwdFwd;
            bool forward = twoLegs || tradeType == TradeTypes.Outright || tradeType == TradeTypes.NDF;
            rowOutright.Height = forward ? GridLength.Auto : new GridLength(0);
            rowFarLeg.Height = twoLegs ? GridLength.Auto : new GridLength(0);
            rowFarRate.Height = twoLegs ? GridLength.Auto : new GridLength(0);
        }

        /// <summary>
        /// Print look: black on white.
        /// </summary>
        public void UpdatePrintTradeTicket()
        {
            this.Background = Brushes.White;
            this.Foreground = Brushes.Black;
        }

        public void ApplyTheme()
        {
            if (Application.Current != null)
            {
                // Keeps the current foreground when the resource is missing or is not a Brush.
                this.Foreground = Application.Current.Resources["awForeColor"] as Brush ?? this.Foreground;
            }
        }

        /// <summary>
        /// The given template filled with this view's trade; the template as it is while no trade
        /// is shown.
        /// </summary>
        public string GetPrintDocument(string TradeTicketTemplate)
        {
            if (tradeObj == null)
            {
                return TradeTicketTemplate;
            }
            // Printing uses the trade object, not the texts on screen.
            return HtmlTradeTicketPrinter.Instance().GetPrintDocument(tradeObj, TradeTicketTemplate);
        }

        public string TradeId
        {
            get { return tradeObj != null ? tradeObj.TradeId : string.Empty; }
        }

        private void Populate(Trade TradeObj)
        {
            tradeObj = TradeObj;
            tradeType = TradeObj.TradeType;

            // The parsed pair supplies the base and variable currency names for the Buys and Sells
            // texts.
            CurrencyPair ccyPair = new CurrencyPair(TradeObj.CcyPair);
            bool buy = TradeObj.BuySell == OrderSides.Buy;
            string buysText = MessageDisplayUtils.Instance.GetDisplayText("BUYS_TEXT_PROPER_CASE");
            string sellsText = MessageDisplayUtils.Instance.GetDisplayText("SELLS_TEXT_PROPER_CASE");

            textBlockTradeId.Text = TradeObj.TradeId;
            textBlockOrderId.Text = TradeObj.OrderId;
            textBlockTradeType.Text = TradeObj.DisplayTradeType;
            textBlockCcyPair.Text = TradeObj.CcyPair;
            textBlockOrganization.Text = TradeObj.CustomerOrg;
            textBlockUser.Text = TradeObj.Trader;
            // Labels combine the account with localized texts, for example the account followed by
            // the buys text and a colon.
            textBlockAccountBuys.Text = TradeObj.CustomerAccount + " " + buysText + ":";
            textBlockAccountSells.Text = TradeObj.CustomerAccount + " " + sellsText + ":";
            // For a buy, Buys shows the base currency with the base amount and Sells shows the
            // variable currency with the term amount. Any side other than Buy swaps the two.
            textBlockBuys.Text = buy ? ccyPair.BaseCurrency + " " + TradeObj.DisplayBaseAmount : ccyPair.VariableCurrency + " " + TradeObj.DisplayTermAmount;
            textBlockSells.Text = buy ? ccyPair.VariableCurrency + " " + TradeObj.DisplayTermAmount : ccyPair.BaseCurrency + " " + TradeObj.DisplayBaseAmount;
            textBlockTradeDate.Text = TradeObj.DisplayTradeDate;
            textBlockValueDate.Text = TradeObj.DisplayValueDate;
            textBlockCounterParty.Text = TradeObj.CounterParty;
            textBlockSpotRate.Text = TradeObj.DisplaySpotRate;
            textBlockForwardPoints.Text = TradeObj.DisplayForwardPoints;
            textBlockRate.Text = TradeObj.DisplayRate;
            // Far-leg fields are filled for every trade type; the layout decides whether their
            // rows are visible.
            textBlockFarValueDate.Text = TradeObj.DisplayFarValueDate;
            textBlockSwapPoints.Text = TradeObj.DisplaySwapPoints;
            textBlockFarForwardPoints.Text = TradeObj.DisplayFarForwardPoints;
            textBlockFarRate.Text = TradeObj.DisplayFarRate;
        }
    }
}
