using System;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Global constant class
    /// </summary>
    public class Globals
    {
        /// <summary>
        /// Client Name
        /// </summary>
        public const string CLIENT_NAME = "FXInside";

        /// <summary>
        /// Client Type
        /// </summary>
        public const string CLIENT_TYPE = "WEBCLIENT";

        /// <summary>
        /// Request Content type
        /// </summary>
        public const string REQUEST_CONTENT_TYPE = "application/json; charset=UTF-8";

        /// <summary>
        /// SSO Renewal Cookie Name
        /// </summary>
        public const string SSO_RENEWAL_COOKIE_NAME = "SSO_TOKEN_RENEW";

        /// <summary>
        /// Grid API version 
        /// </summary>
        public const string FX_GRID_API_VER = "1.5";

        /// <summary>
        /// Is SSO enabled?
        /// </summary>
        public static readonly bool SSO_ENABLED = true;

        /// <summary>
        /// Server time form the login response
        /// </summary>
        public const string SERVER_TIME = "serverUTCTime";

        /// <summary>
        /// GZip encoding
        /// </summary>
        public const string GZIP_ENCODING = "GZIP";
       /// <summary>
        /// Default Http Timeout
        /// </summary>
        public const int DEFAULT_HTTP_TIMEOUT = 30000;

        /// <summary>
        /// Polling request Timeout
        /// </summary>
        public const int POLLING_REQUEST_TIMEOUT = 7000;

        /// <summary>
        /// Market data subscription request timeout
        /// </summary>
        public const int SUBSCRIPTION_REQUEST_TIMEOUT = 5000;

        /// <summary>
        /// C/D notification subscription request timeout
        /// </summary>
        public const int CD_NOTIFICATION_SUBSCRIPTION_REQUEST_TIMEOUT = 10000;

        /// <summary>
        /// Acknowledge position request timeout
        /// </summary>
        public const int ACKNOWLEDGE_TRADE_TIMEOUT = 5000;

        /// <summary>
        /// Market book subscription request timeout
        /// </summary>
        public const int MARKET_BOOK_SUBSCRIPTION_REQUEST_TIMEOUT = 10000;

        /// <summary>
        /// Validate URL request timeout
        /// </summary>
        public const int URL_VALIDATION_REQUEST_TIMEOUT = 5000;

        /// <summary>
        /// Query request timeout
        /// </summary>
        public const int QUERY_REQUEST_TIMEOUT = 10000;

        /// <summary>
        /// Primary JMS Polling Interval in Milliseconds
        /// </summary>
        public const int PRIMARY_POLLING_INTERVAL = 200;

        /// <summary>
        /// Secondary JMS Polling Interval in Milliseconds
        /// </summary>
        public const int SECONDARY_POLLING_INTERVAL = 200;

        /// <summary>
        /// Heart Beat Interval for the primary server in Milliseconds
        /// </summary>
        public const int PRIMARY_HEARTBEAT_INTERVAL = 5000;

        /// <summary>
        /// Heart Beat Interval for the secondary server in Milliseconds
        /// </summary>
        public const int SECONDARY_HEARTBEAT_INTERVAL = 10000;

        /// <summary>
        /// Heart Beat Interval for the Web Socket in Milliseconds
        /// </summary>
        public const int WEB_SOCKET_HEARTBEAT_INTERVAL = 10000;

        /// <summary>
        /// Acceptable heart beat retry count
        /// </summary>
        public const string HEART_BEAT_RETRY_COUNT = "2";

        /// <summary>
        /// Minimum Heart Beat interval
        /// </summary>
        public const int MIN_HEART_BEAT_INTERVAL = 2000;

        /// <summary>
        /// Default polling wait time in milliseconds in case 
        /// of failures in receiving the wait time from the server
        /// </summary>
        public const int JMSPROXY_DEF_POLLING_WAIT_TIME_INTERVAL = 5000;

        /// <summary>
        /// Minimum message count for pulling messages from the server
        /// </summary>
        public const int JMSPROXY_MIN_MESSAGECOUNT = 20;

        /// <summary>
        /// Position PnL update interval in Milliseconds
        /// </summary>
        public const int POSITION_PNL_UPDATE_INTERVAL = 5000;

        /// <summary>
        /// API Name
        /// </summary>
        public const string APP_NAME = "APP_NAME";

        /// <summary>
        /// Client application version
        /// </summary>
        public const string APP_VERSION = "APP_VERSION";

        /// <summary>
        /// Brand name
        /// </summary>
        public const string BRAND_NAME = "BRAND";

        /// <summary>
        /// Last License Agreement Acceptance as provided by server.
        /// </summary>
        public const string LIC_AGREEMENT_TIME = "LIC_AGREEMENT_TIME";

        /// <summary>
        /// Last License Agreement ID accepted by the user as provided by server.
        /// </summary>
        public const string LIC_AGREEMENT_REF = "LIC_AGREEMENT_REF";

        /// <summary>
        /// IP address whose user accepted the license agreement as provided by server.
        /// </summary>
        public const string LIC_AGREEMENT_IP = "LIC_AGREEMENT_IP";

        /// <summary>
        /// Status of License Agreement Acceptance as provided by server.
        /// </summary>
        public const string LIC_AGREEMENT_STATUS = "LIC_AGREEMENT_STATUS";

        /// <summary>
        /// Custom version set by the broker for this client
        /// </summary>
        public const string APP_DISPLAY_VERSION = "BrandVersion";

        /// <summary>
        /// Click once installed version
        /// </summary>
        public const string CLICK_ONCE_VERSION = "COVer";

        /// <summary>
        /// ClickOnce URL
        /// </summary>
        public const string CLICK_ONCE_URL = "COUrl";

        /// <summary>
        /// Server Heartbeat Interval in Milliseconds
        /// </summary>
        public const string SERVER_HEARTBEAT_INTERVAL = "HEARTBEATINTERVAL";

        /// <summary>
        /// JMS Proxy Polling Wait Time in Milliseconds
        /// </summary>
        public const string JMSPROXY_POLLING_WAIT_TIME = "PROXYPOLLINGWAITTIME";

        /// <summary>
        /// JMS Proxy Server Broker ID
        /// </summary>
        public const string JMSPROXY_BROKERID = "PROXYBROKERID";

        /// <summary>
        /// JMS Proxy Server Main URL (used for polling)
        /// </summary>
        public const string JMSPROXY_MAINURL = "PROXYMAINURL";

        /// <summary>
        /// JMS Proxy Server URL (used for non-polling)
        /// </summary>
        public const string JMSPROXY_URL = "PROXYURL";

        /// <summary>
        /// JMS Proxy Server URL (Secure Connection)
        /// </summary>
        public const string JMSPROXY_SECURE_URL = "PROXYSECUREURL";

        /// <summary>
        /// JMS Initial Queue Name
        /// </summary>
        public const string JMS_INITQUEUE = "JMSINITQUEUE";

        /// <summary>
        /// JMS Broker URL
        /// </summary>
        public const string JMS_URL = "JMSBROKERURL";

        /// <summary>
        /// Polling Interval in Milliseconds
        /// </summary>
        public const string JMSPROXY_POLLINGINTERVAL = "PROXYPOLLINGINTERVAL";

        /// <summary>
        /// Maximum message count for pulling messages from the server
        /// </summary>
        public const string JMSPROXY_MAXMESSAGECOUNT = "PROXYMAXMSGCOUNT";

        /// <summary>
        /// Server Connection status Topic
        /// </summary>
        public const string SERVER_CONNECTION_STATUS_TOPIC = "CONNECTIONSTATUSTOPIC";

        /// <summary>
        /// Order Submission URL
        /// </summary>
        public const string FXI_ORDER_CONNECTION_URL_PREFIX = "/oa/<$ORG$>/Client";

        /// <summary>
        /// Order Submission JMS URL for Secure
        /// </summary>
        public const string FXI_ORDER_CONNECTION_JMSURL_PREFIX = "/oa/<$ORG$>";

        /// <summary>
        /// Order Adaptor Logger Section Name
        /// </summary>
        public const string ORDER_ADAPTOR_SECTION_NAME = "OrderAdaptor";

        /// <summary>
        /// Currency Pair delimiter
        /// </summary>
        public const string CCY_PAIR_DELIMITER = "/";

        /// <summary>
        /// Data delimiter in Server response for Batch Subscription
        /// </summary>
        public const string DATA_DELIMITER = "|";

        /// <summary>
        /// SSO LOGIN REQUEST URL
        /// </summary>
        public const string SSO_LOGIN_REQUEST_URL = "/fxi/fxiapi/sso/login";

        /// <summary>
        /// LOGIN REQUEST URL
        /// </summary>
        public const string LOGIN_REQUEST_URL = "/fxi/fxiapi/auth/login";

        /// <summary>
        /// Dealing Server Init URL
        /// </summary>
        public const string DEALING_SERVER_INIT_URL = "/fxi/fxiapi/dealingService/initialize";

        /// <summary>
        /// Backup Server Init URL
        /// </summary>
        public const string SECONDARY_SERVER_INIT_URL = "/fxi/fxiapi/secondaryService/initialize";

        /// <summary>
        /// SSO Renew Token URL
        /// </summary>
        public const string SSO_RENEW_TOKEN_REQUEST_URL = "/fxi/fxiapi/sso/token/renew";

        /// <summary>
        /// Re-login with OTP URL
        /// </summary>
        public const string OTP_RELOGIN_REQUEST_URL = "/fxi/fxiapi/auth/reLogin";

        /// <summary>
        /// Forgot Password Requst URL
        /// </summary>
        public const string FORGOT_PWD_REQUEST_URL = "/fxi/fxiapi/auth/forgotPassword";

        /// <summary>
        /// Change Password Request URL
        /// </summary>
        public const string CHANGE_PWD_REQUEST_URL = "/fxi/fxiapi/auth/resetPassword";

        /// <summary>
        /// Retrieves the radio button selection from the user for the last acceptance of the license agreement.
        /// </summary>
        public const string GET_LEGAL_AGREEMENT_URL = "/fxi/fxiapi/auth/legalAgreement";

        /// <summary>
        /// Sets the radio button selection from the user for the latest acceptance of the license agreement.
        /// </summary>
        public const string ACCEPT_LEGAL_AGREEMENT_URL = "/fxi/fxiapi/auth/legalAgreement/accept";

        /// <summary>
        /// Primary Polling URL
        /// </summary>
        public const string PRIMARY_POLLING_URL = "/jmsproxy?cmd=P&f=4&wMs=$POLL_WAIT_TIME$&ts=$TIME_STAMP$&lmc=0&un=$USER_ORG$";

        /// <summary>
        /// Secondary Polling URL
        /// </summary>
        public const string SECONDARY_POLLING_URL = "/ss/jmsproxy?cmd=P&f=4&wMs=1000&ts=$TIME_STAMP$&lmc=0&un=$USER_ORG$";

        /// <summary>
        /// Primary Heartbeat URL
        /// </summary>
        public const string HEARTBEAT_REQUEST_URL = "/fxi/fxiapi/heartbeat?l=$LL$&a=$AL$&h=$HL$&c=$SS$&un=$USER_ORG$&ts=$TIME_STAMP$";

        /// <summary>
        /// Primary Heartbeat URL for SSO
        /// </summary>
        public const string SSO_HEARTBEAT_REQUEST_URL = "/fxi/fxiapi/ss/heartbeat?l=$LL$&a=$AL$&h=$HL$&c=$SS$&un=$USER_ORG$&ts=$TIME_STAMP$";

        /// <summary>
        /// Market data subscription request URL
        /// </summary>
        public const string SUBSCRIPTION_REQUEST_URL = "/fxi/fxiapi/marketdata/subscribeBatch";

        /// <summary>
        /// Position subscription request URL
        /// </summary>
        public const string POSITION_REQUEST_URL = "/fxi/fxiapi/position/subscribe";

        /// <summary>
        /// Position unsubscription request URL
        /// </summary>
        public const string POSITION_UNSUBSCRIBE_URL = "/fxi/fxiapi/position/unsubscribe";

        /// <summary>
        /// FX benchmark subscription URL.
        /// </summary>
        public const string FX_BENCHMARK_PRICE_SUBSCRIPTION_URL = "/fxi/fxiapi/fxbenchmark/subscribe";

        /// <summary>
        /// Aggregated Order Fill view subscription URL.
        /// </summary>
        public const string AGGREGATED_ORDER_FILL_SUBSCRIPTION_URL = "/fxi/fxiapi/aggFillView/subscribe";

        /// <summary>
        /// Swap points subscription URL
        /// </summary>
        public const string SWAP_POINTS_SUBSCRIPTION_URL = "/fxi/fxiapi/marketdata/subscribeSwapPoint";

        /// <summary>
        /// CHDL LP RFS request URL
        /// </summary>
        public const string RFS_PRICE_REQUEST_URL = "/fxi/fxiapi/rfs/subscribe";

        /// <summary>
        /// CHDL LP RFS cancellation URL
        /// </summary>
        public const string RFS_PRICE_CANCELLATION_REQUEST_URL = "/fxi/fxiapi/rfs/withdraw/$REQ_ID$";

        /// <summary>
        /// Acknowledge Nothing Done for pricing reqeust URL
        /// </summary>
        public const string RFS_NOTING_DONE_REQUEST_URL = "/fxi/fxiapi/rfs/nothingdone";

        /// <summary>
        /// CHDL LP RFS trade request URL
        /// </summary>
        public const string RFS_TRADE_REQUEST_URL = "/fxi/fxiapi/rfs/accept";

        /// <summary>
        /// Order Book subscription request URL
        /// </summary>
        public const string ORDER_BOOK_SUBSCRIPTION_URL = "/fxi/fxiapi/orderbook/view/subscribe";

        /// <summary>
        /// Order Book unsubscription request URL
        /// </summary>
        public const string ORDER_BOOK_UNSUBSCRIPTION_URL = "/fxi/fxiapi/orderbook/view/unsubscribe";

        /// <summary>
        /// Active RFS subscription request URL
        /// </summary>
        public const string ACTIVE_RFS_SUBSCRIPTION_URL = "/fxi/fxiapi/sef/rfs/active/subscribe";

        /// <summary>
        /// Active RFS unsubscription request URL
        /// </summary>
        public const string ACTIVE_RFS_UNSUBSCRIPTION_URL = "/fxi/fxiapi/sef/rfs/active/unsubscribe";

        /// <summary>
        /// C/D notification template query URL
        /// </summary>
        public const string CD_NOTIFICATION_MESG_TEMPLATE_QUERY_URL = "/fxi/fxiapi/util/responseTemplateInXML";

        /// <summary>
        /// C/D notification subscription request URL
        /// </summary>
        public const string CD_NOTIFICATION_SUBSCRIPTION_URL = "/fxi/fxiapi/chiefdealer/notifications/subscribe";

        /// <summary>
        /// C/D notification unsubscription request URL
        /// </summary>
        public const string CD_NOTIFICATION_UNSUBSCRIPTION_URL = "/fxi/fxiapi/chiefdealer/notifications/unsubscribe";

        /// <summary>
        /// MM Updates subscription request URL
        /// </summary>
        public const string MM_UPDATES_SUBSCRIPTION_URL = "/fxi/fxiapi/marketMaker/subscribe";

        /// <summary>
        /// Toggle price update URL.
        /// </summary>
        public const string MM_PRICE_UPDATE_TOGGLE_URL = "/fxi/admin/marketmaker/coreprice/pricing/updatePricingStatus?brokerOrgName=$ORG$&ccyPair=$CCY_PAIR$&value=$ONOFF$";

        /// <summary>
        /// Get Supported Currency pairs URL
        /// </summary>
        public const string MM_GET_CCY_PAIRS_URL = "/fxi/admin/marketmaker/coreprice/broker/get?brokerOrgName=$BROKER$";

        /// <summary>
        /// Update Supported Currency pairs URL
        /// </summary>
        public const string MM_UPDATE_CCY_PAIRS_URL = "/fxi/admin/marketmaker/coreprice/broker/create";

        /// <summary>
        /// Get Liquidity Providers and Lehman URL
        /// </summary>
        public const string MM_GET_PROVIDERS_URL = "/fxi/admin/marketmaker/coreprice/provider/get?brokerOrgName=$BROKER$&ccyPair=$CCYPAIR$";

        /// <summary>
        /// Update Liquidity Providers and Lehman URL
        /// </summary>
        public const string MM_UPDATE_PROVIDERS_URL = "/fxi/admin/marketmaker/coreprice/provider/create";

        /// <summary>
        /// Get Tiered base pricing configuration URL
        /// </summary>
        public const string MM_GET_TIERED_CONFIG_URL = "/fxi/admin/marketmaker/coreprice/tierprice/get?brokerOrgName=$BROKER$&ccyPair=$CCYPAIR$";

        /// <summary>
        /// Update Tiered base pricing configuration URL
        /// </summary>
        public const string MM_UPDATE_TIERED_CONFIG_URL = "/fxi/admin/marketmaker/coreprice/tierprice/create";

        /// <summary>
        /// Get Core Price Settings URL
        /// </summary>
        public const string MM_GET_CORE_PRICE_SETTINGS_URL = "/fxi/admin/marketmaker/coreprice/pricing/get?brokerOrgName=$BROKER$&ccyPair=$CCYPAIR$";

        /// <summary>
        /// Update Core Price Settings URL
        /// </summary>
        public const string MM_UPDATE_CORE_PRICE_SETTINGS_URL = "/fxi/admin/marketmaker/coreprice/pricing/create";

        /// <summary>
        /// Get Customer spread pricing configuration URL
        /// </summary>
        public const string MM_GET_CUSTOMER_SPREADS_URL = "/fxi/admin/marketmaker/coreprice/streamprice/get?brokerOrgName=$BROKER$&ccyPair=$CCYPAIR$";

        /// <summary>
        /// Update Customer spread pricing configuration URL
        /// </summary>
        public const string MM_UPDATE_CUSTOMER_SPREADS_URL = "/fxi/admin/marketmaker/coreprice/streamprice/update";

        /// <summary>
        /// Get channel settings URL
        /// </summary>
        public const string MM_GET_CHANNEL_SETTINGS_URL = "/fxi/fxiapi/maker/pricecontrol/channel/get";

        /// <summary>
        /// Update channel settings URL
        /// </summary>
        public const string MM_UPDATE_CHANNEL_SETTINGS_URL = "/fxi/fxiapi/maker/pricecontrol/channel/set";

        /// <summary>
        /// Submit Order URL
        /// </summary>
        public const string ORDER_SUBMISSION_URL = "/fxi/fxiapi/order/place";

        /// <summary>
        /// Submit batch orders URL
        /// </summary>
        public const string ORDER_BATCH_SUBMISSION_URL = "/fxi/fxiapi/order/placeorders";

        /// <summary>
        /// Cancel Order URL
        /// </summary>
        public const string ORDER_CANCELLATION_URL = "/fxi/fxiapi/order/cancel?oid=$ORDER_ID$";

        /// <summary>
        /// Cancel all orders URL
        /// </summary>
        public const string CANCEL_ALL_ORDERS_URL = "/fxi/fxiapi/order/masscancel";

        /// <summary>
        /// Suspend Order URL
        /// </summary>
        public const string SUSPEND_ORDER_URL = "/fxi/fxiapi/order/suspend?oid=$ORDER_ID$&ts=$TIME_STAMP$";

        /// <summary>
        /// Resume Order URL
        /// </summary>
        public const string RESUME_ORDER_URL = "/fxi/fxiapi/order/resume?oid=$ORDER_ID$&ts=$TIME_STAMP$";

        /// <summary>
        /// Amend Order URL
        /// </summary>
        public const string AMEND_ORDER_URL = "/fxi/fxiapi/order/amend";

        /// <summary>
        /// Amend batch order URL
        /// </summary>
        public const string AMEND_ORDER_BATCH_URL = "/fxi/fxiapi/order/amend/batch";

        /// <summary>
        /// Acknowledge Trade URL
        /// </summary>
        public const string ACKNOWLEDGE_TRADE_REQUEST_URL = "/fxi/fxiapi/trade/confirmTrade?transactionId=$TRADE_ID$&ts=$TIME_STAMP$";

        /// <summary>
        /// Dealing Server Terminate URL
        /// </summary>
        public const string DEALING_SERVER_TERMINATE_URL = "/fxi/fxiapi/dealingService/terminate";

        /// <summary>
        /// Logout Request URL
        /// </summary>
        public const string LOGOUT_REQUEST_URL = "/fxi/fxiapi/auth/logout";

        /// <summary>
        /// SSO Logout Request URL
        /// </summary>
        public const string SSO_LOGOUT_REQUEST_URL = "/fxi/fxiapi/sso/logout";

        /// <summary>
        /// Invalid user error string
        /// </summary>
        public const string LOGIN_ERR_INVALID_USER = "Invalid user supplied";

        /// <summary>
        /// Invalid password error string
        /// </summary>
        public const string LOGIN_ERR_INVALID_PWD = "Invalid password";

        /// <summary>
        /// Invalid user org error string
        /// </summary>
        public const string LOGIN_ERR_INVALID_USER_ORG = "Invalid user/organization supplied";

        /// <summary>
        /// Invalid organization
        /// </summary>
        public const string LOGIN_ERR_INVALID_ORG = "Invalid organization supplied";

        /// <summary>
        /// Invalid credentials
        /// </summary>
        public const string LOGIN_ERR_INVALID_CREDENTIALS = "AUTHENTICATION_FAILURE";

        /// <summary>
        /// Invalid old password
        /// </summary>
        public const string PWD_MAINT_ERR_INVALID_OLD_PWD = "Invalid old password";

        /// <summary>
        /// Flag - true
        /// </summary>
        public const string FLAG_TRUE = "true";

        /// <summary>
        /// Flag - false
        /// </summary>
        public const string FLAG_FALSE = "false";

        /// <summary>
        /// N/A text
        /// </summary>
        public const string TEXT_UNAVAILABLE = "N/A";

        /// <summary>
        /// Execution strategy Peg
        /// </summary>
        public const string EXECUTION_STRATEGY_PEG = "Peg";

        /// <summary>
        /// Execution strategy TWAP
        /// </summary>
        public const string EXECUTION_STRATEGY_TWAP = "TWAP";

        /// <summary>
        /// Execution strategy TWAP Plus
        /// </summary>
        public const string EXECUTION_STRATEGY_TWAP_PLUS = "TWAP PLUS";

        /// <summary>
        /// TWAP minimum clip size
        /// </summary>
        public const string FIXING_TWAP_MIN_CLIP_SIZE = "1000";

        /// <summary>
        /// Manual rfq workflow action open.
        /// </summary>
        public const string MANUAL_RFQ_WORKFLOW_ACTION_OPEN = "OPEN";

        /// <summary>
        /// Manual rfq workflow action quote.
        /// </summary>
        public const string MANUAL_RFQ_WORKFLOW_ACTION_QUOTE = "QUOTE";

        /// <summary>
        /// Manual rfq workflow action withdraw.
        /// </summary>
        public const string MANUAL_RFQ_WORKFLOW_ACTION_WITHDRAW = "WITHDRAW";

        /// <summary>
        /// Manual rfq workflow action deactivate.
        /// </summary>
        public const string MANUAL_RFQ_WORKFLOW_ACTION_OFF = "OFF";

        #region SERVER REQUEST/RESPONSE DEFINITIONS

        /// <summary>
        /// Single Sign On login request template
        /// </summary>
        public const string SSO_LOGIN_TEMPLATE = "{\"user\": \"$USER_NAME$\", \"pass\": \"$PASSWORD$\", \"org\": \"$ORG$\", \"apiVersion\": \"$API_VERSION$\"}";

        /// <summary>
        /// Single Sign On OTP login request template
        /// </summary>
        public const string OTP_SSO_LOGIN_TEMPLATE = "{\"user\": \"$USER_NAME$\", \"org\": \"$ORG$\", \"apiVersion\": \"$API_VERSION$\", \"otp\": \"$OTP$\"}";

        /// <summary>
        /// Single Sign On Two factor auth verification request template
        /// </summary>
        public const string TFA_SSO_LOGIN_TEMPLATE = "{\"user\": \"$USER_NAME$\", \"pass\": \"$PASSWORD$\", \"org\": \"$ORG$\", \"apiVersion\": \"$API_VERSION$\",  \"otp\": \"$OTP$\"}";

        /// <summary>
        /// Login request template
        /// </summary>
        public const string LOGIN_TEMPLATE = "{\"user\": \"$USER_NAME$\", \"pass\": \"$PASSWORD$\", \"org\": \"$ORG$\", \"clientVersion\": \"$CLIENT_VER$\", \"clientType\": \"$CLIENT_TYPE$\", \"apiVersion\": \"$API_VERSION$\", \"clientName\": \"$CLIENT_NAME$\", \"clientMidMarkEnabled\":$CLIENT_MID_MARK_ENABLED$,\"loginParams\": $LOGIN_PARAMS$}";

        /// <summary>
        /// OTP Login request template
        /// </summary>
        public const string OTP_LOGIN_TEMPLATE = "{\"user\": \"$USER_NAME$\", \"org\": \"$ORG$\", \"otp\": \"$OTP$\", \"clientVersion\": \"$CLIENT_VER$\", \"clientType\": \"$CLIENT_TYPE$\", \"apiVersion\": \"$API_VERSION$\", \"clientName\": \"$CLIENT_NAME$\", \"clientMidMarkEnabled\":$CLIENT_MID_MARK_ENABLED$,\"loginParams\": $LOGIN_PARAMS$}";

        /// <summary>
        /// Two factor auth verification request login template
        /// </summary>
        public const string TFA_LOGIN_TEMPLATE = "{\"user\": \"$USER_NAME$\", \"pass\": \"$PASSWORD$\", \"org\": \"$ORG$\", \"otp\": \"$OTP$\", \"clientVersion\": \"$CLIENT_VER$\", \"clientType\": \"$CLIENT_TYPE$\", \"apiVersion\": \"$API_VERSION$\", \"clientName\": \"$CLIENT_NAME$\", \"clientMidMarkEnabled\":$CLIENT_MID_MARK_ENABLED$,\"loginParams\": $LOGIN_PARAMS$}";

        /// <summary>
        /// Login request parameter - CPU type
        /// </summary>
        public const string LOGIN_REQUEST_PARAM_CPU_TYPE = "cpuType";

        /// <summary>
        /// Login request parameter - CPU core count
        /// </summary>
        public const string LOGIN_REQUEST_PARAM_CPU_NUMBER = "cpuNumber";

        /// <summary>
        /// Login request parameter - CPU speed
        /// </summary>
        public const string LOGIN_REQUEST_PARAM_CPU_SPEED = "cpuSpeed";

        /// <summary>
        /// Login request parameter - Memory
        /// </summary>
        public const string LOGIN_REQUEST_PARAM_MEMORY = "memory";

        /// <summary>
        /// Login request parameter - Brand
        /// </summary>
        public const string LOGIN_REQUEST_PARAM_BRAND = "brand";

        /// <summary>
        /// Login request parameter - Custom brand version
        /// </summary>
        public const string LOGIN_REQUEST_PARAM_BRAND_VERSION = "brandVersion";

        /// <summary>
        /// Login request parameter - IP address
        /// </summary>
        public const string LOGIN_REQUEST_PARAM_IP_ADDR = "ipAddress";

        /// <summary>
        /// Login request parameter - Click Once Version
        /// </summary>
        public const string LOGIN_REQUEST_PARAM_CLICK_ONCE_VER = "coVer";

        /// <summary>
        /// Login request parameter - Click Once URL
        /// </summary>
        public const string LOGIN_REQUEST_PARAM_CLICK_ONCE_URL = "coUrl";

        /// <summary>
        /// Login request parameter - Web Socket enabled
        /// </summary>
        public const string LOGIN_REQUEST_PARAM_WEB_SOCKET_ENABLED = "webSocketEnabled";

        /// <summary>
        /// Change password request template
        /// </summary>
        public const string CHANGE_PASSWORD_TEMPLATE = "{\"oldPassword\": \"$OLD_PWD$\", \"newPassword\": \"$NEW_PWD$\"}";

        /// <summary>
        /// Market data subscription request template
        /// </summary>
        public const string SUBSCRIPTION_TEMPLATE = "{\"marketDataView\" : $VIEW_TYPES$,  \"marketDataRequestType\" : $REQUEST_TYPES$, \"marketDepth\" : $MARKET_DEPTH$, \"marketDataUpdateType\" : $UPDATE_TYPES$, \"encoding\" : \"NRH2\", \"async\": \"$ASYNC_FLAG$\", \"marketDataEntryType\" : $MKT_DATA_ENTRY_TYPE$, \"instrumentDescriptors\" : $SUBSCRIPTION_LIST$}";

        /// <summary>
        /// Max depth value to be sent for full book subscription request
        /// </summary>
        public const string MAX_FULL_BOOK_DEPTH = "12";

        /// <summary>
        /// Market Book batch subscription template
        /// </summary>
        public const string MARKET_BOOK_BATCH_SUBSCRIPTION_TEMPLATE = "{\"async\": \"$ASYNC_FLAG$\", \"requestList\" : $SUBSCRIPTION_LIST$}";

        /// <summary>
        /// Market Book subscription template
        /// </summary>
        public const string MARKET_BOOK_SUBSCRIPTION_TEMPLATE = "{\"reqID\" : \"$REQ_ID$\", \"view\" : $VIEW_TYPES$,  \"reqType\" : $REQUEST_TYPES$, \"depth\" : $MARKET_DEPTH$, \"updType\" : $UPDATE_TYPES$, \"entryType\" : $MKT_DATA_ENTRY_TYPE$, \"instrument\" : \"$CCY_PAIR$\", \"providers\" : [$PROVIDER_LIST$], \"minSize\" : $MIN_FILL_SIZE$, \"dealtInstrument\" : \"$DEALT_CCY$\", \"requestedSize\" : $SIZE$ $IS_ZERO_SIZED_PRICE_ENABLED$}";

        /// <summary>
        /// Market Book Tiers subscription template
        /// </summary>
        public const string MARKET_BOOK_TIERS_SUBSCRIPTION_TEMPLATE = "{\"reqID\" : \"$REQ_ID$\", \"view\" : $VIEW_TYPES$,  \"reqType\" : $REQUEST_TYPES$, \"depth\" : $MARKET_DEPTH$, \"updType\" : $UPDATE_TYPES$, \"entryType\" : $MKT_DATA_ENTRY_TYPE$, \"instrument\" : \"$CCY_PAIR$\", \"providers\" : [$PROVIDER_LIST$], \"minSize\" : $MIN_FILL_SIZE$, \"dealtInstrument\" : \"$DEALT_CCY$\", \"sizes\" : [$SIZE_LIST$] $IS_ZERO_SIZED_PRICE_ENABLED$}";

        #endregion SERVER REQUEST/RESPONSE DEFINITIONS

        #region HTTP QUERY URL

        /// <summary>
        /// Client Configuration file upload URL
        /// </summary>
        public const string CONFIG_FILE_UPLOAD_URL = "/fxi/fxiapi/config/upload?fileName=$FILE_NAME$&timeStamp=$TIME_STAMP$";

        /// <summary>
        /// Client Configuration file download URL
        /// </summary>
        public const string CONFIG_FILE_DOWNLOAD_URL = "/fxi/fxiapi/config/download?fileName=$FILE_NAME$&timeStamp=$TIME_STAMP$&ts=$CURRENT_TIME_STAMP$";

        /// <summary>
        /// Client Log file upload URL
        /// </summary>
        public const string LOG_FILE_UPLOAD_URL = "/fxi/fxiapi/log/upload?fileName=$FILE_NAME$";

        /// <summary>
        /// Trade history file download URL
        /// </summary>
        public const string TRADE_HISTORY_FILE_DOWNLOAD_URL = "/fxi/fxiapi/trade/downloadFile?tradeDetailFileName=$FILE_NAME$&ts=$CURRENT_TIME_STAMP$";

        /// <summary>
        /// Supported Currency Pairs Query - Server Responds in JSON format
        /// </summary>
        public const string CCY_PAIRS_QUERY_URL = "/fxi/fxiapi/refdata/supportedCcypairs?inclOrgIdx=true&supportedProviders=true&ts=$TIME_STAMP$";

        /// <summary>
        /// Supported Currency Query - Server Responds in JSON format
        /// </summary>
        public const string CCYS_QUERY_URL = "/fxi/fxiapi/refdata/supportedCcys?ts=$TIME_STAMP$";

        /// <summary>
        /// Supported Rex Ref Data Query - Server Responds in JSON format
        /// </summary>
        public const string REX_REF_DATA_QUERY_URL = "/fxi/fxiapi/refdata/rexrefdata?ts=$TIME_STAMP$";

        /// <summary>
        /// MIFID users Query - Server responds in JSON format
        /// </summary>
        public const string MIFID_USERS_QUERY_URL = "/fxi/fxiapi/refdata/mifid/users";

        /// <summary>
        /// Query Pending Order Submission URL
        /// </summary>
        public const string PENDING_ORDER_SUBMISSION_QUERY_URL = "/fxi/fxiapi/order/q?clientOrderId=$CLIENT_REF_ID$";

        /// <summary>
        /// Orders Query URL
        /// </summary>
        public const string ORDERS_QUERY_URL = "/fxi/fxiapi/order/getOrdersByOrderId?orderIds=$ORDER_IDS$&ts=$TIME_STAMP$";

        /// <summary>
        /// Trade batch orders Query URL
        /// </summary>
        public const string TRADE_BATCH_QUERY_URL = "/fxi/fxiapi/trade/getTradesByTradeId?tradeIds=$TRADE_ID$";

        /// <summary>
        /// Active Orders Query URL
        /// </summary>
        public const string ACTIVE_ORDERS_QUERY_URL = "/fxi/fxiapi/order/active?orgLevel=$ORG_ORDERS$&enrichTrades=true&ts=$TIME_STAMP$";

        /// <summary>
        /// Extended Trade History Query URL
        /// </summary>
        public const string EXTENDED_TRADE_HISTORY_QUERY_URL = "/fxi/fxiapi/trade/tradeDetails?writeToFile=true&queryDataType=B&compaction=true&ts=$TIME_STAMP$";

        /// <summary>
        /// Trade History Query URL
        /// </summary>
        public const string TRADE_HISTORY_QUERY_URL = "/fxi/fxiapi/trade/q?dateRange=Today&ts=$TIME_STAMP$";

        /// <summary>
        /// Market Snapshot Query URL
        /// </summary>
        public const string MARKET_SNAPSHOT_QUERY_URL = "/fxi/fxiapi/snapshot/market?tradeId=$TRADE_ID$&type=$TYPE$&ts=$TIME_STAMP$";

        /// <summary>
        /// Historical Prices Query Template
        /// </summary>
        public const string HISTORICAL_PRICES_QUERY_TEMPLATE = "/fxi/fxiapi/historicaldata/quoteHistory?instrument=$CCY_PAIR$&period=$PERIOD$&count=$COUNT$";

        /// <summary>
        /// Bulletin Board Query By Tenor Template
        /// </summary>
        public const string BULLETIN_BOARD_QUERY_BY_TENOR_TEMPLATE = "/fxi/fxiapi/bulletinBoard/$CLEARING_HOUSE$/q?cp=$CCY_PAIR$&tenor=$TENOR$&test=false&amount=$AMOUNT$&dealtCCY=$DEALT_CCY$";

        /// <summary>
        /// Bulletin Board Query by Value Date Template
        /// </summary>
        public const string BULLETIN_BOARD_QUERY_BY_VALUE_DATE_TEMPLATE = "/fxi/fxiapi/bulletinBoard/$CLEARING_HOUSE$/q?cp=$CCY_PAIR$&valueDate=$VALUE_DATE$&test=false&amount=$AMOUNT$&dealtCCY=$DEALT_CCY$";

        /// <summary>
        /// Bulletin Board Query by Fixing Date Template
        /// </summary>
        public const string BULLETIN_BOARD_QUERY_BY_FIXING_DATE_TEMPLATE = "/fxi/fxiapi/bulletinBoard/$CLEARING_HOUSE$/q?cp=$CCY_PAIR$&fixingDate=$FIXING_DATE$&test=false&amount=$AMOUNT$&dealtCCY=$DEALT_CCY$";

        /// <summary>
        /// Trade tick subscription request URL
        /// </summary>
        public const string TRADE_TICK_SUBSCRIPTION_REQUEST_URL = "/fxi/fxiapi/trade/ticker/subscribe";

        /// <summary>
        /// Trade tick subscription request template
        /// </summary>
        public const string TRADE_TICK_SUBSCRIPTION_TEMPLATE = "{\"currencyPair\": \"$CCY_PAIR$\", \"clientReferenceId\" : \"$REQ_ID$\"}";

        /// <summary>
        /// Trade tick batch subscription request template
        /// </summary>
        public const string TRADE_TICK_BATCH_SUBSCRIPTION_TEMPLATE = "{\"requestList\": [$REQ_LIST$], \"sendLatestSnapshot\" : \"false\"}";

        /// <summary>
        /// Trade tick unsubscription request URL
        /// </summary>
        public const string TRADE_TICK_UNSUBSCRIPTION_REQUEST_URL = "/fxi/fxiapi/trade/ticker/unsubscribe";

        /// <summary>
        /// Trade tick unsubscription request template
        /// </summary>
        public const string TRADE_TICK_UNSUBSCRIPTION_TEMPLATE = "{\"subscriptionRequestIdList\": [$SUBSC_ID_LIST$]}";

        /// <summary>
        /// Account details subscription request URL
        /// </summary>
        public const string ACCOUNT_DETAILS_SUBSCRIPTION_URL = "/fxi/fxiapi/credit/accountDetails/subscribe";

        /// <summary>
        /// Account details unsubscription request URL
        /// </summary>
        public const string ACCOUNT_DETAILS_UNSUBSCRIPTION_URL = "/fxi/fxiapi/credit/accountDetails/unsubscribe";

        /// <summary>
        /// Risk Withdrawal - Org settings query URL
        /// </summary>
        public const string RW_ORG_SETTINGS_QUERY_URL = "/fxi/rw/rwadmin/getOrgSettings?orgName=$ORG$&ts=$TIME_STAMP$";

        /// <summary>
        /// Risk Withdrawal - Policy settings query URL
        /// </summary>
        public const string RW_POLICY_RULES_QUERY_URL = "/fxi/rw/rwadmin/getCurrencyPairRiskRules?orgName=$ORG$&policyName=$POLICY$&ts=$TIME_STAMP$";

        /// <summary>
        /// Risk Withdrawal - Summary snapshot query URL
        /// </summary>
        public const string RW_SUMMARY_SNAPSHOT_QUERY_URL = "/fxi/rw/warehouse/aggregate?org=$ORG$&ccyPairs=$CCY_PAIRS$&bookingMode=B&ts=$TIME_STAMP$";

        /// <summary>
        /// Risk Withdrawal - Update risk mode URL
        /// </summary>
        public const string RW_UPDATE_RISKMODE_URL = "/fxi/rw/rwadmin/updateCPRiskMode?orgName=$ORG$&currencyPair=$CCY_PAIR$&riskMode=$MODE$&ts=$TIME_STAMP$";

        /// <summary>
        /// WebSocket Deactivate URL
        /// </summary>
        public const string WEB_SOCKET_DISABLE_URL = "/fxi/fxiapi/unity/disableWSStreaming";

        /// <summary>
        /// WebSocket Streaming Initialization Request URL
        /// </summary>
        public const string WEB_SOCKET_INITIALIZE_URL = "/socket.io/?EIO=3&transport=polling";

        /// <summary>
        /// Manual RFQ subscription request URL
        /// </summary>
        public const string MANUAL_RFQ_SUBSCRIPTION_URL = "/fxi/fxiapi/manualrfq/subscribe";

        /// <summary>
        /// Manual RFQ unsubscription request URL
        /// </summary>
        public const string MANUAL_RFQ_UNSUBSCRIPTION_URL = "/fxi/fxiapi/manualrfq/unsubscribe";

        /// <summary>
        /// Manual RFQ workflow action URL
        /// </summary>
        public const string MANUAL_RFQ_WORKFLOW_URL = "/fxi/fxiapi/manualrfq/doworkflow/$ACTION$/$ID$";

        /// <summary>
        /// Active manual RFQ query URL
        /// </summary>
        public const string ACTIVE_MANUAL_RFQ_QUERY_URL = "/fxi/fxiapi/manualrfq/messages";

        /// <summary>
        /// Manual RFQ by id query URL
        /// </summary>
        public const string MANUAL_RFQ_BY_ID_URL = "/fxi/fxiapi/manualrfq/messages/$ID$";

        #endregion HTTP QUERY URL

        #region SERVER RESPONSE CODES

        /// <summary>
        /// Timeout response error
        /// </summary>
        public const string TIMEOUT_ERROR_CODE = "Request Timed out";

        /// <summary>
        /// Change password exception code
        /// </summary>
        public const string CHANGE_PASSWORD_EXCEPTION_CODE = "changePassword";

        #endregion SERVER RESPONSE CODES
    }
}
