/*
 * Declares a void delegate type that takes no arguments, for mid-rate configuration changes.
 */
namespace PrineLia.UI
{
    public delegate void  MidRateConfigParamsChangedEventHandler();
}
