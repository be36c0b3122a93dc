namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// Represents the swap RFS trade layout for Sales Dealer view
    ///<para></para>
    /// </summary>
    public class SalesDealerSwapTradeViewLayout : RFSSwapTradeViewLayout
    {
        /// <summary>
        /// Adds the sales-dealer organisation and account to the swap ticket fields.
        /// </summary>
        public string SDOrg { get; set; }

        public string SDAccount { get; set; }
    }
}
