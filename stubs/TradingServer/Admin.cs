// Stand-in trading server (not part of the product): plain stand-in pages for the client's admin
// viewer, not an admin portal. A user with the admin permission (adminTAB or adminView) gets the
// login reply's adminURL, http://<the server's own loopback address and port>/admin; the viewer
// opens <adminURL>/SecurityLoginServlet?userName=..&namespace=..&sid=<session id>.. (a page naming
// the session's user and org) and, for a manual RFQ, <adminURL>/Forward.do?..&mrfqreqID=<id> (a
// page showing that request of the user's org). The session is the sid, else the JSESSIONID cookie.
using System;
using System.Linq;
using System.Net;
using System.Text;

namespace TradingServer
{
    public partial class Server
    {
        static bool AdminUser(User u)
        {
            return u.Has("adminTAB") || u.Has("adminView");
        }

        string AdminUrl()
        {
            return listener.Prefixes.First() + "admin";
        }

        Reply AdminPage(Request r, string path)
        {
            Session s = r.Session;
            string sid = r.Query["sid"];
            if (sid != null && sessions.TryGetValue(sid, out s) && s.Closed) s = null;
            if (s == null) return Page(401, "No session: log in first.");
            if (!AdminUser(s.User)) return Page(403, "User " + s.User.Name + " of " + s.User.Org + " has no admin permission.");
            string who = "User " + s.User.Name + " of " + s.User.Org + ".";
            if (path == "/SecurityLoginServlet") return Page(200, who);
            if (path != "/Forward.do") return Page(404, "No such page: " + path);
            ManualRfq q;
            string id = r.Query["mrfqreqID"];
            if (id == null || !manualRfqs.TryGetValue(id, out q) || !string.Equals(q.DealerOrg, s.User.Org, StringComparison.OrdinalIgnoreCase))
                return Page(404, who + " No manual RFQ " + id + " for " + s.User.Org + ".");
            return Page(200, who + " Manual RFQ " + q.Id + ": " + q.CustomerOrg + " (" + q.Customer + ") asks " + q.Side + " " + q.Amount.ToString(Inv)
                + " " + q.DealtCcy + " of " + q.Pair + " " + q.Tenor + "; " + q.State + (q.Owner == null ? "" : ", priced by " + q.Owner) + ".");
        }

        static Reply Page(int status, string text)
        {
            string html = "<html><head><title>Trading-server stand-in admin page</title></head><body><p>Trading-server stand-in admin page (not an admin portal).</p><p>"
                + WebUtility.HtmlEncode(text) + "</p></body></html>";
            return new Reply { Status = status, ContentType = "text/html; charset=UTF-8", Body = Encoding.UTF8.GetBytes(html) };
        }
    }
}
