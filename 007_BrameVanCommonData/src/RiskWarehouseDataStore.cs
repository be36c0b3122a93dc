/*
 * Keeps one shared store of risk warehouse settings, policy rules per currency pair, a summary and
 * snapshots per pair, all filled from GridAPIClient response events and paced by a background
 * poller. Intialize subscribes the handlers, sets the state to QueryingSettings and requests
 * settings. The settings handler then requests the rules for the active policy, and the rules
 * handler marks the state Connected and wakes the poller. Each poll response after that either
 * updates the data and raises RiskWareHouseDataUpdateAvailable, or, if the version changed or the
 * session was disconnected, clears everything and restarts the settings query. The state and the
 * poller's DisConnected flag are changed together under lockObj.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Finance;
using BrameVan.Portable.Utils;
using System.Runtime.CompilerServices;
using BrameVan.Common.GridAPI;
using BrameVan.Common.RefData;

namespace BrameVan.Common.Data
{
    public class RiskWarehouseDataStore
    {
        /// <summary>
        /// The one store object, created on the first call to GetInstance and kept for the life of
        /// the process.
        /// </summary>
        private static RiskWarehouseDataStore instance;
        /// <summary>
        /// Guards only the creation of the instance; lockObj separately guards the connection
        /// state.
        /// </summary>
        private static object instanceLock = new object();
        /// <summary>
        /// Held while riskWareHouseState and riskWarehousePoller.DisConnected change, so the
        /// poller's interval choice and the store's state move together.
        /// </summary>
        private object lockObj = new object();        
        /// <summary>
        /// Failed poll responses in a row, counted only while Connected, before the session is
        /// declared lost. With 3, the first two failures keep the state Connected and the third
        /// sets it to Disconnected.
        /// </summary>
        private const int MAX_POLLING_FAILURE_COUNT = 3;
        #region Events

        public event EventHandler FormattingUpdated;
        public event EventHandler RiskWarehouseSettingsUpdated;
        public event EventHandler RiskPolicyRulesUpdated;
        public event EventHandler<DataUpdateEventArgs> RiskWareHouseDataUpdateAvailable;
        public event EventHandler RiskWarehouseSessionDisconnected;
        public event EventHandler RiskWarehouseSessionRestored;        
        #endregion

        RiskWarehousePoller riskWarehousePoller;
        RiskWarehouseDataHolder riskWarehouseDataHolder;

        /// <summary>
        /// Reset on every successful poll response and in HandleSettingsChanged, so only
        /// consecutive failures add up.
        /// </summary>
        int pollingFailureCount;
        /// <summary>
        /// Set by ReleaseResources and cleared by Intialize; the two-argument request methods
        /// return without calling the server while it is true.
        /// </summary>
        bool disposed = false;
        /// <summary>
        /// Moves QueryingSettings to Connected once the policy rules arrive, Connected to
        /// Disconnected after failures, and Disconnected back to QueryingSettings on the next
        /// successful poll.
        /// </summary>
        RiskWareHouseStates riskWareHouseState;

        /// <summary>
        /// Private so that callers go through GetInstance; the poller is created here but its
        /// thread starts only in Intialize.
        /// </summary>
        private RiskWarehouseDataStore()
        {           
            riskWarehouseDataHolder = new RiskWarehouseDataHolder();
            riskWarehousePoller = new RiskWarehousePoller();            
        }        

        public static RiskWarehouseDataStore GetInstance()
        {
            if (instance == null)
            {
                // The inner IF test is done to check whether another thread has created the 
                // instance while the current thread was waiting to acquire the lock. 
                // Without the inner test a second instance could be created. 
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new RiskWarehouseDataStore();
                    }
                }
            }

            // Safe to return instance.  
            return instance;            
        }

        /// <summary>
        /// Intialize RiskWarehouseDataStore, Start polling
        /// </summary>
        public void Intialize()
        {
            MessageLogger.Instance.LogMessage("Intializing RiskWarehouseDataStore.");
            // Cleared so the store can be initialized again after ReleaseResources.
            disposed = false;

            // Removing each handler before adding it leaves exactly one subscription per handler
            // even when Intialize runs more than once, because removing a delegate that is not
            // subscribed has no effect. The finally block re-adds the handlers even if a removal
            // throws.
            try
            {
                GridAPIClient.Instance.RiskWarehouseSettingsReceived -= OnRiskWarehouseSettingsReceived;
                GridAPIClient.Instance.RiskPolicyRulesReceived -= OnRiskPolicyRulesReceived;
                GridAPIClient.Instance.RiskWarehouseDataUpdatesReceived -= OnRiskWarehouseDataUpdatesReceived;
            }
            finally
            {
                GridAPIClient.Instance.RiskWarehouseSettingsReceived += OnRiskWarehouseSettingsReceived;
                GridAPIClient.Instance.RiskPolicyRulesReceived += OnRiskPolicyRulesReceived;
                GridAPIClient.Instance.RiskWarehouseDataUpdatesReceived += OnRiskWarehouseDataUpdatesReceived;
            }

            // The state is set before the settings request goes out, so any poll response that
            // arrives before the rules are loaded is ignored. DisConnected false gives the short
            // polling interval.
            lock (lockObj)
            {
                riskWareHouseState = RiskWareHouseStates.QueryingSettings;
                riskWarehousePoller.DisConnected = false;
            }
            GetRiskWarehouseSettings();
            // Start also ends a polling thread that is still running and begins a fresh one.
            riskWarehousePoller.Start();
        }

        /// <summary>
        /// Reformats every rules entry on a separate task so the caller does not wait;
        /// FormattingUpdated is raised on that task's thread once all entries are done.
        /// </summary>
        public void ApplySettings()
        {
            Task task = new Task(() => 
            {
                riskWarehouseDataHolder.ApplyFormatting();
                if (FormattingUpdated != null)
                    FormattingUpdated(this, new EventArgs());
            });
            task.Start();
        }

        /// <summary>
        /// Removes the handlers, empties the data and raises the poller's stop flag; the polling
        /// thread leaves its loop only when it next checks that flag after a wait.
        /// </summary>
        public void ReleaseResources()
        {
            GridAPIClient.Instance.RiskWarehouseSettingsReceived -= OnRiskWarehouseSettingsReceived;
            GridAPIClient.Instance.RiskPolicyRulesReceived -= OnRiskPolicyRulesReceived;
            GridAPIClient.Instance.RiskWarehouseDataUpdatesReceived -= OnRiskWarehouseDataUpdatesReceived;
            riskWarehouseDataHolder.Clear();
            riskWarehousePoller.Disponse();
            disposed = true;
        }

        /// <summary>
        /// Returns null when the pair is null or empty, or when the active policy has no rules for
        /// it.
        /// </summary>
        public CcyPairRiskRulesData GetCcyPairRiskRules(string CcyPair)
        {
            CcyPairRiskRulesData CcyPairRiskRulesObj = null;
            if (!string.IsNullOrEmpty(CcyPair) && riskWarehouseDataHolder.CcyPairRiskRulesDictionary.ContainsKey(CcyPair))
                CcyPairRiskRulesObj = riskWarehouseDataHolder.CcyPairRiskRulesDictionary[CcyPair];
            return CcyPairRiskRulesObj;
        }

        /// <summary>
        /// Always returns a new object carrying the current summary; CcyPairSnapShot stays null
        /// when the pair is empty or has no stored snapshot.
        /// </summary>
        public RiskWarehouseData GetRiskWarehouseData(string CcyPair)
        {
            RiskWarehouseData RiskWarehouseDataObj = new RiskWarehouseData();
            RiskWarehouseDataObj.Summary = riskWarehouseDataHolder.RiskWarehouseSummaryDataObj;
            if (!string.IsNullOrEmpty(CcyPair) && riskWarehouseDataHolder.CcyPairSnapshotDictionary.ContainsKey(CcyPair))
                RiskWarehouseDataObj.CcyPairSnapShot = riskWarehouseDataHolder.CcyPairSnapshotDictionary[CcyPair];
            return RiskWarehouseDataObj;
        }

        public RiskWarehouseSettings GetSettings()
        {
            return riskWarehouseDataHolder.RiskWarehouseSettingsObj;
        }

        /// <summary>
        /// Empties the data only; the subscriptions and the polling thread keep running.
        /// </summary>
        public void Clear()
        {
            riskWarehouseDataHolder.Clear();
        }

        #region Event Handlers
        /// <summary>
        /// Handles each poll response. While settings are being queried it only wakes the poller. A
        /// failed response counts toward disconnection. A version change or a prior disconnect
        /// restarts the settings query. Otherwise the data is stored and listeners are told which
        /// pairs changed.
        /// </summary>
        private void OnRiskWarehouseDataUpdatesReceived(object sender, RiskWarehouseDataUpdatesEventArgs e)
        {
            if (riskWareHouseState == RiskWareHouseStates.QueryingSettings)
            {
                // The poller blocks on this event after each request; without the Set it would
                // never send the next one.
                riskWarehousePoller.AutoResetEventObj.Set();
                return;
            }

            // A failure in the Disconnected state is not counted, because the session is already
            // marked lost.
            if (e == null || !e.RequestSuccessful)      // Request failed
            {
                if (riskWareHouseState == RiskWareHouseStates.Connected)
                {
                    ++pollingFailureCount;
                    if (pollingFailureCount >= MAX_POLLING_FAILURE_COUNT)
                    {
                        lock (lockObj)
                        {
                            riskWareHouseState = RiskWareHouseStates.Disconnected;
                            riskWarehousePoller.DisConnected = true;
                        }
                        if (RiskWarehouseSessionDisconnected != null)
                            RiskWarehouseSessionDisconnected(this, new EventArgs());
                    }
                }
                // The poller is woken even on failure so it retries; once DisConnected is true,
                // its next wait uses the longer interval.
                riskWarehousePoller.AutoResetEventObj.Set();
                return;
            }

            pollingFailureCount = 0;

            // && binds tighter than ||, so this reads as (a stored version exists and differs) or
            // (state is Disconnected). An empty stored version, at start or after Clear, is
            // accepted without a reload. A stored "A" against an incoming "B" triggers a reload.
            if (!string.IsNullOrEmpty(riskWarehouseDataHolder.Version) 
                    && riskWarehouseDataHolder.Version != e.RiskWarehouseAggregateDataObj.Version
                    || riskWareHouseState == RiskWareHouseStates.Disconnected)
            {
                MessageLogger.Instance.LogMessage("RiskWarehouse settings changed (Old version|New version|RiskWareHouseState):  "
                    + riskWarehouseDataHolder.Version + "|"
                    + e.RiskWarehouseAggregateDataObj.Version + "|" + riskWareHouseState.ToString());
                // The data in this response is discarded; snapshots are taken again only after the
                // new settings and rules are loaded.
                HandleSettingsChanged();
            }
            else
            {
                // The poller is released before Update runs, so the next request's timing does not
                // wait for the update work.
                riskWarehousePoller.AutoResetEventObj.Set();         // Signal polling thread to get next snapshot
                List<string> updatedCcyPairList = Update(e.RiskWarehouseAggregateDataObj);
                // Raised on whichever thread delivered the response, after Update has finished.
                if (RiskWareHouseDataUpdateAvailable != null)
                    RiskWareHouseDataUpdateAvailable(this, new DataUpdateEventArgs() { UpdatedCcyPairs = updatedCcyPairList });
            }
        }     
     
        /// <summary>
        /// Handles the settings response: on success it stores the settings and asks for the rules
        /// of the active policy; on failure it marks the session lost.
        /// </summary>
        private void OnRiskWarehouseSettingsReceived(object sender, RiskWarehouseSettingsEventArgs e)
        {
            if (e == null || !e.RequestSuccessful) 
            {                
                lock (lockObj)
                {
                    riskWareHouseState = RiskWareHouseStates.Disconnected;
                    riskWarehousePoller.DisConnected = true;
                    // The event is raised while lockObj is held, so subscribers run inside the
                    // lock.
                    if (RiskWarehouseSessionDisconnected != null)
                        RiskWarehouseSessionDisconnected(this, new EventArgs());
                }
                MessageLogger.Instance.LogMessage("Getting RiskWarehouseSettings Failed... Riskarehouse state: " + riskWareHouseState.ToString());                
                
                return;
            }

            MessageLogger.Instance.LogMessage("RiskWarehouseSettings Query successfull. Active Policy: " + e.RiskWarehouseSettingsObj.ActivePolicyName);
            riskWarehouseDataHolder.RiskWarehouseSettingsObj = e.RiskWarehouseSettingsObj;
            // The supported pair list is replaced by the sorted list that
            // FXIOptions.GetSortedCcyPairList returns.
            riskWarehouseDataHolder.RiskWarehouseSettingsObj.SupportedCcyPairs = FXIOptions.GetSortedCcyPairList(riskWarehouseDataHolder.RiskWarehouseSettingsObj.SupportedCcyPairs);
            // Continues the startup chain, which finishes in OnRiskPolicyRulesReceived.
            GridAPIClient.Instance.GetRiskPolicyRules(riskWarehouseDataHolder.RiskWarehouseSettingsObj.ActivePolicyName);

            // Raised before the rules arrive, so listeners may find the rules dictionary empty or
            // still holding earlier entries.
            if (RiskWarehouseSettingsUpdated != null)
                RiskWarehouseSettingsUpdated(this, new EventArgs());
        }

        /// <summary>
        /// Handles the rules response, which is the final step before polling data is accepted
        /// again.
        /// </summary>
        private void OnRiskPolicyRulesReceived(object sender, RiskPolicyRulesEventArgs e)
        {
            if (e == null || !e.RequestSuccessful)        //Request Failed
            {
                lock (lockObj)
                {
                    riskWareHouseState = RiskWareHouseStates.Disconnected;
                    riskWarehousePoller.DisConnected = true;
                    if (RiskWarehouseSessionDisconnected != null)
                        RiskWarehouseSessionDisconnected(this, new EventArgs());
                }
                MessageLogger.Instance.LogMessage("Getting RiskPolicyRules Failed.. Riskarehouse state: " + riskWareHouseState.ToString());

                return;
            }

            MessageLogger.Instance.LogMessage("Active RiskPolicyRules Query successfull.");
            // The dictionary is rebuilt from scratch; if two entries share a pair name, the later
            // one wins.
            riskWarehouseDataHolder.CcyPairRiskRulesDictionary.Clear();
            foreach (CcyPairRiskRules CcyPairRiskRulesObj in e.CcyPairRiskRulesCollectionObj)
                riskWarehouseDataHolder.CcyPairRiskRulesDictionary[CcyPairRiskRulesObj.CcyPairName] = new CcyPairRiskRulesData(CcyPairRiskRulesObj);                     
           
            if (RiskPolicyRulesUpdated != null)
                RiskPolicyRulesUpdated(this, new EventArgs());

            // DisConnected is still true only when the session was lost before, so
            // RiskWarehouseSessionRestored fires on recovery and not on the first connect, since
            // Intialize clears the flag.
            if (riskWarehousePoller.DisConnected)
            {
                if (RiskWarehouseSessionRestored != null)
                    RiskWarehouseSessionRestored(this, new EventArgs());
            }
            // Only from here on do poll responses update the data instead of being ignored.
            lock (lockObj)
            {
                riskWarehousePoller.DisConnected = false;
                riskWareHouseState = RiskWareHouseStates.Connected;
            }
            // Releases the poller so the first snapshot request under the new rules can go out.
            riskWarehousePoller.AutoResetEventObj.Set();
        }

        #endregion

        /// <summary>
        /// Synchronized locks the store instance for the whole call, so concurrent responses update
        /// the data one at a time.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private List<string> Update(RiskWarehouseAggregateData RiskWarehouseAggregateDataObj)
        {
            List<string> updates = new List<string>();
            // The summary is replaced by a new object on every update rather than changed in
            // place.
            riskWarehouseDataHolder.RiskWarehouseSummaryDataObj = new RiskWarehouseSummaryData(RiskWarehouseAggregateDataObj.Summary);
            
            foreach (RiskWarehouseSnapshot SnapshotObj in RiskWarehouseAggregateDataObj.RiskWarehouseSnapshotCollection)
            {
                // Snapshots that are null or have no pair name are skipped.
                if (SnapshotObj == null || string.IsNullOrEmpty(SnapshotObj.CcyPairName))
                    continue;

                // Pairs missing from this response keep their earlier snapshots.
                riskWarehouseDataHolder.CcyPairSnapshotDictionary[SnapshotObj.CcyPairName] = new RiskWarehouseSnapshotData(SnapshotObj);

                // A pair that appears twice is listed once, and its later snapshot is the one
                // kept.
                if (!updates.Contains(SnapshotObj.CcyPairName))
                    updates.Add(SnapshotObj.CcyPairName);
            }
            // Stored last, so the next response's version is compared against data that is fully
            // applied.
            riskWarehouseDataHolder.Version = RiskWarehouseAggregateDataObj.Version;

            return updates;
        }

        private void HandleSettingsChanged()
        {
            // The failure count is reset here and on every successful poll.
            pollingFailureCount = 0;
            lock (lockObj)
            {
                riskWareHouseState = RiskWareHouseStates.QueryingSettings;
            }
            // Wakes the poller; its responses are ignored until the state becomes Connected again.
            riskWarehousePoller.AutoResetEventObj.Set();
            // Clearing also empties the version, so the first response after the reload is
            // accepted without another version check.
            riskWarehouseDataHolder.Clear();
            GetRiskWarehouseSettings();
        }

        /// <summary>
        /// Returns without a request once ReleaseResources has run; both parameters are ignored.
        /// </summary>
        private void GetRiskWarehouseSettings(object TradeAckRequestObj, bool TimeOut)
        {
            if (disposed)
                return;
            GetRiskWarehouseSettings();
        }

        private void GetRiskWarehouseSettings()
        {
            GridAPIClient.Instance.GetRiskWarehouseSettings();
        }

        private void GetActiveRiskPolicyRules(object TradeAckRequestObj, bool TimeOut)
        {
            if (disposed)
                return;
            GetActiveRiskPolicyRules();
        }

        /// <summary>
        /// No request is sent while no settings are loaded, because the active policy name comes
        /// from them.
        /// </summary>
        private void GetActiveRiskPolicyRules()
        {
            if (riskWarehouseDataHolder.RiskWarehouseSettingsObj != null)
                GridAPIClient.Instance.GetRiskPolicyRules(riskWarehouseDataHolder.RiskWarehouseSettingsObj.ActivePolicyName);
        }
    }

    /// <summary>
    /// Holds the current settings, rules, summary, snapshots and version for the store. It does no
    /// locking of its own, so callers serialize access.
    /// </summary>
    class RiskWarehouseDataHolder
    {
        RiskWarehouseSummaryData riskWarehouseSummaryData;
        Dictionary<string, RiskWarehouseSnapshotData> ccypairSnapshotDictionary;

        RiskWarehouseSettings riskWarehouseSettings;
        Dictionary<string, CcyPairRiskRulesData> ccyPairRiskRulesDictionary;        

        string version;

        public RiskWarehouseDataHolder()
        {
            riskWarehouseSummaryData = new RiskWarehouseSummaryData();            
            ccypairSnapshotDictionary = new Dictionary<string, RiskWarehouseSnapshotData>();            
            ccyPairRiskRulesDictionary = new Dictionary<string, CcyPairRiskRulesData>();            
        }

        public void ApplyFormatting()
        {
            foreach (CcyPairRiskRulesData CcyPairRiskRulesObj in CcyPairRiskRulesDictionary.Values)
            {
                if (CcyPairRiskRulesObj != null)
                    CcyPairRiskRulesObj.ApplyFormatting();
            }
        }
        /// <summary>
        /// Settings go to null and the version to empty, while the summary becomes a new empty
        /// object instead of null.
        /// </summary>
        public void Clear()
        {
            riskWarehouseSettings = null;                
            ccyPairRiskRulesDictionary.Clear();            
            riskWarehouseSummaryData = new RiskWarehouseSummaryData();            
            ccypairSnapshotDictionary.Clear();            
            version = string.Empty;
        }

        public RiskWarehouseSummaryData RiskWarehouseSummaryDataObj
        {
            get { return riskWarehouseSummaryData; }
            set { riskWarehouseSummaryData = value; }
        }

        public Dictionary<string, RiskWarehouseSnapshotData> CcyPairSnapshotDictionary
        {
            get { return ccypairSnapshotDictionary; }
            set { ccypairSnapshotDictionary = value; }
        }

        public RiskWarehouseSettings RiskWarehouseSettingsObj
        {
            get { return riskWarehouseSettings; }
            set { riskWarehouseSettings = value; }
        }

        public Dictionary<string, CcyPairRiskRulesData> CcyPairRiskRulesDictionary
        {
            get { return ccyPairRiskRulesDictionary; }
            set { ccyPairRiskRulesDictionary = value; }
        }

        public string Version
        {
            get { return version; }
            set { version = value; }
        }
    }

    /// <summary>
    /// Pairs the shared summary with one pair's snapshot, as returned by GetRiskWarehouseData.
    /// </summary>
    public class RiskWarehouseData
    {
        public RiskWarehouseSummaryData Summary { get; set; }
        public RiskWarehouseSnapshotData CcyPairSnapShot { get; set; }
    }

    /// <summary>
    /// Lists the pair names whose snapshots one poll response replaced.
    /// </summary>
    public class DataUpdateEventArgs : EventArgs
    {
        public List<string> UpdatedCcyPairs { get; set; }
    }
}
