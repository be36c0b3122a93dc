namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// Summary is zero, so an unset grouping falls back to Summary.
    /// </summary>
    public enum PositionGroupBy
    {
        Summary,
        Account,
        Trader,
        Organization,
        // Position levels of the GridAPI (015) position request: per user, per legal entity.
        USER = Trader,
        LE = Account,
        // The position view groups by customer account and by dealer.
        Customer = Account,
        Dealer = Trader,
        // The blotter's first group-by choice: positions netted per pair, with no owner level.
        NetBySymbol = Summary
    }
}
