/*
 * Holds one user's trading-client preferences as a tree of option objects that can be saved and
 * loaded with System.Xml.Serialization, with ICCOptions as the root. The ICCOptions constructor
 * builds each nested option object with its defaults, so a fresh or partly deserialized instance
 * has no null sub-objects unless a setter assigns null. Most members are plain get/set pairs, but
 * a few do work: the time-format getters rewrite stored values into one canonical form, and the
 * amount-format and decimal-indicator setters remember the prior value. Legal-entity data is
 * marked XmlIgnore and is filled at runtime from the login response instead of from saved XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using System.Xml.Serialization;

namespace BrameVan.Common.RefData
{
    #region IICCOptions

    /// <summary>
    /// Root preference object; the XML serializer needs its public parameterless constructor, and
    /// any element missing from saved XML leaves the constructor default in place.
    /// </summary>
    public class ICCOptions
    {
        #region instance variables
        /// <summary>
        /// Public field marked XmlIgnore, so it is never written to or read from XML and starts
        /// false on every new or deserialized instance.
        /// </summary>
        [XmlIgnore]
        public bool INFXSEFWarningShownToUser = false;
        #region member variables
        /// <summary>
        /// The two enum settings below get their defaults in the constructor rather than here.
        /// </summary>
        TimePrioritySortOptions timePrioritySortOption;
        PriceSortingPreferences sortPricesBy;
        /// <summary>
        /// Each nested option object is created in the constructor, so getters return a usable
        /// instance until a caller or the serializer replaces it.
        /// </summary>
        PriceTakingOptions priceTakingOptions;
        OrderExecutionOptions orderExecutionOptions;
        OrderEntryOptions orderEntryOptions;
        MessageOptions messageOptions;
        DealBlotterOptions dealBlotterOptions;
        KeyPadOptions keyPadOptions;
        MonitoringOptions monitorOptions;
        QuickOrderEntryOptions quickOrderEntryOptions;
        ExcelOptions excelOptions;
        NotificationOptions notificationOptions;
        SupportInfoOption supportInfoOption;

        /// <summary>
        /// These lists are created here and again in the constructor, so each instance starts with
        /// its own empty lists.
        /// </summary>
        List<string> languageList = new List<string>();
        List<string> dateFormatList = new List<string>();
        List<string> timeFormatList = new List<string>();
        List<string> amountFormatList = new List<string>();
        List<string> decimalIndicatorList = new List<string>();

        /// <summary>
        /// The two previous-value fields are written only by the AmountFormat and DecimalIndicator
        /// setters and are exposed read-only, outside XML.
        /// </summary>
        string organizationName, userName, language, dateFormat, timeFormat, amountFormat
            , decimalIndicator, previousDecimalIndicator, previousAmountFormat;

        bool bSafeLogout = false;
        bool queryTradeHistoryForPendingTrades = false;

        BookViews pricesViewType = BookViews.TOPLEVEL;
        bool autoAddProviderPrompt = true;
        List<Organization> autoAddPreventList = new List<Organization>();
        /// <summary>
        /// Default of 120; the RFSExpiryTime setter ignores 0, so this value survives an incoming
        /// zero.
        /// </summary>
        int rfsExpiryTime = 120;
        int defaultLockingTime = 5;
        bool lockTradingPanels = false;
        bool passwordProtectedLocking = false;
        /// <summary>
        /// Read from AppData.SystemDirectory when the instance is created, so it reflects that
        /// value at construction time, not at use.
        /// </summary>
        string userLayoutPath = BrameVan.Portable.GlobalData.AppData.SystemDirectory;
        string homeCurrency = string.Empty;
        bool autoPrintDealTicket = false;
        string selectedPrinter = string.Empty;
        long lastModified = 0;
        /// <summary>
        /// Filled by UpdateLegalEntitiesFromLoginResponse and excluded from XML through the
        /// LegalEntities property.
        /// </summary>
        List<string> legalEntities = new List<string>();
        string defaultLegalEntity = string.Empty;
        string selectedLegalEntity = string.Empty;
        List<string> legalEntitiesToBeAmended = new List<string>();
        
        /// <summary>
        /// These three sales-dealer strings are not set in the constructor, so they stay null until
        /// assigned or loaded from XML.
        /// </summary>
        string selectedSalesDealerCounterparty;
        string selectedSalesDealerOrg;
        string selectedSalesDealerLe;

        bool userAssociatedLEsChangedOnRelogin = false;
        bool useDefaultPrinterForAutoPrint = true;
        bool useFatFingerLimits = false;
        bool disableAutomaticUnitShortcuts = false;
        bool useThousandGroupSeparator = false;
        bool showPriceMovementIndicator = true;
        bool promptOnAppExit = true;
        bool showMarketOrderWarning = true;
        string selectedTradingStrategy = string.Empty;
        bool autoSelectUserOrganizationForSubscription = true;
        string selectedTheme = "Default";
        /// <summary>
        /// Created here and again in the constructor, so CustomerOrganizationsObj is non-null on a
        /// new instance.
        /// </summary>
        CustomerOrganizations customerOrganizations = new CustomerOrganizations();
        string defaultSEFLegalEntity = string.Empty;
        #endregion
        #endregion
        MarketMakerOptions marketMakerOptions;

        #region constructor
        /// <summary>
        /// Repeats the field initializer values and also resets hideMidRate, which is declared
        /// further down the class.
        /// </summary>
        public ICCOptions()
        {

            timePrioritySortOption = TimePrioritySortOptions.DISABLED;
            sortPricesBy = PriceSortingPreferences.DEALED_VOLUME;            
            priceTakingOptions = new PriceTakingOptions();            
            orderExecutionOptions = new OrderExecutionOptions();            
            orderEntryOptions = new OrderEntryOptions();
            messageOptions = new MessageOptions();
            dealBlotterOptions = new DealBlotterOptions();
            monitorOptions = new MonitoringOptions();
            excelOptions = new ExcelOptions();
            quickOrderEntryOptions = new QuickOrderEntryOptions();
            notificationOptions = new NotificationOptions();
            // Fresh list instances so no two ICCOptions share a list.
            languageList = new List<string>();
            dateFormatList = new List<string>();
            timeFormatList = new List<string>();
            amountFormatList = new List<string>();
            decimalIndicatorList = new List<string>();
            keyPadOptions = new KeyPadOptions();
            autoAddProviderPrompt = true;
            autoAddPreventList = new List<Organization>();
            supportInfoOption = new SupportInfoOption();
            pricesViewType = BookViews.TOPLEVEL;
            rfsExpiryTime = 120;
            defaultLockingTime = 5;
            lockTradingPanels = false;
            passwordProtectedLocking = false;
            userLayoutPath = BrameVan.Portable.GlobalData.AppData.SystemDirectory;
            homeCurrency = string.Empty;
            autoPrintDealTicket = false;
            selectedPrinter = string.Empty;
            useDefaultPrinterForAutoPrint = true;
            lastModified = 0;
            legalEntities = new List<string>();
            defaultLegalEntity = string.Empty;
            selectedLegalEntity = string.Empty;
            legalEntitiesToBeAmended = new List<string>();
            userAssociatedLEsChangedOnRelogin = false;
            useFatFingerLimits = false;
            disableAutomaticUnitShortcuts = false;
            useThousandGroupSeparator = false;
            showPriceMovementIndicator = true;
            promptOnAppExit = true;
            showMarketOrderWarning = true;
            selectedTradingStrategy = string.Empty;
            autoSelectUserOrganizationForSubscription = true;
            customerOrganizations = new CustomerOrganizations();
            selectedTheme = "Default";
            defaultSEFLegalEntity = string.Empty;
            // The hideMidRate field is declared near its property lower in the class; setting it
            // here keeps all defaults in one place.
            hideMidRate = false;
            marketMakerOptions = new MarketMakerOptions();
        }
        #endregion

        #region IICCOptions Members

        public TimePrioritySortOptions TimePrioritySortOption
        {
            get
            {
                return timePrioritySortOption;
            }
            set
            {
                timePrioritySortOption = value;
            }
        }

        public PriceSortingPreferences SortPricesBy
        {
            get
            {
                return sortPricesBy;
            }
            set
            {
                sortPricesBy = value;
            }
        }

        /// <summary>
        /// Returns the live object, so changes made through it apply to these options directly.
        /// </summary>
        public PriceTakingOptions PriceTakingOptionsObj
        {
            get
            {
                return priceTakingOptions;
            }
            set
            {
                priceTakingOptions = value;
            }
        }

        public OrderExecutionOptions OrderExecutionOptionsObj
        {
            get
            {
                return orderExecutionOptions;
            }
            set
            {
                orderExecutionOptions = value;
            }
        }

        public OrderEntryOptions OrderEntryOptionsObj
        {
            get
            {
                return orderEntryOptions;
            }
            set
            {
                orderEntryOptions = value;
            }
        }




        public QuickOrderEntryOptions QuickOrderEntryOptions
        {
            get
            {
                return quickOrderEntryOptions;
            }
            set
            {
                quickOrderEntryOptions = value;
            }
        }

        public MessageOptions MessageOptionsObj
        {
            get
            {
                return messageOptions;
            }
            set
            {
                messageOptions = value;
            }
        }

        public DealBlotterOptions DealBlotterOptionsObj
        {
            get
            {
                return dealBlotterOptions;
            }
            set
            {
                dealBlotterOptions = value;
            }
        }

        public KeyPadOptions KeyPadOptionsObj
        {
            get
            {
                return keyPadOptions;
            }
            set
            {
                keyPadOptions = value;
            }
        }

        public SupportInfoOption SupportInfoOptionObj
        {
            get
            {
                return supportInfoOption;
            }
            set
            {
                supportInfoOption = value;
            }
        }

        public MonitoringOptions MonitorOptionsObj
        {
            get
            {
                return monitorOptions;
            }
            set
            {
                monitorOptions = value;
            }
        }

        public ExcelOptions ExcelOptionsObj
        {
            get
            {
                return excelOptions;
            }
            set
            {
                excelOptions = value;
            }
        }

        public NotificationOptions NotificationOptionsObj
        {
            get
            {
                return notificationOptions;
            }
            set
            {
                notificationOptions = value;
            }
        }

        /// <summary>
        /// No XmlArrayItem attribute here, so the serializer uses its default element name for the
        /// string items, unlike the format lists below.
        /// </summary>
        public List<string> LanguageList
        {
            get
            {
                return languageList;
            }
            set
            {
                languageList = value;
            }
        }

        /// <summary>
        /// Items are written and read as elements named anyType; renaming them would stop existing
        /// saved files from loading into this list.
        /// </summary>
        [XmlArray]
        [XmlArrayItem(ElementName = "anyType")]
        public List<string> DateFormatList
        {
            get
            {
                return dateFormatList;
            }
            set
            {
                dateFormatList = value;
            }
        }
        /// <summary>
        /// Same anyType element naming as DateFormatList; the getter also normalizes the list each
        /// time it is read.
        /// </summary>
        [XmlArrayItem(ElementName = "anyType")]
        [XmlArray]
        public List<string> TimeFormatList
        {
            get
            {
                // Calls the TimeFormat getter only for its side effect, so the selected format is
                // rewritten into the same canonical form the list is about to get.
                timeFormat = TimeFormat;
                

                // Formats that include the zzz UTC-offset specifier are dropped; unlike the
                // selected value, no zone-less replacement is added. List.Remove takes out only
                // the first match, so a duplicated entry leaves one copy behind.
                timeFormatList.Remove("hh:mm:ss tt zzz");
                timeFormatList.Remove("HH:mm:ss zzz");

                // Replaces the colon before the fff milliseconds specifier with a dot. The dot
                // form is appended at the end, so order changes: ["HH:mm:ss", "HH:mm:ss:fff",
                // "hh:mm:ss tt"] becomes ["HH:mm:ss", "hh:mm:ss tt", "HH:mm:ss.fff"].
                if(timeFormatList.Contains("hh:mm:ss:fff tt"))
                {
                    timeFormatList.Remove("hh:mm:ss:fff tt");
                    // The Contains check keeps the dot form from being added twice when the list
                    // already holds both spellings.
                    if (!timeFormatList.Contains("hh:mm:ss.fff tt"))
                    {
                        timeFormatList.Add("hh:mm:ss.fff tt");
                    }
                }

                // Same colon-to-dot rewrite for the 24-hour HH form.
                if (timeFormatList.Contains("HH:mm:ss:fff"))
                {
                    timeFormatList.Remove("HH:mm:ss:fff");
                    if (!timeFormatList.Contains("HH:mm:ss.fff"))
                    {
                        timeFormatList.Add("HH:mm:ss.fff");
                    }
                }

                // Returns the stored list itself, so callers see and change the same instance;
                // every read, including one made by the serializer, changes state.
                return timeFormatList;
            }
            set
            {
                timeFormatList = value;
            }
        }

        [XmlArray]
        [XmlArrayItem(ElementName = "anyType")]
        public List<string> AmountFormatList
        {
            get
            {
                return amountFormatList;
            }
            set
            {
                amountFormatList = value;
            }
        }
        
        [XmlArrayItem(ElementName = "anyType")]
        [XmlArray]
        public List<string> DecimalIndicatorList
        {
            get
            {
                return decimalIndicatorList;
            }
            set
            {
                decimalIndicatorList = value;
            }
        }

        public string OrganizationName
        {
            get
            {
                return organizationName;
            }
            set
            {
                organizationName = value;
            }
        }

        public string UserName
        {
            get
            {
                return userName;
            }
            set
            {
                userName = value;
            }
        }

        public string Language
        {
            get
            {
                return language;
            }
            set
            {
                language = value;
            }
        }

        public string DateFormat
        {
            get
            {
                return dateFormat;
            }
            set
            {
                dateFormat = value;
            }
        }

        /// <summary>
        /// Each read may rewrite the stored timeFormat, so after the first get the field no longer
        /// holds the legacy spelling.
        /// </summary>
        public string TimeFormat
        {
            get
            {
                // Zone-bearing formats map to the same pattern without zzz, and colon-millisecond
                // formats map to the dot form, for example "hh:mm:ss:fff tt" becomes "hh:mm:ss.fff
                // tt". Any other value, including null, is returned unchanged because no
                // comparison matches.
                if (timeFormat == "hh:mm:ss tt zzz")
                {
                    timeFormat = "hh:mm:ss tt";
                }
                else if (timeFormat == "HH:mm:ss zzz")
                {
                    timeFormat = "HH:mm:ss";
                }
                else if (timeFormat == "hh:mm:ss:fff tt")
                {
                    timeFormat = "hh:mm:ss.fff tt";
                }
                else if (timeFormat == "HH:mm:ss:fff")
                {
                    timeFormat = "HH:mm:ss.fff";
                }

                
                return timeFormat;
            }
            set
            {
                timeFormat = value;
            }
        }
        /// <summary>
        /// Only the setter does work; the getter returns the current value as stored.
        /// </summary>
        public string AmountFormat
        {
            get
            {
                return amountFormat;
            }
            set
            {
                // Assigning the current value again is a no-op, so previousAmountFormat keeps the
                // value from before the last real change.
                if (amountFormat != value)
                {
                    // Trace: from null, setting "X" leaves previous = "X" through the empty check
                    // below; then setting "Y" gives previous = "X" and current = "Y".
                    previousAmountFormat = amountFormat;
                    amountFormat = value;

                    // On the first real assignment there is no earlier value, so previous is set
                    // equal to the new one and never holds null or empty after a change from an
                    // empty start.
                    if(string.IsNullOrEmpty(previousAmountFormat))
                    {
                        previousAmountFormat = amountFormat;
                    }
                }
                
            }
        }
        public string DecimalIndicator
        {
            get
            {
                return decimalIndicator;
            }
            set
            {
                // Same previous-value tracking as AmountFormat: equal values are ignored and the
                // first assignment makes previous equal to current.
                if (decimalIndicator != value)
                {
                     previousDecimalIndicator = decimalIndicator;
                     decimalIndicator = value;

                     // Because the serializer assigns through this setter, a freshly loaded
                     // instance ends with previous equal to the loaded value.
                     if(string.IsNullOrEmpty(previousDecimalIndicator))
                     {
                         previousDecimalIndicator = decimalIndicator;    
                     }
                }
            }
        }

        /// <summary>
        /// Read-only and XmlIgnore, so the previous value lives only in memory and is rebuilt by
        /// the setter on load.
        /// </summary>
        [XmlIgnore()]
        public string PreviousDecimalIndicator
        {
            get
            {
                return previousDecimalIndicator;
            }
        }

        [XmlIgnore()]
        public string PreviousAmountFormat
        {
            get
            {
                return previousAmountFormat;
            }
        }

        public bool SafeLogout
        {
            get
            {
                return bSafeLogout;
            }
            set
            {
                bSafeLogout = value;
            }
        }

        public bool QueryTradeHistoryForPendingTrades
        {
            get
            {
                return queryTradeHistoryForPendingTrades;
            }
            set
            {
                queryTradeHistoryForPendingTrades = value;
            }
        }

        public bool AutoAddProviderPrompt
        {
            get
            {
                return autoAddProviderPrompt;
            }
            set
            {
                autoAddProviderPrompt = value;
            }
        }

        public BookViews PricesViewType
        {
            get
            {
                return pricesViewType;
            }
            set
            {
                pricesViewType = value;
            }
        }

        /// <summary>
        /// The only public view of the prevent list, and the one the serializer reads and writes,
        /// since the backing list has no public property.
        /// </summary>
        public Organization[] AutoAddPreventedProviders
        {
            get
            {
                // Returns a new array on every call, so editing it does not change the stored
                // list; use AddToAutoAddPromptPreventList to add entries.
                return autoAddPreventList.ToArray();
            }
            set
            {
                // A null array leaves the current list as it was; otherwise the elements are
                // copied into a new list, so later changes to the passed array have no effect.
                if (value != null)
                {
                    autoAddPreventList = new List<Organization>(value);
                }
            }
        }

        /// <summary>
        /// Stores an integer with no unit conversion; the default is 120.
        /// </summary>
        public int RFSExpiryTime
        {
            get
            {
                return rfsExpiryTime;
            }
            set
            {
                // Zero is ignored and the previous value kept, while negative values are accepted
                // as given.
                if (value != 0)
                {
                    rfsExpiryTime = value;
                }
            }
        }



        #region HomeCurrencyOption


        public string HomeCurrency
        {
            get
            {
                return homeCurrency;
            }
            set
            {
                homeCurrency = value;
            }
        }
        #endregion




        /// <summary>
        /// Default 5, set in the constructor; the setter stores any value without range checks.
        /// </summary>
        public int DefaultLockingTime
        {
            get
            {
                return defaultLockingTime;
            }
            set
            {
                defaultLockingTime = value;
            }
        }

        public bool LockTradingPanels
        {
            get
            {
                return lockTradingPanels;
            }
            set
            {
                lockTradingPanels = value;
            }
        }

        public bool PasswordProtectedLocking
        {
            get
            {
                return passwordProtectedLocking;
            }
            set
            {
                passwordProtectedLocking = value;
            }
        }

        /// <summary>
        /// Defaults to AppData.SystemDirectory as read at construction; a value loaded from XML
        /// replaces it.
        /// </summary>
        public string UserLayoutPath
        {
            get
            {
                return userLayoutPath;
            }
            set
            {
                userLayoutPath = value;
            }
        }

        public bool AutoPrintDealTicket
        {
            get
            {
                return autoPrintDealTicket;
            }
            set
            {
                autoPrintDealTicket = value;
            }
        }

        public bool UseDefaultPrinterForAutoPrint
        {
            get
            {
                return useDefaultPrinterForAutoPrint;
            }
            set
            {
                useDefaultPrinterForAutoPrint = value;
            }
        }

        public string SelectedPrinter
        {
            get
            {
                return selectedPrinter;
            }
            set
            {
                selectedPrinter = value;
            }
        }

        /// <summary>
        /// Stored as a long with 0 as the default; the setter stores any value without checks.
        /// </summary>
        public long LastModified
        {
            get
            {
                return lastModified;
            }
            set
            {
                lastModified = value;
            }
        }
        
        /// <summary>
        /// Runtime-only list, not saved; UpdateLegalEntitiesFromLoginResponse replaces it with a
        /// new list split from the login response.
        /// </summary>
        [XmlIgnore()]
        public List<string> LegalEntities
        {
            get
            {
                return legalEntities;
            }
            set
            {
                legalEntities = value;
            }
        }

        
        /// <summary>
        /// Runtime-only and not saved; taken from the USERDEFAULTLEGALENTITY login response entry
        /// when present.
        /// </summary>
        [XmlIgnore()]
        public string DefaultLegalEntity
        {
            get
            {
                return defaultLegalEntity;
            }
            set
            {
                defaultLegalEntity = value;
            }
        }

        /// <summary>
        /// Unlike the entity list and default entity, this selection is saved to XML.
        /// </summary>
        public string SelectedLegalEntity
        {
            get
            {
                return selectedLegalEntity;
            }
            set
            {
                selectedLegalEntity = value;
            }
        }

        /// <summary>
        /// Not saved to XML; holds whatever list a caller assigns, starting empty.
        /// </summary>
        [XmlIgnore]
        public List<string> LEsToBeAmended
        {
            get
            {
                return legalEntitiesToBeAmended;
            }
            set
            {
                legalEntitiesToBeAmended = value;
            }
        }

        public string SelectedSalesDealerCounterparty
        {
            get
            {
                return selectedSalesDealerCounterparty;
            }
            set
            {
                selectedSalesDealerCounterparty = value;
            }
        }

        public string SelectedSalesDealerOrg
        {
            get
            {
                return selectedSalesDealerOrg;
            }
            set
            {
                selectedSalesDealerOrg = value;
            }
        }

        public string SelectedSalesDealerLe
        {
            get
            {
                return selectedSalesDealerLe;
            }
            set
            {
                selectedSalesDealerLe = value;
            }
        }

        /// <summary>
        /// Runtime-only flag; it starts false on every new or loaded instance.
        /// </summary>
        [XmlIgnore]
        public bool UserAssociatedLEsChangedOnRelogin
        {
            get
            {
                return userAssociatedLEsChangedOnRelogin;
            }
            set
            {
                userAssociatedLEsChangedOnRelogin = value;
            }
        }

        /// <summary>
        /// Marked XmlIgnore, so it is not saved and starts false on every new or deserialized
        /// instance.
        /// </summary>
        [XmlIgnore()]
        public bool UseFatFingerLimits
        {
            get
            {
                return useFatFingerLimits;
            }
            set
            {
                useFatFingerLimits = value;
            }
        }

        public bool DisableAutomaticUnitShortcuts
        {
            get
            {
                return disableAutomaticUnitShortcuts;
            }
            set
            {
                disableAutomaticUnitShortcuts = value;
            }
        }

        public bool UseThousandGroupSeparator
        {
            get
            {
                return useThousandGroupSeparator;
            }
            set
            {
                useThousandGroupSeparator = value;
            }
        }

        public bool ShowPriceMovementIndicator
        {
            get
            {
                return showPriceMovementIndicator;
            }
            set
            {
                showPriceMovementIndicator = value;
            }
        }

        public bool PromptOnAppExit
        {
            get
            {
                return promptOnAppExit;
            }
            set
            {
                promptOnAppExit = value;
            }
        }

        public bool ShowMarketOrderWarning
        {
            get
            {
                return showMarketOrderWarning;
            }
            set
            {
                showMarketOrderWarning = value;
            }
        }

        /// <summary>
        /// Returns the live object created in the constructor unless replaced.
        /// </summary>
        public CustomerOrganizations CustomerOrganizationsObj
        {
            get
            {
                return customerOrganizations;
            }
            set
            {
                customerOrganizations = value;
            }
        }

        public string SelectedTheme
        {
            get { return selectedTheme; }
            set { selectedTheme = value; }
        }



        #region defaultSEFLegalEntity

        /// <summary>
        /// Not saved to XML; starts as an empty string.
        /// </summary>
        [XmlIgnore()]
        public string DefaultSEFLegalEntity
        {
            get
            {
                return defaultSEFLegalEntity;
            }
            set
            {
                defaultSEFLegalEntity = value;
            }
        }
        #endregion


        /// <summary>
        /// Set to false in the constructor along with the other defaults.
        /// </summary>
        bool hideMidRate ;
        public bool HideMidRate
        {
            get { return hideMidRate; }
            set { hideMidRate = value; }
        }

        public MarketMakerOptions MarketMakerOptionsObj
        {
            get { return marketMakerOptions; }
            set { marketMakerOptions = value; }
        }
        #endregion

        #region User defined methods
        /// <summary>
        /// Linear scan matching on ShortName with ordinal string equality, returning true at the
        /// first match. An empty list returns false without reading the argument; with a non-empty
        /// list a null argument throws when ShortName is read.
        /// </summary>
        public bool IsAutoAddPromptPreventedForLP(Organization OrganizationObj)
        {
            bool retVal = false;
            string orgName = null;
            foreach(Organization organization in autoAddPreventList)
            {
                orgName = organization.ShortName;
                // Two organizations with the same ShortName count as the same provider even if
                // they are different objects.
                if(orgName == OrganizationObj.ShortName)
                {
                    retVal = true;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// No duplicate check, so the same organization can be added more than once;
        /// IsAutoAddPromptPreventedForLP still returns true at its first match.
        /// </summary>
        public void AddToAutoAddPromptPreventList(Organization OrganizationObj)
        {
            autoAddPreventList.Add(OrganizationObj);
        }

        /// <summary>
        /// Callers must handle three outcomes: an empty list when notificationOptions is null,
        /// three DealEvent values in the order trade verification, order expiry, order
        /// cancellation, or null if reading them throws.
        /// </summary>
        public List<string> GetDealEvents()
        {

            List<string> list = new List<string>();

            try
            {
                if (notificationOptions != null)
                {
                    // Throws if one of the alert objects is null, which sends control to the catch
                    // block below.
                    list.Add(notificationOptions.TradeVerificationAlert.DealEvent);
                    list.Add(notificationOptions.OrderExpiryAlert.DealEvent);
                    list.Add(notificationOptions.OrderCancellationAlert.DealEvent);
                }
            }
            catch (Exception e)
            {
                // The exception message and stack trace are logged before returning null, so the
                // failure shows up in the log and not at the caller.
                MessageLogger.Instance.LogMessage("Exception at ICCOptions.GetDealEvents: "+e.Message+"\r\n"+e.StackTrace);
                return null;
            }

            return list;
        }

        /// <summary>
        /// Takes login-response values into the runtime legal-entity fields and may turn off
        /// legal-entity trading; it does nothing when no login response is present.
        /// </summary>
        public void UpdateLegalEntitiesFromLoginResponse()
        {
            // With no login response, all fields keep their current values and the permission is
            // left alone.
            if (AppData.LoginResponse == null)
            {
                return;
            }

            // A missing key keeps the current default legal entity; a present key overwrites it
            // with whatever the entry holds.
            if (AppData.LoginResponse.ContainsKey("USERDEFAULTLEGALENTITY"))
            {
                defaultLegalEntity = AppData.LoginResponse["USERDEFAULTLEGALENTITY"];
            }

            if (AppData.LoginResponse.ContainsKey("USERASSOCIATEDLEGALENTITIES"))
            {
                string userAssociatedLegalEntities = AppData.LoginResponse["USERASSOCIATEDLEGALENTITIES"];
                // An empty or null entry keeps the existing list, so an earlier login's entities
                // remain.
                if (!string.IsNullOrEmpty(userAssociatedLegalEntities))
                {
                    // Comma split with no trimming: "A,B" gives ["A","B"], while "A, B" gives
                    // ["A"," B"] with the leading space kept.
                    legalEntities = new List<string>(userAssociatedLegalEntities.Split(','));
                }
            }

            // Clears the trading permission when no entities remain; this method never sets it
            // back to true.
            if (legalEntities == null || legalEntities.Count == 0)
            {
                AppData.UserPermissionsObj.AllowLegalEntityTrading = false;
            }
        }
        #endregion
    }
    #endregion

    #region PriceTakingOptions

    /// <summary>
    /// Defaults for taking prices; the constructor sets every field except
    /// displayOrderForWorkWithoutBal and enableQuickOrderEntry, which stay false.
    /// </summary>
    public class PriceTakingOptions
    {
        #region instance variables
        bool workWithBal;
        bool displayOrder;
        bool displayOrderForWorkWithoutBal;
        bool showAllForDisplayOrders;
        bool enableQuickOrderEntry;
        bool marketMakerHitProtection;
        bool usePricePriority;
        bool revertToDefaultSize;
        int timeout;
        bool allowTermCurrencyTrading;
        bool doVWAPExecution;
        string orderType;
        bool sweepMarketInMarketOrderExcecution;
        string limitOrderTimeInForce;
        string marketOrderTimeInForce;
        int gttForLimitOrder;
        int gttForMarketOrder;
        double limitOrderRange;
        bool fillAllOrNothing;
        #endregion

        #region constructor
        /// <summary>
        /// The serializer calls this first, so any field absent from saved XML keeps the value set
        /// here.
        /// </summary>
        public PriceTakingOptions()
        {
            workWithBal = true;            
            showAllForDisplayOrders = true;
            displayOrder = false;
            usePricePriority = true;
            revertToDefaultSize = false;
            // Default timeout of 10, stored as a plain int.
            timeout = 10;
            marketMakerHitProtection = true;
            allowTermCurrencyTrading = true;
            doVWAPExecution = true;
            // The order type is kept as the enum's name string, so stored values must match
            // OrderTypes member names if parsed back.
            orderType = OrderTypes.Market.ToString();
            sweepMarketInMarketOrderExcecution = true;
            // Both time-in-force settings start as "GTD", with 5 as the default for each matching
            // GTT value below.
            limitOrderTimeInForce = "GTD";
            marketOrderTimeInForce = "GTD";
            gttForLimitOrder = 5;
            gttForMarketOrder = 5;
            // A range of 0.0 is the starting value.
            limitOrderRange = 0.0;
            fillAllOrNothing = false;
        }
        #endregion

        #region PriceTakingOptions Members

        public bool WorkWithBal
        {
            get
            {
                return workWithBal;
            }
            set
            {
                workWithBal = value;
            }
        }

        public bool DoVWAPExecution
        {
            get
            {
                return doVWAPExecution;
            }
            set
            {
                doVWAPExecution = value;
            }
        }

        public bool DisplayOrderForWorkWithoutBal
        {
            get
            {
                return displayOrderForWorkWithoutBal;
            }
            set
            {
                displayOrderForWorkWithoutBal = value;
            }
        }

        public bool ShowAllForDisplayOrders
        {
            get
            {
                return showAllForDisplayOrders;
            }
            set
            {
                showAllForDisplayOrders = value;
            }
        }

        public bool DisplayOrder
        {
            get
            {
                return displayOrder;
            }
            set
            {
                displayOrder = value;
            }
        }

        public bool EnableQuickOrderEntry
        {
            get
            {
                return enableQuickOrderEntry;
            }
            set
            {
                enableQuickOrderEntry = value;
            }
        }

        public bool MarketMakerHitProtection
        {
            get
            {
                return marketMakerHitProtection;
            }
            set
            {
                marketMakerHitProtection = value;
            }
        }

        public bool UsePricePriority
        {
            get
            {
                return true;
            }
            set
            {
                usePricePriority = value;
            }
        }

        public bool RevertToDefaultSize
        {
            get
            {
                return revertToDefaultSize;
            }
            set
            {
                revertToDefaultSize = value;
            }
        }

        public int Timeout
        {
            get
            {
                return timeout;
            }
            set
            {
                timeout = value;
            }
        }

        public bool AllowTermCurrencyTrading
        {
            get
            {
                return allowTermCurrencyTrading;
            }
            set
            {
                allowTermCurrencyTrading = value;
            }
        }
        
        public string OrderType
        {
            get
            {
                return orderType;
            }
            set
            {
                orderType = value;
            }
        }

        public bool SweepMarketInMarketOrderExcecution
        {
            get
            {
                return sweepMarketInMarketOrderExcecution;
            }
            set
            {
                sweepMarketInMarketOrderExcecution = value;
            }
        }

        public string LimitOrderTimeInForce
        {
            get
            {
                return limitOrderTimeInForce;
            }
            set
            {
                limitOrderTimeInForce = value;
            }
        }

        public string MarketOrderTimeInForce
        {
            get
            {
                return marketOrderTimeInForce;
            }
            set
            {
                marketOrderTimeInForce = value;
            }
        }

        public int GTTForLimitOrder
        {
            get
            {
                return gttForLimitOrder;
            }
            set
            {
                gttForLimitOrder = value;
            }
        }

        public int GTTForMarketOrder
        {
            get
            {
                return gttForMarketOrder;
            }
            set
            {
                gttForMarketOrder = value;
            }
        }

        public double LimitOrderRange
        {
            get
            {
                return limitOrderRange;
            }
            set
            {
                limitOrderRange = value;
            }
        }
        /// <summary>
        /// Plain store of the flag; the setter does no other work.
        /// </summary>
        public bool FillAllOrNothing
        {
            get
            {
                return fillAllOrNothing;
            }
            set
            {
                
                fillAllOrNothing = value;
            }
        }
        #endregion
    }
    #endregion

    #region OrderExecutionOptions
    /// <summary>
    /// Settings for executing orders; the mode and two flags are set in the constructor, while the
    /// trigger strings are public fields with initializers.
    /// </summary>
    public class OrderExecutionOptions
    {
        #region instance variables
        OrderExecutionModes orderExecutionMode;
        bool executeIfTriggerIsInEffect;
        bool matchWithProviderIfTradeIsPending;
        #endregion

        /// <summary>
        /// Public fields, so the serializer writes and reads them like properties; defaults are
        /// "Offer" for buys and "Bid" for sells.
        /// </summary>
        public String BuyTrigger = "Offer";
        public String SellTrigger = "Bid";
        #region constructor
        /// <summary>
        /// The default mode is FULL_OR_PARTIAL_FILL_IMMEDIATELY and both flags start true.
        /// </summary>
        public OrderExecutionOptions()
        {
            orderExecutionMode = OrderExecutionModes.FULL_OR_PARTIAL_FILL_IMMEDIATELY;
            executeIfTriggerIsInEffect = true;
            matchWithProviderIfTradeIsPending = true;
        }
        #endregion

        #region OrderExecutionOptions Members

        public OrderExecutionModes OrderExecutionMode
        {
            get
            {
                return orderExecutionMode;
            }
            set
            {
                orderExecutionMode = value;
            }
        }

        public bool ExecuteIfTriggerIsInEffect
        {
            get
            {
                return executeIfTriggerIsInEffect;
            }
            set
            {
                executeIfTriggerIsInEffect = value;
            }
        }

        public bool MatchWithProviderIfTradeIsPending
        {
            get
            {
                return matchWithProviderIfTradeIsPending;
            }
            set
            {
                matchWithProviderIfTradeIsPending = value;
            }
        }
        #endregion
    }
    #endregion

    #region OrderEntryOptions

    /// <summary>
    /// Order-entry defaults; every field except handlingInstruction is set in the constructor.
    /// </summary>
    public class OrderEntryOptions
    {
        int maxOrderEntry;
        bool clearDoneOrders;
        bool autoClearDoneOrders;
        int timeToClearDoneOrders;
        int timeToAutoClearDoneOrders;
        List<string> handlingInstructionList;
        /// <summary>
        /// Not set in the constructor, so it starts at the enum's zero value.
        /// </summary>
        OrderHandlingTypes handlingInstruction;
        bool submitFractionalPipOrders;
        bool doVWAPExecution;
        bool applyOffAllButtonToLimitOrdersOnly;
        bool sweepMarketInMarketOrderExcecution;
        int quickOrderHalfPipTick;
        bool enableOffMarketSpreadConfiguration;
        int offMarketOrdersSpread;
        bool activateOrdersPanelOnOrderEntry;
        bool disableOffMarketPriceOrderAlert;
        bool hideShowAmount;

        /// <summary>
        /// Starting values include 99 for maxOrderEntry, 10 for both clear times, 5 for the
        /// half-pip tick and 50 for the off-market spread.
        /// </summary>
        public OrderEntryOptions()
        {
            maxOrderEntry = 99;
            clearDoneOrders = false;
            timeToClearDoneOrders = 10;
            autoClearDoneOrders = false;
            timeToAutoClearDoneOrders = 10;
            // Starts empty; the list is exposed live, so callers fill the same instance.
            handlingInstructionList = new List<string>();
            submitFractionalPipOrders = false;
            doVWAPExecution = true;
            applyOffAllButtonToLimitOrdersOnly = false;
            sweepMarketInMarketOrderExcecution = true;
            quickOrderHalfPipTick = 5;
            offMarketOrdersSpread = 50;
            enableOffMarketSpreadConfiguration = false;
            activateOrdersPanelOnOrderEntry = false;
            disableOffMarketPriceOrderAlert = false;
            hideShowAmount = false;
        }

        public int MaxOrderEntry
        {
            get
            {
                return maxOrderEntry;
            }
            set
            {
                maxOrderEntry = value;
            }
        }

        public bool ClearDoneOrders
        {
            get
            {
                return clearDoneOrders;
            }
            set
            {
                clearDoneOrders = value;
            }
        }

        public bool AutoClearDoneOrders
        {
            get
            {
                return autoClearDoneOrders;
            }
            set
            {
                autoClearDoneOrders = value;
            }
        }

        public int TimeToClearDoneOrders
        {
            get
            {
                return timeToClearDoneOrders;
            }
            set
            {
                timeToClearDoneOrders = value;
            }
        }
        public int TimeToAutoClearDoneOrders
        {
            get
            {
                return timeToAutoClearDoneOrders;
            }
            set
            {
                timeToAutoClearDoneOrders = value;
            }
        }

        /// <summary>
        /// Returns and replaces the list reference directly, with no copy on either side.
        /// </summary>
        public List<string> HandlingInstructionList
        {
            get
            {
                return handlingInstructionList;
            }
            set
            {
                handlingInstructionList = value;
            }
        }

        public OrderHandlingTypes HandlingInstruction
        {
            get
            {
                return handlingInstruction;
            }
            set
            {
                handlingInstruction = value;
            }
        }



        public bool SubmitFractionalPipOrders
        {
            get
            {
                return submitFractionalPipOrders;
            }
            set
            {
                submitFractionalPipOrders = value;
            }
        }

        public bool DoVWAPExecution
        {
            get
            {
                return doVWAPExecution;
            }
            set
            {
                doVWAPExecution = value;
            }
        }

        public bool ApplyOffAllButtonToLimitOrdersOnly
        {
            get
            {
                return applyOffAllButtonToLimitOrdersOnly;
            }
            set
            {
                applyOffAllButtonToLimitOrdersOnly = value;
            }
        }

        public bool SweepMarketInMarketOrderExcecution
        {
            get
            {
                return sweepMarketInMarketOrderExcecution;
            }
            set
            {
                sweepMarketInMarketOrderExcecution = value;
            }
        }

        public int QuickOrderHalfPipTick
        {
            get
            {
                return quickOrderHalfPipTick;
            }
            set
            {
                quickOrderHalfPipTick = value;
            }
        }

        public bool EnableOffMarketSpreadConfiguration
        {
            get
            {
                return enableOffMarketSpreadConfiguration;
            }
            set
            {
                enableOffMarketSpreadConfiguration = value;
            }
        }

        public int OffMarketOrdersSpread
        {
            get
            {
                return offMarketOrdersSpread;
            }
            set
            {
                offMarketOrdersSpread = value;
            }
        }

        public bool ActivateOrdersPanelOnOrderEntry
        {
            get
            {
                return activateOrdersPanelOnOrderEntry;
            }
            set
            {
                activateOrdersPanelOnOrderEntry = value;
            }
        }

        public bool DisableOffMarketPriceOrderAlert
        {
            get
            {
                return disableOffMarketPriceOrderAlert;
            }
            set
            {
                disableOffMarketPriceOrderAlert = value;
            }
        }

        public bool HideShowAmount
        {
            get
            {
                return hideShowAmount;
            }
            set
            {
                hideShowAmount = value;
            }
        }
    }

    #endregion

    #region MessageOptions

    /// <summary>
    /// Message panel settings: a maximum entry count, a list of choices and the chosen value.
    /// </summary>
    public class MessageOptions
    {
        int maxMessageEntry;
        List<string> displayMessageEntriesfromList;
        /// <summary>
        /// Not set in the constructor, so it is null until assigned or loaded.
        /// </summary>
        string displayMessageEntriesfrom;

        /// <summary>
        /// maxMessageEntry starts at 999 and the choice list starts empty.
        /// </summary>
        public MessageOptions()
        {
            maxMessageEntry = 999;
            displayMessageEntriesfromList = new List<string>();
        }

        public int MaxMessageEntry
        {
            get
            {
                return maxMessageEntry;
            }
            set
            {
                maxMessageEntry = value;
            }
        }

        public List<string> DisplayMessageEntriesfromList
        {
            get
            {
                return displayMessageEntriesfromList;
            }
            set
            {
                displayMessageEntriesfromList = value;
            }
        }

        public string DisplayMessageEntriesfrom
        {
            get
            {
                return displayMessageEntriesfrom;
            }
            set
            {
                displayMessageEntriesfrom = value;
            }
        }
    }

    #endregion

    #region DealBlotterOptions

    /// <summary>
    /// Deal blotter settings: an entry count, an average-position flag, a list of choices and the
    /// chosen value.
    /// </summary>
    public class DealBlotterOptions
    {
        int noOfDealBlotterEntries;
        bool displayAveragePosition;
        List<string> displayDoneDealsfromList;
        /// <summary>
        /// Not set in the constructor, so it stays null until assigned or loaded.
        /// </summary>
        string displayDoneDealsfrom;

        /// <summary>
        /// Starts with 15 entries, the average-position flag off and an empty choice list.
        /// </summary>
        public DealBlotterOptions()
        {
            noOfDealBlotterEntries = 15;
            displayAveragePosition = false;
            displayDoneDealsfromList = new List<string>();
        }

        public int NoOfDealBlotterEntries
        {
            get
            {
                return noOfDealBlotterEntries;
            }
            set
            {
                noOfDealBlotterEntries = value;
            }
        }

        public bool DisplayAveragePosition
        {
            get
            {
                return displayAveragePosition;
            }
            set
            {
                displayAveragePosition = value;
            }
        }

        public List<string> DisplayDoneDealsfromList
        {
            get
            {
                return displayDoneDealsfromList;
            }
            set
            {
                displayDoneDealsfromList = value;
            }
        }

        public string DisplayDoneDealsfrom
        {
            get
            {
                return displayDoneDealsfrom;
            }
            set
            {
                displayDoneDealsfrom = value;
            }
        }
    }

    #endregion

    #region MonitoringOptions

    /// <summary>
    /// Has no settings of its own; ICCOptions still creates an instance, so MonitorOptionsObj is
    /// non-null by default.
    /// </summary>
    public class MonitoringOptions
    {
        public MonitoringOptions()
        {
        }

    }
    #endregion
}
