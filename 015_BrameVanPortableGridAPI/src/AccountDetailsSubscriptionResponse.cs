namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Outcome of an account details (un)subscription: the server's error code, or the HTTP
    /// reply text when the request itself failed.
    /// </summary>
    public class AccountDetailsSubscriptionResponse
    {
        public AccountDetailsSubscriptionResponse(bool IsSuccessful, string ErrorMessage)
        {
            this.IsSuccessful = IsSuccessful;
            this.ErrorMessage = ErrorMessage;
        }

        public bool IsSuccessful { get; private set; }
        public string ErrorMessage { get; private set; }
    }
}
