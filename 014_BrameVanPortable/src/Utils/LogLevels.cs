namespace BrameVan.Portable.Utils
{
    /// <summary>
    /// WARN is zero, so default(LogLevels) is WARN.
    /// AppConfig's LogLevel is WARN (Live) or DEBUG; at WARN, messages logged at DEBUG are dropped.
    /// Every other name is another name of one of the two: levels of detail (trace, verbose,
    /// detailed, fine) are DEBUG, all others are WARN and always written.
    /// </summary>
    public enum LogLevels
    {
        WARN,
        DEBUG,
        Debug = DEBUG,
        debug = DEBUG,
        INFO = WARN,
        ERROR = WARN,
        Error = ERROR,
        Normal = WARN,
        NORMAL = Normal,
        hidden = DEBUG,
        LVL_FULLDEBUG = DEBUG,
        minimal = WARN,
        INFORMATION = WARN,
        SIMPLE = WARN,
        DETAILED = DEBUG,
        logINFO = WARN,
        logERROR = WARN,
        detail = DEBUG,
        LOLO = DEBUG,
        LOG_LEVEL_ERROR = WARN,
        HIGH = WARN,
        High = HIGH,
        Warning = WARN,
        VERBOSE = DEBUG,
        TRACE = DEBUG,
        LOGLVL_MEDIUM = WARN,
        Fine = DEBUG,
        DEBUGGING = DEBUG,
        BASIC = WARN,
        NormalMsg = WARN,
        None = WARN,
        Live = WARN,
        Level1 = WARN,
        INTERCEPTED_MESSAGE = DEBUG,
        DetailedMsg = DEBUG,
        ADVANCED = DEBUG
    }
}
