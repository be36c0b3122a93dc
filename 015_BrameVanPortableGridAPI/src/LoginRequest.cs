/*
 * Mutable struct carrying the credentials and options for a login call. The three-argument
 * constructor fills in defaults: an empty one-time password, authentication mode SPWD, not
 * reconnecting, and an empty additional-info dictionary. A default instance skips all of this and
 * leaves every string and the dictionary null.
 */
using System.Collections.Generic;

using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    public struct LoginRequest
    {
        private string organization;

        private string user;

        private string password;

        private string oneTimePassword;

        private string authenticationMode;

        private bool isReconnecting;

        /// <summary>
        /// Copying the struct copies only this reference, so all copies share and can modify one
        /// dictionary.
        /// </summary>
        private Dictionary<string, string> additionalInfo;

        /// <summary>
        /// Static, so SystemConfigData is one value shared by every LoginRequest rather than stored
        /// per request.
        /// </summary>
        private static object systemInfo;

        public LoginRequest(string UserName, string Password, string Organization)
        {
            this.user = UserName;

            this.password = Password;

            this.oneTimePassword = string.Empty;

            this.organization = Organization;

            // SPWD is only the starting mode; callers can overwrite it through AuthenticationMode.
            this.authenticationMode = "SPWD";

            this.isReconnecting = false;

            this.additionalInfo = new Dictionary<string, string>();
        }

        public string Organization
        {
            get { return organization; }
            set { organization = value; }
        }

        public string User
        {
            get { return user; }
            set { user = value; }
        }

        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        public string OneTimePassword
        {
            get { return oneTimePassword; }
            set { oneTimePassword = value; }
        }

        public string AuthenticationMode
        {
            get { return authenticationMode; }
            set { authenticationMode = value; }
        }

        public bool IsReconnecting
        {
            get { return isReconnecting; }
            set { isReconnecting = value; }
        }

        public Dictionary<string, string> AdditionalInfo
        {
            get { return additionalInfo; }
            set { additionalInfo = value; }
        }

        public static object SystemConfigData
        {
            get { return systemInfo; }
            set { systemInfo = value; }
        }
    }
}
