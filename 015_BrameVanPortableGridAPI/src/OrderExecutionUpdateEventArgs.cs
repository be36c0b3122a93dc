/*
 * Event data pairing an organization name with a trading-enabled flag.
 */
using BrameVan.Portable.GlobalData;

using BrameVan.Portable.Utils;
using Newtonsoft.Json.Linq;


namespace BrameVan.Portable.GridAPI
{
    public class OrderExecutionUpdateEventArgs
    {
        public string Organization { get; set; }

        public bool IsTradingEnabled { get; set; }
    }
}
