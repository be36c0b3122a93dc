/*
 * Sends the grid API's HTTP traffic through one shared cookie container and an optional proxy, and
 * reads cookies back out of that container. The constructor sets process-wide ServicePointManager
 * options. SetProxyInfo caches the proxy in a static field that every instance shares. Each
 * SendRequest or UploadFile call creates a fresh HttpAccess and routes its completion event back
 * to NotifyWebResponse. Proxy credentials are applied lazily: SetProxyInfo or HttpAccess raises
 * SetProxyCredentials, and the next SendRequest copies the credentials onto the proxy and clears
 * the flag. GetSSOToken and GetCookies read the container's private tables through reflection.
 */
using System;
using BrameVan.Portable.GridAPI;
using System.Net;
using System.Net.Security;
using BrameVan.Portable.Utils;
using System.Collections.Generic;
using System.Collections;

namespace BrameVan.Common.GridAPI
{
    public class AppHttpManager : HttpManager
    {
        static WebProxy webProxy;
        /// <summary>
        /// Raised when the proxy needs credentials attached, either after SetProxyInfo finds
        /// credentials or after HttpAccess sees a 407 response. Cleared once SendRequest has
        /// applied them.
        /// </summary>
        internal static bool SetProxyCredentials { get; set; }
        internal static WebProxy WebProxyObj
       {
            get
            {
                return webProxy;
            }
        }

        /// <summary>
        /// ServicePointManager settings are global to the process, so every construction reassigns
        /// the same values. That includes the extra instances GridAPIClient creates for each poller
        /// and session manager.
        /// </summary>
        public AppHttpManager()
        {
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
           
            //this is to disable naggles algo
            ServicePointManager.UseNagleAlgorithm = false;
           
            //this is to disable waiting for a 100-continue response from the server
            ServicePointManager.Expect100Continue = false;
            
            // Caps concurrent connections per endpoint at 15, which bounds how many polling,
            // heartbeat and ordinary requests can be open to one host at once.
            ServicePointManager.DefaultConnectionLimit = 15;

            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

        }

        /// <summary>
        /// Accepts a server certificate only when the platform reported no name, chain or
        /// availability errors for it.
        /// </summary>
        public static bool ValidateServerCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        public override void SetProxyInfo()
        {
            webProxy = ProxyHelper.GetProxy();

            try
            {
                // Any exception in this block, such as a proxy with no address, is swallowed so it
                // does not propagate out of SetProxyInfo.
                if (webProxy != null && ConnectionProperties.Instance.GetProxyCredentials() != null)
                {
                    SetProxyCredentials = true;
                }

                if (webProxy != null)
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.Both, LogLevels.Normal, "Proxy server set: " + webProxy.Address.AbsoluteUri);

                }
            }
            catch
            {
            }  
        }

    

        public override bool SendRequest(RequestState RequestStateObj)
        {
            if (RequestStateObj.Type == Portable.GridAPI.RequestType.LOGIN)
            {
                // A login starts from an empty cookie container so cookies from an earlier session
                // are not sent with it. The field is static, so every instance switches to the new
                // container.
                HttpManager.cookieContainer = new CookieContainer();
            }

            // Credentials are copied onto the shared proxy only once per raise of the flag, not on
            // every request.
            if (webProxy != null && SetProxyCredentials == true)
            {
                webProxy.Credentials = ConnectionProperties.Instance.GetProxyCredentials() as ICredentials;
                SetProxyCredentials = false;
            }

            // One HttpAccess is created per request, and its response event is handed to
            // NotifyWebResponse.
            HttpAccess httpAccess = new HttpAccess(HttpManager.cookieContainer, webProxy);
            httpAccess.HttpResponseReceived += new HttpResponseEventHandler(OnHttpResponseReceived);
             return httpAccess.SendRequest(RequestStateObj);          
        }

        public override bool UploadFile(RequestState RequestStateObj)
        {          
            HttpAccess httpAccess = new HttpAccess(HttpManager.cookieContainer, webProxy); ;
            httpAccess.HttpResponseReceived += new HttpResponseEventHandler(OnHttpResponseReceived);
            return httpAccess.UploadFile(RequestStateObj);
        }

        public override string GetSSOToken()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            string SsoToken = string.Empty;
            // Reads the container's private domain table by reflection. Each entry maps a domain
            // to an object whose private SortedList maps paths to CookieCollections. If a named
            // field is absent, GetField returns null and the chained call throws.
            Hashtable m_domainTable = (Hashtable)HttpManager.cookieContainer.GetType().GetField("m_domainTable", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(HttpManager.cookieContainer);
            foreach (DictionaryEntry element in m_domainTable)
            {


                SortedList pathList = (SortedList)element.Value.GetType().
                        GetField("m_list", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).
                        GetValue(element.Value);
                foreach (object pathEntry in pathList)
                {


                    CookieCollection cookieCol = (CookieCollection)((DictionaryEntry)pathEntry).Value;

                    foreach (Cookie c in cookieCol)
                    {

                        dic[c.Name] = c.Value;
                        // The search stops at the first SSO_TOKEN cookie with a non-empty value,
                        // and the two checks below also break out of the path and domain loops. An
                        // empty string is returned when no such cookie is found.
                        if (c.Name == "SSO_TOKEN")
                        {
                            SsoToken = c.Value;
                            break;
                        }
                    }
                    if (!string.IsNullOrEmpty(SsoToken)) break;
                }
                if (!string.IsNullOrEmpty(SsoToken)) break;
            }

            return SsoToken;
        }

        public override Dictionary<string, string> GetCookies()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            string SsoToken = string.Empty;
            Hashtable m_domainTable = (Hashtable)HttpManager.cookieContainer.GetType().GetField("m_domainTable", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(HttpManager.cookieContainer);
            foreach (DictionaryEntry element in m_domainTable)
            {            
                 SortedList pathList = (SortedList)element.Value.GetType().
                        GetField("m_list", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).
                        GetValue(element.Value); 
                foreach (object pathEntry in pathList)            
              {                  
                    CookieCollection cookieCol = (CookieCollection)((DictionaryEntry)pathEntry).Value;
                    foreach (Cookie c in cookieCol) 
                    { 
                        // Cookies with the same name under different domains or paths overwrite
                        // each other, so the last one met in hash-table order wins.
                        dic[c.Name] = c.Value; 
                    } 
                }
            }
            return dic;
        }

        private void OnHttpResponseReceived(object sender, RequestState RequestStateObj)
        {
            NotifyWebResponse(RequestStateObj);
        }
        
    }

}
