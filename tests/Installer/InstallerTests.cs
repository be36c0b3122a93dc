using System;
using System.IO;
using System.Net;
using ClickOnceInstaller;
using Xunit;

namespace Tests.Installer
{
    // 001 ClickOnceInstaller: the parts of its install jobs that load under Mono (App, MainForm,
    // SilentInstaller and Installer need WPF or System.Deployment, which Mono lacks).
    public class InstallerTests
    {
        [Fact]
        public void LoggerWritesOnlyWhileALogIsOpen()
        {
            string file = Path.GetTempFileName();
            try
            {
                Logger.LogMessage("before");
                Logger.CreateLog(file);
                Logger.LogMessage("Installation 40% complete");
                Logger.Close();
                Logger.LogMessage("after");
                string text = File.ReadAllText(file);
                Assert.Contains("Installation 40% complete", text);
                Assert.DoesNotContain("before", text);
                Assert.DoesNotContain("after", text);

                // A log that cannot be created leaves logging off instead of stopping the install.
                Logger.CreateLog(Path.GetTempPath());
                Logger.LogMessage("lost");
                Logger.Close();
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void SetProxyKeepsTheGivenCredentials()
        {
            IWebProxy saved = WebRequest.DefaultWebProxy;
            try
            {
                Uri target = new Uri(AppDetails.Get().DepURL);
                ProxyHelper.SetProxy("proxyserver", 808, "user", "pwd");
                IWebProxy proxy = WebRequest.DefaultWebProxy;
                Assert.Equal(new Uri("http://proxyserver:808/"), proxy.GetProxy(target));
                // A downloader that sets the proxy's credentials does not replace the given ones.
                proxy.Credentials = CredentialCache.DefaultCredentials;
                NetworkCredential credential = proxy.Credentials.GetCredential(target, "Basic");
                Assert.Equal("user", credential.UserName);
                Assert.Equal("pwd", credential.Password);

                ProxyHelper.SetProxy("proxyserver", 808, string.Empty, string.Empty);
                Assert.Null(WebRequest.DefaultWebProxy.Credentials);
            }
            finally
            {
                WebRequest.DefaultWebProxy = saved;
            }
        }
    }
}
