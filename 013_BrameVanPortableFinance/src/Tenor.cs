namespace BrameVan.Portable.Finance
{
    /// <summary>
    /// A Special type of Predefined Date which has a name.
    /// The Tenor object gives access to this name.
    /// </summary>
    public class Tenor
    {
        #region Constants
        /// <summary>
        /// SPOT and its short form SP name the same tenor, as do the plain and slash-separated
        /// codes below.
        /// </summary>
        public const string SPOT = "SPOT";
        public const string ABBREVIATED_SPOT = "SP";
        public const string TOD = "TOD";
        public const string TOM = "TOM";
        public const string ONEDAY = "1D";
        public const string TomorrowNext = "TN";
        public const string Overnight = "ON";
        public const string SpotNext = "SN";
        public const string TomorrowNext_Ex = "T/N";
        public const string Overnight_Ex = "O/N";
        public const string SpotNext_Ex = "S/N";
        #endregion

        #region Member variables
        /// <summary>
        /// Starts as null until a name is assigned.
        /// </summary>
        string name = null;
        #endregion

        /// <summary>
        /// Default constructor
        /// </summary>
        public Tenor()
        {
        }

        #region Public properties
        /// <summary>
        /// Gets and sets the name of the Tenor object
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }


        #endregion
    }
}
