using System;
using System.Net;

namespace PrineLia
{
    /// <summary>
    /// Wraps a System.Net.WebProxy so callers can only change credentials through SetCredentials;
    /// the IWebProxy Credentials setter is ignored.
    /// </summary>
    public class CustomWebProxy : IWebProxy
    {
        private WebProxy webProxy;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomWebProxy"/> class.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="port">The port.</param>
        public CustomWebProxy(string serverName, int port)
        {
            // The proxy is built from host and port alone, so GetProxy returns this one address
            // for every destination not bypassed.
            webProxy = new WebProxy(serverName, port);
            // Default Windows credentials are off from the start; a caller must set them
            // explicitly or supply credentials through SetCredentials.
            webProxy.UseDefaultCredentials = false;
        }

        #region IWebProxy Members

        /// <summary>
        /// Gets or sets the credentials.
        /// </summary>
        /// <value>The credentials.</value>
        public ICredentials Credentials
        {
            get { return webProxy.Credentials; }
            // Assignments through IWebProxy.Credentials are dropped on purpose, so code that sets
            // proxy credentials generically cannot overwrite those given to SetCredentials.
            set { }
        }

        /// <summary>
        /// Sets the credentials.
        /// </summary>
        /// <param name="credentials">The credentials.</param>
        public void SetCredentials(ICredentials credentials)
        {
            // The only path that changes the proxy credentials; a null value leaves the proxy with
            // no credentials.
            webProxy.Credentials = credentials;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [bypass proxy on local].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [bypass proxy on local]; otherwise, <c>false</c>.
        /// </value>
        public bool BypassProxyOnLocal
        {
            get
            {
                return webProxy.BypassProxyOnLocal;
            }
            set
            {
                webProxy.BypassProxyOnLocal = value;
            }
        }

        /// <summary>
        /// Determines the proxy to use to connect to
        /// the Internet resource specified in the parameter.
        /// </summary>
        /// <param name="destination">The absolute URI of the Internet resource to which to connect.</param>
        /// <returns>
        /// The URI of the proxy Internet resource that should be used to contact the specified Internet resource.
        /// If <c>BypassProxyOnLocal</c> is set to <c>true</c> and the requested resource is on the local network, 
        /// this method returns the requested <paramref name="destination"/>.
        /// </returns>
        public Uri GetProxy(Uri destination)
        {
            // Returns the proxy address, or the destination itself when it is bypassed, as decided
            // by the wrapped WebProxy.
            return webProxy.GetProxy(destination);
        }

        /// <summary>
        /// Indicates whether the specified proxy is to be used for the
        /// given location.
        /// </summary>
        /// <param name="host">The absolute URI of the Internet resource that is to use the returned proxy server.</param>
        /// <returns>
        /// <c>true</c> if the specified URI does not require the use of the proxy server; otherwise, <c>false</c>.
        /// </returns>
        public bool IsBypassed(Uri host)
        {
            return webProxy.IsBypassed(host);
        }

        #endregion

        #region ICredentials Members

        /// <summary>
        /// Gets or sets a value indicating whether default credentials
        /// are sent with requests to the Internet resource.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the default credentials are used; otherwise, <c>false</c>.
        /// </value>
        public bool UseDefaultCredentials
        {
            get
            {
                return webProxy.UseDefaultCredentials;
            }
            set
            {
                webProxy.UseDefaultCredentials = value;
            }
        }

        /// <summary>
        /// Gets or sets the address of a proxy server.
        /// </summary>
        /// <value>The address of the proxy server.</value>
        public Uri Address
        {
            get
            {
                return webProxy.Address;
            }
            set
            {
                webProxy.Address = value;
            }
        }

        #endregion ICredentials Members
    }
}
