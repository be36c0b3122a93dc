/*
 * Process-wide connection settings. A static instance is built either from a file through the
 * registered ConnectionPropertiesLoader or from an explicit scheme, host and port, and is then
 * read through Instance. Loading from a file also adjusts Host to match the chosen host option.
 * The instance keeps proxy settings and credentials, the authentication mode name, and a list of
 * saved logins per host option that GetConnectionDetails and SaveConnectionDetails search and
 * update. GetHTTPServerURL joins scheme, host and port into the base server address.
 */
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using System;
using System.Collections.Generic;
using System.Net;
using System.Xml.Serialization;

namespace BrameVan.Portable.GridAPI
{
    public class ConnectionProperties
    {
        private const string VERSION = @"1.0";
        private string version = String.Empty;

        private const int DEFAULT_HTTP_PORT = 80;
        private const int DEFAULT_HTTPS_PORT = 443;

        /// <summary>
        /// Replaced on every Load call, so Instance is null until one of the Load overloads has
        /// run.
        /// </summary>
        private static ConnectionProperties instance;

        string id = String.Empty;

        public const string LIVE_HOST = "login.grid.example";
        public const string LIVE_LDN_HOST = "ldn.grid.example";
        public const string LIVE_TYO_HOST = "tyo.grid.example";

        public const string UAT_HOST = "uat.grid.example";

        public const string DEMO_HOST = @"retaildemo.grid.example";
        public const string MM_DEMO_HOST = @"demo.mm.example";

        protected string host = LIVE_HOST;
        protected HttpSchems scheme;
        /// <summary>
        /// GetHTTPServerURL uses this numeric port unless the scheme is Http and a custom Port
        /// string has been set.
        /// </summary>
        protected int port = 443;
        protected HostOptions hostOptionEx;
        protected string orgName = String.Empty;
        protected string userName = String.Empty;
        protected string authenticationMode;
        protected HTTPProxyDefn httpProxy;
        List<Connection> connections = new List<Connection>();
        System.Net.ICredentials proxyCredentials;
        /// <summary>
        /// Text port set through the Port property; only GetHTTPServerURL reads it, and only when
        /// the scheme is Http.
        /// </summary>
        string customPort = String.Empty;
        public ConnectionProperties()
        {
            this.id = String.Empty;
            // New instances default to the Zenvito mode, stored as its name.
            authenticationMode = GlobalData.AuthenticationModes.Zenvito.ToString();
            httpProxy = new HTTPProxyDefn();
        }

        public static void Load(string FilePath)
        {
            try
            {
                // ConnectionPropertiesLoader.Instance must be assigned before this call. The
                // version read from the file is then overwritten with the running application's
                // display version.
                instance = ConnectionPropertiesLoader.Instance.Load(FilePath);
                instance.version = ApplicationInfo.DisplayVersion;
                // For the three live options, a loaded host is kept only if it is a substring of
                // that option's constant. For example, "ldn.grid.example" under LIVE_LDN stays,
                // while "uat.grid.example" is replaced by the constant. DEMO always gets a host
                // chosen by product code, and any other option keeps the loaded host.
                if (instance.hostOptionEx == HostOptions.LIVE)
                {
                    if (!LIVE_HOST.Contains(instance.Host))
                    {
                        instance.Host = LIVE_HOST;
                    }
                }
                else if (instance.hostOptionEx == HostOptions.LIVE_LDN)
                {
                    if (!LIVE_LDN_HOST.Contains(instance.Host))
                    {
                        instance.Host = LIVE_LDN_HOST;
                    }
                }
                else if (instance.hostOptionEx == HostOptions.LIVE_TYO)
                {
                    if (!LIVE_TYO_HOST.Contains(instance.Host))
                    {
                        instance.Host = LIVE_TYO_HOST;
                    }
                }
                else if (instance.hostOptionEx == HostOptions.DEMO)
                {
                    if (ApplicationInfo.ProductCode == ProductCodes.Zenvito_Dealer)
                    {
                        instance.Host = MM_DEMO_HOST;
                    }
                    else
                    {
                        instance.Host = DEMO_HOST;
                    }
                }
            }
            catch (Exception ex)
            {
                // Load failures are passed on to the caller and are not swallowed here.
                throw ex;
            }
        }
        /// <summary>
        /// Builds a fresh instance and discards any earlier one, including its proxy settings and
        /// saved connections.
        /// </summary>
        public static void Load(string SchemeName, string HostName, int PortNumber)
        {
            instance = new ConnectionProperties();
            instance.scheme = HttpSchems.Https;
            instance.port = PortNumber;

            // The scheme name is matched ignoring case; an unknown name leaves Https in place
            // instead of throwing.
            try
            {
                instance.scheme = (HttpSchems)Enum.Parse(typeof(HttpSchems), SchemeName, true);
            }
            catch { }

            instance.host = HostName;
        }

        public static ConnectionProperties Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// A null or empty realm uses the two-argument credential; otherwise the realm is passed as
        /// the credential's domain.
        /// </summary>
        public void SetProxyCredentials(string ProxyUser, string ProxyPassword, string ProxyRealm)
        {
            if (string.IsNullOrEmpty(ProxyRealm))
            {
                proxyCredentials = new NetworkCredential(ProxyUser, ProxyPassword);
            }
            else
            {
                proxyCredentials = new NetworkCredential(ProxyUser, ProxyPassword, ProxyRealm);
            }
        }

        /// <summary>
        /// Returns null until SetProxyCredentials has been called; callers must cast the result to
        /// ICredentials.
        /// </summary>
        public object GetProxyCredentials()
        {
            return proxyCredentials;
        }

        /// <summary>
        /// Unknown or null modes fall back to Zenvito. The compare is case-sensitive against the
        /// enum names.
        /// </summary>
        public static GlobalData.AuthenticationModes GetAuthenticationMode(string Mode)
        {
            GlobalData.AuthenticationModes authenticationMode = GlobalData.AuthenticationModes.Zenvito;
            if (Mode == GlobalData.AuthenticationModes.Signet.ToString())
            {
                authenticationMode = GlobalData.AuthenticationModes.Signet;
            }
            if (Mode == GlobalData.AuthenticationModes.ExternalToken
                .ToString())
            {
                authenticationMode = GlobalData.AuthenticationModes.ExternalToken;
            }
            return authenticationMode;
        }

        public string GetHTTPServerURL()
        {
            try
            {
                string serverURLString;
                serverURLString = Scheme + "://" + Host;

                // With Http and a custom Port string such as "8080", that string is used instead
                // of the numeric port; with Https the custom string is ignored.
                if (scheme == HttpSchems.Http && customPort != String.Empty)
                {
                    serverURLString += ":" + customPort;
                }
                else if (port != DEFAULT_HTTP_PORT && port != DEFAULT_HTTPS_PORT)
                {
                    serverURLString += ":" + port.ToString();
                }

                return serverURLString;
            }
            catch (Exception ex)
            {
                // Errors are logged and turned into an empty string, so callers need to check for
                // one.
                MessageLogger.Instance.LogException(MessageLogTypes.APPLICATION, "Exception at ConnectionProperties.GetHTTPServerURL:", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Copies only the ID and the proxy settings, field by field, into Target's existing
        /// HTTPProxy object. Host, scheme, port, credentials and connections are left as they were,
        /// and both HTTPProxy objects must be non-null.
        /// </summary>
        public void CopyTo(ConnectionProperties Target)
        {
            if (Target == null)
                return;

            Target.HTTPProxy.IsIESettings = this.HTTPProxy.IsIESettings;
            Target.HTTPProxy.IsAutomaticallyDetectSettings = this.HTTPProxy.IsAutomaticallyDetectSettings;
            Target.HTTPProxy.IsAutomaticConfigScript = this.HTTPProxy.IsAutomaticConfigScript;
            Target.HTTPProxy.AutomaticConfigScriptAddress = this.HTTPProxy.AutomaticConfigScriptAddress;
            Target.HTTPProxy.IsProxyServer = this.HTTPProxy.IsProxyServer;
            Target.HTTPProxy.Host = this.HTTPProxy.Host;
            Target.HTTPProxy.Port = this.HTTPProxy.Port;
            Target.HTTPProxy.IsBypassProxyForLocalAddresses = this.HTTPProxy.IsBypassProxyForLocalAddresses;
            Target.HTTPProxy.BypassProxyAddresses = this.HTTPProxy.BypassProxyAddresses;
            Target.ID = this.ID;
        }

        /// <summary>
        /// Returns the first non-null entry whose option matches, or null when none does.
        /// </summary>
        public Connection GetConnectionDetails(HostOptions HostOption)
        {
            Connection connection = null;
            foreach (Connection connectionObj in this.connections)
            {
                if (connectionObj != null && connectionObj.HostOptionEx == HostOption)
                {
                    connection = connectionObj;
                    break;
                }
            }
            return connection;
        }

        /// <summary>
        /// An existing entry for the same host option gets only OrgName and UserName updated.
        /// Otherwise the passed object itself is stored, so later changes to it show in the list.
        /// </summary>
        public void SaveConnectionDetails(Connection ConnectionObj)
        {
            if (ConnectionObj == null)
            {
                return;
            }
            Connection connection = GetConnectionDetails(ConnectionObj.HostOptionEx);
            if (connection != null)
            {
                connection.OrgName = ConnectionObj.OrgName;
                connection.UserName = ConnectionObj.UserName;
                return;
            }

            connections.Add(ConnectionObj);
        }

        public string Version
        {
            get { return version; }
            set { version = value; }
        }
        public string ID
        {
            get { return this.id; }
            set { this.id = value; }
        }
        public string Host
        {
            get { return this.host; }
            set { this.host = value; }
        }
        public HttpSchems Scheme
        {
            get { return this.scheme; }
            set { this.scheme = value; }
        }
        /// <summary>
        /// Text that TryParse rejects, including null, becomes LIVE. This string is the form XML
        /// serialization stores, because HostOptionEx is excluded.
        /// </summary>
        public string HostOption
        {
            get { return Utils.Converter.ConvertToString(this.hostOptionEx); }
            set
            {
                HostOptions hostOption;
                if (Enum.TryParse<HostOptions>(value, out hostOption))
                {
                    this.hostOptionEx = hostOption;
                }
                else
                {
                    this.hostOptionEx = HostOptions.LIVE;
                }
            }
        }

        [XmlIgnore]
        public HostOptions HostOptionEx
        {
            get { return this.hostOptionEx; }
            set { this.hostOptionEx = value; }
        }

        public string OrgName
        {
            get { return orgName; }
            set { orgName = value; }
        }

        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        public string AuthenticationMode
        {
            get { return authenticationMode; }
            set { authenticationMode = value; }
        }
        public HTTPProxyDefn HTTPProxy
        {
            get { return httpProxy; }
            set { httpProxy = value; }
        }
        /// <summary>
        /// Serialized as a Connections element holding one Connection element per saved login.
        /// </summary>
        [XmlArray("Connections"), XmlArrayItem("Connection")]
        public List<Connection> Connections
        {
            get { return this.connections; }
            set { this.connections = value; }
        }
        /// <summary>
        /// Null or empty values are ignored, so once a custom port is set this setter cannot clear
        /// it.
        /// </summary>
        public string Port
        {
            get
            {
                return customPort;
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    customPort = value;
                }
            }
        }

        public string Migrated { get; set; }
    }
}
