using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
	/// <summary>
	/// Update event invoked to notify subscribed users for Account details at the time of registration
	/// </summary>
	/// <param name="sender">NGridAPI object</param>
	/// <param name="e">List of account detail objects containing Account details</param>
	public delegate void AccountDetailsUpdateEventHandler(object sender, List<AccountDetailsData> AccountDetailsUpdateData);	
}
