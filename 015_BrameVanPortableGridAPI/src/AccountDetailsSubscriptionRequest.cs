using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Account details subscription (credit/accountDetails/subscribe); the body is always "{}",
    /// the accounts listed are kept for the caller.
    /// </summary>
    public class AccountDetailsSubscriptionRequest
    {
        public AccountDetailsSubscriptionRequest(List<string> Accounts)
        {
            this.Accounts = Accounts;
        }

        public List<string> Accounts { get; private set; }
    }
}
