using System;
using System.ComponentModel;

using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;

namespace PrineLia
{
    /// <summary>
    /// One row of the messages (audit) blotter, built by AuditMessageBuilder from an order, a
    /// trade or an RFS request (its Source). The text and display time are rebuilt when the number
    /// or date format changes, so they notify the grid.
    /// </summary>
    public class AuditMessage : INotifyPropertyChanged
    {
        private string logMessage;
        private string displayTimeStamp;

        public event PropertyChangedEventHandler PropertyChanged;

        public string OrderId { get; set; }
        public string TradeId { get; set; }
        public DateTime TimeStamp { get; set; }
        public string CustomerAccount { get; set; }
        public string Trader { get; set; }
        public TradingEvents TradingEvent { get; set; }
        public string DisplayTradingEvent { get; set; }
        public string Maker { get; set; }
        public int Version { get; set; }

        /// <summary>The order, trade or RFS request the message was built from.</summary>
        public object Source { get; set; }

        /// <summary>The formatter the display texts were made with.</summary>
        public FormatterBase Formatter { get; set; }

        public string LogMessage
        {
            get { return logMessage; }
            set { logMessage = value; OnPropertyChanged("LogMessage"); OnPropertyChanged("Message"); }
        }

        public string DisplayTimeStamp
        {
            get { return displayTimeStamp; }
            set { displayTimeStamp = value; OnPropertyChanged("DisplayTimeStamp"); }
        }

        // Names the messages blotter columns bind to.
        public string Event { get { return DisplayTradingEvent; } }
        public string Account { get { return CustomerAccount; } }
        public string MakerTaker { get { return Maker; } }
        public string Message { get { return LogMessage; } }

        /// <summary>Takes the current formatter; the texts are then rebuilt from Source.</summary>
        public void ApplyFormatting()
        {
            Formatter = FormatterBase.Instance;
        }

        private void OnPropertyChanged(string PropertyName)
        {
            PropertyChangedEventHandler Handler = PropertyChanged;
            if (Handler != null)
            {
                Handler(this, new PropertyChangedEventArgs(PropertyName));
            }
        }
    }
}
