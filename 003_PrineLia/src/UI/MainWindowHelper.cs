/*
 * Runs the post-login model loading for the main window and starts a few server subscriptions.
 * LoadModelObjects starts a worker thread, which runs user configuration loading and market maker
 * restore on two background threads while reference data loads. It joins both threads and, only if
 * reference data loaded, reconciles user options and market maker configuration against that data.
 * It then raises ModelObjectsLoaded with the outcome. User configuration loading downloads config
 * files, compares their LastModified stamp with the local user options file, and loads options,
 * layout and MiFID entities concurrently. The steps hand results to each other through shared
 * AppData properties, so the joins decide when each later step can safely read them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using BrameVan;
using BrameVan.Common;
using BrameVan.Common.RefData;
using BrameVan.Common.Utils;
using BrameVan.Common.GridAPI;
using BrameVan.Common.Subscriptions;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using Loader = BrameVan.Common.RefData.Loader;

namespace PrineLia.UI
{
    /// <summary>
    /// Every member is static; state lives in AppData and other shared singletons, not in
    /// instances.
    /// </summary>
    internal class MainWindowHelper
    {
        // Event to be fired after model objects load completion
        public delegate void ModelObjectsLoadEventHandler(object sender, bool IsSuccessful);

        /// <summary>
        /// Raised once per LoadModelObjectsAsync run, on that worker thread rather than the UI
        /// thread, with the type as sender.
        /// </summary>
        public static event ModelObjectsLoadEventHandler ModelObjectsLoaded;

        /// <summary>
        /// Builds one subscription request per view config, at the same index. Null input returns
        /// null, and an empty array returns an empty array. If an exception stops the loop, it is
        /// logged and the partly filled array is returned, with the remaining slots null.
        /// </summary>
        internal static SubscriptionRequestData[] CreateSubscriptionRequestData(DealingViewConfigUpdateInfo[] DealingViewConfigInfoCollection)
        {
            SubscriptionRequestData[] subscriptionCollectionArray = null;
            if (DealingViewConfigInfoCollection == null)
            {
                return subscriptionCollectionArray;
            }
            try
            {
                int count = DealingViewConfigInfoCollection.Length;
                subscriptionCollectionArray = new SubscriptionRequestData[count];
                for (int viewCount = 0; viewCount < count; viewCount++)
                {
                    var viewConfigInfo = DealingViewConfigInfoCollection[viewCount];
                    var subscriptionRequestData = new SubscriptionRequestData();
                    
                    subscriptionRequestData.ViewId = viewConfigInfo.ID;
                    subscriptionRequestData.CcyPair = viewConfigInfo.CcyPair;
                    subscriptionRequestData.DealtCcy = viewConfigInfo.DealtCcy;
                    subscriptionRequestData.DealtAmount = viewConfigInfo.DealtAmount;
                    subscriptionRequestData.MarketDataViewType = viewConfigInfo.MarketDataViewType;
                    subscriptionRequestData.Tenor = viewConfigInfo.Tenor;
                    // RequestedView carries the string form of the FXIView value, not the value
                    // itself.
                    subscriptionRequestData.RequestedView = viewConfigInfo.FXIView.ToString();
                    // A null provider list means no explicit selection: the request gets an empty
                    // list with UseAllProviders set, rather than a null list.
                    if (viewConfigInfo.ProviderList != null)
                    {
					    subscriptionRequestData.ProviderList = viewConfigInfo.ProviderList;
                    }
                    else
                    {
                        var providerList = new List<string>();
                        subscriptionRequestData.ProviderList = providerList;
                        subscriptionRequestData.UseAllProviders = true;
                    }

                    subscriptionCollectionArray[viewCount] = subscriptionRequestData;
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage("Exception at MainWindow.CreateSubscriptionRequestData. " + ex.Message + Environment.NewLine + ex.StackTrace);
            }
            return subscriptionCollectionArray;
        }


        /// <summary>
        /// Loads the model objects e.g. reference data and options
        /// </summary>
        internal static void LoadModelObjects()
        {
            // Returns at once; callers learn of completion only through ModelObjectsLoaded.
            var ThreadProc = new ThreadStart(LoadModelObjectsAsync);
            var LoadModelObjectsThread = new Thread(ThreadProc);
            LoadModelObjectsThread.Priority = ThreadPriority.Highest;
            // The thread is not marked as background, so it keeps the process alive until loading
            // finishes and the event is raised.
            LoadModelObjectsThread.Start();
        }

        internal static void InitializePostLogin()
        {
            SubscribeForAggregatedOrderFills();
        }

        /// <summary>
        /// Carries out the actual work in an asynchronous manner
        /// Runs on a worker thread
        /// </summary>
        private static void LoadModelObjectsAsync()
        {
            //Load user config files in a separate thread
            var configLoader = new ThreadStart(LoadUserConfiguration);
            var configThread = new Thread(configLoader);
            // Background threads like this one do not hold the process open if it exits while they
            // run.
            configThread.IsBackground = true;
            configThread.Start();
            
            // load any saved information of available market maker currency pairs
            ThreadStart marketMakerConfigLoader = new ThreadStart(RestoreMarketMakerConfiguration);
            var marketMakerConfigThread = new Thread(marketMakerConfigLoader);
            marketMakerConfigThread.IsBackground = true;
            marketMakerConfigThread.Start();

            // Result stays false unless reference data loads and no exception follows, so
            // subscribers see false on any failure.
            var Result = false;
            try
            {
                //Load reference data
                Result = FXIRefData.Load(false);
                // Both joins must finish before the updates below, because those threads create
                // AppData.OptionsObj and AppData.MarketMakerConfigurationObj, which the updates
                // read and modify.
                if (configThread.IsAlive == true)
                {
                    configThread.Join();
                }

                if (marketMakerConfigThread.IsAlive == true)
                {
                    marketMakerConfigThread.Join();
                }

                // Reconciliation is skipped when reference data failed, since both updates read
                // AppData.FXIRefDataObj.
                if (Result == true)
                {
                    //Update user options with reference data
                    UpdateUserOptions();

                    // update market maker configuration with fxi ref data
                    UpdateMarketMakerConfiguration();
                }
            }
            catch
            {
                // Any exception from loading, joining or updating becomes a false result instead
                // of ending the thread, so the event is still raised.
                Result = false;
            }

            if (ModelObjectsLoaded != null)
            {
                ModelObjectsLoaded(typeof(MainWindowHelper), Result);
            }
        }

        /// <summary>
        /// Retrieve last modified timestamp from downloaded configuration files.
        /// Last modified timestamp is fetched from UserOptions.xml file
        /// </summary>
        /// <returns></returns>
        private static long? GetLastModifiedTimeStampFromDownloadedFiles()
        {
            // Returns null in each of these cases: nothing downloaded, the user options file is
            // not among the downloads, its content is empty, it has no LastModified element, or
            // that element is not a valid long.
            long? lastModifiedTimeStamp = null;
            if (AppData.ConfigFilesDownloaded == null
                || AppData.ConfigFilesDownloaded.Count == 0)
            {
                return lastModifiedTimeStamp;
            }

            string fileName = AppFileInfoHelper.GetUserOptionsFileName();
            if (AppData.ConfigFilesDownloaded.Keys.Contains(fileName) == false)
            {
                return lastModifiedTimeStamp;
            }

            string fileContent = AppData.ConfigFilesDownloaded[fileName];
            if (string.IsNullOrEmpty(fileContent) == true)
            {
                return lastModifiedTimeStamp;
            }

            // Parses the in-memory downloaded text; only the first LastModified element in
            // document order is read.
            using (XmlReader xmlReader = XmlReader.Create(new StringReader(fileContent)))
            {
                bool isElementFound = xmlReader.ReadToFollowing("LastModified");
                if (isElementFound == true)
                {
                    try
                    {
                        // A parse failure is swallowed, leaving the result null.
                        lastModifiedTimeStamp = xmlReader.ReadElementContentAsLong();
                    }
                    catch
                    {
                    }
                }
            }

            return lastModifiedTimeStamp;
        }

        /// <summary>
        /// Retrieve configfiles timestamp from local cache.
        /// </summary>
        /// <returns></returns>
        private static Tuple<string, long> GetConfigTimeStampFromLocalCache()
        {

            // Returns an empty string and 0 when the local user options file is missing or its
            // stamp cannot be read.
            string configTimeStamp = string.Empty;
            string userOptionsFilePath = AppFileInfoHelper.GetUserOptionsFileFullPath();
            long configTimeStampLong = 0;
            if (File.Exists(userOptionsFilePath) == false)
            {
                return new Tuple<string, long>(configTimeStamp, configTimeStampLong);
            }

            using (XmlReader xmlReader = XmlReader.Create(userOptionsFilePath))
            {
                bool isElementFound = xmlReader.ReadToFollowing("LastModified");
                if (isElementFound == true)
                {
                    try
                    {
                        // The stamp is a count of ticks. It is turned into a DateTime by adding it
                        // to the default DateTime, then formatted as yyyyMMdd-HHmmss for the
                        // download request. If formatting fails after parsing, the long keeps its
                        // value while the string stays empty.
                        configTimeStampLong = xmlReader.ReadElementContentAsLong();
                        DateTime lastModified = new DateTime().AddTicks(configTimeStampLong);
                        configTimeStamp = Converter.ConvertToString(lastModified, "yyyyMMdd-HHmmss");
                    }
                    catch
                    {
                    }
                }
            }

            return new Tuple<string, long>(configTimeStamp, configTimeStampLong);
        }

        private static void LoadUserConfiguration()
        {
            try
            {
                // Download and cache configuration files to avoid below scenario
                //
                // 1. User logs in, FXIPro downloads config files from server, caches if necessary
                // 2. Back-end administrator updates config files in server, user restarts FXIPro used OnDemandDownload strategy
                // 3. Global config loads user config file from local
                long configTimeStampLong = 0;
                FileDownloadData downloadData;
                try
                {
                    // The local stamp string goes with the download request. If the response is
                    // unsuccessful, reports UseLocalCache, or carries no data,
                    // AppData.ConfigFilesDownloaded is not replaced.
                    var timeStampFromLocalCache = GetConfigTimeStampFromLocalCache();
                    configTimeStampLong = timeStampFromLocalCache.Item2;
                    downloadData = GridAPIClient.Instance.DownloadFile(FileTypes.UserConfigFiles, timeStampFromLocalCache.Item1);
                    if (downloadData.RequestSuccessful == true
                        && downloadData.UseLocalCache == false
                        && downloadData.FileData != null)
                    {
                        MessageLogger.Instance.LogMessage("Decompressing config files downloaded from server");
                        AppData.ConfigFilesDownloaded = CompressionHelper.DecompressConfigFiles(downloadData.FileData);
                    }
                }
                catch (Exception ex)
                {
                    // Download or decompression errors are only logged; loading goes on with
                    // whatever configuration is already on hand.
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR,
                                                                "Exception while Downloading / Decompressing config files.",
                                                                ex);
                }

                long? lastModifiedTimeStamp = GetLastModifiedTimeStampFromDownloadedFiles();

                // Load User Layout from local or cache
                bool useLocalCacheFile = false;
                // The local cache is preferred only when both stamps are known and the local one
                // is strictly newer. For example, local 500 and downloaded 400 gives true; equal
                // stamps, a local 0 or no download gives false.
                if (lastModifiedTimeStamp.HasValue == true 
                    && configTimeStampLong != 0 
                    && configTimeStampLong > lastModifiedTimeStamp.Value)
                {
                    useLocalCacheFile = true;
                }

                // Options load, layout restore and the MiFID query run at the same time. Options
                // receive the local stamp in ticks (0 when there is no local file), and the layout
                // receives the cache decision.
                Thread t1 = new Thread(LoadOptions);
                t1.IsBackground = true;
                t1.Start(configTimeStampLong);

                var loader = new ParameterizedThreadStart(LoadUserLayout);
                var thread = new Thread(loader);
                thread.IsBackground = true;
                thread.Start(useLocalCacheFile);

                var getEntitiesForUser = new Func<List<MifidEntity>>(()=> 
                {
                    var MifidEntities = GridAPIClient.Instance.QueryMifidUsers();
                    return MifidEntities;
                });

                var result = Task.Factory.StartNew(getEntitiesForUser);
                // Options must finish before AppData.OptionsObj is read below; the layout join and
                // WaitAll make sure all three are done before returning.
                t1.Join();

                if (thread.IsAlive)
                {
                    thread.Join();
                }

                Options options = AppData.OptionsObj as Options;
                // If the MiFID query threw, WaitAll throws an AggregateException, which the outer
                // catch logs, leaving MifidEntities unassigned.
                Task.WaitAll(result);
                options.MifidEntities = result.Result;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR,
                                                                "Exception while loading user config files",
                                                                ex);
            }
        }

        private static void LoadOptions(object OptionsLastModifiedTimeStamp)
        {
            // The argument must be a boxed long, which is what LoadUserConfiguration passes to
            // Start.
            long OptionsLastModified = (long) OptionsLastModifiedTimeStamp;
            Options.Load(false, OptionsLastModified);
        }
        private static void LoadUserLayout(object UseLocalCacheFile)
        {
            // The argument must be a boxed bool, which is what LoadUserConfiguration passes to
            // Start.
            var bUseLocalCacheFile = (bool)UseLocalCacheFile;
            LayoutManager.RestoreLayout(bUseLocalCacheFile);
        }

        /// <summary>
        /// Non-empty only in aggregated trading mode. RiskNet adds Existing, and CLOB adds Limit
        /// then Pegged, so with both enabled the list is Existing, Limit, Pegged. The caller takes
        /// index 0 as the fallback, so this order sets the default.
        /// </summary>
        private static List<OrderTypes> GetSupportedMidOrderTypes()
        {
            var orderTypeList = new List<OrderTypes>();
            var FXIRefDataObj = (AppData.FXIRefDataObj as FXIRefData);
            var userPermissions = AppData.UserPermissionsObj;

            // for agg mode, currently only Existing/Limit/Pegged Orders 
            if (userPermissions.OCXTradingMode == OCXTradingModes.Aggregated)
            {
                if (FXIRefDataObj.RiskNetRefData.RiskNetEnabled == true)
                {
                    orderTypeList.Add(OrderTypes.Existing);
                }
                if (FXIRefDataObj.RiskNetRefData.ClobEnabled == true)
                {
                    orderTypeList.Add(OrderTypes.Limit);
                    orderTypeList.Add(OrderTypes.Pegged);
                }
            }

            return orderTypeList;
        }

        private static void UpdateUserOptions()
        {
            // Metal pairs and option migration run before the options are read, so the updates
            // below act on migrated settings.
            Loader.UpdateMetalCurrencyPairs();

            Options.MigrateUserOptions();


            MessageLogger.Instance.LogMessage("Updating user options with reference data.");
            var userOptionsObject = AppData.OptionsObj as Options;
            var fxiRefDataObj = AppData.FXIRefDataObj as FXIRefData;

            // Update CurrencyPair options
            var ccyPairList = new List<string>();
            // Only the pair names from reference data are kept for the options' currency pair
            // list.
            var availableCcyPairs = fxiRefDataObj.CurrencyPairs.GetCurrencyPairList();
            foreach (var item in availableCcyPairs)
            {
                ccyPairList.Add(item.Name);
            }

            // update Default/Available Providers
            userOptionsObject.FXIOptionsObj.AvailableProviderOrganizarionList = new List<Organization>(fxiRefDataObj.Organizations);

            // update ccypair Options
            userOptionsObject.FXIOptionsObj.SetCcyPairList(ccyPairList);
            // create Options for metal ccypair
            userOptionsObject.FXIOptionsObj.CreateFXICcyPairOptionsForMetals();
            userOptionsObject.FXIOptionsObj.UpdateExecutionRangeCache();
            // Stamps the ICC options with the current UTC time in ticks, the same unit the
            // LastModified readers above parse.
            userOptionsObject.ICCOptionsObj.LastModified = DateTime.UtcNow.Ticks;
            userOptionsObject.FXIOptionsObj.UpdateTenorsListFromLoginResponse();

            userOptionsObject.ICCOptionsObj.UpdateLegalEntitiesFromLoginResponse();

            // enforce any customer specific requirement / ensure user options are correct
            if (AppData.LoginResponse != null && AppData.LoginResponse.ContainsKey("TENORSUFFIX") == true)
            {
                // The comma split keeps empty entries. For example, "A,B" gives two suffixes,
                // while "A,,B" gives three with an empty middle one.
                var tenorSuffix = AppData.LoginResponse["TENORSUFFIX"];
                if (string.IsNullOrEmpty(tenorSuffix) == false)
                {
                    userOptionsObject.FXIOptionsObj.TenorSuffixList = tenorSuffix.Split(new char[] { ',' }).ToList();
                }
            }

            // Ensure Application TimeZone is UTC if not permitted to use Local time
            if (AppData.UserPermissionsObj.AllowLocalSystemTime == false)
            {
                // Without permission for local system time, the time zone is forced to UTC
                // whatever the user saved.
                userOptionsObject.FXIOptionsObj.ApplicationTimeZone = ApplicationTimeZones.UTC;
            }
            var orderTypeList = GetSupportedMidOrderTypes();
            // An empty list leaves the mid order settings alone. Otherwise a saved type that is
            // not permitted is replaced by the first permitted type, expiry is forced to GTT, and
            // a GTT time of 0 becomes 5.
            if (orderTypeList.Count != 0)
            {
                if (orderTypeList.Contains(userOptionsObject.FXIOptionsObj.MidOrderOptionsObj.OrderType) == false)
                {
                    userOptionsObject.FXIOptionsObj.MidOrderOptionsObj.OrderType = orderTypeList[0];

                    userOptionsObject.FXIOptionsObj.MidOrderOptionsObj.OrderExpiryType = OrderExpiryTypes.GTT;
                    if (userOptionsObject.FXIOptionsObj.MidOrderOptionsObj.GTTExpiryTime == 0)
                        userOptionsObject.FXIOptionsObj.MidOrderOptionsObj.GTTExpiryTime = 5;
                }
            }

            // When trading is disabled at application level, the user's own trading switch is set
            // back to true.
            if (AppData.IsTradingEnabled == false && userOptionsObject.FXIOptionsObj.IsTradingEnabledByUser == false)
            {
                userOptionsObject.FXIOptionsObj.IsTradingEnabledByUser = true;
            }

            // RFS Request Expiry Time
            if (ApplicationInfo.BrandingConfig.RFS != null
                && string.IsNullOrEmpty(ApplicationInfo.BrandingConfig.RFS.Expiry) == false)
            {
                // Runs only when branding config has a non-empty RFS expiry. A value that fails to
                // parse, or is not positive, falls back to 120; for example "30" gives 30, while
                // "abc" or "0" gives 120.
                int rfsExpiry = 0;
                try
                {
                    rfsExpiry = Converter.ConvertToInt32(ApplicationInfo.BrandingConfig.RFS.Expiry);
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogMessage("Invalid RFS Expiry Configured in Branding Config:" + ApplicationInfo.BrandingConfig.RFS.Expiry);
                }
                if (rfsExpiry > 0)
                {
                    userOptionsObject.ICCOptionsObj.RFSExpiryTime = rfsExpiry;
                }
                else
                {
                    userOptionsObject.ICCOptionsObj.RFSExpiryTime = 120;
                }
            }

            // If user's Organisation's legal entity is not broker, remove alert for trades from customers
            if (AppData.IsBrokerOrganization == false)
            {
                // Customer trade alerts are turned off for users whose organisation is not a
                // broker.
                userOptionsObject.ICCOptionsObj.NotificationOptionsObj.TradeVerificationAlert.AlertForCustomerTrades = false;
            }

            // If user is not a chief dealer - Customer user, remove personal alerts
            if (AppData.IsChiefDealerUser == false)
            {
                // Organisation alerts are turned off for users who are not chief dealers.
                userOptionsObject.ICCOptionsObj.NotificationOptionsObj.TradeVerificationAlert.AlertsForOrganization = false;
            }
            // BROKER: If user is not a chief dealer - Customer user OR if User cannot view organization blotter: remove organization alerts
            else if (AppData.IsChiefDealerUser == false || (AppData.IsBrokerOrganization == true && AppData.UserPermissionsObj.HideBlotterOrganizationView == true))
            {
                userOptionsObject.ICCOptionsObj.NotificationOptionsObj.TradeVerificationAlert.AlertsForOrganization = false;
            }

            // Update CustomerOrganizations (i.e. Broker's customers) from Login response
            try
            {
                // A non-empty LEGALENTITIESFORTRADING value updates the customer organisations. A
                // missing key, an empty value or any exception clears the list instead.
                if (AppData.LoginResponse != null && AppData.LoginResponse.ContainsKey("LEGALENTITIESFORTRADING") == true)
                {
                    var legalEntities = AppData.LoginResponse["LEGALENTITIESFORTRADING"];
                    if (string.IsNullOrEmpty(legalEntities) == false)
                    {
                        userOptionsObject.ICCOptionsObj.CustomerOrganizationsObj.Update(legalEntities);
                    }
                    else
                    {
                        // if no legal entities, this is a non broker
                        userOptionsObject.ICCOptionsObj.CustomerOrganizationsObj.CustomerOrganizationsList.Clear();
                    }
                }
                else
                {
                    // if no legal entities, this is a non broker
                    userOptionsObject.ICCOptionsObj.CustomerOrganizationsObj.CustomerOrganizationsList.Clear();
                }
            }
            catch (Exception ex)
            {
                //ignore any exception
                userOptionsObject.ICCOptionsObj.CustomerOrganizationsObj.CustomerOrganizationsList.Clear();
            }

            // Discard the TradeHistory cache if it is outdated or permissions changed
            TradeHistoryQueryOptions tradeHistoryQueryOptionsObj = userOptionsObject.SystemOptionsObj.TradeHistoryQueryOptionsObj;
            // The stored timestamp is in milliseconds; empty or zero skips the age check. The
            // cache is reset when the timestamp is more than six days before now; for example,
            // seven days ago resets it, and five days ago keeps it.
            if (string.IsNullOrEmpty(tradeHistoryQueryOptionsObj.LastReceivedMessageTimestamp) == false)
            {
                long lastReceivedMs = Converter.ConvertToInt64(tradeHistoryQueryOptionsObj.LastReceivedMessageTimestamp);
                if (lastReceivedMs != 0)
                {
                    DateTime lastReceivedTime = CommonUtils.GetUTCTimeFromMs(lastReceivedMs);
                    DateTime oldestAllowedTime = CommonUtils.GetCurrentDateTimeInUtc().Subtract(new TimeSpan(6, 0, 0, 0));
                    if (lastReceivedTime < oldestAllowedTime)
                    {
                        tradeHistoryQueryOptionsObj.Reset();
                        MessageLogger.Instance.LogMessage("TradeHistory: Timestamp is less than a week. Cache is not used.");
                    }
                }
            }

            // The cache is also reset when the stored deal or message view permissions differ from
            // the current ones, since the cached history was gathered under other permissions.
            if (userOptionsObject.SystemOptionsObj.UserPermissions.DealsViewPermission != AppData.UserPermissionsObj.ViewTradesForOrganization
                || userOptionsObject.SystemOptionsObj.UserPermissions.MessagesViewPermission != AppData.UserPermissionsObj.ViewOrdersForOrganization)
            {
                tradeHistoryQueryOptionsObj.Reset();
                MessageLogger.Instance.LogMessage("TradeHistory: Permission changed since last login. Cache is not used.");
            }
        }

        /// <summary>
        /// Does nothing unless peg orders are enabled. The subscription call runs on a task so the
        /// caller does not wait, and a false result hands off to the retry path.
        /// </summary>
        private static void SubscribeForOrderBookUpdates()
        {
            // Only when peg orders are enabled
            if (AppData.UserPermissionsObj.EnablePegOrders == false)
            {
                return;
            }

            try
            {
                var updatesSubscriptionLogic = new Action(() =>
                {
                    if (GridAPIClient.Instance.SubscribeForOrderBookUpdates() == false)
                    {
                        RetryOrderBookUpdatesSubscription();
                    }
                });
                var task = new Task(updatesSubscriptionLogic);
                task.Start();
            }
            catch(Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR,
                                                    "Exception while subcribing for order book updates",
                                                    ex);
            }
        }

        /// <summary>
        /// Each retry starts a new task that sleeps 10 seconds and tries again, repeating until the
        /// call returns true. This catch covers only creating and starting the task, not exceptions
        /// thrown inside it.
        /// </summary>
        private static void RetryOrderBookUpdatesSubscription()
        {
            try
            {
                var updatesSubscriptionLogic = new Action(() =>
                {
                    // wait for 10 seconds before retrying
                    Thread.Sleep(10 * 1000);

                    if (GridAPIClient.Instance.SubscribeForOrderBookUpdates() == false)
                    {
                        RetryOrderBookUpdatesSubscription();
                    }
                });

                var task = new Task(updatesSubscriptionLogic);
                task.Start();
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR,
                                                    "Exception while re-subcribing for order book updates",
                                                    ex);
            }
        }

        /// <summary>
        /// Fire-and-forget: the caller gets no result, and this catch sees only failures to start
        /// the task.
        /// </summary>
        private static void SubscribeForAggregatedOrderFills()
        {
            try
            {
                var subscribeViewBackEndData = new Action(() =>
                {
                    GridAPIClient.Instance.SubscribeForAggregatedOrderFills();
                });

                var task = new Task(subscribeViewBackEndData);
                task.Start();
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR,
                                                    "Exception while subcribing for aggregated order fill notification",
                                                    ex);
            }
        }



        private static void RestoreMarketMakerConfiguration()
        {
            // A fresh configuration goes into AppData before the permission check, so
            // AppData.MarketMakerConfigurationObj is set even when the module is disabled. In that
            // case RestoreSuccessful keeps its default.
            MarketMakerConfiguration marketMakerOptions = new MarketMakerConfiguration();
            AppData.MarketMakerConfigurationObj = marketMakerOptions;
            // if mm not enabled, return
            if (AppData.UserPermissionsObj.EnableMarketMakerModule == false)
            {
                return;
            }

            try
            {
                // get entire catalogue of all supported ccy pairs
                MarketMakerCcyPairQueryResponse getCCYPairsResponse = GridAPIClient.Instance.GetMarketMakerCcyPairs();
                // A failed query, an empty pair list, a null or empty restored config, or an
                // exception marks the restore unsuccessful; only a completed Restore sets it to
                // true.
                if (getCCYPairsResponse.IsSuccessful == false)
                {
                    MessageLogger.Instance.LogMessage("MarketMaker: Get Ccypairs query failed.");
                    marketMakerOptions.RestoreSuccessful = false;
                    return;
                }

                if (getCCYPairsResponse.CcyPairList == null || getCCYPairsResponse.CcyPairList.Count == 0)
                {
                    MessageLogger.Instance.LogMessage("MarketMaker: No Ccypairs retrived.");
                    marketMakerOptions.RestoreSuccessful = false;
                    return;
                }

                // pass this catalogue to the config retrieval method
                MarketMakerConfigData restoredConfig =
                    MarketMakerConfigurationHelper.QueryMarketMakerDetails(getCCYPairsResponse.CcyPairList);

                if (restoredConfig == null || restoredConfig.SupportedCcyPairs.Count == 0)
                {
                    marketMakerOptions.RestoreSuccessful = false;
                }
                else
                {
                    marketMakerOptions.Restore(restoredConfig);
                    marketMakerOptions.RestoreSuccessful = true;
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at MainWindowHelper.RestoreMarketMakerConfiguration: ", ex);
                marketMakerOptions.RestoreSuccessful = false;

            }
        }

        /// <summary>
        /// update market configuration with fxi ref data, 
        /// check all existing ccy pairs against fxi ref data
        /// restore mid rate user settings
        /// restore spread user settings
        /// </summary>
        private static void UpdateMarketMakerConfiguration()
        {
            // if mm not enabled, return
            if (AppData.UserPermissionsObj.EnableMarketMakerModule == false)
            {
                return;
            }

            try
            {
                var marketMakerConfig = AppData.MarketMakerConfigurationObj as MarketMakerConfiguration;
                marketMakerConfig.ValidateWithFXIRefData();
                marketMakerConfig.RestoreUserPreferences();
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR,"MarketMaker: Exception at MainWindowHelper.UpdateMarketMakerConfiguration ", ex);
            }
        }
    }
}
