/*
 * Converts a license agreement reply into a LicenseAgreementResponse in two guarded steps. If JSON
 * parsing fails, a default BaseResponse and a null JSON object are still handed to the
 * constructor. If that constructor throws, the parameterless response is returned instead, so both
 * kinds of error are logged rather than thrown.
 */
using BrameVan.Portable.Utils;
using Newtonsoft.Json.Linq;
using System;

namespace BrameVan.Portable.GridAPI
{
    class LicenseAgreementResponseProcessor
    {
        public static LicenseAgreementResponse Parse(string JsonMessageText)
        {
            BaseResponse responseData = new BaseResponse();
            JObject jObject = null;
            try
            {
                jObject = JObject.Parse(JsonMessageText);
                responseData = MessageProcessor.Parse(jObject);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.APPLICATION, "FX Grid Client API: Exception while parsing license agreement  JSON message.", ex);
            }
            LicenseAgreementResponse ack = null;
            try
            {
                ack = new LicenseAgreementResponse(responseData.StatusCode, responseData.ErrorCode, jObject);
            }
            catch (Exception ex)
            {
                ack = new LicenseAgreementResponse();
                MessageLogger.Instance.LogException(MessageLogTypes.APPLICATION, "FX Grid Client API: Exception while parsing license agreement response.", ex);
            }
            return ack;
        }
    }
}
