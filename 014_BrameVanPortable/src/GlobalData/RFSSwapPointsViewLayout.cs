namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// Represents Swap Points View layout
    ///<para></para>
    /// This class has all the layout properties for the Swap Points view.
    /// This will be serialized and stored as an XML document
    /// </summary>
    public class RFSSwapPointsViewLayout
    {
        /// <summary>
        /// Pair shown in one swap-points view; it is created empty so it is never null.
        /// </summary>
        public CcyPairTenor CcyPairTenorObj { get; set; }

        public RFSSwapPointsViewLayout()
        {
            CcyPairTenorObj = new CcyPairTenor();
        }
    }
}
