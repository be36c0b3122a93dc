namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Reply to rwadmin/updateCPRiskMode: the common {"status","errorCode"} envelope.
    /// </summary>
    public class RiskWarehouseRiskModeUpdateResponse : BaseResponse
    {
        public RiskWarehouseRiskModeUpdateResponse(string JSONMessageText)
            : base(JSONMessageText)
        {
        }

        public bool IsSucessful
        {
            get { return this.IsSuccessful; }
        }
    }
}
