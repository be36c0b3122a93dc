namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Upper-case member names suggest these are written out by name, so renaming one would change
    /// that text.
    /// </summary>
    internal enum MarketDepth
    {
        FULL_BOOK, TOP_OF_THE_BOOK, LADDER
    };

    internal enum MarketDataEntryTypes
    {
        BID, OFFER, BID_OFFER, OPENING, CLOSING, TRADING_SESSION_LOW, TRADING_SESSION_HIGH
    };

    internal enum MarketDataRequestTypes
    {
        /// <summary>
        /// SNAPSHOT is zero and so is the default request type.
        /// </summary>
        SNAPSHOT, SUBSCRIBE, UNSUBSCRIBE
    };

    internal enum MarketDataUpdateTypes
    {
        FULL_REFRESH, INCREMENTAL_REFRESH
    }

    /// <summary>
    /// Unlike the enums above, this one is public and mixes naming styles, such as
    /// MULTI_TIER_MARKET.
    /// </summary>
    public enum MarketDataViewTypes
    {
        Aggregated, FullBook, VWAP, BestPrice, MULTI_TIER_MARKET, PriceAtSize, MINIMAL_SIZE_ONLY, Normal, REGULAR_SIZE_ONLY,
        // Other names the upper parts use for the view numbers the server knows (0 to 5, sent as
        // numbers): top-of-book views are BestPrice, depth views FullBook.
        FULLBOOK = FullBook, FullDepth = FullBook, MARKETDATA_FULL = FullBook, StreamingWithDepth = FullBook,
        CALCON = BestPrice, MarketTicks = BestPrice, OrderEntryView = BestPrice, PartialDepth = BestPrice,
        // The price tiles' main view: one price per side for the tile's amount (the best price is
        // the tile's second subscription).
        Top = VWAP
    }

    public enum MethodType
    {
        GET, POST
    }
}
