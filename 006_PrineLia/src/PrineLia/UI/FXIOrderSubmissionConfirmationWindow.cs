using System;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Navigation;
using System.Windows.Controls;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using BrameVan.Portable.Finance;
using System.Windows.Media;

namespace PrineLia.UI
{
    public partial class FXIOrderSubmissionConfirmationWindow : FXIRadWindowBase
    {
        #region private members

        protected FXPriceGrid priceGrid;
        protected FXPriceControlBase priceControlBase;
        #endregion

        #region constructors

        /// <summary>
        /// This constructor leaves both references null. Calling UpdatePrice or the Get methods on
        /// such an instance would dereference null.
        /// </summary>
        public FXIOrderSubmissionConfirmationWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="FXPriceGridObj">A reference to the price grid</param>
        /// <param name="FXPriceControlBaseObj">A reference to the price control (the one which was clicked to submit the order)</param>
        public FXIOrderSubmissionConfirmationWindow(FXPriceGrid FXPriceGridObj, FXPriceControlBase FXPriceControlBaseObj)
        {
            // InitializeComponent must run before Initialize, because Initialize writes to
            // textBlockMessage and focuses btnYes.
            InitializeComponent();
            priceControlBase = FXPriceControlBaseObj;
            priceGrid = FXPriceGridObj;
            // Both references must be assigned before this call, since building the message reads
            // priceGrid and priceControlBase.
            Initialize();
        }
        #endregion

        #region public members

        /// <summary>
        /// Reference to the price grid
        /// </summary>
        public FXPriceGrid FXPriceGridObj
        {
            get { return priceGrid; }
        }

        /// <summary>
        /// Reference to the price control (the one which has been clicked for submitting the order)
        /// </summary>
        public FXPriceControlBase FXPriceControlBaseObj
        {
            get { return priceControlBase; }
        }

        /// <summary>
        /// The complete order details that the user is asked to confirm.
        /// </summary>
        public string OrderDetails
        {
            get { return textBlockMessage.Text; }
        }

        /// <summary>
        /// External API to update the message on the price. To be called only when the price is streaming and the pop up is open
        /// </summary>
        public void UpdatePrice()
        {
            UpdateMessage();
        }
        #endregion

        #region private members
        /// <summary>
        /// Call to update the message which the user is asked to confirm
        /// </summary>
        protected void Initialize()
        {
            FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
            Style = Application.Current.Resources["AlertWindowStyle"] as Style;

            // The title is built from the pair text currently in the grid's combo. Later ticks do
            // not refresh it, only the message.
            Header = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_SUBMIT_CONFIRM_WINDOW_TITLE", GetCcyPair());
            UpdateMessage();

            // Owner must be set before the window is shown for CenterOwner to place it over the
            // main window.
            Owner = Application.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            btnYes.Focus();
        }

        protected void UpdateMessage()
        {
            // The message reads as "<side> <amount> <dealt ccy> @ <price>". UpdatePrice rebuilds
            // the whole string on every tick, so all four parts are read again from the grid and
            // the price control each time.
            string strMessage = GetBuySell() + " " + GetOrderAmount() + " " + GetDealtCcy() + " @ " + GetPrice();
            textBlockMessage.Text = strMessage;
        }

        /// <summary>
        /// Call to return the currency pair whose spot was clicked
        /// </summary>
        protected virtual string GetCcyPair()
        {
            return priceGrid.CcyPairCombo.Text;
        }

        /// <summary>
        /// Call to return the buy and sell identifier based on the spot that was clicked
        /// </summary>
        /// <returns>string representing "Buy" or "Sell"</returns>
        protected virtual string GetBuySell()
        {
            string strDealtCcyFromGrid = GetDealtCcy();
            string strBuySell = String.Empty;

            // When the dealt currency is the base of the pair, the bid control means SELL and the
            // offer means BUY; when it is the term currency, the sides flip. For example, clicking
            // the bid on EUR/USD while dealing in USD gives BUY.
            CurrencyPair cpyObj = new CurrencyPair(GetCcyPair());
            if (cpyObj.BaseCurrency == strDealtCcyFromGrid)
            {
                strBuySell = "SELL_TEXT_PROPER_CASE";
                if (!priceControlBase.IsBidControl)
                {
                    strBuySell = "BUY_TEXT_PROPER_CASE";
                }
            }
            else
            {
                strBuySell = "BUY_TEXT_PROPER_CASE";
                if (!priceControlBase.IsBidControl)
                {
                    strBuySell = "SELL_TEXT_PROPER_CASE";
                }
            }

            return MessageDisplayUtils.Instance.GetDisplayText(strBuySell);
        }

        /// <summary>
        /// Call to return the order submitted with the right grouping and decimal separator
        /// </summary>
        /// <returns>returns the order amount formatted with the right number of decimals, thousand separators etc</returns>
        protected virtual string GetOrderAmount()
        {
            // The absolute amount is used, so the sign of the entered amount never reaches the
            // text. The side comes only from GetBuySell.
            return FormatterBase.Instance.GetFormattedValue(priceGrid.GetOrderAmount(priceControlBase.BookIndex).AbsoluteDecimalAmount);
        }

        /// <summary>
        /// Call to return the currency in which the deal will be or was submitted
        /// </summary>
        protected virtual string GetDealtCcy()
        {
            // If the button content is not a string, this returns null, and the dealt currency
            // then never matches the base in GetBuySell.
            return priceGrid.btnDealtCcy.Content as string;
        }

        /// <summary>
        /// Call to return the price you will get filled at when you place the order
        /// </summary>
        protected virtual string GetPrice()
        {
            string strPrice = priceControlBase.BigFigure + priceControlBase.Pips + priceControlBase.FractionalPips;
            // If any price segment shows "--", the whole price collapses to a single "--" rather
            // than showing a partly filled quote.
            if (strPrice.Contains("--"))
            {
                return "--";
            }
            return strPrice;
        }
        #endregion
    }
}
