namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// Names of the amount units of measure
    /// </summary>
    public enum AmountUOMNames
    {
        /// <summary>
        /// The order of both unit enums is Thousands/K, Millions/M, Billions/B.
        /// </summary>
        Thousands,
        Millions,
        Billions
    }

    /// <summary>
    /// Symbols of the amount units of measure
    /// </summary>
    public enum AmountUOMSymbols
    {
        /// <summary>
        /// Validator matches these names as amount suffixes through ToString(), so renaming a
        /// member changes which inputs are accepted.
        /// </summary>
        K,
        M,
        B
    }

    /// <summary>
    /// Time zones the application can display times in
    /// </summary>
    public enum ApplicationTimeZones
    {
        /// <summary>
        /// The order fixes the underlying values 0 to 2, so any stored values depend on it.
        /// </summary>
        System,
        UTC,
        Custom,
        // Other names the upper parts use for the members above.
        Local = System,
        MyTime = System
    }

    /// <summary>
    /// Different Authentication Modes supported
    /// </summary>
    public enum AuthenticationModes
    {
        /// <summary>
        /// static Username/Password credentials for authentication
        /// </summary>
        SPWD,
        /// <summary>
        /// static Username/Password and One Time Password
        /// </summary>
        OTP,
        /// <summary>
        /// static Username/Password and Time Factor Authentication (Every 1 minute PIN based authentication)
        /// </summary>
        TFA,
        /// <summary>
        /// One Time Password alone, no static password
        /// </summary>
        ONETIMEPASSWORD,
        /// <summary>
        /// Sign-in through an external identity provider
        /// </summary>
        Signet,
        /// <summary>
        /// Sign-in with a token issued elsewhere
        /// </summary>
        ExternalToken,
        /// <summary>
        /// Sign-in with a streaming-server token
        /// </summary>
        DIFFUSIONTOKEN,
        // Other names the GridAPI (015) and the applications use for the modes above.
        NONE = SPWD,
        Static = SPWD,
        SimpleAuthentication = SPWD,
        Zenvito = SPWD,
        PasswordOtp = OTP,
        TWOFACTOR = TFA,
        TwoFactor = TFA,
        Otp = ONETIMEPASSWORD
    }

    /// <summary>
    /// Enums for Book Views
    /// </summary>
    public enum BookViews
    {
        /// <summary>
        /// The order here fixes the underlying values 0 to 5, so inserting a member shifts any
        /// stored or compared numbers after it.
        /// </summary>
        None,
        Full,
        Expanded,
        Aggregated,
        PriceAtSize,
        VWAP,
        // Other names the options (010) use: the top-level view and the bid/ask price types.
        TOPLEVEL = None,
        BidAskType_BidPriceType = Full,
        BidAskType_PricesAtDepth = PriceAtSize,
        BidAskType_VWAPPriceType = VWAP
    }

    /// <summary>
    /// The values are 0 to 2 in this order.
    /// </summary>
    public enum ClientModes
    {
        Standard,
        SingleLP,
        PrimeBroker
    }

    public enum ClientTradingMode
    {
        FXI,
        SEF,
        // Other names the upper parts use for the members above.
        ONBEHALF = FXI,
        SalesDealer = FXI
    }

    /// <summary>
    /// Different Deal History Durations
    /// </summary>
    public enum DealHistoryDurations
    {
        /// <summary>
        /// The order of the durations fixes their values 0 to 5.
        /// </summary>
        Today,
        Yesterday,
        Last2Days,
        LastWeek,
        LastMonth,
        Last2Months
    }
}
