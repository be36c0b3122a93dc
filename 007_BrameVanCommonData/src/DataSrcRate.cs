/*
 * Holds one displayable price row in a currency-pair rate stack. The abstract DataSrcRate keeps
 * formatted strings such as big figure, pips, volume and provider name, with "--" as the empty
 * placeholder, and derives them from the quote a subclass exposes through FXQuoteObj. The
 * constructor and Clear run Initialize to reset the display fields; a subclass constructor then
 * calls Update to split the rounded rate into big figure and pips, set display type and order
 * handling, and format the size. ESPDataSrcRate supplies an ESPQuote and answers the sales-dealer
 * members with fixed placeholders, and DataSrcRates is the list of rows with locked add and
 * remove.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using BrameVan.Portable.Utils;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GridAPI;
using StringUtils = BrameVan.Portable.Utils.StringUtils;

namespace BrameVan.Common.Data
{
    #region 'DataSrcRate Class'

    public abstract class DataSrcRate
    {
        /// <summary>
        /// Trailing marker on a raw provider name that the ProviderName setter keeps visible even
        /// after cutting the name to the display length.
        /// </summary>
        private const string MULTI_PROVIDER_NAME_SUFFIX = "+";

        #region 'member variables'

        protected int bookIndex;
        protected bool isLessThanRequestedSize;
        protected string providerShortName;
        /// <summary>
        /// Display strings use "--" as the empty placeholder; BigFigureWithSpread, PipsWithSpread
        /// and UpdateFormatting test for it, so a different placeholder would break their
        /// fallbacks.
        /// </summary>
        protected string bigFigure;
        protected string pips;

        protected string pipsWithSpread;
        protected string bigFigureWithSpread;

        protected string volume;
        protected string totalVolume;

        protected int priceMovementIndicator;
        protected int priceGroup;
        protected bool enableUserInput;

        protected string orderType;

        protected bool showBigFigure;
        protected Portable.GlobalData.RateControlDisplayTypes displayType;
        protected Portable.GlobalData.OrderHandlingTypes orderHandlingType;
        /// <summary>
        /// Zero means no slippage-adjusted rate is set; the MarketRateWithSlippage getter then
        /// falls back to the quote rate.
        /// </summary>
        protected decimal marketRateWithSlippage;
        protected string providerName;
        private decimal displayTotalSize;
        protected string displayBaseAmount;
        protected string displayTermAmount;
        protected string displayFarBaseAmount;
        protected string displayFarTermAmount;

        protected decimal swapPoints;
        protected decimal scaledSwapPoints;
        protected string displayScaledSwapPoints;
        protected string displayMidRateBigFigure;
        protected string displayMidRatePips;
        protected bool isMidRateBigFigureDifferent;

        protected decimal spotRate;
        protected string displaySpotRate;
        protected string displaySpotRateBigfigure;
        protected string displaySpotRatePips;
        
        protected decimal nearLegForwardPoints;
        protected string displayNearLegForwardPoints;

        protected decimal farLegForwardPoints;
        protected string displayFarLegForwardPoints;
        protected decimal midSwapPoints;
        protected string displayMidSwapPoints;

        /// <summary>
        /// True when the shown volume is the base amount, false for the term amount;
        /// UpdateDealtAmount compares against it to skip a repeat switch.
        /// </summary>
        protected bool dealtCcyBase;
        #endregion

        #region 'abstract members'

        /// <summary>
        /// Asks the row to show the quote's base or term amount as its volume; ESPDataSrcRate acts
        /// only for "FXI" quotes.
        /// </summary>
        public abstract void UpdateDealtAmount(bool DealtCcyBase);

        /// <summary>
        /// Copies another row's display state and quote into this one.
        /// </summary>
        public abstract void CopyProperties(DataSrcRate DataSrcRateSourceObj);

        /// <summary>
        /// The quote the row is built from. UpdateFormatting and MarketRateWithSlippage check it
        /// for null, but Update reads it directly, so a subclass must set its quote before calling
        /// Update.
        /// </summary>
        public abstract FXQuote FXQuoteObj { get; }
        
        /// <summary>
        /// Sales-dealer members; each subclass decides what they hold, and ESPDataSrcRate answers
        /// with fixed placeholders.
        /// </summary>
        public abstract decimal SalesDealerSpotRate { get; set; }
               
        public abstract decimal SalesDealerRate { get; set; }

        public abstract decimal SalesDealerForwardPoints { get; set; }

        public abstract string DisplaySDSpotRateBigfigure { get;set; }
        
        public abstract string DisplaySDSpotRatePips { get; set; }

        public abstract string DisplaySDRateBigfigure { get; set;}
        
        public abstract string DisplaySDRatePips { get; set; }

        public abstract string DisplaySDForwardPoints { get; set; }

        public abstract decimal SalesDealerSwapPoints { get; set; }

        public abstract string DisplaySDSwapPoints { get; set; }

        #endregion

        #region 'constructors'

        /// <summary>
        /// Initialize is virtual, so a subclass override runs here before that subclass's
        /// constructor body has set its own fields, such as the ESP quote.
        /// </summary>
        public DataSrcRate()
        {
            Initialize();
        }
        #endregion

        #region 'public methods'

        /// <summary>
        /// This virual method could be overridden in derived class
        /// </summary>
        public virtual void Clear()
        {
            // Resets the whole row, unlike ClearPrice, which resets only the price fields.
            Initialize();
        }
        
        /// <summary>
        /// Clear grid rate in middle of the stack. Called when maximum market-depth is set to less
        /// than number of quotes in stack.  
        /// </summary>
        public virtual void ClearPrice()
        {
            // Resets price fields to Near null equivalent 
            bigFigureWithSpread = "--";
            pipsWithSpread = "--";
            pips = "--";
            bigFigure = "--";
            // Zero restores the getter's fallback, so MarketRateWithSlippage still returns the
            // quote rate while the display shows "--".
            marketRateWithSlippage = 0;
            // Volume, provider name and amounts are not touched, so the row keeps its size and
            // name with a blank price.
            priceMovementIndicator = 0;
        }

        /// <summary>
        /// UpdateFormatting used to update formatting used in enlarge view for the displayed price
        /// </summary>
        /// <param name="FXRateBasisObj"></param>
        public virtual void UpdateFormatting(FXRateBasis FXRateBasisObj)
        {
            // Reformats only a spot quote with a non-zero rate on a row that is not cleared; a
            // cleared row stays at "--" even with a quote still attached.
            if (this.bigFigure != "--" && FXQuoteObj != null && FXQuoteObj.TradeType == TradeTypes.Spot && FXQuoteObj.Rate != 0)
            {
                // Unlike Update, passes true and a pips length of 0 to the splitter, and reads the
                // quote rate, which Update may have rounded in place.
                Portable.Finance.RateComponents rc = Portable.Finance.Utils.GetFormattedSpotRateComponents(FXQuoteObj.Rate, FXRateBasisObj, true, 0);
                this.bigFigure = rc.BigFigure;
                this.pips = rc.Pips;
            }
        }

        #endregion

        #region 'protected methods'

        /// <summary>
        /// Rebuilds the row from FXQuoteObj: provider names, the rate rounded to the pair's
        /// precision and split into big figure and pips, display type, order handling and the
        /// formatted size. FXRateBasisObj must be non-null, since its precisions are read first.
        /// </summary>
        protected virtual void Update(FXRateBasis FXRateBasisObj)
        {
            // Clearing the field directly, not through the setter, leaves the name empty for a
            // quote with no provider instead of keeping the previous one, and makes the setter
            // below see a change.
            this.providerName = string.Empty;
            if (FXQuoteObj.Provider != null)
            {
                // The short name keeps the raw provider string, while ProviderName goes through
                // the setter's trimming, cutting and upper-casing.
                this.ProviderName = this.providerShortName = FXQuoteObj.Provider;
            }

            // Spot rows round to spot precision with a pips length of 0; forward rows round to
            // forward precision and pass the extra digits as pips length, e.g. forward precision 6
            // and spot precision 4 give 2.
            int bigFigureLength = FXRateBasisObj.SpotPrecision;
            int pipsLength = 0;
            if (FXQuoteObj.TradeType == TradeTypes.Forward)
            {
                bigFigureLength = FXRateBasisObj.GetForwardRatePrecision();
                pipsLength = bigFigureLength - FXRateBasisObj.SpotPrecision;
            }
            decimal FormattedRate = FXQuoteObj.Rate;

            if (FXRateBasisObj != null)
            {
                // Bid and offer rates are rounded with different mode arguments, 3 for a bid and 2
                // otherwise.
                if (FXQuoteObj.IsBid)
                {
                    FormattedRate = Portable.MathUtils.MathUtil.round(FormattedRate,bigFigureLength, 3);
                }
                else
                {
                    // OCX provides input as <RoundOff>2</RoundOff>
                    FormattedRate = Portable.MathUtils.MathUtil.round(FormattedRate,bigFigureLength, 2);
                }

                // The rounded rate is written back into the quote object, so later readers of
                // FXQuoteObj.Rate, including UpdateFormatting and MarketRateWithSlippage, see the
                // rounded value.
                if (FormattedRate != FXQuoteObj.Rate)
                {
                    FXQuoteObj.Rate = FormattedRate;
                }
            }

            Portable.Finance.RateComponents rc = Portable.Finance.Utils.GetFormattedSpotRateComponents(FXQuoteObj.Rate, FXRateBasisObj, false, pipsLength);
            this.bigFigure = rc.BigFigure;
            this.pips = rc.Pips;

            #region 'Update DisplayType and related params'
            
            // Defaults for an ordinary quote; the "FXI" branch below overrides them.
            this.EnableUserInput = true;
            this.DisplayType = Portable.GlobalData.RateControlDisplayTypes.OCXQuote;

            // Quotes from provider "FXI" get their own display type, no user input, an order
            // handling type taken from the source, and UserInfo.OrgNameForAggregation in place of
            // the provider name set above. For other providers OrderHandlingType keeps whatever it
            // held before.
            if (FXQuoteObj.Provider == "FXI")
            {
                this.DisplayType = Portable.GlobalData.RateControlDisplayTypes.FXIQuote;
                this.EnableUserInput = false;

                this.OrderHandlingType = Portable.GlobalData.OrderHandlingTypes.Aggregator;
                // Any non-zero source handling type maps to Deal; only zero keeps Aggregator.
                if (FXQuoteObj.SourceOrderHandlingType != 0)
                {
                    this.OrderHandlingType = Portable.GlobalData.OrderHandlingTypes.Deal;
                }

                this.ProviderName = Portable.GlobalData.UserInfo.OrgNameForAggregation;

                // Source order type "LMT" leaves orderType at its previous value, which Initialize
                // sets empty; any other value is copied.
                if ("LMT" != FXQuoteObj.SourceOrderType)
                {
                    this.orderType = FXQuoteObj.SourceOrderType;
                }
            }
            #endregion

            // Volume is rebuilt from the quote size for every provider.
            this.volume = FormatterBase.Instance.GetFormattedAbbreviatedAmount(FXQuoteObj.Size, false, 0, true);
        }

        /// <summary>
        /// Formats a take size for display. When automatic unit shortcuts apply, the string only
        /// goes through FormatDecimalIndicator; otherwise it is read as an amount with the M unit
        /// and, if its absolute value is positive and below 1,000,000, replaced by a validated
        /// thousands value followed by the K symbol.
        /// </summary>
        protected string GetDisplayTakeSize(string CcyPair, string DisplayAmount)
        {
            string FormattedDealAmount = DisplayAmount;
            
            if(AppendAutomaticUOMShortcut(CcyPair))
            {
                return Formatter.FormatDecimalIndicator(FormattedDealAmount);
            }

            Amount AmountObj = new Amount(0M);
            // Null, empty and "0" give a zero amount, which skips the conversion below and returns
            // the string with only the decimal formatting applied.
            if (DisplayAmount != null && DisplayAmount != "" && DisplayAmount != "0")
            {
                AmountObj = new Amount(DisplayAmount, Portable.GlobalData.AmountUOMSymbols.M);
            }

            if (!AppendAutomaticUOMShortcut(CcyPair) && (AmountObj.AbsoluteAmount > 0) &&
                (AmountObj.AbsoluteAmount < 1000000))
            {
                 decimal ValidatedAmount = QuoteDisplayDealtAmountValidator.GetValidatedDealtAmountInThousand(AmountObj);
                 FormattedDealAmount = Converter.ConvertToString(ValidatedAmount) + Portable.GlobalData.AmountUOMSymbols.K.ToString();
            }

            return Formatter.FormatDecimalIndicator(FormattedDealAmount);
        }

        /// <summary>
        /// Resets display fields: -1 book index, "--" for names, price, volume and amount strings,
        /// empty strings for some mid and spot texts, zero for numeric points, and base as the
        /// dealt currency. IsLessThanRequestedSize, marketRateWithSlippage, OrderHandlingType and
        /// DisplaySize are not reset here.
        /// </summary>
        protected virtual void Initialize()
        {
            this.BookIndex = -1;

            this.ProviderName = this.ProviderShortName = "--";

            this.BigFigure = "--";

            this.Pips = "--";
            this.OrderType = string.Empty;

            this.Volume = "--";
            this.TotalVolume = "--";
            this.PriceMovementIndicator = 0;
            this.PriceGroup = 1;

            this.EnableUserInput = true;

            this.ShowBigFigure = false;

            // The spread strings start equal to the placeholder, so their getters fall back to
            // BigFigure and Pips until a spread value is set.
            this.bigFigureWithSpread = this.BigFigure;
            this.pipsWithSpread = this.Pips;
            this.displayBaseAmount = "--";
            this.displayTermAmount = "--";
            this.displayFarBaseAmount = "--";
            this.displayFarTermAmount = "--";
            this.DisplayType = Portable.GlobalData.RateControlDisplayTypes.OCXQuote;
            this.displayMidSwapPoints ="--";
            this.displayMidRateBigFigure=string.Empty;
            this.isMidRateBigFigureDifferent = false;
            this.dealtCcyBase = true;
            this.midSwapPoints=0;
            this.farLegForwardPoints=0;
            this.nearLegForwardPoints=0;
            this.scaledSwapPoints = 0;
            this.swapPoints = 0;
            this.spotRate = 0;
            this.displayMidRatePips=string.Empty;
            this.displaySpotRate = string.Empty;
            this.displayNearLegForwardPoints=string.Empty;
            this.displayFarLegForwardPoints="--";
            this.displayScaledSwapPoints="--";
            this.displaySpotRateBigfigure="--";
            this.displaySpotRatePips="--";
        }
        #endregion

        #region 'static methods'

        /// <summary>
        /// Decides whether amounts may use automatic unit shortcuts: true when no Options object is
        /// loaded, false when the options disable them or the pair is a metal pair, true otherwise.
        /// </summary>
        public static bool AppendAutomaticUOMShortcut(string CcyPair)
        {
            Common.RefData.Options OptionsObj = Portable.GlobalData.AppData.OptionsObj as Common.RefData.Options;
            if (OptionsObj == null)
            {
                // Missing options count as shortcuts enabled; this also covers an options object
                // of another type, since the as cast yields null.
                return true;
            }
            if (OptionsObj.ICCOptionsObj.DisableAutomaticUnitShortcuts)
            {
                return false;
            }
            if(Portable.GlobalData.AppData.IsMetalCurrencyPair(CcyPair))
            {
                return false;
            }
            return true;
        }

        #endregion

        #region 'Properties'

        public bool IsLessThanRequestedSize
        {
            get { return isLessThanRequestedSize; }
            set { isLessThanRequestedSize = value; }
        }

        /// <summary>
        /// Returns BigFigure while the spread value is "--", so a row without a spread shows the
        /// plain big figure.
        /// </summary>
        public string BigFigureWithSpread
        {
            get
            {
                if (bigFigureWithSpread == "--")
                {
                    return this.BigFigure;
                }
                return bigFigureWithSpread;
            }
            set { bigFigureWithSpread = value; }
        }

        /// <summary>
        /// Same fallback as BigFigureWithSpread, here to Pips.
        /// </summary>
        public string PipsWithSpread
        {
            get { 
                if (pipsWithSpread == "--")
                {
                    return this.Pips;
                }
                return pipsWithSpread; 
            }
            set { pipsWithSpread = value; }
        }
        public decimal MidSwapPoints
        {
            get { return midSwapPoints; }
            set { midSwapPoints = value; }
        }
        
        public string DisplayMidSwapPoints
        {
            get { return displayMidSwapPoints; }
            set { displayMidSwapPoints = value; }
        }

        public string DisplayMidRateBigFigure
        {
            get { return displayMidRateBigFigure; }
            set { displayMidRateBigFigure = value; }
        }

        public string DisplayMidRatePips
        {
            get { return displayMidRatePips; }
            set { displayMidRatePips = value; }
        }

        public bool IsMidRateBigFigureDifferent
        {
            get { return isMidRateBigFigureDifferent; }
        }

        /// <summary>
        /// Stores a display form of the name: names matched by GetTrimmedOCXProviderName are
        /// shortened, the result is cut to ProviderNameDisplayLength and upper-cased, and a
        /// trailing "+" from the raw value is restored if cutting dropped it. E.g. with length 4,
        /// "abcde+" becomes "abcd", then "ABCD", then "ABCD+".
        /// </summary>
        public string ProviderName
        {
            get { return providerName; }
            set
            {
                // The comparison is against the stored display form, not the previous raw value,
                // so a raw name that differs only by case or length is processed again.
                if (value != providerName)
                {
                    providerName = GetTrimmedOCXProviderName(value);
                    // Chop the length to required no. of characters
                    if (providerName.Length > Portable.GlobalData.SessionControlParameters.ProviderNameDisplayLength)
                    {
                        providerName = providerName.Substring(0, Portable.GlobalData.SessionControlParameters.ProviderNameDisplayLength);
                    }
                    // So the list doesn't jump around, show in upper case
                    providerName = Converter.ConvertToUpper(providerName);
                    if (value != null)
                    {
                        // The suffix check reads the raw value because cutting may have removed
                        // the "+"; the inner check stops it being added twice.
                        if (StringUtils.EndsWith(value, MULTI_PROVIDER_NAME_SUFFIX, true) == true) // Multi provider suffix
                        {
                            if (StringUtils.EndsWith(providerName, MULTI_PROVIDER_NAME_SUFFIX, true) == false)
                            {
                                providerName += MULTI_PROVIDER_NAME_SUFFIX;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For a name starting with one of the listed three-letter codes followed by digits, keeps
        /// the code's second letter and everything after the code, e.g. "XML12" becomes "M12" and
        /// "XBT7" becomes "B7"; other names are returned unchanged.
        /// </summary>
        private string GetTrimmedOCXProviderName(string Provider)
        {
            if (System.Text.RegularExpressions.Regex.IsMatch(Provider , "^(XML|XBL|XMN|XBN|XMT|XBT)\\d+"))
            {
                return Provider.Substring(1, 1) + Provider.Substring(3);
            }
            else
            {
                return Provider;
            }
        }

        public int BookIndex
        {
            get { return bookIndex; }
            set { bookIndex = value; }
        }
        
        public string ProviderShortName
        {
            get { return providerShortName; }
            set { providerShortName = value; }
        }

        public string BigFigure
        {
            get { return bigFigure; }
            set { bigFigure = value; }
        }

        public string Pips
        {
            get { return pips; }
            set { pips = value; }
        }

        public string Volume
        {
            get { return volume; }
            set { volume = value; }
        }

        public string TotalVolume
        {
            get { return totalVolume; }
            set { totalVolume = value; }
        }
        public int PriceMovementIndicator
        {
            get { return priceMovementIndicator; }
            set { priceMovementIndicator = value; }
        }
        public int PriceGroup
        {
            get { return priceGroup; }
            set { priceGroup = value; }
        }
        public bool EnableUserInput
        {
            get { return enableUserInput; }
            set { enableUserInput = value; }
        }
        public string OrderType
        {
            get { return orderType; }
            set { orderType = value; }
        }

        public bool ShowBigFigure
        {
            get { return showBigFigure; }
            set { showBigFigure = value; }
        }

        public Portable.GlobalData.RateControlDisplayTypes DisplayType
        {
            get { return displayType; }
            set { displayType = value; }
        }

        public Portable.GlobalData.OrderHandlingTypes OrderHandlingType
        {
            get { return orderHandlingType; }
            set { orderHandlingType = value; }
        }

        public decimal MarketRateWithSlippage
        {
            get
            {
                // Zero counts as unset, so the getter returns the quote's current rate; with no
                // quote it returns 0.
                if (marketRateWithSlippage == 0 && FXQuoteObj != null)
                {
                    return FXQuoteObj.Rate;
                }
                return marketRateWithSlippage;
            }
            set { marketRateWithSlippage = value; }
        }

        public decimal SwapPoints
        {
            get { return swapPoints; }
            set { swapPoints = value; }
        }

        public decimal ScaledSwapPoints
        {
            get { return scaledSwapPoints; }
            set { scaledSwapPoints = value; }
        }

        public string DisplayScaledSwapPoints
        {
            get { return displayScaledSwapPoints; }
            set { displayScaledSwapPoints = value; }
        }

        public decimal SpotRate
        {
            get { return spotRate; }
            set { spotRate = value; }
        }

        public string DisplaySpotRate
        {
            get { return displaySpotRate; }
            set { displaySpotRate = value; }
        }

        public string DisplaySpotRateBigFigure
        {
            get { return displaySpotRateBigfigure; }
            set { displaySpotRateBigfigure = value; }
        }

        public string DisplaySpotRatePips
        {
            get { return displaySpotRatePips; }
            set { displaySpotRatePips = value; }
        }
        public decimal FarLegForwardPoints
        {
            get { return farLegForwardPoints; }
            set { farLegForwardPoints = value; }
        }

        public string DisplayFarLegForwardPoints
        {
            get { return displayFarLegForwardPoints; }
            set { displayFarLegForwardPoints = value; }
        }
        public decimal NearLegForwardPoints
        {
            get { return nearLegForwardPoints; }
            set { nearLegForwardPoints = value; }
        }

        public string DisplayNearLegForwardPoints
        {
            get { return displayNearLegForwardPoints; }
            set { displayNearLegForwardPoints = value; }
        }

        public string DisplayBaseAmount
        {
            get { return displayBaseAmount; }
        }

        public string DisplayTermAmount
        {
            get { return displayTermAmount; }
        }

        public string DisplayFarBaseAmount
        {
            get { return displayFarBaseAmount; }
        }

        public string DisplayFarTermAmount
        {
            get { return displayFarTermAmount; }
        }
        /// <summary>
        /// Depicts The Size Of The Respective Rate In Mentioned UOM
        /// </summary>
        public decimal DisplaySize { get; set; }
        #endregion
    }
    #endregion

    #region 'ESPDataSrcRate Class'

    /// <summary>
    /// Row built from an ESP quote; it has no sales-dealer prices, so those members read as 0 or
    /// "--" and ignore writes.
    /// </summary>
    public class ESPDataSrcRate : DataSrcRate
    {
        private ESPQuote espQuote;

        public ESPDataSrcRate()
            : base()
        {
        }

        /// <summary>
        /// The base constructor has already run Initialize; the quote must be stored before Update,
        /// which reads it through FXQuoteObj.
        /// </summary>
        public ESPDataSrcRate(ESPQuote ESPQuoteObj, FXRateBasis FXRateBasisObj)
            : this()
        {
            this.dealtCcyBase = true;
            this.espQuote = ESPQuoteObj;
            Update(FXRateBasisObj);
        }

        /// <summary>
        /// Copies display fields and the quote reference from another row. Fields not copied here,
        /// such as BookIndex, IsLessThanRequestedSize, the spread strings and the display amounts,
        /// keep this row's values.
        /// </summary>
        public override void CopyProperties(DataSrcRate DataSrcRateSourceObj)
        {
            this.EnableUserInput = DataSrcRateSourceObj.EnableUserInput;
            this.DisplayType = DataSrcRateSourceObj.DisplayType;
            this.OrderHandlingType = DataSrcRateSourceObj.OrderHandlingType;
            this.OrderType = DataSrcRateSourceObj.OrderType;
            this.ProviderName = DataSrcRateSourceObj.ProviderName;
            this.BigFigure = DataSrcRateSourceObj.BigFigure;
            this.Pips = DataSrcRateSourceObj.Pips;
            // A source with no quote keeps its own short name.
            this.ProviderShortName = DataSrcRateSourceObj.FXQuoteObj != null ? DataSrcRateSourceObj.FXQuoteObj.Provider : DataSrcRateSourceObj.ProviderShortName;
            this.PriceGroup = DataSrcRateSourceObj.PriceGroup;
            this.PriceMovementIndicator = DataSrcRateSourceObj.PriceMovementIndicator;
            this.ShowBigFigure = DataSrcRateSourceObj.ShowBigFigure;
            this.Volume = DataSrcRateSourceObj.Volume;
            this.TotalVolume = DataSrcRateSourceObj.TotalVolume;
            // The slippage rate comes from the source's quote rate, not from the source's
            // MarketRateWithSlippage, and a source quote that is not an ESPQuote leaves this row
            // with no quote.
            if (DataSrcRateSourceObj.FXQuoteObj != null)
            {
                this.MarketRateWithSlippage = DataSrcRateSourceObj.FXQuoteObj.Rate;
                this.espQuote = DataSrcRateSourceObj.FXQuoteObj as ESPQuote;
            }
            else
            {
                // With no source quote the field is zeroed directly, so MarketRateWithSlippage
                // then returns 0.
                this.marketRateWithSlippage = 0;
                this.espQuote = null;
            }
        }

        public override FXQuote FXQuoteObj
        {
            get { return espQuote; }
        }

        /// <summary>
        /// Only "FXI" quotes switch their volume; the quote must be set, since its Provider is read
        /// first.
        /// </summary>
        public override void UpdateDealtAmount(bool DealtCcyBase)
        {
            if (this.espQuote.Provider != "FXI")
            {
                return;
            }

            // if DealtCcyBase is unchanged -> no update needed
            if (DealtCcyBase == this.dealtCcyBase)
            {
                // Initialize and the constructor both start with base, so a first call with true
                // does nothing.
                return;
            }

            decimal DealtAmount = this.espQuote.BaseAmount;
            if (!DealtCcyBase)
            {
                // To set DealtAmount to Term
                DealtAmount = this.espQuote.TermAmount;
            }

            // Writes the chosen amount back into the quote's Size, so a later Update formats the
            // same amount.
            this.espQuote.Size = DealtAmount;
            this.volume = FormatterBase.Instance.GetFormattedAbbreviatedAmount(DealtAmount, false, 0, true);
            this.dealtCcyBase = DealtCcyBase;
        }

        /// <summary>
        /// Numeric sales-dealer members read as 0 and discard writes.
        /// </summary>
        public override decimal SalesDealerSpotRate
        {
            get { return 0; }
            set { return; }
        }

        public override decimal SalesDealerRate
        {
            get { return 0; }
            set { return; }
        }

        public override decimal SalesDealerForwardPoints
        {
            get { return 0; }
            set { return; }
        }

        /// <summary>
        /// String sales-dealer members read as the "--" placeholder and discard writes.
        /// </summary>
        public override string DisplaySDSpotRateBigfigure
        {
            get { return "--"; }
            set { return; }
        }
        
        public override string DisplaySDSpotRatePips
        {
            get { return "--"; }
            set { return; }
        }

        public override string DisplaySDRateBigfigure
        {
            get { return "--"; }
            set { return; }
        }

        public override string DisplaySDRatePips
        {
            get { return "--"; }
            set { return; }
        }

        public override string DisplaySDForwardPoints
        {
            get { return "--"; }
            set { return; }
        }

        public override decimal SalesDealerSwapPoints
        {
            get { return 0; }
            set { return; }
        }

        public override string DisplaySDSwapPoints
        {
            get { return "--"; }
            set { return; }
        }

    }
    #endregion

    #region 'DataSrcRates Class'

    /// <summary>
    /// List of rows with a value date. AddRate and Remove(int) are marked Synchronized, so they
    /// lock on this list instance, while ClearDisplay, the indexer and the inherited List methods
    /// take no lock.
    /// </summary>
    public class DataSrcRates : List<DataSrcRate>
    {
        #region 'member variables'

        DateTime valueDate;

        #endregion

        #region 'constructors'

        public DataSrcRates() : base()
        {

        }

        #endregion

        #region 'public methods'

        #region '    public methods'
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void AddRate(DataSrcRate fxrate)
        {
            this.Add(fxrate);
        }

        /// <summary>
        /// An overload that removes by position, separate from the inherited Remove(item).
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void Remove(int index)
        {
            // Only an empty list is guarded; RemoveAt still needs an index within range.
            if (this.Count > 0)
            {
                RemoveAt(index);
            }
        }

        #endregion

        #region '    display methods'
        /// <summary>
        /// Calls Clear on each non-null row; an exception from one row is logged and the loop goes
        /// on with the next.
        /// </summary>
        public void ClearDisplay()
        {
            for (int i = 0; i < this.Count; i++)
            {
                try
                {
                    DataSrcRate FXRateObj = this[i];
                    if (FXRateObj != null)
                    {
                        FXRateObj.Clear();
                    }

                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogMessage("Exception at DataSrcRates.ClearDisplay: " + ex.Message + "\r\n" + ex.StackTrace);
                    continue;
                }
            }
        }
        #endregion

        #endregion

        #region 'Properties'
        /// <summary>
        /// Stored only; nothing in this list reads it.
        /// </summary>
        public DateTime ValueDate
        {
            get { return valueDate; }
            set { valueDate = value; }
        }
        #endregion
    }
    #endregion
}
