/*
 * Adds secondary-session heartbeat behaviour on top of SessionManager. It uses a 10-second
 * interval and the same query parameters as the primary heartbeat, but on the ss/heartbeat path.
 * Its reply handler only records latency and logs the body; it does not read tuples, renew tokens
 * or set server time.
 */
using System;

using Newtonsoft.Json.Linq;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    public abstract class SecondarySessionManager : SessionManager
    {
        public SecondarySessionManager(ConnectionProperties ConProps, HttpManager HttpManagerObj, string OrgName, string UserName)
            : base(ConProps, HttpManagerObj, OrgName, UserName)
        {

        }

        protected override int GetHeartbeatInterval()
        {
            // 60000 / 6 gives 10000 ms, twice the primary interval.
            return (60000 / 6);
        }

        protected override string GetHeartbeatURL()
        {
            string HbUrl = conProps.GetHTTPServerURL() + "/fxi/fxiapi/ss/heartbeat?l=$LL$&a=$AL$&h=$HL$&c=$SS$&un=$USER_ORG$&ts=$TIME_STAMP$";
            HbUrl = HbUrl.Replace("$LL$", latencyInfo.LowLatency.ToString());
            HbUrl = HbUrl.Replace("$AL$", latencyInfo.Latency.ToString());
            HbUrl = HbUrl.Replace("$HL$", latencyInfo.HighLatency.ToString());
            HbUrl = HbUrl.Replace("$SS$", "0");
            HbUrl = HbUrl.Replace("$USER_ORG$", loggedInUserName + "_" + loggedInUserOrgName);
            HbUrl = HbUrl.Replace("$TIME_STAMP$", DateTime.Now.Ticks.ToString());

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG_LOG, LogLevels.DETAILED, "FX Grid Client API: Sending secondary heartbeat request. " + HbUrl);

            return HbUrl;
        }

        /// <summary>
        /// No reset of failedHeartbeats is done here, because the base handler zeroes it before
        /// calling this method.
        /// </summary>
        protected override void ProcessHeartbeatResponse(RequestState RequestStateObj)
        {
            UpdateLatency(RequestStateObj);
            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG_LOG
                , LogLevels.DETAILED, "FX Grid Client API: Secondary heartbeat response received."
                    + Environment.NewLine + RequestStateObj.ResposeText);
        }
    }
}
