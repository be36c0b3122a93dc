using System;
using BrameVan.Portable.GlobalData;

namespace BrameVan.Portable.Finance
{
    /// <summary>
    /// This class represents a Fx Price for a leg
    /// </summary>
    public class FXLegPrice
    {
        #region Member variables

        string referenceId;//unique Id that is used to identify the order 
        string trade;//Contains information about the Order for Margin Trading
        string tradeLeg;//Contains information about the Order for Margin Trading
        string name;
        int bidOffer;//BUY or SELL
        string dealtCurrency;//Order Dealt Currency
        string settledCurrency;//Order Amount to be settled in this Currency on Value Date
        double dealtAmount;//Order Nominal Amount in Dealt Currency
        double deltaLimit;//Order Delta Limit in Dealt Currency
        double baseCcyDealtAmount, termCcyDealtAmount;//Order Amount in Base and Term Currency
        double baseCcyDeltaLimit, termCcyDeltaLimit;//Order Delta Limit in Base and Term Currency
        FXPriceElement fxPriceElement;
        string orderTypeDisplayText;
        OrderHandlingTypes orderHandlingType;
        string orderDealtCurrency; // To Keep order in One Dealt Currency
        string tenor; //Tenor of the order
        string valueDate;//Used by ExecuteOrderTypeHandling to fetch tradingPrice on the basis of valuedate.
        string fixingDate;
        #endregion

        #region Constructor
        /// <summary>
        /// Default Constructor initiallizing the member variables
        /// </summary>
        public FXLegPrice()
        {
            // Starts as empty rather than null so display code can use the text without a null
            // check.
            orderTypeDisplayText = string.Empty;
            orderHandlingType = OrderHandlingTypes.None;
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// Gets the order's amount
        /// </summary>
        /// <param name="DealtCcy">Dealt Currency</param>
        /// <returns>Amount in Dealt Currency</returns>
        public double GetDealtAmount(string DealtCcy)
        {
            // Compares the argument against DealtCurrency, so when it matches, the base-currency
            // amount is returned and any other value, including null, gets the term-currency
            // amount.
            if (DealtCcy == DealtCurrency)
                return this.BaseCcyDealtAmount;
            else
                return this.TermCcyDealtAmount;
        }

        /// <summary>
        /// Gets the order's delta limit
        /// </summary>
        /// <param name="DealtCcy">Dealt Currency</param>
        /// <returns>Delta Limit in Dealt Currency</returns>
        public double GetDeltaLimit(string DealtCcy)
        {
            // Same rule as GetDealtAmount: a match on DealtCurrency yields the base-currency limit
            // and anything else yields the term-currency limit.
            if (DealtCcy == DealtCurrency)
                return this.BaseCcyDeltaLimit;
            else
                return this.TermCcyDeltaLimit;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets and Sets the unique ID that identifies the order
        /// </summary>
        public string ReferenceId
        {
            get { return referenceId; }
            set { referenceId = value; }
        }

        /// <summary>
        /// Gets and Sets the Id of the container trade
        /// </summary>
        public string Trade
        {
            get { return trade; }
            set { trade = value; }
        }

        /// <summary>
        /// Gets and Sets the identification of Trade Leg for a Trade
        /// </summary>
        public string TradeLeg
        {
            get { return tradeLeg; }
            set { tradeLeg = value; }
        }

        /// <summary>
        /// Gets and Sets the Order Name
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Gets and Sets the BidOffer Direction
        /// </summary>
        public int BidOffer
        {
            get { return bidOffer; }
            set { bidOffer = value; }
        }

        /// <summary>
        /// Gets and Sets the Dealt Currency of the Order
        /// </summary>
        public string DealtCurrency
        {
            get { return dealtCurrency; }
            set { dealtCurrency = value; }
        }

        /// <summary>
        /// Gets and Sets the Order's Amount in Dealt Currency
        /// </summary>
        double DealtAmount
        {
            get { return dealtAmount; }
            set { dealtAmount = value; }
        }

        /// <summary>
        /// Gets and Sets the Order's Limit Amount in Dealt Currency
        /// </summary>
        double DeltaLimit
        {
            // A delta limit of zero means no limit was set, so the getter falls back to the full
            // dealt amount.
            get 
            {
                if (deltaLimit == 0)
                    return DealtAmount;
                else
                    return deltaLimit; 
            }
            set { deltaLimit = value; }
        }

        /// <summary>
        /// Gets and Sets the Order's Amount in Base Currency
        /// </summary>
        public double BaseCcyDealtAmount
        {
            get { return baseCcyDealtAmount; }
            set
            {
                // Negative amounts are ignored and the previous value is kept, so setting -5 after
                // 100 still leaves 100.
                if(value >= 0) baseCcyDealtAmount = value;
            }
        }

        /// <summary>
        /// Gets and Sets the Order's Amount in Term Currency
        /// </summary>
        public double TermCcyDealtAmount
        {
            get { return termCcyDealtAmount; }
            set 
            { 
                // As with the base amount, a negative value is dropped silently and the stored
                // amount does not change.
                if(value >= 0) termCcyDealtAmount = value; 
            }
        }

        /// <summary>
        /// Gets and Sets the Order's Limit Amount in Base Currency
        /// </summary>
        public double BaseCcyDeltaLimit
        {
            get { return baseCcyDeltaLimit; }
            set 
            { 
                // Unlike the dealt amounts, a negative limit is clamped to zero rather than
                // ignored.
                if(value >= 0) 
                    baseCcyDeltaLimit = value; 
                else
                    baseCcyDeltaLimit = 0;
            }
        }

        /// <summary>
        /// Gets and Sets the Order's Limit Amount in Term Currency
        /// </summary>
        public double TermCcyDeltaLimit
        {
            get { return termCcyDeltaLimit; }
            set 
            { 
                // Negative limits become zero, matching the base-currency limit setter.
                if(value >= 0) 
                    termCcyDeltaLimit = value;
                else
                    termCcyDeltaLimit = 0;
            }
        }

        /// <summary>
        /// Gets and Sets the Currency in which the Order's Amount will be settled on Value Date
        /// </summary>
        public string SettledCurrency
        {
            get { return settledCurrency; }
            set { settledCurrency = value; }
        }

        /// <summary>
        /// Gets and Sets the FXPriceElement object
        /// </summary>
        public FXPriceElement FXPriceElementObj
        {
            get { return fxPriceElement; }
            set { fxPriceElement = value; }
        }

        /// <summary>
        /// Gets and Sets the OrderType display text
        /// </summary>
        public string OrderTypeDisplayText
        {
            get { return orderTypeDisplayText; }
            set { orderTypeDisplayText = value; }
        }

        /// <summary>
        /// Gets and Sets the Order Handling Type
        /// </summary>
        public OrderHandlingTypes OrderHandlingType
        {
            get { return orderHandlingType; }
            set { orderHandlingType = value; }
        }

        /// <summary>
        /// Gets or Sets the dealt currency of this order accepted using the orderNo and OrderSide
        /// </summary>
        public string OrderDealtCurrency
        {
            get 
            {
                // Falls back to DealtCurrency when nothing is set, so null and empty both mean the
                // leg's own dealt currency.
                if (orderDealtCurrency == null || orderDealtCurrency == "")
                    return DealtCurrency;
                else
                    return orderDealtCurrency;
            }
            set { orderDealtCurrency = value; }
        }

        #region Algo Trading Relevant Properties

        /// <summary>
        /// Gets or sets the Tenor of Order preset by user.
        /// </summary>
        public string Tenor
        {
            get { return tenor; }
            set { tenor = value; }
        }

        /// <summary>
        /// Gets or sets the Order valuedate to display Trading Price
        /// </summary>
        public string ValueDate
        {
            get { return valueDate; }
            set { valueDate = value; }
        }

        /// <summary>
        /// Gets or sets the Order fixingdate
        /// </summary>
        public string FixingDate
        {
            get { return fixingDate; }
            set { fixingDate = value; }
        } 
        #endregion

        #endregion
    }
}
