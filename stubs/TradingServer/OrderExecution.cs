// Stand-in trading server (not part of the product): the order-execution state of the user's
// organization, pushed after login as the client's ORDER_EXECUTION_CHANGE notification (an "NM"
// push: {"event":"ORDER_EXECUTION_CHANGE","value":"true"|"false","param":org}). Order execution
// is on unless the user's permissions hold VIEWONLY.
using Newtonsoft.Json.Linq;

namespace TradingServer
{
    public partial class Server
    {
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
    }
}
