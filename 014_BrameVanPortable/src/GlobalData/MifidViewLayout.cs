namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// Represents the Mifid details layout
    ///<para></para>
    /// This class has all the layout properties for the Mifid details.
    /// This will be serialized and stored as an XML document
    /// </summary>
    public class MifidViewLayout
    {
        public bool IsMifidEnabled { get; set; }
        public string TradingCapacity { get; set; }
        public bool SFT { get; set; }
        public bool MTF { get; set; }
        public string InvDecisionMaker { get; set; }
        public bool NPFT { get; set; }

        public MifidViewLayout()
        {
            // New layouts start with MiFID capture on and MTF ticked; the other flags start false.
            IsMifidEnabled = true;
            MTF = true;
        }
    }
}
