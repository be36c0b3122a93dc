/*
 * Internal enum separating default errors from near-leg and far-leg tenor errors.
 */
namespace PrineLia.UI
{
	internal enum RFSErrorTypes
	{
		Default,
		NearLegTenor,
		FarLegTenor
	}
}
