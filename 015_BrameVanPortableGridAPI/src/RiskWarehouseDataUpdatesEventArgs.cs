/*
 * Pairs the success flag of a risk warehouse aggregate query with its parsed reply for event
 * handlers. The parsed reply's members are themselves null when its status was not "OK" or parsing
 * failed.
 */
using System;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Outcome of a risk warehouse snapshot and summary query.
    /// </summary>
    public class RiskWarehouseDataUpdatesEventArgs : EventArgs
    {
        public RiskWarehouseDataUpdatesEventArgs(bool RequestSuccessful, RiskWarehouseAggregateData RiskWarehouseAggregateDataObj)
        {
            this.RequestSuccessful = RequestSuccessful;
            this.RiskWarehouseAggregateDataObj = RiskWarehouseAggregateDataObj;
        }

        public bool RequestSuccessful { get; private set; }
        public RiskWarehouseAggregateData RiskWarehouseAggregateDataObj { get; private set; }
    }
}
