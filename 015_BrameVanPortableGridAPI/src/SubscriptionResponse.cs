/*
 * Result of a subscription: a currency-pair reference-data table keyed by string, a success flag
 * and an error code, all fixed at construction.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;
using BrameVan.Portable.Utils;



namespace BrameVan.Portable.GridAPI
{
    public class SubscriptionResponse
    {
        private Dictionary<String, CcyPairRefData> ccyPairRefDataTable;

        private bool statusSuccess;

        private string errorCode;

        public SubscriptionResponse(Dictionary<String, CcyPairRefData> CcyPairRefDataTable, string StatusText, string ErrorCodeText)
        {
            this.ccyPairRefDataTable = CcyPairRefDataTable;

            // Only the exact text OK sets success; anything else, including null or lower-case ok,
            // leaves the flag false.
            if (StatusText == "OK")
            {
                statusSuccess = true;
            }

            this.errorCode = ErrorCodeText;
        }

        /// <summary>
        /// This form leaves CcyPairRefDataTable null, so readers must check it before use.
        /// </summary>
        public SubscriptionResponse(string StatusText, string ErrorCodeText)
        {
            if (StatusText == "OK")
            {
                statusSuccess = true;
            }

            this.errorCode = ErrorCodeText;
        }

        public Dictionary<String, CcyPairRefData> CcyPairRefDataTable
        {
            get { return ccyPairRefDataTable; }
        }

        public bool StatusSuccess
        {
            get { return statusSuccess; }
        }

        public string ErrorCode
        {
            get { return errorCode; }
        }
    }    
}
