namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Push notification (CDQ) that the detailed trade history file is ready on the server.
    /// </summary>
    public class TradeHistoryDownloadAsyncResponse
    {
        public TradeHistoryDownloadAsyncResponse(string TradeHistoryFile)
        {
            this.TradeHistoryFile = TradeHistoryFile;
            this.IsHistoryFileReadyNotification = !string.IsNullOrEmpty(TradeHistoryFile);
        }

        public bool IsHistoryFileReadyNotification { get; private set; }
        public string TradeHistoryFile { get; private set; }
    }
}
