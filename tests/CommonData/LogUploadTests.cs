using System.Collections.Generic;
using System.Linq;
using BrameVan.Common.GridAPI;
using BrameVan.Common.Utils;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using PrineLia.GlobalData;
using Xunit;

namespace Tests.CommonData
{
    /// <summary>Log upload triggering (004 FileUploader with AppMessageLogger and Logger).</summary>
    [Collection("commondata")]
    public class LogUploadTests
    {
        readonly GridStandIn Server;

        public LogUploadTests(GridStandIn StandIn)
        {
            Server = StandIn;
            Server.SetGlobals();
        }

        // The zip inside the multipart body, read back with the program's own CompressionHelper.
        static Dictionary<string, string> Entries(byte[] Body)
        {
            int start = 0;
            while (!(Body[start] == 'P' && Body[start + 1] == 'K' && Body[start + 2] == 3))
                start++;
            return CompressionHelper.DecompressConfigFiles(Body.Skip(start).ToArray());
        }

        [Fact]
        public void TimerTriggerUploadsTheInMemoryLogsAndThenClearsThem()
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.General, "first line");
            FileUploader.UploadLogFiles(false, LogUploadTriggers.Timer);
            var sent = Server.Take("/log/upload?fileName=Log.zip");
            Assert.Single(sent);
            Assert.Contains("first line", Entries(sent[0].Value)[AppFileInfoHelper.GeneralLogFileName]);
            Assert.DoesNotContain("first line", MessageLogger.Instance.GetInMemoryLogs(MessageLogTypes.General));
        }

        [Fact]
        public void WithoutASessionNoLogUploadIsSentAndTheLogsStay()
        {
            GridAPIClient.Instance.Logout();
            try
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.General, "kept line");
                FileUploader.UploadLogFiles(false, LogUploadTriggers.Timer);
                Assert.Empty(Server.Take("/log/upload"));
                Assert.Contains("kept line", MessageLogger.Instance.GetInMemoryLogs(MessageLogTypes.General));
            }
            finally
            {
                Server.Login();
            }
        }

        [Fact]
        public void LogoutTriggerUploadsTheLogFilesOnDisk()
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.Dealing, "dealing line");
            FileUploader.UploadLogFiles(false, LogUploadTriggers.LOGGED_OFF);
            var sent = Server.Take("/log/upload");
            Assert.Single(sent);
            Dictionary<string, string> files = Entries(sent[0].Value);
            Assert.Contains("dealing line", files["u1_o1_FXIDealing.log"]);
            Assert.Equal(5, files.Count);
        }
    }
}
