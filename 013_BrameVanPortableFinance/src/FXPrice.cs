namespace BrameVan.Portable.Finance
{
    /// <summary>
    /// Class that represents an FXPrice in the database
    /// </summary>
    public class FXPrice
    {
        #region Member variables

        private FXRate bidFXRate;
        private FXRate offerFXRate;
        private FXRate midFXRate;
        private bool spread = false;

        #endregion

        #region Constructor
        /// <summary>
        /// Default constructor that initiallises the member variables
        /// </summary>
        public FXPrice()
        {
            // All three rates are created up front so callers can set rate fields without null
            // checks on a fresh price.
            bidFXRate = new FXRate();
            offerFXRate = new FXRate();
            midFXRate = new FXRate();
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Gets and sets the BidFXRate
        /// </summary>
        public FXRate BidFXRate
        {
            get { return bidFXRate; }
            set { bidFXRate = value; }
        }

        /// <summary>
        /// Gets and sets the OfferFXRate
        /// </summary>
        public FXRate OfferFXRate
        {
            get { return offerFXRate; }
            set { offerFXRate = value; }
        }

        /// <summary>
        /// Gets and sets the MidFXRate - the average of the Bid and Offer FXRate
        /// Mid calculation is done after ExecuteSpotPipFactors()/ExecuteForwardPipsFactors() is called at the client-side
        /// </summary>
        public FXRate MidFXRate
        {
            get { return midFXRate; }
            set { midFXRate = value; }
        }

        /// <summary>
        /// Defaults to false through its field initialiser.
        /// </summary>
        public bool Spread
        {
            set { spread = value; }
            get { return spread; }
        }


        #endregion

    }
}
