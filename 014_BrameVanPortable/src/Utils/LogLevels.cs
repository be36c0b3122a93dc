namespace BrameVan.Portable.Utils
{
    /// <summary>
    /// WARN is zero, so default(LogLevels) is WARN.
    /// Names that differ only in letter case share one value.
    /// </summary>
    public enum LogLevels
    {
        WARN,
        DEBUG,
        Debug = DEBUG,
        debug = DEBUG,
        INFO = 2,
        ERROR,
        Error = ERROR,
        Normal,
        NORMAL = Normal,
        hidden,
        LVL_FULLDEBUG,
        minimal,
        INFORMATION,
        SIMPLE,
        DETAILED,
        logINFO,
        logERROR,
        detail,
        LOLO,
        LOG_LEVEL_ERROR,
        HIGH,
        High = HIGH,
        Warning,
        VERBOSE,
        TRACE,
        LOGLVL_MEDIUM,
        Fine,
        DEBUGGING,
        BASIC,
        NormalMsg,
        None,
        Live,
        Level1,
        INTERCEPTED_MESSAGE,
        DetailedMsg,
        ADVANCED
    }
}
