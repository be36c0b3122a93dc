/*
 * Declares a void delegate that takes order start-time change arguments and no sender.
 */
namespace PrineLia.UI
{
    public delegate void  StartTimeParamsChangedEventHandler(OrderStartTimeChangedEventArgs StartTimeChangedEventArgs);
}
