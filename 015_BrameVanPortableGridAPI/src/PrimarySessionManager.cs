/*
 * Adds primary-session heartbeat behaviour on top of SessionManager. It supplies a 5-second
 * interval, builds a heartbeat URL carrying the current latency figures and user identity, and
 * reads the JSON reply. Reply tuples can trigger an SSO token renewal through the
 * subclass-supplied RenewSSOToken or set the ServerUTC clock. RenewSSOTokenAsync sends the renewal
 * request, and its reply returns through the base class's response handler.
 */
using System;

using Newtonsoft.Json.Linq;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    public abstract class PrimarySessionManager : SessionManager
    {
        public PrimarySessionManager(ConnectionProperties ConProps, HttpManager HttpManagerObj, string OrgName, string UserName)
            : base(ConProps, HttpManagerObj, OrgName, UserName)
        {
        }

        protected override int GetHeartbeatInterval()
        {
            // 60000 / 12 gives 5000 ms between heartbeats.
            return (60000 / (12 * 1));
        }

        protected override string GetHeartbeatURL()
        {
            string HbUrl = conProps.GetHTTPServerURL() + "/fxi/fxiapi/heartbeat?l=$LL$&a=$AL$&h=$HL$&c=$SS$&un=$USER_ORG$&ts=$TIME_STAMP$";
            // The placeholders are filled with the low, average and high latency from the shared
            // LatencyInfo; each token appears once in the template, so one Replace per token is
            // enough.
            HbUrl = HbUrl.Replace("$LL$", latencyInfo.LowLatency.ToString());
            HbUrl = HbUrl.Replace("$AL$", latencyInfo.Latency.ToString());
            HbUrl = HbUrl.Replace("$HL$", latencyInfo.HighLatency.ToString());
            // The c parameter is always sent as "0".
            HbUrl = HbUrl.Replace("$SS$", "0");
            HbUrl = HbUrl.Replace("$USER_ORG$", loggedInUserName + "_" + loggedInUserOrgName);
            // The ts parameter carries the local time in ticks at the moment the URL is built.
            HbUrl = HbUrl.Replace("$TIME_STAMP$", DateTime.Now.Ticks.ToString());

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG_LOG, LogLevels.DETAILED, "FX Grid Client API: Sending primary heartbeat request. " + HbUrl);

            return HbUrl;
        }

        protected override void ProcessHeartbeatResponse(RequestState RequestStateObj)
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG_LOG
                , LogLevels.DETAILED, "FX Grid Client API: Primary heartbeat response received."
                    + Environment.NewLine + RequestStateObj.ResposeText);

            try
            {
                // Latency is recorded before parsing, so a malformed body still contributes a
                // sample.
                UpdateLatency(RequestStateObj);

                JObject JObj = JObject.Parse(RequestStateObj.ResposeText);
                JToken TupleArrayObj = JObj["responseTuples"];

                // This early return skips the reset at the end of the method; the base handler has
                // already zeroed failedHeartbeats before calling here.
                if (TupleArrayObj == null)
                {
                    return;
                }

                // If responseTuples is not an array, or an element is not an object, the exception
                // lands in the outer catch and the remaining tuples are skipped.
                JArray JResponseTuplesArray = JObj["responseTuples"] as JArray;
                for (int i = 0; i < JResponseTuplesArray.Count; i++)
                {
                    JObject JResponseObj = (JObject)JResponseTuplesArray[i];

                    JValue TupKeyObj = JResponseObj["key"] as JValue;

                    // Tuples with a missing or null key are ignored.
                    if (TupKeyObj != null && TupKeyObj.Value != null)
                    {
                        string TupKey = TupKeyObj.ToString();

                        switch (TupKey)
                        {
                            case "SSO_TOKEN_RENEW":
                                //renew session token
                                MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG_LOG, LogLevels.SIMPLE, "FX Grid Client API: Received SSO token renewal alert received.");
                                RenewSSOToken();
                                break;

                            case "serverUTCTime":
                                // The inner try keeps a bad time value from stopping the remaining
                                // tuples.
                                try
                                {
                                    string ServerUtcTimeString = JResponseObj["value"].ToString();
                                    // Half the round trip is taken as the one-way delay: a request
                                    // stamp of 1000 and a response stamp of 1300 pass 150 to
                                    // ServerUTC.SetTime.
                                    int EstimatedDelay = (int)((RequestStateObj.ResponseTimeStamp - RequestStateObj.RequestTimeStamp) / 2);
                                    ServerUTC.SetTime(Int64.Parse(ServerUtcTimeString), EstimatedDelay);
                                }
                                catch (Exception ex)
                                {
                                    MessageLogger.Instance.LogException(MessageLogTypes.DEBUG_LOG, "FX Grid Client API: Exception while processing primary heartbeat response:", ex);
                                }
                                break;

                            default:

                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG_LOG, "FX Grid Client API: Exception while processing primary heartbeat response:", ex);
            }

            // Reached after parsing even when parsing failed, but not after the early return
            // above.
            failedHeartbeats = 0;
        }

        /// <summary>
        /// Subclasses decide how renewal runs, and RenewSSOTokenAsync is available to them for
        /// sending the request.
        /// </summary>
        protected abstract void RenewSSOToken();

        protected void RenewSSOTokenAsync()
        {
            string FullUrl = conProps.GetHTTPServerURL() + "/fxi/fxiapi/sso/token/renew";

            string DateTimeUrlPart = "{}";

            RequestState RequestStateObj = new RequestState();
            // The SSORenewToken type routes the reply to ProcessSSORenewTokenResponse in the base
            // class, which only logs it.
            RequestStateObj.Type = RequestType.SSORenewToken;

            RequestStateObj.Method = MethodType.GET;
            RequestStateObj.Url = FullUrl;
            RequestStateObj.PostData = DateTimeUrlPart;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG_LOG
                , LogLevels.SIMPLE, "FX Grid Client API: Sending request to renew SSO token. " + FullUrl);

            httpManager.SendRequest(RequestStateObj);
        }
    }
}
