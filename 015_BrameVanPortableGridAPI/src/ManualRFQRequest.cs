/*
 * Holds one manual request for quote and keeps its display strings in step with its raw values.
 * The constructor parses a JSON message into trade type, state, amounts, dates, sides and two rate
 * objects. The IsNew path of Update then hooks the rate change events, starts a one-second expiry
 * timer and fills in the display state. Later calls to Update, UpdateState and ApplyFormatting
 * take lockObj, clear the shared updatedProperties set, let property setters record changed names
 * into it, and return a snapshot that the caller hands to UpdateUI, which raises PropertyChanged.
 * The timer callback counts down expiry and quote validity and raises its own notifications
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.ComponentModel;
using Newtonsoft.Json.Linq;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GlobalData;

namespace BrameVan.Portable.GridAPI
{
    public class ManualRFQRequest : INotifyPropertyChanged
    {
        //Events
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised once, from the timer callback, when the tick count reaches Expiry. By then the
        /// timer has been stopped and both ExpiryTimeRemaining and QuoteValidityRemaining read
        /// zero.
        /// </summary>
        public event EventHandler ExpiryTimeOut;

        //Property Names
        public const string PROPERTY_BUY_RATE = "BuyRate";
        /// <summary>
        /// Each value here is the exact name of a property of this class, because setters add these
        /// strings to updatedProperties and UpdateUI passes them unchanged into
        /// PropertyChangedEventArgs. For example, PROPERTY_IS_MTF holds "DisplayIsMTF", the
        /// property whose setter records it, and PROPERTY_MIFID_TRADING_CAPACITY keeps the spelling
        /// of the MifidTradingCapcity property.
        /// </summary>
        public const string PROPERTY_SELL_RATE = "SellRate";
        public const string PROPERTY_EXPIRY_TIME_REMAINING = "ExpiryTimeRemaining";
        public const string PROPERTY_STATE = "State";
        public const string PROPERTY_DISPLAY_VALUE_DATE = "DisplayValueDate";
        public const string PROPERTY_MIFID_INV_DECISION_MAKER = "MifidInvDecisionMaker";
        public const string PROPERTY_MIFID_EXEC_USER = "MifidExecutingUser";
        public const string PROPERTY_SETTLEMENT_INST = "SettlementInst";
        public const string PROPERTY_MIFID_TRADING_CAPACITY = "MifidTradingCapcity";
        public const string PROPERTY_IS_MTF = "DisplayIsMTF";
        public const string PROPERTY_LOGGED_IN_USER_EDITING = "LoggedInUserEditing";
        public const string PROPERTY_QUOTE_VALIDITY_REMAINING = "QuoteValidityRemaining";

        #region "Private Fields"

        private string id = string.Empty; //Unique ID used to identify the Manual RFQ Request
        private TradeTypes tradeType;
        private string displayRequestSide = string.Empty;
        /// <summary>
        /// The JSON parser writes this field directly, so the parsed state neither refreshes
        /// DisplayState nor lands in updatedProperties. Every later change goes through the State
        /// setter, which does both.
        /// </summary>
        private MRFQRequestStates state;

        /// <summary>
        /// True only after an Update moved State to QUOTED while quote validity was enabled. Each
        /// timer tick reads it to decide whether to count quoteValidityTimeElapsed up against
        /// quoteValidityInSeconds.
        /// </summary>
        bool updateQuoteValidityRemaining = false;

        bool isQuoteValidityEnabled;
        string quoteValidity = string.Empty;
        int quoteValidityRemaining = 0;
        /// <summary>
        /// Ticks counted since the countdown last restarted. Update resets it to zero when a new
        /// QUOTED state arrives, and the expiry branch of the tick resets it when the request times
        /// out.
        /// </summary>
        int quoteValidityTimeElapsed = 0;

        bool loggedInUserEditing = false;

        string mifidInvDecisionMaker = string.Empty;
        string mifidExecutingUser = string.Empty;
        string mifidTradingCapacity = string.Empty;
        bool isMtf = false;

        int expiry;
        /// <summary>
        /// Null when quote validity is disabled or the quoteValidity text is empty. The tick reads
        /// null as 0, so the remaining time then clamps straight to 0.
        /// </summary>
        int? quoteValidityInSeconds = null;

        string settlementInst = string.Empty;

        string displayIsMTF = "No";

        /// <summary>
        /// "--" is the placeholder shown while a spread cannot be formatted. ApplyFormatting writes
        /// it back whenever the spread or the currency pair is missing.
        /// </summary>
        string displaySpotRateSpread = "--";

        string displayFwdRateSpread = "--";

        string displayFwdPointsSpread = "--";

        //Formatted fields
        string displayDealtAmount;
        string displayAbbrivatedDealtAmount;
        string displayFarDealtAmount;
        string displayAbbrivatedFarDealtAmount;

        string displayValueDate;
        string displayFarValueDate;
        string displayState;

        /// <summary>
        /// Guards updatedProperties and expiryTimer. Each public update method holds it from
        /// clearing the set to taking the snapshot, and StopTimer holds it while it disables and
        /// disposes the timer.
        /// </summary>
        object lockObj = new object();
        
        /// <summary>
        /// Names of the properties changed during the current locked update. Because it is a
        /// HashSet, a property changed twice in one update is reported once. Each public update
        /// method clears it first, so names recorded by the JSON parsing in the constructor are
        /// dropped at the next update.
        /// </summary>
        HashSet<string> updatedProperties = new HashSet<string>();

        /// <summary>
        /// Created only on the IsNew path of Update, and only when Expiry is non-zero. It is null
        /// again after StopTimer runs.
        /// </summary>
        Timer expiryTimer;
        /// <summary>
        /// Counts ticks since the timer started, one per second. It is compared with Expiry on
        /// every tick and is only ever incremented.
        /// </summary>
        int timeElapsed = 0;
        int expiryTimeRemaining;

        #endregion

        #region "Constructor And public methods"

        /// <summary>
        /// Only parses the JSON. The rate event hooks, the expiry timer and the first DisplayState
        /// are set up later by Update with IsNew true, not here.
        /// </summary>
        public ManualRFQRequest(JObject RFQDataObj)
        {
            Update(RFQDataObj);
        }

        /// <summary>
        /// Applies formatting to rates and spreads of the Manual RFQ request
        /// </summary>
        /// <returns>Returns the list of updated properties</returns>
        public List<string> ApplyFormatting()
        {
            List<string> updatedPropertiesList = null;

            lock (lockObj)
            {
                // Clearing first makes the returned list hold only the names changed by this
                // formatting pass.
                updatedProperties.Clear();

                //Apply Formatting to amounts
                ApplyFormatting("DealtAmount");
                ApplyFormatting("FarDealtAmount");

                //Apply formatting to dates
                ApplyFormatting("ValueDate");
                ApplyFormatting("FarValueDate");

                //Apply formatting to spreads
                ApplyFormatting("SpotRateSpread");
                ApplyFormatting("FwdPointsSpread");
                ApplyFormatting("FwdRateSpread");

                // The rate objects format themselves. If they raise PropertyChanged,
                // OnBuyRateChanged or OnSellRateChanged add BuyRate or SellRate to the set,
                // provided the IsNew path has already hooked those handlers.
                BuyRate.ApplyFormatting();
                SellRate.ApplyFormatting();

                // Copied while the lock is still held, so the caller gets a list that a later
                // update's Clear cannot alter.
                updatedPropertiesList = updatedProperties.ToList();
            }

            return updatedPropertiesList;
        }

        /// <summary>
        /// Updates the manual rfq request properties
        /// </summary>
        /// <param name="RequestObj">The update Manual Request object</param>
        /// <param name="IsNew">Flag indicating whether the Manual Request is a new one</param>
        /// <returns>Returns the list of updated properties</returns>
        public List<string> Update(ManualRFQRequest RequestObj, bool IsNew = false)
        {
            List<string> updatedPropertiesList = null;

            // A null source returns null rather than an empty list and also skips the IsNew setup,
            // so callers must check the result for null before using it.
            if (RequestObj == null)
            {
                return updatedPropertiesList;
            }

            // This setup runs before the lock is taken. It subscribes to both rate objects, starts
            // a timer whose first tick comes one second after creation and then repeats every
            // second, and computes DisplayState from the state parsed out of the JSON.
            if (IsNew)
            {
                BuyRate.PropertyChanged += OnBuyRateChanged;
                SellRate.PropertyChanged += OnSellRateChanged;


                // Expiry is zero when the JSON had no expiry value or one below 500. In that case
                // no timer is created, so neither countdown runs and ExpiryTimeOut is never raised
                // for this request.
                if (this.Expiry != 0)
                {
                    expiryTimer = new Timer(OnExpiryTimerTick, null, 1000, 1000);
                }

                // This runs before the set is cleared below, so the DisplayState name it records
                // does not appear in the list this call returns.
                UpdateDisplayState();
            }

            lock (lockObj)
            {
                updatedProperties.Clear();
                // MiFID values are copied only when the user's permissions show them. Otherwise
                // the values parsed at construction stay in place.
                if(AppData.UserPermissionsObj.ShowMifid)
                {
                    this.MifidExecutingUser = RequestObj.MifidExecutingUser;
                    this.MifidInvDecisionMaker = RequestObj.MifidInvDecisionMaker;
                    this.IsMTF = RequestObj.IsMTF;
                    this.DisplayIsMTF = RequestObj.DisplayIsMTF;
                    this.MifidTradingCapcity = RequestObj.MifidTradingCapcity;
                }

                // Goes through the State setter, so a real change refreshes DisplayState and
                // records State. Unlike UpdateState, this path accepts a new state even when the
                // request is already closed.
                this.State = RequestObj.State;

                // A side's rates are refreshed only when that side was requested and the incoming
                // rate carries a spot rate. A missing incoming spot rate leaves the current rate
                // untouched instead of clearing it.
                if (RequestedSide == RFSTradeSides.TWO_WAY || RequestedSide == RFSTradeSides.BUY)
                {
                    if ((RequestObj.BuyRate != null) && RequestObj.BuyRate.SpotRate.HasValue)
                        this.BuyRate.UpdateRates(RequestObj.BuyRate);
                }

                if (RequestedSide == RFSTradeSides.TWO_WAY || RequestedSide == RFSTradeSides.SELL)
                {
                    if ((RequestObj.SellRate != null) && RequestObj.SellRate.SpotRate.HasValue)
                        this.SellRate.UpdateRates(RequestObj.SellRate);
                }


                //Update SpotRateSpread
                if (this.SellRate.SpotRate.HasValue && this.BuyRate.SpotRate.HasValue)
                {
                    // The spread is sell minus buy and is computed only when both spot rates
                    // exist, so a one-sided request keeps its previous display. For example, sell
                    // 1.1052 minus buy 1.1050 gives 0.0002, which GetSpreadInPips converts for the
                    // currency pair before the display string is built.
                    decimal spotRateSpread = this.SellRate.SpotRate.Value - this.BuyRate.SpotRate.Value;
                    this.SpotRateSpread = FormatterBase.Instance.GetSpreadInPips(spotRateSpread, this.CcyPair);
                    ApplyFormatting("SpotRateSpread");
                }

                //Update FwdRateSpread and FwdPointsSpread for Outrights only
                if (this.tradeType == TradeTypes.Outright)
                {
                    // Forward spreads are computed only for outrights, so swap and forward-forward
                    // requests leave them at "--". The rate spread goes through GetSpreadInPips
                    // like the spot spread, while the points spread below stores the plain
                    // difference of the two near-leg forward points.
                    if (this.SellRate.NearLegDetails.FwdRate.HasValue && this.BuyRate.NearLegDetails.FwdRate.HasValue)
                    {
                        decimal fwdRateSpread = this.SellRate.NearLegDetails.FwdRate.Value - this.BuyRate.NearLegDetails.FwdRate.Value;
                        this.FwdRateSpread = FormatterBase.Instance.GetSpreadInPips(fwdRateSpread, this.CcyPair);
                        ApplyFormatting("FwdRateSpread");
                    }

                    if (this.SellRate.NearLegDetails.FwdPoints.HasValue && this.BuyRate.NearLegDetails.FwdPoints.HasValue)
                    {
                        this.FwdPointsSpread = this.SellRate.NearLegDetails.FwdPoints.Value - this.BuyRate.NearLegDetails.FwdPoints.Value;
                        ApplyFormatting("FwdPointsSpread");
                    }
                }

                this.SettlementInst = RequestObj.SettlementInst;

                // Owner is an auto-property, so a change of owner records no name itself. The
                // effect a caller sees comes through LoggedInUserEditing below.
                this.Owner = RequestObj.Owner;

                // The comparison is ordinal and case-sensitive against the logged-in user name.
                // Any other owner, including null or empty, sets the flag to false.
                if(!string.IsNullOrEmpty(this.Owner) && this.Owner == GlobalData.UserInfo.UserName)
                {
                    this.LoggedInUserEditing = true;
                }
                else
                {
                    this.LoggedInUserEditing = false;
                }

                //Update Mid Rate
                if (RequestObj.MidRateNear != null)
                {
                    // Mid rates are overwritten only by non-null values, so an update without a
                    // mid rate keeps the last one. Neither mid rate property records a change
                    // name.
                    this.MidRateNear = RequestObj.MidRateNear;
                }

                if (RequestObj.MidRateFar != null)
                    this.MidRateFar = RequestObj.MidRateFar;

                updatedPropertiesList = updatedProperties.ToList();
            }

            // Once the request reaches a closed state the countdown stops. ExpiryTimeRemaining
            // keeps its last value, and ExpiryTimeOut is not raised.
            if (this.expiryTimer != null && this.IsClosed)
            {
                this.StopTimer();
            }

            // The quote validity countdown restarts only when this update itself moved State to
            // QUOTED and quote validity is enabled. Any other update, including one that arrives
            // while the request is still QUOTED, stops the countdown and sets
            // QuoteValidityRemaining to zero. That setter raises PropertyChanged directly if the
            // value was non-zero.
            if (updatedPropertiesList != null && updatedPropertiesList.Contains(PROPERTY_STATE) && state == MRFQRequestStates.QUOTED 
                && this.IsQuoteValidityEnabled)
            {
                quoteValidityTimeElapsed = 0;
                this.updateQuoteValidityRemaining = true;
            }
            else
            {
                this.updateQuoteValidityRemaining = false;
                this.QuoteValidityRemaining = 0;
            }

            return updatedPropertiesList;
        }

        /// <summary>
        /// Updates the state of the Manual RFQ request
        /// </summary>
        /// <param name="MRFQState">The new state of the Manual RFQ request</param>
        /// <returns>Returns the list of updated properties</returns>
        public List<string> UpdateState(MRFQRequestStates MRFQState)
        {
            List<string> updatedPropertiesList = null;

            lock (lockObj)
            {
                updatedProperties.Clear();

                // Closed states are terminal on this path. Once IsClosed is true, the call changes
                // nothing and returns an empty list. For example, PENDING to QUOTED is recorded,
                // but EXPIRED to QUOTED is ignored.
                if (IsClosed == false)
                {
                    this.State = MRFQState;
                }

                updatedPropertiesList = updatedProperties.ToList();
            }

            return updatedPropertiesList;
        }

        private void StopTimer()
        {
            lock (lockObj)
            {
                if (this.expiryTimer != null)
                {
                    // Change(-1, -1) stops further callbacks from being scheduled before Dispose
                    // runs. Setting the field to null makes repeated calls, from the tick and from
                    // Update, do nothing.
                    this.expiryTimer.Change(-1, -1);
                    this.expiryTimer.Dispose();
                    this.expiryTimer = null;
                }
            }
        }

        /// <summary>
        /// Runs once per second on a thread-pool thread, so the notifications it triggers arrive on
        /// that thread. With Expiry 3, tick 1 sets the remaining time to 2 and tick 2 sets it to 1.
        /// Tick 3 stops the timer, zeroes both countdowns and raises ExpiryTimeOut.
        /// </summary>
        private void OnExpiryTimerTick(object state)
        {
            try
            {
                timeElapsed++;

                if (timeElapsed >= Expiry)
                {
                    StopTimer();

                    //Set the expiryTimeRemaining to zero
                    this.ExpiryTimeRemaining = 0;

                    this.QuoteValidityRemaining = 0;
                    quoteValidityTimeElapsed = 0;

                    if (ExpiryTimeOut != null)
                    {
                        ExpiryTimeOut(this, new EventArgs());
                    }
                }
                else
                {
                    this.ExpiryTimeRemaining = this.Expiry - timeElapsed;

                    // With quoteValidityInSeconds 10, the first tick after a restart shows 9 and
                    // the tenth shows 0. Later ticks keep it at 0 until the next QUOTED update
                    // resets the elapsed count.
                    if(this.updateQuoteValidityRemaining)
                    {
                        quoteValidityTimeElapsed = quoteValidityTimeElapsed + 1;

                        int remainingInSeconds = quoteValidityInSeconds.GetValueOrDefault() - quoteValidityTimeElapsed;
                        if (remainingInSeconds > 0)
                        {
                            this.QuoteValidityRemaining = remainingInSeconds;
                        }
                        else
                        {
                            this.QuoteValidityRemaining = 0;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // The exception is logged and not rethrown, because an unhandled exception in a
                // thread-pool timer callback would end the process.
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at ManualRFQRequest.OnExpiryTimerTick: ", ex);
            }
        }

        /// <summary>
        /// Raises PropertyChanged once per name, in list order, for the lists returned by Update,
        /// UpdateState and ApplyFormatting, since those methods only record names. A null or empty
        /// list does nothing. An exception from a handler is logged and skips the names still left
        /// in the list.
        /// </summary>
        public void UpdateUI(List<string> Properties)
        {
            try
            {
                if (Properties == null || Properties.Count == 0)
                    return;

                for (int i = 0; i < Properties.Count; i++)
                {
                    this.OnPropertyChanged(Properties[i]);
                }
            }
            catch(Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at ManualRFQRequest.UpdateUI", ex);
            }
        }

        /// <summary>
        /// Raises the event on the calling thread, which is the timer's thread for the countdown
        /// properties and the spread displays it updates.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Any change inside a rate object is folded into the single name SellRate here, or BuyRate
        /// in the handler below, so the UI rebinds the whole rate.
        /// </summary>
        void OnSellRateChanged(object sender, PropertyChangedEventArgs e)
        {
            AddToUpdatedPropertiesList(PROPERTY_SELL_RATE);
        }

        void OnBuyRateChanged(object sender, PropertyChangedEventArgs e)
        {
            AddToUpdatedPropertiesList(PROPERTY_BUY_RATE);
        }

        #endregion

        #region "Private Methods"
        /// <summary>
        /// Optional keys are read through an "as JValue" check plus a non-null Value, so a missing
        /// key or a JSON null leaves the current value in place. Keys read with a bare string cast
        /// become null when they are absent.
        /// </summary>
        private void Update(JObject RFQDataObj)
        {
            id = (string)RFQDataObj["id"];

            //Convert the incoming trade type into the enums
            string tradeType = (string)RFQDataObj["ttype"];
            // The cases are upper-case literals, compared after Converter.ConvertToUpper.
            // FXSPOTFWD and FXSWAP both map to Swap, and a ttype matching no case leaves tradeType
            // at its default value.
            tradeType = Converter.ConvertToUpper(tradeType);

            switch (tradeType)
            {
                case "FXSPOT":
                    this.tradeType = TradeTypes.Spot;
                    break;
                case "FXOUTRIGHT":
                    this.tradeType = TradeTypes.Outright;
                    break;
                case "FXFWDFWD":
                    this.tradeType = TradeTypes.FwdFwd;
                    break;
                case "FXSPOTFWD":
                case "FXSWAP":
                    this.tradeType = TradeTypes.Swap;
                    break;
            }

            //Convert the incoming options status into the enums
            string mRFQStatus = (string)RFQDataObj["mState"];

            // The state strings are compared exactly, with no case conversion, including the
            // mixed-case VERIFIED-Sell and VERIFIED-Buy. An unmatched value leaves state as it
            // was.
            switch (mRFQStatus)
            {
                case "NEW":
                    state = MRFQRequestStates.NEW;
                    break;
                case "PENDING":
                    state = MRFQRequestStates.PENDING;
                    break;
                case "VERIFIED-Sell":
                    state = MRFQRequestStates.VERIFIED_SELL;
                    break;
                case "VERIFIED-Buy":
                    state = MRFQRequestStates.VERIFIED_BUY;
                    break;
                case "CANCELLED":
                    state = MRFQRequestStates.CANCELLED;
                    break;
                case "OFF":
                    state = MRFQRequestStates.OFF;
                    break;
                case "EXPIRED":
                    state = MRFQRequestStates.EXPIRED;
                    break;
                case "QUOTED":
                    state = MRFQRequestStates.QUOTED;
                    break;
                case "REJECTED":
                    state = MRFQRequestStates.REJECTED;
                    break;
            }

            //Populate all the other fields

            Channel = (string)RFQDataObj["mChannel"];

            JValue displayChannelField = RFQDataObj["channelDisplay"] as JValue;
            if (displayChannelField != null && displayChannelField.Value != null)
                DisplayChannel = (string)RFQDataObj["channelDisplay"];

            JValue cptyOrgLNField = RFQDataObj["cptyOrgLN"] as JValue;
            if (cptyOrgLNField != null && cptyOrgLNField.Value != null)
                CounterPartyOrgLongName = (string)RFQDataObj["cptyOrgLN"];

            Owner = (string)RFQDataObj["owner"];

            CounterPartyOrg = (string)RFQDataObj["cptyOrgSN"];
            CounterPartyLE = (string)RFQDataObj["cptyLN"];
            User = (string)RFQDataObj["user"];

            CcyPair = (string)RFQDataObj["ccyPair"];
            DealtCcy = (string)RFQDataObj["dCcy"];


            string requestSide = (string)RFQDataObj["side"];

            // The flag is set before QuoteValidity because the QuoteValidity setter immediately
            // calls UpdateQuoteValidityInSec, which reads the flag. Swapping the two steps would
            // leave quoteValidityInSeconds null. Boolean.Parse accepts true or false in any letter
            // case and throws on any other text.
            JValue isQuoteValidityEnabledField = RFQDataObj["isQuoteValidityEnabled"] as JValue;
            if (isQuoteValidityEnabledField != null && isQuoteValidityEnabledField.Value != null)
            {
                isQuoteValidityEnabled = Boolean.Parse(((JValue)RFQDataObj["isQuoteValidityEnabled"]).ToString());
            }
            QuoteValidity = (string)RFQDataObj["quoteValidity"];

            // Side strings are compared exactly. An unmatched side leaves RequestedSide at its
            // default value.
            switch (requestSide)
            {
                case "2-way":
                    RequestedSide = RFSTradeSides.TWO_WAY;
                    break;
                case "Buy":
                    RequestedSide = RFSTradeSides.BUY;
                    break;
                case "Sell":
                    RequestedSide = RFSTradeSides.SELL;
                    break;
            }

            displayRequestSide = RFSTradeSidesDisplayNameMap.GetDisplayName(RequestedSide);
            // For swaps and forward-forwards, a one-way side gets the opposite near-leg side as a
            // prefix. A requested BUY shows the SELL display name, a slash, then the BUY display
            // name, while a two-way request keeps its single display name.
            if (this.tradeType == TradeTypes.Swap || this.tradeType == TradeTypes.FwdFwd)
            {
                if (this.RequestedSide != RFSTradeSides.TWO_WAY)
                {
                    RFSTradeSides nearLegSide = RFSTradeSides.BUY;
                    if (this.RequestedSide == RFSTradeSides.BUY)
                    {
                        nearLegSide = RFSTradeSides.SELL;
                    }

                    displayRequestSide = RFSTradeSidesDisplayNameMap.GetDisplayName(nearLegSide) + "/" + this.displayRequestSide;
                }
            }

            // Dates are parsed with the fixed pattern MM/dd/yyyy, that is month first, then day,
            // then a four-digit year.
            JValue spotDateField = RFQDataObj["spotDate"] as JValue;
            if (spotDateField != null && spotDateField.Value != null)
            {
                this.SpotDate = Converter.ConvertToDateTime(((JValue)RFQDataObj["spotDate"]).ToString(), "MM/dd/yyyy");
            }

            JValue midRateNearField = RFQDataObj["midRateNear"] as JValue;
            if (midRateNearField != null && midRateNearField.Value != null)
            {
                // The value is turned into text with the default culture and screened for empty,
                // "null" and "NaN" before conversion. Any of those leaves MidRateNear unset.
                string strMidRateNear = midRateNearField.ToString(Converter.GetDefaultCultureInfo());

                if (!string.IsNullOrEmpty(strMidRateNear) && strMidRateNear != "null" && strMidRateNear != "NaN")
                {
                    this.MidRateNear = Converter.ConvertToDecimal(strMidRateNear);
                }
            }

            if (this.tradeType == TradeTypes.Spot || this.tradeType == TradeTypes.Outright)
            {
                JValue valueTenorField = RFQDataObj["valueTenor"] as JValue;
                if (valueTenorField != null && valueTenorField.Value != null)
                    Tenor = (string)RFQDataObj["valueTenor"];

                JValue valueDateField = RFQDataObj["valueDate"] as JValue;
                if (valueDateField != null && valueDateField.Value != null)
                {
                    this.ValueDate = Converter.ConvertToDateTime(((JValue)RFQDataObj["valueDate"]).ToString(), "MM/dd/yyyy");
                }

                // spotTenor is read after valueTenor, so when both are present Tenor ends up
                // holding spotTenor.
                JValue spotTenorField = RFQDataObj["spotTenor"] as JValue;
                if (spotTenorField != null && spotTenorField.Value != null)
                    Tenor = (string)RFQDataObj["spotTenor"];

                DealtAmount = Converter.ConvertToDecimal(((JValue)RFQDataObj["dAmt"]).ToString(Converter.GetDefaultCultureInfo()));

                // For spot requests, ValueDate is replaced by SpotDate whatever valueDate said,
                // and it becomes null if the message had no spotDate.
                if (this.tradeType == TradeTypes.Spot)
                {
                    this.ValueDate = this.SpotDate;
                }
            }
            else if (this.tradeType == TradeTypes.Swap || this.tradeType == TradeTypes.FwdFwd)
            {
                // Swap and forward-forward requests carry separate near and far amounts. The near
                // amount fills DealtAmount, so the amount formatting works the same for every
                // trade type.
                DealtAmount = Converter.ConvertToDecimal(((JValue)RFQDataObj["dAmtNear"]).ToString(Converter.GetDefaultCultureInfo()));
                FarDealtAmount = Converter.ConvertToDecimal(((JValue)RFQDataObj["dAmtFar"]).ToString(Converter.GetDefaultCultureInfo()));

                JValue nearTenor = RFQDataObj["nearTenor"] as JValue;
                if (nearTenor != null && nearTenor.Value != null)
                    Tenor = (string)RFQDataObj["nearTenor"];

                JValue farTenor = RFQDataObj["farTenor"] as JValue;
                if (farTenor != null && farTenor.Value != null)
                {
                    this.FarTenor = (string)RFQDataObj["farTenor"];
                }

                JValue nearDateField = RFQDataObj["nearDate"] as JValue;
                if (nearDateField != null && nearDateField.Value != null)
                {
                    this.ValueDate = Converter.ConvertToDateTime(((JValue)RFQDataObj["nearDate"]).ToString(), "MM/dd/yyyy");
                }

                JValue farDateField = RFQDataObj["farDate"] as JValue;
                if (farDateField != null && farDateField.Value != null)
                {
                    this.FarValueDate = Converter.ConvertToDateTime(((JValue)RFQDataObj["farDate"]).ToString(), "MM/dd/yyyy");
                }

                JValue midRateFarField = RFQDataObj["midRateFar"] as JValue;
                if (midRateFarField != null && midRateFarField.Value != null)
                {
                    string strMidRateFar = midRateFarField.ToString(Converter.GetDefaultCultureInfo());

                    if (!string.IsNullOrEmpty(strMidRateFar) && strMidRateFar != "null" && strMidRateFar != "NaN")
                    {
                        this.MidRateFar = Converter.ConvertToDecimal(strMidRateFar);
                    }
                }
            }

            // Both rate objects are created whatever side was requested, so the spread code in
            // Update can read SpotRate on either one. Only the requested sides are filled from the
            // JSON.
            BuyRate = CreateMRFQRateEx(this.tradeType, true);
            SellRate = CreateMRFQRateEx(this.tradeType, false);

            if (RequestedSide == RFSTradeSides.TWO_WAY || RequestedSide == RFSTradeSides.BUY)
            {
                this.BuyRate.Update(RFQDataObj);
            }

            if (RequestedSide == RFSTradeSides.TWO_WAY || RequestedSide == RFSTradeSides.SELL)
            {
                this.SellRate.Update(RFQDataObj);
            }

            // These MiFID fields are read here without the ShowMifid permission check that Update
            // applies to later changes.
            JValue mifidInvDecMakerField = RFQDataObj["mifidInvDecisionMaker"] as JValue;
            if (mifidInvDecMakerField != null && mifidInvDecMakerField.Value != null)
                MifidInvDecisionMaker = (string)RFQDataObj["mifidInvDecisionMaker"];

            JValue mifidExecUserField = RFQDataObj["mifidExecutingUser"] as JValue;
            if (mifidExecUserField != null && mifidExecUserField.Value != null)
                MifidExecutingUser = (string)RFQDataObj["mifidExecutingUser"];

            JValue expiryField = RFQDataObj["expiry"] as JValue;
            if (expiryField != null && expiryField.Value != null)
            {
                decimal temp = Converter.ConvertToDecimal(expiryField.ToString(Converter.GetDefaultCultureInfo()));
                // Dividing by 1000 puts the value in the same unit as the one-second tick count.
                // For example, 30000 gives 30, and 2500 gives 2 because Math.Round on a decimal
                // rounds halves to even. A value of 400 gives 0, which starts no timer.
                this.Expiry = (int)Math.Round(temp / 1000);
            }

            JValue isMtf = RFQDataObj["isMTF"] as JValue;

            if (isMtf != null && isMtf.Value != null)
            {
                // The display text is picked by a message key and written straight to the field,
                // so this parse records no change name for either IsMTF or DisplayIsMTF.
                this.IsMTF = Boolean.Parse(((string)RFQDataObj["isMTF"]));
                string messageKey = this.isMtf ? "YES_TEXT_PROPER_CASE" : "NO_TEXT_PROPER_CASE";
                this.displayIsMTF = MessageDisplayUtils.Instance.GetDisplayText(messageKey);
            }

            JValue mifidTradingCapacityField = RFQDataObj["mifidTradingCapacity"] as JValue;
            if (mifidTradingCapacityField != null && mifidTradingCapacityField.Value != null)
                this.mifidTradingCapacity = (string)RFQDataObj["mifidTradingCapacity"];

            JValue settlementInstField = RFQDataObj["settlementInst"] as JValue;
            if (settlementInstField != null && settlementInstField.Value != null)
                this.SettlementInst = (string)RFQDataObj["settlementInst"];
        }

        /// <summary>
        /// Picks the rate subclass by trade type, with Swap and FwdFwd sharing one class. Any other
        /// trade type returns null.
        /// </summary>
        private MRFQRateEx CreateMRFQRateEx(TradeTypes TradeType, bool IsBuy)
        {
            MRFQRateEx rate = null;
            if (TradeType == TradeTypes.Spot)
            {
                rate = new MRFQSPRate(this, IsBuy);
            }
            else if (TradeType == TradeTypes.Outright)
            {
                rate = new MRFQORRate(this, IsBuy);
            }
            else if (TradeType == TradeTypes.Swap || TradeType == TradeTypes.FwdFwd)
            {
                rate = new MRFQSWRate(this, IsBuy);
            }

            return rate;
        }

        /// <summary>
        /// Does nothing when there is no formatter instance, when the name is empty, or when the
        /// name matches no case. Amounts and dates go through setters that record names, while the
        /// spread displays raise PropertyChanged immediately.
        /// </summary>
        private void ApplyFormatting(string SourcePropertyName)
        {
            FormatterBase formatter = FormatterBase.Instance;

            if (formatter == null || string.IsNullOrEmpty(SourcePropertyName))
            {
                return;
            }

            switch (SourcePropertyName)
            {
                case "DealtAmount":
                    this.DisplayDealtAmount = formatter.GetFormattedAmount(this.DealtAmount, this.DealtCcy);
                    this.DisplayAbbrivatedDealtAmount = formatter.GetFormattedAbbreviatedAmount(this.DealtAmount,
                            false, 0, true);
                    break;
                case "FarDealtAmount":
                    // Only swap and forward-forward requests carry a far amount. For other trade
                    // types the far display strings stay null.
                    if (this.tradeType == TradeTypes.Swap || this.tradeType == TradeTypes.FwdFwd)
                    {
                        this.DisplayFarDealtAmount = formatter.GetFormattedAmount(this.FarDealtAmount, this.DealtCcy);
                        this.DisplayAbbrivatedFarDealtAmount = formatter.GetFormattedAbbreviatedAmount(FarDealtAmount,
                                false, 0, true);
                    }
                    break;
                case "ValueDate":
                    // A null date leaves the previous display string in place rather than blanking
                    // it.
                    if (this.ValueDate != null)
                    {
                        this.DisplayValueDate = formatter.GetFormattedDate(this.ValueDate.Value);
                    }
                    break;
                case "FarValueDate":
                    if (this.FarValueDate != null)
                    {
                        this.DisplayFarValueDate = formatter.GetFormattedDate(this.FarValueDate.Value);
                    }
                    break;
                case "SpotRateSpread":
                    if (this.SpotRateSpread != null && !String.IsNullOrEmpty(this.CcyPair))
                    {
                        // Spreads are shown with two fewer decimals than the currency pair's spot
                        // points precision, floored at zero. A precision of 5 gives 3 decimals,
                        // and a precision of 1 gives -1, which is raised to 0.
                        int noOfDecimals = formatter.GetSpotPointsPrecision(this.CcyPair) - 2;
                        if (noOfDecimals < 0)
                            noOfDecimals = 0;

                        this.DisplaySpotRateSpread = formatter.GetFormattedValue((decimal)this.SpotRateSpread, noOfDecimals);
                    }
                    else
                    {
                        this.DisplaySpotRateSpread = "--";
                    }
                    break;
                case "FwdRateSpread":
                    if (this.FwdRateSpread != null && !String.IsNullOrEmpty(this.CcyPair))
                    {
                        int noOfDecimals = formatter.GetSpotPointsPrecision(this.CcyPair) - 2;
                        if (noOfDecimals < 0)
                            noOfDecimals = 0;

                        this.DisplayFwdRateSpread = formatter.GetFormattedValue((decimal)this.FwdRateSpread, noOfDecimals);
                    }
                    else
                    {
                        this.DisplayFwdRateSpread = "--";
                    }
                    break;
                case "FwdPointsSpread":
                    if (this.FwdPointsSpread != null && !String.IsNullOrEmpty(this.CcyPair))
                    {
                        int noOfDecimals = formatter.GetSpotPointsPrecision(this.CcyPair) - 2;
                        if (noOfDecimals < 0)
                            noOfDecimals = 0;

                        this.DisplayFwdPointsSpread = formatter.GetFormattedValue((decimal)this.FwdPointsSpread, noOfDecimals);
                    }
                    else
                    {
                        this.DisplayFwdPointsSpread = "--";
                    }
                    break;
            }
        }

        private void AddToUpdatedPropertiesList(string PropertyName)
        {
            if (string.IsNullOrEmpty(PropertyName))
            {
                return;
            }

            // Empty names are ignored, and each name is kept once no matter how many setters
            // record it during one update.
            if (updatedProperties.Contains(PropertyName))
            {
                return;
            }

            updatedProperties.Add(PropertyName);
        }

        /// <summary>
        /// OFF uses the rejected text key, and REJECTED uses the trade-rejected key. Both VERIFIED
        /// states share one text, and a state matching no case leaves DisplayState unchanged.
        /// </summary>
        private void UpdateDisplayState()
        {
            switch (State)
            {
                case MRFQRequestStates.NEW:
                    DisplayState = MessageDisplayUtils.Instance.GetDisplayText("MANUAL_RFQ_STATE_NEW");
                    break;
                case MRFQRequestStates.PENDING:
                    DisplayState = MessageDisplayUtils.Instance.GetDisplayText("MANUAL_RFQ_STATE_PENDING");
                    break;
                case MRFQRequestStates.CANCELLED:
                    DisplayState = MessageDisplayUtils.Instance.GetDisplayText("MANUAL_RFQ_STATE_CANCELLED");
                    break;
                case MRFQRequestStates.EXPIRED:
                    DisplayState = MessageDisplayUtils.Instance.GetDisplayText("MANUAL_RFQ_STATE_EXPIRED");
                    break;
                case MRFQRequestStates.OFF:
                    DisplayState = MessageDisplayUtils.Instance.GetDisplayText("MANUAL_RFQ_STATE_REJECTED");
                    break;
                case MRFQRequestStates.QUOTED:
                    DisplayState = MessageDisplayUtils.Instance.GetDisplayText("MANUAL_RFQ_STATE_QUOTED");
                    break;
                case MRFQRequestStates.REJECTED:
                    DisplayState = MessageDisplayUtils.Instance.GetDisplayText("MANUAL_RFQ_STATE_TRADE_REJECTED");
                    break;
                case MRFQRequestStates.VERIFIED_BUY:
                case MRFQRequestStates.VERIFIED_SELL:
                    DisplayState = MessageDisplayUtils.Instance.GetDisplayText("MANUAL_RFQ_STATE_VERIFIED");
                    break;
            }

        }

        /// <summary>
        /// Sets the count to null when the text is empty or the feature is disabled. Otherwise the
        /// text is parsed as an integer and stored unchanged as the number of ticks the countdown
        /// runs. Text that does not parse leaves the previous count in place.
        /// </summary>
        private void UpdateQuoteValidityInSec()
        {
            if (string.IsNullOrEmpty(this.quoteValidity) || !this.IsQuoteValidityEnabled)
            {
                this.quoteValidityInSeconds = null;
                return;
            }

            int quoteValidityInMs = 0;
            if(int.TryParse(this.quoteValidity, out quoteValidityInMs))
            {
                this.quoteValidityInSeconds = quoteValidityInMs;
            }
        }


        #endregion

        #region "Properties"

        /// <summary>
        /// Gets the Unique ID used to identify the Manual RFQ Request
        /// </summary>
        public string Id { get { return id; } }

        /// <summary>
        /// Gets the CcyPair/typecast to string object for CcyPair pair
        /// </summary>
        public string CcyPair { get; set; }

        /// <summary>
        /// Gets the DealtCurrency object
        /// </summary>
        public string DealtCcy { get; set; }

        /// <summary>
        /// Gets the DealtAmount
        /// </summary>
        public decimal DealtAmount { get; set; }

        /// <summary>
        /// Gets the FarDealtAmount
        /// </summary>
        public decimal FarDealtAmount { get; set; }

        /// <summary>
        /// Gets the RequestedSide
        /// </summary>
        public RFSTradeSides RequestedSide { get; set; }

        /// <summary>
        /// Gets the Channel
        /// </summary>
        public string Channel { get; set; }

        /// <summary>
        /// Gets the DisplayChannel
        /// </summary>
        public string DisplayChannel { get; set; }

        /// <summary>
        /// Gets the Owner
        /// </summary>
        public string Owner { get; set; }

        /// <summary>
        /// Gets the CounterPartyOrg
        /// </summary>
        public string CounterPartyOrg { get; set; }

        /// <summary>
        /// Gets the CounterPartyOrgLongName
        /// </summary>
        public string CounterPartyOrgLongName { get; set; }

        /// <summary>
        /// Gets the CounterPartyLE
        /// </summary>
        public string CounterPartyLE { get; set; }

        /// <summary>
        /// Gets the User
        /// </summary>
        public string User { get; set; }

        /// <summary>
        /// Gets or sets the isQuoteValidityEnabled
        /// </summary>
        public bool IsQuoteValidityEnabled
        {
            get
            {
                return isQuoteValidityEnabled;
            }
            // Changing the flag does not recompute quoteValidityInSeconds. That count only follows
            // a later change to QuoteValidity.
            set
            {
                isQuoteValidityEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets the QuoteValidity
        /// </summary>
        public string QuoteValidity
        {
            get
            {
                return quoteValidity;
            }
            set
            {
                // The count is recomputed only when the text actually changes, so assigning the
                // same value again leaves quoteValidityInSeconds as it is.
                if (quoteValidity != value)
                {
                    quoteValidity = value;
                    this.UpdateQuoteValidityInSec();
                }
            }
        }

        /// <summary>
        /// Gets or sets the MifidInvDecisionMaker
        /// </summary>
        public string MifidInvDecisionMaker
        {
            get
            {
                return mifidInvDecisionMaker;
            }
            set
            {
                if (mifidInvDecisionMaker != value)
                {
                    mifidInvDecisionMaker = value;
                    AddToUpdatedPropertiesList(PROPERTY_MIFID_INV_DECISION_MAKER);
                }
            }
        }

        /// <summary>
        /// Gets and sets whether the logged in user editing the unconfirmed Manual RFQ object
        /// </summary>
        public bool LoggedInUserEditing
        {
            get
            {
                return loggedInUserEditing;
            }
            // Protected, so code outside this class and its subclasses cannot set it. In this
            // class, only Update changes it, by comparing Owner with the logged-in user.
            protected set
            {
                if (value != this.loggedInUserEditing)
                {
                    loggedInUserEditing = value;
                    AddToUpdatedPropertiesList(PROPERTY_LOGGED_IN_USER_EDITING);
                }
            }
        }

        /// <summary>
        /// Gets or sets the MifidExecutingUser
        /// </summary>
        public string MifidExecutingUser
        {
            get
            {
                return mifidExecutingUser;
            }
            set
            {
                if (mifidExecutingUser != value)
                {
                    mifidExecutingUser = value;
                    AddToUpdatedPropertiesList(PROPERTY_MIFID_EXEC_USER);
                }
            }
        }

        /// <summary>
        /// Gets or sets the IsMTF
        /// </summary>
        public bool IsMTF
        {
            get
            {
                return isMtf;
            }
            set
            {
                // Records no change name; notifications for the MTF flag come through
                // DisplayIsMTF.
                if (isMtf != value)
                {
                    isMtf = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the MifidTradingCapcity
        /// </summary>
        public string MifidTradingCapcity
        {
            get
            {
                return mifidTradingCapacity;
            }
            set
            {
                if (mifidTradingCapacity != value)
                {
                    mifidTradingCapacity = value;
                    AddToUpdatedPropertiesList(PROPERTY_MIFID_TRADING_CAPACITY);
                }
            }
        }

        /// <summary>
        /// Gets or sets the DisplayIsMTF
        /// </summary>
        public string DisplayIsMTF
        {
            get
            {
                return displayIsMTF;
            }
            set
            {
                if (displayIsMTF != value)
                {
                    displayIsMTF = value;
                    AddToUpdatedPropertiesList(PROPERTY_IS_MTF);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Expiry
        /// </summary>
        public int Expiry
        {
            get
            {
                return expiry;
            }
            // A plain field write with no notification. A running timer reads Expiry on every
            // tick, so a new value takes effect on the next tick.
            set
            {
                expiry = value;
            }
        }

        /// <summary>
        /// Gets or sets the SettlementInst
        /// </summary>
        public string SettlementInst
        {
            get
            {
                return settlementInst;
            }
            set
            {
                if (value != settlementInst)
                {
                    settlementInst = value;
                    AddToUpdatedPropertiesList(PROPERTY_SETTLEMENT_INST);
                }
            }
        }

        /// <summary>
        /// Gets the Tenor
        /// </summary>
        public string Tenor { get; set; }

        /// <summary>
        /// Gets the FarTenor
        /// </summary>
        public string FarTenor { get; set; }

        /// <summary>
        /// Gets the ValueDate
        /// </summary>
        public DateTime? ValueDate { get; set; }

        /// <summary>
        /// Gets the FarValueDate
        /// </summary>
        public DateTime? FarValueDate { get; set; }

        /// <summary>
        /// Gets the SpotDate
        /// </summary>
        public DateTime? SpotDate { get; set; }

        /// <summary>
        /// Gets the BuyRate details
        /// </summary>
        public MRFQRateEx BuyRate { get; set; }

        /// <summary>
        /// Gets the Sell Rate details
        /// </summary>
        public MRFQRateEx SellRate { get; set; }

        /// <summary>
        /// Gets the MidRate
        /// </summary>
        public decimal? MidRateNear { get; set; }

        /// <summary>
        /// Gets the MidRate
        /// </summary>
        public decimal? MidRateFar { get; set; }

        /// <summary>
        /// Gets the Spread for Spot legs
        /// </summary>
        public decimal? SpotRateSpread { get; set; }

        /// <summary>
        /// Gets the forward points spread for Outright legs
        /// </summary>
        public decimal? FwdPointsSpread { get; set; }

        /// <summary>
        /// Gets the forward rate spread for Outright legs
        /// </summary>
        public decimal? FwdRateSpread { get; set; }
        
        /// <summary>
        /// Gets a boolean value defining whether the Manual Request object is closed
        /// </summary>
        public bool IsClosed
        {
            get
            {
                // Six states count as closed. NEW, PENDING and QUOTED are not among them, so
                // UpdateState still accepts changes for those three.
                if (this.State == MRFQRequestStates.CANCELLED || this.State == MRFQRequestStates.EXPIRED
                    || this.State == MRFQRequestStates.OFF || this.State == MRFQRequestStates.VERIFIED_BUY
                    || this.State == MRFQRequestStates.VERIFIED_SELL || this.State == MRFQRequestStates.REJECTED)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets whether the rates are avaialble for the Manual RFQ request
        /// </summary>
        public bool IsRatesAvailable
        {
            get
            {
                // True when either side has a spot rate, so a one-sided request can report rates
                // while the other side's rate has none.
                if ((this.BuyRate != null && this.BuyRate.SpotRate.HasValue)
                    || (this.SellRate != null && this.SellRate.SpotRate.HasValue))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the state of the Manual RFQ request
        /// </summary>
        public MRFQRequestStates State
        {
            get
            {
                return state;
            }
            set
            {
                // Only a real change refreshes DisplayState and records State. Assigning the
                // current value again does neither.
                if (value != state)
                {
                    state = value;
                    UpdateDisplayState();
                    AddToUpdatedPropertiesList(PROPERTY_STATE);
                }
            }
        }

        public string DisplayState
        {
            get
            {
                return displayState;
            }
            set
            {
                if (value != displayState)
                {
                    displayState = value;
                    // Recorded with a literal name rather than a constant, so it must stay equal
                    // to the property name for UpdateUI to raise it correctly.
                    AddToUpdatedPropertiesList("DisplayState");
                }
            }
        }

        /// <summary>
        /// Gets the tradeType
        /// </summary>
        public TradeTypes TradeType
        {
            get { return tradeType; }
        }

        /// <summary>
        /// Gets the DealtAmount in the display format
        /// </summary>
        public string DisplayDealtAmount
        {
            get
            {
                return displayDealtAmount;
            }
            set
            {
                if (displayDealtAmount != value)
                {
                    this.displayDealtAmount = value;
                    AddToUpdatedPropertiesList("DisplayDealtAmount");
                }
            }
        }

        /// <summary>
        /// Gets the Abbrivated DealtAmount in the display format
        /// </summary>
        public string DisplayAbbrivatedDealtAmount
        {
            get { return displayAbbrivatedDealtAmount; }
            set
            {
                if (displayAbbrivatedDealtAmount != value)
                {
                    this.displayAbbrivatedDealtAmount = value;
                    AddToUpdatedPropertiesList("DisplayAbbrivatedDealtAmount");
                }
            }
        }

        /// <summary>
        /// Gets the DisplayFarDealtAmount in the display format
        /// </summary>
        public string DisplayFarDealtAmount
        {
            get { return displayFarDealtAmount; }
            set
            {
                if (displayFarDealtAmount != value)
                {
                    this.displayFarDealtAmount = value;
                    AddToUpdatedPropertiesList("DisplayFarDealtAmount");
                }
            }
        }

        /// <summary>
        /// Gets the DisplayAbbrivatedFarDealtAmount in the display format
        /// </summary>
        public string DisplayAbbrivatedFarDealtAmount
        {
            get { return displayAbbrivatedFarDealtAmount; }
            set
            {
                if (displayAbbrivatedFarDealtAmount != value)
                {
                    this.displayAbbrivatedFarDealtAmount = value;
                    AddToUpdatedPropertiesList("DisplayAbbrivatedFarDealtAmount");
                }
            }
        }

        /// <summary>
        /// Gets the DisplayValueDate to store the formatted display value
        /// </summary>
        public string DisplayValueDate
        {
            get
            {
                return displayValueDate;
            }
            set
            {
                if (displayValueDate != value)
                {
                    this.displayValueDate = value;
                    AddToUpdatedPropertiesList(PROPERTY_DISPLAY_VALUE_DATE);
                }
            }
        }

        /// <summary>
        /// Gets the DisplayFarValueDate to store the formatted display value
        /// </summary>
        public string DisplayFarValueDate
        {
            get
            {
                return displayFarValueDate;
            }
            set
            {
                if (displayFarValueDate != value)
                {
                    this.displayFarValueDate = value;
                    AddToUpdatedPropertiesList("DisplayFarValueDate");
                }
            }
        }

        /// <summary>
        /// Gets the trade type in the display format
        /// </summary>
        public string DisplayTradeType
        {
            get
            {
                // Falls back to "SP" for a trade type matching no case. FwdFwd and Swap share
                // "SW".
                string displayTradeType = "SP";
                switch (this.tradeType)
                {
                    case TradeTypes.Spot:
                        displayTradeType = "SP";
                        break;
                    case TradeTypes.Outright:
                        displayTradeType = "OR";
                        break;
                    case TradeTypes.FwdFwd:
                    case TradeTypes.Swap:
                        displayTradeType = "SW";
                        break;
                }

                return displayTradeType;
            }
        }

        /// <summary>
        /// Gets the trade side in the display format
        /// </summary>
        public string DisplayTradeSide
        {
            get
            {
                return displayRequestSide;
            }
        }

        /// <summary>
        /// Gets or sets the expiryTime remaining in seconds
        /// </summary>
        public int ExpiryTimeRemaining
        {
            get { return expiryTimeRemaining; }
            set
            {
                if (value != expiryTimeRemaining)
                {
                    // A negative value is stored as zero. The change is raised immediately instead
                    // of being recorded, so it never appears in the lists returned by the update
                    // methods.
                    if (value > 0)
                        expiryTimeRemaining = value;
                    else
                        expiryTimeRemaining = 0;

                    OnPropertyChanged(PROPERTY_EXPIRY_TIME_REMAINING);
                }
            }
        }

        /// <summary>
        /// Gets or sets the DisplaySpotRateSpread
        /// </summary>
        public string DisplaySpotRateSpread
        {
            get { return displaySpotRateSpread; }
            set
            {
                // Like the other two spread displays, this raises PropertyChanged at once rather
                // than recording a name, so ApplyFormatting and Update never list it.
                if (displaySpotRateSpread != value)
                {
                    displaySpotRateSpread = value;
                    OnPropertyChanged("DisplaySpotRateSpread");
                }
            }
        }

        /// <summary>
        /// Gets or sets the DisplayFwdRateSpread
        /// </summary>
        public string DisplayFwdRateSpread
        {
            get { return displayFwdRateSpread; }
            set
            {
                if (displayFwdRateSpread != value)
                {
                    displayFwdRateSpread = value;
                    OnPropertyChanged("DisplayFwdRateSpread");
                }
            }
        }

        /// <summary>
        /// Gets or sets the DisplayFwdPointsSpread
        /// </summary>
        public string DisplayFwdPointsSpread
        {
            get { return displayFwdPointsSpread; }
            set
            {
                if (displayFwdPointsSpread != value)
                {
                    displayFwdPointsSpread = value;
                    OnPropertyChanged("DisplayFwdPointsSpread");
                }
            }
        }

        /// <summary>
        /// Gets or sets the quote validity remaining in seconds
        /// </summary>
        public int QuoteValidityRemaining
        {
            get { return quoteValidityRemaining; }
            set
            {
                // Raised immediately and never recorded in updatedProperties. Calls come from both
                // the timer tick and Update.
                if (quoteValidityRemaining != value)
                {
                    quoteValidityRemaining = value;
                    this.OnPropertyChanged(PROPERTY_QUOTE_VALIDITY_REMAINING);
                }
            }
        }

        #endregion
    }

  
}
