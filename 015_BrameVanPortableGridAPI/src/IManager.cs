namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Interface to send asynchronous requests.
    /// </summary>
    public interface IManager
    {
        /// <summary>
        /// Sends an async request with appropriate method (GET or POST)
        /// </summary>
        /// <param name="RequestStateObj">Request object with required input param</param>
        /// <returns>true on success</returns>
        bool SendRequest(RequestState RequestStateObj);

        /// <summary>
        /// Callback method to notify the receipt of an async response corresponding to the request object.
        /// </summary>
        /// <param name="RequestStateObj">Request object to match the uniqueness of the request.</param>
        void NotifyWebResponse(RequestState RequestStateObj);

        /// <summary>
        /// Event to notify the receipt of response to the actual caller
        /// </summary>
        event HttpResponseEventHandler HttpResponseReceived;
    }
}
