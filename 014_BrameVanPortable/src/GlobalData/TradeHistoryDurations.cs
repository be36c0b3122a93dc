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
        LastWeek
    }
}
