/*
 * Declares a void delegate type that takes no arguments.
 */
namespace PrineLia.UI
{
    public delegate void ClearUIEventHandler( );
}
