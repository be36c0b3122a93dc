namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// Session is zero; later members count up in declaration order.
    /// </summary>
    public enum TradeHistoryDurations
    {
        Session,
        Today,
        Yesterday,
        Last2Days,
        LastWeek,
        // Other names the upper parts use for the members above.
        Day = Today,
        ThreeDay = Last2Days,
        OneWeek = LastWeek
    }
}
