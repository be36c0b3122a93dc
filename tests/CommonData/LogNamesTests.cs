using System;
using System.IO;
using System.Linq;
using BrameVan.Common.Data;
using BrameVan.Common.RefData;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Serialization;
using BrameVan.Portable.Utils;
using Tests.TradingServer;
using Xunit;

namespace Tests.CommonData
{
    /// <summary>
    /// The GridAPI layer's log names and levels reaching AppMessageLogger's logs, through the market
    /// snapshot query (007) the trade ticket makes, with the GridAPI client against the stand-in.
    /// </summary>
    [Collection("standin")]
    public class LogNamesTests
    {
        public LogNamesTests(StandInFixture fixture) { }

        static string QuerySnapshot()
        {
            var trade = new Trade { TradeId = "SNAP" + DateTime.UtcNow.Ticks, CcyPair = "EUR/USD", DealtCcy = "EUR" };
            MarketSnapshotDataStore.GetInstance().GetSnapShot(trade);
            return trade.TradeId;
        }

        // The query logs its URL at the detail level under a name of the GridAPIClient log; an
        // order trade's snapshot is asked for as ESP.
        [Fact]
        public void ShippedLiveLevelDropsDetailLinesAndDebugKeepsThem()
        {
            ApplicationConfig previous = ApplicationInfo.AppConfig;
            object refData = AppData.FXIRefDataObj;
            try
            {
                // As DealingPageControl.Initialize loads the reference data (from the cache) and
                // the shipped AppConfig.xml; the trade ticket is opened once logged in.
                FXIRefData.Load(true);
                Assert.True(StandInFixture.Login().IsSuccessful);
                ApplicationInfo.AppConfig = (ApplicationConfig)SerializationUtils.Instance.DeserializeXML(
                    Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config/AppConfig.xml"), typeof(ApplicationConfig));
                MessageLogger.Instance.ClearInMemoryLogs();
                string dropped = QuerySnapshot();
                ApplicationInfo.AppConfig.LogLevel = LogLevels.DEBUG;
                string kept = QuerySnapshot();

                // The request lines.
                string sent = string.Join("\n", MessageLogger.Instance.GetInMemoryLogs(MessageLogTypes.GridAPIClient).Split('\n')
                    .Where(line => line.Contains("Sending request to get market snapshot")));
                Assert.DoesNotContain("tradeId=" + dropped, sent);
                Assert.Contains("tradeId=" + kept + "&type=ESP&", sent);
                Assert.DoesNotContain("Sending request to get market snapshot", MessageLogger.Instance.GetInMemoryLogs(MessageLogTypes.General));
            }
            finally
            {
                ApplicationInfo.AppConfig = previous;
                AppData.FXIRefDataObj = refData;
            }
        }
    }
}
