/*
 * Holds a read-only pair: a range start and the step to use from it. SkewUpDownControl scans a
 * list of these from last to first to pick a button step.
 */
namespace PrineLia.UI
{
    public class IncrementRule
    {
        decimal  rangeStart;
        decimal increment;

        public IncrementRule(decimal RangeStartVal, decimal IncrementVal)
        {
            rangeStart = RangeStartVal;
            increment = IncrementVal;
        }

        public decimal RangeStart
        {
            get
            {
                return rangeStart;
            }
        }

        public decimal Increment
        {
            get
            {
                return increment;
            }
        }
    }
}
