namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// SessionToday is zero, so it is the default duration.
    /// </summary>
    public enum PositionDurations
    {
        SessionToday,
        Session,
        TodayPlusZero,
        // Other names the upper parts use for the members above.
        FromTime = SessionToday,
        TradeDate = TodayPlusZero
    }
}
