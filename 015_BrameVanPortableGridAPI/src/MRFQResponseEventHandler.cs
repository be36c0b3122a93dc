namespace BrameVan.Portable.GridAPI
{
	/// <summary>
	/// Response event delegate to be fired for manual edit quote.
	/// </summary>
	/// <param name="sender">GridAPIClient instance</param>
	/// <param name="e">MRFQResponseEventArgs instance</param>
	public delegate void MRFQResponseEventHandler(object sender, MRFQResponseEventArgs e); 
}
