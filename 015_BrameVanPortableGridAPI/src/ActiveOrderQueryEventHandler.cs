namespace BrameVan.Portable.GridAPI
{
	/// <summary>
	/// Active order query response delegate. 
	/// </summary>
	/// <param name="sender">GridAPIClient instance</param>
	/// <param name="e">ActiveOrderQueryEventArgs instance</param>
	public delegate void ActiveOrderQueryEventHandler(object sender, ActiveOrderQueryEventArgs e);
}
