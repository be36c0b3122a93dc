/*
 * Declares a void delegate that takes order expiry-time change arguments and no sender.
 */
namespace PrineLia.UI
{
    public delegate void  ExpiryTimeParamsChangedEventHandler(OrderExpiryTimeChangedEventArgs ExpiryTimeChangedEventArgs);
}
