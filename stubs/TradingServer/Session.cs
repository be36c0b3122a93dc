// Stand-in trading server (not part of the product): a logged-in client session, its market-data
// and RFS subscriptions and the push messages waiting for its next long poll.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace TradingServer
{
    public class User
    {
        public string Name, Org, Password, Permissions;
        public bool MustChangePassword;   // the next login is refused until /auth/resetPassword
        public bool AgreementPending;     // the legal agreement is not yet accepted
        public string Account { get { return Org + "-LE"; } }

        // Whether the comma-separated permission list holds the token.
        public bool Has(string permission)
        {
            return Array.IndexOf((Permissions ?? "").Replace(" ", "").Split(','), permission) >= 0;
        }
    }

    public class Push
    {
        public string Type;
        public JToken Payload;
        public string AckId;        // null: no acknowledgement wanted
        public DateTime SentAt;     // last time it went out in a poll
        public int Sends;
    }

    public class BookSubscription
    {
        public string RequestId, Instrument, DealtCcy;
        public int View, Depth;
        public decimal Size;
        public List<string> Providers = new List<string>();
        public long SentVersion = -1;   // Pair.Version last sent; -1 = nothing sent yet
    }

    public class RfsRequest
    {
        public string RequestId, TransactionId, Instrument, DealtCcy, TradeType, Side, Account, Org, Channel;
        public decimal Amount, FarAmount;   // FarAmount, FarValueDate: a swap's far leg
        public int ExpirySeconds, Depth;
        public DateTime ValueDate, FarValueDate, Expires;
        public List<string> Providers = new List<string>();
        public string State = "Active";  // Active, Withdrawn, NothingDone, Expired, Traded
        public long SentVersion = -1;
        // quote id -> quote, for the quotes sent in the last few seconds
        public Dictionary<string, RfsQuote> Quotes = new Dictionary<string, RfsQuote>();
    }

    public class RfsQuote
    {
        public string Id, Provider;
        public bool Bid;
        public decimal Rate, SpotRate, ForwardPoints, Mid;
        public decimal FarRate, FarForwardPoints;   // a swap's far leg, on the same spot rate
        public DateTime Sent;
    }

    public class Session
    {
        public string Id, SsoToken;
        public User User;
        public DateTime Created = DateTime.UtcNow, LastSeen = DateTime.UtcNow;   // last request of the session
        public bool SecondaryInitialized, Closed;
        public readonly List<Push> Primary = new List<Push>();
        public readonly Dictionary<string, BookSubscription> Books = new Dictionary<string, BookSubscription>();
        public readonly Dictionary<string, RfsRequest> Rfs = new Dictionary<string, RfsRequest>();
        public readonly HashSet<string> Views = new HashSet<string>();

        public string UserOrg { get { return User.Name + "_" + User.Org; } }
    }
}
