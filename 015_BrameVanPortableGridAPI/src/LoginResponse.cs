/*
 * Turns a JSON login reply into a success flag, an error code, a change-password flag and a string
 * dictionary of parameters. The JSON constructor first runs ExtractCommonParameters, which stores
 * a few known fields and decides success. It then runs ExtractFXISpecificParameters, which copies
 * the properties of the additionalInfo object into the same dictionary. Both methods write with
 * the indexer, so an additionalInfo entry whose converted name matches a common key overwrites the
 * earlier value. Empty catch blocks absorb most missing or wrongly typed fields and leave the
 * defaults in place.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

using BrameVan.Portable.Utils;
using BrameVan.Portable.GlobalData;


namespace BrameVan.Portable.GridAPI
{
    public class LoginResponse
    {
        private const string ADDITIONAL_INFO = "additionalInfo";

        private const string LEGAL_AGREEMENT_STATUS_PARAM = "legalAgreementStatus";

        public const string TENOR_SUFFIX_PARAM = "tenorSuffix";

        public const string TENORS_LIST_PARAM = "tenors";

        private const string CHANGE_PASSWORD_PARAM = "changePassword";

        private const string BRAND_DATA_PARAM = "brandData";

        private const string BRAND_NAME_PARAM = "brandName";

        private const string DEFAULT_TWAP_SIZE = "defaultTwapSize";

        private bool isSuccessful;

        private Dictionary<string, string> parameters;

        private bool changePassword;

        private string errorCode;

        public LoginResponse()
        {
            this.parameters = new Dictionary<string, string>();
        }

        
        /// <summary>
        /// This constructor does not create the dictionary; each extract method allocates it when
        /// it finds it null.
        /// </summary>
        public LoginResponse(JObject JSONResponse)
        {
            ExtractCommonParameters(JSONResponse);
            ExtractFXISpecificParameters(JSONResponse);
        }

        private void ExtractCommonParameters(JObject JSONResponse)
        {
            if (this.parameters == null)
            {
                this.parameters = new Dictionary<string, string>();
            }

            bool legalAgreementStatus = false;

            string tenorSuffix = string.Empty;

            string tenorsList = string.Empty;

            // A missing or non-boolean legalAgreementStatus makes the cast throw, and the empty
            // catch leaves the value false.
            try
            {
                legalAgreementStatus = (bool)JSONResponse[LEGAL_AGREEMENT_STATUS_PARAM];
            }
            catch
            {   }

            string strResponse = (string)JSONResponse[TENOR_SUFFIX_PARAM];
            if (strResponse != null)
            {
                tenorSuffix = strResponse;
            }

            string strResponse1 = (string)JSONResponse[TENORS_LIST_PARAM];
            if (strResponse1 != null)
            {
                tenorsList = strResponse1;
            }

            string brandName = string.Empty;
            JObject jsonResponseBrandData;
            // A brandData value that is not an object throws on the cast and is ignored, leaving
            // brandName empty.
            try
            {
                jsonResponseBrandData = (JObject)JSONResponse[BRAND_DATA_PARAM];

                if (jsonResponseBrandData != null)
                {
                    brandName = (string)jsonResponseBrandData[BRAND_NAME_PARAM];
                }
            }
            catch
            { }

            // Keys are passed through Converter.ConvertToUpper, and the flag is stored as the
            // bool.ToString text True or False.
            parameters[Converter.ConvertToUpper(LEGAL_AGREEMENT_STATUS_PARAM)] = legalAgreementStatus.ToString();

            parameters[Converter.ConvertToUpper(TENOR_SUFFIX_PARAM)] = tenorSuffix;

            parameters[Converter.ConvertToUpper(TENORS_LIST_PARAM)] = tenorsList;

            // The brand name is stored only when non-empty, so its key can be absent while the
            // three above are always written.
            if (!string.IsNullOrEmpty(brandName))
            {
                parameters[Converter.ConvertToUpper(BRAND_NAME_PARAM)] = brandName;
            }

            string statusText = (string)JSONResponse["status"];

            // Any status other than the exact text OK, including a missing one, counts as failure.
            // For example, status ERROR with errorCode Invalid password becomes LOGIN:
            // AUTHENTICATION_FAILURE, and an unlisted code such as Locked becomes LOGIN: Locked.
            if (statusText != "OK")
            {
                this.errorCode = (string)JSONResponse["errorCode"];

                if (this.errorCode == "Invalid user supplied" || this.errorCode == "Invalid password" || this.errorCode == "Invalid user/organization supplied")
                {
                    this.errorCode = "AUTHENTICATION_FAILURE";
                }

                this.errorCode = "LOGIN: " + this.errorCode;

                this.isSuccessful = false;
            }
            else
            {
                this.isSuccessful = true;
            }

            bool prmChangePassword;

            // This runs after the status check so that it can override it. A true changePassword
            // sets the error code to LOGIN: changePassword and marks the login unsuccessful even
            // when the status was OK. A missing flag throws on the cast and is ignored.
            try
            {
                prmChangePassword = (bool)JSONResponse[CHANGE_PASSWORD_PARAM];

                if (prmChangePassword)
                {
                    changePassword = true;

                    errorCode = "LOGIN: changePassword";

                    this.isSuccessful = false;
                }
            }
            catch { }

            JToken defaultTwapSizeToken;

            // The key is added only when the reply has defaultTwapSize, so readers must handle its
            // absence.
            if (JSONResponse.TryGetValue(DEFAULT_TWAP_SIZE, out defaultTwapSizeToken))
            {
                parameters[Converter.ConvertToUpper(DEFAULT_TWAP_SIZE)] = ((string)defaultTwapSizeToken);
            }
        }

        private void ExtractFXISpecificParameters(JObject JSONResponse)
        {
            if (this.parameters == null)
            {
                this.parameters = new Dictionary<string, string>();
            }

            // Stays null when additionalInfo is missing, or when it is not an object and the cast
            // throws; the method then returns without logging anything.
            System.Collections.IEnumerable enumerable = null;            

            try
            {
                enumerable = (JObject)(JSONResponse[ADDITIONAL_INFO]);
            }
            catch
            { }

            if (enumerable == null)
            {
                return;
            }

            System.Collections.IEnumerator enumerator = enumerable.GetEnumerator();

            MessageLogger.Instance.LogMessage(MessageLogTypes.GENERAL | MessageLogTypes.WARNING, LogLevels.BASIC, "*********** Login Parameters ****************");

            while (enumerator.MoveNext())
            {                
                JProperty jsonResponseProperty = enumerator.Current as JProperty;

                if (jsonResponseProperty != null)
                {
                    try
                    {
                        // Stores each property under its converted name with the token's text as
                        // the value, and logs the pair as NAME: value. An entry that fails is
                        // skipped by the catch, and the loop continues.
                        this.parameters[Converter.ConvertToUpper(((Object)(jsonResponseProperty.Name)).ToString())] = ((Object)(jsonResponseProperty.Value)).ToString();

                        MessageLogger.Instance.LogMessage(MessageLogTypes.GENERAL | MessageLogTypes.WARNING, LogLevels.BASIC, Converter.ConvertToUpper(((Object)(jsonResponseProperty.Name)).ToString()) + ": " + ((Object)(jsonResponseProperty.Value)).ToString());
                    }
                    catch
                    {
                    }
                }
            }
        }

        public bool IsSuccessful
        {
            get
            {
                return isSuccessful;
            }
        }

        public Dictionary<string, string> ParameterCollection
        {
            get
            {
                return parameters;
            }
        }

        public bool ChangePassword
        {
            get { return changePassword; }
        }

        public string ErrorCode
        {
            get { return errorCode; }

            set
            {
                errorCode = value;
            }
        }
    }
}
