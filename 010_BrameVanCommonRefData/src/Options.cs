/*
 * Builds the application's user options object and publishes it in AppData.OptionsObj. Load(true)
 * reads the default options XML into a static field and publishes it. A later Load(false) chooses
 * among several sources in turn: downloaded FXPro options (migrated into the defaults through
 * OptionsMigrationBootstrapper), downloaded user options, the locally saved file, and finally the
 * defaults, using last-modified timestamps to decide between server and local copies.
 * MigrateUserOptions then repairs and adjusts the loaded object in place. Save writes it back to
 * the same local path that GetOptionsFromLocalCache reads. The instance accessors read nested
 * settings and return hard-coded fallbacks when the read throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using System.IO;
using BrameVan.Portable.Serialization;
using BrameVan.Portable.Utils;
using System.Xml.Linq;

namespace BrameVan.Common.RefData
{
    public class Options
    {
        /// <summary>
        /// Assigned only by Load(true), but read by the non-cache Load path, by its final fallback
        /// and by ValidateExectionRanges, so Load(true) has to run before any of them.
        /// </summary>
        private static Options defaultOptions;

        string appVersion;
        string upgradeMessageVersion;
        /// <summary>
        /// Starts as true, so the upgrade message stays on when deserialization does not set this
        /// field.
        /// </summary>
        bool showUpgradeMessage = true;
        ICCOptions iccOptions;
        FXIOptions fxiOptions;
        SystemOptions systemOptions;

        /// <summary>
        /// Not persisted, because the property is marked XmlIgnore; the constructor gives it an
        /// empty list, so the MiFID lookups below return empty results until it is filled.
        /// </summary>
        private List<MifidEntity> mifidEntities;

        /// <summary>
        /// Creates the system options and the MiFID list but leaves the ICC and FXI options null;
        /// the accessor methods below catch the resulting exceptions and fall back to defaults.
        /// </summary>
        public Options()
        {
            systemOptions = new SystemOptions();
            mifidEntities=new List<MifidEntity>();
        }


        /// <summary>
        /// With FromCache set, the return value reports whether the defaults deserialized.
        /// Otherwise it always returns true, and failures are only logged. A
        /// LocalOptionsFileLastModifiedTime of 0 means no local timestamp is known. That turns off
        /// both the local-first check for FXPro options and the timestamp comparison for downloaded
        /// user options.
        /// </summary>
        public static bool Load(bool FromCache, long LocalOptionsFileLastModifiedTime = 0)
        {
            #region From cache - Load user options from Default Options xml file.

            if (FromCache)
            {
                try
                {
                    string defOptionsFilePath = AppData.SystemDirectory + "def_ICCOpt.xml";
                    // The `as` cast turns a result of any other type into null, so Load(true) then
                    // returns false.
                    defaultOptions = SerializationUtils.Instance.DeserializeXML(defOptionsFilePath, typeof(Options)) as Options;
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "BrameVan.Common.RefData.Options.Load(): Exception while deserializing default options", ex);
                }

                // Published even when null, so a failed default load leaves AppData.OptionsObj
                // null.
                AppData.OptionsObj = defaultOptions;

                if (defaultOptions != null)
                    return true;
                else
                    return false;
            }

            #endregion

            try
            {
                object optionsObj = null;

                string userDefOptionsFileName = AppFileInfoHelper.GetUserOptionsFileName();
                string fxProUserOptiontsFileName = AppFileInfoHelper.GetFXProUserOptionsFileName();

                // A non-empty download dictionary that holds neither options file leaves
                // optionsObj null, and the defaults are used below.
                if (AppData.ConfigFilesDownloaded != null && AppData.ConfigFilesDownloaded.Count > 0)
                {
                    // The FXPro file is tested first, so it wins over downloaded user options when
                    // both are present.
                    if (AppData.ConfigFilesDownloaded.ContainsKey(fxProUserOptiontsFileName) &&
                        !string.IsNullOrWhiteSpace(AppData.ConfigFilesDownloaded[fxProUserOptiontsFileName]))
                    {
                        // The local copy is consulted first only when the caller passes a nonzero
                        // timestamp; otherwise the downloaded FXPro file is always migrated.
                        if (LocalOptionsFileLastModifiedTime != 0)
                        {
                            // Check for any latest locally saved user options
                            optionsObj = GetOptionsFromLocalCache();
                        }

                        if (optionsObj == null)
                        {
                            string oldUserOptions = AppData.ConfigFilesDownloaded[fxProUserOptiontsFileName];
                            var oldUserOptionsDoc = XDocument.Parse(oldUserOptions);
                            // The current defaults are serialized to XML so that the migrators can
                            // overwrite selected elements of that document with values from the
                            // FXPro file. Every element the migrators do not touch keeps its
                            // default value.
                            var newerDefaultOptionsString = SerializationUtils.Instance.SerializeAsXML(typeof (Options), defaultOptions);
                            var newerDefaultOptionsDoc = XDocument.Parse(newerDefaultOptionsString);

                            // Migrate the downloaded user options into the default options
                            var bootStrapper = new OptionsMigrationBootstrapper(oldUserOptionsDoc, newerDefaultOptionsDoc);
                            bootStrapper.Run();

                            var migratedOptionsString = newerDefaultOptionsDoc.ToString();

                            // The migrated XML text is encoded as UTF-16 (Encoding.Unicode) and
                            // deserialized from a memory stream. This yields a new Options object,
                            // and the defaultOptions instance itself is left as it was.
                            using (var memStream =
                                new MemoryStream(System.Text.Encoding.Unicode.GetBytes(migratedOptionsString)))
                            {
                                optionsObj = SerializationUtils.Instance.DeserializeXML(memStream, typeof(Options));
                                memStream.Close();
                                if (optionsObj != null)
                                {
                                    MessageLogger.Instance.LogMessage("Migrated FXIPro User Options file is used.");
                                }
                            }
                        }
                        else
                        {
                            MessageLogger.Instance.LogMessage(
                                "User Options from local cache is used. Downloaded FXIPro User Options file is ignored");
                        }
                    }
                    else if (AppData.ConfigFilesDownloaded.ContainsKey(userDefOptionsFileName) &&
                             !string.IsNullOrEmpty(AppData.ConfigFilesDownloaded[userDefOptionsFileName]))
                    {
                        // Check downloaded user options file timestamp
                        byte[] buffer =
                            System.Text.Encoding.Unicode.GetBytes(AppData.ConfigFilesDownloaded[userDefOptionsFileName]);
                        MemoryStream retVal = new MemoryStream(buffer);
                        Options downloadedOptions =
                            SerializationUtils.Instance.DeserializeXML(retVal, typeof(Options)) as Options;

                        // Loaded before the comparison because both branches can use it. It is
                        // either the preferred source, when it is newer, or the donor of
                        // trade-history and permission data, when the download wins.
                        object localOptions = GetOptionsFromLocalCache();

                        #region Compare last modified timestamp

                        // The local copy wins only when all three conditions hold: the download
                        // has a nonzero LastModified, the caller passed a nonzero local time, and
                        // the download is older. Example: download 1000 and local 2000 gives the
                        // local copy. Download 3000 and local 2000 gives the download, and so does
                        // a download LastModified of 0.
                        if (downloadedOptions != null && downloadedOptions.ICCOptionsObj.LastModified != 0 &&
                            LocalOptionsFileLastModifiedTime != 0 &&
                            downloadedOptions.ICCOptionsObj.LastModified < LocalOptionsFileLastModifiedTime)
                        {
                            optionsObj = localOptions;
                            if (optionsObj != null)
                            {
                                MessageLogger.Instance.LogMessage(
                                    "User Options file from local cache is more recent than downloaded options file. User Options file from local cache is used.");
                            }
                            else
                            {
                                // The local file is newer but could not be read, so the downloaded
                                // options are used with their trade-history query metadata
                                // cleared, as there are no local values to carry over.
                                optionsObj = downloadedOptions;
                                downloadedOptions.ResetTradeHistoryCacheMetadata();
                                MessageLogger.Instance.LogMessage(
                                    "Error occured while contrstucting options object from local cache. User Options file downloaded from server is used.");
                            }
                        }
                        else
                        {
                            // The download wins here, but its runtime trade-history and permission
                            // fields are overwritten from the local copy when one loaded; without
                            // a local copy that metadata is reset instead.
                            optionsObj = downloadedOptions;
                            if (localOptions != null && (localOptions is Options))
                            {
                                MessageLogger.Instance.LogMessage("Copying trade history cache details from local options.");
                                UpdateDownloadedOptions(downloadedOptions, localOptions as Options);
                            }
                            else
                            {
                                downloadedOptions.ResetTradeHistoryCacheMetadata();
                            }
                            MessageLogger.Instance.LogMessage("User Options file downloaded from server is used.");
                        }

                        #endregion
                    }
                }
                else
                {
                    // No options were downloaded, try using locally saved user options
                    optionsObj = GetOptionsFromLocalCache();
                    if (optionsObj != null)
                    {
                        MessageLogger.Instance.LogMessage("User Options file from local cache is used.");
                    }
                }
                

                // Reached with null when nothing usable was downloaded or read locally, or when
                // deserializing the migrated XML returned null. The defaultOptions instance itself
                // is then published, not a copy, so later in-place changes such as
                // MigrateUserOptions also alter defaultOptions.
                if (optionsObj == null)
                {
                    // Use default options
                    MessageLogger.Instance.LogMessage("User Options file not found, Using default Options.");
                    optionsObj = defaultOptions;
                }

                // Skipped if anything above throws. In that case AppData.OptionsObj keeps its
                // earlier value, typically the defaults from Load(true), and the method still
                // returns true.
                AppData.OptionsObj = optionsObj;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "BrameVan.Common.RefData.Options.Load(): Exception while deserializing user options", ex);
            }
            return true;
        }

        /// <summary>
        /// Update all the run time cache data downloaded from server with local cache data, so as to have latest data.
        /// </summary>
        /// <param name="DownloadedOptionsObj"></param>
        /// <param name="CachedOptionsObj"></param>
        private static void UpdateDownloadedOptions(Options DownloadedOptionsObj, Options CachedOptionsObj)
        {
            // A null on either side makes this a no-op. Otherwise only the listed fields are taken
            // from the local copy, and every other setting keeps the server value.
            if (DownloadedOptionsObj == null || CachedOptionsObj == null)
                return;

            // The safe-logout and pending-trade query flags come from the local copy, not the
            // server file.
            DownloadedOptionsObj.ICCOptionsObj.SafeLogout = CachedOptionsObj.ICCOptionsObj.SafeLogout;
            DownloadedOptionsObj.ICCOptionsObj.QueryTradeHistoryForPendingTrades = CachedOptionsObj.ICCOptionsObj.QueryTradeHistoryForPendingTrades;

            // data to query and update trade history messages
            DownloadedOptionsObj.SystemOptionsObj.TradeHistoryQueryOptionsObj.LastQueriedFromTradeDate = CachedOptionsObj.SystemOptionsObj.TradeHistoryQueryOptionsObj.LastQueriedFromTradeDate;
            DownloadedOptionsObj.SystemOptionsObj.TradeHistoryQueryOptionsObj.LastQueriedFromValueDate = CachedOptionsObj.SystemOptionsObj.TradeHistoryQueryOptionsObj.LastQueriedFromValueDate;
            DownloadedOptionsObj.SystemOptionsObj.TradeHistoryQueryOptionsObj.LastQueriedToValueDate = CachedOptionsObj.SystemOptionsObj.TradeHistoryQueryOptionsObj.LastQueriedToValueDate;
            DownloadedOptionsObj.SystemOptionsObj.TradeHistoryQueryOptionsObj.LastReceivedMessageTimestamp = CachedOptionsObj.SystemOptionsObj.TradeHistoryQueryOptionsObj.LastReceivedMessageTimestamp;

            // The messages and deals view permissions are also taken from the local copy.
            DownloadedOptionsObj.SystemOptionsObj.UserPermissions.MessagesViewPermission	= CachedOptionsObj.SystemOptionsObj.UserPermissions.MessagesViewPermission;
            DownloadedOptionsObj.SystemOptionsObj.UserPermissions.DealsViewPermission = CachedOptionsObj.SystemOptionsObj.UserPermissions.DealsViewPermission;
        }

        /// <summary>
        /// Try to retrieve user options from recent locally saved user options xml file
        /// </summary>
        /// <returns></returns>
        private static object GetOptionsFromLocalCache()
        {
            object optionsObj = null;
            // Same path that Save writes to. Returns null when the file is absent or when
            // deserialization throws, and the exception is discarded. The result is typed as
            // object, so Load either assigns it directly or checks it with `is` before using it as
            // Options.
            string optionsFileFullPath = AppFileInfoHelper.GetUserOptionsFileFullPath();
            if (File.Exists(optionsFileFullPath))
            {
                try
                {
                    optionsObj = SerializationUtils.Instance.DeserializeXML(optionsFileFullPath, typeof (Options));
                }
                catch (Exception)
                {
                }
            }

            return optionsObj;
        }

        /// <summary>
        /// Operates on whatever Load published, and stops when that is not an Options instance.
        /// Range validation runs first so that an empty COMMON range list is refilled from the
        /// defaults before the expiry loop below walks it.
        /// </summary>
        public static void MigrateUserOptions()
        {
            ValidateExectionRanges();

            Options options = AppData.OptionsObj as Options;

            if (options == null)
                return;

            MessageLogger.Instance.LogMessage("Checking for Options migration.");

            // On every call, switches off the RFS and customer-trade variants of the
            // order-cancellation and order-expiry alerts, whatever the loaded file held.
            options.ICCOptionsObj.NotificationOptionsObj.OrderCancellationAlert.AlertForRFS = false;
            options.ICCOptionsObj.NotificationOptionsObj.OrderExpiryAlert.AlertForRFS = false;
            options.ICCOptionsObj.NotificationOptionsObj.OrderCancellationAlert.AlertForCustomerTrades = false;
            options.ICCOptionsObj.NotificationOptionsObj.OrderExpiryAlert.AlertForCustomerTrades = false;

            //check if COMMON exectution ranges have Expiry not set i.e 0
            foreach (FXIExecutionRangeOptions executionRange in options.FXIOptionsObj.CommonFXICcyPairOptions.PricePanelOptionsObj.FXIExecutionRangeList)
            {
                // COMMON ranges always use the non-metal thresholds. Only an Expiry of 0 is
                // treated as unset, and explicit values are kept. Example: a dealt size of
                // 10,000,000 with Expiry 0 becomes 5.
                if (executionRange != null && executionRange.Expiry == 0)
                {
                    executionRange.Expiry = GetDefaultExpiryBySize(executionRange.DealtSize.AbsoluteDecimalAmount, false);
                }
            }
            
            bool metalCcyPair;

            foreach (FXICcyPairOptions ccyPair in options.FXIOptionsObj.FXICcyPairOptionsList)
            {
                if (ccyPair != null)
                {
                    // The metal check is made once per pair and selects the smaller metal size
                    // thresholds for all of that pair's ranges. Example: a dealt size of 10,000
                    // gets 5 on a metal pair and 3 on any other pair.
                    metalCcyPair = BrameVan.Portable.GlobalData.MetalsRepository.IsMetalPair(ccyPair.CcyPairName);
                    
                    //check if ccy pair exectution ranges have Expiry not set i.e 0
                    foreach (FXIExecutionRangeOptions executionRange in ccyPair.PricePanelOptionsObj.FXIExecutionRangeList)
                    {
                        if (executionRange != null && executionRange.Expiry == 0)
                        {
                            executionRange.Expiry = GetDefaultExpiryBySize(executionRange.DealtSize.AbsoluteDecimalAmount, metalCcyPair);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Repairs only the COMMON pair's range list, and only when it is null or empty. It adds
        /// Clone() results of the default COMMON ranges, not the default instances themselves.
        /// Further checks are then delegated to FXIOptions.ValidateExecutionRange.
        /// </summary>
        private static void ValidateExectionRanges()
        {
            Options options = AppData.OptionsObj as Options;

            if (options == null)
                return;

            MessageLogger.Instance.LogMessage("Validating execution range in user options ....");
            PricePanelOptions pricePanelOptions = options.FXIOptionsObj.CommonFXICcyPairOptions.PricePanelOptionsObj;
            
            //check if COMMON exectution ranges are null or Count is zero i.e not configured, 
            if (pricePanelOptions.FXIExecutionRangeList == null || pricePanelOptions.FXIExecutionRangeList.Count == 0)
            {
                if (pricePanelOptions.FXIExecutionRangeList == null)
                    pricePanelOptions.FXIExecutionRangeList = new List<FXIExecutionRangeOptions>();

                //add default execution ranges to COMMON pair
                foreach (FXIExecutionRangeOptions executionRange in defaultOptions.FXIOptionsObj.CommonFXICcyPairOptions.PricePanelOptionsObj.FXIExecutionRangeList)
                {
                    // When FXIExecutionRangeList was null, an empty list was created above for
                    // this Add.
                    pricePanelOptions.FXIExecutionRangeList.Add(executionRange.Clone());
                }
                MessageLogger.Instance.LogMessage("Execution Range is missing COMMON ccypair, default options COMMON execution range is used.");
            }

            options.FXIOptionsObj.ValidateExecutionRange();
        }

        /// <summary>
        /// save options, options must alrady by found in AppData
        /// </summary>
        /// <returns></returns>
        public static bool Save()
        {
            // Returns false when AppData.OptionsObj is null or serialization throws; otherwise
            // returns whatever SerializeAsXML reports.
            bool isSuccess = false;

            try
            {
                if (AppData.OptionsObj != null)
                {
                    string fileName = AppFileInfoHelper.GetUserOptionsFileFullPath();
                    isSuccess = SerializationUtils.Instance.SerializeAsXML(fileName, typeof(Options), AppData.OptionsObj);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "BrameVan.Common.RefData.Options.Save(): Exception while serializing user options", ex);
            }

            return isSuccess;
        }

        private static bool DownloadUserOptionsFromServer()
        {
            return false;
        }

        /// <summary>
        /// Default expiry for an execution range, based on its dealt size
        /// </summary>
        /// <param name="Size"></param>
        /// <param name="MetalCcypair"></param>
        /// <returns></returns>
        public static int GetDefaultExpiryBySize(decimal Size, bool MetalCcypair)
        {
            // Upper bounds are inclusive. Metal pairs: up to 5,000 gives 3, up to 20,000 gives 5,
            // and anything larger gives 10. Other pairs get the same three values at 5,000,000 and
            // 20,000,000. Example: a non-metal size of 20,000,000 gives 5, and 20,000,001 gives
            // 10. Zero or negative sizes fall into the first bracket.
            int expiry = 0;

            if (MetalCcypair)
            {
                if (Size <= 5000m)
                {
                    expiry = 3;
                }
                else if (Size <= 20000m)
                {
                    expiry = 5;
                }
                else
                {
                    expiry = 10;
                }
            }
            else if (Size <= 5000000m)
            {
                expiry = 3;
            }
            else if (Size <= 20000000m)
            {
                expiry = 5;
            }
            else
            {
                expiry = 10;
            }

            return expiry;
        }

        public string AppVersion
        {
            get { return appVersion; }
            set { appVersion = value; }
        }

        public bool ShowUpgradeMessage
        {
            get { return showUpgradeMessage; }
            set { showUpgradeMessage = value; }
        }

        public string UpgradeMessageVersion
        {
            get { return upgradeMessageVersion; }
            set { upgradeMessageVersion = value; }
        }

        public ICCOptions ICCOptionsObj
        {
            get { return iccOptions; }
            set { iccOptions = value; }
        }

        public FXIOptions FXIOptionsObj
        {
            get { return fxiOptions; }
            set { fxiOptions = value; }
        }

        /// <summary>
        /// System options - saved at user level
        /// </summary>
        public SystemOptions SystemOptionsObj
        {
            get { return systemOptions; }
            set { systemOptions = value; }
        }

        /// <summary>
        /// mifid entities
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public List<MifidEntity> MifidEntities
        {
            get { return mifidEntities; }
            set { mifidEntities = value; }
        }

        public void ResetTradeHistoryCacheMetadata()
        {
            // Called by Load when downloaded options are used without a readable local copy to
            // take trade-history metadata from.
            SystemOptionsObj.TradeHistoryQueryOptionsObj.Reset();
        }

        public bool WorkWithBalForOrderMatching()
        {
            // The accessors from here on share one pattern. They start from a fallback value and
            // overwrite it from the nested options. If that read throws, for example because
            // iccOptions or its sub-object is null, they log the exception and return the
            // fallback. Here the fallback is true.
            bool workWithBal = true;

            try
            {
                workWithBal = iccOptions.PriceTakingOptionsObj.WorkWithBal;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage("Exception at Options.WorkWithBalForOrderMatching: " + ex.Message + "\r\n" + ex.StackTrace);
            }
            return workWithBal;
        }

        public bool DoVWAPExecutionForOrderMatching()
        {
            bool doVWAPExecution = true;

            try
            {
                doVWAPExecution = iccOptions.PriceTakingOptionsObj.DoVWAPExecution;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage("Exception at Options.DoVWAPExecutionForOrderMatching: " + ex.Message + "\r\n" + ex.StackTrace);
            }
            return doVWAPExecution;
        }

        public bool DisplayOrderForWorkWithoutBal()
        {
            bool displayOrderWorkWithoutBal = true;

            try
            {
                displayOrderWorkWithoutBal = iccOptions.PriceTakingOptionsObj.DisplayOrderForWorkWithoutBal;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage("Exception at Options.DisplayOrderForWorkWithoutBal: " + ex.Message + "\r\n" + ex.StackTrace);
            }
            return displayOrderWorkWithoutBal;
        }

        public bool EnableQuickOrderEntry()
        {
            bool enableQuickOrderEntry = false;

            try
            {
                enableQuickOrderEntry = iccOptions.PriceTakingOptionsObj.EnableQuickOrderEntry;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage("Exception at Options.EnableQuickOrderEntry: " + ex.Message + "\r\n" + ex.StackTrace);
            }
            return enableQuickOrderEntry;
        }

        public bool MarketMakerHitProtection()
        {
            bool marketMakerHitProtection = true;

            try
            {
                marketMakerHitProtection = iccOptions.PriceTakingOptionsObj.MarketMakerHitProtection;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage("Exception at Options.MarketMakerHitProtection: " + ex.Message + "\r\n" + ex.StackTrace);
            }
            return marketMakerHitProtection;
        }

        public bool UsePricePriorityForPriceTaking()
        {
            bool usePricePriority = true;

            try
            {
                usePricePriority = true;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage("Exception at Options.UsePricePriorityForPriceTaking: " + ex.Message + "\r\n" + ex.StackTrace);
            }
            return usePricePriority;
        }

        public bool RevertToDefaultSizeAfterPriceTaking()
        {
            bool revertToDefaultSize = true;

            try
            {
                revertToDefaultSize = iccOptions.PriceTakingOptionsObj.RevertToDefaultSize;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage("Exception at Options.RevertToDefaultSizeAfterPriceTaking: " + ex.Message + "\r\n" + ex.StackTrace);
            }
            return revertToDefaultSize;
        }

        public int GetTimeoutForPriceTaking()
        {
            // Falls back to 10 when the price-taking options cannot be read.
            int timeout = 10;

            try
            {
                timeout = iccOptions.PriceTakingOptionsObj.Timeout;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage("Exception at Options.GetTimeoutForPriceTaking: " + ex.Message + "\r\n" + ex.StackTrace);
            }
            return timeout;
        }

        public int GetMaxOrderEntry()
        {
            // Falls back to 15 when the order-entry options cannot be read.
            int maxOrderEntry = 15;

            try
            {
                maxOrderEntry = iccOptions.OrderEntryOptionsObj.MaxOrderEntry;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage("Exception at Options.GetMaxOrderEntry: " + ex.Message + "\r\n" + ex.StackTrace);
            }
            return maxOrderEntry;
        }

        public bool ClearDoneOrdersAutomatically()
        {
            bool clearDoneOrders = false;

            try
            {
                clearDoneOrders = iccOptions.OrderEntryOptionsObj.ClearDoneOrders;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage("Exception at Options.ClearDoneOrdersAutomatically: " + ex.Message + "\r\n" + ex.StackTrace);
            }
            return clearDoneOrders;
        }

        public int GetTimeToClearDoneOrders()
        {
            int timeToClearDoneOrders = 0;

            try
            {
                timeToClearDoneOrders = iccOptions.OrderEntryOptionsObj.TimeToClearDoneOrders;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage("Exception at Options.GetTimeToClearDoneOrders: " + ex.Message + "\r\n" + ex.StackTrace);
            }
            return timeToClearDoneOrders;
        }

        public int GetMaxMessageEntry()
        {
            // Falls back to 999. Unlike most accessors, this one discards the exception without
            // logging it.
            int maxMessageEntry = 999;

            try
            {
                maxMessageEntry = iccOptions.MessageOptionsObj.MaxMessageEntry;
            }
            catch
            {
            }
            return maxMessageEntry;
        }

        public int GetNoOfDealBlotterEntries()
        {
            // Falls back to 15, and any exception is discarded without logging.
            int noOfDealBlotterEntries = 15;

            try
            {
                noOfDealBlotterEntries = this.iccOptions.DealBlotterOptionsObj.NoOfDealBlotterEntries;
            }
            catch
            {
            }
            return noOfDealBlotterEntries;
        }

        public bool DisplayAveragePosition()
        {
            bool displayAveragePosition = false;

            try
            {
                displayAveragePosition = iccOptions.DealBlotterOptionsObj.DisplayAveragePosition;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage("Exception at Options.DisplayAveragePosition: " + ex.Message + "\r\n" + ex.StackTrace);
            }
            return displayAveragePosition;
        }

        public bool AllowTermCurrencyTrading()
        {
            bool allowTermCurr = false;
            try
            {
                allowTermCurr = iccOptions.PriceTakingOptionsObj.AllowTermCurrencyTrading;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage("Exception at Options.AllowTermCurrencyTrading: " + ex.Message + "\r\n" + ex.StackTrace);
            }
            return allowTermCurr;
        }

        public string GetPriceDisplayStrategy()
        {
            // Maps the ICC price view type to a short strategy code. Any view type other than the
            // three checked gives an empty string. ICCOptionsObj is read without a try/catch here.
            String PriceDisplayStrategy = string.Empty;
            if (ICCOptionsObj.PricesViewType == BookViews.BidAskType_BidPriceType)
            {
                PriceDisplayStrategy = "BP";
            }
            if (ICCOptionsObj.PricesViewType == BookViews.BidAskType_PricesAtDepth)
            {
                PriceDisplayStrategy = "PriceAtDepth";
            }
            if (ICCOptionsObj.PricesViewType == BookViews.BidAskType_VWAPPriceType)
            {
                PriceDisplayStrategy = "VWAP";
            }
            
            return PriceDisplayStrategy;
        }

        public decimal GetTotalMarketRange(string CcyPairName, decimal Size)
        {
            // Looks up the execution range for the pair and size; the size is cast to double for
            // that lookup. Returns 0 when that range does not use a market range. Otherwise the
            // range's MarketRange points are converted to a spread with the pair's quote
            // convention, then scaled by the fast-market multiplier when it is on. Example: a
            // spread of 0.0002 with multiplier 1.5 gives 0.0003.
            decimal totalMarketRange = 0;

            FXIExecutionRangeOptions rateRange = fxiOptions.GetExecutionRange(CcyPairName, (double)Size);

            if (!rateRange.UseMarketRange)
            {
                return totalMarketRange;
            }

            FXRateBasis basis = ((FXIRefData)AppData.FXIRefDataObj).GetQuoteConvention(CcyPairName);

            totalMarketRange = (decimal)Utils.GetSpreadFromPoints(basis, rateRange.MarketRange);

            if (fxiOptions.FastMarketMultiplierOn)
            {
                decimal multiplier = (decimal)fxiOptions.FastMarketMultiplier;
                totalMarketRange = totalMarketRange * multiplier;
            }

            return totalMarketRange;
        }

        public List<string> GetConfiguredOrderAmounts(string CcyPair)
        {
            // A null or empty pair gives an empty list. Otherwise the pair's buy/sell sizes are
            // returned in their stored order, with empty entries dropped and the decimal indicator
            // replaced by FormatterBase.
            List<string> amounts = new List<string>();

            if (string.IsNullOrEmpty(CcyPair))
                return amounts;

            #region Pair specific

            
            List<string> sizes = FXIOptionsObj.GetBuySellSizes(CcyPair);

            foreach (string size in sizes)
            {
                if (!string.IsNullOrEmpty(size))
                {
                    amounts.Add(FormatterBase.Instance.ReplaceDecimalIndicator(size));
                }
            }

            #endregion //Pair specific

            return amounts;
        }

        /// <summary>
        /// picks the MiFID related entities that are flagged as "Investement decision maker" from the given Org.
        /// </summary>
        /// <param name="OrgName"></param>
        /// <returns></returns>
        public List<MifidEntity> GetInvestmentDecisionMakers(string OrgName)
        {
            // Filters on the decision-maker flag plus an exact, case-sensitive organization match.
            // Returns an empty list when the MiFID list is null or empty, or when nothing matches.
            var investmentDecisionMakers = new List<MifidEntity>();
            if (this.mifidEntities != null && this.mifidEntities.Count != 0)
            {
                investmentDecisionMakers = (from mifidEntity in this.mifidEntities
                                             where mifidEntity.InvestmentDecisionMaker && mifidEntity.Organization == OrgName
                                             select mifidEntity).ToList();
            }

            return investmentDecisionMakers;
        }

        /// <summary>
        /// picks the MiFID related entities that are flagged as "Executing user" from the given Org.
        /// </summary>
        /// <param name="OrgName"></param>
        /// <returns></returns>
        public List<MifidEntity> GetExecutingUsers(string OrgName)
        {
            // Same filtering as the decision-maker lookup, but on the ExecutingUser flag.
            var executingUser = new List<MifidEntity>();
            if (this.mifidEntities != null && this.mifidEntities.Count != 0)
            {
                executingUser = (from mifidEntity in this.mifidEntities
                                             where mifidEntity.ExecutingUser && mifidEntity.Organization == OrgName
                                             select mifidEntity).ToList();
            }

            return executingUser;
        }
    }
}
