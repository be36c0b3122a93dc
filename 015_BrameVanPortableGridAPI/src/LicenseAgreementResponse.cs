/*
 * Keeps the agreement text found under the "legalAgreement" key, after the base constructor has
 * taken the status, error code and JSON.
 */
using Newtonsoft.Json.Linq;
using System;

namespace BrameVan.Portable.GridAPI
{
    public class LicenseAgreementResponse : BaseResponse
    {
        private const String LEGAL_AGREEMENT_STATUS_PARAM = "legalAgreement";

        private String licenseAgreementText;

        public LicenseAgreementResponse()
        {
        }

        public LicenseAgreementResponse(string Status, string ErrorCode, JObject JSONResponse) :
            base(Status, ErrorCode, JSONResponse)
        {
            // A missing key makes ToString run on a null token, and the exception is swallowed, so
            // LicenseAgreementText stays null and no error is raised.
            try
            {
                this.licenseAgreementText = JSONResponse[LEGAL_AGREEMENT_STATUS_PARAM].ToString();
            }
            catch
            {
            }
        }

        public string LicenseAgreementText
        {
            get { return this.licenseAgreementText; }
            set { this.licenseAgreementText = value; }
        }
    }
}
