/*
 * Shows a "trade verified" alert for one Trade. The trade-taking constructor stores the trade
 * first, then Initialize builds a localized message from it, and the buttons are wired last. The
 * message differs for swaps and for everything else. Details and Print do no work here: they raise
 * ShowTradeTicket or PrintTradeTicket with the stored trade, and subscribers act on it. Close and
 * PreviewClosed only log the trade id, and Close closes the window. ApplyTheme can restyle the
 * window afterwards from application resources.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BrameVan.Portable.GridAPI;
using Telerik.Windows.Controls;

using BrameVan.Portable.Utils;

#endregion

namespace PrineLia.UI
{
  /// <summary>
  /// Interaction logic for FXITradeVerifiedNotificationWindow.xaml
  /// </summary>
  public partial class FXITradeVerifiedNotificationWindow : NotificationWindowBase
  {
    #region Constructors
    /// <summary>
    /// This constructor leaves the trade null, so closing the window through either close path
    /// logs no trade id; it also wires no details or print
    /// handlers.
    /// </summary>
    public FXITradeVerifiedNotificationWindow()
    {
      InitializeComponent();
      btnClose.Click += OnCloseButtonClick;

      PreviewClosed += OnWindowPreviewClosed;
    }

    /// <summary>
    /// The trade must be assigned before Initialize runs, because Initialize dereferences it right
    /// away. A null trade throws a NullReferenceException there.
    /// </summary>
    public FXITradeVerifiedNotificationWindow(Trade TradeObj)
    {
      this.tradeObj = TradeObj;
      // Initialize
      InitializeComponent();
      Initialize();

      // Subscribe to events
      SubscribeToControlEvents();
    }
            
    #endregion

    #region Private Fields
    /// <summary>
    /// Only the trade-taking constructor sets this; the parameterless constructor leaves it null.
    /// </summary>
    private Trade tradeObj;
    #endregion

    #region Public Methods
    /// <summary>
    /// Each resource lookup uses "as", so a resource of the wrong type sets null. Any exception is
    /// logged at Debug and swallowed, which means styles applied before the failure stay in place.
    /// </summary>
    public void ApplyTheme()
    {
      try
      {
        this.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
        this.Style = Application.Current.Resources["AlertWindowStyle"] as Style;

        this.textBlockMessage.Foreground = Application.Current.Resources["awForeColor"] as Brush;
        this.textBlockMessage.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily; ;

        this.btnDetails.Style = Application.Current.Resources["FXIButtonStyle"] as Style;
        this.btnPrint.Style = Application.Current.Resources["FXIButtonStyle"] as Style;
        this.btnClose.Style = Application.Current.Resources["FXIButtonStyle"] as Style;
      }
      catch (Exception exception)
      {
        BrameVan.Portable.Utils.MessageLogger.Instance.LogException(BrameVan.Portable.Utils.MessageLogTypes.Debug, "Exception at FXITradeVerifiedNotificationWindow.ApplyTheme. ",
          exception);
      }
    }
        
    public void ApplySettings()
    {
    }
        
    #endregion

    #region Event Handlers

    /// <summary>
    /// The event is raised only when it has subscribers, and the stored trade reference is passed
    /// through unchanged. Print below follows the same pattern.
    /// </summary>
    private void OnDetailsButtonClick(object sender, RoutedEventArgs e)
    {
      if (this.ShowTradeTicket != null)
      {
        this.ShowTradeTicket(this, new TradeTicketEventArgs { TradeObj = tradeObj });
      }
    }

    private void OnPrintButtonClick(object sender, RoutedEventArgs e)
    {
      if (this.PrintTradeTicket != null)
      {
        this.PrintTradeTicket(this, new TradeTicketEventArgs { TradeObj = tradeObj });
      }
    }

    private void OnCloseButtonClick(object sender, RoutedEventArgs e)
    {
      // TradeId is cast to object so both branches of the conditional share a type. A null trade
      // appends nothing after "Trade Id: ".
      MessageLogger.Instance.LogMessage(MessageLogTypes.Debug,"User clicked on close button in trade verification alert window. Trade Id: " + (this.tradeObj != null ? (object)this.tradeObj.TradeId : null));
      this.Close();
    }

    /// <summary>
    /// Logs for every close path that raises PreviewClosed and leaves the event arguments
    /// untouched.
    /// </summary>
    private void OnWindowPreviewClosed(object sender, WindowPreviewClosedEventArgs e)
    {
      MessageLogger.Instance.LogMessage(MessageLogTypes.Debug, "Closing trade verification alert window. Trade Id: " + (this.tradeObj != null ? (object)this.tradeObj.TradeId : null));
    }
        
    #endregion

    #region Event Publishers
    public event EventHandler<TradeTicketEventArgs> ShowTradeTicket;

    public event EventHandler<TradeTicketEventArgs> PrintTradeTicket;        
    #endregion

    #region Private Methods
    private void Initialize()
    {
      this.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
      this.Style = Application.Current.Resources["AlertWindowStyle"] as Style;

      OrderSides buySell = OrderSides.Buy;
      string counterCurrency = string.Empty;

      // The side is restated relative to the pair's base currency. If the dealt currency is the
      // base, the side stays and the counter currency is the variable one. Otherwise the side
      // flips and the counter currency is the base. Example: a Buy of USD on a pair whose base is
      // EUR becomes Sell, with EUR as the counter currency.
      BrameVan.Portable.Finance.CurrencyPair currencyPair = new BrameVan.Portable.Finance.CurrencyPair(tradeObj.CcyPair);

      // Get buy sell addition for variable currency
      if (currencyPair.BaseCurrency == tradeObj.DealtCcy)
      {
        buySell = tradeObj.BuySell;
        counterCurrency = currencyPair.VariableCurrency;
      }
      else
      {
        buySell = (tradeObj.BuySell == OrderSides.Buy) ? OrderSides.Sell : OrderSides.Buy;
        counterCurrency = currencyPair.BaseCurrency;
      }

      // Get message 
      string message = string.Empty;

      object[] messageParams = null;

      //If Trade is Swap, then generate message depending on near dealt amount and far dealt amount
      if (tradeObj.TradeType == TradeTypes.FXSwap || tradeObj.TradeType == TradeTypes.SWAP)
      {
        // Exact equality of the near and far amounts picks the template. On a mismatch the far
        // amount is added, so the array grows from 6 to 7 parameters.
        bool nearFarDealtAmountMatch = (tradeObj.DealtAmount == tradeObj.FarDealtAmount);

        string messageID = "ID_TRADE_VERIFIED_SWAP_ALERT";

        messageParams = new object[6];

        // Check for mismatch in near dealt amount and far dealt amount
        if (!nearFarDealtAmountMatch)
        {
          messageParams = new object[7];

          messageID = "ID_TRADE_VERIFIED_MISMATCH_SWAP_ALERT";
        }

        // Slots fill in this order: side, opposite side, near amount, far amount (mismatch only),
        // dealt currency, counter currency, swap points. That gives indices 0–5 when the amounts
        // match and 0–6 when they don't, so every slot is filled.
        int parameterIndex = 0;
        messageParams.SetValue(buySell == OrderSides.Buy ? MessageDisplayUtils.Instance.GetDisplayText("BUY_TEXT_PROPER_CASE") : MessageDisplayUtils.Instance.GetDisplayText("SELL_TEXT_PROPER_CASE"), parameterIndex++);
        // The opposite side describes the far leg of the swap.
        messageParams.SetValue(buySell == OrderSides.Buy ? MessageDisplayUtils.Instance.GetDisplayText("SELL_TEXT_PROPER_CASE") : MessageDisplayUtils.Instance.GetDisplayText("BUY_TEXT_PROPER_CASE"), parameterIndex++);
        messageParams.SetValue(this.tradeObj.DisplayDealtAmount, parameterIndex++);

        if (!nearFarDealtAmountMatch)
        {
          messageParams.SetValue(this.tradeObj.DisplayFarDealtAmount, parameterIndex++);
        }

        messageParams.SetValue(tradeObj.DealtCcy, parameterIndex++);
        messageParams.SetValue(counterCurrency, parameterIndex++);
        messageParams.SetValue(tradeObj.DisplaySwapPoints, parameterIndex++);

        message = MessageDisplayUtils.Instance.GetDisplayText(messageID, messageParams);
      }
      else   //If trade is spot then generate message                                                 
      {
        // Any trade type other than the two swap types takes this branch. It uses five fixed
        // slots: side, dealt amount, dealt currency, counter currency and rate.
        messageParams = new object[5];

        messageParams.SetValue(buySell == OrderSides.Buy ? MessageDisplayUtils.Instance.GetDisplayText("BUY_TEXT_PROPER_CASE") : MessageDisplayUtils.Instance.GetDisplayText("SELL_TEXT_PROPER_CASE"), 0);
        messageParams.SetValue(this.tradeObj.DisplayDealtAmount, 1);
        messageParams.SetValue(tradeObj.DealtCcy, 2);
        messageParams.SetValue(counterCurrency, 3);
        messageParams.SetValue(tradeObj.DisplayRate, 4);
        message = MessageDisplayUtils.Instance.GetDisplayText("ID_TRADE_VERIFIED_SPOT_ALERT", messageParams);                
      }

      // Set counter party name 
      this.textBlockCounterParty.Text = tradeObj.CounterParty;

      // Set message
      this.textBlockMessage.Text = message;

      //Set header
      this.Header = tradeObj.TradeId + ": " + MessageDisplayUtils.Instance.GetDisplayText("TRADE_VERIFIED_PROPER_CASE");
    }

    /// <summary>
    /// Called once from the trade constructor. Calling it again would attach every handler twice,
    /// so each click would raise or log twice.
    /// </summary>
    private void SubscribeToControlEvents()
    {
      btnDetails.Click += OnDetailsButtonClick;
      btnPrint.Click += OnPrintButtonClick;
      btnClose.Click += OnCloseButtonClick;
      PreviewClosed += OnWindowPreviewClosed;
    }
    #endregion    
  }  

  /// <summary>
  /// Carries the trade reference out to ShowTradeTicket and PrintTradeTicket subscribers.
  /// </summary>
  public class TradeTicketEventArgs : System.EventArgs
  {
    public Trade TradeObj { get; set; }
  }

}
