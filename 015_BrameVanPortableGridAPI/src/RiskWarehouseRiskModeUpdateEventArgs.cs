using System;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Outcome of a risk mode update of one policy currency pair.
    /// </summary>
    public class RiskWarehouseRiskModeUpdateEventArgs : EventArgs
    {
        public RiskWarehouseRiskModeUpdateEventArgs(bool RequestSuccessful, RiskWarehouseRiskModeUpdateResponse Response)
        {
            this.RequestSuccessful = RequestSuccessful;
            this.Response = Response;
        }

        public bool RequestSuccessful { get; private set; }
        public RiskWarehouseRiskModeUpdateResponse Response { get; private set; }
    }
}
