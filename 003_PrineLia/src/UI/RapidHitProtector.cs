/*
 * Blocks trading on a currency pair for thirty seconds after a turbo-mode deal is received for it,
 * then enables it again. One lazily created shared instance subscribes to RFS request updates in
 * InitializePostLogin, but only when the user is allowed full-amount orders. Each blocked pair is
 * stored with its expiry time, and a one-second timer removes pairs whose time has passed. Every
 * change to the blocked set raises TradingCcyPairUpdated with a new list of the pairs still
 * blocked. Dispose stops the timer and drops the shared instance, so the next Instance call builds
 * a new one.
 */
using BrameVan.Common.RFS;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using System;
using System.Collections.Generic;

namespace PrineLia.UI
{
    /// <summary>
    /// Rapid Hit Protector: 
    /// </summary>
    public class RapidHitProtector
    {
        #region Private Members

        /// <summary>
        /// Disable time in Secs
        /// </summary>
        private const int DISABLE_TIME = 30;
        /// <summary>
        /// Used as both the first delay and the repeat period of the timer, in milliseconds.
        /// </summary>
        private const int TIMER_TICK_INVERTAL = 1000; // 1 Sec
        private static object lockObj = new object();
        /// <summary>
        /// Maps each blocked pair to the time after which the timer may enable it again.
        /// </summary>
        private Dictionary<string, DateTime> disabledCcyPairsDictionary;

        private static RapidHitProtector instance;
        private System.Threading.Timer timer;

        #endregion

        #region Public Events

        /// <summary>
        /// Raised when trading with a Cur Pair is enabled or disabled
        /// </summary>
        public event EventHandler<TradingCcyPairEventArgs> TradingCcyPairUpdated;

        #endregion

        #region Constructor
        /// <summary>
        /// Private Constructor
        /// </summary>
        RapidHitProtector()
        {
            disabledCcyPairsDictionary = new Dictionary<string, DateTime>();
            // The timer first fires one second after construction and then every second, on a
            // thread-pool thread rather than the UI thread.
            timer = new System.Threading.Timer(OnTimerTick, null, TIMER_TICK_INVERTAL, TIMER_TICK_INVERTAL);            
        }

        #endregion 

        #region Public Methods

        /// <summary>
        /// Singleton instance
        /// </summary>
        public static RapidHitProtector Instance
        {
            get
            {
                if (instance == null) // If not instantiated  
                {
                    lock (lockObj)  // lock the object so that only one thread creates the instance  
                    {
                        // Checked again inside the lock, because another thread may have created
                        // the instance while this one waited.
                        if (instance == null)
                        {
                            instance = new RapidHitProtector();
                        }
                    }
                }
                return instance;
            }
        }

        public void InitializePostLogin()
        {
            if (AppData.UserPermissionsObj.AllowFullAmountOrders)
            {
                try
                {
                    // Removing the handler before adding it means repeated calls leave only one
                    // subscription.
                    RFSRequestManager.Instance.RFSRequestUpdated -= OnRFSRequestUpdated;
                }
                catch (Exception) { }
                finally
                {
                    RFSRequestManager.Instance.RFSRequestUpdated += OnRFSRequestUpdated;
                }
            }
        }

        public void Dispose()
        {
            disabledCcyPairsDictionary.Clear();
            if (AppData.UserPermissionsObj.AllowFullAmountOrders)
            {
                // Unsubscribes under the same permission check that InitializePostLogin uses to
                // subscribe.
                RFSRequestManager.Instance.RFSRequestUpdated -= OnRFSRequestUpdated;
            }
            timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            timer.Dispose();
            // A later Instance call gets a new object with an empty dictionary and a new timer.
            // InitializePostLogin must be called again to restore the subscription.
            instance = null;
        }

        /// <summary>
        /// Returns true if enabled, otherwise false
        /// </summary>
        public bool IsTradingEnabled(string CcyPair)
        {
            bool isEnabled = true;  // Default to true
            if (string.IsNullOrEmpty(CcyPair))
                return isEnabled;

            // A pair stays blocked until a tick removes it, so it can still read as blocked for up
            // to about one second after its expiry.
            if (disabledCcyPairsDictionary.ContainsKey(CcyPair))
            {
                isEnabled = false;
            }
            return isEnabled;
        }

        public void DisableTrading(string CcyPair)
        {
            if (string.IsNullOrEmpty(CcyPair))
                return;

            // A pair that is already blocked keeps its first expiry. A repeat call does not extend
            // the block and raises no event.
            if (disabledCcyPairsDictionary.ContainsKey(CcyPair))
                return; // Nothing to do

            lock (lockObj)
            {
                // For example, a pair blocked at time T gets an expiry of T plus 30 seconds. The
                // first tick after that time enables it again.
                disabledCcyPairsDictionary[CcyPair] = DateTime.Now.AddSeconds(DISABLE_TIME);
            }

            // Log it
            MessageLogger.Instance.LogMessage("Rapid Hit Protection: Trading Disabled for " + CcyPair);

            // Notify UI
            NotifyCcypairChange();
        }

        public List<string> GetCcyPairsDisabledForTrading()
        {
            List<string> currencypairs = new List<string>();
            // Returns a copy, so callers cannot change the dictionary through it.
            currencypairs.AddRange(disabledCcyPairsDictionary.Keys);
            return currencypairs;
        }
        #endregion

        #region Private methods
        private void OnRFSRequestUpdated(object sender, RFSRequestUpdateEventArgs e)
        {
            if (e == null || e.RFSRequestObj == null || e.RFSRequestObj.TradeRequest == null)
                return;

            // Only a request that has reached the deal-received state triggers a block.
            if (e.RFSRequestObj.RequestState != RFSRequestStates.DealReceived)
                return;

            // Only disable for Turbo orders!
            if (!e.RFSRequestObj.TurboMode)
                return;

            DisableTrading(e.RFSRequestObj.TradeRequest.CcyPair);            
        }

        private void NotifyCcypairChange()
        {
            if (TradingCcyPairUpdated != null)
            {
                List<string> currencypairs = new List<string>();
                currencypairs.AddRange(disabledCcyPairsDictionary.Keys);

                // Handlers get their own copy of the keys, taken at the moment the event is
                // raised.
                TradingCcyPairUpdated(this, new TradingCcyPairEventArgs() { DisabledCcyPairs = currencypairs });
            }
        }


        private void OnTimerTick(object state)
        {
            // No point in processing if there are no disabled pairs!
            if (disabledCcyPairsDictionary == null || disabledCcyPairsDictionary.Count == 0)
                return;

            try
            {
                DateTime now = DateTime.Now;
                List<string> ccyPairsToEnable = new List<string>();
                // Expired pairs are collected first and removed in a second loop, because removing
                // keys while enumerating the dictionary would throw.
                foreach (string ccyPair in disabledCcyPairsDictionary.Keys)
                {
                    if (now > disabledCcyPairsDictionary[ccyPair])
                    {
                        ccyPairsToEnable.Add(ccyPair);
                    }
                }

                string ccyPairList = string.Empty;
                if (ccyPairsToEnable.Count > 0)
                {
                    lock (lockObj)
                    {
                        foreach (string ccyPair in ccyPairsToEnable)
                        {
                            if (disabledCcyPairsDictionary.ContainsKey(ccyPair))
                            {
                                disabledCcyPairsDictionary.Remove(ccyPair);
                                // Builds a comma-separated list, such as "A,B,". The trailing
                                // comma is trimmed before logging.
                                ccyPairList += ccyPair + ",";
                            }
                        }                        
                    }

                    // Log it
                    MessageLogger.Instance.LogMessage("Rapid Hit Protection: Trading Enabled for " + ccyPairList.TrimEnd(new char[] { ',' }));
                        
                    // Notify UI
                    NotifyCcypairChange();
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so one failed tick does not stop later
                // ticks.
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at " + "RapidHitProtector.OnTimerTick", ex);
            }
        }        
        #endregion
    }

    /// <summary>
    /// The constructor starts DisabledCcyPairs as an empty list, so it is non-null unless a caller
    /// sets it to null.
    /// </summary>
    public class TradingCcyPairEventArgs: EventArgs
    {
        public TradingCcyPairEventArgs()
        {
            DisabledCcyPairs = new List<String>();
        }

        /// <summary>
        /// Get or Set the list of ccypairs that need to be disabled for trading
        /// </summary>
        public List<string> DisabledCcyPairs { get; set; }
    }
}
