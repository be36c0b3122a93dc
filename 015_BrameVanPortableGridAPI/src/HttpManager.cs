using System.Collections.Generic;
using System.Linq;
using System.Net;

using Newtonsoft.Json;

using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// base class to augment the HTTP client requests to the FX Pro platform. <see cref="IManager"/>
    /// </summary>
    public abstract class HttpManager : IManager
    {
        /// <summary>
        /// Static, so every HttpManager instance and subclass shares one cookie jar and therefore
        /// one session.
        /// </summary>
        protected static CookieContainer cookieContainer;

        /// <summary>
        /// Raised by NotifyWebResponse once a request completes; subscribers receive the same
        /// RequestState that was sent.
        /// </summary>
        public event HttpResponseEventHandler HttpResponseReceived;

		/// <summary>
		/// Cookies collection received from Http response
		/// </summary>
		public static CookieContainer CookieCollection
		{
			get
			{
				return cookieContainer;
			}

			set
			{
				cookieContainer = value;
			}
		}

        /// <summary>
        /// Retrieves the 'aCsrfToken' from IE or Firefox to be included in the request headers
        /// </summary>
        /// <returns>'CSRF Token' parameter of the authenticated user</returns>
        public abstract string GetSSOToken();

        public abstract Dictionary<string, string> GetCookies();

        /// <summary>
        /// Configuration updates
        /// </summary>
        public abstract void SetProxyInfo();

        /// <summary>
        /// Implementations return whether the request was dispatched; the response itself arrives
        /// later through NotifyWebResponse.
        /// </summary>
        public abstract bool SendRequest(RequestState RequestStateObj);

        public abstract bool UploadFile(RequestState RequestStateObj);

        /// <summary>
        /// Notifies the response received. 
        /// </summary>
        /// <param name="RequestStateObj">Contains the response and misc. information</param>
        public virtual void NotifyWebResponse(RequestState RequestStateObj)
        {
            // Skips raising the event when nothing has subscribed, which avoids a null delegate
            // call.
            if (HttpResponseReceived != null)
            {
                HttpResponseReceived(this, RequestStateObj);
            }
        }
    }
}
