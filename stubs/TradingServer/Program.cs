// Stand-in trading server (not part of the product): a loopback HTTP server for running the
// GridAPI client's jobs on this machine; memory only, no persistence.
//   mono TradingServer.exe --port 8080 [--seed 1] [--user name/org/password/PERM1,PERM2[/FLAG1,FLAG2] ...] [--quiet]
//        [--manual-rfq ORG:PAIR:AMOUNT[:SIDE[:TENOR]] ...] [--alert TEXT ...]
// Without --user it knows one user: trader1 / ORG1 / secret1 with permissions RFS,OMS. User flags:
// changePassword (the user must change the password before dealing) and agreementPending (the
// legal agreement is not yet accepted). Each --manual-rfq makes a manual RFQ for the dealers of ORG
// (see ManualRfq.cs). Each --alert TEXT is pushed to every session after its login as a broadcast
// alert (see OrderExecution.cs).
using System;
using System.Collections.Generic;
using System.Threading;

namespace TradingServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0, seed = 1;
            bool quiet = false;
            var users = new List<User>();
            var manualRfqs = new List<string>();
            var alerts = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                string next = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--port": int.TryParse(next, out port); i++; break;
                    case "--seed": int.TryParse(next, out seed); i++; break;
                    case "--quiet": quiet = true; break;
                    case "--manual-rfq": manualRfqs.Add(next); i++; break;
                    case "--alert": if (next == null) { Console.Error.WriteLine("--alert wants a text"); return 2; } alerts.Add(next); i++; break;
                    case "--user":
                        var u = ParseUser(next);
                        if (u == null) { Console.Error.WriteLine("--user wants name/org/password[/PERMS[/changePassword,agreementPending]]"); return 2; }
                        users.Add(u);
                        i++;
                        break;
                    default: Console.Error.WriteLine("unknown argument " + args[i]); return 2;
                }
            }
            if (port <= 0 || port > 65535)
            {
                Console.Error.WriteLine("usage: TradingServer.exe --port N [--seed N] [--user name/org/password/PERMS[/FLAGS] ...] [--quiet] [--manual-rfq ORG:PAIR:AMOUNT[:SIDE[:TENOR]] ...] [--alert TEXT ...]");
                return 2;
            }
            if (users.Count == 0) users.Add(new User { Name = "trader1", Org = "ORG1", Password = "secret1", Permissions = "RFS,OMS" });

            using (var server = new Server(port, seed, users))
            {
                if (!quiet) server.Log = Console.Out;
                server.Alerts.AddRange(alerts);
                try { manualRfqs.ForEach(spec => server.AddManualRfq(spec)); }
                catch (ArgumentException e) { Console.Error.WriteLine(e.Message); return 2; }
                server.Start();
                Console.WriteLine("TradingServer listening on http://127.0.0.1:" + port + "/ (seed " + seed + ", users: " + string.Join(", ", users.ConvertAll(x => x.Name + "/" + x.Org)) + ")");
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
            return 0;
        }

        public static User ParseUser(string spec)
        {
            var parts = (spec ?? "").Split(new[] { '/' }, 5);
            if (parts.Length < 3 || parts[0] == "" || parts[1] == "") return null;
            var user = new User { Name = parts[0], Org = parts[1], Password = parts[2], Permissions = parts.Length > 3 ? parts[3] : "" };
            foreach (var flag in parts.Length > 4 ? parts[4].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries) : new string[0])
            {
                if (flag == "changePassword") user.MustChangePassword = true;
                else if (flag == "agreementPending") user.AgreementPending = true;
                else return null;
            }
            return user;
        }
    }
}
