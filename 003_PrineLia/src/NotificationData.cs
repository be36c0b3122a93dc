/*
 * Pairs a trade alert event with the order, trade or RFS request it concerns, and builds a
 * pipe-separated key from them.
 */
namespace PrineLia {
    public class NotificationData {
        private BrameVan.Portable.GridAPI.TradeAlertEvents alertEvent;
        private BrameVan.Portable.GridAPI.Trade tradeObj;
        private BrameVan.Common.GridAPI.Order orderObj;
        private BrameVan.Portable.GridAPI.RFSRequest rfsRequest;

        /// <summary>
        /// The key is the event text plus a pipe, then ids from the first non-null of order, trade,
        /// RFS request, in that order. For example, a trade with order id 7 and trade id 9 gives
        /// "event|7|9". With all three null, the key is just the event and a trailing pipe.
        /// </summary>
        public string GetKey() {
            string strKey = this.alertEvent.ToString() + "|";
            if (this.orderObj != null) {
                strKey += this.orderObj.OrderId;
            } else if (this.tradeObj != null) {
                strKey = strKey + this.tradeObj.OrderId + "|" + this.tradeObj.TradeId;
            } else if (this.rfsRequest != null) {
                strKey += this.rfsRequest.TransactionId;
            }
            return strKey;
        }

        public BrameVan.Portable.GridAPI.TradeAlertEvents AlertEvent {
            get { return this.alertEvent; }
            set { this.alertEvent = value; }
        }

        public BrameVan.Portable.GridAPI.Trade TradeObj {
            get { return this.tradeObj; }
            set { this.tradeObj = value; }
        }

        public BrameVan.Common.GridAPI.Order OrderObj {
            get { return this.orderObj; }
            set { this.orderObj = value; }
        }

        public BrameVan.Portable.GridAPI.RFSRequest RFSRequestObj {
            get { return this.rfsRequest; }
            set { this.rfsRequest = value; }
        }
    }
}
