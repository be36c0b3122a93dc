namespace BrameVan.Portable.GridAPI
{
	/// <summary>
	/// Event delegate to be fired for manual RFQ update notifications.
	/// </summary>
	/// <param name="sender">GridAPIClient instance</param>
	/// <param name="e">ManualRFQUpdateEventArgs instance</param>
	public delegate void ManualRFQUpdateEventHandler(object sender, ManualRFQUpdateEventArgs e);
}
