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
        ReportDurationChange,
        // Other names the upper parts use for the members above.
        LoginSuccess = Login,
        PeriodChange = DurationChange,
        DateChange = BusinessDateChange,
        RefreshButtonClicked = ForceSynchronize
    }
}
