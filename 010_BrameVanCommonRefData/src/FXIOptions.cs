/*
 * Holds one user's FX trading preferences and reconciles them with reference data sent by the
 * server. The data lives in currency pair lists (streaming and RFS), a server provider list,
 * per-pair option entries with a shared COMMON entry as fallback, and default pair and provider
 * lists. Server data enters through SetCcyPairList and the RFSCurrencyPairList and
 * AvailableProviderOrganizarionList setters. Those calls rebuild the pair lists, drop entries for
 * pairs that are gone, record new pairs and sync each entry's providers against the server list.
 * UI queries resolve a pair through GetFXICcyPairOptions, which falls back to the common entry.
 * Some of those queries keep lazily filled caches keyed by pair name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Finance;
using BrameVan.Portable.Utils;
using BrameVan.Common.RefData;
using System.Runtime.CompilerServices;

namespace BrameVan.Common.RefData
{
    /// <summary>
    /// Per-user option state for the FX trading screens. Methods marked
    /// MethodImplOptions.Synchronized lock on the instance, so they serialize against each other.
    /// The unmarked methods, including the synchronization and Set/Add/Remove methods, take no
    /// lock.
    /// </summary>
    public class FXIOptions
    {
        #region -- Enumerations --

        #endregion

        #region -- Constant Members --
        /// <summary>
        /// Separator for the BuySellSizes and PriceTiersSizes strings. For example, "1M;5M;10M"
        /// splits into three entries. ConvertAmountSeparator rewrites commas to this character so
        /// stored size lists all use it.
        /// </summary>
        private const string BUY_SELL_SIZE_DELIM = ";";

        /// <summary>
        /// Abbreviated-amount bounds for quote display sizes: the smallest and the largest.
        /// </summary>
        public const string QUOTE_DISPLAY_MIN_SIZE = "1K";
        public const string QUOTE_DISPLAY_MAX_SIZE = "999999M";

        /// <summary>
        /// Used as both CcyPairName and DealtCurrency of the common fallback entry.
        /// GetExecutionRange compares a resolved entry's name to it to detect that the fallback was
        /// returned, and UpdateExecutionRangeCache skips entries carrying this name.
        /// </summary>
        public const string COMMON_FXI_CCYPAIR_OPTIONS_NAME = "COMMON";
        #endregion

        #region -- Event Handlers --

        #endregion

        #region -- Private Members --

        /// <summary>
        /// Streaming currency pairs from the server, kept in server order. SynchronizeCcyPairList
        /// removes pairs the server dropped and appends new ones at the end. A pair counts as
        /// available when it is here or in rfsCurrencyPairList.
        /// </summary>
        private List<string> currencyPairList;
        /// <summary>
        /// When true, GetCcyPairList returns sortedCcyPairList instead of a copy of the
        /// server-ordered list.
        /// </summary>
        private bool sortCurrencyPairsAlphabetically;
        /// <summary>
        /// Sorted copy of currencyPairList. Only SynchronizeCcyPairList rebuilds it, so assigning
        /// CurrencyPairList directly leaves it stale.
        /// </summary>
        private List<string> sortedCcyPairList;
        /// <summary>
        /// Static and shared by all instances. Its order sets the leading order in
        /// GetSortedCcyPairList, and pairs not listed here follow alphabetically.
        /// </summary>
        private static List<string> preferredCcyPairs = new List<string>() { "EUR/USD", "USD/JPY", "GBP/USD", "USD/CAD", "USD/MXN", "AUD/USD", "USD/TRY", "EUR/GBP", "USD/CHF", "EUR/SEK", "EUR/NOK", "EUR/CHF", "USD/RUB", "NZD/USD", "EUR/JPY", "USD/ZAR" };

        private List<string> availableProviderList;
        private List<string> availableOrderSystemsList;
        /// <summary>
        /// Provider organizations supplied by the server. It is null until the
        /// AvailableProviderOrganizarionList setter runs, and the provider sync methods and
        /// ShortName lookups iterate it.
        /// </summary>
        private List<Organization> availableProviderOrganizarionList;
        /// <summary>
        /// Tenor list; the constructor leaves it null and only the property reads or replaces it.
        /// </summary>
        private List<Tenor> availableTenorList;
        /// <summary>
        /// ShortNames of the server providers with IsRFSEnabled set. UpdateRFSEnabledProvidersList
        /// rebuilds it, and it seeds RFS selections in UpdateProvidersFromComaSeparatedList.
        /// </summary>
        private List<string> rfEnabledProvidersList;

        /// <summary>
        /// Per-pair option entries. Every lookup is a linear scan by CcyPairName and the first
        /// match wins. A pair with no entry is served by commonFXICcyPairOptions.
        /// </summary>
        private List<FXICcyPairOptions> ccyPairOptionsList;

        /// <summary>
        /// Currently selected pair. SynchronizeOptionsForEachCcyPair resets it to the first
        /// streaming pair when it is in neither pair list.
        /// </summary>
        private string selectedCcyPair;
        /// <summary>
        /// Pairs whose entries were removed by the last SynchronizeOptionsForEachCcyPair.
        /// SynchronizeDefaultCcyPairList reads this list, so it must run after that method.
        /// </summary>
        private List<string> obsoleteCurrencyPairs;
        private bool enableOrderEntry;
        /// <summary>
        /// Query timestamp strings held and returned as-is through the properties in the ref data
        /// sync region; the same applies to the next three fields.
        /// </summary>
        private string ccyPairsQryTS;
        private string providerOrgQryTS;
        private string orderMatchingOrgQryTS;
        private string fxRateBasisQryTS;
        private bool singleClickDealing;
        private bool displayAvailableAmtInBookDepth;
        private bool fxiAppLocked;
        private SubscriptionViews subscriptionViewType;
        /// <summary>
        /// Default streaming pair selection. Its Selected and Available lists are kept in step with
        /// server pairs by SynchronizeDefaultCcyPairList.
        /// </summary>
        private FXIDefaultCurrencyPairs fxiDefaultCurrencyPairs;
        /// <summary>
        /// Default provider selection by ShortName, kept in step with server providers by
        /// SynchronizeDefaultProviderList.
        /// </summary>
        private FXIDefaultProviders fxiDefaultProviders;
        /// <summary>
        /// RFS default pair and provider selections; this class only exposes them through
        /// properties and does not sync them.
        /// </summary>
        private FXIDefaultCurrencyPairs fxiDefaultRFSCurrencyPairs;
        private FXIDefaultProviders fxiDefaultRFSProviders;
        /// <summary>
        /// Entry labelled "Default" by the constructor and exposed through
        /// FXIDefaultFXICcyPairOptions. No lookup in this class returns it.
        /// </summary>
        private FXICcyPairOptions fxiDefaultFXICcyPairOptions;
        /// <summary>
        /// Fallback entry returned by GetFXICcyPairOptions for any pair without its own entry.
        /// Writes made through that lookup land here and so affect every such pair.
        /// </summary>
        private FXICcyPairOptions commonFXICcyPairOptions;
        private List<string> tenorSuffixList;
        /// <summary>
        /// Tenors offered to the user. UpdateTenorsListFromLoginResponse replaces the whole list.
        /// </summary>
        private List<string> supportedTenorsList;
        /// <summary>
        /// RFS currency pairs from the server. Assigning the property triggers option and
        /// default-list synchronization.
        /// </summary>
        private List<string> rfsCurrencyPairList;        
        private bool useFullAvailableAmountForDisplay;
        private bool displayPriceSpreads;
        private bool displayZeroSizes;
        private bool showPricesForMaxSizeAvailable;
        private bool showTopOfBookPriceOnBoard;
        private bool includeExecutionRangeInPricesDisplay;
        /// <summary>
        /// Defaults to 2; the property setter ignores values below 1.0.
        /// </summary>
        private double fastMarketMultiplier;
        private bool fastMarketMultiplierOn;
        private bool showValueDateInTradingPanels;
        private bool confirmOrderSubmission;
        /// <summary>
        /// Parsed price tier lists keyed by pair name. An entry is valid only while
        /// priceTiersSizesStringTable holds the same source string for that pair.
        /// </summary>
        private Dictionary<string, List<string>> priceTiersSizesTable = new Dictionary<string, List<string>>();
        /// <summary>
        /// Source PriceTiersSizes string that each cached list in priceTiersSizesTable was parsed
        /// from, keyed by pair name.
        /// </summary>
        private Dictionary<string, string> priceTiersSizesStringTable = new Dictionary<string, string>();
        /// <summary>
        /// Execution range lists keyed by pair name. They are held by reference, so changes to a
        /// cached list's contents show through, while a list replaced on the options entry does not
        /// until UpdateExecutionRangeCache runs.
        /// </summary>
        private Dictionary<string, List<FXIExecutionRangeOptions>> executionRangeOptionsCache = new Dictionary<string, List<FXIExecutionRangeOptions>>();
        /// <summary>
        /// Pairs seen on the server without their own options entry. Entries accumulate across
        /// synchronizations, since this class only ever adds to the list.
        /// CreateFXICcyPairOptionsForMetals reads it.
        /// </summary>
        private List<string> newlyAddedCurrencyPairs = new List<string>();
        private OrderExecutionModes orderExecutionMode = OrderExecutionModes.Standard;
        /// <summary>
        /// Lazily filled by GetNDFCurrencyPairsList and then reused once it holds at least one
        /// pair.
        /// </summary>
        private List<string> ndfCurrencyPairList = new List<string>();
        private MidOrderOptions midOrderOptions = new MidOrderOptions();
        #endregion

        #region -- Constructors --
        /// <summary>
        /// Creates empty, non-null lists so the sync and lookup loops can iterate before server
        /// data arrives. The server provider list, the tenor list and the selected pair stay null
        /// until assigned.
        /// </summary>
        public FXIOptions()
        {
            currencyPairList              = new List<string>();
            sortedCcyPairList             = new List<string>();
            availableProviderList         = new List<string>();
            availableOrderSystemsList     = new List<string>();
            ccyPairOptionsList            = new List<FXICcyPairOptions>();           
            obsoleteCurrencyPairs         = new List<string>();
            enableOrderEntry              = false;
            singleClickDealing            = false;
            displayAvailableAmtInBookDepth = false;
            fxiAppLocked                  = false;                   
            fxiDefaultCurrencyPairs       = new FXIDefaultCurrencyPairs();
            fxiDefaultProviders           = new FXIDefaultProviders();
            fxiDefaultRFSCurrencyPairs    = new FXIDefaultCurrencyPairs();
            fxiDefaultRFSProviders        = new FXIDefaultProviders();
            fxiDefaultFXICcyPairOptions   = new FXICcyPairOptions();
            // Marks the default entry with a placeholder name and dealt currency so it matches no
            // real pair.
            fxiDefaultFXICcyPairOptions.CcyPairName    = "Default";
            fxiDefaultFXICcyPairOptions.DealtCurrency  = "Default";
            // The common entry carries the COMMON name so that GetExecutionRange can tell when a
            // lookup fell back to it.
            commonFXICcyPairOptions = new FXICcyPairOptions();
            commonFXICcyPairOptions.CcyPairName        = COMMON_FXI_CCYPAIR_OPTIONS_NAME;
            commonFXICcyPairOptions.DealtCurrency      = COMMON_FXI_CCYPAIR_OPTIONS_NAME;
            tenorSuffixList               = new List<string>();
            supportedTenorsList           = new List<string>();
            rfEnabledProvidersList        = new List<string>();
            rfsCurrencyPairList           = new List<string>();
            useFullAvailableAmountForDisplay = false;
            displayPriceSpreads           = false;
            displayZeroSizes              = false;
            includeExecutionRangeInPricesDisplay = false;
            // Fast market multiplier starts at 2 and starts switched off.
            fastMarketMultiplier          = 2;
            fastMarketMultiplierOn        = false;
            // Also set by the field initializer further down; both give true.
            isTradingEnabledByUser        = true;
            showPricesForMaxSizeAvailable = false;
            showTopOfBookPriceOnBoard = true;
        }
        #endregion

        #region -- Public Methods --

        /// <summary>
        /// Fills in execution ranges for entries whose list is null or empty and leaves every other
        /// entry untouched. The source is chosen in this order: the helper's per-pair defaults,
        /// cloned entry by entry; for metal pairs, the four built-in metal tiers; otherwise clones
        /// of the common entry's ranges. Each filled pair is logged with its new values.
        /// </summary>
        public void ValidateExecutionRange()
        {
            bool isMetal;
            foreach (FXICcyPairOptions FXICcyPairOptionsObj in FXICcyPairOptionsList)
            {
                if (FXICcyPairOptionsObj != null)
                {
                    // Metal status is computed up front because it selects the fallback when the
                    // helper has nothing for the pair.
                    isMetal = MetalsRepository.IsMetalPair(FXICcyPairOptionsObj.CcyPairName);

                    if (FXICcyPairOptionsObj.PricePanelOptionsObj.FXIExecutionRangeList == null ||
                        FXICcyPairOptionsObj.PricePanelOptionsObj.FXIExecutionRangeList.Count == 0)
                    {
                        // Per-pair defaults from DefaultFXIExecutionRangeHelper take priority over
                        // any built-in tiers.
                        List<FXIExecutionRangeOptions> fxiExecutionRangeOptionsList = DefaultFXIExecutionRangeHelper.GetExecutionRangeOptionsList(
                            FXICcyPairOptionsObj.CcyPairName);

                        if (fxiExecutionRangeOptionsList.Count != 0)
                        {
                            foreach (FXIExecutionRangeOptions fxiExecutionRangeOptionsObj in fxiExecutionRangeOptionsList)
                            {
                                // Adds Clone() results rather than the helper's own objects, so
                                // edits to this pair's ranges go to the added copies.
                                FXICcyPairOptionsObj.PricePanelOptionsObj.FXIExecutionRangeList.Add(fxiExecutionRangeOptionsObj.Clone());
                            }
                        }
                        else
                        {
                            if (isMetal)
                            {
                                // Metal fallback: the 5K, 10K, 20K and 50K tiers from
                                // GetDefaultFXIExecutionRangeOptions.
                                FXICcyPairOptionsObj.PricePanelOptionsObj.FXIExecutionRangeList.AddRange(GetDefaultFXIExecutionRangeOptions(isMetal));
                            }
                            else
                            {
                                // Non-metal fallback copies the common entry's ranges; if that
                                // list is empty, the pair is left with no ranges.
                                foreach (FXIExecutionRangeOptions fxiExecutionRangeOptionsObj in commonFXICcyPairOptions.PricePanelOptionsObj.FXIExecutionRangeList)
                                {
                                    FXICcyPairOptionsObj.PricePanelOptionsObj.FXIExecutionRangeList.Add(fxiExecutionRangeOptionsObj.Clone());
                                }
                            }
                        }

                        // Logs the repaired pair in the same pair:size|range|fill; format that
                        // LogExecutionRange uses.
                        MessageLogger.Instance.LogMessage("Execution Ranges are missing for " + FXICcyPairOptionsObj.CcyPairName + ". New Values: " + GetExecutionRangeForLogging(FXICcyPairOptionsObj));
                    }
                }
            }
        }

        /// <summary>
        /// A pair is available if either the streaming or the RFS list contains it. A null name is
        /// simply not found, and SynchronizeOptionsForEachCcyPair uses this test to find obsolete
        /// entries.
        /// </summary>
        private bool IsCcyPairAvailable(string CcyPairName)
        {
            return (this.currencyPairList.Contains(CcyPairName) || this.rfsCurrencyPairList.Contains(CcyPairName));
        }

        /// <summary>
        /// Checks only the RFS pair list.
        /// </summary>
        private bool IsRFSCcyPairAvailable(string CcyPairName)
        {
            return (this.rfsCurrencyPairList.Contains(CcyPairName));
        }

        #region -- FXICcyPairOptions Methods --

        /// <summary>
        /// Returns the first entry whose CcyPairName equals the argument, or the common entry when
        /// none matches. Because of the fallback, callers' null checks only fire if the common
        /// entry is null or the scan throws. Example: with entries for EUR/USD only, asking for
        /// USD/JPY returns commonFXICcyPairOptions.
        /// </summary>
        public FXICcyPairOptions GetFXICcyPairOptions(string CcyPairName)
        {
            FXICcyPairOptions FXICcyPairOptionsObj = null;
            try
            {
                for (int i = 0; i < this.ccyPairOptionsList.Count; i++)
                {
                    if (this.ccyPairOptionsList[i] != null)
                    {
                        if (this.ccyPairOptionsList[i].CcyPairName == CcyPairName)
                        {
                            FXICcyPairOptionsObj = this.ccyPairOptionsList[i];
                            break;
                        }
                    }
                }

                // Fallback to the shared common options; the search loop skips null entries.
                if (FXICcyPairOptionsObj == null)
                {
                    FXICcyPairOptionsObj = commonFXICcyPairOptions;
                }
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.GetFXICcyPairOptions: " + exc.Message + "\r\n" + exc.StackTrace);
            }

            return FXICcyPairOptionsObj;
        }

        /// <summary>
        /// Stores a pair's options by replacing an existing entry with the same name in place or
        /// appending a new one. Null options or an empty name are ignored. For non-metal pairs,
        /// options equal to the common entry are not stored; the pair's entry is removed instead,
        /// so later lookups fall back to common. Exceptions are logged, not thrown.
        /// </summary>
        public void SetFXICcyPairOptions(FXICcyPairOptions fxiCcyPairOptions)
        {
            if (fxiCcyPairOptions == null || string.IsNullOrEmpty(fxiCcyPairOptions.CcyPairName))
                return;

            bool Exists = false;
            int i = 0;
            try
            {
                // Metal pairs skip the comparison and always keep their own entry.
                if (!MetalsRepository.IsMetalPair(fxiCcyPairOptions.CcyPairName))
                {
                    // The second argument passes the negation of IsCommonCcyPairOptionsModified
                    // into the comparison.
                    bool isSameAsCommon = commonFXICcyPairOptions.IsEqual(fxiCcyPairOptions, !(IsCommonCcyPairOptionsModified));

                    if (isSameAsCommon)
                    {
                        MessageLogger.Instance.LogMessage(MessageLogTypes.Technical, LogLevels.Fine, fxiCcyPairOptions.CcyPairName + " FXICcypPairOptions is same as CommonFXICcyPairOptions.");
                        // Removing the entry makes GetFXICcyPairOptions return the common options
                        // for this pair from now on.
                        RemoveCcyPairFXIOptions(fxiCcyPairOptions.CcyPairName);
                        return;
                    }
                    else
                    {
                        MessageLogger.Instance.LogMessage(MessageLogTypes.Technical, LogLevels.Fine, fxiCcyPairOptions.CcyPairName + " FXICcypPairOptions is different than CommonFXICcyPairOptions.");
                    }
                }

                // Finds the position of an existing entry so the replacement below keeps the list
                // order.
                while (i < ccyPairOptionsList.Count)
                {
                    FXICcyPairOptions fxiCcyPairOptionsTemp = ccyPairOptionsList[i];
                    if (fxiCcyPairOptionsTemp.CcyPairName == fxiCcyPairOptions.CcyPairName)
                    {
                        Exists = true;
                        break;
                    }
                    i++;
                }
                // Appends a new entry; otherwise the entry at index i is overwritten.
                if (!Exists)
                {
                    this.ccyPairOptionsList.Add(fxiCcyPairOptions);
                }
                else if (Exists)
                {
                    this.ccyPairOptionsList[i] = fxiCcyPairOptions;
                }
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.SetFXICcyPairOptions: " + exc.Message + "\r\n" + exc.StackTrace);
            }
        }
        #endregion

        #region -- Ccy Pair Options Methods --

        #endregion

        #region -- Methods --

        /// <summary>
        /// True only when a real list entry has this name. Unlike GetFXICcyPairOptions, there is no
        /// fallback to common. A null or empty name gives false without scanning.
        /// </summary>
        public bool IsFXICcyPairOptionsExists(string CcyPairName)
        {
            if (string.IsNullOrEmpty(CcyPairName)) 
                return false;

            bool Exists = false;
            try
            {
                for (int i = 0; i < this.ccyPairOptionsList.Count; i++)
                {
                    if (this.ccyPairOptionsList[i] != null)
                    {
                        if (this.ccyPairOptionsList[i].CcyPairName == CcyPairName)
                        {
                            Exists = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.GetFXICcyPairOptionsIndex: " + exc.Message + "\r\n" + exc.StackTrace);
            }
            return Exists;
        }

        /// <summary>
        /// Number of book entries from the resolved entry's price panel, so pairs without their own
        /// entry get the common value. Returns 0 if options resolve to null and -1 if reading them
        /// throws.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        public int GetBookDepth(string CcyPairName) 
        {
            int bookDepth = 0;
            try
            {
                FXICcyPairOptions FXICcyPairOptionsObj = GetFXICcyPairOptions(CcyPairName);
                if (FXICcyPairOptionsObj != null)
                    bookDepth = FXICcyPairOptionsObj.PricePanelOptionsObj.NoEntriesInBook;
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.GetBookDepth: " + exc.Message + "\r\n" + exc.StackTrace);
                return -1;
            }

            return bookDepth;
        }

        /// <summary>
        /// Number of bulletin board entries for the pair. The default is 1, and 1 is also returned
        /// when reading the options throws.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        public int GetBulletinBoardBookDepth(string CcyPairName)
        {
            int noEntriesInBulletinBoard = 1;
            try
            {
                FXICcyPairOptions FXICcyPairOptionsObj = GetFXICcyPairOptions(CcyPairName);
                if (FXICcyPairOptionsObj != null)
                    noEntriesInBulletinBoard = FXICcyPairOptionsObj.PricePanelOptionsObj.NoEntriesInBulletinBoard;
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.GetBulletinBoardBookDepth: " + exc.Message + "\r\n" + exc.StackTrace);
                return 1;
            }

            return noEntriesInBulletinBoard;
        }

        /// <summary>
        /// Dealt currency stored in the tenor options of the resolved entry. Returns an empty
        /// string if options are null or anything throws.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        public string GetDealtCurrency(string CcyPairName, string TenorName)
        {
            string DealtCurrency = string.Empty;
            try
            {
                FXICcyPairOptions FXICcyPairOptionsObj = GetFXICcyPairOptions(CcyPairName);
                if (FXICcyPairOptionsObj == null)
                    return DealtCurrency;

                DealtCurrency = FXICcyPairOptionsObj.GetFXITenorOptions(TenorName).DealtCurrency;
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.GetDealtCurrency: " + exc.Message + "\r\n" + exc.StackTrace);
            }
            return DealtCurrency;
        }

        /// <summary>
        /// Writes the dealt currency into the tenor options of the resolved entry. For a pair
        /// without its own entry, this changes the common options shared by all such pairs.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        public void SetDealtCurrency(string CcyPairName, string TenorName, string DealtCurrency)
        {
            try
            {
                FXICcyPairOptions FXICcyPairOptionsObj = GetFXICcyPairOptions(CcyPairName);
                if (FXICcyPairOptionsObj == null)
                    return;

                FXITenorOptions FXITenorOptionsObj = FXICcyPairOptionsObj.GetFXITenorOptions(TenorName);
                FXITenorOptionsObj.DealtCurrency = DealtCurrency;
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.SetDealtCurrency: " + exc.Message + "\r\n" + exc.StackTrace);
            }
        }

        /// <summary>
        /// Splits the pair's BuySellSizes on ';' and passes each piece through
        /// ReplaceDecimalIndicator before adding it. Returns an empty list if the options resolve
        /// to null. If a later step throws, the pieces added so far are still returned.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        public List<string> GetBuySellSizes(string CcyPairName)
        {
            List<string> AmountList = new List<string>();
            try
            {
                FXICcyPairOptions FXICcyPairOptionsObj = GetFXICcyPairOptions(CcyPairName);
                if (FXICcyPairOptionsObj != null)
                {
                    string combinedTradeSizes = FXICcyPairOptionsObj.PricePanelOptionsObj.BuySellSizes;

                    char[] Delim = BUY_SELL_SIZE_DELIM.ToCharArray();
                    // String.Split keeps empty pieces, so "1M;;5M" yields an empty middle entry
                    // and a trailing ';' yields a trailing empty entry.
                    string[] SingleAmounts = combinedTradeSizes.Split(Delim);

                    for (int i = 0; i < SingleAmounts.GetLength(0); i++)
                    {
                        string amount = SingleAmounts[i];
                        
                        amount = FormatterBase.Instance.ReplaceDecimalIndicator(amount);

                        AmountList.Add(amount);
                    }
                }
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.GetBuySellSizes: " + exc.Message + "\r\n" + exc.StackTrace);
                
            }

            return AmountList;
        }

        /// <summary>
        /// Parses the pair's PriceTiersSizes on ';' and caches the result per pair. Unlike
        /// GetBuySellSizes, there is no decimal indicator replacement. On a cache hit the cached
        /// list instance itself is returned, so callers share it.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        public List<string> GetPriceTiersSizes(string CcyPairName)
        {
            List<string> AmountList = new List<string>();
            try
            {
                FXICcyPairOptions FXICcyPairOptionsObj = GetFXICcyPairOptions(CcyPairName);

                if (FXICcyPairOptionsObj != null)
                {
                    string priceTiersSizes = FXICcyPairOptionsObj.PricePanelOptionsObj.PriceTiersSizes;

                    string cachedString = string.Empty;

                    List<string> cachedStringList = new List<string>();

                    try
                    {
                        if(priceTiersSizesStringTable.ContainsKey(CcyPairName))
                        {
                            cachedString = priceTiersSizesStringTable[CcyPairName];
                        }

                        if(priceTiersSizesTable.ContainsKey(CcyPairName))
                        {
                            cachedStringList = priceTiersSizesTable[CcyPairName];
                        }

                        // A hit needs the stored source string to equal the current
                        // PriceTiersSizes, so editing the tiers string forces a re-parse on the
                        // next call.
                        if(cachedString == priceTiersSizes && cachedStringList != null)
                        {
                            return cachedStringList;
                        }
                    }
                    catch (Exception cacheExc)
                    {
                        MessageLogger.Instance.LogMessage("Exception at FXIOptions.GetPriceTiersSizes - using cahce: " + cacheExc.Message + "\r\n" + cacheExc.StackTrace);
                    }

                    char[] Delim = BUY_SELL_SIZE_DELIM.ToCharArray();

                    // Cache miss: split the current string; empty pieces are kept, as in
                    // GetBuySellSizes.
                    string[] SingleAmounts = priceTiersSizes.Split(Delim);

                    for (int i = 0; i < SingleAmounts.GetLength(0); i++)
                    {
                        AmountList.Add(SingleAmounts[i]);
                    }

                    // Stores the string and its parsed list together so the next call can check
                    // whether they still match.
                    priceTiersSizesStringTable[CcyPairName] = priceTiersSizes;
                    priceTiersSizesTable[CcyPairName] = AmountList;
                }
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.GetPriceTiersSizes: " + exc.Message + "\r\n" + exc.StackTrace);
            }
            return AmountList;
        }

        /// <summary>
        /// Picks the execution range tier for a dealt amount. The scan takes the first tier whose
        /// DealtSize.AbsoluteAmount is at least the amount, or the last tier if none is. Example:
        /// for tiers of 5, 10, 20 and 50 million, 7 million returns the 10 million tier and 60
        /// million returns the 50 million tier. The scan assumes tiers are in ascending size order.
        /// A zero Expiry on the result is replaced with 5.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        public FXIExecutionRangeOptions GetExecutionRange(string CcyPairName, double DealtAmount)
        {
            FXIExecutionRangeOptions FXIExecutionRangeOptionsObj = new FXIExecutionRangeOptions();
            try
            {
                // First request for this pair: resolve the list and cache it.
                if(!executionRangeOptionsCache.ContainsKey(CcyPairName))
                {
                    FXICcyPairOptions FXICcyPairOptionsObj  = GetFXICcyPairOptions(CcyPairName);
                    
                    List<FXIExecutionRangeOptions> FXIExecutionRangeOptionsList = FXICcyPairOptionsObj.PricePanelOptionsObj.FXIExecutionRangeList;                    
                    bool useCommon = false;
                    // The helper's per-pair defaults replace the list only when the lookup fell
                    // back to COMMON and IsCommonCcyPairOptionsModified is false.
                    if (FXICcyPairOptionsObj.CcyPairName == COMMON_FXI_CCYPAIR_OPTIONS_NAME)
                    {
                        useCommon = !IsCommonCcyPairOptionsModified;
                    }
                    if(useCommon)
                    {
                        // An empty or null helper list keeps the common entry's own ranges.
                        List<FXIExecutionRangeOptions> defaultOptions = DefaultFXIExecutionRangeHelper.GetExecutionRangeOptionsList(CcyPairName);
                        if(defaultOptions != null && defaultOptions.Count != 0)
                        {
                            FXIExecutionRangeOptionsList = defaultOptions;
                        }
                    }

                    // Caching depends on the resolved entry's own list being non-empty. Otherwise
                    // the blank object is returned straight away, and that return skips the Expiry
                    // default at the end.
                    if (FXICcyPairOptionsObj.PricePanelOptionsObj.FXIExecutionRangeList != null &&
                        FXICcyPairOptionsObj.PricePanelOptionsObj.FXIExecutionRangeList.Count > 0)
                    {
                        executionRangeOptionsCache[CcyPairName] = FXIExecutionRangeOptionsList;
                    }
                    else
                    {
                        return FXIExecutionRangeOptionsObj;
                    }
                }                                              

                // UpdateExecutionRangeCache can store a null list for a pair. In that case the
                // entry's current list is reloaded and cached.
                List<FXIExecutionRangeOptions> list = executionRangeOptionsCache[CcyPairName];
                if(list == null)
                {
                    FXICcyPairOptions FXICcyPairOptionsObj = GetFXICcyPairOptions(CcyPairName);
                    if (FXICcyPairOptionsObj != null)
                    {
                        list = FXICcyPairOptionsObj.PricePanelOptionsObj.FXIExecutionRangeList;

                        executionRangeOptionsCache[CcyPairName] = list;
                    }
                }
                // Each tier becomes the candidate in turn, so a loop that never breaks leaves the
                // last, largest tier selected.
                foreach (FXIExecutionRangeOptions fxiExecutionRangeOptions in list)
                {
                    FXIExecutionRangeOptionsObj = fxiExecutionRangeOptions;
                    if (DealtAmount <= (double)fxiExecutionRangeOptions.DealtSize.AbsoluteAmount)
                    {
                        break;
                    }
                }
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.GetExecutionRange: " + exc.Message + "\r\n" + exc.StackTrace);
            }

            // Expiry 0 is replaced with 5; this applies to the object that is returned.
            if (FXIExecutionRangeOptionsObj.Expiry == 0)
            {
                FXIExecutionRangeOptionsObj.Expiry = 5;
            }

            return FXIExecutionRangeOptionsObj;
        }

        /// <summary>
        /// Rebuilds the execution range cache from the entries that exist, skipping the
        /// COMMON-named one. Pairs served by the common entry are not pre-loaded; GetExecutionRange
        /// caches them on first use.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        public void UpdateExecutionRangeCache()
        {
            executionRangeOptionsCache.Clear();
            try
            {
                foreach (FXICcyPairOptions fxiccypairOptionsObj in this.ccyPairOptionsList)
                {
                    // Entries named COMMON are left for GetExecutionRange to resolve lazily.
                    if (fxiccypairOptionsObj.CcyPairName == COMMON_FXI_CCYPAIR_OPTIONS_NAME)
                        continue;

                    if (fxiccypairOptionsObj != null)
                    {
                        List<FXIExecutionRangeOptions> FXIExecutionRangeOptionsList = fxiccypairOptionsObj.PricePanelOptionsObj.FXIExecutionRangeList;
                        executionRangeOptionsCache[fxiccypairOptionsObj.CcyPairName] = FXIExecutionRangeOptionsList;

                    }
                }

            }
            catch (Exception exc)
            {

                MessageLogger.Instance.LogMessage("Exception at FXIOptions.UpdateExecutionRangeCache: " + exc.Message + "\r\n" + exc.StackTrace);

            }
        }

        /// <summary>
        /// Writes every entry with a non-empty execution range list to the log, then the common
        /// entry last.
        /// </summary>
        public void LogExecutionRange()
        {
            try
            {
                MessageLogger.Instance.LogMessage("User updated settings....");
                foreach (FXICcyPairOptions FXICcyPairOptionsObj in this.ccyPairOptionsList)
                {
                    if (FXICcyPairOptionsObj != null && FXICcyPairOptionsObj.PricePanelOptionsObj != null &&
                        FXICcyPairOptionsObj.PricePanelOptionsObj.FXIExecutionRangeList != null)
                    {
                        List<FXIExecutionRangeOptions> FXIExecutionRangeOptionsList = FXICcyPairOptionsObj.PricePanelOptionsObj.FXIExecutionRangeList;

                        if (FXIExecutionRangeOptionsList.Count != 0)
                        {
                            MessageLogger.Instance.LogMessage("Execution Range: " + GetExecutionRangeForLogging(FXICcyPairOptionsObj));
                        }
                    }
                }

                MessageLogger.Instance.LogMessage("Execution Range: " + GetExecutionRangeForLogging(this.commonFXICcyPairOptions));
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.LogExecutionRange: " + exc.Message + "\r\n" + exc.StackTrace);
            }
        }

        /// <summary>
        /// Formats an entry as its pair name and a colon, then one segment per tier: abbreviated
        /// dealt size, market range and fill range joined by '|' and ended with ';'.
        /// </summary>
        private string GetExecutionRangeForLogging(FXICcyPairOptions FXICcyPairOptionsObj)
        {
            StringBuilder sb = new StringBuilder();
            
            List<FXIExecutionRangeOptions> FXIExecutionRangeOptionsList = FXICcyPairOptionsObj.PricePanelOptionsObj.FXIExecutionRangeList;
            sb.Append(FXICcyPairOptionsObj.CcyPairName + ":");
            foreach (FXIExecutionRangeOptions fxiExecutionRangeOptions in FXIExecutionRangeOptionsList)
            {
                sb.Append(fxiExecutionRangeOptions.DealtSize.AbbreviatedAmount + "|" +
                    fxiExecutionRangeOptions.MarketRange.ToString() + "|" +
                    fxiExecutionRangeOptions.FillAtMarketRange + ";");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Maximum order size from the resolved entry's order panel, returned without decimal
        /// indicator replacement. The default is "0M".
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        public string GetMaxOrderSize(string CcyPairName)
        {
            string MaxOrderSize = "0M";
            try
            {
                FXICcyPairOptions FXICcyPairOptionsObj = GetFXICcyPairOptions(CcyPairName);
                if (FXICcyPairOptionsObj != null)
                    MaxOrderSize = FXICcyPairOptionsObj.OrderPanelOptionsObj.MaximumOrderSize;
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.GetMaxOrderSize: " + exc.Message + "\r\n" + exc.StackTrace);
            }

            return MaxOrderSize;
        }

        /// <summary>
        /// Default show size from the resolved entry. ReplaceDecimalIndicator is applied only to a
        /// non-empty value. Returns an empty string when nothing is set or reading fails.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        public string GetDefaultShowSize(string CcyPairName)
        {
            string DefaultShowSize = string.Empty;
            try
            {
                FXICcyPairOptions FXICcyPairOptionsObj = GetFXICcyPairOptions(CcyPairName);

                if (FXICcyPairOptionsObj != null)
                    DefaultShowSize = FXICcyPairOptionsObj.OrderPanelOptionsObj.DefaultShowSize;
                if (!string.IsNullOrEmpty(DefaultShowSize))
                {
                    DefaultShowSize = FormatterBase.Instance.ReplaceDecimalIndicator(DefaultShowSize);
                }
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.GetDefaultShowSize: " + exc.Message + "\r\n" + exc.StackTrace);
            }

            return DefaultShowSize;
        }

        /// <summary>
        /// With bDefault set, returns the price panel's default deal size for the side. Otherwise
        /// returns the tenor's last dealt size: Bid reads LastDealtBidSize, and any other side,
        /// BothSides included, reads LastDealtOfferSize. The result goes through
        /// ReplaceDecimalIndicator only when Validator accepts it as an abbreviated amount. Returns
        /// "0M" if options are null.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        public string GetDealSize(string CcyPairName, string TenorName, TradeSide Side, bool bDefault)
        {
            string Size = "0M";
            try
            {
                FXICcyPairOptions FXICcyPairOptionsObj = GetFXICcyPairOptions(CcyPairName);
                if (FXICcyPairOptionsObj == null)
                    return Size;

                if (bDefault)
                {
                    Size = FXICcyPairOptionsObj.PricePanelOptionsObj.GetDealSize(bDefault, Side);
                }
                else
                {
                    FXITenorOptions FXITenorOptionsObj = FXICcyPairOptionsObj.GetFXITenorOptions(TenorName);
                    Size = (Side == TradeSide.Bid ? FXITenorOptionsObj.LastDealtBidSize : FXITenorOptionsObj.LastDealtOfferSize);
                }
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.GetDealSize: " + exc.Message + "\r\n" + exc.StackTrace);
            }

            if (Validator.IsAbbreviatedAmout(Size))
            {
                Size = FormatterBase.Instance.ReplaceDecimalIndicator(Size);
            }
            return Size;
        }
        
        /// <summary>
        /// Returns the order panel DefaultSize when bDefault is set, otherwise the tenor's last
        /// order size for the side. If either last order size is blank, both are first reset to
        /// DefaultSize. That reset persists on the tenor options, which belong to the common entry
        /// for pairs without their own.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        public string GetOrderSize(string CcyPairName, string TenorName, TradeSide Side, bool bDefault)
        {
            string Size = "0M";
            try
            {
                FXICcyPairOptions FXICcyPairOptionsObj = GetFXICcyPairOptions(CcyPairName);

                if (FXICcyPairOptionsObj != null)
                {
                    if (bDefault)
                    {
                        Size = FXICcyPairOptionsObj.OrderPanelOptionsObj.DefaultSize;
                    }
                    else
                    {
                        FXITenorOptions FXITenorOptionsObj = FXICcyPairOptionsObj.GetFXITenorOptions(TenorName);

                        if (FXITenorOptionsObj.LastBidOrderSize == null || FXITenorOptionsObj.LastBidOrderSize == string.Empty
                            || FXITenorOptionsObj.LastOfferOrderSize == null || FXITenorOptionsObj.LastOfferOrderSize == string.Empty)
                        {
                            // Both sides are reset together so one remembered side cannot coexist
                            // with a blank one.
                            FXITenorOptionsObj.LastBidOrderSize = FXICcyPairOptionsObj.OrderPanelOptionsObj.DefaultSize;
                            FXITenorOptionsObj.LastOfferOrderSize = FXICcyPairOptionsObj.OrderPanelOptionsObj.DefaultSize;
                        }

                        Size = (Side == TradeSide.Bid ? FXITenorOptionsObj.LastBidOrderSize : FXITenorOptionsObj.LastOfferOrderSize);
                    }
                }
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.GetOrderSize: " + exc.Message + "\r\n" + exc.StackTrace);
            }

            if (Validator.IsAbbreviatedAmout(Size))
            {
                Size = FormatterBase.Instance.ReplaceDecimalIndicator(Size);
            }

            return Size;
        }

        /// <summary>
        /// Default order size for the pair. There is no null check; a null lookup throws, is
        /// logged, and the method returns "0M".
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        public string GetDefaultOrderSize(string CcyPairName)
        {
            string Size = "0M";
            try
            {
                FXICcyPairOptions FXICcyPairOptionsObj = GetFXICcyPairOptions(CcyPairName);

                Size = FXICcyPairOptionsObj.OrderPanelOptionsObj.DefaultSize;
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.GetDefaultOrderSize: " + exc.Message + "\r\n" + exc.StackTrace);
            }

            if (Validator.IsAbbreviatedAmout(Size))
            {
                Size = FormatterBase.Instance.ReplaceDecimalIndicator(Size);
            }
            return Size;

        }

        /// <summary>
        /// Remembers the last dealt size for a tenor. BothSides updates both the bid and the offer
        /// value.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        public void SetLastTakeSize(string CcyPairName, string TenorName, TradeSide Side, string DealtSize)
        {
            try
            {
                FXICcyPairOptions FXICcyPairOptionsObj = GetFXICcyPairOptions(CcyPairName);
                if (FXICcyPairOptionsObj == null)
                    return;

                FXITenorOptions FXITenorOptionsObj = FXICcyPairOptionsObj.GetFXITenorOptions(TenorName);
                if (Side == TradeSide.Bid || Side == TradeSide.BothSides)
                {
                    FXITenorOptionsObj.LastDealtBidSize = DealtSize;
                }
                if (Side == TradeSide.Offer || Side == TradeSide.BothSides)
                {
                    FXITenorOptionsObj.LastDealtOfferSize = DealtSize;
                }
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.SetLastTakeSize: " + exc.Message + "\r\n" + exc.StackTrace);
            }
        }

        /// <summary>
        /// Remembers the last order size for a tenor. Blank values are first seeded from
        /// DefaultSize so the side not being set is never left empty. Example: both blank, default
        /// "1M", Side Bid with "2M" gives bid "2M" and offer "1M".
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        public void SetLastOrderSize(string CcyPairName, string TenorName, TradeSide Side, string OrderSize)
        {
            try
            {
                FXICcyPairOptions FXICcyPairOptionsObj = GetFXICcyPairOptions(CcyPairName);
                if (FXICcyPairOptionsObj == null)
                    return;

                FXITenorOptions FXITenorOptionsObj = FXICcyPairOptionsObj.GetFXITenorOptions(TenorName);

                if (FXITenorOptionsObj.LastBidOrderSize == null || FXITenorOptionsObj.LastBidOrderSize == string.Empty
                    || FXITenorOptionsObj.LastOfferOrderSize == null || FXITenorOptionsObj.LastOfferOrderSize == string.Empty)
                {
                    FXITenorOptionsObj.LastBidOrderSize = FXICcyPairOptionsObj.OrderPanelOptionsObj.DefaultSize;
                    FXITenorOptionsObj.LastOfferOrderSize = FXICcyPairOptionsObj.OrderPanelOptionsObj.DefaultSize;
                }

                if (Side == TradeSide.BothSides || Side == TradeSide.Bid)
                {
                    FXITenorOptionsObj.LastBidOrderSize = OrderSize;
                }
                if (Side == TradeSide.BothSides || Side == TradeSide.Offer)
                {
                    FXITenorOptionsObj.LastOfferOrderSize = OrderSize;
                }
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.SetLastOrderSize: " + exc.Message + "\r\n" + exc.StackTrace);
            }
        }

        /// <summary>
        /// Appends the entry only when no entry with the same name exists, and ignores null. Unlike
        /// SetFXICcyPairOptions, it neither replaces an entry nor compares against the common
        /// options.
        /// </summary>
        public void AddCcyPairFXIOptions(FXICcyPairOptions FXICcyPairOptionsObj)
        {
            if (FXICcyPairOptionsObj == null)
                return;

            try
            {
                string CcyPairName = FXICcyPairOptionsObj.CcyPairName;
                if (IsFXICcyPairOptionsExists(CcyPairName))
                    return;

                this.ccyPairOptionsList.Add(FXICcyPairOptionsObj);
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.AddCcyPairFXIOptions: " + exc.Message + "\r\n" + exc.StackTrace);
            }
        }

        /// <summary>
        /// Removes the first entry with this name, or nothing if none matches. The match is found
        /// first and removed after the loop, because removing inside the foreach would break the
        /// enumerator. It is not wrapped in try/catch.
        /// </summary>
        public void RemoveCcyPairFXIOptions(string CcyPairName)
        {
            FXICcyPairOptions removeFXICcyPairOptions = null;

            foreach (FXICcyPairOptions FXICcyPairOptionsObj in this.ccyPairOptionsList)
            {
                if (FXICcyPairOptionsObj != null)
                {
                    if (FXICcyPairOptionsObj.CcyPairName == CcyPairName)
                    {
                        removeFXICcyPairOptions = FXICcyPairOptionsObj;
                        break;
                    }
                }
            }

            if (removeFXICcyPairOptions != null)
                ccyPairOptionsList.Remove(removeFXICcyPairOptions);
        }

        #endregion
        #region -------- Subscription Selection Methods -------- 
        /// <summary>
        /// True when the first entry named CcyPairName lists a selected provider with the same
        /// ShortName. A pair with no entry of its own gives false; there is no fallback to common
        /// here.
        /// </summary>
        public bool IsCurrencyPairSelected(Organization OrganizationObj, string CcyPairName)
        {
            bool Selected = false;
            try
            {
                for (int i = 0; i < FXICcyPairOptionsList.Count; i++)
                {
                    FXICcyPairOptions FXICcyPairOptionsObj = FXICcyPairOptionsList[i];
                    if (FXICcyPairOptionsObj.CcyPairName == CcyPairName)
                    {
                        List<Organization> SelectedProviderList = FXICcyPairOptionsObj.PricePanelOptionsObj.SelectedProviderList;
                        for (int j = 0; j < SelectedProviderList.Count; j++)
                        {
                            Organization SelectedProvider = SelectedProviderList[j];
                            if (SelectedProvider != null)
                            {
                                if (SelectedProvider.ShortName == OrganizationObj.ShortName)
                                {
                                    Selected = true;
                                    break;
                                }
                            }
                        }
                        break;
                    }
                }
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.IsCurrencyPairSelected: " + exc.Message + "\r\n" + exc.StackTrace);
            }

            return Selected;
        }

        /// <summary>
        /// Wraps the provider name in a temporary Organization because only ShortName is compared.
        /// </summary>
        public bool IsCurrencyPairSelected(string ProviderName, string CcyPairName)
        {
            Organization OrganizationObj = new Organization();
            OrganizationObj.ShortName = ProviderName;
            return IsCurrencyPairSelected(OrganizationObj, CcyPairName);
        }

        /// <summary>
        /// Sums selected provider counts across entries, so a provider selected for three pairs
        /// counts three times. An entry that throws is logged and skipped.
        /// </summary>
        public int GetAllSelectedProviders()
        {
            int NoOfProviders = 0;
            for (int i = 0; i < ccyPairOptionsList.Count; i++)
            {
                try
                {
                    FXICcyPairOptions FXICcyPairOptionsObj = ccyPairOptionsList[i];

                    NoOfProviders += FXICcyPairOptionsObj.PricePanelOptionsObj.SelectedProviderList.Count;
                }
                catch (Exception exc)
                {
                    MessageLogger.Instance.LogMessage("Exception at FXIOptions.GetAllSelectedProviders: " + exc.Message + "\r\n" + exc.StackTrace);
                }
            }

            return NoOfProviders;
        }

        /// <summary>
        /// Selected providers of the first entry named CcyPair, keyed by Organization with the
        /// ShortName as value. The ContainsValue check drops a second Organization object with an
        /// already seen ShortName.
        /// </summary>
        public Dictionary<Organization, string> GetAllSubscribedProviders(string CcyPair)
        {
            Dictionary<Organization, string> subscribedProviders = new Dictionary<Organization, string>();

            for (int i = 0; i < ccyPairOptionsList.Count; i++)
            {
                try
                {
                    FXICcyPairOptions FXICcyPairOptionsObj = ccyPairOptionsList[i];
                    if (FXICcyPairOptionsObj.CcyPairName == CcyPair)
                    {
                        PricePanelOptions pricePanelOptionsObj = FXICcyPairOptionsObj.PricePanelOptionsObj;
                        int selectedProvidersCount = pricePanelOptionsObj.SelectedProviderList.Count;

                        for (int j = 0; j < selectedProvidersCount; j++)
                        {
                            Organization organizationObj = pricePanelOptionsObj.SelectedProviderList[j];

                            if (!subscribedProviders.ContainsValue(organizationObj.ShortName))
                            {
                                subscribedProviders[organizationObj] = organizationObj.ShortName;
                            }
                        }
                        break;
                    }
                }
                catch (Exception exc)
                {
                    MessageLogger.Instance.LogMessage("Exception at FXIOptions.GetAllSubscribedProviders(string): " + exc.Message + "\t" + exc.StackTrace);
                }
            }

            return subscribedProviders;
        }

        /// <summary>
        /// Merges selected providers across every entry whose pair is in CcyPairList, deduplicated
        /// by ShortName. Example: EUR/USD and USD/JPY both selecting provider A through separate
        /// objects give one entry, the first seen. A null list returns an empty dictionary.
        /// </summary>
        public Dictionary<Organization,string> GetAllSubscribedProviders(List<string> CcyPairList)
        {
            Dictionary<Organization, string> subscribedProviders = new Dictionary<Organization, string>();

            if (CcyPairList == null)
            {
                return subscribedProviders;
            }

            for (int i = 0; i < ccyPairOptionsList.Count; i++)
            {
                try
                {
                    FXICcyPairOptions FXICcyPairOptionsObj = ccyPairOptionsList[i];
                    string ccyPair = FXICcyPairOptionsObj.CcyPairName;                                        
                    if (!CcyPairList.Contains(ccyPair))
                    {
                        continue;    
                    }
                    PricePanelOptions pricePanelOptionsObj = FXICcyPairOptionsObj.PricePanelOptionsObj;
                    int selectedProvidersCount = pricePanelOptionsObj.SelectedProviderList.Count;

                    for (int j = 0; j < selectedProvidersCount; j++)
                    {
                        Organization organizationObj = pricePanelOptionsObj.SelectedProviderList[j];

                        if (!subscribedProviders.ContainsValue(organizationObj.ShortName))
                        {
                            subscribedProviders[organizationObj] = organizationObj.ShortName;
                        }                        
                    }                                                      
                }
                catch (Exception exc)
                {
                    MessageLogger.Instance.LogMessage("Exception at FXIOptions.GetAllSubscribedProviders_1: " + exc.Message + "\t" + exc.StackTrace);
                }
            }

            return subscribedProviders;
        }

        /// <summary>
        /// Selected providers across all entries, in first-seen order. The ShortName map only
        /// tracks which names were already added.
        /// </summary>
        public List<Organization> GetAllSubscribedProviders()
        {
            List<Organization> subscribedProviders = new List<Organization>();

            var subscribedProvidersShortNameMap = new Dictionary<string, string>();

            for (int i = 0; i < ccyPairOptionsList.Count; i++)
            {
                try
                {
                    FXICcyPairOptions FXICcyPairOptionsObj = ccyPairOptionsList[i];
                    
                    PricePanelOptions pricePanelOptionObj = FXICcyPairOptionsObj.PricePanelOptionsObj;
                    int selectedProvidersCount = pricePanelOptionObj.SelectedProviderList.Count;
                    
                    if(selectedProvidersCount == 0)
                        continue;

                    for (int j = 0; j < selectedProvidersCount; j++)
                    {
                        Organization organizationObj = pricePanelOptionObj.SelectedProviderList[j];

                        if (!subscribedProvidersShortNameMap.ContainsKey(organizationObj.ShortName))
                        {
                            subscribedProviders.Add(organizationObj);
                            subscribedProvidersShortNameMap[organizationObj.ShortName] = string.Empty;
                        }
                    }
                }
                catch (Exception exc)
                {
                    MessageLogger.Instance.LogMessage("Exception at FXIOptions.GetAllSubscribedProviders_2: " + exc.Message + "\t" + exc.StackTrace);
                }
            }

            return subscribedProviders;
        }

        /// <summary>
        /// Pairs whose entries have at least one selected provider and that are in the streaming
        /// pair list. Pairs found only in the RFS list are excluded. The order follows the options
        /// list.
        /// </summary>
        public List<string> GetAllSelectedESPCcyPairs()
        {
            List<string> SelectedCcyPairs = new List<string>();
            for (int i = 0; i < ccyPairOptionsList.Count; i++)
            {
                try
                {
                    string CcyPairName;
                    FXICcyPairOptions FXICcyPairOptionsObj = ccyPairOptionsList[i];

                    PricePanelOptions pricePanelOptionObj = FXICcyPairOptionsObj.PricePanelOptionsObj;
                    int selectedProvidersCount = pricePanelOptionObj.SelectedProviderList.Count;

                    if (selectedProvidersCount == 0)
                        continue;

                    CcyPairName = FXICcyPairOptionsObj.CcyPairName;

                    if (this.currencyPairList.Contains(CcyPairName) == true)
                        SelectedCcyPairs.Add(CcyPairName);
                }
                catch (Exception exc)
                {
                    MessageLogger.Instance.LogMessage("Exception at FXIOptions.GetAllSelectedCcyPairs: " + exc.Message + "\r\n" + exc.StackTrace);
                }
            }

            return SelectedCcyPairs;
        }

        #endregion -------- Subscription Selection Methods --------

        #region -------- Options Synchronization with RefData Returned By Server --------

        /// <summary>
        /// Returns the live list, so callers see later additions.
        /// </summary>
        public List<string> GetNewlyAddedCurrencyPairs()
        {
            return this.newlyAddedCurrencyPairs;
        }

        /// <summary>
        /// Creates entries for newly seen metal pairs that lack one. Each entry gets the server
        /// providers and the metal execution tiers, or the helper's per-pair list when that is
        /// non-empty. Non-blank metal defaults are applied for sizes, show size and maximum order
        /// size, then the entry is added and its providers are synced. Non-metal new pairs get
        /// nothing here and keep falling back to common.
        /// </summary>
        public void CreateFXICcyPairOptionsForMetals()
        {
            foreach (var ccyPair in this.newlyAddedCurrencyPairs)
            {
                if (!string.IsNullOrEmpty(ccyPair))
                {
                    if (!MetalsRepository.IsMetalPair(ccyPair))
                    {
                        continue;
                    }

                    if (this.IsFXICcyPairOptionsExists(ccyPair))
                    {
                        continue;
                    }

                    var fxiCcyPairOptions = new FXICcyPairOptions();
                    fxiCcyPairOptions.CcyPairName = ccyPair;
                    // Assigns the class's server provider list as the entry's available providers.
                    fxiCcyPairOptions.PricePanelOptionsObj.AvailableProviderList = this.availableProviderOrganizarionList;

                    var pricePanelOptions = fxiCcyPairOptions.PricePanelOptionsObj;

                    // Built-in metal tiers are set first; a non-empty helper list replaces them.
                    // The helper list is assigned directly, not cloned as in
                    // ValidateExecutionRange.
                    pricePanelOptions.FXIExecutionRangeList = GetDefaultFXIExecutionRangeOptions(true);

                    var fxiExecutionRangeOptionsList = DefaultFXIExecutionRangeHelper.GetExecutionRangeOptionsList(ccyPair);
                    if(fxiExecutionRangeOptionsList != null && fxiExecutionRangeOptionsList.Count != 0)
                    {
                        pricePanelOptions.FXIExecutionRangeList = fxiExecutionRangeOptionsList;
                    }

                    var metalDefaults = MetalsRepository.GetDefaults(ccyPair);
                    // One trade sizes string serves as both the buy/sell sizes and the price tier
                    // sizes.
                    if (metalDefaults.TradeSizes != null && metalDefaults.TradeSizes != string.Empty)
                    {
                        pricePanelOptions.BuySellSizes = metalDefaults.TradeSizes;
                        pricePanelOptions.PriceTiersSizes = metalDefaults.TradeSizes;
                    }

                    // The dealt amount seeds the price panel defaults, both last dealt sizes, the
                    // default tenor's dealt and order sizes, and the order panel default, so every
                    // size view starts from the same value.
                    if (metalDefaults.DealtAmount != null && metalDefaults.DealtAmount != string.Empty)
                    {
                        pricePanelOptions.DefaultSize = metalDefaults.DealtAmount;

                        pricePanelOptions.LastDealtBidSize = metalDefaults.DealtAmount;
                        pricePanelOptions.LastDealtOfferSize = metalDefaults.DealtAmount;
                        FXITenorOptions fxiTenorOptions = fxiCcyPairOptions.GetFXITenorOptions(AppData.DefaultTenor);
                        fxiTenorOptions.LastDealtBidSize = metalDefaults.DealtAmount;
                        fxiTenorOptions.LastDealtOfferSize = metalDefaults.DealtAmount;

                        fxiTenorOptions.LastBidOrderSize = metalDefaults.DealtAmount;
                        fxiTenorOptions.LastOfferOrderSize = metalDefaults.DealtAmount;

                        fxiCcyPairOptions.OrderPanelOptionsObj.DefaultSize = metalDefaults.DealtAmount;
                    }

                    if (metalDefaults.ShowSize != null && metalDefaults.ShowSize != string.Empty)
                    {
                        fxiCcyPairOptions.OrderPanelOptionsObj.DefaultShowSize = metalDefaults.ShowSize;
                    }

                    if (metalDefaults.MaxOrderSize != null && metalDefaults.MaxOrderSize != string.Empty)
                    {                        
                        fxiCcyPairOptions.OrderPanelOptionsObj.MaximumOrderSize = metalDefaults.MaxOrderSize;                      
                    }

                    // The existence check above already ran, so this add appends.
                    this.AddCcyPairFXIOptions(fxiCcyPairOptions);

                    // Syncs after adding so the provider lists match the server's current RFS
                    // flags.
                    this.SynchronizePriceProviders(fxiCcyPairOptions);
                }
            }
        }

        /// <summary>
        /// Builds four execution range tiers in ascending size order, which GetExecutionRange's
        /// first-fit scan relies on. Metal pairs use 5K, 10K, 20K and 50K, other pairs 5M to 50M.
        /// Market and fill ranges widen with size: 0.5/1, 0.8/1.6, 1.0/2 and 2/3.5. Expiry comes
        /// from Options.GetDefaultExpiryBySize for each size.
        /// </summary>
        private List<FXIExecutionRangeOptions> GetDefaultFXIExecutionRangeOptions(bool IsMetalCcyPair)
        {
            List<FXIExecutionRangeOptions> fxiExecutionRangeOptionsList = new List<FXIExecutionRangeOptions>();
            
            FXIExecutionRangeOptions fxiExecutionRangeOptionsObj = new FXIExecutionRangeOptions();
            fxiExecutionRangeOptionsObj.DealtSize = new Amount(IsMetalCcyPair ? "5K" : "5M");
            fxiExecutionRangeOptionsObj.MarketRange = 0.5;
            fxiExecutionRangeOptionsObj.FillAtMarketRange = 1;
            fxiExecutionRangeOptionsObj.Expiry = Options.GetDefaultExpiryBySize(fxiExecutionRangeOptionsObj.DealtSize.AbsoluteDecimalAmount, IsMetalCcyPair);
            fxiExecutionRangeOptionsList.Add(fxiExecutionRangeOptionsObj);
            
            fxiExecutionRangeOptionsObj = new FXIExecutionRangeOptions();
            fxiExecutionRangeOptionsObj.DealtSize = new Amount(IsMetalCcyPair ? "10K" : "10M");
            fxiExecutionRangeOptionsObj.MarketRange = 0.8;
            fxiExecutionRangeOptionsObj.FillAtMarketRange = 1.6;
            fxiExecutionRangeOptionsObj.Expiry = Options.GetDefaultExpiryBySize(fxiExecutionRangeOptionsObj.DealtSize.AbsoluteDecimalAmount, IsMetalCcyPair);
            fxiExecutionRangeOptionsList.Add(fxiExecutionRangeOptionsObj);
            
            fxiExecutionRangeOptionsObj = new FXIExecutionRangeOptions();
            fxiExecutionRangeOptionsObj.DealtSize = new Amount(IsMetalCcyPair ? "20K" : "20M");
            fxiExecutionRangeOptionsObj.MarketRange = 1.0;
            fxiExecutionRangeOptionsObj.FillAtMarketRange = 2;
            fxiExecutionRangeOptionsObj.Expiry = Options.GetDefaultExpiryBySize(fxiExecutionRangeOptionsObj.DealtSize.AbsoluteDecimalAmount, IsMetalCcyPair);
            fxiExecutionRangeOptionsList.Add(fxiExecutionRangeOptionsObj);
            
            fxiExecutionRangeOptionsObj = new FXIExecutionRangeOptions();
            fxiExecutionRangeOptionsObj.DealtSize = new Amount(IsMetalCcyPair ? "50K" : "50M");
            fxiExecutionRangeOptionsObj.MarketRange = 2;
            fxiExecutionRangeOptionsObj.FillAtMarketRange = 3.5;
            fxiExecutionRangeOptionsObj.Expiry = Options.GetDefaultExpiryBySize(fxiExecutionRangeOptionsObj.DealtSize.AbsoluteDecimalAmount, IsMetalCcyPair);
            fxiExecutionRangeOptionsList.Add(fxiExecutionRangeOptionsObj);
            return fxiExecutionRangeOptionsList;
        }

        /// <summary>
        /// Reconciles the option entries with the current pair lists in a fixed order. It syncs the
        /// common entry's providers, removes entries for pairs in neither list, and records them in
        /// obsoleteCurrencyPairs. It then records pairs without entries as newly added, syncs
        /// providers for pairs that have entries, and repairs the selected pair. If anything
        /// throws, the remaining steps are skipped and the error is logged.
        /// </summary>
        private void SynchronizeOptionsForEachCcyPair()
        {

            try
            {
                this.SynchronizePriceProviders(this.commonFXICcyPairOptions);

                // Local list that shadows the field; it is published to the field after the
                // removals.
                List<string> obsoleteCurrencyPairs = new List<string>();
                for (int i = 0; i < this.ccyPairOptionsList.Count; i++)
                {
                    FXICcyPairOptions FXICcyPairOptionsObj = this.ccyPairOptionsList[i];
                    // Names are collected first and removed in a second loop, so this index loop
                    // is not disturbed by removals.
                    if (!this.IsCcyPairAvailable(FXICcyPairOptionsObj.CcyPairName))
                    {
                        obsoleteCurrencyPairs.Add(FXICcyPairOptionsObj.CcyPairName);
                        continue;
                    }
                }

                for (int i = 0; i < obsoleteCurrencyPairs.Count; i++)
                {
                    string ccyPair = obsoleteCurrencyPairs[i];
                    this.RemoveCcyPairFXIOptions(ccyPair);
                }

                // Published for SynchronizeDefaultCcyPairList, which must run after this method to
                // see it.
                this.obsoleteCurrencyPairs = obsoleteCurrencyPairs;

                for (int i = 0; i < this.currencyPairList.Count; i++)
                {
                    string ccyPair = this.currencyPairList[i];
                    // Recorded once per pair; the Contains check prevents duplicates across
                    // repeated syncs.
                    if (!this.IsFXICcyPairOptionsExists(ccyPair) && !newlyAddedCurrencyPairs.Contains(ccyPair))
                    {
                        newlyAddedCurrencyPairs.Add(ccyPair);
                    }
                    

                    // Only pairs with their own entry are synced, so the common entry is synced
                    // just once, at the top.
                    if (this.IsFXICcyPairOptionsExists(ccyPair))
                    {
                        FXICcyPairOptions FXICcyPairOptionsObj = this.GetFXICcyPairOptions(ccyPair);
                        if (FXICcyPairOptionsObj == null)
                            continue;

                        this.SynchronizePriceProviders(FXICcyPairOptionsObj);
                    }
                }

                // Same treatment for RFS pairs. A pair in both lists is checked twice, but it is
                // recorded only once.
                for (int i = 0; i < this.rfsCurrencyPairList.Count; i++)
                {
                    string ccyPair = this.rfsCurrencyPairList[i];
                    if (!this.IsFXICcyPairOptionsExists(ccyPair) && !newlyAddedCurrencyPairs.Contains(ccyPair))
                    {
                        newlyAddedCurrencyPairs.Add(ccyPair);
                    }

                    if (this.IsFXICcyPairOptionsExists(ccyPair))
                    {
                        FXICcyPairOptions fxiCcyPairOptions = this.GetFXICcyPairOptions(ccyPair);
                        if (fxiCcyPairOptions == null)
                            continue;

                        this.SynchronizePriceProviders(fxiCcyPairOptions);
                    }
                }

                // A null or vanished selection moves to the first streaming pair. It is left
                // unchanged when there are no streaming pairs.
                if (!this.IsCcyPairAvailable(this.selectedCcyPair))
                {
                    if (this.currencyPairList.Count > 0)
                    {
                        this.selectedCcyPair = this.currencyPairList[0];
                    }
                }
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.SynchronizeOptionsForEachCcyPair: " + exc.Message + "\r\n" + exc.StackTrace);

            }
        }

        /// <summary>
        /// Keeps the default pair selection in step with server pairs. On first use, when both
        /// default lists are empty, it selects every streaming pair and then every RFS pair not
        /// already added. Otherwise it drops the pairs recorded as obsolete from both lists and
        /// appends pairs found in neither list to the selected list. Pairs the user moved to the
        /// available list therefore stay unselected.
        /// </summary>
        private void SynchronizeDefaultCcyPairList()
        {
            try
            {
                if ((this.fxiDefaultCurrencyPairs.SelectedCcyPairList == null || this.fxiDefaultCurrencyPairs.SelectedCcyPairList.Count == 0)
                   && (this.fxiDefaultCurrencyPairs.AvailableCcyPairList == null || this.fxiDefaultCurrencyPairs.AvailableCcyPairList.Count == 0))
                {
                    for (int i = 0; i < this.currencyPairList.Count; i++)
                    {
                        this.fxiDefaultCurrencyPairs.SelectedCcyPairList.Add(this.currencyPairList[i]);
                    }
                    for (int i = 0; i < this.rfsCurrencyPairList.Count; i++)
                    {
                        string CcyPair = this.rfsCurrencyPairList[i];
                        if (!this.fxiDefaultCurrencyPairs.SelectedCcyPairList.Contains(CcyPair))
                            this.fxiDefaultCurrencyPairs.SelectedCcyPairList.Add(CcyPair);
                    }
                    return;
                }

                // Depends on obsoleteCurrencyPairs from the latest
                // SynchronizeOptionsForEachCcyPair.
                for (int i = 0; i < this.obsoleteCurrencyPairs.Count; i++)
                {
                    string CcyPair = this.obsoleteCurrencyPairs[i];
                    this.RemoveCcyPairFromDefaultList(CcyPair);
                }

                // AddCcyPairToDefaultSelectedList adds a pair only when it is in neither default
                // list, so calling it for every pair is safe to repeat.
                for (int i = 0; i < this.currencyPairList.Count; i++)
                {
                    string CcyPair = this.currencyPairList[i];
                    this.AddCcyPairToDefaultSelectedList(CcyPair);
                }

                for (int i = 0; i < this.rfsCurrencyPairList.Count; i++)
                {
                    string CcyPair = this.rfsCurrencyPairList[i];
                    this.AddCcyPairToDefaultSelectedList(CcyPair);
                }
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.SynchronizeDefaultCcyPairList: " + exc.Message + "\r\n" + exc.StackTrace);

            }
        }

        /// <summary>
        /// Keeps the default provider selection, held as ShortNames, in step with the server
        /// provider list. On first use, with both lists empty, it selects every server provider.
        /// Otherwise names missing from the server are removed from both lists, and server names
        /// found in neither list are added as selected.
        /// </summary>
        private void SynchronizeDefaultProviderList()
        {
            try
            {
                List<string> newProviderList = new List<string>();
                List<string> obsoleteProviderList = new List<string>();

                // Null organizations are skipped, so only real ShortNames take part in the
                // comparison.
                for (int i = 0; i < availableProviderOrganizarionList.Count; i++)
                {
                    Organization orgObj = availableProviderOrganizarionList[i];
                    if (orgObj != null)
                    {
                        newProviderList.Add(orgObj.ShortName);
                    }
                }

                // First-time case: nothing has been stored yet, so every provider starts selected.
                if ((fxiDefaultProviders.AvailableProviderList == null || fxiDefaultProviders.AvailableProviderList.Count == 0)
                    && (fxiDefaultProviders.SelectedProviderList == null || fxiDefaultProviders.SelectedProviderList.Count == 0))
                {
                    for (int i = 0; i < newProviderList.Count; i++)
                    {
                        fxiDefaultProviders.SelectedProviderList.Add(newProviderList[i]);
                    }
                    return;
                }

                // Collects stale names from both lists before removing any, so the loops are not
                // disturbed by removal.
                for (int i = 0; i < fxiDefaultProviders.AvailableProviderList.Count; i++)
                {
                    string Provider = fxiDefaultProviders.AvailableProviderList[i];
                    if (GetListItemIndex(Provider, newProviderList) == -1)
                        obsoleteProviderList.Add(Provider);
                }

                for (int i = 0; i < fxiDefaultProviders.SelectedProviderList.Count; i++)
                {
                    string Provider = fxiDefaultProviders.SelectedProviderList[i];
                    if (GetListItemIndex(Provider, newProviderList) == -1)
                        obsoleteProviderList.Add(Provider);
                }

                for (int i = 0; i < obsoleteProviderList.Count; i++)
                {
                    string Provider = obsoleteProviderList[i];
                    this.RemoveProvidersFromDefaultList(Provider);
                }

                // New server providers default to selected; providers the user left in the
                // available list stay there.
                for (int i = 0; i < newProviderList.Count; i++)
                {
                    string Provider = newProviderList[i];
                    this.AddProviderToDefaultSelectedList(Provider);
                }


            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.SynchronizeDefaultProviderList: " + exc.Message + "\r\n" + exc.StackTrace);

            }
        }

        /// <summary>
        /// Reconciles currencyPairList with the server's list while keeping surviving pairs in
        /// their order and appending new ones at the end. Example: current [A, B, C] and supported
        /// [C, D, A] give [A, C, D]. Except yields distinct values, so a duplicate in the server
        /// list is added once. A null argument makes Except throw out of this method.
        /// </summary>
        private void SynchronizeCcyPairList(List<string> SupportedCcyPairs)
        {
            List<string> SupportedCurrencyPairList = SupportedCcyPairs.Except(currencyPairList).ToList();
            List<string> ObsoleteCurrencyPairList = CurrencyPairList.Except(SupportedCcyPairs).ToList();

            foreach (string CcyPair in ObsoleteCurrencyPairList)
            {
                currencyPairList.Remove(CcyPair);
            }

            foreach (string CcyPair in SupportedCurrencyPairList)
            {
                currencyPairList.Add(CcyPair);
            }

            // Rebuilds the sorted copy with List.Sort's default string comparer; GetCcyPairList
            // returns it when alphabetical sorting is on.
            sortedCcyPairList = new List<string>(currencyPairList);
            sortedCcyPairList.Sort();
        }

        /// <summary>
        /// Removes the first occurrence of the pair from both default lists; a missing pair is
        /// ignored.
        /// </summary>
        private void RemoveCcyPairFromDefaultList(string CcyPairName)
        {
            int index = GetListItemIndex(CcyPairName, fxiDefaultCurrencyPairs.AvailableCcyPairList);
            if (index != -1)
                fxiDefaultCurrencyPairs.AvailableCcyPairList.RemoveAt(index);

            index = GetListItemIndex(CcyPairName, fxiDefaultCurrencyPairs.SelectedCcyPairList);
            if (index != -1)
                fxiDefaultCurrencyPairs.SelectedCcyPairList.RemoveAt(index);

        }

        /// <summary>
        /// Removes the first occurrence of the provider name from both default provider lists; a
        /// missing name is ignored.
        /// </summary>
        private void RemoveProvidersFromDefaultList(string ProviderName)
        {
            int index = GetListItemIndex(ProviderName, fxiDefaultProviders.AvailableProviderList);
            if (index != -1)
                fxiDefaultProviders.AvailableProviderList.RemoveAt(index);

            index = GetListItemIndex(ProviderName, fxiDefaultProviders.SelectedProviderList);
            if (index != -1)
                fxiDefaultProviders.SelectedProviderList.RemoveAt(index);

        }

        /// <summary>
        /// Appends the pair to the selected list only when it is in neither the selected nor the
        /// available default list.
        /// </summary>
        private void AddCcyPairToDefaultSelectedList(string CcyPairName)
        {
            int AvailableIndex = GetListItemIndex(CcyPairName, fxiDefaultCurrencyPairs.SelectedCcyPairList);
            int SelectedIndex = GetListItemIndex(CcyPairName, fxiDefaultCurrencyPairs.AvailableCcyPairList);
            if (AvailableIndex != -1 || SelectedIndex != -1)
                return;

            this.fxiDefaultCurrencyPairs.SelectedCcyPairList.Add(CcyPairName);
        }

        /// <summary>
        /// Appends the provider to the selected list only when it is in neither default provider
        /// list.
        /// </summary>
        private void AddProviderToDefaultSelectedList(string ProviderName)
        {
            int AvailableIndex = GetListItemIndex(ProviderName, fxiDefaultProviders.SelectedProviderList);
            int SelectedIndex = GetListItemIndex(ProviderName, fxiDefaultProviders.AvailableProviderList);
            if (AvailableIndex != -1 || SelectedIndex != -1)
                return;

            this.fxiDefaultProviders.SelectedProviderList.Add(ProviderName);
        }

        /// <summary>
        /// Index of the first exact string match, or -1. A null list throws inside the try, which
        /// is logged and also gives -1.
        /// </summary>
        int GetListItemIndex(string SearchItem, List<string> SearchList)
        {
            int Index = -1;
            try
            {
                for (int i = 0; i < SearchList.Count; i++)
                {
                    if (SearchList[i] == SearchItem)
                    {
                        Index = i;
                        break;
                    }
                }
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.GetListItemIndex: " + exc.Message + "\r\n" + exc.StackTrace);
            }

            return Index;
        }
        #endregion
        #region -------- Updates Depending on Provider Changes From Backend -------

        /// <summary>
        /// Applies server renames by changing ShortName in place on the Organization objects in
        /// each entry's available and selected provider lists. ProviderNameMap maps each old name
        /// to its new one. The common entry is not in ccyPairOptionsList, so it is not renamed
        /// here.
        /// </summary>
        public void UpdatePriceProviders(Dictionary<string, string> ProviderNameMap)
        {
            if (ProviderNameMap == null)
                return;

            if (ccyPairOptionsList == null)
                return;

            try
            {                
                for (int i = 0; i < ccyPairOptionsList.Count; i++)
                {
                    FXICcyPairOptions FXICcyPairOptionsObj = ccyPairOptionsList[i];
                    List<Organization> AvailableProviderList = FXICcyPairOptionsObj.PricePanelOptionsObj.AvailableProviderList;
                    for (int j = 0; j < AvailableProviderList.Count; j++)
                    {
                        Organization orgObj = AvailableProviderList[j];
                        if (orgObj != null && ProviderNameMap.ContainsKey(orgObj.ShortName))
                            orgObj.ShortName = ProviderNameMap[orgObj.ShortName];
                    }

                    List<Organization> SelectedProviderList = FXICcyPairOptionsObj.PricePanelOptionsObj.SelectedProviderList;
                    for (int j = 0; j < SelectedProviderList.Count; j++)
                    {
                        Organization orgObj = SelectedProviderList[j];
                        if (orgObj != null && ProviderNameMap.ContainsKey(orgObj.ShortName))
                            orgObj.ShortName = ProviderNameMap[orgObj.ShortName];
                    }
                }
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.UpdatePriceProviders: " + exc.Message + "\r\n" + exc.StackTrace);
            }
        }

        /// <summary>
        /// Reconciles one entry's provider lists with the server list. Object lists are first
        /// rebuilt from the comma strings if empty. Each server provider not reported as selected
        /// is then added as available for streaming, and also for RFS when RFS-enabled. Available
        /// and selected providers the server no longer offers, or no longer RFS-enables for the RFS
        /// lists, are removed. Each removal pass collects first and removes afterwards to avoid
        /// changing a list while indexing it.
        /// </summary>
        private void SynchronizePriceProviders(FXICcyPairOptions FXICcyPairOptionsObj)
        {
            if (FXICcyPairOptionsObj == null)
                return;

            PricePanelOptions pricePanelOptionsObj = FXICcyPairOptionsObj.PricePanelOptionsObj;
            if (pricePanelOptionsObj == null)
                return;

            try
            {
                // Must run first so the availability checks below see providers restored from the
                // stored comma-separated names.
                this.UpdateProvidersFromComaSeparatedList(pricePanelOptionsObj);
                for (int i = 0; i < this.availableProviderOrganizarionList.Count; i++)
                {
                    Organization newOrgObj = this.availableProviderOrganizarionList[i];
                    if (newOrgObj != null)
                    {

                        // AddProvider runs only when IsSelectedProviderAvailable returns false for
                        // the streaming type.
                        if (!pricePanelOptionsObj.IsSelectedProviderAvailable(newOrgObj, SubscriptionRequestTypes.AnyStreaming))
                        {
                            pricePanelOptionsObj.AddProvider(newOrgObj, SubscriptionRequestTypes.AnyStreaming);
                        }

                        // The RFS side is added only for providers the server marks as
                        // RFS-enabled.
                        if (newOrgObj.IsRFSEnabled && !pricePanelOptionsObj.IsSelectedProviderAvailable(newOrgObj, SubscriptionRequestTypes.RequestForStream))
                        {
                            pricePanelOptionsObj.AddProvider(newOrgObj, SubscriptionRequestTypes.RequestForStream);
                        }                        
                    }
                }

                // Streaming available providers are removed once the server list no longer has
                // their ShortName.
                List<Organization> providersForRemoval = new List<Organization>();
                for (int i = 0; i < pricePanelOptionsObj.AvailableProviderList.Count; i++)
                {
                    Organization oldOrgObj = pricePanelOptionsObj.AvailableProviderList[i];
                    if (oldOrgObj != null)
                    {
                        if (!IsProviderAvailable(oldOrgObj, SubscriptionRequestTypes.AnyStreaming))
                            providersForRemoval.Add(oldOrgObj);
                    }
                }
                for (int i = 0; i < providersForRemoval.Count; i++)
                {
                    Organization oldOrgObj = providersForRemoval[i];
                    if (oldOrgObj != null)
                        pricePanelOptionsObj.RemoveProvider(oldOrgObj, SubscriptionRequestTypes.AnyStreaming);
                }
                
                providersForRemoval = new List<Organization>();
                for (int i = 0; i < pricePanelOptionsObj.RFSAvailableProviderList.Count; i++)
                {
                    Organization oldOrgObj = pricePanelOptionsObj.RFSAvailableProviderList[i];
                    if (oldOrgObj != null)
                    {
                        // For RequestForStream, IsProviderAvailable returns the server's
                        // IsRFSEnabled flag, so a provider that is still present but has RFS
                        // disabled also leaves the RFS lists.
                        if (!IsProviderAvailable(oldOrgObj, SubscriptionRequestTypes.RequestForStream))
                            providersForRemoval.Add(oldOrgObj);
                    }
                }
                for (int i = 0; i < providersForRemoval.Count; i++)
                {
                    Organization oldOrgObj = providersForRemoval[i];
                    if (oldOrgObj != null)
                        pricePanelOptionsObj.RemoveProvider(oldOrgObj, SubscriptionRequestTypes.RequestForStream);
                }

                // The collection list is cleared and reused for the selected-provider passes.
                providersForRemoval.Clear();
                for (int i = 0; i < pricePanelOptionsObj.SelectedProviderList.Count; i++)
                {
                    Organization oldOrgObj = pricePanelOptionsObj.SelectedProviderList[i];
                    if (oldOrgObj != null)
                    {
                        if (!IsProviderAvailable(oldOrgObj, SubscriptionRequestTypes.AnyStreaming))
                            providersForRemoval.Add(oldOrgObj);
                    }
                }
                for (int i = 0; i < providersForRemoval.Count; i++)
                {
                    Organization oldOrgObj = providersForRemoval[i];
                    if (oldOrgObj != null)
                        pricePanelOptionsObj.RemoveSelectedProvider(oldOrgObj, SubscriptionRequestTypes.AnyStreaming);
                }
                providersForRemoval.Clear();
                for (int i = 0; i < pricePanelOptionsObj.RFSSelectedProviderList.Count; i++)
                {
                    Organization oldOrgObj = pricePanelOptionsObj.RFSSelectedProviderList[i];
                    if (oldOrgObj != null)
                    {
                        if (!IsProviderAvailable(oldOrgObj, SubscriptionRequestTypes.RequestForStream))
                            providersForRemoval.Add(oldOrgObj);
                    }
                }
                for (int i = 0; i < providersForRemoval.Count; i++)
                {
                    Organization oldOrgObj = providersForRemoval[i];
                    if (oldOrgObj != null)
                        pricePanelOptionsObj.RemoveSelectedProvider(oldOrgObj, SubscriptionRequestTypes.RequestForStream);
                }
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.SynchronizePriceProviders: " + exc.Message + "\r\n" + exc.StackTrace);
            }
        }

        /// <summary>
        /// First server organization with the given ShortName, or null when none matches.
        /// </summary>
        Organization GetOrganizationFromShortName(string ShortName)
        {
            Organization OrganizationObj = null;
            for (int i = 0; i < availableProviderOrganizarionList.Count; i++)
            {
                Organization location = availableProviderOrganizarionList[i];
                if (location != null)
                {
                    if (location.ShortName == ShortName)
                    {
                        OrganizationObj = location;
                        break;
                    }
                }
            }

            return OrganizationObj;
        }

        /// <summary>
        /// Restores Organization lists from the stored comma-separated ShortName strings when the
        /// object lists are empty. Empty pieces and names no longer on the server are dropped.
        /// Example: "A,,B" with only A on the server yields [A]. When neither RFS list holds
        /// anything, the RFS selection is seeded with every RFS-enabled server provider. The two
        /// RFS blocks run that seeding test on the stored strings and on the object lists.
        /// </summary>
        void UpdateProvidersFromComaSeparatedList(PricePanelOptions PricePanelOptionsObj)
        {
            try
            {
                if (PricePanelOptionsObj.AvailableProviderList == null || PricePanelOptionsObj.AvailableProviderList.Count == 0)
                {
                    char[] Delim = new char [] { ',' };
                    string[] ProviderShortnames = PricePanelOptionsObj.AvailableProviderListEx.Split(Delim);

                    List<Organization> Providers = new List<Organization>();

                    foreach (string ShortName in ProviderShortnames)
                    {
                        if (ShortName == null || ShortName == string.Empty)
                            continue;
                        Organization ogObj = GetOrganizationFromShortName(ShortName);
                        if (ogObj != null)
                            Providers.Add(ogObj);
                    }

                    PricePanelOptionsObj.AvailableProviderList = Providers;
                }

                if (PricePanelOptionsObj.SelectedProviderList == null || PricePanelOptionsObj.SelectedProviderList.Count == 0)
                {
                    char[] Delim = new char[] { ',' };
                    string[] ProviderShortnames = PricePanelOptionsObj.SelectedProviderListEx.Split(Delim);

                    List<Organization> Providers = new List<Organization>();

                    foreach (string ShortName in ProviderShortnames)
                    {
                        if (ShortName == null || ShortName == string.Empty)
                            continue;
                        Organization ogObj = GetOrganizationFromShortName(ShortName);
                        if (ogObj != null)
                            Providers.Add(ogObj);
                    }

                    PricePanelOptionsObj.SelectedProviderList = Providers;
                }
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.UpdateProvidersFromComaSeparatedList: " + exc.Message + "\r\n" + exc.StackTrace);
            }

            // When both RFS strings are blank, every RFS-enabled provider becomes selected and the
            // available string is cleared.
            try
            {
                if (PricePanelOptionsObj.RFSAvailableProviderListEx == null || PricePanelOptionsObj.RFSAvailableProviderListEx == string.Empty)
                {
                    if (PricePanelOptionsObj.RFSSelectedProviderListEx == null || PricePanelOptionsObj.RFSSelectedProviderListEx == string.Empty)
                    {
                        List<Organization> Providers = new List<Organization>();
                        foreach (string ShortName in GetRFSEnabledProvidersList())
                        {
                            if (ShortName == null || ShortName == string.Empty)
                                continue;
                            Organization ogObj = GetOrganizationFromShortName(ShortName);
                            if (ogObj != null)
                                Providers.Add(ogObj);
                        }

                        // NO available providers
                        PricePanelOptionsObj.RFSAvailableProviderListEx = string.Empty;

                        PricePanelOptionsObj.RFSSelectedProviderList = Providers;
                    }
                }
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.UpdateProvidersFromComaSeparatedList_1: " + exc.Message + "\r\n" + exc.StackTrace);
            }

            // Same seeding when both RFS object lists are empty, even if the strings were not
            // blank.
            try
            {
                if (PricePanelOptionsObj.RFSAvailableProviderList == null || PricePanelOptionsObj.RFSAvailableProviderList.Count == 0)
                {
                    if (PricePanelOptionsObj.RFSSelectedProviderList == null || PricePanelOptionsObj.RFSSelectedProviderList.Count == 0)
                    {
                        List<Organization> Providers = new List<Organization>();
                        foreach (string ShortName in GetRFSEnabledProvidersList())
                        {
                            if (ShortName == null || ShortName == string.Empty)
                                continue;
                            Organization ogObj = GetOrganizationFromShortName(ShortName);
                            if (ogObj != null)
                                Providers.Add(ogObj);
                        }

                        // NO available providers
                        PricePanelOptionsObj.RFSAvailableProviderListEx = string.Empty;

                        PricePanelOptionsObj.RFSSelectedProviderList = Providers;
                    }
                }
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.UpdateProvidersFromComaSeparatedList_2: " + exc.Message + "\r\n" + exc.StackTrace);
            }
        }

        /// <summary>
        /// Finds the server organization with the same ShortName. For AnyStreaming, a match means
        /// available; for RequestForStream, the answer is that organization's IsRFSEnabled. For
        /// other request types, or when no match is found, the answer is false.
        /// </summary>
        private bool IsProviderAvailable(Organization OrganizationObj, SubscriptionRequestTypes SubscriptionRequestType)
        {
            bool isProviderAvailable = false;
            try
            {
                for (int i = 0; i < availableProviderOrganizarionList.Count; i++)
                {
                    Organization newOrgObj = availableProviderOrganizarionList[i];
                    if (newOrgObj != null && newOrgObj.ShortName == OrganizationObj.ShortName)
                    {
                        if (SubscriptionRequestType == SubscriptionRequestTypes.AnyStreaming)
                        {
                            isProviderAvailable = true;
                        }

                        if (SubscriptionRequestType == SubscriptionRequestTypes.RequestForStream)
                        {
                            isProviderAvailable = newOrgObj.IsRFSEnabled;
                        }

                        break;
                    }
                }
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.IsProviderAvailable: " + exc.Message + "\r\n" + exc.StackTrace);
            }

            return isProviderAvailable;
        }

        /// <summary>
        /// Moves a provider from selected back to available on every entry. The Organization comes
        /// from the server list, so an unknown name passes null to the panel calls. An entry that
        /// throws is logged and the loop continues.
        /// </summary>
        public void CancelAllSubscriptionsForProvider(string ProviderShortName)
        {
            Organization ProviderOrgObj = GetProviderOrganization(ProviderShortName);

            if(FXICcyPairOptionsList == null)
            {
                return;
            }

            for (int i = 0; i < FXICcyPairOptionsList.Count; i++)
            {
                try
                {
                    FXICcyPairOptions FXICcyPairOptionsObj = FXICcyPairOptionsList[i];
                    FXICcyPairOptionsObj.PricePanelOptionsObj.RemoveSelectedProvider(ProviderOrgObj, SubscriptionRequestTypes.AnyStreaming);
                    FXICcyPairOptionsObj.PricePanelOptionsObj.AddProvider(ProviderOrgObj, SubscriptionRequestTypes.AnyStreaming);
                }
                catch (Exception exc)
                {
                    MessageLogger.Instance.LogMessage("Exception at FXIOptions.CancelAllSubscriptionsForProvider. " + exc.Message + "\r\n" + exc.StackTrace);
                }
            }
        }

        #endregion

        #region Other methods

        public bool IsFXIAppLocked()
        {
            return this.fxiAppLocked;
        }

        /// <summary>
        /// Pairs removed by the last synchronization; empty until one has run.
        /// </summary>
        public List<string> GetObsoleteCurrencyPairs()
        {
            return this.obsoleteCurrencyPairs;
        }

        /// <summary>
        /// Sales dealer spread tick from the resolved entry. The default is 1, which is kept when
        /// reading the options fails.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        public double GetSalesDealerSpreadIncrement(string CcyPairName)
        {
            double spreadIncrement = 1;
            try
            {
                FXICcyPairOptions FXICcyPairOptionsObj = GetFXICcyPairOptions(CcyPairName);
                if (FXICcyPairOptionsObj != null)
                    spreadIncrement = FXICcyPairOptionsObj.PricePanelOptionsObj.SalesDealerSpreadTick;
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.GetSalesDealerSpreadIncrement: " + exc.Message + "\r\n" + exc.StackTrace);
            }

            return spreadIncrement;
        }

        /// <summary>
        /// Builds the list of RFS pairs whose quote convention is marked NonDeliverable and reuses
        /// it once it holds any pair. If none qualify, the list stays empty and is rebuilt on the
        /// next call. Returns the empty list when there is no ref data object or no RFS pairs.
        /// </summary>
        public List<string> GetNDFCurrencyPairsList()
        {
            if (ndfCurrencyPairList != null && ndfCurrencyPairList.Count > 0)
                return ndfCurrencyPairList;

            if (ndfCurrencyPairList == null)
                ndfCurrencyPairList = new List<string>();

            FXIRefData fxiRefData = (FXIRefData)AppData.FXIRefDataObj;
            if (fxiRefData == null)
                return ndfCurrencyPairList;

            if (rfsCurrencyPairList == null || rfsCurrencyPairList.Count == 0)
                return ndfCurrencyPairList;

            foreach(string ccyPair in this.rfsCurrencyPairList)
            {
                FXRateBasis fxRateBasisObj = fxiRefData.GetQuoteConvention(ccyPair);
                if (fxRateBasisObj.NonDeliverable == true)
                    if (!ndfCurrencyPairList.Contains(ccyPair))
                        ndfCurrencyPairList.Add(ccyPair);
            }

            return  ndfCurrencyPairList;
        }

        /// <summary>
        /// Builds the supported tenor list from the login response's TENORS value. The value is
        /// uppercased, split on commas and trimmed. Tenors implied by SN, TN and ON are added, and
        /// SPOT is always added. Known short tenors are then moved to the front in a fixed order.
        /// Example: "1M, sn ,TN" gives [1M, SN, TN], then adds SPOT, 1D and TOM, and ends as [TN,
        /// SN, TOM, SPOT, 1D, 1M]. A missing or empty value leaves the list unchanged.
        /// </summary>
        public void UpdateTenorsListFromLoginResponse()
        {
            if ((AppData.LoginResponse != null) && (AppData.LoginResponse.ContainsKey("TENORS")))
            {
                string Tenors = AppData.LoginResponse["TENORS"];
                if (String.IsNullOrEmpty(Tenors))
                    return;

                List<string> SortedDefaultTenors = GetSortedDefaultTenors();

                Tenors = Converter.ConvertToUpper(Tenors);
                string[] TenorCollection = Tenors.Split(new char[] { ',' });
                List<string> newTenorsON = new List<string>();

                foreach (string tenor in TenorCollection)
                {
                    if (!(String.IsNullOrEmpty(tenor)))
                    {
                        newTenorsON.Add(tenor.Trim());
                    }
                }

                // Each overnight code implies the two value-date tenors next to it. For example,
                // TN adds TOM and SPOT.
                if (newTenorsON.Contains("SN"))
                {
                    AddTenorToList(newTenorsON,"SPOT");
                    AddTenorToList(newTenorsON, "1D");
                }

                if (newTenorsON.Contains("TN"))
                {
                    AddTenorToList(newTenorsON, "TOM");
                    AddTenorToList(newTenorsON, "SPOT");
                }

                if (newTenorsON.Contains("ON"))
                {
                    AddTenorToList(newTenorsON, "TOD");
                    AddTenorToList(newTenorsON, "TOM");
                }

                AddTenorToList(newTenorsON, "SPOT");
                                
                List<string> toMoveToTop = new List<string>();
                foreach (string tenor in SortedDefaultTenors)
                {
                    if (newTenorsON.Contains(tenor))
                    {
                        newTenorsON.Remove(tenor);
                        toMoveToTop.Add(tenor);
                    }
                }

                // Inserting at index 0 in reverse keeps the moved tenors in GetSortedDefaultTenors
                // order at the top, ahead of the longer tenors in their original order.
                for (int i = toMoveToTop.Count - 1; i >= 0; i--)
                {
                    newTenorsON.Insert(0, toMoveToTop[i]);
                }

                this.SupportedTenorsList = newTenorsON; 
            }
        }

        /// <summary>
        /// Fixed front-of-list order used to rank short tenors.
        /// </summary>
        private List<string> GetSortedDefaultTenors()
        {
            return new List<string>() { "ON", "TN", "SN","TOD", "TOM", "SPOT","1D" };
        }

        /// <summary>
        /// Appends only when absent, so the implied tenors never duplicate.
        /// </summary>
        private void AddTenorToList(List<string> Tenors, string Tenor)
        {
            if (!(Tenors.Contains(Tenor)))
            {
                Tenors.Add(Tenor);
            }
        }

        /// <summary>
        /// Orders pairs with the preferred major pairs first, in preferredCcyPairs order, and the
        /// rest alphabetically. Example: [USD/JPY, AUD/CAD, EUR/USD] gives [EUR/USD, USD/JPY,
        /// AUD/CAD]. The caller's list is sorted in place as a side effect. A null or empty input,
        /// or an exception, returns the input list.
        /// </summary>
        public static List<string> GetSortedCcyPairList(List<string> CcyPairList)
        {
            if (CcyPairList == null || CcyPairList.Count == 0)
                return CcyPairList;

            List<string> sortedList = new List<string>();

            try
            {
                // The in-place sort is what makes the non-preferred remainder come out
                // alphabetical.
                CcyPairList.Sort();

                List<string> prefList = new List<string>(); //preferred rates list
                List<string> alphabeticalList = new List<string>();

                foreach (string ccyPair in preferredCcyPairs)
                {
                    if (CcyPairList.Contains(ccyPair))
                    {
                        prefList.Add(ccyPair);
                    }
                }

                foreach (string ccyPair in CcyPairList)
                {
                    if (!prefList.Contains(ccyPair))
                    {
                        alphabeticalList.Add(ccyPair);
                    }
                }

                sortedList.AddRange(prefList);
                sortedList.AddRange(alphabeticalList);
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.Technical, "Exception while sorting ccypairs...", exc);

                return CcyPairList;
            }

            return sortedList;
        }

        /// <summary>
        /// Returns a fresh copy of the server-ordered pairs, or the shared sorted list itself when
        /// alphabetical sorting is on. The sorted list reflects only the last
        /// SynchronizeCcyPairList call.
        /// </summary>
        public List<string> GetCcyPairList()
        {
            var sortedCcyPairList = new List<string>(this.CurrencyPairList);
            if(this.SortCurrencyPairsAlphabetically)
            {
                sortedCcyPairList = this.sortedCcyPairList;
            }

            return sortedCcyPairList;
        }

        /// <summary>
        /// The order matters. The pair list must be current before obsolete entries are found, and
        /// the default list sync reads the obsolete pairs that step records.
        /// </summary>
        public void SetCcyPairList(List<string> SupportedCcyPairs)
        {
            this.SynchronizeCcyPairList(SupportedCcyPairs);
            this.SynchronizeOptionsForEachCcyPair();
            this.SynchronizeDefaultCcyPairList();
        }

        /// <summary>
        /// Passes a number format change to the price and order panels of every entry and of the
        /// common entry.
        /// </summary>
        public void HandleNumberFormatChange()
        {
            foreach (FXICcyPairOptions FXICcyPairOptionsObj in this.ccyPairOptionsList)
            {
                if (FXICcyPairOptionsObj != null)
                {
                    FXICcyPairOptionsObj.PricePanelOptionsObj.HandleNumberFormatChange();
                    FXICcyPairOptionsObj.OrderPanelOptionsObj.HandleNumberFormatChange();
                }
            }

            commonFXICcyPairOptions.PricePanelOptionsObj.HandleNumberFormatChange();
            commonFXICcyPairOptions.OrderPanelOptionsObj.HandleNumberFormatChange();
        }

        #endregion
        #endregion

        #region -- Callback Methods --

        #endregion

        #region -- Public Properties --

        public bool FXIAppLocked
        {
            get { return this.fxiAppLocked; }
            set { this.fxiAppLocked = value; }
        }

        public bool SingleClickDealing
        {
            get { return this.singleClickDealing; }
            set { this.singleClickDealing = value; }
        }
        
        public bool DisplayAvailableAmtInBookDepth
        {
            get { return this.displayAvailableAmtInBookDepth; }
            set { this.displayAvailableAmtInBookDepth = value; }
        }

        public bool SortCurrencyPairsAlphabetically
        {
            get { return this.sortCurrencyPairsAlphabetically; }
            set { this.sortCurrencyPairsAlphabetically = value; }
        }

        /// <summary>
        /// Replaces the list without any synchronization or re-sort; SetCcyPairList is the path
        /// that reconciles.
        /// </summary>
        public List<string> CurrencyPairList
        {
            get { return this.currencyPairList; }
            set { this.currencyPairList = value; }
        }

        /// <summary>
        /// Assigning triggers option and default-list synchronization against the new RFS pairs;
        /// the streaming list is not reconciled here.
        /// </summary>
        public List<string> RFSCurrencyPairList
        {
            get { return this.rfsCurrencyPairList; }
            set 
            { 
                this.rfsCurrencyPairList = value;
                this.SynchronizeOptionsForEachCcyPair();
                this.SynchronizeDefaultCcyPairList();
            }
        }

        /// <summary>
        /// Assigning refreshes the default provider selection and the RFS-enabled name list from
        /// the new server providers.
        /// </summary>
        [XmlArrayItem("Organization")]
        [XmlArray("AvailableProviderOrganizarionList")]
        public List<Organization> AvailableProviderOrganizarionList
        {
            get { return this.availableProviderOrganizarionList; }
            set
            {
                this.availableProviderOrganizarionList = value;
                this.SynchronizeDefaultProviderList();
                this.UpdateRFSEnabledProvidersList();
            }
        }

        [XmlArrayItem("Tenor")]
        [XmlArray("AvailableTenorList")]
        public List<Tenor> AvailableTenorList
        {
            get { return this.availableTenorList; }
            set { this.availableTenorList = value; }
        }

        public string SelectedCcyPair
        {
            get { return this.selectedCcyPair; }
            set { this.selectedCcyPair = value; }
        }

        /// <summary>
        /// When false, the common entry is treated as unmodified. GetExecutionRange then prefers
        /// the helper's per-pair defaults, and the flag's negation is passed to IsEqual in
        /// SetFXICcyPairOptions.
        /// </summary>
        public bool IsCommonCcyPairOptionsModified { get; set; }

        public bool EnableOrderEntry
        {
            get { return this.enableOrderEntry; }
            set { this.enableOrderEntry = value; }
        }

        public SubscriptionViews SubscriptionViewType
        {
            get { return this.subscriptionViewType; }
            set { this.subscriptionViewType = value; }
        }

        /// <summary>
        /// Replacing the list does not clear the execution range or price tier caches.
        /// </summary>
        [XmlArrayItem("FXICcyPairOptions")]
        [XmlArray("FXICcyPairOptionsList")]
        public List<FXICcyPairOptions> FXICcyPairOptionsList
        {
            get { return this.ccyPairOptionsList; }
            set { this.ccyPairOptionsList = value; }
        }

        public FXIDefaultCurrencyPairs FXIDefaultCurrencyPairsObj
        {
            get { return this.fxiDefaultCurrencyPairs; }
            set { this.fxiDefaultCurrencyPairs = value; }
        }

        public FXIDefaultProviders FXIDefaultProvidersObj
        {
            get { return this.fxiDefaultProviders; }
            set { this.fxiDefaultProviders = value; }
        }

        public FXIDefaultCurrencyPairs FXIDefaultRFSCurrencyPairsObj
        {
            get { return this.fxiDefaultRFSCurrencyPairs; }
            set { this.fxiDefaultRFSCurrencyPairs = value; }
        }

        public FXIDefaultProviders FXIDefaultRFSProvidersObj
        {
            get { return this.fxiDefaultRFSProviders; }
            set { this.fxiDefaultRFSProviders = value; }
        }

        public List<string> TenorSuffixList
        {
            get { return this.tenorSuffixList; }
            set { this.tenorSuffixList = value; }
        }

        public List<string> SupportedTenorsList
        {
            get { return this.supportedTenorsList; }
            set { this.supportedTenorsList = value; }
        }

        public FXICcyPairOptions FXIDefaultFXICcyPairOptions
        {
            get { return this.fxiDefaultFXICcyPairOptions; }
            set {this.fxiDefaultFXICcyPairOptions = value;}
        }

        /// <summary>
        /// The fallback entry; replacing it changes what every pair without its own entry resolves
        /// to.
        /// </summary>
        public FXICcyPairOptions CommonFXICcyPairOptions
        {
            get { return this.commonFXICcyPairOptions; }
            set { this.commonFXICcyPairOptions = value; }
        }
        #endregion

        #region -- Methods to help Gridder agent controller --
        /// <summary>
        /// Moves a provider from available to selected for each listed pair and the given request
        /// type. Pairs without their own entry resolve to the common options, which are changed
        /// instead. Null arguments or an empty list do nothing.
        /// </summary>
        public void AddProviderToCcyPairs(Organization OrganizationObj, List<string> CcyPairList, SubscriptionRequestTypes SubscriptionRequestType)
        {
            if (OrganizationObj == null)
                return;

            if (CcyPairList == null || CcyPairList.Count == 0)
                return;

            for (int i = 0; i < CcyPairList.Count; i++)
            {
                try
                {
                    string CcyPair = CcyPairList[i];

                    FXICcyPairOptions FXICcyPairOptionsObj = this.GetFXICcyPairOptions(CcyPair);
                    if (FXICcyPairOptionsObj == null)
                        continue;

                    FXICcyPairOptionsObj.PricePanelOptionsObj.AddSelectedProvider(OrganizationObj, SubscriptionRequestType);
                    FXICcyPairOptionsObj.PricePanelOptionsObj.RemoveProvider(OrganizationObj, SubscriptionRequestType);
                }
                catch (Exception exc)
                {
                    MessageLogger.Instance.LogMessage("Exception at FXIOptions.AddProviderToCcyPairs: " + exc.Message + "\r\n" + exc.StackTrace);
                }

            }
        }

        /// <summary>
        /// Server organization with the given ShortName, or null when none matches or a null entry
        /// makes the comparison throw.
        /// </summary>
        public Organization GetProviderOrganization(string Name)
        {
            Organization OrganizationObj = null;
            try
            {
                for (int i = 0; i < availableProviderOrganizarionList.Count; i++)
                {
                    OrganizationObj = availableProviderOrganizarionList[i];
                    if (OrganizationObj.ShortName == Name)
                        break;
                    OrganizationObj = null;
                }
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.GetProviderOrganization: " + exc.Message + "\r\n" + exc.StackTrace);
            }

            return OrganizationObj;
        }
        
        #endregion

        #region -- ref data sync with server --

        /// <summary>
        /// Trading is enabled by default; the constructor sets the same value.
        /// </summary>
        private bool isTradingEnabledByUser = true;

        public bool IsTradingEnabledByUser
        {
            get { return this.isTradingEnabledByUser; }
            set { this.isTradingEnabledByUser = value; }
        }

        /// <summary>
        /// Excluded from XML serialization, so it always starts unset.
        /// </summary>
        [XmlIgnore]
        public string TestModePreferredProvider { get; set; }
        
        public string CcyPairsQryTS
        {
            get { return ccyPairsQryTS; }
            set { ccyPairsQryTS = value; }
        }

        public string ProviderOrgQryTS
        {
            get { return providerOrgQryTS; }
            set { providerOrgQryTS = value; }
        }

        public string OrderMatchingOrgQryTS
        {
            get { return orderMatchingOrgQryTS; }
            set { orderMatchingOrgQryTS = value; }
        }

        public string FXRateBasisQryTS
        {
            get { return fxRateBasisQryTS; }
            set { fxRateBasisQryTS = value; }
        }
        #endregion

        #region -- Order Entry Options --

        /// <summary>
        /// Normalizes each entry's BuySellSizes to ';' separators. With the European format label,
        /// periods then become commas. Commas are converted first so the new decimal commas are not
        /// mistaken for separators. Example: "1.5M,2M" becomes "1.5M;2M", then "1,5M;2M" for the
        /// European format. Null strings and the common entry are left alone.
        /// </summary>
        public void ConvertAmountSeparator(string decimalFormat)
        {
            try
            {
                for (int i = 0; i < this.FXICcyPairOptionsList.Count; i++)
                {
                    FXICcyPairOptions FXICcyPairOptionsObj = this.FXICcyPairOptionsList[i];
                    string amountList = FXICcyPairOptionsObj.PricePanelOptionsObj.BuySellSizes;

                    if (amountList == null)
                        continue;

                    amountList = amountList.Replace(',', ';');

                    if (decimalFormat == "European: e.g. 1.000.000,00")
                    {
                        amountList = amountList.Replace('.', ',');
                    }

                    FXICcyPairOptionsObj.PricePanelOptionsObj.BuySellSizes = amountList;
                }
            }
            catch (Exception exc)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIOptions.ConvertAmountSeparator: " + exc.Message + "\r\n" + exc.StackTrace);
            }
        }

        /// <summary>
        /// Rebuilds the RFS-enabled ShortName list from the current server providers; the
        /// AvailableProviderOrganizarionList setter calls it.
        /// </summary>
        public void UpdateRFSEnabledProvidersList()
        {
            this.rfEnabledProvidersList.Clear();
            foreach (Organization orgObj in this.availableProviderOrganizarionList)
            {
                if (orgObj != null && orgObj.IsRFSEnabled)
                {
                    this.rfEnabledProvidersList.Add(orgObj.ShortName);
                }
            }
        }

        /// <summary>
        /// Returns the live list, which UpdateRFSEnabledProvidersList clears and refills.
        /// </summary>
        public List<string> GetRFSEnabledProvidersList()
        {
            return this.rfEnabledProvidersList;
        }

        public bool UseFullAvailableAmountForDisplay
        {
            get { return this.useFullAvailableAmountForDisplay; }
            set { this.useFullAvailableAmountForDisplay = value; }
        }

        public bool DisplayPriceSpreads
        {
            get { return this.displayPriceSpreads; }
            set { this.displayPriceSpreads = value; }
        }

        public bool DisplayZeroSizes
        {
            get { return this.displayZeroSizes; }
            set { this.displayZeroSizes = value; }
        }

        public bool ShowPricesForMaxSizeAvailable
        {
            get { return this.showPricesForMaxSizeAvailable; }
            set { this.showPricesForMaxSizeAvailable = value; }
        }

        public bool ShowTopOfBookPriceOnBoard
        {
            get { return this.showTopOfBookPriceOnBoard; }
            set { this.showTopOfBookPriceOnBoard = value; }
        }

        /// <summary>
        /// Values below 1.0 are ignored silently, so 0.5 keeps the previous multiplier.
        /// </summary>
        public double FastMarketMultiplier
        {
            get { return this.fastMarketMultiplier; }
            set 
            {
                if (value >= 1.0)
                {
                    this.fastMarketMultiplier = value;
                }
            }
        }

        public bool FastMarketMultiplierOn
        {
            get { return this.fastMarketMultiplierOn; }
            set { this.fastMarketMultiplierOn = value; }
        }

        public bool ShowValueDateInTradingPanels
        {
            get { return this.showValueDateInTradingPanels; }
            set { this.showValueDateInTradingPanels = value; }
        }

        public bool IncludeExecutionRangeInPricesDisplay
        {
            get { return this.includeExecutionRangeInPricesDisplay; }
            set { this.includeExecutionRangeInPricesDisplay = value; }
        }

        public OrderExecutionModes OrderExecutionMode
        {
            get { return this.orderExecutionMode; }
            set { this.orderExecutionMode = value; }
        }

        public ApplicationTimeZones ApplicationTimeZone { get; set; }

        public MidOrderOptions MidOrderOptionsObj
        {
            get { return this.midOrderOptions; }
            set { this.midOrderOptions = value; }
        }

        public bool ConfirmOrderSubmission
        {
            get { return this.confirmOrderSubmission; }
            set { this.confirmOrderSubmission = value; }
        }
        #endregion
    }
}
