namespace BrameVan.Portable.Finance
{
    /// <summary>
    /// Class that represents an abstraction over a FXPrice in the database
    /// </summary>
    public class FXPriceElement
    {
        #region Member variables

        /// <summary>
        /// Identifier of this price record; defaults to 0 when not assigned.
        /// </summary>
        private long id;//Id of the FX price in the database
        private string name;//Name/concatenation of multiple fields
        private FXPrice fxPrice;//The FXPrice

        #endregion

        #region Constructor
        /// <summary>
        /// Default constructor
        /// </summary>
        public FXPriceElement()
        { 
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Gets and sets the Id of the FX price in the database
        /// </summary>
        public long ID
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Gets and sets the name/identifier of the FXPriceElement
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Gets and sets the FXPrice
        /// </summary>
        public FXPrice FXPriceObj
        {
            // May be null; nothing here creates an FXPrice.
            get { return fxPrice; }
            set { fxPrice = value; }
        }
        #endregion
    }
}
