/*
 * Describes a trade submitted against an RFS quote. It holds the quote id, side, pair and dealt
 * currency, accepted price, provider, and optional spreads and flags. It can restate the side in
 * terms of the dealt currency and builds a short automation log line for one trade channel.
 */
namespace BrameVan.Portable.GridAPI
{
    using System;
    using BrameVan.Portable.GlobalData;
    using BrameVan.Portable.Utils;

    public class RFSTradeRequest : IAutomationData
    {
        private string referenceId;

        public RFSTradeRequest()
        {
        }

        public RFSTradeRequest(string ReferenceId)
        {
            this.referenceId = ReferenceId;
        }

        /// <summary>
        /// Flips BUY and SELL when the dealt currency is the suffix of the pair, and otherwise
        /// returns the side unchanged. Example: pair "EURUSD", dealt "USD" and side BUY give SELL,
        /// while dealt "EUR" keeps BUY. An empty pair or dealt currency returns TradeSide as is.
        /// </summary>
        public RFSTradeSides GetBuySellInDealtCurrency()
        {
            RFSTradeSides side = this.TradeSide;
            if (!string.IsNullOrEmpty(this.CcyPair) && !string.IsNullOrEmpty(this.DealtCcy))
            {
                if (this.TradeSide == RFSTradeSides.BUY && CcyPair.EndsWith(DealtCcy))
                {
                    side = RFSTradeSides.SELL;
                }
                else if (this.TradeSide == RFSTradeSides.SELL && CcyPair.EndsWith(DealtCcy))
                {
                    side = RFSTradeSides.BUY;
                }
            }
            return side;
        }

        public string ClientReferenceId
        {
            get { return referenceId; }
            set { referenceId = value; }
        }

        public string RFSQuoteId { get; set; }

        public RFSTradeSides TradeSide { get; set; }

        public string CcyPair { get; set; }

        public string DealtCcy { get; set; }

        public string TradeChannel { get; set; }

        public string SettlementInstructions { get; set; }

        public decimal AcceptedPrice { get; set; }

        public string Provider { get; set; }
        public decimal? SpotSpread { get; set; }
        public decimal? ForwardSpread { get; set; }
        public decimal? FarLegForwardSpread { get; set; }

        public bool? NPFT { get; set; }

        public bool? SFT { get; set; }

        public FXIViews FXIView { get; set; }
        public string GetAutomationLog()
        {
            string logString = string.Empty;
            // The line is built only for this exact channel string, and is empty for any other.
            // Its form is pair|side|price followed by two pipes.
            if (this.TradeChannel == "OCX/DT/BD/FA")
            {
                logString = this.CcyPair + "|" + this.TradeSide.ToString() + "|" + Converter.ConvertToString(this.AcceptedPrice) + "||";
            }
            return logString;
        }

        /// <summary>
        /// Returns the same event name whatever the channel or content.
        /// </summary>
        public string GetAutomationEvent()
        {
            return "FULL_AMOUNT_TRADE_SUBMISSION";
        }
    }
}
