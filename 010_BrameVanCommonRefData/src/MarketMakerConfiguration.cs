/*
 * Keeps the market maker configuration for each currency pair in memory, applies local edits and
 * server pushes to it, writes local edits back to the server and raises events for listeners. Data
 * comes in through Restore (a snapshot), Update (a full configuration), the per-field Update
 * methods, and the GridAPIClient handlers wired by SubscribeForUpdates. Each path compares the old
 * and new values and writes or notifies only when they differ. Server writes run on background
 * tasks. A write that returns false raises its failure event, re-queries the server value and
 * retries once after a timed wait, then disconnects the client. Shared state is
 * marketMakerConfigData, guarded by its own LockObj and by each pair's LockObj, and
 * updateQueryFailList, guarded by queryFailedLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using static BrameVan.Portable.GridAPI.MarketMakerCustomerSpreads;
using BrameVan.Portable.Utils;
using BrameVan.Common.GridAPI;

namespace BrameVan.Common.RefData
{
    /// <summary>
    /// Owns a single MarketMakerConfigData for its whole life. GetConfgiuration hands out the
    /// result of Clone, while GetCcyPairs and GetCcyPairConfigurationDetails hand out the live
    /// objects, so callers of those two see later changes and share the same locks.
    /// </summary>
    public class MarketMakerConfiguration
    {
        #region Variables
        /// <summary>
        /// Set to false by the constructor, and by ValidateWithFXIRefData when no pair survives.
        /// Nothing in this class sets it to true, so the caller that drives Restore decides
        /// success. ValidateWithFXIRefData returns at once while it is false.
        /// </summary>
        public bool RestoreSuccessful { get; set; }
     
        /// <summary>
        /// The single live store of supported pairs and per-pair details. Changes to the whole
        /// collection take its LockObj; field changes inside one pair take that pair's own LockObj.
        /// </summary>
        private MarketMakerConfigData marketMakerConfigData;

        /// <summary>
        /// These three comparers are passed to Enumerable.Except so that "unique in A" means no
        /// item in B that the comparer calls equal, rather than a reference match.
        /// </summary>
        private MarketMakerProviderDataComparer marketMakerProviderDataComparer = new MarketMakerProviderDataComparer();
        private MarketMakerTieredPricesConfigComparer marketMakerTieredPricesConfigComparer = new MarketMakerTieredPricesConfigComparer();
        private MarketMakerCustomerTierSpreadComparer marketMakerCustomerTierSpreadComparer = new MarketMakerCustomerTierSpreadComparer();

        /// <summary>
        /// Requests waiting for a timed retry. The timer callback goes ahead only if its request is
        /// still in this list, so clearing the list (in Restore, in Clear, or when retries run out)
        /// cancels every pending retry.
        /// </summary>
        private List<MarketMakerUpdateQueryFailInfo> updateQueryFailList = new List<MarketMakerUpdateQueryFailInfo>();
        /// <summary>
        /// Decides membership for every Contains call on updateQueryFailList, so two separate
        /// request objects can count as the same pending retry.
        /// </summary>
        private MarketMakerUpdateQueryFailInfoComparer mmUpdateQueryFailInfoComparer = new MarketMakerUpdateQueryFailInfoComparer();

        /// <summary>
        /// Retry callbacks run on thread pool threads while other paths add to and clear the list,
        /// so every access to updateQueryFailList takes this lock.
        /// </summary>
        private object queryFailedLock = new object();
      
        /// <summary>
        /// Compared against RetryAttempt after HandleUpdateQueryFailed has raised it; a failed
        /// query goes on to disconnect once the count is above this value.
        /// </summary>
        private const int MAX_RETRY_ATTEMPT = 1;
        /// <summary>
        /// Used as the timeout of a wait handle that is never signalled, so the retry callback
        /// always fires when this many milliseconds have passed.
        /// </summary>
        private const int RETRY_ATTEMPT_DELAY = 2000; //2 seconds
        #endregion

        #region Events
        #region Configuration Update Event
        /// <summary>
        /// These events carry the affected pairs in MarketMakerConfigUpdateEventArgs. Most are
        /// raised from background tasks, so handlers run off the thread that made the change.
        /// </summary>
        public event EventHandler<MarketMakerConfigUpdateEventArgs> ProvidersUpdated;
        public event EventHandler<MarketMakerConfigUpdateEventArgs> TieredConfigUpdated;
        public event EventHandler<MarketMakerConfigUpdateEventArgs> CorePriceSettingsUpdated;
        /// <summary>
        /// Carries no pair list; listeners read the current list back through GetCcyPairs.
        /// </summary>
        public event EventHandler SelectedCcyPairsUpdated;
        public event EventHandler<MarketMakerConfigUpdateEventArgs> CustomerSpreadSettingsUpdated;
        /// <summary>
        /// Raised for server-driven channel changes and for channel settings fetched by
        /// QueryMissingDetails; local edits through UpdateChannelState push to the server without
        /// raising it.
        /// </summary>
        public event EventHandler<MarketMakerConfigUpdateEventArgs> ChannelStateUpdated;
        #endregion

        #region Query Failed Event
        /// <summary>
        /// Each failure event is raised when the matching GridAPIClient write returns false, before
        /// the re-query starts. They carry plain EventArgs, so a listener is not told which pair
        /// failed.
        /// </summary>
        public event EventHandler ProvidersUpdateFailed;
        public event EventHandler CorePriceSettingsUpdateFailed;
        public event EventHandler TieredPricesConfigUpdateFailed;
        public event EventHandler CustomerSpreadSettingsUpdateFailed;
        public event EventHandler ChannelStateUpdateFailed;
        public event EventHandler SelectedCcyPairsUpdateFailed;
        #endregion
        #endregion

        #region Constructors
        /// <summary>
        /// Starts with an empty store and RestoreSuccessful false; nothing reaches the server until
        /// one of the update paths runs.
        /// </summary>
        public MarketMakerConfiguration()
        {
            marketMakerConfigData = new MarketMakerConfigData();
            RestoreSuccessful = false;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Replaces the whole store with the given snapshot. Entries are copied one by one into the
        /// existing marketMakerConfigData rather than swapping the object, so references held by
        /// callers to the store stay valid.
        /// </summary>
        public void Restore(MarketMakerConfigData MarketMakerConfigDataObj)
        {
            // Clearing the list cancels any timed retries left from an earlier session, because
            // their callbacks check membership before querying.
            updateQueryFailList.Clear();

            Dictionary<string, MarketMakerCcyPairConfigDetails> customerConfigDetails = MarketMakerConfigDataObj.CcyPairsConfigDetails;
            lock (marketMakerConfigData.LockObj)
            {
                // The store is cleared inside the lock before the copy. SupportedCcyPairs is then
                // extended with AddRange, not replaced, so this step depends on Clear emptying
                // that list.
                marketMakerConfigData.Clear();

                // Indexer assignment rather than Add, so a key that is already present is
                // overwritten instead of throwing.
                foreach (KeyValuePair<String, MarketMakerCcyPairConfigDetails> entry in MarketMakerConfigDataObj.CcyPairsConfigDetails)
                {
                    marketMakerConfigData.CcyPairsConfigDetails[entry.Key] = entry.Value;
                }
                // The supported list is taken as given; it is not checked against the detail keys
                // here, which ValidateWithFXIRefData later relies on.
                marketMakerConfigData.SupportedCcyPairs.AddRange(MarketMakerConfigDataObj.SupportedCcyPairs);
            }
        }

        /// <summary>
        /// Checks the restored configuration against the FX reference data in two passes: first
        /// pairs missing from CurrencyPairList are removed, then each remaining pair's providers
        /// are checked. Pairs left with an empty provider list are removed, and if none remain the
        /// restore counts as failed.
        /// </summary>
        public void ValidateWithFXIRefData()
        {
            // Skipping when the restore did not succeed avoids logging and dropping entries from a
            // store that is not meant to be used.
            if (!RestoreSuccessful)
                return;

            //validate selected ccypairs
            List<string> invalidCcyPairs = ValidateCcyPairs(marketMakerConfigData.SupportedCcyPairs);
            // ValidateCcyPairs returns null for a null or empty input, which is why null is
            // checked before Count.
            if (invalidCcyPairs != null && invalidCcyPairs.Count != 0)
            {
                foreach (string ccypair in invalidCcyPairs)
                {
                    MessageLogger.Instance.LogMessage("MarketMaker: Droping " + ccypair + " from MarketMaker Configuration, Reason: Not found in the reference data.");
                }
                // Done before the provider pass, so the loop below visits only pairs that passed
                // the first check.
                marketMakerConfigData.RemoveCcyPairs(invalidCcyPairs);
            }

            //validate selected providers
            List<string> emptyConfigDetails = new List<string>();//configuration details to be removed
            foreach (string ccyPair in marketMakerConfigData.SupportedCcyPairs)
            {
                // Indexes the dictionary directly, so every supported pair must have a details
                // entry or this throws KeyNotFoundException.
                MarketMakerCcyPairConfigDetails ccyPairConfigDetails = marketMakerConfigData.CcyPairsConfigDetails[ccyPair];
                // The providers reported here are logged but stay in
                // ccyPairConfigDetails.Providers. ValidateProviders instead registers each one as
                // an organization in the reference list.
                List<MarketMakerProviderData> invalidProviders = ValidateProviders(ccyPairConfigDetails.Providers);
                if (invalidProviders != null)
                {
                    foreach (MarketMakerProviderData provider in invalidProviders)
                    {
                        MessageLogger.Instance.LogMessage(String.Format("MarketMaker: Removing '{0}' provider from '{1}'  MarketMaker Configuration, Reason: Not found in the reference data.", provider.Name, ccyPair));
                    }
                }

                // Nothing in this loop shrinks Providers, so this is true only for a pair that had
                // no providers to begin with.
                if (ccyPairConfigDetails.Providers.Count == 0)//there are no valid providers in the Ccypair. drop from the configuration
                {
                    emptyConfigDetails.Add(ccyPair);
                }
            }

            // Removal waits until after the loop because removing from SupportedCcyPairs while
            // foreach enumerates it would throw InvalidOperationException.
            if(emptyConfigDetails.Count !=0)
            {
                foreach (string ccypair in emptyConfigDetails)
                {
                    MessageLogger.Instance.LogMessage("MarketMaker: Droping " + ccypair + " from MarketMaker Configuration, Reason: All configured providers not found in the reference data.");
                }
                marketMakerConfigData.RemoveCcyPairs(emptyConfigDetails);
            }

            // Checked after both passes, so a pair dropped by either pass counts toward an empty
            // result.
            if (marketMakerConfigData.SupportedCcyPairs.Count == 0) //there are no valid ccypairs left. hence consider restore as failed.
            {
                MessageLogger.Instance.LogMessage("MarketMaker: No Valid Market Maker CcyPair found after verifying with reference data.");
                RestoreSuccessful = false;
            }

        }

        /// <summary>
        /// Applies saved user options to the live configuration. The user's selected providers are
        /// moved to the front in the user's order, and stream names that the pair's customer
        /// spreads no longer contain are removed from the user's SelectedStreams. The options
        /// object is changed too, not only the configuration.
        /// </summary>
        public void RestoreUserPreferences()
        {
            Options userOptions = AppData.OptionsObj as Options;
            // Runs once before the per-pair options are read, so every lookup below sees the
            // synchronised options.
            userOptions.ICCOptionsObj.MarketMakerOptionsObj.SyncronizeWithRefData();
            
            MarketMakerCcyPairConfigDetails ccyPairConfigDetails;
            MarketMakerCcyPairOptions ccyPairOptions;

            List<MarketMakerProviderData> userPreferedSortedProvidersList;
            MarketMakerProviderData provider;

            // Walks the detail keys rather than SupportedCcyPairs, so a details entry that is not
            // in the supported list is also reordered.
            foreach(string ccypair in marketMakerConfigData.CcyPairsConfigDetails.Keys)
            {
                ccyPairConfigDetails = marketMakerConfigData.CcyPairsConfigDetails[ccypair];
                ccyPairOptions = userOptions.ICCOptionsObj.MarketMakerOptionsObj.GetCcyPairOptions(ccypair);
                // A pair with no saved options keeps its provider order and stream selection
                // unchanged.
                if (ccyPairOptions != null)
                {
                    lock (ccyPairConfigDetails.LockObj)
                    {
                        // Sort Providers list based on user prefrences
                        if (ccyPairOptions.SelectedProviders.Count != 0)
                        {
                            // Example: Providers [A,B,C] and SelectedProviders [C,X,A] give a
                            // preferred list of [C,A], with X skipped as unconfigured. Providers
                            // shrinks to [B], and the insert yields [C,A,B].
                            userPreferedSortedProvidersList = new List<MarketMakerProviderData>();
                            foreach (string prefrenceProvider in ccyPairOptions.SelectedProviders)
                            {
                                // Providers are matched by Name and the first match is taken; a
                                // second provider with the same name stays where it is.
                                provider = ccyPairConfigDetails.Providers.FirstOrDefault(x => x.Name == prefrenceProvider);
                                if (provider != null)
                                {
                                    userPreferedSortedProvidersList.Add(provider);
                                    // Removed here and put back by InsertRange, so a preferred
                                    // provider does not appear twice.
                                    ccyPairConfigDetails.Providers.Remove(provider);
                                }
                            }

                            if (userPreferedSortedProvidersList.Count != 0)
                            {
                                // Inserting at index 0 puts the preferred providers ahead of the
                                // rest, and the others keep their relative order.
                                ccyPairConfigDetails.Providers.InsertRange(0, userPreferedSortedProvidersList);
                            }
                        }

                        // Remove disabled streams
                        if (ccyPairOptions.SelectedStreams.Count != 0)
                        {
                            // Lazily evaluated; it is read once when Except enumerates it on the
                            // next line.
                            IEnumerable<string> streamsInMMConfig = ccyPairConfigDetails.CustomerSpreads.StreamSpreadsCollection.Select(streamSpread => streamSpread.Name);
                            // ToList builds the result before the loop, because removing from
                            // SelectedStreams while Except is still reading it would throw. Except
                            // yields distinct names, so an obsolete name listed twice is removed
                            // only once.
                            List<string> obsoleteStreams = ccyPairOptions.SelectedStreams.Except(streamsInMMConfig).ToList();
                            foreach (string stream in obsoleteStreams)
                            {
                                ccyPairOptions.SelectedStreams.Remove(stream);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Returns Clone of the store rather than the field itself; how deep that copy goes depends
        /// on Clone.
        /// </summary>
        public MarketMakerConfigData GetConfgiuration()
        {
            return marketMakerConfigData.Clone();
        }

        /// <summary>
        /// Merges a full configuration, such as a fresh download, into the store. If the supported
        /// list differs, it is replaced and pushed to the server. Each listed pair with details is
        /// either diffed field by field (if known) or inserted whole and pushed (if new). Listeners
        /// of newly added pairs are notified, and provider order is saved to user options.
        /// </summary>
        public void Update(MarketMakerConfigData MarketMakerConfigDataObj)
        {
            // Compare treats the lists as equal when the counts match and every current pair
            // appears in the new list, so order is ignored. ["A","B"] and ["B","A"] compare equal,
            // and no replace or push happens.
            bool isListIdentical = Compare(marketMakerConfigData.SupportedCcyPairs, MarketMakerConfigDataObj.SupportedCcyPairs);
            if (!isListIdentical)
            {
                // Replaced in place outside any lock, so other holders of this list reference see
                // the new contents.
                marketMakerConfigData.SupportedCcyPairs.Clear();
                marketMakerConfigData.SupportedCcyPairs.AddRange(MarketMakerConfigDataObj.SupportedCcyPairs);
                // The server push and the UI event run on a background task.
                // NotifyCcyPairsChangeToServer reads SupportedCcyPairs when the task runs, not
                // when it is created.
                new Task(() =>
                {
                    NotifyCcyPairsChangeToServer();
                    NotifyCcyPairsChange();
                }).Start();
            }

            // Collects only pairs inserted fresh; existing pairs notify through the private Update
            // overload instead.
            List<string> updatedCcyPairs = new List<string>();

            // Walks the incoming supported list. Pairs stored locally but absent here are not
            // removed, and incoming details for unlisted pairs are ignored.
            foreach (string ccyPair in MarketMakerConfigDataObj.SupportedCcyPairs)
            {
                Action sendUpdateNotificationsAction = null;
                
                // A listed pair without a details entry gives null and is skipped entirely.
                MarketMakerCcyPairConfigDetails updatedObj = MarketMakerConfigDataObj.CcyPairsConfigDetails.ContainsKey(ccyPair) ? MarketMakerConfigDataObj.CcyPairsConfigDetails[ccyPair] : null;
                if (updatedObj != null)
                {
                    if (marketMakerConfigData.CcyPairsConfigDetails.ContainsKey(ccyPair))
                    {
                        MarketMakerCcyPairConfigDetails currentObj = marketMakerConfigData.CcyPairsConfigDetails[ccyPair];
                        // Goes to the private overload, which works out which categories changed,
                        // applies only those, and pushes each changed category on its own task.
                        Update(currentObj, updatedObj);
                    }
                    else//On fresh login
                    {
                        // Inserting a new key changes the shared dictionary, so it takes the
                        // store-wide lock rather than a pair lock.
                        lock (marketMakerConfigData.LockObj)
                        {
                            // Stores the incoming details object itself, so later edits to it
                            // through the store also change the caller's object.
                            marketMakerConfigData.CcyPairsConfigDetails[ccyPair] = updatedObj;
                            updatedCcyPairs.Add(ccyPair);
                        }

                        // For a new pair, providers, tiered prices and core price are pushed in
                        // that order, then QueryMissingDetails fetches core price, customer
                        // spreads and channel settings from the server. Each push that fails
                        // starts its own retry.
                        sendUpdateNotificationsAction = () =>
                        {
                            NotifyProvidersChangeToServer(updatedObj);
                            NotifyTieredPricesConfigChangeToServer(updatedObj);
                            NotifyCorePriceSettingsChangeToServer(updatedObj);
                            QueryMissingDetails(updatedObj.CcyPair);
                        };

                        // One task per new pair, so pushes for different pairs may overlap and
                        // finish in any order.
                        new Task(sendUpdateNotificationsAction).Start();
                    }
                }
            }
            // Only provider and tiered events are raised here; core price, spread and channel
            // events for new pairs come from QueryMissingDetails once its queries return.
            if (updatedCcyPairs.Count > 0)
            {
                //Refresh Notification
                NotifyProvidersChange(updatedCcyPairs);
                NotifyTieredPricesConfigChange(updatedCcyPairs);
            }

            //Save User Preferences
            SaveUserPreference();
        }

        /// <summary>
        /// Re-applies formatting to the stored values, then tells listeners of every supported pair
        /// that tiered prices changed. Nothing is sent to the server.
        /// </summary>
        public void ApplySettings()
        {
            marketMakerConfigData.ApplyFormatting();
            // Passes the live SupportedCcyPairs list as the event's CcyPairs, so a handler running
            // later on the task sees any changes made to the list in the meantime.
            NotifyTieredPricesConfigChange(marketMakerConfigData.SupportedCcyPairs);
        }

        /// <summary>
        /// Returns the live list, not a copy; any change the caller makes to it changes the store
        /// directly.
        /// </summary>
        public List<string> GetCcyPairs()
        {
            return marketMakerConfigData.SupportedCcyPairs;
        }

        /// <summary>
        /// Returns the live details object for the pair, or null when the pair is not in the store.
        /// </summary>
        public MarketMakerCcyPairConfigDetails GetCcyPairConfigurationDetails(string CcyPair)
        {
            if (!marketMakerConfigData.CcyPairsConfigDetails.ContainsKey(CcyPair))
            {
                return null;
            }
            else
            {
                return marketMakerConfigData.CcyPairsConfigDetails[CcyPair];
            }
        }

        /// <summary>
        /// Applies a provider status change for one pair. Only Status is copied, onto the stored
        /// provider with the same Name. A change is pushed to the server on a background task; no
        /// UI event is raised here.
        /// </summary>
        public void Update(string CcyPair, MarketMakerProviderData ProviderData)
        {
            #region Validations
            // Requests without a pair or provider name are dropped silently, with no log entry.
            if (String.IsNullOrEmpty(CcyPair) || ProviderData == null || String.IsNullOrEmpty(ProviderData.Name))
            {
                return;
            }

            // An unknown pair is logged with the provider name and status, then ignored.
            if (!marketMakerConfigData.CcyPairsConfigDetails.ContainsKey(CcyPair))
            {
                MessageLogger.Instance.LogMessage(String.Format("MarketMaker: Configuration details not found for '{0}', Provider state change ignored: {1}|{2}"
                                                                 , CcyPair, ProviderData.Name, ProviderData.Status));
                return;
            }
            #endregion

            MarketMakerCcyPairConfigDetails ccyPairConfigDetails = marketMakerConfigData.CcyPairsConfigDetails[CcyPair];
            // The first provider with a matching Name is updated; a provider not present is
            // ignored without logging.
            MarketMakerProviderData currentData = ccyPairConfigDetails.Providers.FirstOrDefault(x => x.Name == ProviderData.Name);
            if (currentData != null)
            {
                // Equal statuses produce no push, so repeating the same status costs nothing.
                if (currentData.Status != ProviderData.Status)
                {
                    currentData.Status = ProviderData.Status;
                    Action sendUpdateNotificationsAction = () =>
                    {
                        NotifyProvidersChangeToServer(ccyPairConfigDetails);
                    };

                    // The whole provider list of the pair is sent, not only the provider that
                    // changed.
                    new Task(sendUpdateNotificationsAction).Start();
                }
            }
        }

        /// <summary>
        /// Applies a tiered spread change that arrives keyed by Size. Only Spread is copied, onto
        /// the stored tier with the same Size, and the pair's full tiered settings are pushed. No
        /// UI event is raised.
        /// </summary>
        public void Update(string CcyPair, MarketMakerTieredPricesConfig TieredPricesConfig)
        {
            #region Validations
            // A Size of 0 is rejected here because Size is the lookup key below.
            if (String.IsNullOrEmpty(CcyPair) || TieredPricesConfig == null || TieredPricesConfig.Size == 0)
            {
                return;
            }

            if (!marketMakerConfigData.CcyPairsConfigDetails.ContainsKey(CcyPair))
            {
                MessageLogger.Instance.LogMessage(String.Format("MarketMaker: Configuration details not found for '{0}', Tiered Prices config change ignored: {1}|{2}"
                                                                , CcyPair, TieredPricesConfig.Tier, TieredPricesConfig.Spread));
                return;
            }
            #endregion

            MarketMakerCcyPairConfigDetails ccyPairConfigDetails = marketMakerConfigData.CcyPairsConfigDetails[CcyPair];
            // Matched on Size, not Tier. If no stored tier has this Size, nothing is logged or
            // pushed.
            MarketMakerTieredPricesConfig currentData = ccyPairConfigDetails.CoreTieredPricesSettings.TieredPricesConfigList.FirstOrDefault(x => x.Size == TieredPricesConfig.Size);
            if (currentData != null)
            {
                // No equality check before the write, so a matching Size always pushes, even when
                // Spread is unchanged.
                currentData.Spread = TieredPricesConfig.Spread;
                Action sendUpdateNotificationsAction = () =>
                {
                    NotifyTieredPricesConfigChangeToServer(ccyPairConfigDetails);
                };

                new Task(sendUpdateNotificationsAction).Start();
            }
        }

        /// <summary>
        /// Changes the skewing mode for a pair. The server push and the CorePriceSettingsUpdated
        /// event run together on a background task, and the event is raised whether or not the push
        /// succeeded.
        /// </summary>
        public void UpdateCorePriceSettings(string CcyPair, MarketMakerSkewingModes SkewingMode)
        {

            if (!marketMakerConfigData.CcyPairsConfigDetails.ContainsKey(CcyPair))
            {
                return;
            }

            MarketMakerCcyPairConfigDetails ccyPairConfigDetails = marketMakerConfigData.CcyPairsConfigDetails[CcyPair];
            // The check reads without the pair lock; only the write below is locked.
            if (ccyPairConfigDetails.CorePriceSettings.SkewingMode != SkewingMode)
            {
                // Taken so the write does not overlap with server-driven updates of the same pair,
                // which also hold this lock.
                lock (ccyPairConfigDetails.LockObj)
                {
                    ccyPairConfigDetails.CorePriceSettings.SkewingMode = SkewingMode;
                }

                Action sendUpdateNotificationsAction = () =>
                {
                    NotifyCorePriceSettingsChangeToServer(ccyPairConfigDetails);
                   
                    //Notify change
                    if (CorePriceSettingsUpdated != null)
                    {
                        // Raised after the push call returns; if the push failed, the re-query may
                        // already have started replacing the local value.
                        CorePriceSettingsUpdated(this, new MarketMakerConfigUpdateEventArgs { CcyPairs = new List<string>() { ccyPairConfigDetails.CcyPair } });
                    }
                };

                new Task(sendUpdateNotificationsAction).Start();
            }
        }

        /// <summary>
        /// Changes the skew value for a pair. The write is not done under the pair lock, unlike the
        /// skewing-mode overload. Push and event follow the same task pattern.
        /// </summary>
        public void UpdateCorePriceSettings(string CcyPair, decimal Skew)
        {
            if (!marketMakerConfigData.CcyPairsConfigDetails.ContainsKey(CcyPair))
            {
                return;
            }

            MarketMakerCcyPairConfigDetails ccyPairConfigDetails = marketMakerConfigData.CcyPairsConfigDetails[CcyPair];
            if (ccyPairConfigDetails.CorePriceSettings.Skew != Skew)
            {
                // Only Skew is written; skewing and pricing modes are left as they are.
                ccyPairConfigDetails.CorePriceSettings.Skew = Skew;

                Action sendUpdateNotificationsAction = () =>
                {
                    NotifyCorePriceSettingsChangeToServer(ccyPairConfigDetails);

                    //Notify change
                    if (CorePriceSettingsUpdated != null)
                    {
                        CorePriceSettingsUpdated(this, new MarketMakerConfigUpdateEventArgs { CcyPairs = new List<string>() { ccyPairConfigDetails.CcyPair } });
                    }
                };

                new Task(sendUpdateNotificationsAction).Start();
            }
        }

        /// <summary>
        /// Sets the manual price, but only while the pricing mode is OverridenPrice. Example: with
        /// PricingMode at MarketPrice, a call with 1.2500 is ignored with no log, no push and no
        /// event.
        /// </summary>
        public void UpdateCorePriceSettingsOverridenPrice(string CcyPair, decimal ManualPrice)
        {
            if (!marketMakerConfigData.CcyPairsConfigDetails.ContainsKey(CcyPair))
            {
                return;
            }

            MarketMakerCcyPairConfigDetails ccyPairConfigDetails = marketMakerConfigData.CcyPairsConfigDetails[CcyPair];
            // Both conditions must hold; an equal ManualPrice in OverridenPrice mode also does
            // nothing.
            if ((ccyPairConfigDetails.CorePriceSettings.PricingMode == MarketMakerPricingModes.OverridenPrice) 
                && (ccyPairConfigDetails.CorePriceSettings.ManualPrice != ManualPrice))
            {
                ccyPairConfigDetails.CorePriceSettings.ManualPrice = ManualPrice;
                Action sendUpdateNotificationsAction = () =>
                {
                    NotifyCorePriceSettingsChangeToServer(ccyPairConfigDetails);
                    //Notify change
                    if (CorePriceSettingsUpdated != null)
                    {
                        CorePriceSettingsUpdated(this, new MarketMakerConfigUpdateEventArgs { CcyPairs = new List<string>() { ccyPairConfigDetails.CcyPair } });
                    }
                };

                new Task(sendUpdateNotificationsAction).Start();
            }
        }

        /// <summary>
        /// Switches the pricing mode for a pair. ManualPrice and skew are not reset, so switching
        /// back to a mode restores the values stored before.
        /// </summary>
        public void UpdateCorePriceSettings(string CcyPair, MarketMakerPricingModes MarketMakerPricingMode)
        {
            if (!marketMakerConfigData.CcyPairsConfigDetails.ContainsKey(CcyPair))
            {
                return;
            }

            MarketMakerCcyPairConfigDetails ccyPairConfigDetails = marketMakerConfigData.CcyPairsConfigDetails[CcyPair];
            if (ccyPairConfigDetails.CorePriceSettings.PricingMode != MarketMakerPricingMode)
            {
                ccyPairConfigDetails.CorePriceSettings.PricingMode = MarketMakerPricingMode;
                Action sendUpdateNotificationsAction = () =>
                {
                    NotifyCorePriceSettingsChangeToServer(ccyPairConfigDetails);

                    //Notify change
                    if (CorePriceSettingsUpdated != null)
                    {
                        CorePriceSettingsUpdated(this, new MarketMakerConfigUpdateEventArgs { CcyPairs = new List<string>() { ccyPairConfigDetails.CcyPair } });
                    }
                };

                new Task(sendUpdateNotificationsAction).Start();
            }
        }

        /// <summary>
        /// Sets the single Spread of the tier found by Tier index and pushes the pair's full tiered
        /// settings. An unknown tier is logged and ignored; an equal value does nothing.
        /// </summary>
        public void UpdateTieredPriceSpread(string CcyPair, int Tier, decimal Spread)
        {
            #region validations
            if (!marketMakerConfigData.CcyPairsConfigDetails.ContainsKey(CcyPair))
            {
                return;
            }

            MarketMakerCcyPairConfigDetails ccyPairConfigDetails = marketMakerConfigData.CcyPairsConfigDetails[CcyPair];
            // Looked up by Tier here, while the server-driven overload above looks tiers up by
            // Size.
            MarketMakerTieredPricesConfig tieredPricesConfig = ccyPairConfigDetails.CoreTieredPricesSettings.TieredPricesConfigList.FirstOrDefault(x => x.Tier == Tier);
            if (tieredPricesConfig == null)
            {
                MessageLogger.Instance.LogMessage(String.Format("MarketMaker:TieredPrice Spread update failed. Reason: Configuration not found for CcyPair: '{0}', tier:'{1}'",
                                                                CcyPair, Tier));
                return;
            } 
            #endregion

            // Comparing first avoids a server write and UI event for a value that did not change.
            if (tieredPricesConfig.Spread != Spread)
            {
                tieredPricesConfig.Spread = Spread;

                Action sendUpdateNotificationsAction = () =>
                {
                    NotifyTieredPricesConfigChangeToServer(ccyPairConfigDetails);
                   
                    if (TieredConfigUpdated != null)
                    {
                        TieredConfigUpdated(this, new MarketMakerConfigUpdateEventArgs { CcyPairs = new List<string>() { ccyPairConfigDetails.CcyPair} });
                    }
                };

                new Task(sendUpdateNotificationsAction).Start();
            }
        }


        /// <summary>
        /// Bid or offer variant of the tier spread edit. Only the chosen side is written, under the
        /// pair lock. Example: with IsBid true and Spread equal to BidSpread, neither branch runs,
        /// so nothing is pushed.
        /// </summary>
        public void UpdateTieredPriceSpread(string CcyPair, int Tier, decimal Spread, bool IsBid)
        {
            #region validations
            if (!marketMakerConfigData.CcyPairsConfigDetails.ContainsKey(CcyPair))
            {
                return;
            }

            MarketMakerCcyPairConfigDetails ccyPairConfigDetails = marketMakerConfigData.CcyPairsConfigDetails[CcyPair];
            MarketMakerTieredPricesConfig tieredPricesConfig = ccyPairConfigDetails.CoreTieredPricesSettings.TieredPricesConfigList.FirstOrDefault(x => x.Tier == Tier);
            if (tieredPricesConfig == null)
            {
                MessageLogger.Instance.LogMessage(String.Format("MarketMaker:TieredPrice Spread update failed. Reason: Configuration not found for CcyPair: '{0}', tier:'{1}'",
                                                                CcyPair, Tier));
                return;
            }
            #endregion

            // Set inside the lock and read after it, so the push is decided by what the locked
            // block actually wrote.
            bool isUpdated = false;
            lock (ccyPairConfigDetails.LockObj)
            {
                // With IsBid true the else-if test fails on its !IsBid part, so OfferSpread is
                // never touched by a bid edit.
                if (IsBid && tieredPricesConfig.BidSpread != Spread)
                {
                    tieredPricesConfig.BidSpread = Spread;
                    isUpdated = true;
                }
                else if (!IsBid && tieredPricesConfig.OfferSpread != Spread)
                {
                    tieredPricesConfig.OfferSpread = Spread;
                    isUpdated = true;
                }
            }

            if (isUpdated)
            {
                Action sendUpdateNotificationsAction = () =>
                {
                    NotifyTieredPricesConfigChangeToServer(ccyPairConfigDetails);

                    if (TieredConfigUpdated != null)
                    {
                        TieredConfigUpdated(this, new MarketMakerConfigUpdateEventArgs { CcyPairs = new List<string>() { ccyPairConfigDetails.CcyPair } });
                    }
                };

                new Task(sendUpdateNotificationsAction).Start();
            }
        }

        /// <summary>
        /// Changes the Size of the tier found by Tier index. Size is also the key used by
        /// Update(string, MarketMakerTieredPricesConfig), so later server updates for the old size
        /// no longer find this tier.
        /// </summary>
        public void UpdateTieredPriceSize(string CcyPair, int Tier, decimal TierSize)
        {
            #region validations
            if (!marketMakerConfigData.CcyPairsConfigDetails.ContainsKey(CcyPair))
            {
                return;
            }

            MarketMakerCcyPairConfigDetails ccyPairConfigDetails = marketMakerConfigData.CcyPairsConfigDetails[CcyPair];
            MarketMakerTieredPricesConfig tieredPricesConfig = ccyPairConfigDetails.CoreTieredPricesSettings.TieredPricesConfigList.FirstOrDefault(x => x.Tier == Tier);
            if (tieredPricesConfig == null)
            {
                MessageLogger.Instance.LogMessage(String.Format("MarketMaker:TieredPrice Size update failed. Reason: Configuration not found for CcyPair: '{0}', tier:'{1}'",
                                                                CcyPair, Tier));
                return;
            }
            #endregion

            if (tieredPricesConfig.Size != TierSize)
            {
                // Written without the pair lock, unlike the bid and offer spread overload.
                tieredPricesConfig.Size = TierSize;

                Action sendUpdateNotificationsAction = () =>
                {
                    NotifyTieredPricesConfigChangeToServer(ccyPairConfigDetails);

                    if (TieredConfigUpdated != null)
                    {
                        TieredConfigUpdated(this, new MarketMakerConfigUpdateEventArgs { CcyPairs = new List<string>() { ccyPairConfigDetails.CcyPair } });
                    }
                };

                new Task(sendUpdateNotificationsAction).Start();
            }
        }

        /// <summary>
        /// Edits one side of one tier's customer spread for a stream. When the edited tier is the
        /// one GetLowestTier returns and AdjustTierSpreads is set, every tier with a higher Index
        /// is moved by the same amount on the same side. Example: bid spreads 0.5, 0.8 and 1.2 for
        /// tiers 1 to 3, with tier 1 edited to 0.7, give a delta of 0.2 and values of 1.0 and 1.4
        /// for tiers 2 and 3.
        /// </summary>
        public void UpdateCustomerSpreadsSettings(string CcyPair, string Stream, decimal Spread, bool IsBid, int Tier, bool AdjustTierSpreads = false)
        {
            #region validations
            if (!marketMakerConfigData.CcyPairsConfigDetails.ContainsKey(CcyPair))
            {
                return;
            }

            MarketMakerCcyPairConfigDetails ccyPairConfigDetails = marketMakerConfigData.CcyPairsConfigDetails[CcyPair];
            // A missing or empty stream collection ends the call silently.
            if (ccyPairConfigDetails.CustomerSpreads.StreamSpreadsCollection == null || ccyPairConfigDetails.CustomerSpreads.StreamSpreadsCollection.Count == 0)
            {
                return;
            }

            // Streams are matched by Name; an unknown stream ends the call without a log entry.
            StreamSpreads streamSpreads = ccyPairConfigDetails.CustomerSpreads.StreamSpreadsCollection.FirstOrDefault(x => x.Name == Stream);
            if (streamSpreads == null)
            {
                return;
            }

            // Tiers are matched by Index; only this miss is logged among the early exits.
            TierSpreads tierSpreads = streamSpreads.TierSpreadsCollection.FirstOrDefault(x => x.Index == Tier);
            if (tierSpreads == null)
            {
                MessageLogger.Instance.LogMessage(String.Format("MarkerMaker: Customer Spread Settings update failed for Ccypair: {0} , Stream: {1} , IsBid: {2}, Spread: {3}, Tier: {4}. Reason: TierSpread object not found.", CcyPair, Stream, IsBid, Spread, Tier));
                return;
            }
            #endregion

            // Reads the side being edited so the change can be measured against it.
            decimal customerSpread = IsBid ? tierSpreads.BidSpread : tierSpreads.OfferSpread;
            // An unchanged value returns before any write, so no push or event follows.
            if (customerSpread == Spread)
            {
                return;
            }
            // Worked out before the overwrite below, because the old value is lost once written.
            // Example: 0.5 changed to 0.7 gives 0.2.
            decimal spreadDelta = Spread - customerSpread;
            if (IsBid)
            {
                tierSpreads.BidSpread = Spread;
            }
            else
            {
                tierSpreads.OfferSpread = Spread;
            }

            // The shift to higher tiers applies only when the edited tier is the object
            // GetLowestTier returns; editing any other tier leaves the rest alone.
            TierSpreads lowestTier = streamSpreads.GetLowestTier();
            if (lowestTier == tierSpreads && AdjustTierSpreads)
            {
                foreach( TierSpreads tier in streamSpreads.TierSpreadsCollection)
                {
                    // Only tiers with a higher Index move. Lower tiers, and the other side of
                    // every tier, keep their values.
                    if(tier != tierSpreads && (tier.Index > tierSpreads.Index))
                    {
                        if (IsBid)
                        {
                            tier.BidSpread = tier.BidSpread + spreadDelta;
                        }
                        else
                        {
                            tier.OfferSpread = tier.OfferSpread + spreadDelta;
                        }
                    }
                }
            }

            // The whole customer spread set of the pair is pushed, then
            // CustomerSpreadSettingsUpdated is raised without ForceRefresh, on one background
            // task.
            Action sendUpdateNotificationsAction = () =>
            {
                NotifyCustomerSpreadSettingsChangeToServer(ccyPairConfigDetails);

                if (CustomerSpreadSettingsUpdated != null)
                {
                    CustomerSpreadSettingsUpdated(this, new MarketMakerConfigUpdateEventArgs { CcyPairs = new List<string>() { ccyPairConfigDetails.CcyPair } });
                }
            };

            new Task(sendUpdateNotificationsAction).Start();
        }

        /// <summary>
        /// Sets a channel's workflow state for a pair. "ESP" and "RFS" map to dedicated properties;
        /// any other name changes ChannelStates only if that key already exists, so unknown
        /// channels are ignored rather than added. A change is pushed on a background task with no
        /// UI event.
        /// </summary>
        public void UpdateChannelState(string CcyPair, string Channel, MarketMakerChannelStates ChannelState)
        {
            #region Validations
            if (!marketMakerConfigData.CcyPairsConfigDetails.ContainsKey(CcyPair))
            {
                return;
            }

            MarketMakerCcyPairConfigDetails ccyPairConfigDetails = marketMakerConfigData.CcyPairsConfigDetails[CcyPair];
            // A pair without channel settings cannot hold any state, so the call ends silently.
            if (ccyPairConfigDetails.ChannelSettings == null)
            {
                return;
            }
            #endregion

            MarketMakerChannelSettings channelSettings = ccyPairConfigDetails.ChannelSettings;
            bool isUpdated = false;
            lock (ccyPairConfigDetails.LockObj)
            {
                // Channel names are compared exactly, so "esp" falls through to the ChannelStates
                // lookup.
                if (Channel == "ESP")
                {
                    if (channelSettings.ESPWorkflowState != ChannelState)
                    {
                        channelSettings.ESPWorkflowState = ChannelState;
                        isUpdated = true;
                    }
                }
                else if (Channel == "RFS")
                {
                    if (channelSettings.RFSWorkflowState != ChannelState)
                    {
                        channelSettings.RFSWorkflowState = ChannelState;
                        isUpdated = true;
                    }
                }
                else if (channelSettings.ChannelStates.ContainsKey(Channel) && (channelSettings.ChannelStates[Channel] != ChannelState))
                {
                    channelSettings.ChannelStates[Channel] = ChannelState;
                    isUpdated = true;
                }
            }

            if (isUpdated)
            {
                Action sendUpdateNotificationsAction = () =>
                {
                    // The whole channel settings object is sent; the pair name comes from its
                    // CcyPairName.
                    NotifyChannelStateChangeToServer(channelSettings);
                };

                new Task(sendUpdateNotificationsAction).Start();
            }
        }

        /// <summary>
        /// Saves each pair's provider names, in their current list order, into the user options and
        /// stamps LastModified with UTC ticks. It is called after a full Update and after each
        /// changed provider list from the server.
        /// </summary>
        public void SaveUserPreference()
        {
            #region Validations
            // With no pairs the options are left untouched, so LastModified keeps its old value.
            if (marketMakerConfigData == null || marketMakerConfigData.CcyPairsConfigDetails == null || marketMakerConfigData.CcyPairsConfigDetails.Count == 0)
            {
                return;
            } 
            #endregion

            Options userOptions = AppData.OptionsObj as Options;

            List<string> providers;
            foreach (MarketMakerCcyPairConfigDetails ccyPairConfigDetails in marketMakerConfigData.CcyPairsConfigDetails.Values)
            {
                // The list order is kept, so a provider reorder is saved along with the set.
                providers = ccyPairConfigDetails.Providers.Select(provider => provider.Name).ToList();
                userOptions.ICCOptionsObj.MarketMakerOptionsObj.SaveSelectedProviders(ccyPairConfigDetails.CcyPair, providers);
            }

            // Set once after the loop, not once per pair.
            userOptions.ICCOptionsObj.LastModified = DateTime.UtcNow.Ticks;
        }

        /// <summary>
        /// Empties the store and cancels pending retries. Event handlers, server subscriptions and
        /// RestoreSuccessful are left as they are.
        /// </summary>
        public void Clear()
        {
            marketMakerConfigData.Clear();
            updateQueryFailList.Clear();
        }

        /// <summary>
        /// Wires the six GridAPIClient update events to this instance's handlers. Each handler is
        /// removed first so repeated calls leave one subscription per event instead of adding
        /// another each time.
        /// </summary>
        public void SubscribeForUpdates()
        {
            try
            {
                // Removing a delegate that was never added does nothing on a standard event; any
                // exception here is swallowed by the empty catch.
                GridAPIClient.Instance.MarketMakerCcyPairUpdatesReceived -= OnCcyPairUpdatesReceived;
                GridAPIClient.Instance.MarketMakerProviderDataUpdatesReceived -= OnProviderDataUpdatesReceived;
                GridAPIClient.Instance.MarketMakerCorePriceSettingsUpdateReceived -= OnCorePriceSettingsUpdateReceived;
                GridAPIClient.Instance.MarketMakerTieredPricesUpdateReceived -= OnTieredPricesUpdateReceived;
                GridAPIClient.Instance.MarketMakerCustomerSpreadsUpdateReceived -= OnCustomerSpreadsUpdateReceived;
                GridAPIClient.Instance.MarketMakerChannelUpdateReceived -= OnChannelUpdateReceived; 
            }
            catch (Exception) { }
            finally
            {
                // Placed in finally so the subscriptions are always made, even when a removal
                // above throws.
                GridAPIClient.Instance.MarketMakerCcyPairUpdatesReceived += new MarketMakerCcyPairUpdateEventHandler(OnCcyPairUpdatesReceived);
                GridAPIClient.Instance.MarketMakerProviderDataUpdatesReceived += new MarketMakerProviderDataUpdateEventHandler(OnProviderDataUpdatesReceived);
                GridAPIClient.Instance.MarketMakerCorePriceSettingsUpdateReceived += new MarketMakerCorePriceSettingsUpdateEventHandler(OnCorePriceSettingsUpdateReceived);
                GridAPIClient.Instance.MarketMakerTieredPricesUpdateReceived += new MarketMakerTieredPricesUpdateEventHandler(OnTieredPricesUpdateReceived);
                GridAPIClient.Instance.MarketMakerCustomerSpreadsUpdateReceived += new MarketMakerCustomerSpreadsUpdateEventHandler(OnCustomerSpreadsUpdateReceived);
                GridAPIClient.Instance.MarketMakerChannelUpdateReceived += new MarketMakerChannelUpdateEventHandler(OnChannelUpdateReceived); 
            }
        }
        #endregion

        #region Notification Handlers
        /// <summary>
        /// MethodImplOptions.Synchronized locks this instance for the whole call, so the six
        /// handlers never run at the same time on one object. A slow handler, such as a pair query,
        /// therefore delays the other five.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnCcyPairUpdatesReceived(object sender, MarketMakerCcyPairUpdatesEventArgs e)
        {
            // Null or empty payloads are dropped here, so the Process methods receive a non-empty
            // list or dictionary from this path.
            if (e == null || e.CcyPairsUpdated == null || e.CcyPairsUpdated.Count == 0)
            {
                return;
            }

            ProcessCcyPairUpdateNotification(e.CcyPairsUpdated);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnProviderDataUpdatesReceived(object sender, MarketMakerProviderDataUpdatesEventArgs e)
        {
            if (e == null || e.ProviderUpdates == null || e.ProviderUpdates.Count == 0)
            {
                return;
            }

            ProcessProviderDataUpdateNotification(e.ProviderUpdates);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnCorePriceSettingsUpdateReceived(object sender, MarketMakerCorePriceSettingsUpdateEventArgs e)
        {
            if (e == null || e.CorePriceSettingsUpdates == null || e.CorePriceSettingsUpdates.Count == 0)
            {
                return;
            }

            ProcessCorePriceSettingsUpdateNotification(e.CorePriceSettingsUpdates);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnTieredPricesUpdateReceived(object sender, MarketMakerTieredPricesUpdateEventArgs e)
        {
            if (e == null || e.TieredPricesUpdates == null || e.TieredPricesUpdates.Count == 0)
            {
                return;
            }

            ProcessTieredPricesUpdateNotification(e.TieredPricesUpdates);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnCustomerSpreadsUpdateReceived(object sender, MarketMakerCustomerSpreadsUpdateEventArgs e)
        {
            if (e == null || e.CustomerSpreadsUpdates == null || e.CustomerSpreadsUpdates.Count == 0)
            {
                return;
            }

            ProcessCustomerSpreadsUpdateNotification(e.CustomerSpreadsUpdates);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnChannelUpdateReceived(object sender, MarketMakerChannelUpdateEventArgs e)
        {
            if (e == null || e.ChannelStateUpdates == null || e.ChannelStateUpdates.Count == 0)
            {
                return;
            }

            ProcessChannelUpdateNotification(e.ChannelStateUpdates);
        }

        /// <summary>
        /// Treats the list as the full new set of supported pairs. Invalid pairs are dropped, and
        /// pairs no longer listed are removed. New pairs have their details queried from the server
        /// and are added, then the supported list is rebuilt from the dictionary keys. Listeners
        /// are told once if anything changed. Nothing is pushed back, since the change came from
        /// the server.
        /// </summary>
        private void ProcessCcyPairUpdateNotification(List<string> CcyPairsUpdated)
        {
            if (CcyPairsUpdated == null)
            {
                return;
            }

            try
            {
                // Copied so that removing invalid pairs does not change the caller's list, which
                // may be a query response or event payload.
                List<string> newList = new List<string>(CcyPairsUpdated);
                // An empty list skips validation because ValidateCcyPairs returns null, and the
                // set difference below then removes every current pair.
                List<string> invalidCcyPairs = ValidateCcyPairs(newList);
                if (invalidCcyPairs != null && invalidCcyPairs.Count != 0)
                {
                    foreach (string ccypair in invalidCcyPairs)
                    {
                        newList.Remove(ccypair);
                    }

                    // A list made only of invalid pairs leaves the configuration as it was, rather
                    // than removing everything.
                    if (newList.Count == 0)//entire list includes invalid ccypairs
                    {
                        return;
                    }
                }
                
                
                // Despite the name, this holds current pairs absent from newList, and they are
                // removed below. Example: current [EURUSD,GBPUSD] and new [GBPUSD,USDJPY] give
                // commonCcyPairs [EURUSD] and newCcyPairs [USDJPY].
                List<string> commonCcyPairs = marketMakerConfigData.SupportedCcyPairs.Except(newList).ToList();
                List<string> newCcyPairs = newList.Except(marketMakerConfigData.SupportedCcyPairs).ToList();

                MarketMakerConfigData queryResult = null;
                if (newCcyPairs != null && newCcyPairs.Count != 0)
                {
                    // The server query runs before the lock is taken, so the network call does not
                    // block other users of the store-wide lock.
                    queryResult = MarketMakerConfigurationHelper.QueryMarketMakerDetails(newCcyPairs);
                }
                bool isUpdated = false;
                lock (marketMakerConfigData.LockObj)
                {
                    if (commonCcyPairs != null && commonCcyPairs.Count != 0)
                    {
                        // Removal alone marks the change; SupportedCcyPairs is then whatever
                        // RemoveCcyPairs leaves.
                        marketMakerConfigData.RemoveCcyPairs(commonCcyPairs);
                        isUpdated = true;
                    }

                    if (queryResult != null && queryResult.CcyPairsConfigDetails != null && queryResult.CcyPairsConfigDetails.Count > 0)
                    {
                        foreach (MarketMakerCcyPairConfigDetails ccyPairConfigDetails in queryResult.CcyPairsConfigDetails.Values)
                        {
                            marketMakerConfigData.CcyPairsConfigDetails[ccyPairConfigDetails.CcyPair] = ccyPairConfigDetails;
                        }
                        // Rebuilt from the dictionary keys only when the query returned details,
                        // so the list takes the dictionary's enumeration order. New pairs whose
                        // query returned nothing are simply not added, and no retry is made.
                        marketMakerConfigData.SupportedCcyPairs.Clear();
                        marketMakerConfigData.SupportedCcyPairs.AddRange(marketMakerConfigData.CcyPairsConfigDetails.Keys);
                        isUpdated = true;
                    }
                }
                if (isUpdated)
                {
                    // Raised on the current thread, unlike the other UI notifications, which go
                    // through tasks.
                    NotifyCcyPairsChange();
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.Errors, "MarketMaker: Exception occured while handling Ccypairs update.", ex);
            }
        }

        /// <summary>
        /// Replaces each known pair's provider list with the server's when the two differ by count
        /// or content, keeping the local order for providers still present. Unknown pairs are
        /// logged and skipped; null lists are skipped. Any exception is logged and ends the whole
        /// batch.
        /// </summary>
        private void ProcessProviderDataUpdateNotification(Dictionary<string, List<MarketMakerProviderData>> ProviderUpdates)
        {
            try
            {
                List<string> updatedCcyPairs = new List<string>();
                foreach (KeyValuePair<string, List<MarketMakerProviderData>> entry in ProviderUpdates)
                {
                    if (entry.Value == null)
                    {
                        continue;
                    }

                    string ccyPair = entry.Key;
                    // A pair not in the store is skipped, so a provider update cannot add a pair.
                    if (!marketMakerConfigData.CcyPairsConfigDetails.ContainsKey(ccyPair))
                    {
                        MessageLogger.Instance.LogMessage("MarketMaker: Provider Data Updates ignored for CcyPair: " + ccyPair);
                        continue;
                    }

                    MarketMakerCcyPairConfigDetails currentCcyPairConfig = marketMakerConfigData.CcyPairsConfigDetails[ccyPair];
                    List<MarketMakerProviderData> currentProviderList = currentCcyPairConfig.Providers;
                    List<MarketMakerProviderData> newProviderList = entry.Value;

                    // Order is ignored here: the same providers in a new order count as identical
                    // and change nothing.
                    bool isListIdentical = Compare(currentProviderList, newProviderList);
                    if (!isListIdentical)
                    {
                        List<string> currentProviders = currentCcyPairConfig.Providers.Select(provider => provider.Name).ToList();
                        // Example: current [A,B,C] and server [C,D,A] give [A,C,D]. Known
                        // providers keep the local order, and D is appended in server order.
                        List<MarketMakerProviderData> sortedProviderList = GetSortedList(newProviderList, currentProviders);

                        // The clear and refill happen under the pair lock, so a reader holding
                        // that lock never sees a half-filled list.
                        lock (currentCcyPairConfig.LockObj)
                        {
                            currentCcyPairConfig.Providers.Clear();
                            currentCcyPairConfig.Providers.AddRange(sortedProviderList);
                        }
                        updatedCcyPairs.Add(ccyPair);

                        //Change User Preference
                        SaveUserPreference();
                    }
                }

                // Called even when nothing changed; NotifyProvidersChange returns at once for an
                // empty list.
                NotifyProvidersChange(updatedCcyPairs);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.Errors, "MarketMaker: Exception occured while handling liquidity manager update.", ex);
            }
        }

        /// <summary>
        /// Applies server core price settings to known pairs whose settings differ under the
        /// mode-aware Compare, then raises one CorePriceSettingsUpdated for all changed pairs.
        /// </summary>
        private void ProcessCorePriceSettingsUpdateNotification(Dictionary<string, MarketMakerCorePriceSettings> CorePriceSettingsUpdates)
        {
            if (CorePriceSettingsUpdates == null)
            {
                return;
            }

            try
            {
                List<string> updatedCcyPairs = new List<string>();
                foreach (KeyValuePair<string, MarketMakerCorePriceSettings> entry in CorePriceSettingsUpdates)
                {
                    if (entry.Value == null)
                    {
                        continue;
                    }

                    string ccyPair = entry.Key;
                    if (!marketMakerConfigData.CcyPairsConfigDetails.ContainsKey(ccyPair))
                    {
                        MessageLogger.Instance.LogMessage("MarketMaker: Core Price Settings updates ignored for CcyPair: " + ccyPair);
                        continue;
                    }

                    MarketMakerCcyPairConfigDetails currentCcyPairConfig = marketMakerConfigData.CcyPairsConfigDetails[ccyPair];
                    MarketMakerCorePriceSettings currentSettings = currentCcyPairConfig.CorePriceSettings;
                    MarketMakerCorePriceSettings newSettings = entry.Value;

                    // Only fields relevant to the mode are compared. Example: both sides on
                    // MarketPrice with a skewing mode other than ManualPrice but different Skew
                    // values compare identical, so the new Skew is not applied.
                    bool isIdentical = Compare(currentSettings, newSettings);
                    if (!isIdentical)
                    {
                        lock (currentCcyPairConfig.LockObj)
                        {
                             // The whole settings object goes through the details object's own
                             // update method, not the AggregationStrategy-only copy used by the
                             // private Update overload.
                             currentCcyPairConfig.UpdateCorePriceSettings(newSettings);
                        }
                        updatedCcyPairs.Add(ccyPair);
                    }
                }

                // One event for every pair changed in this batch; nothing is raised when none
                // changed.
                NotifyCorePriceSettingsChange(updatedCcyPairs);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.Errors, "MarketMaker: Exception occured while handling core price settings update.", ex);
            }
        }

        /// <summary>
        /// Same pattern for tiered settings: skip null or unknown entries, replace those that
        /// differ under Compare, and raise one TieredConfigUpdated for the batch.
        /// </summary>
        private void ProcessTieredPricesUpdateNotification(Dictionary<string, MarketMakerCoreTieredPricesSettings> TieredPricesUpdates)
        {
            if (TieredPricesUpdates == null)
            {
                return;
            }

            try
            {
                List<string> updatedCcyPairs = new List<string>();
                foreach (KeyValuePair<string, MarketMakerCoreTieredPricesSettings> entry in TieredPricesUpdates)
                {
                    if (entry.Value == null)
                    {
                        continue;
                    }

                    string ccyPair = entry.Key;
                    if (!marketMakerConfigData.CcyPairsConfigDetails.ContainsKey(ccyPair))
                    {
                        MessageLogger.Instance.LogMessage("MarketMaker: Tiered Prices updates ignored for CcyPair: " + ccyPair);
                        continue;
                    }

                    MarketMakerCcyPairConfigDetails currentCcyPairConfig = marketMakerConfigData.CcyPairsConfigDetails[ccyPair];
                    MarketMakerCoreTieredPricesSettings currentSettings = currentCcyPairConfig.CoreTieredPricesSettings;
                    MarketMakerCoreTieredPricesSettings newSettings = entry.Value;

                    // Differs when MinimumSpreadEnabled differs or the tier lists differ by count
                    // or by comparer content; tier order is ignored.
                    bool isIdentical = Compare(currentSettings, newSettings);
                    if (!isIdentical)
                    {
                        lock (currentCcyPairConfig.LockObj)
                        {
                            currentCcyPairConfig.UpdateCoreTieredPriceSettings(newSettings);
                        }
                        updatedCcyPairs.Add(ccyPair);
                    }
                }

                // Raised off-thread through NotifyTieredPricesConfigChange, which ignores an empty
                // list.
                NotifyTieredPricesConfigChange(updatedCcyPairs);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.Errors, "MarketMaker: Exception occured while handling tiered Price settings update.", ex);
            }
        }

        /// <summary>
        /// Same pattern for customer spreads. Streams are matched by name and tiers by the tier
        /// spread comparer.
        /// </summary>
        private void ProcessCustomerSpreadsUpdateNotification(Dictionary<string, MarketMakerCustomerSpreads> CustomerSpreadsUpdates)
        {
            if (CustomerSpreadsUpdates == null)
            {
                return;
            }

            try
            {
                List<string> updatedCcyPairs = new List<string>();
                foreach (KeyValuePair<string, MarketMakerCustomerSpreads> entry in CustomerSpreadsUpdates)
                {
                    if (entry.Value == null)
                    {
                        continue;
                    }

                    string ccyPair = entry.Key;
                    if (!marketMakerConfigData.CcyPairsConfigDetails.ContainsKey(ccyPair))
                    {
                        MessageLogger.Instance.LogMessage("MarketMaker: Tiered Prices updates ignored for CcyPair: " + ccyPair);
                        continue;
                    }

                    MarketMakerCcyPairConfigDetails currentCcyPairConfig = marketMakerConfigData.CcyPairsConfigDetails[ccyPair];
                    MarketMakerCustomerSpreads currentSettings = currentCcyPairConfig.CustomerSpreads;
                    MarketMakerCustomerSpreads newSettings = entry.Value;

                    // Identical means the same number of streams, each of A's streams found by
                    // name in B, and matching tier collections.
                    bool isIdentical = Compare(currentSettings, newSettings);
                    if (!isIdentical)
                    {
                        lock (currentCcyPairConfig.LockObj)
                        {
                            currentCcyPairConfig.UpdateCustomerSpreads(newSettings);
                        }
                        updatedCcyPairs.Add(ccyPair);
                    }
                }

                // ForceRefresh is true here for server-driven changes; QueryMissingDetails passes
                // false for its initial fetch.
                NotifyCustomerSpreadSettingsChange(updatedCcyPairs, true);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.Errors, "MarketMaker: Exception occured while handling customer spread settings update.", ex);
            }
        }

        /// <summary>
        /// Same pattern for channel settings. Differences in the ESP or RFS states or in any keyed
        /// channel state trigger a full replace.
        /// </summary>
        private void ProcessChannelUpdateNotification(Dictionary<string, MarketMakerChannelSettings> ChannelStateUpdates)
        {
            if (ChannelStateUpdates == null)
            {
                return;
            }

            try
            {
                List<string> updatedCcyPairs = new List<string>();
                foreach (KeyValuePair<string, MarketMakerChannelSettings> entry in ChannelStateUpdates)
                {
                    if (entry.Value == null)
                    {
                        continue;
                    }

                    string ccyPair = entry.Key;
                    if (!marketMakerConfigData.CcyPairsConfigDetails.ContainsKey(ccyPair))
                    {
                        MessageLogger.Instance.LogMessage("MarketMaker: Channel State updates ignored for CcyPair: " + ccyPair);
                        continue;
                    }

                    MarketMakerCcyPairConfigDetails currentCcyPairConfig = marketMakerConfigData.CcyPairsConfigDetails[ccyPair];
                    MarketMakerChannelSettings currentSettings = currentCcyPairConfig.ChannelSettings;
                    MarketMakerChannelSettings newSettings = entry.Value;

                    // Differs on count of keyed states, the ESP or RFS workflow state, a missing
                    // key, or a different value for a key.
                    bool isIdentical = Compare(currentSettings, newSettings);
                    if (!isIdentical)
                    {
                        lock (currentCcyPairConfig.LockObj)
                        {
                            currentCcyPairConfig.UpdateChannelSettings(newSettings);
                        }
                        updatedCcyPairs.Add(ccyPair);
                    }
                }

                // A single ChannelStateUpdated covers every pair changed by this batch.
                NotifyChannelStateChange(updatedCcyPairs);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.Errors, "MarketMaker: Exception occured while handling channel state settings update.", ex);
            }
        }

        /// <summary>
        /// Fills in server-side settings for a pair just added by a full Update, running on that
        /// Update's background task. Core price, customer spreads and channel settings are queried
        /// outside the lock, applied under the pair lock, and announced to listeners. When the
        /// server has no core price settings, the local ones are pushed to it instead.
        /// </summary>
        private void QueryMissingDetails(string CcyPair)
        {
            // The three queries run one after another before any lock is taken.
            MarketMakerCorePriceSettings queryCorePriceSettings = MarketMakerConfigurationHelper.GetCorePriceSettings(CcyPair);
            MarketMakerCustomerSpreads queryCustomerSpread = MarketMakerConfigurationHelper.GetCustomerSpreadDetails(CcyPair);
            List<string> ccyPairList = new List<string> { CcyPair };
            Dictionary<string, MarketMakerChannelSettings> queryChannelSettings = MarketMakerConfigurationHelper.GetChannelSettings(ccyPairList);

            // Indexes directly, so the pair must still be in the store when this task runs; if it
            // was removed in the meantime this throws KeyNotFoundException.
            MarketMakerCcyPairConfigDetails configDetails = marketMakerConfigData.CcyPairsConfigDetails[CcyPair];
            bool isCorePriceSettingsUpdated = false, isCustomerSpreadsUpdated = false, isChannelSettingsUpdated = false;
            // All three results are applied under one hold of the pair lock, so a reader holding
            // that lock sees them change together.
            lock (configDetails.LockObj)
            {
                if (queryCorePriceSettings != null)
                {
                    configDetails.UpdateCorePriceSettings(queryCorePriceSettings);
                    isCorePriceSettingsUpdated = true;
                }

                // A null result from GetCustomerSpreadDetails or an empty stream
                // collection counts as nothing to apply.
                if (queryCustomerSpread != null && queryCustomerSpread.StreamSpreadsCollection.Count != 0)
                {
                    configDetails.UpdateCustomerSpreads(queryCustomerSpread);
                    isCustomerSpreadsUpdated = true;
                }

                if (queryChannelSettings != null && queryChannelSettings.ContainsKey(CcyPair))
                {
                    configDetails.UpdateChannelSettings(queryChannelSettings[CcyPair]);
                    isChannelSettingsUpdated = true;
                }
            }
            // A null core price query means the server has nothing to apply, so the local settings
            // are sent up; a failure there goes through the usual retry.
            if (queryCorePriceSettings == null)
            {
                NotifyCorePriceSettingsChangeToServer(configDetails);
            }

            // Each event is raised only for the categories actually applied, each on its own task,
            // with the single-pair list shared.
            if (isCorePriceSettingsUpdated)
            {
                NotifyCorePriceSettingsChange(ccyPairList);
            }

            if (isCustomerSpreadsUpdated)
            {
                NotifyCustomerSpreadSettingsChange(ccyPairList, false);
            }

            if (isChannelSettingsUpdated)
            {
                NotifyChannelStateChange(ccyPairList);
            }
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Reorders Providers so items named in SortOrder come first, in that order, followed by
        /// the rest in their original order. A null or empty argument returns Providers itself
        /// rather than a new list.
        /// </summary>
        private List<MarketMakerProviderData> GetSortedList(List<MarketMakerProviderData> Providers, List<string> SortOrder)
        {
            // Returning the input list means the caller may receive the same list object it passed
            // in.
            if (Providers == null || Providers.Count == 0 || SortOrder == null || SortOrder.Count == 0)
            {
                return Providers;
            }
            
            List<MarketMakerProviderData> sortedList = new List<MarketMakerProviderData>();
            MarketMakerProviderData provider;
            foreach (string providerName in SortOrder)
            {
                // First provider with the name wins; a name in SortOrder with no provider is
                // skipped.
                provider = Providers.FirstOrDefault(x => x.Name == providerName);
                if (provider != null)
                {
                    sortedList.Add(provider);
                }
            }

            // Except uses the type's default equality and yields distinct items; it finds the
            // leftovers because sortedList holds the same instances taken from Providers.
            List<MarketMakerProviderData> remainingProviders = Providers.Except(sortedList).ToList();
            sortedList.AddRange(remainingProviders);

            return sortedList;
        }

        /// <summary>
        /// Returns the pairs missing from the FX options CurrencyPairList, which may be an empty
        /// list, or null when the input is null or empty.
        /// </summary>
        private List<string> ValidateCcyPairs(List<string> CcyPairs)
        {
            if (CcyPairs == null || CcyPairs.Count == 0)
            {
                return null;
            }
            Options userOptions = AppData.OptionsObj as Options;
            // Contains on the reference list is an exact, case-sensitive string match for string
            // lists.
            List<string> invalidCcyPairs = CcyPairs.Where(ccyPair => !userOptions.FXIOptionsObj.CurrencyPairList.Contains(ccyPair)).ToList();
            return invalidCcyPairs;
        }

        /// <summary>
        /// Finds providers whose Name matches no organization ShortName in the reference list, adds
        /// each of them as a new organization (name copied into all three name fields, RFS
        /// enabled), and returns them. After one call those names are found on the next check.
        /// </summary>
        private List<MarketMakerProviderData> ValidateProviders(List<MarketMakerProviderData> ProvidersData)
        {
            if (ProvidersData == null || ProvidersData.Count == 0)
            {
                return null;
            }
            
            Options userOptions = AppData.OptionsObj as Options;
            List<MarketMakerProviderData> invalidProviders = new List<MarketMakerProviderData>();

            Organization refDataProvider;
            foreach (MarketMakerProviderData provider in ProvidersData)
            {
                // Matched by ShortName against the provider's Name, exact and case-sensitive.
                refDataProvider = userOptions.FXIOptionsObj.AvailableProviderOrganizarionList.FirstOrDefault(x => x.ShortName == provider.Name);
                if (refDataProvider == null)
                {
                    invalidProviders.Add(provider);
                }
            }

            // Added after the scan, so a name listed twice in ProvidersData is added twice.
            foreach (MarketMakerProviderData provider in invalidProviders)
            {
                userOptions.FXIOptionsObj.AvailableProviderOrganizarionList.Add(new Organization
                {
                    DisplayName = provider.Name,
                    LongName = provider.Name,
                    ShortName = provider.Name,
                    IsRFSEnabled = true
                });
            }

            return invalidProviders;
        }

        /// <summary>
        /// Diffs one stored pair against incoming details and applies each changed category under
        /// the pair lock. PROVIDERS, TIEREDPRICES and CORE_PRICE are then pushed to the server and
        /// announced. PROVIDERS_ORDER is only announced. The CCYPAIR tag has no case and changes
        /// nothing. Example: the same providers in a new order yield only PROVIDERS_ORDER, so the
        /// list is replaced and ProvidersUpdated raised with no server call.
        /// </summary>
        private void Update(MarketMakerCcyPairConfigDetails CurrentConfigDetails, MarketMakerCcyPairConfigDetails NewConfigurationDetails)
        {
            #region Validations
            // The returned list is a new list, so adding to it below does not affect Compare.
            List<string> modifiedMarketMakerConfigDetails = Compare(CurrentConfigDetails, NewConfigurationDetails);
            // AggregationStrategy is checked separately because Compare(details, details) does not
            // look at core price settings at all.
            if (CurrentConfigDetails.CorePriceSettings.AggregationStrategy != NewConfigurationDetails.CorePriceSettings.AggregationStrategy)
            {
                modifiedMarketMakerConfigDetails.Add("CORE_PRICE");
            }
            // Nothing differs, so no lock is taken and no task starts.
            if (modifiedMarketMakerConfigDetails.Count == 0)
            {
                return;
            }  
            #endregion

            // All category writes happen under one hold of the pair lock, before any task reads
            // them.
            lock (CurrentConfigDetails.LockObj)
            {
                foreach (string modifiedDetail in modifiedMarketMakerConfigDetails)
                {
                    switch (modifiedDetail)
                    {
                        // Copies the incoming elements into the existing list object, so holders
                        // of the old list reference see the new providers.
                        case "PROVIDERS":
                            CurrentConfigDetails.Providers.Clear();
                            CurrentConfigDetails.Providers.AddRange(NewConfigurationDetails.Providers);
                            break;
                        // The tier list and MinimumSpreadEnabled are replaced together so a reader
                        // holding the lock does not see one without the other.
                        case "TIEREDPRICES":
                            CurrentConfigDetails.CoreTieredPricesSettings.TieredPricesConfigList.Clear();
                            CurrentConfigDetails.CoreTieredPricesSettings.TieredPricesConfigList.AddRange(NewConfigurationDetails.CoreTieredPricesSettings.TieredPricesConfigList);
                            CurrentConfigDetails.CoreTieredPricesSettings.MinimumSpreadEnabled = NewConfigurationDetails.CoreTieredPricesSettings.MinimumSpreadEnabled;
                            break;
                        // Same replacement as PROVIDERS; only the follow-up below differs, sending
                        // no server write.
                        case "PROVIDERS_ORDER":
                            CurrentConfigDetails.Providers.Clear();
                            CurrentConfigDetails.Providers.AddRange(NewConfigurationDetails.Providers);
                            break;
                        case "CORE_PRICE":
                            CurrentConfigDetails.CorePriceSettings.AggregationStrategy = NewConfigurationDetails.CorePriceSettings.AggregationStrategy;
                            //modifications on skewing mode, skew and manual price is handled on its own
                            break;
                    }
                }
            }

            //Send Update Request to Server
            if (modifiedMarketMakerConfigDetails.Contains("PROVIDERS"))
            {
                // PROVIDERS_ORDER is announced separately below, so a change that carries both
                // tags raises ProvidersUpdated twice.
                Action sendUpdateNotificationsAction = () =>
                {
                    NotifyProvidersChangeToServer(CurrentConfigDetails);

                    if (ProvidersUpdated != null)
                    {
                        ProvidersUpdated(this, new MarketMakerConfigUpdateEventArgs { CcyPairs = new List<string>() { CurrentConfigDetails.CcyPair } });
                    }
                };

                new Task(sendUpdateNotificationsAction).Start();
            }

            //Tiered Prices Update
            if (modifiedMarketMakerConfigDetails.Contains("TIEREDPRICES"))
            {
                Action sendUpdateNotificationsAction = () =>
                {
                    NotifyTieredPricesConfigChangeToServer(CurrentConfigDetails);

                    if (TieredConfigUpdated != null)
                    {
                        TieredConfigUpdated(this, new MarketMakerConfigUpdateEventArgs { CcyPairs = new List<string>() { CurrentConfigDetails.CcyPair } });
                    }
                };

                new Task(sendUpdateNotificationsAction).Start();
            }

            //Core Price Settings Update
            if (modifiedMarketMakerConfigDetails.Contains("CORE_PRICE"))
            {
                Action sendUpdateNotificationsAction = () =>
                {
                    NotifyCorePriceSettingsChangeToServer(CurrentConfigDetails);
                    //Notify change
                    if (CorePriceSettingsUpdated != null)
                    {
                        CorePriceSettingsUpdated(this, new MarketMakerConfigUpdateEventArgs { CcyPairs = new List<string>() { CurrentConfigDetails.CcyPair } });
                    }
                };

                new Task(sendUpdateNotificationsAction).Start();
            }

            //Send info to UI that provider order got change. No need to update server
            if (modifiedMarketMakerConfigDetails.Contains("PROVIDERS_ORDER"))
            {
                // Only the UI is told, because the server is not sent the new order here.
                Action sendUpdateNotificationsAction = () =>
                {
                    if (ProvidersUpdated != null)
                    {
                        ProvidersUpdated(this, new MarketMakerConfigUpdateEventArgs { CcyPairs = new List<string>() { CurrentConfigDetails.CcyPair } });
                    }
                };

                new Task(sendUpdateNotificationsAction).Start();
            }
        }

        /// <summary>
        /// Returns tags naming each differing category of two pair details: CCYPAIR, PROVIDERS,
        /// PROVIDERS_ORDER and TIEREDPRICES. Core price settings are not compared here.
        /// </summary>
        private List<string> Compare(MarketMakerCcyPairConfigDetails A, MarketMakerCcyPairConfigDetails B)
        {
            List<string> modifiedDetails = new List<string>();

            #region CcyPair
            if (A.CcyPair != B.CcyPair)
            {
                modifiedDetails.Add("CCYPAIR");
            } 
            #endregion

            #region Providers
            // The provider Compare ignores order, so an equal set falls to the order check below.
            if (!Compare(A.Providers, B.Providers))
            {
                modifiedDetails.Add("PROVIDERS");
            }
            else
            {
                // Indexing both lists is safe here because the provider Compare returns true only
                // when the counts match.
                for (int indx = 0; indx < A.Providers.Count; indx++)
                {
                    // Order is judged by Name alone, at the first index where the names differ.
                    if (A.Providers[indx].Name != B.Providers[indx].Name)
                    {
                        modifiedDetails.Add("PROVIDERS_ORDER");
                        break;
                    }
                }
            }
            #endregion

            #region Tiered Prices
            // Tiered settings differ on MinimumSpreadEnabled or on tier list count or content.
            if (!Compare(A.CoreTieredPricesSettings, B.CoreTieredPricesSettings))
            {
                modifiedDetails.Add("TIEREDPRICES");
            } 
            #endregion

            #region Providers Configuration
            if (!modifiedDetails.Contains("PROVIDERS"))
            {
                List<MarketMakerProviderData> uniqueProvidersInA = A.Providers.Except(B.Providers, marketMakerProviderDataComparer).ToList();
                if (uniqueProvidersInA != null && uniqueProvidersInA.Count != 0)
                {
                    modifiedDetails.Add("PROVIDERS");
                }
            }
            #endregion

            #region Tiered Price Core Settings
            if (!modifiedDetails.Contains("TIEREDPRICES"))
            {
                List<MarketMakerTieredPricesConfig> uniqueProvidersInA = A.CoreTieredPricesSettings.TieredPricesConfigList.Except(B.CoreTieredPricesSettings.TieredPricesConfigList, marketMakerTieredPricesConfigComparer).ToList();
                if (uniqueProvidersInA != null && uniqueProvidersInA.Count != 0)
                {
                    modifiedDetails.Add("TIEREDPRICES");
                }
            } 
            #endregion

            return modifiedDetails;
        }

        /// <summary>
        /// Treats the lists as equal when counts match and every item of A has a comparer-equal
        /// item in B; order is ignored. The check runs one way only, so [X,X,Y] against [X,Y,Y]
        /// counts as equal.
        /// </summary>
        private bool Compare(List<MarketMakerProviderData> A, List<MarketMakerProviderData> B)
        {
            // The count test catches items present only in B, which the one-way Except would miss.
            if (A.Count != B.Count)
            {
                return false;
            }

            List<MarketMakerProviderData> uniqueProvidersInA = A.Except(B, marketMakerProviderDataComparer).ToList();
            if (uniqueProvidersInA != null && uniqueProvidersInA.Count != 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Compares only the fields that matter for the current modes. Under MarketPrice the
        /// skewing mode is compared, and Skew as well only when that mode is ManualPrice. Under any
        /// other pricing mode ManualPrice is compared. AggregationStrategy is always compared.
        /// </summary>
        private bool Compare(MarketMakerCorePriceSettings A, MarketMakerCorePriceSettings B)
        {
            #region Pricing Mode
            if (A.PricingMode != B.PricingMode) { return false; }
            // Pricing modes already match here, so the branch taken is the same for A and B.
            if (A.PricingMode == MarketMakerPricingModes.MarketPrice)
            {
                #region Skewing Mode
                if (A.SkewingMode != B.SkewingMode) { return false; }
                if (A.SkewingMode == MarketMakerSkewingModes.ManualPrice)
                {
                    if (A.Skew != B.Skew) { return false; }
                } 
                #endregion
            }
            else
            {
                // Outside MarketPrice, skewing mode and Skew differences are ignored.
                if (A.ManualPrice != B.ManualPrice) { return false; }
            } 
            #endregion

            // Checked last, whatever the pricing mode.
            if (A.AggregationStrategy != B.AggregationStrategy) { return false; }

            return true;
        }

        /// <summary>
        /// Differs on MinimumSpreadEnabled first, then on the tier list.
        /// </summary>
        private bool Compare(MarketMakerCoreTieredPricesSettings A, MarketMakerCoreTieredPricesSettings B)
        {
            if (A.MinimumSpreadEnabled != B.MinimumSpreadEnabled)
            {
                return false;
            }

            return Compare(A.TieredPricesConfigList, B.TieredPricesConfigList);
        }

        /// <summary>
        /// Count check plus one-way Except with the tier comparer; order is ignored.
        /// </summary>
        private bool Compare(List<MarketMakerTieredPricesConfig> A, List<MarketMakerTieredPricesConfig> B)
        {
            if (A.Count != B.Count)
            {
                return false;
            }

            //Find unique from A 
            List<MarketMakerTieredPricesConfig> uniqueInA = A.Except(B, marketMakerTieredPricesConfigComparer).ToList();
            if (uniqueInA != null && uniqueInA.Count != 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Equal when both sides have the same number of streams, and each stream of A has a stream
        /// of the same Name in B with the same tier count and comparer-equal tiers.
        /// </summary>
        private bool Compare(MarketMakerCustomerSpreads A, MarketMakerCustomerSpreads B)
        {
            if(A.StreamSpreadsCollection.Count != B.StreamSpreadsCollection.Count)
            {
                return false;
            }

            foreach (StreamSpreads streamSpread in A.StreamSpreadsCollection)
            {
                // The first stream in B with the same Name is the one compared.
                StreamSpreads comparerStreamSpread = B.StreamSpreadsCollection.FirstOrDefault(x => x.Name == streamSpread.Name);
                if (comparerStreamSpread == null)
                {
                    return false;
                }
                if (streamSpread.TierSpreadsCollection.Count != comparerStreamSpread.TierSpreadsCollection.Count)
                {
                    return false;
                }

                // One-way check; with equal tier counts it finds tiers of A that have no match in
                // B.
                List<TierSpreads> uniqueInTierSpreadsA = streamSpread.TierSpreadsCollection.Except(comparerStreamSpread.TierSpreadsCollection, marketMakerCustomerTierSpreadComparer).ToList();
                if (uniqueInTierSpreadsA != null && uniqueInTierSpreadsA.Count != 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The count check lets the key loop below walk only A's keys and still spot a key missing
        /// from B.
        /// </summary>
        private bool Compare(MarketMakerChannelSettings A, MarketMakerChannelSettings B)
        {
            #region Validations
            if (A.ChannelStates.Count != B.ChannelStates.Count)
            {
                return false;
            }

            if (A.ESPWorkflowState != B.ESPWorkflowState)
            {
                return false;
            }

            if (A.RFSWorkflowState != B.RFSWorkflowState)
            {
                return false;
            }
            #endregion

            // Each of A's keys must exist in B with an equal state.
            foreach (string Key in A.ChannelStates.Keys)
            {
                if (!B.ChannelStates.ContainsKey(Key))
                {
                    return false;
                }
                if (A.ChannelStates[Key] != B.ChannelStates[Key])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Order-insensitive comparison of string lists, used for the supported pair list; the
        /// count check covers items present only in B.
        /// </summary>
        private bool Compare(List<string> A, List<string> B)
        {
            if (A.Count != B.Count)
            {
                return false;
            }

            // Except compares strings by value and is case-sensitive.
            List<string> uniqueInA = A.Except(B).ToList();
            if (uniqueInA != null && uniqueInA.Count > 0)
            {
                return false;
            }

            return true;
        }
        #endregion

        #region Notify Changes To Server
        /// <summary>
        /// Sends the current supported pair list to the server. If that returns false it logs the
        /// list, raises SelectedCcyPairsUpdateFailed and starts a re-query of the server's list. A
        /// successful re-query then replaces the local list through
        /// ProcessCcyPairUpdateNotification.
        /// </summary>
        private void NotifyCcyPairsChangeToServer()
        {
            bool status = GridAPIClient.Instance.UpdateMarketMakerCcyPairs(marketMakerConfigData.SupportedCcyPairs);
            if (!status)
            {
                // Builds the log text with a trailing comma; for example [EURUSD, GBPUSD] is
                // logged as "EURUSD,GBPUSD,".
                StringBuilder ccyPairsList = new StringBuilder();
                foreach (string ccyPair in marketMakerConfigData.SupportedCcyPairs)
                {
                    ccyPairsList.Append(ccyPair);
                    ccyPairsList.Append(",");
                }
                MessageLogger.Instance.LogMessage("MarketMaker: CcyPairs update failed." + ccyPairsList.ToString());

                // Raised on the calling thread, which is usually the background task that made the
                // push.
                if (SelectedCcyPairsUpdateFailed != null)
                {
                    SelectedCcyPairsUpdateFailed(this, new EventArgs());
                }

                // Only this request sets RetryAttempt to 0 explicitly; the others leave it at the
                // class default.
                MarketMakerUpdateQueryFailInfo updateQueryFailObj = new MarketMakerUpdateQueryFailInfo
                {
                    MarketMakerModule = MarketMakerModules.CCyPairs,
                    RetryAttempt = 0
                };
                HandleUpdateQueryFailed(updateQueryFailObj);
            }
        }

        /// <summary>
        /// Sends a pair's provider list to the server. On failure it logs, raises
        /// ProvidersUpdateFailed and re-queries the server's provider list. If the re-query
        /// succeeds, the server's list replaces the local one while keeping the local order.
        /// </summary>
        private void NotifyProvidersChangeToServer(MarketMakerCcyPairConfigDetails MarketMakerCcyPairConfigDetailsObj)
        {
            // Reads the live Providers list while the background task runs, so changes made after
            // the task started are included.
            bool status = GridAPIClient.Instance.UpdateMarketMakerProviders(MarketMakerCcyPairConfigDetailsObj.CcyPair, MarketMakerCcyPairConfigDetailsObj.Providers);
            if (!status)
            {
                MessageLogger.Instance.LogMessage("MarketMaker:Providers update failed for CcyPair: " + MarketMakerCcyPairConfigDetailsObj.CcyPair);

                if (ProvidersUpdateFailed != null)
                {
                    ProvidersUpdateFailed(this, new EventArgs());
                }

                //Query for Notification
                MarketMakerUpdateQueryFailInfo updateQueryFailObj = new MarketMakerUpdateQueryFailInfo
                {
                    MarketMakerModule = MarketMakerModules.Providers,
                    CcyPair = MarketMakerCcyPairConfigDetailsObj.CcyPair
                };
                HandleUpdateQueryFailed(updateQueryFailObj);
            }
        }

        /// <summary>
        /// Same failure flow for tiered settings. Only CoreTieredPricesSettings is passed, not the
        /// pair name, while the re-query is keyed by pair.
        /// </summary>
        private void NotifyTieredPricesConfigChangeToServer(MarketMakerCcyPairConfigDetails MarketMakerCcyPairConfigDetailsObj)
        {
            bool status = GridAPIClient.Instance.UpdateMarketMakerTieredPricesConfig(MarketMakerCcyPairConfigDetailsObj.CoreTieredPricesSettings);
            if (!status)
            {
                MessageLogger.Instance.LogMessage("MarketMaker:Tiered Prices Config update failed for CcyPair: " + MarketMakerCcyPairConfigDetailsObj.CcyPair);

                if (TieredPricesConfigUpdateFailed != null)
                {
                    TieredPricesConfigUpdateFailed(this, new EventArgs());
                }

                //Query for Notification
                MarketMakerUpdateQueryFailInfo updateQueryFailObj = new MarketMakerUpdateQueryFailInfo
                {
                    MarketMakerModule = MarketMakerModules.TieredPrices,
                    CcyPair = MarketMakerCcyPairConfigDetailsObj.CcyPair
                };
                HandleUpdateQueryFailed(updateQueryFailObj);
            }
        }

        /// <summary>
        /// Same failure flow for core price settings. A successful re-query applies the server
        /// values only where the mode-aware Compare finds a difference.
        /// </summary>
        private void NotifyCorePriceSettingsChangeToServer(MarketMakerCcyPairConfigDetails MarketMakerCcyPairConfigDetailsObj)
        {
            bool status = GridAPIClient.Instance.UpdateMarketMakerCorePriceSettings(MarketMakerCcyPairConfigDetailsObj.CcyPair, MarketMakerCcyPairConfigDetailsObj.CorePriceSettings);
            if (!status)
            {
                MessageLogger.Instance.LogMessage("MarketMaker:Core Price Config update failed for CcyPair: " + MarketMakerCcyPairConfigDetailsObj.CcyPair);

                if (CorePriceSettingsUpdateFailed != null)
                {
                    CorePriceSettingsUpdateFailed(this, new EventArgs());
                }

                //Query for Notification
                MarketMakerUpdateQueryFailInfo updateQueryFailObj = new MarketMakerUpdateQueryFailInfo
                {
                    MarketMakerModule = MarketMakerModules.CorePrice,
                    CcyPair = MarketMakerCcyPairConfigDetailsObj.CcyPair
                };
                HandleUpdateQueryFailed(updateQueryFailObj);
            }
        }

        /// <summary>
        /// Same failure flow for customer spreads; a successful re-query raises the UI event with
        /// ForceRefresh set.
        /// </summary>
        private void NotifyCustomerSpreadSettingsChangeToServer(MarketMakerCcyPairConfigDetails MarketMakerCcyPairConfigDetailsObj)
        {
            bool status = GridAPIClient.Instance.UpdateMarketMakerCustomerSpreads(MarketMakerCcyPairConfigDetailsObj.CcyPair, MarketMakerCcyPairConfigDetailsObj.CustomerSpreads);
            if (!status)
            {
                MessageLogger.Instance.LogMessage("MarketMaker:Customer Spreads Config update failed for CcyPair: " + MarketMakerCcyPairConfigDetailsObj.CcyPair);

                if (CustomerSpreadSettingsUpdateFailed != null)
                {
                    CustomerSpreadSettingsUpdateFailed(this, new EventArgs());
                }

                //Query for Notification
                MarketMakerUpdateQueryFailInfo updateQueryFailObj = new MarketMakerUpdateQueryFailInfo
                {
                    MarketMakerModule = MarketMakerModules.CustomerSpreads,
                    CcyPair = MarketMakerCcyPairConfigDetailsObj.CcyPair
                };
                HandleUpdateQueryFailed(updateQueryFailObj);
            }
        }

        /// <summary>
        /// Same failure flow for channel settings; the pair name comes from the settings object's
        /// CcyPairName.
        /// </summary>
        private void NotifyChannelStateChangeToServer(MarketMakerChannelSettings MarketMakerChannelSettingsObj)
        {
            bool status = GridAPIClient.Instance.UpdateMarketMakerChannelSettings(MarketMakerChannelSettingsObj.CcyPairName, MarketMakerChannelSettingsObj);
            if (!status)
            {
                MessageLogger.Instance.LogMessage("MarketMaker:Channel Config update failed for CcyPair: " + MarketMakerChannelSettingsObj.CcyPairName);

                if (ChannelStateUpdateFailed != null)
                {
                    ChannelStateUpdateFailed(this, new EventArgs());
                }

                //Query for Notification
                MarketMakerUpdateQueryFailInfo updateQueryFailObj = new MarketMakerUpdateQueryFailInfo
                {
                    MarketMakerModule = MarketMakerModules.ChannelManager,
                    CcyPair = MarketMakerChannelSettingsObj.CcyPairName
                };
                HandleUpdateQueryFailed(updateQueryFailObj);
            }
        }
        #endregion

        #region Notify Changes To UI
        /// <summary>
        /// Runs synchronously on the caller's thread, which may be a background task or a
        /// GridAPIClient handler.
        /// </summary>
        private void NotifyCcyPairsChange()
        {
            if (SelectedCcyPairsUpdated != null)
            {
                SelectedCcyPairsUpdated(this, new EventArgs());
            }
        }

        /// <summary>
        /// Returns at once for a null or empty list; otherwise raises ProvidersUpdated on a new
        /// task. The event args share the caller's list.
        /// </summary>
        private void NotifyProvidersChange(List<string> CcyPairList)
        {
            if (CcyPairList == null || CcyPairList.Count == 0)
            {
                return;
            }

            new Task(() => 
            {
                if (ProvidersUpdated != null)
                {
                    ProvidersUpdated(this, new MarketMakerConfigUpdateEventArgs { CcyPairs = CcyPairList });
                }
            }).Start();
        }

        /// <summary>
        /// Same task-based pattern for CorePriceSettingsUpdated.
        /// </summary>
        private void NotifyCorePriceSettingsChange(List<string> CcyPairList)
        {
            if (CcyPairList == null || CcyPairList.Count == 0)
            {
                return;
            }

            new Task(() =>
            {
                if (CorePriceSettingsUpdated != null)
                {
                    CorePriceSettingsUpdated(this, new MarketMakerConfigUpdateEventArgs { CcyPairs = CcyPairList });
                }
            }).Start();
        }

        /// <summary>
        /// Same task-based pattern for TieredConfigUpdated.
        /// </summary>
        private void NotifyTieredPricesConfigChange(List<string> CcyPairList)
        {
            if (CcyPairList == null || CcyPairList.Count == 0)
            {
                return;
            }

            new Task(() =>
            {
                if (TieredConfigUpdated != null)
                {
                    TieredConfigUpdated(this, new MarketMakerConfigUpdateEventArgs { CcyPairs = CcyPairList });
                }
            }).Start();
        }

        /// <summary>
        /// Same pattern; ForceUpdate becomes the event's ForceRefresh flag.
        /// </summary>
        private void NotifyCustomerSpreadSettingsChange(List<string> CcyPairList, bool ForceUpdate = false)
        {
            if (CcyPairList == null || CcyPairList.Count == 0)
            {
                return;
            }

            new Task(() =>
            {
                if (CustomerSpreadSettingsUpdated != null)
                {
                    CustomerSpreadSettingsUpdated(this, new MarketMakerConfigUpdateEventArgs { CcyPairs = CcyPairList, ForceRefresh = ForceUpdate });
                }
            }).Start();
        }

        /// <summary>
        /// Same task-based pattern for ChannelStateUpdated.
        /// </summary>
        private void NotifyChannelStateChange(List<string> CcyPairList)
        {
            if (CcyPairList == null || CcyPairList.Count == 0)
            {
                return;
            }

            new Task(() =>
            {
                if (ChannelStateUpdated != null)
                {
                    ChannelStateUpdated(this, new MarketMakerConfigUpdateEventArgs { CcyPairs = CcyPairList });
                }
            }).Start();
        }
        #endregion

        #region Query For Missing CcyPair Details

        /// <summary>
        /// Timer callback with the WaitOrTimerCallback signature. TimeOut is not read, since the
        /// handle is never signalled and only the timeout fires this. The retry goes ahead only if
        /// the request is still in updateQueryFailList, so a Clear, a Restore or a maxed-out retry
        /// cancels it.
        /// </summary>
        private void HandleUpdateQueryFailed(object MarketMakerRetryRequestObj, bool TimeOut)
        {
            if (MarketMakerRetryRequestObj == null)
            {
                return;
            }
            MarketMakerUpdateQueryFailInfo mmUpdateQueryFailInfoObj = MarketMakerRetryRequestObj as MarketMakerUpdateQueryFailInfo;
            if (mmUpdateQueryFailInfoObj == null)
            {
                return;
            }

            lock (queryFailedLock)
            {
                // Matched with mmUpdateQueryFailInfoComparer, so an equal request added by another
                // failure also keeps this retry alive.
                if (!updateQueryFailList.Contains(mmUpdateQueryFailInfoObj, mmUpdateQueryFailInfoComparer))
                {
                    return;
                }
            }
            // Called outside the lock because the query below does network work and may take the
            // lock again itself.
            HandleUpdateQueryFailed(mmUpdateQueryFailInfoObj);
        }

        /// <summary>
        /// Re-queries the server value for the module that failed. A result is fed through the same
        /// Process method used for server pushes, so it is applied only where it differs. A failed
        /// query is retried once after RETRY_ATTEMPT_DELAY and then disconnects the client. A
        /// success removes the request from the pending list.
        /// </summary>
        private void HandleUpdateQueryFailed(MarketMakerUpdateQueryFailInfo MarketMakerRetryRequestObj)
        {
            if (MarketMakerRetryRequestObj == null)
            {
                return;
            }

            string ccypair = MarketMakerRetryRequestObj.CcyPair;
            // Stays true unless a case sets it false; a module value with no case counts as a
            // success.
            bool isQuerySuccess = true;

            switch (MarketMakerRetryRequestObj.MarketMakerModule)
            {
                case MarketMakerModules.CCyPairs:
                    MessageLogger.Instance.LogMessage("MarketMaker: Querying Supported CcyPairs list");
                    // Fetches the full supported list; ccypair is not used for this module.
                    MarketMakerCcyPairQueryResponse supportedCcyPairData = GridAPIClient.Instance.GetMarketMakerCcyPairs();
                    // Both a success flag and a non-null list are required; an empty list counts
                    // as success and removes every local pair.
                    if (supportedCcyPairData.IsSuccessful && supportedCcyPairData.CcyPairList != null)
                    {
                        MessageLogger.Instance.LogMessage("MarketMaker: Supported CcyPairs retrived from server");
                        ProcessCcyPairUpdateNotification(supportedCcyPairData.CcyPairList);
                    }
                    else
                    {
                        isQuerySuccess = false;
                    }
                    break;
                case MarketMakerModules.ChannelManager:
                    MessageLogger.Instance.LogMessage("MarketMaker: Querying Channel Config for CcyPair: " + ccypair);
                    Dictionary<string, MarketMakerChannelSettings> channelSettings = MarketMakerConfigurationHelper.GetChannelSettings(new List<string> { ccypair });
                    // Only null counts as failure; an empty dictionary counts as success and
                    // applies nothing.
                    if (channelSettings == null)
                    {
                        isQuerySuccess = false;
                    }
                    else
                    {
                        MessageLogger.Instance.LogMessage("MarketMaker: '" + ccypair + "' Channel Config retrived from server");
                        ProcessChannelUpdateNotification(channelSettings);
                    }
                    break;
                case MarketMakerModules.CorePrice:
                    MessageLogger.Instance.LogMessage("MarketMaker: Querying Core Price Config for CcyPair: " + ccypair);
                    MarketMakerCorePriceSettings corePriceSettings = MarketMakerConfigurationHelper.GetCorePriceSettings(ccypair);
                    if (corePriceSettings == null)
                    {
                        isQuerySuccess = false;
                    }
                    else
                    {
                        MessageLogger.Instance.LogMessage("MarketMaker: '" + ccypair + "' Core Price Config retrived from server");
                        Dictionary<string, MarketMakerCorePriceSettings> corePricing = new Dictionary<string, MarketMakerCorePriceSettings>();
                        corePricing[ccypair] = corePriceSettings;
                        ProcessCorePriceSettingsUpdateNotification(corePricing);
                    }
                    break;
                case MarketMakerModules.CustomerSpreads:
                    MessageLogger.Instance.LogMessage("MarketMaker: Querying Customer Spread Config for CcyPair: " + ccypair);
                    MarketMakerCustomerSpreads customerSpreads = MarketMakerConfigurationHelper.GetCustomerSpreadDetails(ccypair);
                    if (customerSpreads == null)
                    {
                        isQuerySuccess = false;
                    }
                    else
                    {
                        MessageLogger.Instance.LogMessage("MarketMaker: '" + ccypair + "' Customer Spread Config retrived from server");
                        Dictionary<string, MarketMakerCustomerSpreads> customerSpreadsUpdate = new Dictionary<string, MarketMakerCustomerSpreads>();
                        customerSpreadsUpdate[ccypair] = customerSpreads;
                        ProcessCustomerSpreadsUpdateNotification(customerSpreadsUpdate);
                    }
                    break;
                case MarketMakerModules.Providers:
                    MessageLogger.Instance.LogMessage("MarketMaker: Querying Providers Config for CcyPair: " + ccypair);
                    // A null provider list is a failure; an empty list is passed on, and with a
                    // non-empty local list it empties the pair's providers.
                    List<MarketMakerProviderData> ccyPairProvidersData = MarketMakerConfigurationHelper.GetProviders(ccypair);
                    if (ccyPairProvidersData == null)
                    {
                        isQuerySuccess = false;
                    }
                    else
                    {
                        MessageLogger.Instance.LogMessage("MarketMaker: '" + ccypair + "' Providers Config retrived from server");
                        Dictionary<string, List<MarketMakerProviderData>> providerUpdates = new Dictionary<string, List<MarketMakerProviderData>>();
                        providerUpdates[ccypair] = ccyPairProvidersData;
                        ProcessProviderDataUpdateNotification(providerUpdates);
                    }
                    break;
                case MarketMakerModules.TieredPrices:
                    MessageLogger.Instance.LogMessage("MarketMaker: Querying Tiered Prices Config for CcyPair: " + ccypair);
                    // The tiered query is keyed by pair, while the failed push sent only the
                    // settings object.
                    MarketMakerCoreTieredPricesSettings tieredPriceConfigValue = MarketMakerConfigurationHelper.GetTieredPricesConfig(ccypair);
                    if (tieredPriceConfigValue == null)
                    {
                        isQuerySuccess = false;
                    }
                    else
                    {
                        MessageLogger.Instance.LogMessage("MarketMaker: '" + ccypair + "' Tiered Prices Config retrived from server");
                        Dictionary<string, MarketMakerCoreTieredPricesSettings> tieredPriceConfigUpdate = new Dictionary<string, MarketMakerCoreTieredPricesSettings>();
                        tieredPriceConfigUpdate[ccypair] = tieredPriceConfigValue;
                        ProcessTieredPricesUpdateNotification(tieredPriceConfigUpdate);
                    }
                    break;
            }

            // The counter is raised whether or not the query succeeded. With MAX_RETRY_ATTEMPT =
            // 1, a failed query stops retrying when RetryAttempt is above 1 after
            // this increment. A request starting at 0 reaches 1 on its first failed query and
            // gets one timed retry.
            MarketMakerRetryRequestObj.RetryAttempt++;

            // On failure the request either gets one timed retry or, once past MAX_RETRY_ATTEMPT,
            // ends the session.
            if (!isQuerySuccess)
            {
                MessageLogger.Instance.LogMessage("MarketMaker:Querying " + MarketMakerRetryRequestObj.MarketMakerModule.ToString() + " details failed");

                if (MarketMakerRetryRequestObj.RetryAttempt > MAX_RETRY_ATTEMPT)
                {
                    lock (queryFailedLock)
                    {
                        // Clears every pending request, not only this module's, so other scheduled
                        // retries stop as well before the disconnect.
                        updateQueryFailList.Clear();
                    }

                    MessageLogger.Instance.LogMessage(String.Format("MarketMaker: Error Occured while getting {0} details. Maximum retry attempt reached."
                                                            , MarketMakerRetryRequestObj.MarketMakerModule.ToString()));

                    //Query has failed max retry attempt. Disconnect client
                    GridAPIClient.Instance.DisconnectClientOnMarketMakerError();
                }
                else
                {
                    lock (queryFailedLock)
                    {
                        // Added only once by comparer, so repeated failures for the same module
                        // and pair keep one list entry.
                        if (!updateQueryFailList.Contains(MarketMakerRetryRequestObj, mmUpdateQueryFailInfoComparer))
                        {
                            updateQueryFailList.Add(MarketMakerRetryRequestObj);
                        }
                    }

                    // The event is never set, so the registered wait always ends by timeout;
                    // executeOnlyOnce true means the callback runs a single time.
                    AutoResetEvent are = new AutoResetEvent(false);
                    ThreadPool.RegisterWaitForSingleObject(are, HandleUpdateQueryFailed, MarketMakerRetryRequestObj, RETRY_ATTEMPT_DELAY, true);
                }
                return;
            }
            else
            {
                // Removal uses List.Remove, which matches by the type's default equality, while
                // the Contains check uses mmUpdateQueryFailInfoComparer.
                lock (queryFailedLock)
                {
                    if (updateQueryFailList.Contains(MarketMakerRetryRequestObj, mmUpdateQueryFailInfoComparer))
                    {
                        updateQueryFailList.Remove(MarketMakerRetryRequestObj);
                    }
                }
            }
        } 
        #endregion
    }
}
