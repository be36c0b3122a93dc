/*
 * Holds the settings of one execution strategy (slice sizes and intervals, peg type and offset,
 * price limits, start and end timing, action at expiry) and renders them as text. The constructors
 * set the strategy type first and then call Initialize, which fills defaults and picks GTD timing
 * for TWAP, LitSwitch and DarkSwitch but GTC for the rest. GetSummary dispatches on the type to
 * build a human-readable description, and GetStartAtAndEndAtMetaData encodes the start and end
 * settings as slash-separated tokens. For XML serialization every property but four is marked
 * ignored, so only the three tick-count properties and EndAtTime are written; TimeSpan values
 * travel as long tick counts.
 */
using System;
using BrameVan.Portable.Finance;
using BrameVan.Portable.Utils;
namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// This represents a Strategy for the TWAP, PEG, LitSwitch and DarkSwitch order types.
    /// </summary>
    public class TradingAlgo
    {
        /// <summary>
        /// Defaults applied by Initialize; a fixed slice size of 10000 and a 3-second slice
        /// interval, which Initialize stores as 30,000,000 ticks.
        /// </summary>
        private const int DEFAULT_FIXED_SLICE_SIZE = 10000;
        /// <summary>
        /// TimeSpan cannot be a C# const, so these defaults are per-instance fields; they are value
        /// types and are copied as they are by Clone.
        /// </summary>
        private TimeSpan DEFAULT_FIXED_SLICE_INTERVAL = new TimeSpan(0, 0, 3);
        private TimeSpan DEFAULT_FIXED_PEG_INTERVAL = new TimeSpan(0, 0, 3);
        private const int DEFAULT_RANDOM_SLICE_SIZE = 20;
        private const int DEFAULT_RANDOM_SLICE_INTERVAL = 20;
        private TimeSpan DEFAULT_EXECUTION_INTERVAL = new TimeSpan(0, 1, 0);
        private TimeSpan DEFAULT_TIME_IN_RISK_EXCHANGE = new TimeSpan(0, 0, 10);
        private const int DEFAULT_PEG_OFFSET = 0;
        private const PegTypes DEFAULT_PEG_TYPE = PegTypes.Mid;
        public const string RISK_NET_ORDER_DISPLAY_NAME = "RiskNet";
        public const string PEG_STRATERGY_DISPLAY_NAME = "Peg";
        public const string TWAP_STRATERGY_DISPLAY_NAME = "TWAP";
        public const string LIT_SWITCH_STRATERGY_DISPLAY_NAME = "LIT Switch";
        public const string DARK_SWITCH_STRATERGY_DISPLAY_NAME = "DARK Switch";
        const string TWAP_TIME_SPAN_FORMAT = @"hh\:mm\:ss\.fff";
        const string DESCRIPTION_TEMPLATE_ORDER_TYPE_TWAP = "TWAP order";
        const string DESCRIPTION_TEMPLATE_ORDER_TYPE_LIT = "Lit Switch order";
        const string DESCRIPTION_TEMPLATE_ORDER_TYPE_DARK = "Dark Switch order";
        const string DESCRIPTION_TEMPLATE_ORDER_TYPE_PEGGED = "Peg order";
        const string DESCRIPTION_TEMPLATE_ORDER_TYPE_PASSIVE = "Pegged order";

        #region Constructors
        /// <summary>
        /// The type is left at its enum default here, so Initialize takes the GTC branch unless
        /// that default happens to be TWAP, LitSwitch or DarkSwitch.
        /// </summary>
        public TradingAlgo() { Initialize(); }

        /// <summary>
        /// The type is assigned before Initialize runs, because Initialize chooses the end-time
        /// defaults from it.
        /// </summary>
        public TradingAlgo(OrderTypes TradingStrategyType)
        {
            tradingAlgoName = TradingStrategyType;
            this.Name = GetDefaultStrategyName(TradingStrategyType);
            Initialize();
        }

        /// <summary>
        /// Same as the previous constructor, but the caller's name replaces the default display
        /// name.
        /// </summary>
        public TradingAlgo(OrderTypes TradingStrategyType, string StgyName)
        {
            tradingAlgoName = TradingStrategyType;
            this.Name = StgyName;
            Initialize();
        }

        /// <summary>
        /// No field is set here and Initialize is not called, so every property keeps its type
        /// default (zero, false, null).
        /// </summary>
        public TradingAlgo(string CompressedText) { }
        #endregion

        #region Private member functions

        /// <summary>
        /// A helper function returning the default display name for a strategy type.
        /// </summary>
        /// <returns>Display name of the strategy</returns>
        string GetDefaultStrategyName(OrderTypes TradingStrategyType)
        {
            // PEG, TWAP, LitSwitch and DarkSwitch map to their display constants; any other type
            // falls back to Converter.ConvertToString of the enum value.
            if (TradingStrategyType == OrderTypes.PEG)
            {
                return PEG_STRATERGY_DISPLAY_NAME;
            }
            else if (TradingStrategyType == OrderTypes.TWAP)
            {
                return TWAP_STRATERGY_DISPLAY_NAME;
            }
            else if (TradingStrategyType == OrderTypes.LitSwitch)
            {
                return LIT_SWITCH_STRATERGY_DISPLAY_NAME;
            }
            else if (TradingStrategyType == OrderTypes.DarkSwitch)
            {
                return DARK_SWITCH_STRATERGY_DISPLAY_NAME;
            }
            else
            {
                return Converter.ConvertToString(TradingStrategyType);
            }
        }

        /// <summary>
        /// Resets all tuning fields to defaults, so any value set before a constructor calls this
        /// is overwritten.
        /// </summary>
        private void Initialize()
        {
            FixedSliceSize = DEFAULT_FIXED_SLICE_SIZE;
            RandomSliceSize = DEFAULT_RANDOM_SLICE_SIZE;
            FixedSliceIntervalInTicks = DEFAULT_FIXED_SLICE_INTERVAL.Ticks;
            RandomSliceInterval = DEFAULT_RANDOM_SLICE_INTERVAL;
            UseRandomizeSize = true;
            UseRandomizeInterval = true;

            PegType = DEFAULT_PEG_TYPE;
            PegOffset = DEFAULT_PEG_OFFSET;

            IsNoWorseThanChecked = false;
            IsRangeChecked = true;
            IsBuy = true;

            StartTimeType = OrderStartTypes.StartNow;            

            // Sliced strategies get a one-minute GTD window and fill the remainder at market when
            // it ends; every other type runs GTC and cancels the remainder.
            if (this.tradingAlgoName == OrderTypes.TWAP || this.tradingAlgoName == OrderTypes.LitSwitch || this.tradingAlgoName == OrderTypes.DarkSwitch)
            {
                EndTimeSpan = this.DEFAULT_EXECUTION_INTERVAL;
                EndTimeType = OrderExpiryTypes.GTD;
                OrderExpiryAction = ActionsAtOrderExpiry.FillBalanceAtMarket;
            }
            else
            {
                EndTimeType = OrderExpiryTypes.GTC;
                OrderExpiryAction = ActionsAtOrderExpiry.CancelBalance;
            }
        }

        /// <summary>
        /// Clones a TradingAlgo object
        /// </summary>
        /// <returns>TradingAlgo</returns>
        public TradingAlgo Clone()
        {
            // MemberwiseClone is a shallow copy, but every instance field here is a value type or
            // an immutable string, so the copy shares no mutable state with the original.
            TradingAlgo clonedObject = this.MemberwiseClone() as TradingAlgo;
            return clonedObject;
        }

        /// <summary>
        /// A helper function building the start and end time settings of the strategy as metadata text.
        /// </summary>
        public string GetStartAtAndEndAtMetaData()
        {
            // Each part is a "CODE/type/time/days" token followed by a comma. Example: StartIn of
            // five minutes with GTD of one minute gives "OST/1/00:05:00/,OET/3/00:01:00/,";
            // StartNow with GTC gives "OST/0//,OET/0//,".
            string MetaData = string.Empty;
            string StartMetaData = string.Empty;
            if (this.StartTimeType == OrderStartTypes.StartNow)
            {
                StartMetaData = string.Empty;
                // The initial empty assignment above is overwritten at once; the StartNow token
                // carries type 0 and empty time and day slots.
                StartMetaData = "OST/$TYPE$/$TIME$/$DAYS$".Replace("$TYPE$", "0");
                StartMetaData = StartMetaData.Replace("$TIME$", string.Empty);
                StartMetaData = StartMetaData.Replace("$DAYS$", string.Empty);
            }
            else if (this.StartTimeType == OrderStartTypes.StartIn)
            {
                StartMetaData = "OST/$TYPE$/$TIME$/$DAYS$".Replace("$TYPE$", "1");
                StartMetaData = StartMetaData.Replace("$TIME$", this.StartTimeSpan.ToString());
                StartMetaData = StartMetaData.Replace("$DAYS$", string.Empty);
            }
            else if (this.StartTimeType == OrderStartTypes.StartAt)
            {
                StartMetaData = "OST/$TYPE$/$TIME$/$DAYS$".Replace("$TYPE$", "2");
                StartMetaData = StartMetaData.Replace("$TIME$", this.StartAtTime.ToString("HH:mm:ss"));
                StartMetaData = StartMetaData.Replace("$DAYS$", this.StartAtTime.ToString("MM-dd-yyyy"));
            }

            // A start type outside the three handled ones leaves the part empty, and then no token
            // or comma is added for it.
            if (StartMetaData != string.Empty)
            {
                StartMetaData = StartMetaData + ",";
                MetaData = MetaData + StartMetaData;
            }


            // Only GTC, GTD and ENDAt produce an end token; DO and any other expiry type add
            // nothing, so the result can hold just the start token or be empty.
            string EndMetaData = string.Empty;
            if (this.EndTimeType == OrderExpiryTypes.GTC)
            {
                EndMetaData = "OET/$TYPE$/$TIME$/$DAYS$".Replace("$TYPE$", "0");
                EndMetaData = EndMetaData.Replace("$TIME$", string.Empty);
                EndMetaData = EndMetaData.Replace("$DAYS$", string.Empty);
            }
            else if (this.EndTimeType == OrderExpiryTypes.GTD)
            {
                EndMetaData = "OET/$TYPE$/$TIME$/$DAYS$".Replace("$TYPE$", "3");
                EndMetaData = EndMetaData.Replace("$TIME$", this.EndTimeSpan.ToString());
                EndMetaData = EndMetaData.Replace("$DAYS$", string.Empty);
            }
            else if (this.EndTimeType == OrderExpiryTypes.ENDAt)
            {
                EndMetaData = "OET/$TYPE$/$TIME$/$DAYS$".Replace("$TYPE$", "1001");
                EndMetaData = EndMetaData.Replace("$TIME$", this.EndAtTime.ToString("HH:mm:ss"));
                EndMetaData = EndMetaData.Replace("$DAYS$", this.EndAtTime.ToString("MM-dd-yyyy"));
            }

            if (EndMetaData != string.Empty)
            {
                EndMetaData = EndMetaData + ",";
                MetaData = MetaData + EndMetaData;
            }
            return MetaData;
        }

        private string GetTWAPSummary(bool Formatted, string DisplayOrderType = null)
        {
            // Formatted output puts each clause on its own line; the unformatted form keeps them
            // on one line with bare commas.
            string COMMA = Formatted ? ",\r\n" : ",";

            string Summary = DESCRIPTION_TEMPLATE_ORDER_TYPE_TWAP;
            if (this.tradingAlgoName == OrderTypes.LitSwitch)
            {
                Summary = DESCRIPTION_TEMPLATE_ORDER_TYPE_LIT;
            }
            if (this.tradingAlgoName == OrderTypes.DarkSwitch)
            {
                Summary = DESCRIPTION_TEMPLATE_ORDER_TYPE_DARK;
            }

            // A caller-supplied label overrides the type-based opening, for example "Custom" gives
            // "Custom order".
            if (!string.IsNullOrEmpty(DisplayOrderType))
            {
                Summary = DisplayOrderType + " order";
            }

            // The size clause reads FixedSliceSize or the Minimum/Maximum pair, not
            // RandomSliceSize; a zero fixed size, or a zero in either bound, drops the clause
            // entirely.
            if (!UseRandomizeSize)
            {
                if (FixedSliceSize != 0)
                {
                    Summary += " with a fixed slice size of ";
                    Summary += FormatterBase.Instance.ReplaceDecimalIndicator(new Amount(FixedSliceSize).AbbreviatedAmount);
                }
            }
            else
            {
                if (MaximumSliceSize != 0 && MinimumSliceSize != 0)
                {
                    Summary += " with random slice size between ";
                    Summary += FormatterBase.Instance.ReplaceDecimalIndicator(new Amount(MinimumSliceSize).AbbreviatedAmount);
                    Summary += " and ";
                    Summary += FormatterBase.Instance.ReplaceDecimalIndicator(new Amount(MaximumSliceSize).AbbreviatedAmount);
                }
            }

            string numberString = string.Empty;
            // The range is shown only when checked and non-zero; LitSwitch still mentions pegging
            // to Mid without a range, while TWAP and DarkSwitch then say nothing about range.
            if (this.IsRangeChecked && this.ExecutionRange != 0)
            {
                numberString = FormatterBase.Instance.ReplaceDecimalIndicator(Converter.ConvertToString(this.ExecutionRange));
                if (this.tradingAlgoName == OrderTypes.TWAP)
                {
                    Summary += " and market range of " + numberString + " pip(s)";
                }
                else if (this.tradingAlgoName == OrderTypes.LitSwitch)
                {
                    Summary += ", pegged to Mid before executing with market range of " + numberString + " pip(s)";
                }
                else if (this.tradingAlgoName == OrderTypes.DarkSwitch)
                {
                    Summary += " and market range of " + numberString + " pip(s)";
                }
            }
            else if (this.tradingAlgoName == OrderTypes.LitSwitch)
            {
                Summary += ", pegged to Mid before executing with market";
            }

            // This separator is appended even when no size or range clause was added.
            Summary += COMMA;

            // Unlike the peg summary, the limit price here is formatted through the currency-pair
            // price formatter.
            if (IsNoWorseThanChecked && NoWorseThanPrice != 0)
            {
                Summary += "at a price no worse than " + FormatterBase.Instance.GetFormattedPrice(NoWorseThanPrice, this.CcyPair, true);
                Summary += COMMA;
            }
            // Intervals are printed as hours, minutes, seconds and milliseconds: the default
            // 3-second fixed interval reads "00:00:03.000".
            if (!UseRandomizeInterval)
            {
                Summary += "attempted every " + FixedSliceInterval.ToString(TWAP_TIME_SPAN_FORMAT);
            }
            else
            {
                if (MinimumSliceInterval != 0 && MaximumSliceInterval != 0)
                {
                    // Minimum and maximum intervals are stored as raw tick counts and are turned
                    // into TimeSpans only for display.
                    Summary += "attempted randomly between " + new TimeSpan(MinimumSliceInterval).ToString(TWAP_TIME_SPAN_FORMAT);
                    Summary += " and " + new TimeSpan(MaximumSliceInterval).ToString(TWAP_TIME_SPAN_FORMAT);
                }
            }
            Summary += COMMA;

            Summary += GetStartTimeSummary();
            // The TWAP text always shows EndTimeSpan as the TIF, whatever EndTimeType holds,
            // rather than going through GetEndTimeSummary.
            Summary += " with TIF " + EndTimeSpan.ToString();

            Summary += Formatted ? ".\r\n" : ".";

            Summary += GetActionAtExpirySummary();
            return Summary;
        }

        /// <summary>
        /// Returns an empty string for any start type other than StartNow, StartIn and StartAt;
        /// StartAt uses the formatter's date format followed by 24-hour time.
        /// </summary>
        private string GetStartTimeSummary()
        {
            string StartSummary = string.Empty;
            if (this.StartTimeType == OrderStartTypes.StartNow)
            {
                StartSummary = " starting now ";
            }
            if (this.StartTimeType == OrderStartTypes.StartIn)
            {
                StartSummary = " starting in " + this.StartTimeSpan.ToString();
            }
            if (this.StartTimeType == OrderStartTypes.StartAt)
            {
                StartSummary = " starting at " + this.StartAtTime.ToString(FormatterBase.Instance.GetDateFormat() + " HH:mm:ss");
            }
            return StartSummary;
        }

        private string GetEndTimeSummary()
        {
            // GTC prints the enum name, DO prints "DAY", GTD the span and ENDAt the date and time;
            // any other type leaves just the " with TIF " prefix.
            string summary = " with TIF ";
            if (this.EndTimeType == OrderExpiryTypes.GTC)
            {
                summary += this.EndTimeType;
            }
            if (this.EndTimeType == OrderExpiryTypes.DO)
            {
                summary += "DAY";
            }
            if (this.EndTimeType == OrderExpiryTypes.GTD)
            {
                summary += this.EndTimeSpan.ToString();
            }
            if (this.EndTimeType == OrderExpiryTypes.ENDAt)
            {
                summary += "ending at " + this.EndAtTime.ToString(FormatterBase.Instance.GetDateFormat() + " HH:mm:ss");
            }
            return summary;
        }

        private string GetPegSummary(bool Formatted, bool RemoveComma)
        {
            // RemoveComma matters only in formatted mode, where separators become bare line
            // breaks.
            string COMMA = Formatted ? ",\r\n" : ",";

            //If comma is to be removed when the order is formatted and the string is to be reposed in the description
            if (Formatted)
            {
                if (RemoveComma)
                {
                    COMMA = "\r\n";
                }
            }

            string Summary = DESCRIPTION_TEMPLATE_ORDER_TYPE_PEGGED;
            Summary += " with Peg to " + PegType.ToString() + " and Offset " + this.PegOffset.ToString() + " pip(s)";
            Summary += COMMA;

            if (IsNoWorseThanChecked && NoWorseThanPrice != 0)
            {
                // The limit price is written with plain decimal ToString, without currency-pair
                // formatting.
                Summary += "at a price no worse than " + NoWorseThanPrice.ToString();
                Summary += COMMA;
            }

            Summary += GetStartTimeSummary();
            Summary += GetEndTimeSummary();

            Summary += Formatted ? ".\r\n" : ".";

            // GTC peg orders omit the expiry-action sentence; every other end type includes it.
            if (this.EndTimeType != OrderExpiryTypes.GTC)
            {
                Summary += GetActionAtExpirySummary();
            }

            return Summary;
        }

        private string GetPassiveAgresiveSummary(bool Formatted)
        {
            string Summary = DESCRIPTION_TEMPLATE_ORDER_TYPE_PASSIVE;
            return Summary;
        }

        private string GetActionAtExpirySummary()
        {
            // Only CancelBalance reads "cancelled"; every other action value is described as
            // filled at market.
            return ("Balance will be " + (this.OrderExpiryAction == ActionsAtOrderExpiry.CancelBalance ? "cancelled" : "filled at market") + " at expiry.");
        }

        #endregion

        #region Public member functions
        public string GetSummary(bool Formatted, bool RemoveComma, string DisplayOrderType = null)
        {
            string Summary = string.Empty;
            // Types other than TWAP, LitSwitch, DarkSwitch and PEG produce an empty summary.
            switch (this.tradingAlgoName)
            {
                case OrderTypes.TWAP:
                case OrderTypes.LitSwitch:
                case OrderTypes.DarkSwitch:
                    Summary = GetTWAPSummary(Formatted, DisplayOrderType);
                    break;

                case OrderTypes.PEG:
                    Summary = GetPegSummary(Formatted, RemoveComma);
                    break;
            }

            return Summary;
        }
        #endregion

        #region Public fields
        /// <summary>
        /// Type of the Strategy 
        /// </summary>
        OrderTypes tradingAlgoName;
        /// <summary>
        /// The type is excluded from XML, so a deserialized instance keeps whatever type its
        /// constructor set.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public OrderTypes TradingAlgoName {
            get { return tradingAlgoName; }
            set { tradingAlgoName = value; }
        }

        /// <summary>
        /// Strategy Name of the Execution Strategy
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public decimal FixedSliceSize { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public decimal RandomSliceSize { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public decimal MaximumSliceSize { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public decimal MinimumSliceSize { get; set; }

        TimeSpan fixedSliceInterval;
        /// <summary>
        /// Interval between checking execution strategy
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public TimeSpan FixedSliceInterval {
            get { return fixedSliceInterval; }
            set { fixedSliceInterval = value; }
        }

        /// <summary>
        /// Interval between checking execution strategy
        /// </summary>
        public long FixedSliceIntervalInTicks {
            // Serializable view of FixedSliceInterval: both properties read and write the same
            // backing field, so setting either changes the other.
            get
            {
                return this.fixedSliceInterval.Ticks;
            }
            set
            {
                this.fixedSliceInterval = new TimeSpan(value);
            }
        }
        
        [System.Xml.Serialization.XmlIgnore]
        public decimal RandomSliceInterval { get; set; }
        
        [System.Xml.Serialization.XmlIgnore]
        public long MaximumSliceInterval { get; set; }
        
        [System.Xml.Serialization.XmlIgnore]
        public long MinimumSliceInterval { get; set; }
        
        [System.Xml.Serialization.XmlIgnore]
        public PegTypes PegType { get; set; }
        
        [System.Xml.Serialization.XmlIgnore]
        public decimal PegOffset { get; set; }
        
        [System.Xml.Serialization.XmlIgnore]
        public ActionsAtOrderExpiry OrderExpiryAction { get; set; }
        
        [System.Xml.Serialization.XmlIgnore]
        public decimal OrderAmount { get; set; }
        
        [System.Xml.Serialization.XmlIgnore]
        public bool IsBuy { get; set; }
        
        [System.Xml.Serialization.XmlIgnore]
        public OrderStartTypes StartTimeType { get; set; }
        
        [System.Xml.Serialization.XmlIgnore]
        public TimeSpan StartTimeSpan { get; set; }
        /// <summary>
        /// Tick-count mirror of StartTimeSpan for serialization; for example 3,000,000,000 ticks is
        /// five minutes.
        /// </summary>
        public long StartTimeSpanInTicks
        {
            get
            {
                return this.StartTimeSpan.Ticks;
            }
            set
            {
                this.StartTimeSpan = new TimeSpan(value);
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public DateTime StartAtTime { get; set; }
        
        [System.Xml.Serialization.XmlIgnore]
        public OrderExpiryTypes EndTimeType { get; set; }
        
        [System.Xml.Serialization.XmlIgnore]
        public TimeSpan EndTimeSpan { get; set; }
        /// <summary>
        /// Tick-count mirror of EndTimeSpan; the one-minute GTD default is 600,000,000 ticks.
        /// </summary>
        public long EndTimeSpanInTicks
        {
            get
            {
                return this.EndTimeSpan.Ticks;
            }
            set
            {
                this.EndTimeSpan = new TimeSpan(value);
            }
        }
        
        /// <summary>
        /// Not marked XmlIgnore, so unlike StartAtTime this date is written when the object is
        /// serialized.
        /// </summary>
        public DateTime EndAtTime { get; set; }
        
        [System.Xml.Serialization.XmlIgnore]
        public string FormattedSummary {
            // Recomputed on every read as the formatted summary with commas kept and no display
            // label override.
            get { return GetSummary(true, false); }
        }
        
        [System.Xml.Serialization.XmlIgnore]
        public bool IsUserDefined { get; set; }
        
        [System.Xml.Serialization.XmlIgnore]
        public decimal ShowAmount { get; set; }
        
        [System.Xml.Serialization.XmlIgnore]
        public bool IsNoWorseThanChecked { get; set; }
        
        [System.Xml.Serialization.XmlIgnore]
        public bool IsRangeChecked { get; set; }
        
        [System.Xml.Serialization.XmlIgnore]
        public decimal ExecutionRange { get; set; }
        
        [System.Xml.Serialization.XmlIgnore]
        public decimal NoWorseThanPrice { get; set; }
        
        [System.Xml.Serialization.XmlIgnore]
        public bool UseRandomizeSize { get; set; }
        
        [System.Xml.Serialization.XmlIgnore]
        public bool UseRandomizeInterval { get; set; }
        
        [System.Xml.Serialization.XmlIgnore]
        public string CcyPair { get; set; } 
        #endregion
    }
}
