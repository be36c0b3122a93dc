/*
 * Part of a time picker. Minute and Second are singular aliases of Minutes and Seconds.
 */
namespace PrineLia.UI
{
    public enum TimePickerParts
    {
        Hours,
        Minutes,
        Seconds,
        Minute = Minutes,
        Second = Seconds
    }
}
