/*
 * Holds HTTP proxy choices: flags for system settings, auto-detection, a config script and an
 * explicit proxy server, plus host, port and bypass list as text. ConnectionProperties owns one,
 * and its CopyTo copies these fields one by one, so a new field must also be added there.
 * GetProxyAddress builds the host:port text from Host and Port.
 */
using System;
namespace BrameVan.Portable.GridAPI
{
    public class HTTPProxyDefn
    {
        bool isIESettings = false;
        bool isAutomaticallyDetectSettings=false;
        bool isAutomaticConfigScript=false;
        string automaticConfigScriptAddress =string.Empty;
        bool isProxyServer;
        string host=string.Empty;
        string port=string.Empty;
        bool isBypassProxyForLocalAddresses = false;
        string bypassProxyAddresses=string.Empty;

        public bool IsIESettings
        {
            get { return isIESettings; }
            set { isIESettings = value; }
        }
        public bool IsAutomaticallyDetectSettings
        {
            get { return isAutomaticallyDetectSettings; }
            set { isAutomaticallyDetectSettings = value; }
        }
        public bool IsAutomaticConfigScript
        {
            get { return isAutomaticConfigScript; }
            set { isAutomaticConfigScript = value; }
        }
        public string AutomaticConfigScriptAddress
        {
            get { return automaticConfigScriptAddress; }
            set { automaticConfigScriptAddress = value;}
        }
        public bool IsProxyServer
        {
            get { return isProxyServer; }
            set { isProxyServer = value; }
        }
        public string Host
        {
            get { return host; }
            // Surrounding whitespace is trimmed on set; callers must not pass null, since Trim is
            // called on the value.
            set { host = value.Trim(); }
        }
        public string Port
        {
            get { return port; }
            set { port = value; }
        }
        public bool IsBypassProxyForLocalAddresses
        {
            get { return isBypassProxyForLocalAddresses; }
            set { isBypassProxyForLocalAddresses = value;}
        }
        public string BypassProxyAddresses
        {
            get { return bypassProxyAddresses; }
            set { bypassProxyAddresses = value; }
        }
        public HTTPProxyDefn()
        {
            isIESettings = false;
            isAutomaticallyDetectSettings = false;
            isAutomaticConfigScript = false;
            automaticConfigScriptAddress = String.Empty;
            isBypassProxyForLocalAddresses = false;
            host = String.Empty;
            port = String.Empty;
            isBypassProxyForLocalAddresses = false;
            bypassProxyAddresses = String.Empty;
        }
        /// <summary>
        /// Example: Host "proxy.local" with Port "8080" gives "proxy.local:8080", and an empty Port
        /// gives "proxy.local". An empty Host gives an empty result whatever Port holds. The port
        /// text is not validated.
        /// </summary>
        public string GetProxyAddress()
        {
            if (Host != null && Host != String.Empty)
            {
                if (Port != null && Port != String.Empty)
                {
                    return Host + ":" + Port;
                }
                else
                {
                    return Host;
                }
            }
            return String.Empty;
        }
        public void SetCredentials(string userId, string pwd, string realm)
        {

        }
    }
}
