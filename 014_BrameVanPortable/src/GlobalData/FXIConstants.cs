using System;
using System.Linq;

namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// Shared fixed values for the client: setting keys, login error codes, trade and order
    /// parameter names, dealing channel strings, file and folder names, display defaults and
    /// limits. Every member is a compile-time const, so its value is copied into each calling
    /// assembly when that assembly is built; changing a value here only reaches callers after they
    /// are rebuilt.
    /// </summary>
    public class FXIConstants
    {

        // constant values stored within the FXI Application
        public const String DEFAULT_BRAND_NAME = "OCX";
        public const String FXI_APP_SHORT_NAME = "FXI";
        public const string FXI_PATENT_SHORT_TEXT = " Technology patented.";
        public const string FXI_PATENT_LONG_TEXT = " Zenvito technology is protected under U.S. Patent Nos. 6,347,307; 7,882,011 B2 and 8,417,622 B2, patent pending applications and related intellectual property.";

        public const String PROXY_AUTHENTICATION_ERROR = "PROXY_AUTHENTICATION_FAILED";
        public const String FXI_TRADING_ENABLED = "TRADINGENABLED";
        public const int DETACHED_WINDOW_INITIAL_OFFSET = 16; //just an offset value to set the default size more precisely.

        public const String FXI_EXECUTION_ENABLED = "executionEnabled";
        /// <summary>
        /// Single-character separators, held as char so they can be passed to Split.
        /// </summary>
        public const char FXI_PIPE_SEPERATOR = '|';
        public const char FXI_COMMA_SEPERATOR = ',';
        public const string FXI_ENCRYPTION_ENABLED = "encryptionEnabled";
        public const string FXI_SUPPORTED_CCYPAIR_QTS = "supportedCurrencyPairQTS";
        public const string FXI_RATE_BASIS_QTS = "fxRateBasisQTS";
        public const string FXI_PROVIDER_ORG_QTS = "providerOrgWithoutOrderMatchQTS";
        public const string FXI_ORDER_MATCH_ORG_QTS = "providerOrgWithOrderMatchQTS";
        public const string FXI_ORDER_MATCHING_INTERVAL = "orderMatchingInterval";
        public const string FXI_OPTION_SEND_EMAIL_FOR_DEAL_VERIFICATION = "SEND_EMAIL_FOR_DEAL_VERIFICATION";
        public const string FXI_OPTION_SEND_EMAIL_FOR_DEAL_REJECTION = "SEND_EMAIL_FOR_DEAL_REJECTION";
        public const string FXI_PROVIDER_MAP = "orgNameMap";
        public const String FXI_STAG_POLLING = "stgrdPollSwitch";
        public const string FXI_AUTO_RECONNECT_INTERVAL = "autoReconnectInterval";
        public const string FXI_BUSINESS_DATE = "BUSINESSDATE";
        //String constant to decide compaction level for all Quote Accept messages.
        public const string FXI_QUOTE_ACCEPT_COMPACTION_LEVEL = "acptCompactLevel";
        //String constant to decide compaction level for all Spot Quote messages.
        public const string FXI_QUOTE_COMPACTION_LEVEL = "qtCompactLevel";
        //To configure FXI Trading Instance specific value for PAT Price threshold
        public const string FXI_PAT_CONSTANT = "priceAdjustmentThreshold";

        // FXI Login Exception Error Codes.
        public const String FXI_UNSUPPORTED_VERSION_ERR = "LOGIN: UNSUPPORTED_CLIENT_VERSION";
        public const String FXI_UNSUPPORTED_BRAND_VERSION_ERR = "LOGIN: UNSUPPORTED_CUSTOMER_VERSION";
        public const String FXI_CHANGE_PASSWORD_ERR = "LOGIN: changePassword";
        public const String FXI_PASSWORD_EXPIRED_ERR = "LOGIN: user.password.expired";
        public const String FXI_INVALID_SESSION_ERR = "LOGIN: ERR_INVALID_SESSION";
        public const String FXI_INVALID_ORG_SERVICE_GROUP_COOKIE_LOGIN_ERR = "ID_LOGIN_ERROR_ORG_SERVICE_GRP_COOKIE_MISSING";

        public const String FXI_USER_ROLE = "fxiUserRole";
        public const String FXI_USER_PERMS = "chiefDealerPerm";
        public const String FXI_MARKET_MAKER = "MM";
        public const String FXI_SALES_ADMIN = "SA";
        public const String FXI_SALES_DEALER = "SD";
        public const String FXI_MAS_USER = "MAS";
        public const String FXI_USE_LIMIT_PRICE_IN_MATCHING_MESSAGE = "ShowOrderPrice";
        public const String FXI_USER_ORG_INDEX_PARAM_NAME = "userOrgIndex";
        public const String FXI_CLIENT_BASED_ORDER_MATCHING_PARAM = "clientBasedOrderMatching";
        public const String FXI_PERSISTENT_ORDER_ENABLED_PARAM = "PERSISTENTORDERSENABLED";
        public const String FXI_CANCEL_ORDERS_ON_DISCONNECTION_PARAM = "CANCELONDISCONNECT";
        public const String FXI_MIN_WAIT_TIME_TO_DISCONNECT_SESSION_PARAM = "MINELAPSEDTIMETODETECTNETWORKFAILURE";

        // for MM user resource URL
        public const string FXI_MARKET_MAKER_RESOURCE_URL_PARAM = "MARKETMAKERRESOURCEURL";

        // value of monitoring trader view
        public const String MONITORING_VIEW_TRADER = "Trader";
        public const String MONITORING_VIEW_ORG = "Organization";
        public const String OFF_ALL_BUTTON_TAG = "Off All";
        public const String OFF_ALL_ORG_BUTTON_TAG = "Off All Org";

        // To Store BID OFFER Label in UpperCase
        public const String TRADE_SIDE_BID_UPPER = "BID";
        public const String TRADE_SIDE_OFFER_UPPER = "OFFER";
        public const String TRADE_SIDE_BID_PROPER = "Bid";
        public const String TRADE_SIDE_OFFER_PROPER = "Offer";

        public const String NONE = "None";

        //Conditionally, display legal agreement.
        public const String FXI_LEGEL_AGREEMENT_STATUS = "LEGALAGREEMENTSTATUS";
        /// <summary>
        /// The legal agreement status is compared as the text "true" or "false", not parsed as a
        /// bool.
        /// </summary>
        public const String FXI_LEGEL_AGREEMENT_ACCEPTED = "true";
        public const String FXI_LEGEL_AGREEMENT_ACCEPT_PENDING = "false";
        public const String FXI_LEGAL_SUPPORT_URL = "legalURL";

        public const String FXI_USER_PERMISSION = "USERPERM";
        /// <summary>
        /// String form of the comma separator, for String.Join or Split overloads that take a
        /// string.
        /// </summary>
        public const String FXI_USER_PERMS_DELIMITER = ",";
        public const string FXI_VIEW_OUTSTANDING_TRADES_BLOTTER_PARAM_NAME = "forceCptyChngEnabled";

         //FXBroker constants.
        public const String FXI_BROKER_ORG_PARAM_NAME = "BROKERORG";

        //Legal Entities related constants.
        public const String FXI_DEFAULT_LEGAL_ENTITY_KEY = "USERDEFAULTLEGALENTITY";
        public const String FXI_LEGAL_ENTITY_LIST_KEY = "USERASSOCIATEDLEGALENTITIES";
        public const String FXI_LEGAL_ENTITIES_TO_BE_AMENDED_KEY = "forceCptyChangeList";
        public const String FXI_TRADE_REQUEST_LEGAL_ENTITY_PARAM_KEY_NAME = "acceptanceCounterpartyA";

        //Sales Dealer related constants
        public const String FXI_TRADE_REQUEST_SD_COUNTERPARTY_PARAM_KEY_NAME = "acceptanceCounterpartyAID";
        public const String FXI_SALES_DEALER_LEGAL_ENTITY_LIST = "LEGALENTITIESFORTRADING";
        public const String FXI_SALES_DEALER_ORG_LONGNAMES_LIST = "ORGANIZATIONDETAILS";
        public const String FXI_VIRTUAL_SERVER_PARAM_NAME = "ENCVSNAME";
        public const String FXI_ADMIN_PORTAL_URL_PARAM_NAME = "ADMINURL";

        public const String FXI_ORDER_CONNECTION_URL_PREFIX_KEY = "ordersAdaptorURLPrefix";

        // ECN being used
        public const String FXI_ECN = "FXI";
        public const String OCX_ECN = "OCX";

        //config URL for html help
        public const String FXI_WAIT_TIME_TO_DISPLAY_PENDING_ALERT = "WaitTimeToDisplayPendingAlert";
        public const String FXI_EUROPE_CONTACT_NO = "EuropeContactNos";
        public const String FXI_NORTH_AMERICA_CONTACT_NO = "NorthAmericaContactNos";
        /// <summary>
        /// "$PROTOCOL$" and "$SERVER$" are the same tokens as PROTOCOL_TAG and SERVER_TAG and are
        /// replaced before the URL is used.
        /// </summary>
        public const String FXI_HELP_URL = "$PROTOCOL$://$SERVER$/FXI6/Help/Help.html";
        public const String FXI_BRAND_NAME = "BrandName";

        // Config specific tag for client period
        public const String FXI_CLIENT_MAX_PERIOD = "ClientMaxPeriod";

        public const string FXI_ONLINE_FULL_HELP_URL_FLAVOUR = "General";
        public const String FXI_ONLINE_LITE_HELP_URL_FLAVOUR = "FXILite";

        //Dealing Channel Strings.
        public const String FXI_DEALING_CHANNEL_FX_BOARD = "OCX/DT/BD";
        public const String FXI_DEALING_CHANNEL_FULL_BOOK = "OCX/DT/FB";
        public const String FXI_DEALING_CHANNEL_PRICE_LADDER = "OCX/DT/LD";
        public const String FXI_DEALING_CHANNEL_MARKET_MAKER_PRICE_LADDER = "MM/DT/LD";

        public const String FXI_DEALING_CHANNEL_ORDER_ENTRY = "OCX/DT/OE";
        public const String FXI_DEALING_CHANNEL_ORDER_ENTRY_TWAP = "OCX/DT/OE/TWAP";
        public const String FXI_DEALING_CHANNEL_ORDER_ENTRY_TWAP_PLUS = "OCX/DT/OE/TWAPPLUS";
        public const String FXI_DEALING_CHANNEL_ORDER_ENTRY_LITSWITCH = "OCX/DT/OE/LS";
        public const String FXI_DEALING_CHANNEL_ORDER_ENTRY_DARK_SWITCH = "OCX/DT/OE/DS";
        public const String FXI_DEALING_CHANNEL_ORDER_ENTRY_LOOP = "OCX/DT/OE/LOOP";

        //Only order type information will be present for Quick Order, other values ie, price
        //and amount will be propogated from the grid. No need of an amount and a price.
        public const String FXI_DEALING_CHANNEL_FXBOARD_QUICK_ORDER_LIMIT = "OCX/DT/BD/LMT/QO";
        public const String FXI_DEALING_CHANNEL_FXBOARD_QUICK_ORDER_PEG = "OCX/DT/BD/PEG/QO";
        public const String FXI_DEALING_CHANNEL_FXBOARD_QUICK_ORDER_RISKNET = "OCX/DT/BD/RISKNET/QO";

        public const String FXI_DEALING_CHANNEL_ORDERS_PANEL_FILL_AT_MARKET = "OCX/DT/OS/FM";

        public const String FXI_DEALING_CHANNEL_ORDERS_BLOTTER_FILL_AT_MARKET = "OCX/DT/OB/FM";
        public const String FXI_DEALING_CHANNEL_MARKET_MAKER_ORDERS_BLOTTER_FILL_AT_MARKET = "MM/DT/OB/FM";

        public const String FXI_DEALING_CHANNEL_ORDERS_PANEL_REX = "OCX/DT/OE/RISKNET";
        public const String FXI_DEALING_CHANNEL_ORDERS_PANEL_OCX_FIXING = "OCX/DT/OE/FIXING";

        //Currency ECN Mid Channels
        public const String FXI_DEALING_CHANNEL_FXBOARD_MID_ORDER_LIMIT = "OCX/DT/BD/LMT/MID";
        public const String FXI_DEALING_CHANNEL_FXBOARD_MID_ORDER_PEG = "OCX/DT/BD/PEG/MID";
        public const String FXI_DEALING_CHANNEL_FXBOARD_MID_ORDER_RISKNET = "OCX/DT/BD/RISKNET/MID";

        public const String FXI_DEALING_CHANNEL_FULL_BOOK_MID_ORDER_LIMIT = "OCX/DT/FB/LMT/MID";
        public const String FXI_DEALING_CHANNEL_FULL_BOOK_MID_ORDER_PEG = "OCX/DT/FB/PEG/MID";
        public const String FXI_DEALING_CHANNEL_FULL_BOOK_MID_ORDER_RISKNET = "OCX/DT/FB/RISKNET/MID";

        public const String FXI_DEALING_CHANNEL_FULL_BOOK_QUICK_ORDER_LIMIT = "OCX/DT/FB/LMT/QO";
        public const String FXI_DEALING_CHANNEL_FULL_BOOK_QUICK_ORDER_PEG = "OCX/DT/FB/PEG/QO";
        public const String FXI_DEALING_CHANNEL_FULL_BOOK_QUICK_ORDER_RISKNET = "OCX/DT/FB/RISKNET/QO";

        public const String FXI_DEALING_CHANNEL_EXPIRED_PARTAIL_ALERT_FILL_AT_MARKET = "OCX/DT/EPA/FM";
        public const String FXI_DEALING_CHANNEL_EXPIRED_NONE_ALERT_FILL_AT_MARKET = "OCX/DT/ENA/FM";

        public const String FXI_DEALING_CHANNEL_FULL_AMOUNT = "OCX/DT/BD/FA";
        public const String FXI_DEALING_CHANNEL_RFS_SWAP_VIEW = "OCX/DT/RFS/SWAP";
        public const String FXI_DEALING_CHANNEL_RFS_SPOT = "OCX/DT/RFS/SP";
        public const String FXI_DEALING_CHANNEL_RFS_OUTRIGHT = "OCX/DT/RFS/OR";

        // New dealing channel for axe taken on salesdealer axe
        public const string FXI_DEALING_CHANNEL_SALES_DEALER_RFS_SPOT = "OCX/DT/SD/RFS/SP";
        public const string FXI_DEALING_CHANNEL_SALES_DEALER_RFS_OUTRIGHT = "OCX/DT/SD/RFS/OR";
        public const string FXI_DEALING_CHANNEL_SALES_DEALER_RFS_SWAP_VIEW = "OCX/DT/SD/RFS/SWAP";

        // StreamLite Dealing Channel Strings
        public const String FXI_SL_DEALING_CHANNEL_FX_BOARD = "OCX/SL/BD";
        public const String FXI_SL_DEALING_CHANNEL_FULL_BOOK = "OCX/SL/FB";
        public const String FXI_SL_DEALING_CHANNEL_PRICE_LADDER = "OCX/SL/LD";
        public const String FXI_SL_DEALING_CHANNEL_MARKET_MAKER_PRICE_LADDER = "MM/SL/LD";

        public const String FXI_SL_DEALING_CHANNEL_ORDER_ENTRY = "OCX/SL/OE";
        public const String FXI_SL_DEALING_CHANNEL_ORDER_ENTRY_TWAP = "OCX/SL/OE/TWAP";
        public const String FXI_SL_DEALING_CHANNEL_ORDER_ENTRY_LITSWITCH = "OCX/SL/OE/LS";
        public const String FXI_SL_DEALING_CHANNEL_ORDER_ENTRY_DARK_SWITCH = "OCX/SL/OE/DS";

        public const String FXI_SL_DEALING_CHANNEL_FXBOARD_QUICK_ORDER_LIMIT = "OCX/SL/BD/LMT/QO";
        public const String FXI_SL_DEALING_CHANNEL_FXBOARD_QUICK_ORDER_PEG = "OCX/SL/BD/PEG/QO";
        public const String FXI_SL_DEALING_CHANNEL_FXBOARD_QUICK_ORDER_RISKNET = "OCX/SL/BD/RISKNET/QO";

        public const String FXI_SL_DEALING_CHANNEL_ORDERS_PANEL_FILL_AT_MARKET = "OCX/SL/OS/FM";

        public const String FXI_SL_DEALING_CHANNEL_ORDERS_BLOTTER_FILL_AT_MARKET = "OCX/SL/OB/FM";
        public const String FXI_SL_DEALING_CHANNEL_MARKET_MAKER_ORDERS_BLOTTER_FILL_AT_MARKET = "MM/SL/OB/FM";

        public const String FXI_SL_DEALING_CHANNEL_ORDERS_PANEL_REX = "OCX/SL/OE/RISKNET";
        public const String FXI_SL_DEALING_CHANNEL_ORDERS_PANEL_OCX_FIXING = "OCX/SL/OE/FIXING";

        //Currency ECN Mid Channels
        public const String FXI_SL_DEALING_CHANNEL_FXBOARD_MID_ORDER_LIMIT = "OCX/SL/BD/LMT/MID";
        public const String FXI_SL_DEALING_CHANNEL_FXBOARD_MID_ORDER_PEG = "OCX/SL/BD/PEG/MID";
        public const String FXI_SL_DEALING_CHANNEL_FXBOARD_MID_ORDER_RISKNET = "OCX/SL/BD/RISKNET/MID";

        public const String FXI_SL_DEALING_CHANNEL_FULL_BOOK_MID_ORDER_LIMIT = "OCX/SL/FB/LMT/MID";
        public const String FXI_SL_DEALING_CHANNEL_FULL_BOOK_MID_ORDER_PEG = "OCX/SL/FB/PEG/MID";
        public const String FXI_SL_DEALING_CHANNEL_FULL_BOOK_MID_ORDER_RISKNET = "OCX/SL/FB/RISKNET/MID";

        public const String FXI_SL_DEALING_CHANNEL_FULL_BOOK_QUICK_ORDER_LIMIT = "OCX/SL/FB/LMT/QO";
        public const String FXI_SL_DEALING_CHANNEL_FULL_BOOK_QUICK_ORDER_PEG = "OCX/SL/FB/PEG/QO";
        public const String FXI_SL_DEALING_CHANNEL_FULL_BOOK_QUICK_ORDER_RISKNET = "OCX/SL/FB/RISKNET/QO";

        public const String FXI_SL_DEALING_CHANNEL_EXPIRED_PARTAIL_ALERT_FILL_AT_MARKET = "OCX/SL/EPA/FM";
        public const String FXI_SL_DEALING_CHANNEL_EXPIRED_NONE_ALERT_FILL_AT_MARKET = "OCX/SL/ENA/FM";

        public const String FXI_SL_DEALING_CHANNEL_FULL_AMOUNT = "OCX/SL/BD/FA";
        public const String FXI_SL_DEALING_CHANNEL_RFS_SWAP_VIEW = "OCX/SL/RFS/SWAP";
        public const String FXI_SL_DEALING_CHANNEL_RFS_SPOT = "OCX/SL/RFS/SP";
        public const String FXI_SL_DEALING_CHANNEL_RFS_OUTRIGHT = "OCX/SL/RFS/OR";

        //Dealing Channel Strings for FXBridge -START
        //AA Trading Dealing Channels
        public const String FXI_DEALING_CHANNEL_ADVANCED_ORDER_ENTRY = "DNET/AOP";
        public const String FXI_DEALING_CHANNEL_POSITION_MANAGER = "DNET/PM";
        //RFS Channels
        public const String FXI_DEALING_CHANNEL_RFS_DETAILS = "DNET/RFS/PD";
        public const String FXI_DEALING_CHANNEL_RFS_POSITION_MANAGER = "DNET/RFS/PM";
        public const String FXI_DIRECT_DEALING_CHANNEL_PRICE_DETAILS = "DNETD/ESP/PD";
        public const String FXI_DIRECT_DEALING_CHANNEL_PRICE_TIERS = "DNETD/ESP/PT";
        public const String FXI_DEALING_CHANNEL_DRAFT_ORDER = "DNET/DO";
        public const String FXI_DEALING_CHANNEL_ESP_SALES_DEALER = "DNET/ESP/SDP";
        public const String FXI_DEALING_CHANNEL_RFS_SALES_DEALER = "DNET/RFS/SDP";
        //Dealing Channel Strings for FXBridge -END

        // Mintas File Names(raw)
        public const String DEF_OPTIONS_FILE_NAME = "def_ICCOpt.xml";
        public const String DEF_THEMES_FILE_NAME = "DefaultTheme.xaml";
        public const String DEF_LAYOUT_FILE_NAME = "DefaultLayout.xml";

        //FXI+UI File names(raw)
        public const String OPTIONS_FILE_NAME = "_Options.xml";
        public const String FXPRO_OPTIONS_FILE_NAME = "_ICCOpt.xml";
        public const string FXPRO_LAYOUT_FILE_NAME = "_IccPanelLayout";
        public const string LAYOUT_FILE_NAME = "_Layout.xml";
        public const string NEW_LAYOUT_FILE_NAME = "_OCXLayout.xml";

        //File names for details to be stored in data store
        public const String DEALS_MASTER_FILE_NAME = "_deals_master.obj";
        public const String TRADES_FILE_NAME = "_trades.obj";
        public const String MSGS_MASTER_FILE_NAME = "_messages_master.obj";
        public const String MSGS_PRIMARY_FILE_NAME = "_messages_p.obj";
        public const String MSGS_TEMP_FILE_NAME = "_messages_t.obj";
        public const String ORDERS_FILE_NAME = "_orders.obj";
        public const String QUOTE_CONVENTION_FILE_NAME = "_fxiQuoteConv.obj";
        public const String UNREAD_MSGS_FILE_NAME = "_unread_messages.obj";
        public const String UNREAD_DEALS_FILE_NAME = "_unread_deals.obj";
        public const String GENERAL_LOG_FILE_NAME = "FXInside.log";
        public const string THROUGHPUT_LOG_FILE_NAME = "Throughput.log";
        public const String DEALING_LOG_FILE_NAME = "FXIDealing.log";
        public const String GRID_API_CLIENT_LOG_FILE_NAME = "GridAPIClient.log";
        public const String PENDING_STORE_FILE_NAME = "_pending_data_store.obj";

        public const String DRAFT_ORDERS_FILE_NAME = "_draft_orders.obj";

        //File names for proxy related details to be stored in data store
        public const String PROXY_SEC_STORAGE_FILE = "FXI_SS.obj";

        //Data Files
        public const String APP_CONFIG_FILE_NAME = "AppConfig.xml"; // Was Icc
        public const String CONNECTION_PROPS_FILE_NAME = "ServerConfig.xml"; // Was Cfg but still defined (duplicate)
        public const String SERVER_CFG_FILE_NAME = "ServerCfg.xml"; // Was Cfg
        public const String BRANDING_CONFIG_FILE_NAME = "BrandingConfig.xml"; // Was FXBcfg
        public const String APP_THEME_FILE_NAME = "Themes.xml"; // Was IccThemes
        public const String AUTO_START_CONFIG_FILE = "AutoStartConfig.xml";

        //Folder structure related
        public const String FXI_ROOT_FOLDER = "Zenvito\\OCXTrader\\";
        /// <summary>
        /// "$BRAND$" is a token to be replaced with the brand name before the path is used; without
        /// a brand, FXI_ROOT_FOLDER is the path to use. The verbatim string and the escaped one
        /// above both hold single backslashes.
        /// </summary>
        public const String BRANDED_FXI_ROOT_FOLDER = @"Zenvito\OCXTrader_$BRAND$\"; // use combination of brand token and custom resolver to get brand specific folder
        public const String FXI_COMMON_OPTIONS_FOLDER = "Zenvito\\Common\\";
        /// <summary>
        /// Every local folder name ends with a backslash so that names can be joined by plain
        /// concatenation, for example FXI_ROOT_FOLDER + CONFIG_DIR_NAME gives
        /// "Zenvito\OCXTrader\Config\".
        /// </summary>
        public const String CONFIG_DIR_NAME = "Config\\";
        public const String SYSTEM_DIR_NAME = "System\\";
        public const String LOG_DIR_NAME = "Log\\";
        public const String DATA_DIR_NAME = "Data\\";
        public const String ERROR_DIR_NAME = "Errors\\";
        public const String LAYOUT_DIR_NAME = "Layouts\\";

        // Web structure is split into multiple folders
        public const String RESOURCES_DIR_NAME = "Resources\\";

        //Folder structure on web.
        public const String WEB_DATA_FILES_DIR_NAME = "Data Files/";
        /// <summary>
        /// Built by concatenating constants, so this is still a compile-time constant: "Data
        /// Files/" + "Config/" gives "Data Files/Config/". Web paths use forward slashes, while the
        /// local folder names above end in a backslash.
        /// </summary>
        public const String WEB_CONFIG_DIR_NAME = WEB_DATA_FILES_DIR_NAME + "Config/";
        public const String WEB_SYSTEM_DIR_NAME = WEB_DATA_FILES_DIR_NAME + "System/";
        public const String WEB_RESOURCES_DIR_NAME = WEB_DATA_FILES_DIR_NAME + "Resources/";

        /// <summary>
        /// Number of decimal places used when rounding amounts.
        /// </summary>
        public const int AMOUNT_ROUNDING_PRECISION = 6;

        /// <summary>
        /// int constants. Multiplying them by other int values can overflow int before the result
        /// is widened, so convert to long or decimal first.
        /// </summary>
        public const int MILLION = 1000000;
        public const int THOUSAND = 1000;

        public const String STATUS_SUCCESS = "SUCCESS";
        public const String STATUS_FAILURE = "FAILURE";

        public const String UPLOAD_CONFIG_FILES = "UPLOAD_CONFIG_FILES";
        public const String UPLOAD_LOG_FILES = "UPLOAD_LOG_FILES";

        // File URL Structures
        public const String FXI_PROVIDER_LOGO_FILE_PATH = @"$PROTOCOL$://$SERVER$/isClient/zenvito/providerLogos/";
        // Redefinition of tags here, will help in avoiding to include the MUIClientConstants.dll, which should 
        // not be deployed with the FXInside client. Any time any change is made to these tags, the MUIClientConstants.dll
        // and this file should be changed reflect the same
        public const string PROTOCOL_TAG = "$PROTOCOL$";
        public const string SERVER_TAG = "$SERVER$";

        // If there is No Rate Display the Rates as '--'
        public const string DISPLAY_NO_RATE = "--";
        public const string DISPLAY_NO_PIPS = "--";

        // Constants for setting a default no rate value
        public const decimal INIT_NO_BID_RATE = 0.0M;
        /// <summary>
        /// Placeholder offer used before any real price arrives. It sits at the top of the range,
        /// so any real offer is lower and wins a "best offer" comparison; the bid placeholder of
        /// 0.0 works the same way from the bottom. The swap point placeholders just below reverse
        /// the signs, bid at +999999.999999 and offer at -999999.999999.
        /// </summary>
        public const decimal INIT_NO_OFFER_RATE = 999999.999999M;
        public const decimal INIT_NO_OFFER_SWAP_POINTS = -999999.999999M;
        public const decimal INIT_NO_BID_SWAP_POINTS = 999999.999999M;
        /// <summary>
        /// Whole millions is the default size unit. This value and DEFAULT_DISPLAY_SIZE_UOM below
        /// both name "M" and should be changed together.
        /// </summary>
        public const AmountUOMSymbols DISPLAY_SIZE_UOM = AmountUOMSymbols.M;
        public const string DEFAULT_DISPLAY_SIZE_UOM = "M";

        /// <summary>
        /// Text shown in place of order amounts too small to show at the display unit.
        /// </summary>
        public const string FXI_ORDER_SMALL_AMOUNT_DISPLAY_TEXT = "<.1";

        /// <summary>
        /// "$Name$" tokens are replaced by the caller before logging.
        /// </summary>
        public const string MMHitLogMessageTemplate = "Quote $LegType$ leg dropped due to MM Hit protection. Quote ID: $QuoteID$; Provider: $Provider$; Ccy Pair: $CcyPair$; Spot Rate: $SpotRate$";

        public const string DEFAULT_ORDER_TYPE = "LMT";
        public const string VWAP_ORDER_EXECUTION_LABEL = "VWAP";
        /// <summary>
        /// "/" joins the order type to the VWAP label when both are shown.
        /// </summary>
        public const string ORDER_TYPE_VWAP_LABEL_DELIMITER = "/";

        // Not able to move FX Board Detached window to next available screen.
        // The sizeToContent property is not set to WidthAndHeight because of some DX layout issues.
        // With this property being used the value is not set correctly for tearON/OFF window operation.
        // To fix this we had added additional the 16 pixel to the height of the restored window.
        // The below constant defines the value to be added.
        public const int TEAR_ON_OFF_CONTROL_HEIGHT = 16;

        //Template Files
        public const string TEMPLATE_PRINT_LANDSCAPE = "TemplatePrintLandscape.htm";
        public const string TEMPLATE_PRINT_PREVIEW_LANDSCAPE = "TemplatePrintPreviewLandscape.htm";
        public const string TEMPLATE_PRINT_PORTRAIT = "TemplatePrintPortrait.htm";
        public const string TEMPLATE_PRINT_PREVIEW_PORTRAIT = "TemplatePrintPreviewPortrait.htm";

        public const String FXI_BIN_DIR_NAME = "Bin\\";
        //FXI Support related details
        public const String FXI_SUPPORT_CONTACT = "CONTACTNUMBER";
        public const String FXI_SUPPORT_EMAIL = "CONTACTEMAIL";
        /// <summary>
        /// Support details nest two separators: "|" splits regions, and "," splits the fields
        /// within a region.
        /// </summary>
        public const String FXI_SUPPORT_REGION_DELIMITER = @"|";
        public const String FXI_SUPPORT_DETAILS_DELIMITER = @",";

        // Request For Streaming Settings
        public const int RFS_DEFAULT_REQUEST_EXPIRY_TIME = 120;

        //Property to be used in Fixed View Tenor Suffix, should be used only for display formatting.
        public const String FXI_TENOR_SUFFIX = "TENORSUFFIX";

        // Server configuration property for Fixed View + list
        public const String FXI_TENORS_LIST = "TENORS";

        public const String DEFAULT_TWAP_SIZE = "DEFAULTTWAPSIZE";

        public const string MIFID_ENABLED = "MIFIDENABLED";

        public const string MTF_TAKER_ORG = "MTFTAKERORG";

        /// <summary>
        /// Compile-time switches: code branching on these bools is fixed when it is built.
        /// </summary>
        public const bool DISPLAY_SELL_BUY_ON_RIGHT_FOR_SWAP = true;

        // Allowed to show the order panel & console panel in Expanded state always
        // and also restrict the transverse in/out of its size depending on display content.
        public const bool ALLOW_DISPLAY_ORDER_AMENDMENT = true;

        public const string DEFAULT_POSITION_ROLL_TENOR = "1D";
        public const string ORDER_EXECUTION_STRATEGY_BESTPRICE = "BP";
        public const string ORDER_EXECUTION_STRATEGY_SWEEP = "SWP";
        public const string ORDER_EXECUTION_STRATEGY_VWAP = "VWAP";
        /// <summary>
        /// Display strategy codes reuse the same text as the execution codes ("BP", "VWAP") but
        /// belong to a different setting.
        /// </summary>
        public const string PRICES_DISPLAY_STRATEGY_BESTPRICE = "BP";
        public const string PRICES_DISPLAY_STRATEGY_PRICEATDEPTH = "PriceAtDepth";
        public const string PRICES_DISPLAY_STRATEGY_VWAP = "VWAP";

        // For UX performance, directly query data from server in async mode and don't
        // call any MUI APIs from the callback
        public const bool QUERY_TRADE_HISTORY_IN_ASYNC_MODE = true;
        public const string DEFAULT_LMT_ORDER_TIF = "GTD";
        public const string DEFAULT_TIF = "GTC";
        /// <summary>
        /// Good-till-time duration defaults. MINIMUM_GTT_DURATION and MAXIMUM_GTT_DURATION below
        /// bound what may be entered, 1 to 999999 inclusive.
        /// </summary>
        public const int DEFAULT_LMT_GTT_DURATION = 5;
        /// <summary>
        /// The market order default equals the limit order default of 5.
        /// </summary>
        public const int DEFAULT_MKT_GTT_DURATION = 5;
        public const int MINIMUM_GTT_DURATION = 1;
        public const int MAXIMUM_GTT_DURATION = 999999;
        /// <summary>
        /// Expiry applied to IOC orders; the trailing comment gives the unit as minutes.
        /// </summary>
        public const int IOC_ORDER_EXPIRY_TIME = 1;    // Min 
        /// <summary>
        /// Bounds for the order matching interval, from 0.1 to 15, held as doubles so that
        /// fractions are allowed.
        /// </summary>
        public const double FXI_MIN_ORDER_MATCHING_INTERVAL = 0.1;
        public const double FXI_MAX_ORDER_MATCHING_INTERVAL = 15;

        // Session Id of FX Connection
        public const string QUOTE_CONNECTION_SESSION_ID = "QUOTE-CONNECTION";

        //Flag indicates if by default order handling types are hidden or not
        public const bool DEFAULT_ORDER_HANDLING_TYPE_IS_DISPLAYED = true;

        // String constant for - N/A
        public const string NOT_APPLICABLE = "N/A";

        //Log only server side rate missed events in the blotter.
        //Client will not log any of the missed rate events in the blotter now
        //on.
        public const bool DISPLAY_MISSED_RATE_EVENT_IN_BLOTTER = false;

        //Length of the pips shown alongside the swap points.
        public const int PIPS_DISPLAY_LENGTH = 2;

        //Constant to define the layout resolution to be considered when looking for Brand Co-branding Assets in FXI6
        public const string DEFAULT_LAYOUT_RESOLUTION = "1024x768";

        /// <summary>
        /// Fixed XML request sent as is. Its message id is literal text, so every send carries the
        /// same id.
        /// </summary>
        public const String FXI_CONFIG_FILES_DOWNLOAD_WORKFLOW_MSG = "<?xml version=\"1.0\"?><workflowMessage><messageId>1222755092723</messageId><event>ConfigFile</event><topic>Download</topic></workflowMessage>";

        /// <summary>
        /// Pending-alert wait times in milliseconds: 3 to 30 seconds, default 10 seconds. The
        /// default must stay within these bounds.
        /// </summary>
        public const int MINIMUM_WAIT_TIME_FOR_PENDING_ALERT = 3000;
        public const int MAXIMUM_WAIT_TIME_FOR_PENDING_ALERT = 30000;
        public const int DEFAULT_WAIT_TIME_FOR_PENDING_ALERT = 10000;

        /// <summary>
        /// Open-order trades query interval in milliseconds: default 60 s, with a 30 s minimum.
        /// </summary>
        public const int DEFAULT_OPEN_ORDER_TRADES_QUERY_INTERVAL = 60000;
        public const int MINIMUM_OPEN_ORDER_TRADES_QUERY_INTERVAL = 30000;

        public const string STATUS_REQUEST_FAILED = "Http Request Failed";
        public const string STATUS_REQUEST_TIMED_OUT = "Request Timed out";

        // Constants
        public const string FLAG_TRUE = "TRUE";
        public const string FLAG_FALSE = "FALSE";

        // URL Prefix and Suffix used for HTTP Connections through OPCL
        public const string HTTP_SCHEME_URL_PREFIX = "HTTP://";
        public const string HTTPS_SCHEME_URL_PREFIX = "HTTPS://";

        public const string FXI_TRADING_DISABLED_ERR_CODE = "FXI 1001";
        public const String FXI_TRADE_REQUEST_SETTLEMENT_INSTRUCTIONS_PARAM_NAME = "stlmtInst";
        public const String FXI_TRADE_REQUEST_SPOT_SPREAD_PARAM_NAME = "spotSpread";
        public const String FXI_TRADE_REQUEST_FORWARD_SPREAD_PARAM_NAME = "forwardSpread";
        public const String FXI_TRADE_REQUEST_FAR_LEG_FORWARD_SPREAD_PARAM_NAME = "farLegForwardSpread";
        public const String FXI_TRADE_REQUEST_HANDLE_TIMEOUT_PARAM_NAME = "handleTimeout";

        public const String FXI_MESSAGE_NOT_FOUND_ERR = "MESSAGE_NOT_FOUND";

        // OTP Login Parameter : IcsAdmin Connection Error Code for OTP Mode of Authentication
        public const String FXI_OTP_LOGIN_INTERNAL_SERVER_ERRCODE = "LOGIN: ERR_OTP_INTERNAL_SERVER_ERROR_";

        public const string FXI_MESSAGE_FOUND = "MESSAGE_FOUND";

        public const string NULL_VALUE = "NULL";

        // Windows Add-In related constants
        public const string ADDIN_DIR_NAME = @"AddIns\";
        public const string FXI_ADDIN_HOST_ID = "ZenvitoFXInside";
        public const string ADDIN_LOG_FILE_NAME = "FXIAddIn.log";

        //Aggregated Model related constants
        //Hidden Market Book constants
        public const string HIDDEN_MARKET_BOOK_UID = "Hidden";
        /// <summary>
        /// Non-metal books use a 1,000,000 dealt amount with a 1,000 minimum. Metals use 1,000 with
        /// a minimum of 1, three orders of magnitude smaller.
        /// </summary>
        public const int HIDDEN_MARKET_BOOK_DEALT_AMOUNT = 1000000;
        public const int HIDDEN_MARKET_BOOK_MIN_SIZE = 1000;
        public const int METALS_HIDDEN_MARKET_BOOK_DEALT_AMOUNT = 1000;
        public const int METALS_DEFAULT_MIN_SIZE = 1;
        //Own Orders Market Book related constants
        public const string ORDERS_PANEL_BOOK_UID = "OrdersPanelBook";
        public const string ADVANCED_ORDERS_PANEL_BOOK_UID = "AdvOrdersPanelBook";

        public const string FXI_WARMUP_TRADE_TRANSACTION_ID = "FXI-DUMMY";

        //FXBridge Price Tier Provider Param
        public const string FXI_PRICE_TIER_PROVIDER_PARAM_NAME = "priceTierProvider";
        public const String ORDER_TYPE_PARAM_NAME = "OrderType";
        public const String BO_PARAM_NAME = "BroadcastOrder";
        public const String AMOUNT_FILLED_PARAM_NAME = "FillAmt";
        public const String AMOUNT_UNFILLED_PARAM_NAME = "UnFillAmt";
        public const String AMOUNT_PENDING_PARAM_NAME = "PendingAmt";
        public const String AMOUNT_VERIFIED_PARAM_NAME = "VerifiedAmt";
        public const String AVG_FILL_PRICE_PARAM_NAME = "AvgFillPrice";
        public const String ORDER_FILLED_DEALT_AMOUNT_PARAM_NAME = "FilledAmount";
        public const String DISPLAY_LIMIT_PARAM_NAME = "DisplayLimit";
        public const String ORDER_EXCN_STGY_PARAM_NAME = "OrderExcnStrategy";
        public const String SL_TRIGGER_TYPE_PARAM_NAME = "SLTriggerType";
        public const String MKT_RANGE_PARAM_NAME = "MarketRange";
        public const String TRADE_ID_LIST_PARAM_NAME = "TradeIds";
        public const String ORDER_FILLED_SETTLED_AMOUNT_PARAM_NAME = "FilledSettledCurrencyAmount";
        public const String ORDER_TIME_IN_FORCE_PARAM_NAME = "TimeInForce";
        public const String ORDER_EXPIRY_PARAM_NAME = "ExpiryTime";
        public const String CANCELLED_BY_PARAM_NAME = "CancelledBy";
        public const String EVENT_SEQUENCE_ID_PARAM_NAME = "EventSeqId";
        public const string ORIG_ORDER_RATE_PARAM_NAME = "OrigOrderRate";
        public const string ORIG_ORDER_AMOUNT_PARAM_NAME = "OrigOrderAmount";

        public const string MARKET_RATE_PARAM_NAME = "MR";
        public const string MARKET_SPOT_RATE_PARAM_NAME = "MSR";
        public const string MARKET_FWD_POINTS_PARAM_NAME = "MFP";

        public const string FAR_LEG_MARKET_RATE_PARAM_NAME = "FMR";
        public const string FAR_LEG_MARKET_SPOT_RATE_PARAM_NAME = "FMSR";
        public const string FAR_LEG_MARKET_FWD_POINTS_PARAM_NAME = "FMFP";

        public const string METAL_CLASSIFICATION = "METAL";
        public const string CURRENCY_CLASSIFICATION = "CURRENCY";
        public const string INDEX_CLASSIFICATION = "INDEX";
        public const string ENERGY_CLASSIFICATION = "ENERGY";

        #region Quick Order Constants

        /// <summary>
        /// The default spread of 50 lies within the 1 to 99 range set here. The pip tick default of
        /// 0.5 likewise lies within 0.1 to 99.9.
        /// </summary>
        public const int MINIMUM_OFF_MARKET_SPREAD = 1;
        public const int MAXIMUM_OFF_MARKET_SPREAD = 99;
        public const int DEFAULT_OFF_MARKET_SPREAD = 50;
        public const string DEFAULT_QUICK_ORDER_ORDER_TIF = "GTC";
        public const double DEFAULT_QUICK_ORDER_PIP_INCREMENT_TICK = 0.5;
        public const double MINIMUM_QUICK_ORDER_PIP_INCREMENT_TICK = 0.1;
        public const double MAXIMUM_QUICK_ORDER_PIP_INCREMENT_TICK = 99.9;

        #endregion

        /// <summary>
        /// private and unreferenced here, so nothing outside this class can read it.
        /// </summary>
        private const bool DISPLAY_PRICES_WITH_SIZE_ZERO = true;

        public const String PRIME_USER_SETTINGS_NAME = "Prime";
        public const String FXI_IS_PRIME_BROKER_ORG_PARAM_NAME = "isPrimeBroker";
        public const string FXI_IS_BROKER_ORG_PARAM_NAME = "BROKER";

        public const String CANCELLED_BY_SCHEDULER_IDENTIFIER = "SCHEDULER";
        public const String CANCELLED_BY_SYSTEM_IDENTIFIER = "SYSTEM";
        public const String CANCELLED_BY_SYSTEM_DISPLAY_LABEL = "System";

        public const string ORDER_CONTIGENCY_TYPE__PARAM_NAME = "ContingencyType";
        public const string LINKED_ORDER_ID_PARAM_NAME = "LinkedISOrderId";
        public const string ORDER_CONTIGENCY_GROUP_ID_PARAM_NAME = "CRGID";

        public const string VWAP_STGY_DISPLAY_NAME = "VWAP";
        public const string TSL_STGY_DISPLAY_NAME = "Trailing";

        //Time Weighted Average Pricing (TWAP) enhancement
        public const string TWAP_STGY_NAME_PARAM_NAME = "TWAPSTN";

        //Peg parameters
        public const string TWAP_PEG_TIME_PARAM_NAME = "TWAPPT";
        public const string TWAP_PEG_TYPE_PARAM_NAME = "PGT";
        public const string TWAP_PEG_OFFSET_PARAM_NAME = "PGO";
        public const string TWAP_PEG_INCREMENT_PARAM_NAME = "PGOI";
        public const string TWAP_PEG_INTERVAL_PARAM_NAME = "PGOII";
        public const string TWAP_PEG_RANDOM_PARAM_NAME = "PGOIRF";

        //Slice Size parameters
        public const string TWAP_SLICE_SIZE_FIXED_PARAM_NAME = "TWAPSS";
        public const string TWAP_SLICE_SIZE_TOB_PARAM_NAME = "TWAPTOBP";
        public const string TWAP_SLICE_SIZE_RANDOMIZE_PARAM_NAME = "TWAPSSRF";
        public const string TWAP_SLICE_SIZE_REG_SIZE_PARAME_NAME = "TWAPSRS";

        //Slice Interval parameters
        public const string TWAP_SLICE_INTERVAL_PARAM_NAME = "TWAPSIMls";
        public const string TWAP_SLICE_INTERVAL_MIN_PARAM_NAME = "TWAPMSIMls";
        public const string TWAP_SLICE_INTERVAL_RANDOMIZE_PARAM_NAME = "TWAPSIRF";

        //Action at expiry parameters
        public const string TWAP_ACTION_AT_EXPIRY_PARAM_NAME = "TWAPAOE";

        public const string TWAP_START_TIME_PARAM_NAME = "TWAPSTABS";
        public const string TWAP_END_TIME_PARAM_NAME = "TWAPETABS";
        public const string TWAP_FULL_FILL_PARAM_NAME = "TWAPSFOK";
        public const string TWAP_ORDER_SUSPENDED_PARAM_NAME = "STRGYEXECSPND";


        //Trade fixing date
        public const string TRADE_FIXING_DATE_PARAM_NAME = "fixingDate";

        // Masked LP at a trade level
        public const string MASKED_LP_PARAM_NAME = "maskedLP";

        //Stragy and Stragy Metadata.
        public const string STGY_METADATA_PARAM_NAME = "StgyMetadata";

        //Order MetaData
        public const string ORDER_METADATA_PARAM_NAME = "OrderMetadata";

        public const string ORDER_STATE_PARAM_NAME = "OrderState";

        public const string ORDER_STATE_STOPPED = "STOPPED";

        public const String FXI_LEGAL_ENTITY_LIST_WITH_TYPE = "legalEntitiesToTrade";
        public const String FXI_SEF_SHOW_NDF_BUTTON = "showNDFButton";
        public const String FXI_SEF_US_RESTRICTED_LE = "isUSRestricted";
        public const String FXI_HAS_SEF_MEMBER_LE = "anySEFMemberLE";
        public const string FXI_SEF_TRADE_PARAM_NAME = "SEF";
        public const string FXI_SEF_CPTY_B_PARAM_NAME = "cptyBLEI";
        public const string FXI_SEF_CPTY_A_PARAM_NAME = "cptyALEI";
        public const string FXI_SEF_USI_PARAM_NAME = "USI";
        public const string FXI_SEF_USI_FAR_PARAM_NAME = "USIFar";
        public const string FXI_SEF_UPI_PARAM_NAME = "UPI";

        public const String FXI_MATERIAL_ECONOMIC_TERMS_URL = "metUrl";
        public const String FXI_SEF_MATERIAL_ECONOMIC_TERMS_URL = "metUrlSEF";

        public const String FXI_SEF_DEFAULT_LEGAL_ENTITY_KEY = "orgSEFDefaultLegalEntity";

        //Order Matching Dealing Channel string for SEF trades
        public const String FXI_INFX_SEF_DEALING_CHANNEL = "DNET/INFXSEF/FB";

        //Property to check if server midmarket is enabled or not
        public const String FXI_SERVER_MID_MARKET_ENABLED = "serverMidMarkEnabled";

        public const string FXI_LE_CLEARING_HOUSE_MAPPING_PARAM_NAME = "legalEntitiesToClearingHouse";
        public const string FXI_MET_LINK_LABEL_TEXT = "Regulatory Disclosures";

        #region BestPriceSubscription Constants

        /// <summary>
        /// The same number pairs as the hidden market book: 1,000 and 1,000,000 for currencies, 1
        /// and 1,000 for metals.
        /// </summary>
        public const int BEST_PRICE_SUBSCRIPTION_MIN_FILL_SIZE = 1000;
        public const int BEST_PRICE_SUBSCRIPTION_DEALT_AMOUNT = 1000000;
        public const int BEST_PRICE_SUBSCRIPTION_METALS_MIN_FILL_SIZE = 1;
        public const int BEST_PRICE_SUBSCRIPTION_METALS_DEALT_AMOUNT = 1000;

        #endregion
        /// <summary>
        /// Custom DateTime format: 4-digit year, month, day, a dash, then 24-hour time, for example
        /// 20240131-235959 style output, which sorts in time order as text.
        /// </summary>
        public const string FILE_UPLOAD_TIME_FORMAT = "yyyyMMdd-HHmmss";

        /// <summary>
        /// Milliseconds, so 60000 is one minute.
        /// </summary>
        public const int RECONNECT_RETRY_INTERVAL = 60000; // 1 minute

        public const string TIME_ZONE_LOCAL_SUFFIX = " (Local)";
        public const string TIME_ZONE_UTC_SUFFIX = " (UTC)";

        //Tokens to hold the details of Auth mode and connection details.
        public const String AUTHENTICATION_MODE = "AUTHENTICATION_MODE";
        public const String CONNECTION_DETAILS = "CONNECTION_DETAILS";

        //Command line argument for Enabling Automation
        public const string COMMAND_LINE_ARGS_ENABLE_AUTOMATION = @"/ea";

        // DefaultSwapPointsTenors - this is used if the Rate Chart is empty.
        // We will read the data from ServerCfg and if not then use this one.
        public const string DEFAULT_SWAP_POINTS_TENORS = "ON;TN;SN;1M;3M;6M;9M;1Y";

        // Token to hold all tenors value
        public const string ALL = "ALL";

        public const string FX_CLIENT_TIME_OUT = "FX_CLIENT_TIME_OUT";

        //Constants for defining OCX Help Location.
        public const string OCX_HELP_URL = "file://helpserver.example/shared/OnlineHelp/WPF_Online_Help/Help.html";

        public const string TAB_SPACE = "\t";

        /// <summary>
        /// A string and not a bool, so it is compared as text.
        /// </summary>
        public const string WEB_SOCKET_ENABLED = "false"; //Currently we dont have any trading instance with socket enabled.

        public const string LOGIN_PARAM_ENCODE_ORG_NAME = "ENCORGNAME";
    }
}
