namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// Login is zero and the default; members are numbered by declaration order.
    /// </summary>
    public enum TradeHistoryTriggers
    {
        Login,
        DurationChange,
        BusinessDateChange,
        ForceSynchronize,
        Reconnect,
        PositionDurationChange,
        ReportDurationChange
    }
}
