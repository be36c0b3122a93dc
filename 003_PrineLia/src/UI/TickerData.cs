/*
 * Holds one ticker row for a UI: raw buy and sell prices and a timestamp kept beside preformatted
 * display strings, raising PropertyChanged when those strings change through their setters. One
 * constructor takes a two-sided quote, the other a single trade on one side. Prices are formatted
 * through the shared FormatterBase instance using this row's currency pair. FormatDisplayData can
 * be called later to rebuild all display strings from the stored raw values.
 */
namespace PrineLia.UI
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using BrameVan.Portable.GlobalData;
    using BrameVan.Portable.Utils;

    public class TickerData : INotifyPropertyChanged
    {
        /// <summary>
        /// Left at DateTime.MinValue until Timestamp is set; FormatDisplayData treats that value as
        /// unset.
        /// </summary>
        private DateTime timestamp;
        private string displayBuyPrice;
        private string displaySellPrice;
        private string displayTimestamp;
        private string ccyPair;
        private decimal buyPrice;
        private decimal sellPrice;
        private TradeTickTypes tradeTick;

        /// <summary>
        /// Writes fields directly, so no change events fire. A side priced at zero or below shows
        /// "--"; for example Buy 0 and Sell 1.25 give "--" and a formatted sell price.
        /// </summary>
        public TickerData(decimal Buy, decimal Sell, string CcyPair)
        {
            this.buyPrice = Buy;
            this.sellPrice = Sell;
            this.ccyPair = CcyPair;
            this.displayBuyPrice = this.displaySellPrice = "--";
            if (Buy > 0)
            {
                this.displayBuyPrice = this.FormatDisplayData(Buy);
            }
            if (Sell > 0)
            {
                this.displaySellPrice = this.FormatDisplayData(Sell);
            }
        }

        /// <summary>
        /// Only the traded side gets a price; the other keeps price zero and an empty display
        /// string. TradeTick values other than Bid and Offer leave both sides empty.
        /// </summary>
        public TickerData(decimal PriceTraded, TradeTickTypes SideTraded, string CcyPair)
        {
            this.ccyPair = CcyPair;
            this.TradeTick = SideTraded;
            this.displayBuyPrice = this.displaySellPrice = string.Empty;
            switch (SideTraded)
            {
                case TradeTickTypes.Bid:
                    this.buyPrice = PriceTraded;
                    this.DisplayBuyPrice = this.FormatDisplayData(PriceTraded);
                    return;

                case TradeTickTypes.Offer:
                    this.sellPrice = PriceTraded;
                    this.DisplaySellPrice = this.FormatDisplayData(PriceTraded);
                    return;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public TradeTickTypes TradeTick
        {
            get
            {
                return this.tradeTick;
            }
            set
            {
                this.tradeTick = value;
                this.OnPropertyChanged("TradeTick");
            }
        }

        public DateTime Timestamp
        {
            get
            {
                return this.timestamp;
            }
            set
            {
                this.timestamp = value;
                // Writes the backing field rather than DisplayTimestamp, so no change event fires
                // until FormatDisplayData runs.
                this.displayTimestamp = this.FormatDisplayData(this.timestamp);
            }
        }

        public string DisplayBuyPrice
        {
            get
            {
                // An empty string is shown as "--" only while TradeTick is Bid; after an Offer
                // trade the empty buy side stays empty.
                if (string.IsNullOrEmpty(this.displayBuyPrice) && (this.TradeTick == TradeTickTypes.Bid))
                {
                    return "--";
                }
                return this.displayBuyPrice;
            }
            set
            {
                // Raises the event only on an actual change, so repeated reformatting to the same
                // text notifies nobody.
                if (value != this.displayBuyPrice)
                {
                    this.displayBuyPrice = value;
                    this.OnPropertyChanged("DisplayBuyPrice");
                }
            }
        }

        public string DisplaySellPrice
        {
            get
            {
                // Also tests Bid, so "--" appears for an empty sell side after a Bid trade.
                if (string.IsNullOrEmpty(this.displaySellPrice) && (this.TradeTick == TradeTickTypes.Bid))
                {
                    return "--";
                }
                return this.displaySellPrice;
            }
            set
            {
                if (value != this.displaySellPrice)
                {
                    this.displaySellPrice = value;
                    this.OnPropertyChanged("DisplaySellPrice");
                }
            }
        }

        public string DisplayTimestamp
        {
            get
            {
                return this.displayTimestamp;
            }
            set
            {
                if (value != this.displayTimestamp)
                {
                    this.displayTimestamp = value;
                    this.OnPropertyChanged("DisplayTimestamp");
                }
            }
        }

        /// <summary>
        /// Rebuilds strings through the setters so bound views see changes. Any exception from
        /// formatting is swallowed and the previous string kept. Zero prices are skipped, but a
        /// negative price is formatted here although the quote constructor showed "--" for it.
        /// </summary>
        public void FormatDisplayData()
        {
            if (this.buyPrice != 0M)
            {
                try
                {
                    this.DisplayBuyPrice = this.FormatDisplayData(this.buyPrice);
                }
                catch
                {
                }
            }
            if (this.sellPrice != 0M)
            {
                try
                {
                    this.DisplaySellPrice = this.FormatDisplayData(this.sellPrice);
                }
                catch
                {
                }
            }
            if (this.Timestamp != DateTime.MinValue)
            {
                try
                {
                    this.DisplayTimestamp = this.FormatDisplayData(this.timestamp);
                }
                catch
                {
                }
            }
        }

        private string FormatDisplayData(decimal NumericData)
        {
            return FormatterBase.Instance.GetFormattedPrice(NumericData, this.ccyPair, true);
        }

        private string FormatDisplayData(DateTime DateTimeObj)
        {
            DateTime dateTimeObj = DateTimeObj;
            // TimeZoneInfo.ConvertTime to Local shifts only values of Kind Utc; Local and
            // Unspecified values come back unchanged.
            if (FormatterBase.Instance.ApplicationTimeZone != ApplicationTimeZones.UTC)
            {
                dateTimeObj = TimeZoneInfo.ConvertTime(dateTimeObj, TimeZoneInfo.Local);
            }
            // Appends 24-hour time to the formatter's date pattern.
            return dateTimeObj.ToString(FormatterBase.Instance.GetDateFormat() + " HH:mm:ss");
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Copies the handler first so an unsubscribe between the null check and the call
            // cannot leave a null delegate.
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
