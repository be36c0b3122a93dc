using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using BrameVan.Common.GridAPI;
using BrameVan.Common.RefData;
using BrameVan.Common.Utils;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using PrineLia.Utils;
using Xunit;

namespace Tests.CommonData
{
    /// <summary>
    /// These tests set the program's global services and log a GridAPI client of their own in (the
    /// client is a process-wide singleton other test areas create too), so they run apart.
    /// </summary>
    [CollectionDefinition("commondata", DisableParallelization = true)]
    public class CommonDataCollection : ICollectionFixture<GridStandIn> { }

    /// <summary>
    /// Test stand-in of the trading server on 127.0.0.1: answers login, keep-alive and polls with
    /// the minimal replies, records every other request and answers it with {"status":"OK"}.
    /// </summary>
    public sealed class GridStandIn : IDisposable
    {
        static readonly FieldInfo Singleton = typeof(GridAPIClient).GetField("gridAPIClient", BindingFlags.NonPublic | BindingFlags.Static);
        readonly object previousClient = Singleton.GetValue(null);
        public readonly List<KeyValuePair<string, byte[]>> Requests = new List<KeyValuePair<string, byte[]>>();
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "commondata-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        readonly HttpListener listener = new HttpListener();
        readonly AppMessageLogger logger = new AppMessageLogger();

        public GridStandIn()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();

            Directory.CreateDirectory(Dir);
            SetGlobals();
            logger.Initialize("u1", "o1", "1.0", "b1");
            MD5CryptoService.Instance = new CommonMD5CryptoService();
            ConnectionProperties.Load("Http", "127.0.0.1", port);
            Singleton.SetValue(null, null);
            GridAPIClient.Initialize(ConnectionProperties.Instance);
            Login();
        }

        public void Dispose()
        {
            try { GridAPIClient.Instance.Logout(); } catch { }
            listener.Stop();
            Singleton.SetValue(null, previousClient);
        }

        /// <summary>The services and data the program sets up at start-up and login.</summary>
        public void SetGlobals()
        {
            StorageUtils.Instance = new TempStorage(Dir);
            MessageLogger.Instance = logger;
            UserInfo.UserName = "u1";
            UserInfo.UserOrganizationName = "o1";
            AppData.UserPermissionsObj = new BrameVan.Portable.GlobalData.UserPermissions();
            FormatterBase.Instance = new FormatUtils();
            AppData.FXIRefDataObj = new FXIRefData { QuoteConventions = new FXRateBasisList(new[] { new FXRateBasis("EUR/USD") }) };
            AppData.OptionsObj = new Options { ICCOptionsObj = new ICCOptions(), FXIOptionsObj = new FXIOptions() };
        }

        public void Login()
        {
            var login = GridAPIClient.Instance.Login(new LoginRequest("u1", "p", "o1"));
            if (!login.IsSuccessful)
                throw new InvalidOperationException("stand-in login failed: " + login.ErrorCode);
        }

        public List<KeyValuePair<string, byte[]>> Take(string pathPart, int count = 1)
        {
            var found = new List<KeyValuePair<string, byte[]>>();
            for (int i = 0; i < 60 && found.Count < count; i++)
            {
                lock (Requests)
                {
                    found = Requests.FindAll(r => r.Key.Contains(pathPart));
                    if (found.Count >= count)
                        Requests.RemoveAll(r => r.Key.Contains(pathPart));
                }
                if (found.Count < count)
                    Thread.Sleep(50);
            }
            return found;
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                // A reply cut off by Dispose stopping the listener is dropped.
                ThreadPool.QueueUserWorkItem(_ => { try { Answer(ctx); } catch (ObjectDisposedException) { } catch (HttpListenerException) { } });
            }
        }

        void Answer(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.PathAndQuery;
            var body = new MemoryStream();
            ctx.Request.InputStream.CopyTo(body);
            string reply;
            if (path.Contains("jmsproxy"))
            {
                Thread.Sleep(200);
                reply = "[]";
            }
            else if (path.Contains("heartbeat") || path.Contains("/sso/login") || path.Contains("secondaryService/initialize"))
                reply = "{\"status\":\"OK\"}";
            else if (path.Contains("dealingService/initialize"))
                reply = "{\"status\":\"OK\",\"legalAgreementStatus\":true,\"tenors\":\"SPOT\",\"tenorSuffix\":\"\",\"additionalInfo\":{}}";
            else
            {
                lock (Requests)
                    Requests.Add(new KeyValuePair<string, byte[]>(path, body.ToArray()));
                reply = "{\"status\":\"OK\"}";
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            ctx.Response.ContentType = "application/json";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        class TempStorage : StorageUtils
        {
            readonly string dir;
            public TempStorage(string Dir) { dir = Dir; }
            public override StorageInfo GetStorageInfo()
            {
                return new StorageInfo { LogDirectory = dir, SystemDirectory = dir, StorageDirectory = dir, ConfigDirectory = dir };
            }
        }
    }
}
