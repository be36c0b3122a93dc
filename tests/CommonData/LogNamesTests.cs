using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using BrameVan.Common.Data;
using BrameVan.Common.GridAPI;
using BrameVan.Common.Utils;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using PrineLia.GlobalData;
using Xunit;

namespace Tests.CommonData
{
    /// <summary>
    /// Names the parts use for one value: the GridAPI layer's log names and levels reaching
    /// AppMessageLogger's files, and an order trade's event read by the market snapshot query.
    /// </summary>
    [Collection("commondata")]
    public class LogNamesTests
    {
        readonly GridStandIn Server;

        public LogNamesTests(GridStandIn StandIn)
        {
            Server = StandIn;
            Server.SetGlobals();
        }

        [Fact]
        public void LoginLoggedAsConnectionReachesTheGridApiLogAndItsUpload()
        {
            GridAPIClient.Instance.Logout();
            MessageLogger.Instance.ClearInMemoryLogs();
            Server.Login();

            Assert.Contains("Sending SSO login request", MessageLogger.Instance.GetInMemoryLogs(MessageLogTypes.GridAPIClient));
            Assert.DoesNotContain("Sending SSO login request", MessageLogger.Instance.GetInMemoryLogs(MessageLogTypes.General));

            FileUploader.UploadLogFiles(false, LogUploadTriggers.Timer);
            var sent = Server.Take("/log/upload?fileName=Log.zip");
            Assert.Single(sent);
            int start = 0;
            while (!(sent[0].Value[start] == 'P' && sent[0].Value[start + 1] == 'K' && sent[0].Value[start + 2] == 3))
                start++;
            var files = CompressionHelper.DecompressConfigFiles(sent[0].Value.Skip(start).ToArray());
            Assert.Contains("Sending SSO login request", files[AppFileInfoHelper.GridAPILogFileName]);
        }

        static string QuerySnapshot()
        {
            var trade = new Trade { TradeId = "SNAP" + DateTime.UtcNow.Ticks, CcyPair = "EUR/USD", DealtCcy = "EUR" };
            MarketSnapshotDataStore.GetInstance().GetSnapShot(trade);
            return trade.TradeId;
        }

        [Fact]
        public void ShippedLiveLevelDropsDetailLinesAndDebugKeepsThem()
        {
            ApplicationConfig previous = ApplicationInfo.AppConfig;
            try
            {
                using (var file = File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config/AppConfig.xml")))
                    ApplicationInfo.AppConfig = (ApplicationConfig)new XmlSerializer(typeof(ApplicationConfig)).Deserialize(file);
                MessageLogger.Instance.ClearInMemoryLogs();
                string dropped = QuerySnapshot();
                ApplicationInfo.AppConfig.LogLevel = LogLevels.DEBUG;
                string kept = QuerySnapshot();

                string gridLog = MessageLogger.Instance.GetInMemoryLogs(MessageLogTypes.GridAPIClient);
                Assert.DoesNotContain("tradeId=" + dropped, gridLog);
                Assert.Contains("Sending request to get market snapshot", gridLog);
                Assert.Contains("tradeId=" + kept, gridLog);
            }
            finally
            {
                ApplicationInfo.AppConfig = previous;
            }
        }

        [Fact]
        public void MarketSnapshotOfAnOrderTradeIsQueriedAsAnEspTrade()
        {
            var sent = Server.Take("/snapshot/market?tradeId=" + QuerySnapshot());
            Assert.Single(sent);
            Assert.Contains("type=ESP", sent[0].Key);
        }
    }
}
