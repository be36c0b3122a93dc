using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.GlobalData;

namespace BrameVan.Common.RefData
{
    /// <summary>
    /// User Options class related to the ICC
    /// </summary>
    public class NotificationOptions
    {
        #region Fields and Accessors
        private DealAlert tradeVerificationAlert;
        private DealAlert orderExpiryAlert;
        private DealAlert orderCancellationAlert;
        /// <summary>
        /// The same file names seed DEFAULT_WAVEFILE in DealAlert, so the first entry here is the
        /// file a fresh alert plays until the user picks another.
        /// </summary>
        private List<string> defaultSoundFiles = new List<string> { "Sound1.wav", "Sound2.wav", "Sound3.wav" };

        public DealAlert TradeVerificationAlert
        {
            get { return tradeVerificationAlert; }
            set { tradeVerificationAlert = value; }
        }

        public DealAlert OrderExpiryAlert
        {
            get { return orderExpiryAlert; }
            set { orderExpiryAlert = value; }
        }

        public DealAlert OrderCancellationAlert
        {
            get { return orderCancellationAlert; }
            set { orderCancellationAlert = value; }
        }

        /// <summary>
        /// Kept out of XML so a saved options file cannot replace the built-in sound list; it is
        /// rebuilt by the field initializer on every load.
        /// </summary>
        [XmlIgnore]
        public List<string> DefaultSoundFiles
        {
            get { return defaultSoundFiles; }
        }

        #endregion

        /// <summary>
        /// Parameterless Constructor
        /// Constructor for this class initiates the different default notification options available
        /// </summary>
        public NotificationOptions()
        {
            // Each alert is created and then given its own event, so all three start from the
            // DealAlert defaults and differ only in the lines that follow.
            this.tradeVerificationAlert = new DealAlert();
            this.orderExpiryAlert = new DealAlert();
            this.orderCancellationAlert = new DealAlert();

            this.tradeVerificationAlert.DealEvent = Converter.ConvertToString(TradeAlertEvents.TradeIsVerified);
            this.orderExpiryAlert.DealEvent = Converter.ConvertToString(TradeAlertEvents.OrderHasExpired);
            this.orderCancellationAlert.DealEvent = Converter.ConvertToString(TradeAlertEvents.OrderIsCancelled);

            // Only these two alerts switch off RFS; the trade verification alert keeps the
            // DealAlert default of true.
            this.orderExpiryAlert.AlertForRFS = false;
            this.orderCancellationAlert.AlertForRFS = false;
        }
    }

    /// <summary>
    /// User options class to store the deal alerts which are configurable
    /// </summary>
    public class DealAlert
    {
        #region Default Values

        private const string DEFAULT_WAVEFILE = "Sound1.wav";
        private const int WAIT_TIME_TO_DISPLAY_PENDING_ALERT = 10;

        #endregion

        #region Initializer

        /// <summary>
        /// A new alert is silent: no message box, email, voice or audio, but it covers organization
        /// and customer trades on both ESP and RFS, with a 10 pending-alert wait.
        /// </summary>
        public DealAlert()
        {
            this.dealEvent = string.Empty;
            this.displayMessageBox = false;
            this.delayMessageBox = false;
            this.sendEmail = false;
            this.playVoiceAlert = false;

            string systemDirectory = string.Empty;
            // The directory value is fetched inside an empty catch and then never used, so a
            // failure reading AppData cannot stop an alert from being built.
            try
            {
                systemDirectory = AppData.DefaultSystemDirectory;
            }
            catch { }
            this.alertWaveFile = DEFAULT_WAVEFILE; // +Default file to be played if no customer wavefile exists

            this.playAudioAlert = false;
            this.alertsForOrganization = true;
            this.alertForCustomerTrades = true;
            // The unit of this wait is not fixed here; the default is 10 and any int is accepted
            // by the setter.
            this.waitTimeToDisplayPendingAlert = WAIT_TIME_TO_DISPLAY_PENDING_ALERT;
            this.alertForESP = true;
            this.alertForRFS = true;
        }

        #endregion

        #region Choice

        private string dealEvent;
        private bool displayMessageBox;
        private bool delayMessageBox;
        private bool sendEmail;
        private bool playVoiceAlert;
        private string alertWaveFile;
        private bool alertsForOrganization;
        private bool alertForCustomerTrades;
        private bool playAudioAlert;
        private int waitTimeToDisplayPendingAlert;
        private bool alertForESP;
        private bool alertForRFS;

        
        /// <summary>
        /// This method will be used to create a deep copy of the DealAlert Object
        /// </summary>
        /// <param name="Source"></param>
        /// <param name="Target"></param>
        public static void CreateDeepCopy(DealAlert Source, DealAlert Target)
        {
            // Every field is a string, bool or int, so copying the properties one by one leaves
            // Target sharing nothing mutable with Source. A null Source or Target throws, which is
            // caught and logged, leaving Target partly or wholly unchanged.
            try
            {
                Target.DealEvent = Source.DealEvent;
                Target.DisplayMessageBox = Source.DisplayMessageBox;
                Target.DelayMessageBox = Source.DelayMessageBox;
                Target.SendEmail = Source.SendEmail;
                Target.PlayVoiceAlert = Source.PlayVoiceAlert;
                Target.PlayAudioAlert = Source.PlayAudioAlert;
                Target.AlertWaveFile = Source.AlertWaveFile;
                Target.AlertsForOrganization = Source.AlertsForOrganization;
                Target.AlertForCustomerTrades = Source.AlertForCustomerTrades;
                Target.WaitTimeToDisplayPendingAlert = Source.WaitTimeToDisplayPendingAlert;
                Target.AlertForESP = Source.AlertForESP;
                Target.AlertForRFS = Source.AlertForRFS;
            }
            catch (Exception ex)
            {
                // The log text names ICCOptions even though the method lives in DealAlert; search
                // the logs for that prefix.
                MessageLogger.Instance.LogMessage("Exception at ICCOptions.CreateDeepCopy : " + ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        public string DealEvent
        {
            get { return dealEvent; }
            set { dealEvent = value; }
        }
        public bool DisplayMessageBox
        {
            get { return displayMessageBox; }
            set { displayMessageBox = value; }
        }
        public bool DelayMessageBox
        {
            get { return delayMessageBox; }
            set { delayMessageBox = value; }
        }
        public bool SendEmail
        {
            get { return sendEmail; }
            set { sendEmail = value; }
        }
        public bool PlayVoiceAlert
        {
            get { return playVoiceAlert; }
            set { playVoiceAlert = value; }
        }
        public string AlertWaveFile
        {
            get { return alertWaveFile; }
            set { alertWaveFile = value; }
        }
        public bool PlayAudioAlert
        {
            get { return playAudioAlert; }
            set { playAudioAlert = value; }
        }
        public bool AlertsForOrganization
        {
            get { return alertsForOrganization; }
            set { alertsForOrganization = value; }
        }
        public bool AlertForCustomerTrades
        {
            get { return alertForCustomerTrades; }
            set { alertForCustomerTrades = value; }
        }
        public int WaitTimeToDisplayPendingAlert
        {
            get { return waitTimeToDisplayPendingAlert; }
            set { waitTimeToDisplayPendingAlert = value; }
        }
        public bool AlertForESP
        {
            get { return alertForESP; }
            set { alertForESP = value; }
        }
        public bool AlertForRFS
        {
            get { return alertForRFS; }
            set { alertForRFS = value; }
        }
        
        #endregion

    }

    /// <summary>
    /// Stores the KeyPad ordering options
    /// </summary>
    public class KeyPadOptions
    {
        #region Fields and Properties

        private List<string> ccyPairList;
        public List<string> CcyPairList
        {
            get { return ccyPairList; }
            set { ccyPairList = value; }
        }
        private List<string> sizeList;
        public List<string> SizeList
        {
            get { return sizeList; }
            set { sizeList = value; }
        }
        private bool useBuySellToSubmitOrders;
        public bool UseBuySellToSubmitOrders
        {
            get { return useBuySellToSubmitOrders; }
            set { useBuySellToSubmitOrders = value; }
        }
        #endregion

        /// <summary>
        /// Both lists start empty rather than null, so callers can add pairs and sizes straight
        /// away.
        /// </summary>
        public KeyPadOptions()
        {
            ccyPairList = new List<string>();
            sizeList = new List<string>();
            useBuySellToSubmitOrders = false;
        }
    }

    #region SpotIdx And Admin users
    
    public class SupportInfoOption
    {
        #region Fields and Properties

        /// <summary>
        /// These backing fields are static, so every SupportInfoOption instance reads and writes
        /// the same values; setting a contact on one changes it for all of them.
        /// </summary>
        private static string europeContactNo;
        private static string northAmericaContactNo;
        private static string supportEmailId;
        private static string region1Name;
        private static string region1ContactNo;
        private static string region2Name;
        private static string region2ContactNo;

        public string EuropeContactNo
        {
            get { return europeContactNo; }
            set { europeContactNo = value; }
        }
        public string NorthAmericaContactNo
        {
            get { return northAmericaContactNo; }
            set { northAmericaContactNo = value; }
        }

        public string Region1Name
        {
            get { return region1Name; }
            set { region1Name = value; }
        }

        public string Region1ContactNo
        {
            get { return region1ContactNo; }
            set { region1ContactNo = value; }
        }

        public string Region2Name
        {
            get { return region2Name; }
            set { region2Name = value; }
        }

        public string Region2ContactNo
        {
            get { return region2ContactNo; }
            set { region2ContactNo = value; }
        }

        public string SupportEmailId
        {
            get { return supportEmailId; }
            set { supportEmailId = value; }
        }

        #endregion

        public SupportInfoOption()
        {
        }
    }

    #endregion

    /// <summary>
    /// Quick Order Entry Filter Options
    /// </summary>
    public class QuickOrderEntryOptions
    {
        #region Fields and Accessors

        OrderTypes orderType;
        string limitOrderTimeInForce;
        int gttForLimitOrder;
        private bool doVWAPExecution;
        private bool displayAsBuySell;
        bool fillAllOrNothing;
        private bool displayAsButtons;
        private bool displayValueAsIncremental;

        public Portable.GridAPI.OrderTypes OrderType
        {
            get { return orderType; }
            set { orderType = value; }
        }

        public string LimitOrderTimeInForce
        {
            get { return limitOrderTimeInForce; }
            set { limitOrderTimeInForce = value; }
        }

        public int GTTForLimitOrder
        {
            get { return gttForLimitOrder; }
            set { gttForLimitOrder = value; }
        }

        public bool DoVWAPExecution
        {
            get { return doVWAPExecution; }
            set { doVWAPExecution = value; }
        }

        public bool DisplayAsBuySell
        {
            get { return displayAsBuySell; }
            set { displayAsBuySell = value; }
        }

        public bool DisplayAsButtons
        {
            get { return displayAsButtons; }
            set { displayAsButtons = value; }
        }

        public bool FillAllOrNothing
        {
            get { return fillAllOrNothing; }
            set { fillAllOrNothing = value; }
        }

        public bool DisplayValueAsIncremental
        {
            get { return displayValueAsIncremental; }
            set { displayValueAsIncremental = value; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Defaults: immediate-or-cancel orders, limit orders good till cancelled, a GTT value of
        /// 5, VWAP execution on, and incremental value display.
        /// </summary>
        public QuickOrderEntryOptions()
        {
            orderType = OrderTypes.Market;
            limitOrderTimeInForce = "GTC";
            gttForLimitOrder = 5;
            doVWAPExecution = true;
            displayAsBuySell = false;
            displayAsButtons = false;
            fillAllOrNothing = false;
            displayValueAsIncremental = true;
        }

        #endregion
    }

    public class ExcelOptions
    {
        #region Fields and Accessors
        string excelFile;
        string workSheet;
        string columnName;
        int rowNumber;

        public string ExcelFile
        {
            get { return excelFile; }
            set { excelFile = value; }
        }

        public string WorkSheet
        {
            get { return workSheet; }
            set { workSheet = value; }
        }

        public string ColumnName
        {
            get { return columnName; }
            set { columnName = value; }
        }

        public int RowNumber
        {
            get { return rowNumber; }
            set { rowNumber = value; }
        }

        #endregion

        public ExcelOptions()
        {
            // Row 1 and column A point the spreadsheet link at the top-left cell until the user
            // chooses another; the file and sheet stay null.
            this.rowNumber = 1;
            this.columnName = "A";
        }

    }

    public class MarketMakerOptions
    {
        #region Fields and Properties
       
        private List<string> riskWarehouseCcypairs = new List<string>();
        /// <summary>
        /// Not serialized, so this list is empty after options are loaded from XML and has to be
        /// filled again at runtime.
        /// </summary>
        [XmlIgnore]
        public List<string> RiskWarehouseCcypairs
        {
            get { return riskWarehouseCcypairs; }
            set { riskWarehouseCcypairs = value; }
        }

        private List<MarketMakerCcyPairOptions> ccyPairOptions = new List<MarketMakerCcyPairOptions>();
        public List<MarketMakerCcyPairOptions> CcyPairOptions
        {
            get { return ccyPairOptions; }
            set { ccyPairOptions = value; }
        }
        /// <summary>
        /// The lock only guards the add of a new pair entry. The lookup before it runs unlocked, so
        /// two threads saving the same new pair can both miss and add two entries;
        /// GetCcyPairOptions then returns the first.
        /// </summary>
        private object lockObj = new object();

        #endregion

        #region Public Members

        /// <summary>
        /// An empty or null pair name is ignored. The list is stored by reference, so later changes
        /// the caller makes to StreamNames show up in the saved options.
        /// </summary>
        public void SaveStreamNames(string CcyPair, List<string> StreamNames)
        {
            if (string.IsNullOrEmpty(CcyPair))
                return;
            MarketMakerCcyPairOptions ccyPairOption = GetCcyPairOptions(CcyPair);
            if (ccyPairOption == null)
            {
                lock (lockObj)
                {
                    ccyPairOption = new MarketMakerCcyPairOptions(CcyPair);
                    ccyPairOptions.Add(ccyPairOption);
                }
            }
            ccyPairOption.SelectedStreams = StreamNames;
        }

        /// <summary>
        /// Works like SaveStreamNames but sets the providers; the caller's list becomes the stored
        /// list, and SyncronizeWithRefData later removes items from it in place.
        /// </summary>
        public void SaveSelectedProviders(string CcyPair, List<string> Providers)
        {
            if (string.IsNullOrEmpty(CcyPair))
                return;
            MarketMakerCcyPairOptions ccyPairOption = GetCcyPairOptions(CcyPair);
            if (ccyPairOption == null)
            {
                lock (lockObj)
                {
                    ccyPairOption = new MarketMakerCcyPairOptions(CcyPair);
                    ccyPairOptions.Add(ccyPairOption);
                }
            }
            ccyPairOption.SelectedProviders = Providers;
        }

        /// <summary>
        /// Returns the first entry whose name matches exactly, with case counted, or null when none
        /// does.
        /// </summary>
        public MarketMakerCcyPairOptions GetCcyPairOptions(string CcyPairName)
        {
            return ccyPairOptions.FirstOrDefault(x => x.CcyPair == CcyPairName);
        }

        public string SelectedCcyPair { get; set; }
        #endregion

        /// <summary>
        /// Drops pair settings for pairs no longer in the options' pair list, then strips providers
        /// that are not among the reference data organizations. Both AppData objects must be loaded
        /// first, or this throws on a null reference.
        /// </summary>
        public void SyncronizeWithRefData()
        {
            Options refData = AppData.OptionsObj as Options;
            var ccyPairToRemove = new List<MarketMakerCcyPairOptions>();
            string item;
            foreach (var ccyPairOption in ccyPairOptions)
            {
                // Each pair is only looked up here; removal happens in the next loop because
                // removing from ccyPairOptions while enumerating it would throw.
                item = refData.FXIOptionsObj.CurrencyPairList.FirstOrDefault(x => x == ccyPairOption.CcyPair);
                if (item == null)
                {
                    ccyPairToRemove.Add(ccyPairOption);
                }
            }

            foreach (var ccyPair in ccyPairToRemove)
            {
                ccyPairOptions.Remove(ccyPair);
            }


            FXIRefData referrenceData = AppData.FXIRefDataObj as FXIRefData;

            List<string> providers = referrenceData.Organizations.Select(provider => provider.ShortName).ToList();
            for (int i = 0; i < ccyPairOptions.Count; i++)
            {
                MarketMakerCcyPairOptions ccyPairOption = ccyPairOptions[i];
                // SelectedProviders must not be null on a live entry, or Count throws.
                if (ccyPairOption != null && ccyPairOption.SelectedProviders.Count > 0)
                {
                    // Except gives distinct values, so a provider listed twice is removed only
                    // once by the loop below. Example: selected {A, B, B} with organizations {A}
                    // gives {B}, and one Remove leaves {A, B}.
                    List<string> FilteredSelectedProviders = ccyPairOption.SelectedProviders.Except(providers).ToList();
                    if (FilteredSelectedProviders != null && FilteredSelectedProviders.Count > 0)
                    {
                        foreach (string item1 in FilteredSelectedProviders)
                        {
                            ccyPairOption.SelectedProviders.Remove(item1);
                        }
                    }
                }
            }            
        }
    }
}
