namespace BrameVan.Portable.GridAPI
{
	/// <summary>
	/// Event delegate to be fired for manual RFQ update notifications.
	/// </summary>
	/// <param name="sender">GridAPIClient instance</param>
	/// <param name="e">MRFQActiveRequestsEventArgs instance</param>
	public delegate void MRFQActiveRequestsResponseEventHandler(object sender, MRFQActiveRequestsEventArgs e); 
}
