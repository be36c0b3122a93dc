/*
 * Holds a trade id and the number of acknowledgement failures it has received so far.
 */
namespace BrameVan.Common.OrderManagement
{
    public class TradeAckRequest
    {
        public string TradeId { get; set; }

        public int FailedCount { get; set; }
    }
}
