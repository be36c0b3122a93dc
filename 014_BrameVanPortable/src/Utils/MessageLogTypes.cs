namespace BrameVan.Portable.Utils
{
    /// <summary>
    /// GENERAL is zero, so default(MessageLogTypes) is GENERAL.
    /// AppMessageLogger writes five logs (GENERAL, Dealing, GridAPIClient, AddIn, Throughput); every other
    /// name is another name of the log its callers write to: names used only (or all but once) in the
    /// GridAPI layer go to GridAPIClient, order and trade names to Dealing, price-update counts to
    /// Throughput, and names used across the program to GENERAL.
    /// </summary>
    public enum MessageLogTypes
    {
        GENERAL,
        Dealing,
        GridAPIClient,
        AddIn,
        Throughput,
        General = GENERAL,
        Througput = Throughput,
        ERROR = GENERAL,
        Error = ERROR,
        Errors = GENERAL,
        DEBUG = GENERAL,
        Debug = DEBUG,
        DEBUG_LOG = GridAPIClient,
        API = GridAPIClient,
        INFO = GENERAL,
        INFORMATION = GENERAL,
        GRID_API_CLIENT = GridAPIClient,
        LOG_GRID_API = GridAPIClient,
        WARNING = GridAPIClient,
        Warning = GENERAL,
        DETAIL_FILE_ONLY = GridAPIClient,
        WEBSOCKET = GridAPIClient,
        CONNECTION = GridAPIClient,
        APPLICATION = GridAPIClient,
        APP = GENERAL,
        INBOUND_MESSAGE = GridAPIClient,
        INBOUND_PRICE = Throughput,
        ORDER_MESSAGE = Dealing,
        Both = GridAPIClient,
        Internal = GENERAL,
        DEFAULT = GENERAL,
        SESSION = GridAPIClient,
        MESSAGE = GENERAL,
        EXCEPTION = GENERAL,
        Exception = EXCEPTION,
        EXCEPTIONS = GENERAL,
        ALL = GENERAL,
        Technical = GENERAL,
        TRADING = Dealing,
        LOG_FILE = GENERAL,
        UNCATEGORISED = GENERAL,
        SYSTEM = GENERAL,
        FATAL = GENERAL,
        STATUS = GridAPIClient,
        OVERWRITE = GENERAL,
        HISTORY = GridAPIClient,
        ERROR_MSGS = GENERAL
    }
}
