/*
 * Carries a batch of trade tick messages to event handlers; the caller's array is stored and
 * returned as is, not copied.
 */
namespace BrameVan.Portable.GridAPI
{
    public class TradeTickUpdateEventArgs
    {
        private TradeTickMessage[] tradeTickMessageCollection;

        public TradeTickUpdateEventArgs(TradeTickMessage[] TradeTickMessages)
        {
            this.tradeTickMessageCollection = TradeTickMessages;
        }
        public TradeTickMessage[] TradeTickMessageCollection
        {
            get { return tradeTickMessageCollection; }
        }

    }
}
