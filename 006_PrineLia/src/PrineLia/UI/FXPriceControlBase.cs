using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;

namespace PrineLia.UI
{
    /// <summary>
    /// Shared base for price buttons. It holds identity, book position and user options, and turns
    /// clicks into OrderRequested according to the single-click dealing setting.
    /// </summary>
    public abstract class FXPriceControlBase : ButtonBase
    {
        /// <summary>
        /// The identity, bid/ask side and book index are fixed here and exposed only through
        /// read-only properties.
        /// </summary>
        public FXPriceControlBase(string UniqueId, bool BidControl, int IndexAtBook)
        {
            uId = UniqueId;
            isBidControl = BidControl;
            bookIndex = IndexAtBook;
            this.Focusable = true;
            this.IsTabStop = true;
            normalBorderThickness = new Thickness(1);
            focussedBorderThickness = new Thickness(1);
            this.FocusVisualStyle = Application.Current.Resources["FXIPriceControlFocusVisual"] as Style;
        }

        /// <summary>
        /// Order matters: the mode is set before graphics are built, and the options are loaded
        /// before the click handlers can fire. A derived class that overrides this must call the
        /// base.
        /// </summary>
        public virtual void Initialize()
        {
            PriceDisplayMode = PriceDisplayModes.ESP;
            InitializeGraphicsObjects();
            // Null if the global options object is not this Options type. The click handlers would
            // then fail when they read the dealing setting.
            UserOptions = AppData.OptionsObj as BrameVan.Common.RefData.Options;
            ConnectToEvents();
        }

        /// <summary>
        /// "--" marks an empty price on screen, and a zero Price marks it in data.
        /// </summary>
        public virtual void ClearPrice()
        {
            Price = 0;
            PriceMovementIndicator = PriceMovementIndicators.None;
            BigFigure = "--";
            Pips = "--";
            FractionalPips = "--";
            Size = "--";
            Provider = "--";
            TotalSize = "--";
        }

        public virtual void ClearAdditionalPrice()
        {
            AdditionalPips = "--";
            AdditionalFractionalPips = "--";
        }

        public virtual void DisplayBuySellLabels(bool Display)
        {
        }

        public virtual void EnableAdditionalPriceDisplay(bool Enable, bool DisplaySpread)
        {
            
        }

        public virtual void UpdateAspectRatio(bool IncreaseHeight)
        {

        }

        public virtual void ApplyTheme()
        {
        }

        protected virtual void InitializeGraphicsObjects()
        {
        }

        protected virtual void ConnectToEvents()
        {
            try
            {
                // Removing first and then adding keeps each handler attached exactly once, even if
                // Initialize or ConnectToEvents runs more than once. Removing a handler that was
                // never added does nothing.
                this.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(OnPreviewMouseLeftButtonDown);
                this.PreviewMouseDoubleClick -= new MouseButtonEventHandler(OnPreviewMouseDoubleClick);
            }
            finally
            {
                // In the finally block, so the handlers are attached even if the removal throws.
                this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(OnPreviewMouseLeftButtonDown);
                this.PreviewMouseDoubleClick += new MouseButtonEventHandler(OnPreviewMouseDoubleClick);
            }
        }
        #region Methods

        /// <summary>
        /// Gets the UniqueId for the control. This is this UniqueId of the CurrencyPairData to which this control is bound.
        /// </summary>
        public string UID
        {
            get { return uId; }
        }

        /// <summary>
        /// Gets whether this is a Bid control or an Ask one.
        /// </summary>
        public bool IsBidControl
        {
            get { return isBidControl; }
        }

        public PriceDisplayModes PriceDisplayMode { get; set; }

        /// <summary>
        /// Gets or sets whether trading is disabled or not. If trading is disabled, the price click is not processed.
        /// </summary>
        public bool TradingDisabled { get; set; }

        /// <summary>
        /// Gets the index used for this control in the Forex Book display.
        /// </summary>
        public int BookIndex
        {
            get { return bookIndex; }
        }

        /// <summary>
        /// Gets or sets the Price for this control.
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// Gets or sets the AdditionalPips field of the Additional Price in the control.
        /// </summary>
        public virtual string AdditionalPips { get; set; }

        /// <summary>
        /// Gets or sets the AdditionalFractionalPips field of the Additional Price in the control.
        /// </summary>
        public virtual string AdditionalFractionalPips { get; set; }

        /// <summary>
        /// Gets or sets whether this user order displayed in the control.
        /// </summary>
        public virtual bool UserOrder { get; set; }        

        /// <summary>
        /// Gets or sets whether the control is being used to display an order.
        /// </summary>
        public virtual bool DisplayedOrder { get; set; }

        /// <summary>
        /// Gets the actual height of the control.
        /// </summary>
        public virtual double ControlHeight
        {
            get { return 0; }
        }

        /// <summary>
        /// Gets or sets the QuoteId associated with this control.
        /// </summary>
        public virtual string QuoteId { get; set; }

        #endregion

        #region Abstract Attributes

        /// <summary>
        /// Gets/Sets the Action text - Buy or Sell - for this control.
        /// </summary>
        public abstract string BuySellText { get; set; }

        /// <summary>
        /// Gets/Sets the BigFigure component of the Price for this control.
        /// </summary>
        public abstract string BigFigure { get; set; }

        /// <summary>
        /// Gets/Sets the Pips component of the Price for this control.
        /// </summary>
        public abstract string Pips { get; set; }

        /// <summary>
        /// Gets/Sets the FractionalPips component of the Price for this control.
        /// </summary>
        public abstract string FractionalPips { get; set; }

        /// <summary>
        /// Gets/Sets the Provider name for this control.
        /// </summary>
        public abstract string Provider { get; set; }

        /// <summary>
        /// Gets/Sets the Size field for this control.
        /// </summary>
        public abstract string Size { get; set; }

        /// <summary>
        /// Gets/Sets the TotalSize field for this control.
        /// </summary>
        public abstract string TotalSize { get; set; }

        /// <summary>
        /// Gets/Sets the ValueDate for this control.
        /// </summary>
        public abstract string ValueDate { get; set; }

        /// PriceMovementIndicator indicators whether the price has increased or decreased or displayed as is. Depending on the indication,
        /// the Price and its Size components are displayed with different backgrounds.
        public abstract PriceMovementIndicators PriceMovementIndicator { set; }

        #endregion

        #region Virtual Attributes

        /// <summary>
        /// Method to hide the size component of a price control.
        /// </summary>
        public virtual void HideSize(bool Hide)
        {
        }

        /// <summary>
        /// Method to hide the total size component of a price control.
        /// </summary>
        public virtual void HideTotalSize(bool Hide)
        {
        }

        /// <summary>
        /// Method to hide the provider name of a price control.
        /// </summary>
        public virtual void HideProviderName(bool Hide)
        {
        }

        #endregion

        #region Events

        /// <summary>
        /// Event to indicate that an Order Ticket is being Requested for the Price Control.
        /// </summary>
        public event EventHandler OrderRequested;

        #endregion

        #region Event Handlers

        void OnClick(object sender, RoutedEventArgs e)
        {
        }

        void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Filter clicks that are being done on Close X button etc
            Point pt = e.GetPosition(sender as UIElement);
            if (FilterClick(pt))
                return;

            // Single-click dealing requests the order on the first press. When it is off, the
            // double-click handler below takes over, so one gesture never raises two requests.
            // UserOptions must be set by Initialize before any click arrives.
            if (UserOptions.FXIOptionsObj.SingleClickDealing)
                NotifyOrderRequest();
        }

        void OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only the left button may request an order. This matches the left-button-only
            // single-click path.
            if (e.ChangedButton != MouseButton.Left)
                return;
            // Filter clicks that are being done on Close X button etc
            Point pt = e.GetPosition(sender as UIElement);
            if (FilterClick(pt))
                return;

            // The inverse of the single-click check: a double click requests an order only when
            // single-click dealing is off.
            if (!(UserOptions.FXIOptionsObj.SingleClickDealing))
                NotifyOrderRequest();
        }

        /// <summary>
        /// Override to return true for points, relative to this control, that must not request an
        /// order. The default lets every point through.
        /// </summary>
        protected virtual bool FilterClick(Point Pt)
        {
            return false;
        }

        protected void NotifyOrderRequest()
        {
            // A price that shows the user's own order never raises an order request.
            if (UserOrder)
                return;
            // The handler is read twice, so the null check and the call are not atomic. Raising
            // from the UI thread alone keeps this consistent.
            if (OrderRequested != null)
                OrderRequested(this, new EventArgs());
        }

        #endregion

        #region Protected Members
        protected string uId;
        protected bool isBidControl;
        protected int bookIndex;
        protected Thickness normalBorderThickness;
        protected Thickness focussedBorderThickness;
        protected BrameVan.Common.RefData.Options UserOptions;
        protected Brush normalBackgroundColor;
        protected Brush highlightBackgroundColor;
        #endregion
    }

    /// <summary>
    /// Base for quote-request controls. Spot-style fields are no-ops here, and the forward and swap
    /// fields take their place.
    /// </summary>
    public abstract class FXRFSPriceControlBase : FXPriceControlBase
    {
        public FXRFSPriceControlBase(string UniqueId, bool BidControl, int IndexAtBook)
            : base(UniqueId, BidControl, IndexAtBook)
        {
        }

        /// <summary>
        /// Calls the base first, which sets ESP, and then replaces it, so these controls always end
        /// in RFS mode.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            PriceDisplayMode = PriceDisplayModes.RFS;
        }

        public override void ApplyTheme()
        {
            UpdateTheme();
        }

        /// <summary>
        /// Outright points and mid rate clear to empty rather than "--", so they show blank instead
        /// of the placeholder.
        /// </summary>
        public override void ClearPrice()
        {
            base.ClearPrice();
            Provider = "--";
            MidSwapPoints = "--";
            SwapPoints = "--";
            PriceMovementIndicator = PriceMovementIndicators.None;
            SpotRate = "--";
            NearPoints = "--";
            FarPoints = "--";
            OutrightPoints = string.Empty;
            MidRate = string.Empty;
            BuyAmount = "--";
            SellAmount = "--";
            FarBuyAmount = "--";
            FarSellAmount = "--";
        }

        public virtual void UpdateLayout(TradeTypes TradeType)
        {
        }

        protected abstract void UpdateTheme();

        #region Overridden Attributes
        /// <summary>
        /// The spot-style parts are ignored. Setting them, including from the base ClearPrice, has
        /// no effect, and reading them always gives empty.
        /// </summary>
        public override string BuySellText
        {
            get { return string.Empty; }
            set
            {
            }
        }

        public override string BigFigure
        {
            get { return string.Empty; }
            set
            {
            }
        }

        public override string Pips
        {
            get { return string.Empty; }
            set
            {
            }
        }

        public override string FractionalPips
        {
            get { return string.Empty; }
            set
            {
            }
        }

        public override string Size
        {
            get { return string.Empty; }
            set
            {
            }
        }

        public override string TotalSize
        {
            get { return string.Empty; }
            set
            {
            }
        }

        public override string ValueDate
        {
            get { return string.Empty; }
            set
            {
            }
        }
        #endregion

        #region Abstract Attributes
        /// <summary>
        /// Gets/Sets the SpotRate for this control.
        /// </summary>
        public abstract string SpotRate { get; set; }

        /// <summary>
        /// Gets/Sets the BuyAmount for this control.
        /// </summary>
        public abstract string BuyAmount { get; set; }

        /// <summary>
        /// Gets/Sets the SellAmount for this control.
        /// </summary>
        public abstract string SellAmount { get; set; }
        #endregion

        #region Virtual Attributes
        /// <summary>
        /// Gets/Sets whether to hide the OutrightPoints.
        /// </summary>
        public virtual bool HideOutrightPoints
        {
            get { return hideOutrightPoints; }
            set
            {
                // Relayouts only on a real change, and always as a forward layout whatever the
                // trade type currently shown.
                if (value != hideOutrightPoints)
                {
                    hideOutrightPoints = value;
                    UpdateLayout(TradeTypes.Forward);
                }
            }
        }

        /// <summary>
        /// Gets/Sets the MidSwapPoints field on this control.
        /// </summary>
        public virtual string MidSwapPoints { get; set; }

        /// <summary>
        /// Gets/Sets the SwapPoints field on this control.
        /// </summary>
        public virtual string SwapPoints { get; set; }

        /// <summary>
        /// Gets/Sets the NearPoints field on this control.
        /// </summary>
        public virtual string NearPoints { get; set; }

        /// <summary>
        /// Gets/Sets the FarPoints field on this control.
        /// </summary>
        public virtual string FarPoints { get; set; }

        /// <summary>
        /// Gets/Sets the BuyAmount field on this control.
        /// </summary>
        public virtual string FarBuyAmount { get; set; }

        /// <summary>
        /// Gets/Sets the SellAmount field on this control.
        /// </summary>
        public virtual string FarSellAmount { get; set; }

        /// <summary>
        /// Gets/Sets the MidRate - Flat Mid - on this control.
        /// </summary>
        public virtual string MidRate { get; set; }

        /// <summary>
        /// Gets/Sets the OutrightPoints field on this control.
        /// </summary>
        public virtual string OutrightPoints { get; set; }
        #endregion

        #region Fields
        protected bool hideOutrightPoints;
        #endregion
    }
}
