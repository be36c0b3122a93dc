/*
 * String constants for user permission codes, one per feature switch. The values are short codes,
 * mostly upper case, that seldom spell out their constant names, so the meaning of a code can only
 * be found from the name it is declared under here. Each value is a distinct string, and some are
 * mixed case. This means equality checks against them depend on exact spelling and casing.
 */
namespace BrameVan.Portable.GlobalData
{
    public class FXIUserPermissions
    {
        /// <summary>
        /// ALLOW_DIRECTED_ORDERS holds the same text as AutomationConstants.ORDER_TYPE_RISKNET,
        /// although it is declared under a different name.
        /// </summary>
        public const string ALLOW_DIRECTED_ORDERS = "RISKNET";
        public const string DISABLE_TWAP_ORDERS = "DTWAP";
        public const string VIEW_TRADER_POSITIONS = "POS";
        public const string VIEW_ORG_LEVEL_POSITIONS = "CDPOS";
        /// <summary>
        /// The constant name is spelled QUCIK, and references have to use that spelling.
        /// </summary>
        public const string ALLOW_QUCIK_ORDERS = "QO";
        public const string ENABLE_OCX_TRADING = "OCX";
        public const string ENABLE_OCX_VIEWONLY = "OCXV";
        public const string ENABLE_APPLICATION_THEMES = "EAT";
        public const string ALLOW_LOCAL_SYSTEM_TIME = "ALST";
        public const string EXCLUDE_MARKET_TICKS = "XMT";
        public const string EXCLUDE_TRADE_TICKS = "XTT";
        public const string DISABLE_IF_DONE_ORDERS = "DIDO";
        public const string DISABLE_TPSL_ORDERS = "DTPSL";
        public const string HIDE_STOP_ORDERS = "HSTOP";
        public const string ALLOW_TABBED_TRADING_WINDOWS = "MTAB";
        public const string ALLOW_FULL_AMOUNT_ORDERS = "FA";
        public const string ALLOW_OCX_FIXING_ORDERS = "FIXING";
        public const string ALLOW_LIT_SWITCH_ALGO_ORDERS = "LIT";
        public const string ALLOW_DARK_SWITCH_ALGO_ORDERS = "DARK";
        public const string ENABLE_DETACHABLE_WINDOWS = "EDW";

        /// <summary>
        /// These four RFS-related codes are separate strings. An equality check for one of them
        /// never matches another.
        /// </summary>
        public const string ENABLE_RFS = "RFS";
        public const string ENABLE_GPS_ONE_WAY_RFS = "1WRFSGPS";
        public const string ENABLE_TWO_WAY_RFS = "2WRFS";
        public const string FXIPRO_ENABLE_RFS = "RFSSPOTT";


        public const string ENABLE_TEST_MODE = "TM";
        public const string ALLOW_LEGAL_ENTITY_TRADING = "LET";
        public const string ENABLE_MARKET_MAKER_MODULE = "MM";
        public const string ALLOW_ACCOUNT_DETAILS = "AW";



        /// <summary>
        /// Values such as adminTAB, adminView, mpView, dbView, prime and ManualRFQ are mixed case.
        /// They match only when compared with the exact same casing under an ordinal comparison.
        /// </summary>
        public const string ENABLE_ADMIN_MODULE = "adminTAB";
        public const string FXIPRO_ENABLE_ADMIN_MODULE = "adminView";

        public const string VIEW_ORG_LEVEL_ORDERS = "mpView";
        public const string VIEW_ORG_LEVEL_TRADES = "dbView";
        public const string DISPLAY_PRICE_SPREAD = "DPS";
        public const string DISPLAY_BUYSELL_TEXT_IN_PRICE_CONTROLS = "DBS";
        public const string DISPLAY_BIDOFFER_TEXT_IN_PRICE_CONTROLS = "DBO";

        public const string ALLOW_OMS_ORDERS = "OMS";
        public const string HIDE_FULLBOOK_MODULE = "HCPD";
        public const string HIDE_LADDER_MODULE = "HLDR";
        /// <summary>
        /// The constant name is spelled WATHCHLIST, and references have to use that spelling.
        /// </summary>
        public const string HIDE_WATHCHLIST_MODULE = "HWL";
        public const string HIDE_CHARTS_MODULE = "HCHART";
        public const string SHOW_PROVIDER_NAME_IN_TRADING_UI = "DLP";

        public const string TRADE_HISTORY_HIDE_ONE_WEEK = "HP1W";
        public const string HIDE_ORDER_ENTRY_MODULE = "HOE";
        public const string HIDE_RFS_SPOT_OR_MODULE = "HSPOT";

        public const string HIDE_RFS_SWAP_MODULE = "HSWP";
        public const string HIDE_RFS_SWAP_POINTS_MODULE = "HSWPL";
        public const string HIDE_RFS_SWAP_FULLBOOK = "HRFSFB";
        public const string PRIME = "prime";
        public const string SINGLE_LP = "SLP";

        public const string ALLOW_SALES_DEALER_TRADING = "SDT";
        public const string HIDE_BLOTTER_ORGANIZATION_VIEW = "HORG";

        public const string SHOW_MIFID = "MIFID";
        public const string SHOW_MKT_SNAPSHOT = "MSS";
        public const string ALLOW_SALES_DEALER_POSITIVE_SPREAD_ONLY = "APSO";
        public const string SHOW_LOOP_ORDERS = "LOOP";
        
        public const string HIDE_TRADE_TICK_MODULE = "HTT";

        /// <summary>
        /// ALLOW_MANUAL_RFQ and MANUAL_RFQ_SERVER_PERMISSION are two different codes, MP and
        /// ManualRFQ.
        /// </summary>
        public const string ALLOW_MANUAL_RFQ = "MP";        
        public const string SHOW_COMPACT_VIEW_OPTION = "CV";
        public const string HIDE_OUTRIGHT_POINTS = "HORP";
        public const string MANUAL_RFQ_SERVER_PERMISSION = "ManualRFQ";
    }
}
