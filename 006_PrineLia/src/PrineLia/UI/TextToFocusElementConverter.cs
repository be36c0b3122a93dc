/*
 * Declares TextToFocusElementConverter as a public class with no members.
 */
namespace PrineLia.UI
{
	public class TextToFocusElementConverter
	{
	}
}
