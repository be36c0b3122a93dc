/*
 * Declares a void delegate that passes a display benchmark price to its handlers.
 */
using BrameVan.Common.Data;

namespace PrineLia.UI
{
    public delegate void UpdateBenchMarkUIEventHandler( DisplayFXBenchmarkPrice DisplayFXBenchmarkPriceObj );
}
