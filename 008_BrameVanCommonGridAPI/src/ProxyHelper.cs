using System;
using System.Net;
using BrameVan.Portable.GridAPI;

namespace BrameVan.Common.GridAPI
{
    /// <summary>
    /// Builds the web proxy from the connection settings (ConnectionProperties.HTTPProxy).
    /// </summary>
    public static class ProxyHelper
    {
        /// <summary>
        /// An explicit proxy server gives that proxy (with its local bypass and bypass list);
        /// system, auto-detect or script settings give the system proxy; otherwise null (direct).
        /// </summary>
        public static WebProxy GetProxy()
        {
            HTTPProxyDefn proxyDefn = ConnectionProperties.Instance == null ? null : ConnectionProperties.Instance.HTTPProxy;
            if (proxyDefn == null)
                return null;

            if (proxyDefn.IsProxyServer && !string.IsNullOrEmpty(proxyDefn.Host))
            {
                WebProxy proxy = new WebProxy(proxyDefn.GetProxyAddress());
                proxy.BypassProxyOnLocal = proxyDefn.IsBypassProxyForLocalAddresses;
                if (!string.IsNullOrEmpty(proxyDefn.BypassProxyAddresses))
                {
                    proxy.BypassList = proxyDefn.BypassProxyAddresses.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
                }
                return proxy;
            }

            if (proxyDefn.IsIESettings || proxyDefn.IsAutomaticallyDetectSettings || proxyDefn.IsAutomaticConfigScript)
            {
                return WebProxy.GetDefaultProxy();
            }

            return null;
        }
    }
}
