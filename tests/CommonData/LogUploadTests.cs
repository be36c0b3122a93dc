/*
 * Checks that FileUploader sends the in-memory and on-disk logs to the fixture's server and what
 * happens to the local logs afterwards. Each test writes a line tagged with a new Guid, so its own
 * text can be told apart from earlier uploads. It then triggers an upload and reads the server's
 * Log.zip back through UploadedLogs as a map from file name to content. The constructor logs in
 * first, so every test starts with a session; the no-session test logs out and then logs in again
 * before reading back, because the download needs the session cookie.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using BrameVan.Common.GridAPI;
using BrameVan.Common.Utils;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using PrineLia.GlobalData;
using Tests.TradingServer;
using Xunit;

namespace Tests.CommonData
{
    /// <summary>Log upload (004 FileUploader with AppMessageLogger and Logger) to the stand-in trading server.</summary>
    [Collection("standin")]
    public class LogUploadTests
    {
        readonly StandInFixture fx;

        public LogUploadTests(StandInFixture fixture)
        {
            fx = fixture;
            // The upload and the read-back in UploadedLogs both use the GridAPIClient session id
            // that this login creates.
            Assert.True(StandInFixture.Login().IsSuccessful);
        }

        // The Log.zip the stand-in holds for the session's user (it keeps an uploaded log under
        // log/<name>, which its config download serves), read back with the program's own
        // CompressionHelper; nothing when no log was uploaded.
        Dictionary<string, string> UploadedLogs()
        {
            var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + fx.Port + "/fxi/fxiapi/config/download?fileName=log/Log.zip");
            request.CookieContainer = new CookieContainer();
            // The download is tied to the session by its JSESSIONID cookie, so reading back only
            // works while logged in.
            request.CookieContainer.Add(new Cookie("JSESSIONID", GridAPIClient.Instance.GetSessionId(), "/", "127.0.0.1"));
            using (var response = request.GetResponse())
            using (var body = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(body);
                // The whole body is buffered first because DecompressConfigFiles takes a byte
                // array.
                return CompressionHelper.DecompressConfigFiles(body.ToArray());
            }
        }

        // The login the constructor made is logged under the GridAPI layer's CONNECTION name, in
        // the GridAPIClient log.
        [Fact]
        public void TimerTriggerUploadsTheInMemoryLogsAndThenClearsThem()
        {
            string line = "first line " + Guid.NewGuid();
            MessageLogger.Instance.LogMessage(MessageLogTypes.General, line);
            FileUploader.UploadLogFiles(false, LogUploadTriggers.Timer);
            Dictionary<string, string> files = UploadedLogs();
            Assert.Contains(line, files[AppFileInfoHelper.GeneralLogFileName]);
            // The login request line is in the GridAPI log but not the general log, so each log
            // type is uploaded as its own file.
            Assert.DoesNotContain("Sending SSO login request", files[AppFileInfoHelper.GeneralLogFileName]);
            Assert.Contains("Sending SSO login request", files[AppFileInfoHelper.GridAPILogFileName]);
            Assert.DoesNotContain(line, MessageLogger.Instance.GetInMemoryLogs(MessageLogTypes.General));
        }

        [Fact]
        public void WithoutASessionNoLogUploadIsSentAndTheLogsStay()
        {
            string line = "kept line " + Guid.NewGuid();
            // Logging out first means the upload has no session to send with, so the line must
            // stay in memory.
            GridAPIClient.Instance.Logout();
            MessageLogger.Instance.LogMessage(MessageLogTypes.General, line);
            FileUploader.UploadLogFiles(false, LogUploadTriggers.Timer);
            Assert.Contains(line, MessageLogger.Instance.GetInMemoryLogs(MessageLogTypes.General));
            Assert.True(StandInFixture.Login().IsSuccessful);
            string uploaded;
            // This passes both when no general log was uploaded and when one from an earlier test
            // is there without this line.
            Assert.False(UploadedLogs().TryGetValue(AppFileInfoHelper.GeneralLogFileName, out uploaded) && uploaded.Contains(line));
        }

        [Fact]
        public void LogoutTriggerUploadsTheLogFilesOnDisk()
        {
            string line = "dealing line " + Guid.NewGuid();
            MessageLogger.Instance.LogMessage(MessageLogTypes.Dealing, line);
            FileUploader.UploadLogFiles(false, LogUploadTriggers.LOGGED_OFF);
            Dictionary<string, string> files = UploadedLogs();
            // The dealing log's file name is built from the fixture's user and org. Every path
            // MessageLogger lists must then appear in the archive by its file name alone.
            Assert.Contains(line, files[StandInFixture.User + "_" + StandInFixture.Org + "_FXIDealing.log"]);
            foreach (string path in MessageLogger.Instance.GetLogs())
                Assert.Contains(Path.GetFileName(path), files.Keys);
        }
    }
}
