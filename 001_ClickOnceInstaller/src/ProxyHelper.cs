using System.Net;
using PrineLia;

namespace ClickOnceInstaller
{
    static class ProxyHelper
    {
        /// <summary>
        /// Sends every later request of the process, the ClickOnce downloads included, through
        /// Host:Port. With a user name the credentials go on a CustomWebProxy, whose Credentials
        /// setter ignores later overwrites, so they reach the proxy unchanged.
        /// </summary>
        public static void SetProxy(string Host, int Port, string User, string Pwd)
        {
            if (User != null && User != string.Empty)
            {
                CustomWebProxy proxy = new CustomWebProxy(Host, Port);
                proxy.BypassProxyOnLocal = false;
                proxy.SetCredentials(new NetworkCredential(User, Pwd));
                WebRequest.DefaultWebProxy = proxy;
            }
            else
            {
                WebProxy proxy = new WebProxy(Host, Port);
                proxy.BypassProxyOnLocal = false;
                WebRequest.DefaultWebProxy = proxy;
            }
        }
    }
}
