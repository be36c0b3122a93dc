/*
 * Declares a void delegate that passes a market data book to its handlers.
 */
using BrameVan.Common.Data;

namespace PrineLia.UI
{
    public delegate void UpdateUIEventHandler( MarketDataBook marketDataBook );
}
