// Stand-in trading server (not part of the product): the notifications ("NM" pushes) a session
// gets after login. The order-execution state of the user's organization, as the client's
// ORDER_EXECUTION_CHANGE notification ({"event":"ORDER_EXECUTION_CHANGE","value":"true"|"false",
// "param":org}): order execution is on unless the user's permissions hold VIEWONLY. Then the trade
// date, the UTC date the stand-in books its trades under ({"event":"TRADE_DATE_CHANGE",
// "value":"yyyy-MM-dd"}), and each broadcast alert given at start (--alert), as the server ALERT
// notification ({"event":"ALERT","value":text}).
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace TradingServer
{
    public partial class Server
    {
        public readonly List<string> Alerts = new List<string>();

        static bool OrderExecutionEnabled(User user)
        {
            return !user.Has("VIEWONLY");
        }

        void PushOrderExecution(Session s)
        {
            var notification = new JObject
            {
                ["event"] = "ORDER_EXECUTION_CHANGE",
                ["value"] = OrderExecutionEnabled(s.User) ? "true" : "false",
                ["param"] = s.User.Org
            };
            s.Primary.Add(new Push { Type = "NM", Payload = notification.ToString(Newtonsoft.Json.Formatting.None) });
        }

        void PushTradeDate(Session s)
        {
            var notification = new JObject { ["event"] = "TRADE_DATE_CHANGE", ["value"] = DateTime.UtcNow.ToString("yyyy-MM-dd", Inv) };
            s.Primary.Add(new Push { Type = "NM", Payload = notification.ToString(Newtonsoft.Json.Formatting.None) });
        }

        // NotificationMessageProcessor.ParseAlertMessage reads the text from "value".
        void PushAlerts(Session s)
        {
            foreach (string text in Alerts)
                s.Primary.Add(new Push { Type = "NM", Payload = new JObject { ["event"] = "ALERT", ["value"] = text }.ToString(Newtonsoft.Json.Formatting.None) });
        }
    }
}
