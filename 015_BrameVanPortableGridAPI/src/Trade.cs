/*
 * Holds one FX trade for grid display: raw values such as ids, side, type, dates, amounts and
 * rates, plus the far leg of swaps and forward-forwards, and string Display* copies of them that
 * raise PropertyChanged for data binding. A trade is filled in one of three ways: from a JSON
 * object, from a flat string map sent by the server, or from a string map that
 * GetSerializationData wrote earlier and Restore reads back. Parse failures in the two server
 * paths are collected in a list and logged once at the end of the constructor. ApplyFormatting
 * must run after the raw values are set, because it is what fills the Display* strings.
 * GetFarLegTrade derives a second, already formatted Trade that carries a two-leg trade's far
 * values in its near fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using Newtonsoft.Json.Linq;
using System.Text;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Class to hold trade information
    /// </summary>
    public class Trade : INotifyPropertyChanged, IAutomationData
    {
        /// <summary>
        /// Messages gathered by the Update overloads whenever a grouped try block fails. The
        /// parsing constructors log them through LogExceptions once parsing ends. The list is also
        /// exposed through the Exceptions property, so callers can inspect it afterwards.
        /// </summary>
        private List<String> exceptions = new List<string>(); 

        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Backing strings for the Display* properties. They start as null, so a trade that has
        /// never been through ApplyFormatting shows nothing for them. They change only through
        /// their setters, which compare the old and new values and notify on a change.
        /// </summary>
        private string displayTradeDate, displayValueDate, displayFixingDate, displayExecutionTime;
        private string displayOrderAmount, displayDealtAmount, displaySettledAmount, displayBaseAmount, displayTermAmount;
        private string displayRate, displaySpotRate, displayForwardPoints, displaySwapPoints, displayScaledSwapPoints;
        private string displayFarValueDate, displayFarRate, displayFarForwardPoints, displayFarDealtAmount, displayFarSettledAmount, displayFarBaseAmount, displayFarTermAmount;
        private string displayMarketRate, displayMarketSpotRate, displayMarketForwardPoints;
        /// <summary>
        /// Starts as an empty string rather than null, because ApplyFormatting sets it only when
        /// MifidBenchMarkRate has a value.
        /// </summary>
        private string displayMifidBenchMarkRate = String.Empty;
        private string counterPartyAccount, customerAccount;
        /// <summary>
        /// While suspendPropertyChangeNotification is true, OnPropertyChanged raises nothing.
        /// ApplyFormatting(bool) sets it for one formatting pass and clears it again in its finally
        /// block.
        /// </summary>
        private bool maker = false, isNewTrade = false, rejected = false,suspendPropertyChangeNotification=false;
        /// <summary>
        /// isFarLegTrade has no public setter. Only GetFarLegTrade sets it, and only on the copy it
        /// builds. The flag makes ApplyFormatting skip the Far* display fields of that copy.
        /// </summary>
        private bool isFarLegTrade,isFullAmountTrade,receivedInPersistenceOrderQuery;
        /// <summary>
        /// Explicit tenors. When one is null or empty, the Tenor or FarTenor getter falls back to
        /// the matching formatted value-date string.
        /// </summary>
        private string tenor, farTenor;
        private bool isChiefDealerMessage;
        private MifidRegulationInfo mifidRegulationInfo;
        /// <summary>
        /// UTC time in milliseconds at which the trade was parsed from the server, or the saved
        /// value when the trade is restored. The parameterless constructor leaves it at zero.
        /// </summary>
        private long timeStamp;

        /// <summary>
        /// Creates an empty trade marked TradeVerified with a zero timestamp. Callers then set its
        /// properties directly.
        /// </summary>
        public Trade()
        {
            TradingEvent = TradingEvents.TradeVerified;
        }

        /// <summary>
        /// The event defaults to TradeVerified before parsing, so Update can replace it with
        /// TradeRejected or PreRateVerified from the status field. The timestamp is taken before
        /// Update runs. An exception thrown outside Update's own try blocks, such as a
        /// NullReferenceException from a missing required key, leaves the constructor before
        /// LogExceptions is reached.
        /// </summary>
        public Trade(JObject TradeDataCollection)
        {
            TradingEvent = TradingEvents.TradeVerified;
            timeStamp = CommonUtils.GetCurrentUTCTimeInMs();
            Update(TradeDataCollection);
            LogExceptions();
        }
        
        /// <summary>
        /// With RestoreFromDisk false, the map is a live server message: Update parses it and the
        /// current time is stamped afterwards. With true, the map is one written by
        /// GetSerializationData, and Restore takes the timestamp from its saved TimeStamp entry.
        /// Either way, LogExceptions then reports whatever Update collected; Restore adds no
        /// messages.
        /// </summary>
        public Trade(Dictionary<String, String> TradeMessage, bool RestoreFromDisk = false)
        {
            TradingEvent = TradingEvents.TradeVerified;

            if (RestoreFromDisk == false)
            {
                // Need to parse data from server and set properties
                Update(TradeMessage);
                timeStamp = CommonUtils.GetCurrentUTCTimeInMs();
            }
            else
            {
                // need to set existing data to properties
                Restore(TradeMessage);
            }
            LogExceptions();
        }

        public string OrderRequestId { get; set; }

        public string OrderId { get; set; }

        public string OrderTransactionId { get; set; }

        public string TradeId { get; set; }

        public string ExternalRequestId { get; set; }

        public string RFSRequestId { get; set; }

        public String CcyPair { get; set; }

        public String DealtCcy { get; set; }

        public OrderSides BuySell { get; set; }

        /// <summary>
        /// Recomputed from BuySell on every read, so it always matches the side, but it never
        /// raises a change notification.
        /// </summary>
        public String DisplayBuySell { get { return Converter.ConvertToString(BuySell); } }

        public TradeTypes TradeType { get; set; }

        public String DisplayTradeType { get { return Converter.ConvertToString(TradeType); } }
        
        /// <summary>
        /// Returns the explicit tenor when one is set, otherwise the formatted value-date string. A
        /// trade with no tenor therefore shows its value date in the tenor column once
        /// ApplyFormatting has filled DisplayValueDate.
        /// </summary>
        public string Tenor
        {
            get
            {
                if (string.IsNullOrEmpty(this.tenor))
                    return this.displayValueDate;
                else
                    return this.tenor;
            }
            // The setter stores the value without notifying. Only the DisplayValueDate setter
            // raises a Tenor change, and only while no explicit tenor is set.
            set
            {
                if (this.tenor != value)
                {
                    this.tenor = value;
                }
            }
        }

        public DateTime TradeDate { get; set; }

        public DateTime ValueDate { get; set; }

        public DateTime FixingDate { get; set; }

        public DateTime ExecutionTime { get; set; }

        public string RejectReason { get; set; }

        public bool Maker
        {
            get { return maker; }
            // Setting Maker also sets DisplayMakerTaker to the display text for maker or taker.
            // DisplayMakerTaker raises no change notification of its own, and it stays null until
            // Maker is assigned.
            set
            {
                maker = value;
                if (maker == true)
                    DisplayMakerTaker = MessageDisplayUtils.Instance.GetDisplayText("MAKER_TEXT_PROPER_CASE");
                else
                    DisplayMakerTaker = MessageDisplayUtils.Instance.GetDisplayText("TAKER_TEXT_PROPER_CASE");
            }
        }

        public String DisplayMakerTaker { get; set; }

        public decimal OrderAmount { get; set; }

        public decimal DealtAmount { get; set; }

        public decimal SettledAmount { get; set; }

        public decimal BaseAmount { get; set; }

        public decimal TermAmount { get; set; }

        public decimal Rate { get; set; }

        public decimal SpotRate { get; set; }

        public decimal ForwardPoints { get; set; }

        public decimal SwapPoints { get; set; }
        
        public decimal ScaledSwapPoints { get; set; }
        
        public String CustomerOrg { get; set; }

        /// <summary>
        /// Raises PropertyChanged only on a real change. Like every caller of OnPropertyChanged, it
        /// stays silent while notifications are suspended.
        /// </summary>
        public string CustomerAccount
        {
            get
            {
                return this.customerAccount;
            }
            set
            {
                if (value != this.customerAccount)
                {
                    this.customerAccount = value;
                    this.OnPropertyChanged("CustomerAccount");
                }
            }
        }

        public String Trader { get; set; }

        public String CounterParty { get; set; }

        public String CptyTradeId { get; set; }

        public String CounterPartyAccount
        {
            get
            {
                return this.counterPartyAccount;
            }
            set
            {
                if (value != this.counterPartyAccount)
                {
                    this.counterPartyAccount = value;
                    this.OnPropertyChanged("CounterPartyAccount");
                }
            }
        }

        public String Exchange { get; set; }

        public String Stream { get; set; }

        /// <summary>
        /// Far-leg counterpart of Tenor. An empty far tenor reads back as the formatted far value
        /// date, and only the DisplayFarValueDate setter announces FarTenor changes.
        /// </summary>
        public string FarTenor
        {
            get
            {
                if (string.IsNullOrEmpty(this.farTenor))
                    return this.displayFarValueDate;
                else
                    return this.farTenor;
            }
            set
            {
                if (this.farTenor != value)
                {
                    this.farTenor = value;
                }
            }
        }

        public DateTime FarValueDate { get; set; }

        public decimal FarRate { get; set; }

        public decimal FarForwardPoints { get; set; }

        public decimal FarDealtAmount { get; set; }

        public decimal FarSettledAmount { get; set; }

        public decimal FarBaseAmount { get; set; }

        public decimal FarTermAmount { get; set; }

        public decimal? FarMarketRate { get; set; }

        public decimal? FarMarketForwardPoints { get; set; }

        public bool TradeExecutedOnINFXSEF { get; set; }

        public string USI { get; set; }

        public string UPI { get; set; }

        public string UTI { get; set; }

        public string FarUTI { get; set; }

        public string CounterpartPartyALEId { get; set; }

        public string CounterpartPartyBLEId { get; set; }

        public bool NettedTrade { get; set; }

        public String PortfolioId { get; set; }

        public String SpotRateAsReceived { get; set; }

        public String RateAsReceived { get; set; }

        public bool Rejected
        {
            get { return rejected; }
            // Setting true switches TradingEvent to TradeRejected. Setting false leaves
            // TradingEvent unchanged, so clearing the flag does not bring back an earlier event.
            set
            {
                rejected = value;

                if (rejected == true)
                    TradingEvent = TradingEvents.TradeRejected;
            }
        }

        /// <summary>
        /// The setter replaces the list that Update appends to and LogExceptions reads.
        /// LogExceptions skips a null list without error.
        /// </summary>
        public List<string> Exceptions
        {
            get { return exceptions; }
            set { exceptions = value; }
        }

        /// <summary>
        /// Both constructors set this to TradeVerified first. Update, the Rejected setter and
        /// Restore may then change it.
        /// </summary>
        public TradingEvents TradingEvent { get; set; }

        public string RateId { get; set; }

        public string CoveredTradeUser { get; set; }

        public string CoveredTradeOrderId { get; set; }

        public string CoveredTradeId { get; set; }

        /// <summary>
        /// Null means the server sent no market value. ApplyFormatting formats these three only
        /// when they have a value, so otherwise their display strings keep whatever they held
        /// before.
        /// </summary>
        public decimal? MarketSpotRate { get; set; }

        public decimal? MarketRate { get; set; }

        public decimal? MarketForwardPoints { get; set; }

        public string DisplayTradeDate
        {
            get
            {
                return this.displayTradeDate;
            }
            set
            {
                if (this.displayTradeDate != value)
                {
                    this.displayTradeDate = value;
                    this.OnPropertyChanged("DisplayTradeDate");
                }
            }
        }

        public string DisplayValueDate
        {
            get
            {
                return this.displayValueDate;
            }
            // Besides its own notification, this setter raises Tenor while no explicit tenor
            // exists, because the Tenor getter then returns this string.
            set
            {
                if (this.displayValueDate != value)
                {
                    this.displayValueDate = value;
                    this.OnPropertyChanged("DisplayValueDate");
                    if (string.IsNullOrEmpty(this.tenor))
                        this.OnPropertyChanged("Tenor");
                }
            }
        }

        public string DisplayFixingDate
        {
            get
            {
                return this.displayFixingDate;
            }
            set
            {
                if (this.displayFixingDate != value)
                {
                    this.displayFixingDate = value;
                    this.OnPropertyChanged("DisplayFixingDate");
                }
            }
        }

        public string DisplayExecutionTime
        {
            get
            {
                return this.displayExecutionTime;
            }
            set
            {
                if (this.displayExecutionTime != value)
                {
                    this.displayExecutionTime = value;
                    this.OnPropertyChanged("DisplayExecutionTime");
                }
            }
        }

        public string DisplayOrderAmount
        {
            get
            {
                return this.displayOrderAmount;
            }
            set
            {
                if (this.displayOrderAmount != value)
                {
                    this.displayOrderAmount = value;
                    this.OnPropertyChanged("DisplayOrderAmount");
                }
            }
        }

        public string DisplayDealtAmount
        {
            get
            {
                return this.displayDealtAmount;
            }
            set
            {
                if (this.displayDealtAmount != value)
                {
                    this.displayDealtAmount = value;
                    this.OnPropertyChanged("DisplayDealtAmount");
                }
            }
        }

        public string DisplaySettledAmount
        {
            get
            {
                return this.displaySettledAmount;
            }
            set
            {
                if (this.displaySettledAmount != value)
                {
                    this.displaySettledAmount = value;
                    this.OnPropertyChanged("DisplaySettledAmount");
                }
            }
        }

        public string DisplayBaseAmount
        {
            get
            {
                return this.displayBaseAmount;
            }
            set
            {
                if (this.displayBaseAmount != value)
                {
                    this.displayBaseAmount = value;
                    this.OnPropertyChanged("DisplayBaseAmount");
                }
            }
        }

        public string DisplayTermAmount
        {
            get
            {
                return this.displayTermAmount;
            }
            set
            {
                if (this.displayTermAmount != value)
                {
                    this.displayTermAmount = value;
                    this.OnPropertyChanged("DisplayTermAmount");
                }
            }
        }

        public string DisplayRate
        {
            get
            {
                return this.displayRate;
            }
            set
            {
                if (this.displayRate != value)
                {
                    this.displayRate = value;
                    this.OnPropertyChanged("DisplayRate");
                }
            }
        }

        public string DisplaySpotRate
        {
            get
            {
                return this.displaySpotRate;
            }
            set
            {
                if (this.displaySpotRate != value)
                {
                    this.displaySpotRate = value;
                    this.OnPropertyChanged("DisplaySpotRate");
                }
            }
        }

        public bool IsNewTrade
        {
            get
            {
                return this.isNewTrade;
            }
            // Unlike the other notifying setters, this one raises IsNewTrade on every assignment,
            // even when the value is unchanged. It invokes the event directly, so
            // suspendPropertyChangeNotification does not silence it.
            set
            {
                this.isNewTrade = value;

                if (PropertyChanged != null)
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs("IsNewTrade"));
            }
        }

        public string DisplayForwardPoints
        {
            get { return this.displayForwardPoints; }
            set
            {
                if (this.displayForwardPoints != value)
                {
                    this.displayForwardPoints = value;
                    this.OnPropertyChanged("DisplayForwardPoints");
                }
            }
        }

        public string DisplaySwapPoints
        {
            get { return this.displaySwapPoints; }
            set
            {
                if (this.displaySwapPoints != value)
                {
                    this.displaySwapPoints = value;
                    this.OnPropertyChanged("DisplaySwapPoints");
                }
            }
        }

        public string DisplayScaledSwapPoints
        {
            get
            {
                return this.displayScaledSwapPoints;
            }
            set
            {
                if (this.displayScaledSwapPoints != value)
                {
                    this.displayScaledSwapPoints = value;
                    this.OnPropertyChanged("DisplayScaledSwapPoints");
                }
            }
        }

        public string DisplayFarValueDate
        {
            get
            {
                return this.displayFarValueDate;
            }
            // Also raises FarTenor while no explicit far tenor is set, because the FarTenor getter
            // then returns this string.
            set
            {
                if (this.displayFarValueDate != value)
                {
                    this.displayFarValueDate = value;
                    this.OnPropertyChanged("DisplayFarValueDate");
                    if (string.IsNullOrEmpty(this.farTenor))
                        this.OnPropertyChanged("FarTenor");
                }
            }
        }

        public string DisplayFarRate
        {
            get
            {
                return this.displayFarRate;
            }
            set
            {
                if (this.displayFarRate != value)
                {
                    this.displayFarRate = value;
                    this.OnPropertyChanged("DisplayFarRate");
                }
            }
        }

        public string DisplayFarForwardPoints
        {
            get
            {
                return this.displayFarForwardPoints;
            }
            set
            {
                if (this.displayFarForwardPoints != value)
                {
                    this.displayFarForwardPoints = value;
                    this.OnPropertyChanged("DisplayFarForwardPoints");
                }
            }
        }

        public string DisplayFarDealtAmount
        {
            get
            {
                return this.displayFarDealtAmount;
            }
            set
            {
                if (this.displayFarDealtAmount != value)
                {
                    this.displayFarDealtAmount = value;
                    this.OnPropertyChanged("DisplayFarDealtAmount");
                }
            }
        }

        public string DisplayFarSettledAmount
        {
            get
            {
                return this.displayFarSettledAmount;
            }
            set
            {
                if (this.displayFarSettledAmount != value)
                {
                    this.displayFarSettledAmount = value;
                    this.OnPropertyChanged("DisplayFarSettledAmount");
                }
            }
        }

        public string DisplayFarBaseAmount
        {
            get
            {
                return this.displayFarBaseAmount;
            }
            set
            {
                if (this.displayFarBaseAmount != value)
                {
                    this.displayFarBaseAmount = value;
                    this.OnPropertyChanged("DisplayFarBaseAmount");
                }
            }
        }

        public string DisplayFarTermAmount
        {
            get
            {
                return this.displayFarTermAmount;
            }
            set
            {
                if (this.displayFarTermAmount != value)
                {
                    this.displayFarTermAmount = value;
                    this.OnPropertyChanged("DisplayFarTermAmount");
                }
            }
        }

        public string DisplayMarketSpotRate
        {
            get
            {
                return this.displayMarketSpotRate;
            }
            set
            {
                if (this.displayMarketSpotRate != value)
                {
                    this.displayMarketSpotRate = value;
                    this.OnPropertyChanged("DisplayMarketSpotRate");
                }
            }
        }

        public string DisplayMarketRate
        {
            get
            {
                return displayMarketRate;
            }
            set
            {
                if (this.displayMarketRate != value)
                {
                    this.displayMarketRate = value;
                    this.OnPropertyChanged("DisplayMarketRate");
                }
            }
        }

        public string DisplayMarketForwardPoints
        {
            get
            {
                return this.displayMarketForwardPoints;
            }
            set
            {
                if (this.displayMarketForwardPoints != value)
                {
                    this.displayMarketForwardPoints = value;
                    this.OnPropertyChanged("DisplayMarketForwardPoints");
                }
            }
        }

        /// <summary>
        /// Read-only. True only on the copies built by GetFarLegTrade.
        /// </summary>
        public bool IsFarLegTrade
        {
            get { return this.isFarLegTrade; }
        }

        /// <summary>
        /// Returns the side opposite BuySell: BUY gives SELL and any other side gives BUY. On a
        /// copy from GetFarLegTrade, BuySell is already flipped, so this returns the original
        /// near-leg side there.
        /// </summary>
        public OrderSides FarLegSide
        {
            get
            {
                if (this.BuySell == OrderSides.BUY)
                    return OrderSides.SELL;
                else
                    return OrderSides.BUY;
            }
        }

        public bool IsFullAmountTrade
        {
            get
            {
                return this.isFullAmountTrade;
            }
            set
            {
                this.isFullAmountTrade = value;
            }
        }

        public bool ReceivedInPersistenceOrderQuery
        {
            get
            {
                return this.receivedInPersistenceOrderQuery;
            }
            set
            {
                this.receivedInPersistenceOrderQuery = value;
            }
        }

        
        public bool IsChiefDealerMessage
        {
            get
            {
                return this.isChiefDealerMessage;
            }
            set
            {
                this.isChiefDealerMessage = value;
            }
        }

        /// <summary>
        /// Compares Trader with the logged-in user name using C# string equality, which is ordinal
        /// and case-sensitive. Names that differ only in letter case do not match.
        /// </summary>
        public bool IsLoggedInUserTrade
        {
            get
            {
                if (Trader == UserInfo.UserName)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// The object is shared by reference between trades unless Clone or GetFarLegTrade makes
        /// its copy.
        /// </summary>
        public MifidRegulationInfo MifidRegulationInfoObj
        {
            get
            {
                return this.mifidRegulationInfo;
            }
            set
            {
                this.mifidRegulationInfo = value;
            }
        }

        public String ISIN { get; set; }

        public String FarISIN { get; set; }

        public decimal? MifidBenchMarkRate { get; set; }

        public string DisplayMifidBenchMarkRate
        {
            get
            {
                return this.displayMifidBenchMarkRate;
            }
            set
            {
                if (this.displayMifidBenchMarkRate != value)
                {
                    this.displayMifidBenchMarkRate = value;
                    this.OnPropertyChanged("DisplayMifidBenchMarkRate");
                }
            }
        }
        
        /// <summary>
        /// Time stamp on which trade is received from server.
        /// </summary>
        public long TimeStamp { get { return this.timeStamp; } }
        
        /// <summary>
        /// Flattens the trade into the string map that Restore reads back, using the PascalCase
        /// keys Restore expects. Dates use MM/dd/yyyy, and the execution time uses a millisecond
        /// pattern ending in GMT; Restore parses the same patterns. OrderAmount and the market-rate
        /// fields are not part of the map, so a restored trade has them at their defaults.
        /// </summary>
        public Dictionary<String, String> GetSerializationData()
        {
            var tradeMessage = new Dictionary<String, String>();

            tradeMessage["OrderId"] = OrderId;
            tradeMessage["TradeId"] = TradeId;
            tradeMessage["BuySell"] = Converter.ConvertToString(this.BuySell);
            tradeMessage["Maker"] = Maker.ToString();
            tradeMessage["TradeType"] = Converter.ConvertToString(this.TradeType);
            tradeMessage["Tenor"] = this.Tenor;
            tradeMessage["TradeDate"] = Converter.ConvertToString(TradeDate, "MM/dd/yyyy");
            tradeMessage["ValueDate"] = Converter.ConvertToString(ValueDate, "MM/dd/yyyy");

            // The backslash makes M a literal letter rather than the month specifier, so the
            // formatted text ends with the letters GMT.
            tradeMessage["ExecutionTime"] = Converter.ConvertToString(ExecutionTime, "MM/dd/yyyy HH:mm:ss:fff G\\MT");
            // DateTime.MinValue marks a fixing date that was never set. Leaving the key out makes
            // Restore skip it.
            if (FixingDate != DateTime.MinValue)
                tradeMessage["FixingDate"] = Converter.ConvertToString(FixingDate, "MM/dd/yyyy");
            tradeMessage["Rejected"] = Rejected.ToString();
            tradeMessage["TradingEvent"] = Converter.ConvertToString(TradingEvent);
            tradeMessage["RejectReason"] = RejectReason;
            tradeMessage["CcyPair"] = CcyPair;
            tradeMessage["DealtCcy"] = DealtCcy;
            tradeMessage["DealtAmount"] = Converter.ConvertToString(DealtAmount); 
            tradeMessage["SettledAmount"] = Converter.ConvertToString(SettledAmount);
            tradeMessage["BaseAmount"] = Converter.ConvertToString(BaseAmount);
            tradeMessage["TermAmount"] = Converter.ConvertToString(TermAmount);
            tradeMessage["SpotRateAsReceived"] = SpotRateAsReceived;
            tradeMessage["RateAsReceived"] = RateAsReceived;
            tradeMessage["SpotRate"] = Converter.ConvertToString(SpotRate);   
            tradeMessage["Rate"] = Converter.ConvertToString(Rate);
            tradeMessage["ForwardPoints"] = Converter.ConvertToString(ForwardPoints);
            tradeMessage["SwapPoints"] = Converter.ConvertToString(SwapPoints);
            // Refreshes ScaledSwapPoints from the current SwapPoints and pair. No key is written
            // for ScaledSwapPoints; Restore recomputes it for two-leg trades.
            CalculateScaledSwapPoints();
            tradeMessage["CustomerOrg"] = CustomerOrg;
            tradeMessage["CustomerAccount"] = CustomerAccount;
            tradeMessage["Trader"] = Trader;
            tradeMessage["CounterParty"] = CounterParty;
            tradeMessage["CptyTradeId"] = CptyTradeId;
            tradeMessage["CounterPartyAccount"] = CounterPartyAccount;
            tradeMessage["NettedTrade"] = NettedTrade.ToString();
            tradeMessage["ExternalRequestId"] = ExternalRequestId;
            tradeMessage["Stream"] = Stream;
            tradeMessage["RFSRequestId"] = RFSRequestId;

            // Far-leg keys are written only for Swap and FwdFwd. Restore reads them under the same
            // condition, and it requires them to be present there.
            if (TradeType == TradeTypes.Swap || TradeType == TradeTypes.FwdFwd)
            {
                tradeMessage["FarTenor"] = FarTenor;
                if (FarValueDate != DateTime.MinValue)
                    tradeMessage["FarValueDate"] = Converter.ConvertToString(FarValueDate, "MM/dd/yyyy");
                tradeMessage["FarRate"] = Converter.ConvertToString(FarRate);
                tradeMessage["FarForwardPoints"] = Converter.ConvertToString(FarForwardPoints);
                tradeMessage["FarDealtAmount"] = Converter.ConvertToString(FarDealtAmount);
                tradeMessage["FarSettledAmount"] = Converter.ConvertToString(FarSettledAmount);
                tradeMessage["FarBaseAmount"] = Converter.ConvertToString(FarBaseAmount);
                tradeMessage["FarTermAmount"] = Converter.ConvertToString(FarTermAmount);
                tradeMessage["FarUTI"] = FarUTI;
            }

            tradeMessage["TradeExecutedOnINFXSEF"] = TradeExecutedOnINFXSEF.ToString();
            tradeMessage["USI"] = USI;
            tradeMessage["UTI"] = UTI;
            tradeMessage["UPI"] = UPI;
            tradeMessage["CounterpartPartyALEId"] = CounterpartPartyALEId;
            tradeMessage["CounterpartPartyBLEId"] = CounterpartPartyBLEId;
            tradeMessage["PortfolioId"] = PortfolioId;
            tradeMessage["RateId"] = RateId;

            // Adds a MIFID marker, then merges the regulation object's own key/value pairs into
            // the same map. A key from that object that matches one written above overwrites the
            // trade's value. Restore rebuilds the object only when the MIFID key is present.
            if (mifidRegulationInfo != null)
            {
                tradeMessage["MIFID"] = "true";
                var serilaziedObjList = mifidRegulationInfo.GetSerializationData();
                foreach(KeyValuePair<string, string> pair in serilaziedObjList)
                {
                    tradeMessage[pair.Key] = pair.Value;
                }
            }
            if (MifidBenchMarkRate != null)
            {
                tradeMessage["MifidBenchMarkRate"] = Converter.ConvertToString(MifidBenchMarkRate.Value);
            }

            tradeMessage["ISIN"] = ISIN;
            tradeMessage["FarISIN"] = FarISIN;
            // The receive time is saved so that a restored trade keeps its original timestamp
            // instead of the time of restoring.
            tradeMessage["TimeStamp"] = Converter.ConvertToString(timeStamp);

            return tradeMessage;
        }
        
        /// <summary>
        /// Runs the normal formatting pass with notifications optionally silenced. The finally
        /// block always switches notifications back on, even if formatting throws.
        /// </summary>
        public void ApplyFormatting(Boolean SuspendNotification)
        {
            try
            {
                suspendPropertyChangeNotification = SuspendNotification;
                ApplyFormatting();
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at Trade.ApplyFormatting_1: ", e);
            }
            finally
            {
                suspendPropertyChangeNotification = false;
            }
        }

        /// <summary>
        /// Builds every Display* string from the raw values using the shared formatter. Nothing
        /// happens if there is no formatter or CcyPair is empty. Each Display* setter raises its
        /// own notification unless notifications are suspended. Any exception is logged, and fields
        /// not yet reached keep their previous strings.
        /// </summary>
        public void ApplyFormatting()
        {
            try
            {
                var formatter = FormatterBase.Instance;
                if (formatter == null || String.IsNullOrEmpty(CcyPair))
                    return;

                // The settled currency is the pair currency that is not DealtCcy. For a pair with
                // base EUR and variable USD, a trade dealt in USD has EUR as its settled currency;
                // dealt in EUR, it has USD.
                var ccyPair = new CurrencyPair(CcyPair);
                string termCcy = ccyPair.VariableCurrency;
                if (ccyPair.VariableCurrency == DealtCcy)
                    termCcy = ccyPair.BaseCurrency;
                
                // The 'as' cast gives null when the basis is not an FXRateBasis. The value is used
                // only in the Swap and FwdFwd branch, where an exception would be caught and
                // logged below.
                var fxRateBasis = formatter.GetFXRateBasis(CcyPair) as FXRateBasis;

                //Apply formatter for DateTimes
                DisplayTradeDate = formatter.GetFormattedDate(TradeDate);
                DisplayValueDate = formatter.GetFormattedDate(ValueDate);
                DisplayFixingDate = formatter.GetFormattedDate(FixingDate);
                DisplayExecutionTime = formatter.GetFormattedDateTimeFromUTC(ExecutionTime);
                DisplayDealtAmount = formatter.GetFormattedAmount(DealtAmount, DealtCcy);
                DisplaySettledAmount = formatter.GetFormattedAmount(SettledAmount, termCcy);
                DisplayOrderAmount = formatter.GetFormattedAmount(OrderAmount, DealtCcy);
                DisplayBaseAmount = formatter.GetFormattedAmount(BaseAmount, ccyPair.BaseCurrency);
                DisplayTermAmount = formatter.GetFormattedAmount(TermAmount, ccyPair.VariableCurrency);
                // Passes true only for Spot trades, as the spot-rate and market-rate calls below
                // do. Points values pass false.
                DisplayRate = formatter.GetFormattedPrice(Rate, CcyPair, (TradeType == TradeTypes.Spot));

                // A zero SpotRate leaves DisplaySpotRate unchanged instead of formatting a zero.
                if (this.SpotRate != 0)
                {
                    DisplaySpotRate = formatter.GetFormattedPrice(SpotRate, CcyPair, true);
                }
                
                // Forward points are formatted only for Swap, FwdFwd and Outright trades. A Spot
                // trade keeps its previous display string, which is null if it was never set.
                if (TradeType == TradeTypes.Swap || TradeType == TradeTypes.FwdFwd || TradeType == TradeTypes.Outright)
                    DisplayForwardPoints = formatter.GetFormattedPrice(ForwardPoints, CcyPair, false);

                if (TradeType == TradeTypes.Swap || TradeType == TradeTypes.FwdFwd)
                {
                    DisplaySwapPoints = formatter.GetFormattedPrice(SwapPoints, CcyPair, false);
                    // Skipped on a far-leg copy, because its near fields already hold the far
                    // values. Its Far* display strings stay as they were copied from the source
                    // trade.
                    if (!isFarLegTrade)
                    {
                        DisplayFarForwardPoints = formatter.GetFormattedPrice(FarForwardPoints, CcyPair, false);
                        DisplayFarValueDate = formatter.GetFormattedDate(FarValueDate);
                        DisplayFarRate = formatter.GetFormattedPrice(FarRate, CcyPair, false);
                        DisplayFarBaseAmount = formatter.GetFormattedAmount(FarBaseAmount, ccyPair.BaseCurrency);
                        DisplayFarTermAmount = formatter.GetFormattedAmount(FarTermAmount, ccyPair.VariableCurrency);
                        DisplayFarDealtAmount = formatter.GetFormattedAmount(FarDealtAmount, DealtCcy);
                        DisplayFarSettledAmount = formatter.GetFormattedAmount(FarSettledAmount, termCcy);
                    }
                    // Scaled swap points use the display-points precision of the pair's rate basis
                    // rather than the price formatting.
                    DisplayScaledSwapPoints = formatter.GetFormattedValue(ScaledSwapPoints, fxRateBasis.GetDisplayPointsPrecision());
                }
                if (this.MarketRate != null)
                {
                    DisplayMarketRate = formatter.GetFormattedPrice((decimal)MarketRate, CcyPair, true,2);
                }
                if (this.MarketSpotRate != null)
                {
                    DisplayMarketSpotRate = formatter.GetFormattedPrice((decimal)MarketSpotRate, CcyPair, true);
                }
                if (this.MarketForwardPoints != null)
                {
                    DisplayMarketForwardPoints = formatter.GetFormattedPrice((decimal)MarketForwardPoints, CcyPair, false);
                }
                // The regulation object formats its own display values.
                if (mifidRegulationInfo != null)
                {
                    mifidRegulationInfo.ApplyFormatting();
                }

                if(this.MifidBenchMarkRate != null)
                {
                    DisplayMifidBenchMarkRate = formatter.GetFormattedPrice((decimal)MifidBenchMarkRate, CcyPair, true,2);
                }
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at Trade.ApplyFormatting: ", e);
            }

        }

        /// <summary>
        /// MemberwiseClone copies every field shallowly, including the exceptions list and the
        /// PropertyChanged subscribers. Only the regulation info gets a copy of its own, so changes
        /// to it do not reach the source trade.
        /// </summary>
        public Trade Clone()
        {
            var clone = MemberwiseClone() as Trade; 
            if (mifidRegulationInfo != null)
            {
                clone.mifidRegulationInfo = this.mifidRegulationInfo.Clone();
            }
            return clone;  
        }

        /// <summary>
        /// Returns null unless the trade is FwdFwd or Swap. The copy flips the side, moves each
        /// Far* value into its near field and takes its UTI from FarUTI. Fields not reassigned,
        /// such as SpotRate, SwapPoints, FixingDate and the ids, keep the near-leg values. Because
        /// the ids match and only the side differs, GetKey still tells the two legs apart.
        /// </summary>
        public Trade GetFarLegTrade()
        {
            if (TradeType != TradeTypes.FwdFwd && TradeType != TradeTypes.Swap)
                return null;

            Trade farTrade = MemberwiseClone() as Trade;
            if (this.mifidRegulationInfo != null)
            {
                farTrade.mifidRegulationInfo = this.mifidRegulationInfo.Clone();
            }
            farTrade.BuySell = BuySell == OrderSides.BUY ? OrderSides.SELL : OrderSides.BUY;
            farTrade.isFarLegTrade = true;
            // Writes the backing field directly. If farTenor is empty, the copy's Tenor getter
            // falls back to its own DisplayValueDate, which the formatting below rebuilds from the
            // far value date.
            farTrade.tenor = farTenor;
            farTrade.ValueDate = FarValueDate;
            farTrade.DealtAmount = FarDealtAmount;
            farTrade.TermAmount = FarTermAmount;
            farTrade.BaseAmount = FarBaseAmount;
            farTrade.SettledAmount = FarSettledAmount;
            farTrade.MarketRate = FarMarketRate;
            farTrade.MarketForwardPoints = FarMarketForwardPoints;
            // farTrade.FarUTI was copied from this trade's FarUTI, so the copy reports the far UTI
            // as its UTI.
            farTrade.UTI = farTrade.FarUTI;
            farTrade.Rate = FarRate;
            farTrade.ForwardPoints = FarForwardPoints;
            farTrade.ISIN = FarISIN;
            
            // Notifications are suspended for this pass. Otherwise the handlers that
            // MemberwiseClone copied from the source trade would receive the change events the
            // copy raises while it is formatted.
            farTrade.ApplyFormatting(true);
            
            return farTrade;
        }
        
        /// <summary>
        /// Joins TradeId, OrderId and the side name with '|'. For example, ids T1 and O1 give
        /// "T1|O1|BUY" for the near leg and "T1|O1|SELL" for its far-leg copy.
        /// </summary>
        public string GetKey()
        {
            return TradeId + "|" + OrderId + "|" + this.BuySell.ToString();
        }

        /// <summary>
        /// Reformats first, with notifications on, so the Display* values are current. It then
        /// joins fourteen fields with '|'; a null field leaves an empty slot between separators.
        /// </summary>
        public string GetAutomationLog()
        {
            ApplyFormatting();

            var log = OrderId + "|" +
                      TradeId + "|" +
                      TradeType.ToString() + "|" +
                      DisplayTradeDate + "|" +
                      Tenor + "|" +
                      DisplayValueDate + "|" +
                      DisplayExecutionTime + "|" +
                      DisplayMakerTaker + "|" +
                      this.BuySell.ToString() + "|" +
                      this.CcyPair + "|" +
                      DisplayBaseAmount + "|" +
                      DisplayTermAmount + "|" +
                      DisplayRate + "|" +
                      CounterParty;

            return log;
        }

        /// <summary>
        /// Every trade reports the same event name, whatever its state.
        /// </summary>
        public string GetAutomationEvent()
        {
            return "TRADE_UPDATE";
        }

        /// <summary>
        /// Reads the camelCase JSON trade. Optional keys are checked as JValue with a non-null
        /// Value before use. Keys such as tradeDate, valueDate, executionTime, status, instrument,
        /// dealtIns, customerOrg, trader and the counterparty fields are read with ToString outside
        /// any try block, so a missing one throws out of the constructor. The grouped try blocks
        /// turn errors into messages and carry on; the fields after the failing statement in that
        /// group are simply not set.
        /// </summary>
        private void Update(JObject TradeDetails)
        {
            if (TradeDetails == null) return;

            // An explicit string cast of a JToken returns null for a missing key or a JSON null,
            // so these two never throw.
            OrderId = (String)TradeDetails["orderId"];
            TradeId = (String)TradeDetails["tradeId"];
            
            var tmpToken = TradeDetails["orderSide"] as JValue;
            if (tmpToken != null && tmpToken.Value != null)
            {
                // Only the exact text "Sell" gives SELL. Any other non-null side gives BUY, and a
                // missing side leaves BuySell at its default.
                if (tmpToken.ToString() == "Sell")
                    this.BuySell = OrderSides.SELL;
                else
                    this.BuySell = OrderSides.BUY;
            }
            try
            {
                tmpToken = TradeDetails["maker"] as JValue;
                if (tmpToken != null && tmpToken.Value != null)
                {
                    // Boolean.Parse accepts true or false in any letter case and throws on other
                    // text. The catch below then also skips the tradeType parse, so TradeType
                    // keeps its default.
                    Maker = Boolean.Parse(TradeDetails["maker"].ToString());
                }
                tmpToken = TradeDetails["tradeType"] as JValue;
                if (tmpToken != null && tmpToken != null)
                {
                    // Enum.Parse ignores case here, so the text must match a TradeTypes name, for
                    // example "swap" gives Swap. Unknown text throws and is recorded as a message.
                    TradeType = (TradeTypes)Enum.Parse(typeof(TradeTypes), (String)TradeDetails["tradeType"], true);
                }
            }
            catch (Exception e)
            {
                exceptions.Add("Exception while parsing maker/tradeType at TradeData.Update. " + e.Message);
            }
            
            var tradeTenor = TradeDetails["tenor"] as JValue;
            if (tradeTenor != null && tradeTenor.Value != null)
            {
                // Writes the backing field, so no Tenor change is raised.
                this.tenor = TradeDetails["tenor"].ToString();
            }

            TradeDate = Converter.ConvertToDateTime(TradeDetails["tradeDate"].ToString(), "MM/dd/yyyy");
            ValueDate = Converter.ConvertToDateTime(TradeDetails["valueDate"].ToString(), "MM/dd/yyyy");

            string executionTimeStr = TradeDetails["executionTime"].ToString();
            try
            {
                // The parsed ticks are re-wrapped as DateTimeKind.Utc, which matches
                // ApplyFormatting later formatting ExecutionTime through
                // GetFormattedDateTimeFromUTC.
                ExecutionTime = new DateTime(Converter.ConvertToDateTime(executionTimeStr, "MM/dd/yyyy HH:mm:ss:fff G\\MT").Ticks, DateTimeKind.Utc);
            }
            catch (Exception e)
            {
                exceptions.Add("Exception while parsing executionTime at TradeData.Update. " + e.Message);
            }

            try
            {
#pragma warning disable 642
                // The fixing date is parsed with DateTime.Parse under the current culture, not
                // with the fixed pattern used for the other dates.
                var fixingDate = TradeDetails.GetValue("fixingDate") as JValue;
#pragma warning restore 642
                if (fixingDate != null && fixingDate.Value != null)
                {
                    FixingDate = DateTime.Parse(fixingDate.ToString());
                }
            }
            catch (Exception e)
            {
                exceptions.Add("Exception while parsing fixingDate at TradeData.Update. " + e.Message);
            }

            // "Rejected" moves TradingEvent to TradeRejected through the Rejected setter, and
            // "PreRateVerified" sets that event. Any other status keeps the TradeVerified event
            // set by the constructor.
            var status = TradeDetails["status"].ToString();
            if (!string.IsNullOrEmpty(status))
            {
                if (status == "Rejected")
                {
                    Rejected = true;
                }

                if (status == "PreRateVerified")
                {
                    TradingEvent = TradingEvents.PreRateVerified;
                }
            }
            var rejectReason = TradeDetails["rejectReason"] as JValue;
            if (rejectReason != null && rejectReason.Value != null)
            {
                RejectReason = rejectReason.ToString();
            }

            CcyPair = TradeDetails["instrument"].ToString();

            DealtCcy = TradeDetails["dealtIns"].ToString();

            try
            {
                // Each value is written as text in the Converter's default culture and then
                // converted to decimal. A missing key gives a null JValue whose ToString throws,
                // which skips the rest of this group.
                DealtAmount = Converter.ConvertToDecimal(((JValue)TradeDetails["dealtAmount"]).ToString(Converter.GetDefaultCultureInfo()));
                SettledAmount = Converter.ConvertToDecimal(((JValue)TradeDetails["settledAmount"]).ToString(Converter.GetDefaultCultureInfo()));
                BaseAmount = Converter.ConvertToDecimal(((JValue)TradeDetails["baseAmount"]).ToString(Converter.GetDefaultCultureInfo()));
                TermAmount = Converter.ConvertToDecimal(((JValue)TradeDetails["termAmount"]).ToString(Converter.GetDefaultCultureInfo()));
            }
            catch (Exception e)
            {
                exceptions.Add("Exception while parsing dealtAmount/settledAmount/baseAmount/termAmount at TradeData.Update. " + e.Message);
            }

            try
            {
                // The raw rate texts are kept in the *AsReceived fields next to the decimals, and
                // GetSerializationData saves both.
                SpotRateAsReceived = ((JValue)TradeDetails["spotRate"]).ToString(Converter.GetDefaultCultureInfo());
                RateAsReceived = ((JValue)TradeDetails["rate"]).ToString(Converter.GetDefaultCultureInfo());
                SpotRate = Converter.ConvertToDecimal(((JValue)TradeDetails["spotRate"]).ToString(Converter.GetDefaultCultureInfo()));
                Rate = Converter.ConvertToDecimal(((JValue)TradeDetails["rate"]).ToString(Converter.GetDefaultCultureInfo()));
            }
            catch (Exception e)
            {
                exceptions.Add("Exception while parsing spotRate/rate at TradeData.Update. " + e.Message);
            }

            try
            {
                var forwardPoints = TradeDetails["forwardPoints"] as JValue;
                if (forwardPoints != null && forwardPoints.Value != null)
                {
                    ForwardPoints = Converter.ConvertToDecimal(forwardPoints.ToString(Converter.GetDefaultCultureInfo()));
                }
                var swapPoints = TradeDetails["swapPoints"] as JValue;
                if (swapPoints != null && swapPoints.Value != null)
                {
                    SwapPoints = Converter.ConvertToDecimal(swapPoints.ToString(Converter.GetDefaultCultureInfo()));
                }
                // Runs even when swapPoints is absent, using the existing SwapPoints, which is
                // zero on a new trade.
                CalculateScaledSwapPoints();
            }
            catch (Exception e)
            {
                exceptions.Add("Exception while parsing forwardPoints/swapPoints at TradeData.Update. " + e.Message);
            }

            CustomerOrg = TradeDetails["customerOrg"].ToString();

            // Goes through the notifying setter, as CounterPartyAccount does below.
            CustomerAccount = TradeDetails["customerAccount"].ToString();

            Trader = TradeDetails["trader"].ToString();

            CounterParty = TradeDetails["counterParty"].ToString();

            CptyTradeId = TradeDetails["cptyTradeId"].ToString();

            CounterPartyAccount = TradeDetails["counterPartyAccount"].ToString();

            // The netted flag is parsed only when the key holds a non-null value. A value that is
            // not a boolean is recorded as a message and leaves NettedTrade false.
            var isNet = TradeDetails["isnet"] as JValue;
            if (isNet != null && isNet.Value != null)
            {
                try
                {
                    NettedTrade = Boolean.Parse(isNet.ToString());
                }
                catch (Exception e)
                {
                    exceptions.Add("Exception while parsing netted trade flag at TradeData.Update. " + e.Message);
                }
            }
            try
            {
                // The JObject indexer returns null for a missing key, so each absent key leaves
                // its property unchanged. The maskedLP value is stored as Stream.
                if (TradeDetails["externalRequestId"] != null)
                    ExternalRequestId = TradeDetails["externalRequestId"].ToString();
            
                if (TradeDetails["maskedLP"] != null)
                    Stream = TradeDetails["maskedLP"].ToString();

                if (TradeDetails["requestId"] != null)
                    RFSRequestId = TradeDetails["requestId"].ToString();
            }
            catch (Exception e)
            {
                exceptions.Add("Exception while parsing externalRequestId/exchange/stream at TradeData.Update. " + e.Message);
            }

            try
            {
                // Far-leg fields are read whenever present, whatever the trade type. Only FarTenor
                // and FarUTI are taken as plain tokens; the rest need a non-null JValue.
                var farTenor = TradeDetails["farTenor"];
                if (farTenor != null)
                {
                    FarTenor = farTenor.ToString();
                }
                var farValueDate = TradeDetails["farValueDate"] as JValue;
                if (farValueDate != null && farValueDate.Value != null)
                {
                    FarValueDate = Converter.ConvertToDateTime(farValueDate.ToString(), "MM/dd/yyyy");
                }
                var farRate = TradeDetails["farRate"] as JValue;
                if (farRate != null && farRate.Value != null)
                {
                    FarRate = Converter.ConvertToDecimal(farRate.ToString(Converter.GetDefaultCultureInfo()));
                }
                var farForwardPoints = TradeDetails["farForwardPoints"] as JValue;
                if (farForwardPoints != null && farForwardPoints.Value != null)
                {
                    FarForwardPoints = Converter.ConvertToDecimal(farForwardPoints.ToString(Converter.GetDefaultCultureInfo()));
                }
                var farDealtAmount = TradeDetails["farDealtAmount"] as JValue;
                if (farDealtAmount != null && farDealtAmount.Value != null)
                {
                    FarDealtAmount = Converter.ConvertToDecimal(farDealtAmount.ToString(Converter.GetDefaultCultureInfo()));
                }
                var farSettledAmount = TradeDetails["farSettledAmount"] as JValue;
                if (farSettledAmount != null && farSettledAmount.Value != null)
                {
                    FarSettledAmount = Converter.ConvertToDecimal(farSettledAmount.ToString(Converter.GetDefaultCultureInfo()));
                }
                var farBaseAmount = TradeDetails["farBaseAmount"] as JValue;
                if (farBaseAmount != null && farBaseAmount.Value != null)
                {
                    FarBaseAmount = Converter.ConvertToDecimal(farBaseAmount.ToString(Converter.GetDefaultCultureInfo()));
                }
                var farTermAmount = TradeDetails["farTermAmount"] as JValue;
                if (farTermAmount != null && farTermAmount.Value != null)
                {
                    FarTermAmount = Converter.ConvertToDecimal(farTermAmount.ToString(Converter.GetDefaultCultureInfo()));
                }

                var farUti = TradeDetails["farUTI"];
                if (farUti != null)
                {
                    FarUTI = farUti.ToString();
                }
            }
            catch (Exception e)
            {
                exceptions.Add("Exception while parsing far side fields at TradeData.Update. " + e.Message);
            }

            try
            {
                // Boolean.Parse on the SEF value throws on text that is not a boolean. That ends
                // this group, so the USI, UTI, UPI, entity ids and portfolio id after it stay
                // unset.
                var sef = TradeDetails["SEF"];
                if (sef != null)
                {
                    this.TradeExecutedOnINFXSEF = Boolean.Parse(sef.ToString());
                }
                var usi = TradeDetails["usi"];
                if (usi != null)
                {
                    this.USI = usi.ToString();
                }
                var uti = TradeDetails["uti"];
                if (uti != null)
                {
                    this.UTI = uti.ToString();
                }
                var upi = TradeDetails["upi"];
                if (upi != null)
                {
                    this.UPI = upi.ToString();
                }
                var counterpartyAle = TradeDetails["counterpartyALEI"];
                if (counterpartyAle != null)
                {
                    this.CounterpartPartyALEId = counterpartyAle.ToString();
                }

                var counterpartyBle = TradeDetails["counterpartyBLEI"];
                if (counterpartyBle != null)
                {
                    this.CounterpartPartyBLEId = counterpartyBle.ToString();
                }

                var portfolioId = TradeDetails["portfolioId"];
                if (portfolioId != null)
                {
                    this.PortfolioId = portfolioId.ToString();
                }
            }
            catch (Exception e)
            {
                exceptions.Add("Exception while parsing far side fields at TradeData.Update. " + e.Message);
            }
            var rateid = TradeDetails["rateid"];
            if (rateid != null)
            {
                this.RateId = rateid.ToString();
            }
            // GetValue returns null for a missing key, and the type check excludes a JSON null. A
            // value that is not an object reaches the MifidRegulationInfo constructor as null
            // because of the 'as' cast.
            var regulatoryObject = TradeDetails.GetValue("regulatory");
            if (regulatoryObject != null && regulatoryObject.Type != JTokenType.Null)
            {
                mifidRegulationInfo = new MifidRegulationInfo(regulatoryObject as JObject);
            }

            var mifidBenchmarkRate = TradeDetails.GetValue("mifidBenchmarkRate");
            if (mifidBenchmarkRate != null && mifidBenchmarkRate.Type != JTokenType.Null)
            {
                // This conversion sits outside any try block, so a bad value throws out of the
                // constructor instead of becoming a message.
                MifidBenchMarkRate = Converter.ConvertToDecimal(((JValue)TradeDetails["mifidBenchmarkRate"]).ToString(Converter.GetDefaultCultureInfo()));
            }

            var nearLegIsin = TradeDetails.GetValue("nearLegISIN");
            if (nearLegIsin != null && nearLegIsin.Type != JTokenType.Null)
            {
                ISIN = TradeDetails["nearLegISIN"].ToString();
            }

            var farLegIsin = TradeDetails.GetValue("farLegISIN");

            if (farLegIsin != null && farLegIsin.Type != JTokenType.Null)
            {
                FarISIN = TradeDetails["farLegISIN"].ToString();
            }
        }
        
        /// <summary>
        /// Parses the flat server map. Most keys are checked with ContainsKey first, but tradeDate,
        /// valueDate and msgType are read directly and throw KeyNotFoundException when missing.
        /// Side and trade type are reset to BUY and Spot before being read, so absent keys give
        /// those defaults.
        /// </summary>
        private void Update(Dictionary<String, String> TradeMessage)
        {
            if (TradeMessage == null) return;

            if (TradeMessage.ContainsKey("orderId"))
                OrderId = TradeMessage["orderId"];

            if (TradeMessage.ContainsKey("tradeId"))
                TradeId = TradeMessage["tradeId"];

            BuySell = OrderSides.BUY;
            if (TradeMessage.ContainsKey("side"))
            {
                string tOrderSide = TradeMessage["side"];
                // "BID" maps to SELL. Any other value, or no side at all, leaves BUY.
                if (tOrderSide == "BID")
                    BuySell = OrderSides.SELL;
            }

            if (TradeMessage.ContainsKey("isMaker"))
                this.Maker = TradeMessage["isMaker"] == "true" ? true : false;

            TradeType = TradeTypes.Spot;
            if (TradeMessage.ContainsKey("tradeType"))
            {
                // Maps the server's type names. FXSpotFwd becomes Swap, and unknown names keep
                // Spot.
                switch (TradeMessage["tradeType"])
                {
                    case "FXSpot":
                        TradeType = TradeTypes.Spot;
                        break;
                    case "FXOutright":
                        TradeType = TradeTypes.Outright;
                        break;
                    case "FXFwdFwd":
                        TradeType = TradeTypes.FwdFwd;
                        break;
                    case "FXSpotFwd":
                        TradeType = TradeTypes.Swap;
                        break;
                    default:
                        break;
                }
            }

            if (TradeMessage.ContainsKey("sendingTime"))
            {
                var executionTimeStr = TradeMessage["sendingTime"];
                try
                {
                    // This path expects year-first dates, unlike the JSON path and Restore, which
                    // use MM/dd/yyyy.
                    ExecutionTime = new DateTime(Converter.ConvertToDateTime(executionTimeStr, "yyyy-MM-dd HH:mm:ss:fff G\\MT").Ticks, DateTimeKind.Utc);
                }
                catch (Exception e)
                {
                    exceptions.Add("Exception while parsing executionTime at TradeData.Update. " + e.Message);
                }
            }

            if (TradeMessage.ContainsKey("tenor"))
            {
                // Uses the setter, which stores the value without raising a notification.
                Tenor = TradeMessage["tenor"];
            }

            TradeDate = Converter.ConvertToDateTime(TradeMessage["tradeDate"], "yyyy-MM-dd");
            ValueDate = Converter.ConvertToDateTime(TradeMessage["valueDate"], "yyyy-MM-dd");

            try
            {
                if (TradeMessage.ContainsKey("fixingDate"))
                {
                    var fixingDate = TradeMessage["fixingDate"];
                    if (!string.IsNullOrEmpty(fixingDate))
                    {
                        FixingDate = DateTime.Parse(fixingDate.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                exceptions.Add("Exception while parsing fixingDate at TradeData.Update. " + e.Message);
            }
            

            try
            {
                if (TradeMessage.ContainsKey("instrument"))
                    CcyPair = TradeMessage["instrument"];

                if (TradeMessage.ContainsKey("dealtCurrency"))
                    DealtCcy = TradeMessage["dealtCurrency"];
            }
            catch (Exception e)
            {
                exceptions.Add("Exception while parsing instrument/dealtCurrency at TradeData.Update. " + e.Message);
            }

            try
            {
                if (TradeMessage.ContainsKey("dealtAmount"))
                    DealtAmount = Converter.ConvertToDecimal(TradeMessage["dealtAmount"]);

                if (TradeMessage.ContainsKey("settledAmount"))
                    SettledAmount = Converter.ConvertToDecimal(TradeMessage["settledAmount"]);

                // The map carries no base or term amounts, so they are derived here. With base
                // currency EUR and DealtCcy EUR, BaseAmount takes DealtAmount and TermAmount takes
                // SettledAmount. With the other currency dealt, the two swap roles.
                var ccyPair1 = new CurrencyPair(CcyPair);
                if (ccyPair1.BaseCurrency == DealtCcy)
                {
                    BaseAmount = DealtAmount;
                    TermAmount = SettledAmount;
                }
                else
                {
                    BaseAmount = SettledAmount;
                    TermAmount = DealtAmount;

                }
            }
            catch (Exception e)
            {
                exceptions.Add("Exception while parsing dealtAmount/settledAmount/baseAmount/termAmount at TradeData.Update. " + e.Message);
            }

            try
            {
                if (TradeMessage.ContainsKey("spotRate"))
                    SpotRateAsReceived = TradeMessage["spotRate"];

                if (TradeMessage.ContainsKey("price"))
                    RateAsReceived = TradeMessage["price"];

                // Both conversions run even when their keys were absent, using whatever the
                // *AsReceived field holds. If the first throws, Rate is left unset.
                SpotRate = Converter.ConvertToDecimal(SpotRateAsReceived);
                Rate = Converter.ConvertToDecimal(RateAsReceived);
            }
            catch (Exception e)
            {
                exceptions.Add("Exception while parsing spotRate/rate at TradeData.Update. " + e.Message);
            }

            try
            {
                if (TradeMessage.ContainsKey("forwardPoints"))
                    ForwardPoints = Converter.ConvertToDecimal(TradeMessage["forwardPoints"]);
                if (TradeMessage.ContainsKey("swapPoints"))
                    SwapPoints = Converter.ConvertToDecimal(TradeMessage["swapPoints"]);
            }
            catch (Exception e)
            {
                exceptions.Add("Exception while parsing forwardPoints/swapPoints at TradeData.Update. " + e.Message);
            }

            if (TradeMessage.ContainsKey("customerOrg"))
                CustomerOrg = TradeMessage["customerOrg"];

            if (TradeMessage.ContainsKey("customerAccount"))
                CustomerAccount = TradeMessage["customerAccount"];

            if (TradeMessage.ContainsKey("customerId"))
                Trader = TradeMessage["customerId"];

            if (TradeMessage.ContainsKey("cptyOrg"))
                CounterParty = TradeMessage["cptyOrg"];

            if (TradeMessage.ContainsKey("cptyTradeId"))
                CptyTradeId = TradeMessage["cptyTradeId"];

            if (TradeMessage.ContainsKey("cptyAccount"))
                CounterPartyAccount = TradeMessage["cptyAccount"];

            if (TradeMessage.ContainsKey("externalRequestId"))
                ExternalRequestId = TradeMessage["externalRequestId"];
          
            if (TradeMessage.ContainsKey("maskedLP"))
                Stream = TradeMessage["maskedLP"];

            if (TradeMessage.ContainsKey("UTI"))
                UTI = TradeMessage["UTI"];

            // MR, MSR and MFP are optional, and empty strings are skipped. These conversions sit
            // outside any try block, so bad text throws out of the constructor.
            if (TradeMessage.ContainsKey("MR") && !string.IsNullOrEmpty(TradeMessage["MR"]))
                MarketRate = Converter.ConvertToDecimal(TradeMessage["MR"]);

            if (TradeMessage.ContainsKey("MSR") && !string.IsNullOrEmpty(TradeMessage["MSR"]))
                MarketSpotRate = Converter.ConvertToDecimal(TradeMessage["MSR"]);

            if (TradeMessage.ContainsKey("MFP") && !string.IsNullOrEmpty(TradeMessage["MFP"]))
                MarketForwardPoints = Converter.ConvertToDecimal(TradeMessage["MFP"]);

            if (TradeMessage.ContainsKey("requestId"))
                RFSRequestId = TradeMessage["requestId"];

            try
            {
                // Far-leg keys are read only for FwdFwd and Swap. Empty values are skipped so they
                // keep their defaults.
                if (TradeType == TradeTypes.FwdFwd || TradeType == TradeTypes.Swap)
                {
                    if (TradeMessage.ContainsKey("farTenor"))
                        FarTenor = TradeMessage["farTenor"];

                    if (TradeMessage.ContainsKey("farValueDate") && !string.IsNullOrEmpty(TradeMessage["farValueDate"]))
                        FarValueDate = Converter.ConvertToDateTime(TradeMessage["farValueDate"], "yyyy-MM-dd");
                    
                    if (TradeMessage.ContainsKey("farRate") && !string.IsNullOrEmpty(TradeMessage["farRate"]))
                        FarRate = Converter.ConvertToDecimal(TradeMessage["farRate"]);
                    
                    if (TradeMessage.ContainsKey("farForwardPoints") && !string.IsNullOrEmpty(TradeMessage["farForwardPoints"]))
                        FarForwardPoints = Converter.ConvertToDecimal(TradeMessage["farForwardPoints"]);
                    
                    if (TradeMessage.ContainsKey("farDealtAmount") && !string.IsNullOrEmpty(TradeMessage["farDealtAmount"]))
                        FarDealtAmount = Converter.ConvertToDecimal(TradeMessage["farDealtAmount"]);
                    
                    if (TradeMessage.ContainsKey("farSettledAmount") && !string.IsNullOrEmpty(TradeMessage["farSettledAmount"]))
                        FarSettledAmount = Converter.ConvertToDecimal(TradeMessage["farSettledAmount"]);
                    
                    if (TradeMessage.ContainsKey("farBaseAmount") && !string.IsNullOrEmpty(TradeMessage["farBaseAmount"]))
                        FarBaseAmount = Converter.ConvertToDecimal(TradeMessage["farBaseAmount"]);
                    
                    if (TradeMessage.ContainsKey("farTermAmount") && !string.IsNullOrEmpty(TradeMessage["farTermAmount"]))
                        FarTermAmount = Converter.ConvertToDecimal(TradeMessage["farTermAmount"]);

                    if (TradeMessage.ContainsKey("FMR") && !string.IsNullOrEmpty(TradeMessage["FMR"]))
                        FarMarketRate = Converter.ConvertToDecimal(TradeMessage["FMR"]);

                    if (TradeMessage.ContainsKey("FMFP") && !string.IsNullOrEmpty(TradeMessage["FMFP"]))
                        FarMarketForwardPoints = Converter.ConvertToDecimal(TradeMessage["FMFP"]);

                    // Without a swapPoints key, swap points are derived as far rate minus near
                    // rate. For example, FarRate 1.1050 and Rate 1.1000 give 0.0050, which
                    // CalculateScaledSwapPoints then converts to pips.
                    if (!TradeMessage.ContainsKey("swapPoints"))
                    {
                        SwapPoints = FarRate - Rate;
                    }
                    CalculateScaledSwapPoints();
                }
            }
            catch (Exception e)
            {
                exceptions.Add("Exception while parsing far side fields at TradeData.Update. " + e.Message);
            }

            if (TradeMessage.ContainsKey("rateid"))
            {
                this.RateId = TradeMessage["rateid"];
            }

            // TRADE_CANCELLED and TRADE_AMENDED take precedence over status. A cancelled message
            // that also says Rejected therefore ends as TradeCancelled, and Rejected stays false.
            if (TradeMessage["msgType"] == "TRADE_CANCELLED") TradingEvent = TradingEvents.TradeCancelled;
            else if (TradeMessage["msgType"] == "TRADE_AMENDED") TradingEvent = TradingEvents.TradeAmended;
            else if (TradeMessage.ContainsKey("status") && !string.IsNullOrEmpty(TradeMessage["status"]))
            {
                if (TradeMessage["status"] == "Rejected")
                {
                    Rejected = true;
                }

                if (TradeMessage["status"] == "PreRateVerified")
                {
                    TradingEvent = TradingEvents.PreRateVerified;
                }
            }

            // For RFQ orders, the cancelled, verified and amended events become their RFS
            // versions. TradeRejected and PreRateVerified are left as they are.
            if (TradeMessage.ContainsKey("orderType"))
            {
                var requestMessageType = TradeMessage["orderType"];
                if (requestMessageType == "RFQ")
                {
                    if (TradingEvent == TradingEvents.TradeCancelled)
                    {
                        TradingEvent = TradingEvents.RFSTradeCancelled;
                    }
                    else if (TradingEvent == TradingEvents.TradeVerified)
                    {
                        TradingEvent = TradingEvents.RFSTradeVerified;
                    } 
                    else if (TradingEvent == TradingEvents.TradeAmended)
                    {
                        TradingEvent = TradingEvents.RFSTradeAmended;
                    }
                }
            }
        }
        
        /// <summary>
        /// Every notifying Display* and account setter goes through this gate. IsNewTrade does not.
        /// </summary>
        protected void OnPropertyChanged(String propertyName)
        {
            if ((PropertyChanged != null) && (suspendPropertyChangeNotification == false))
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// This method will calculate the scale swap points that is going to display in Grids
        /// </summary>
        private void CalculateScaledSwapPoints()
        {
            // The pips conversion uses the rate basis for CcyPair. It runs inside Update's try
            // blocks, where a failure becomes a message. Called from Restore or
            // GetSerializationData, a failure reaches the caller.
            ScaledSwapPoints = Finance.Utils.GetForwardPointsInPips(SwapPoints, FormatterBase.Instance.GetFXRateBasis(CcyPair) as FXRateBasis);
        }

        /// <summary>
        /// Log exceptions occured while parsing trade info from server map
        /// </summary>
        private void LogExceptions()
        {
            // Joins the non-empty messages one per line and logs them as a single DEBUG entry. A
            // list holding only empty strings logs nothing.
            if (exceptions != null
                && exceptions.Count > 0)
            {
                StringBuilder exceptionText = new StringBuilder();
                foreach (string expMsg in exceptions)
                {
                    if (!string.IsNullOrEmpty(expMsg))
                    {
                        exceptionText.AppendLine(expMsg);
                    }
                }
                if (exceptionText.Length > 0)
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG,
                                                      exceptionText.ToString());
                }
            }
        }

        /// <summary>
        /// This method will restore the trade from file that was persisted when
        /// app was closed
        /// </summary>
        private void Restore(Dictionary<String, String> TradeMessage)
        {
            // Reads back the keys written by GetSerializationData. Most are required and throw
            // KeyNotFoundException when missing. FixingDate, Rejected, FarValueDate, MIFID and
            // MifidBenchMarkRate are optional. Unlike in Update, the execution time is not
            // re-tagged as UTC.
            OrderId = TradeMessage["OrderId"];
            TradeId = TradeMessage["TradeId"];
            BuySell = (OrderSides)Enum.Parse(typeof(OrderSides), TradeMessage["BuySell"], true);
            TradeType = (TradeTypes)Enum.Parse(typeof(TradeTypes), TradeMessage["TradeType"], true);
            // Uses the Maker setter, so DisplayMakerTaker is rebuilt as well.
            Maker = Boolean.Parse(TradeMessage["Maker"]);
            // The saved Tenor came from the getter, so it may be the formatted value date. Once
            // restored into the tenor field, it then acts as an explicit tenor.
            Tenor = TradeMessage["Tenor"];
            TradeDate = Converter.ConvertToDateTime(TradeMessage["TradeDate"], "MM/dd/yyyy");
            ValueDate = Converter.ConvertToDateTime(TradeMessage["ValueDate"], "MM/dd/yyyy");
            ExecutionTime = Converter.ConvertToDateTime(TradeMessage["ExecutionTime"], "MM/dd/yyyy HH:mm:ss:fff G\\MT");
            if (TradeMessage.ContainsKey("FixingDate") && !string.IsNullOrEmpty(TradeMessage["FixingDate"]))
                FixingDate = Converter.ConvertToDateTime(TradeMessage["FixingDate"], "MM/dd/yyyy");
            bool rejectedValue;
            // Rejected is applied before TradingEvent is read back, so the saved event overrides
            // the TradeRejected set by the Rejected setter and survives restoring as it was.
            if (TradeMessage.ContainsKey("Rejected") && Boolean.TryParse(TradeMessage["Rejected"], out rejectedValue))
                Rejected = rejectedValue;
            TradingEvent = (TradingEvents)Enum.Parse(typeof(TradingEvents), TradeMessage["TradingEvent"], true);
            RejectReason = TradeMessage["RejectReason"];
            CcyPair = TradeMessage["CcyPair"];
            DealtCcy = TradeMessage["DealtCcy"];
            DealtAmount = Converter.ConvertToDecimal(TradeMessage["DealtAmount"]);
            SettledAmount = Converter.ConvertToDecimal(TradeMessage["SettledAmount"]);
            BaseAmount = Converter.ConvertToDecimal(TradeMessage["BaseAmount"]);
            TermAmount = Converter.ConvertToDecimal(TradeMessage["TermAmount"]);
            SpotRateAsReceived = TradeMessage["SpotRateAsReceived"];
            RateAsReceived = TradeMessage["RateAsReceived"];
            SpotRate = Converter.ConvertToDecimal(TradeMessage["SpotRate"]);
            Rate = Converter.ConvertToDecimal(TradeMessage["Rate"]);
            ForwardPoints = Converter.ConvertToDecimal(TradeMessage["ForwardPoints"]);
            SwapPoints = Converter.ConvertToDecimal(TradeMessage["SwapPoints"]);
            CustomerOrg = TradeMessage["CustomerOrg"];
            CustomerAccount = TradeMessage["CustomerAccount"];
            Trader = TradeMessage["Trader"];
            CounterParty = TradeMessage["CounterParty"];
            CptyTradeId = TradeMessage["CptyTradeId"];
            CounterPartyAccount = TradeMessage["CounterPartyAccount"];
            NettedTrade = Boolean.Parse(TradeMessage["NettedTrade"]);
            ExternalRequestId = TradeMessage["ExternalRequestId"];
            Stream = TradeMessage["Stream"];
            RFSRequestId = TradeMessage["RFSRequestId"];

            // Far-leg keys are required here for Swap and FwdFwd, matching what
            // GetSerializationData writes for those types. Scaled swap points are recomputed only
            // for these types.
            if (TradeType == TradeTypes.Swap || TradeType == TradeTypes.FwdFwd)
            {
                FarTenor = TradeMessage["FarTenor"];
                if (TradeMessage.ContainsKey("FarValueDate"))
                {
                    FarValueDate = Converter.ConvertToDateTime(TradeMessage["FarValueDate"], "MM/dd/yyyy");
                }
                FarRate = Converter.ConvertToDecimal(TradeMessage["FarRate"]);
                FarForwardPoints = Converter.ConvertToDecimal(TradeMessage["FarForwardPoints"]);
                FarDealtAmount = Converter.ConvertToDecimal(TradeMessage["FarDealtAmount"]);
                FarSettledAmount = Converter.ConvertToDecimal(TradeMessage["FarSettledAmount"]);
                FarBaseAmount = Converter.ConvertToDecimal(TradeMessage["FarBaseAmount"]);
                FarTermAmount = Converter.ConvertToDecimal(TradeMessage["FarTermAmount"]);
         
                FarUTI = TradeMessage["FarUTI"];
                CalculateScaledSwapPoints();
            }

            TradeExecutedOnINFXSEF = Boolean.Parse(TradeMessage["TradeExecutedOnINFXSEF"]);
            USI = TradeMessage["USI"];
            UTI = TradeMessage["UTI"];
            UPI = TradeMessage["UPI"];
            CounterpartPartyALEId = TradeMessage["CounterpartPartyALEId"];
            CounterpartPartyBLEId = TradeMessage["CounterpartPartyBLEId"];
            PortfolioId = TradeMessage["PortfolioId"];
            this.RateId = TradeMessage["RateId"];

            if (TradeMessage.ContainsKey("MIFID"))
            {
                // The regulation object is rebuilt from this same flat map, because its pairs were
                // merged into the map when it was saved.
                mifidRegulationInfo = new MifidRegulationInfo(TradeMessage, true);
            }
            if (TradeMessage.ContainsKey("MifidBenchMarkRate"))
            {
                this.MifidBenchMarkRate = Converter.ConvertToDecimal(TradeMessage["MifidBenchMarkRate"]);
            }

            this.ISIN = TradeMessage["ISIN"];
            this.FarISIN = TradeMessage["FarISIN"];
            // Restores the original receive time rather than stamping the time of restoring.
            timeStamp = Converter.ConvertToInt64(TradeMessage["TimeStamp"]);
        }
    }
}
