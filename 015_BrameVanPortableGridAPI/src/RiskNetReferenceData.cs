/*
 * Groups the RiskNet venues into three collections by kind, with a separate enabled flag for each
 * kind.
 */
namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// RiskNet (REX) venues by kind: fixing, non-fixing and CLOB, and which kinds are usable.
    /// </summary>
    public class RiskNetReferenceData
    {
        /// <summary>
        /// Starts with three empty collections, so after this constructor none of the collection
        /// properties is null.
        /// </summary>
        public RiskNetReferenceData()
            : this(new RiskNetDataCollection(), new RiskNetDataCollection(), new RiskNetDataCollection())
        {
        }

        /// <summary>
        /// Stores the given collections as they are, null included. They cannot be replaced later,
        /// because the setters are private.
        /// </summary>
        public RiskNetReferenceData(RiskNetDataCollection FixingRiskNetDataCollection, RiskNetDataCollection NonFixingRiskNetDataCollection, RiskNetDataCollection ClobRiskNetDataCollection)
        {
            this.FixingRiskNetDataCollection = FixingRiskNetDataCollection;
            this.NonFixingRiskNetDataCollection = NonFixingRiskNetDataCollection;
            this.ClobRiskNetDataCollection = ClobRiskNetDataCollection;
        }

        public RiskNetDataCollection FixingRiskNetDataCollection { get; private set; }
        public RiskNetDataCollection NonFixingRiskNetDataCollection { get; private set; }
        public RiskNetDataCollection ClobRiskNetDataCollection { get; private set; }
        /// <summary>
        /// The flags are independent of the collections: a kind can hold venues while its flag
        /// stays false.
        /// </summary>
        public bool FixingEnabled { get; set; }
        public bool RiskNetEnabled { get; set; }
        public bool ClobEnabled { get; set; }
    }
}
