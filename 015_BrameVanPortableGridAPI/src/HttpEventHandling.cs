namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Handler for the HTTP response event 
    /// </summary>
    /// <param name="sender">Instance of the object sending the event notification</param>
    /// <param name="RequestStateObj">Relevant information corresponding to the event</param>
    public delegate void HttpResponseEventHandler(object sender, RequestState RequestStateObj);

}
