/*
 * Internal enum choosing between a swap details view and a full book view.
 */
namespace PrineLia.UI
{
	internal enum SwapViews
	{
		Details,
		FullBook
	}
}
