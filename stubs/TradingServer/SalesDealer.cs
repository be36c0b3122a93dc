// Stand-in trading server (not part of the product): sales dealers, the users whose permissions
// hold SDT, who deal on behalf of customer orgs: every other org the stand-in has users in. Their
// login reply lists those orgs' accounts as legalEntitiesForTrading, "{account@org:id}" each
// (CustomerOrganizations.Update reads it), and their RFS requests may name one of the orgs as
// customerOrg.
using System;
using System.Linq;

namespace TradingServer
{
    public partial class Server
    {
        public static bool SalesDealer(User u)
        {
            return u.Has("SDT");
        }

        bool DealsFor(User u, string org)
        {
            return SalesDealer(u) && Customers(u.Org).Contains(org, StringComparer.OrdinalIgnoreCase);
        }

        string LegalEntitiesForTrading(User u)
        {
            var entries = Customers(u.Org).SelectMany(org => users.Values.Where(x => string.Equals(x.Org, org, StringComparison.OrdinalIgnoreCase))
                .Select(x => x.Account).Distinct().Select(account => account + "@" + org));
            return string.Concat(entries.Select((e, i) => "{" + e + ":" + (i + 1) + "}"));
        }
    }
}
