namespace BrameVan.Portable.Utils
{
    /// <summary>
    /// GENERAL is zero, so default(MessageLogTypes) is GENERAL.
    /// Names that differ only in letter case share one value, so a logger that handles one handles both.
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
        ERROR = 5,
        Error = ERROR,
        Errors,
        DEBUG,
        Debug = DEBUG,
        DEBUG_LOG,
        API,
        INFO,
        INFORMATION,
        GRID_API_CLIENT,
        LOG_GRID_API,
        WARNING,
        Warning = WARNING,
        DETAIL_FILE_ONLY,
        WEBSOCKET,
        CONNECTION,
        APPLICATION,
        APP,
        INBOUND_MESSAGE,
        INBOUND_PRICE,
        ORDER_MESSAGE,
        Both,
        Internal,
        DEFAULT,
        SESSION,
        MESSAGE,
        EXCEPTION,
        Exception = EXCEPTION,
        EXCEPTIONS,
        ALL,
        Technical,
        TRADING,
        LOG_FILE,
        UNCATEGORISED,
        SYSTEM,
        FATAL,
        STATUS,
        OVERWRITE,
        HISTORY,
        ERROR_MSGS
    }
}
