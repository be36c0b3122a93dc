using System;

namespace BrameVan.Portable.MathUtils
{
    #region MathUtil Class

    // Class with some standard math utilities
    public class MathUtil
    {
        // Lookup-like array
        private static double[] pow10Values = new double[]{   0.000000001,  //   1E-9
															    0.00000001,  //   1E-8
															     0.0000001,  //   1E-7
															      0.000001,  //   1E-6
															       0.00001,  //   1E-5
															        0.0001,  //   1E-4
                                                                     0.001,  //   1E-3
                                                                      0.01,  //   1E-2
                                                                       0.1,  //   1E-1
                                                                         1,  //   1E0
                                                                        10,  //   1E1
                                                                       100,  //   1E2
                                                                      1000,  //   1E3
                                                                     10000,  //   1E4
                                                                    100000,  //   1E5
                                                                   1000000,  //   1E6
                                                                  10000000,  //   1E7
                                                                 100000000,  //   1E8
                                                                1000000000}; //   1E9

        /// <summary>
        /// pow10 indexes the lookup table with MAX_POW10 + precision, so this must stay equal to
        /// the number of entries on each side of 1E0 in pow10Values.
        /// </summary>
        private static int MAX_POW10 = 9;
        /// <summary>
        /// Added or subtracted before each Int64 cast in roundByScale so that a product such as
        /// 2.675 * 100, stored as 267.49999..., still lands on the intended integer.
        /// </summary>
        private static double MIN_DOUBLE = 1E-9;

        // Rounding modes
        private const int ROUND_UP = 0;
        private const int ROUND_DOWN = 1;
        private const int ROUND_CEILING = 2;
        private const int ROUND_FLOOR = 3;
        private const int ROUND_HALF_UP = 4;
        private const int ROUND_HALF_DOWN = 5;
        private const int ROUND_HALF_EVEN = 6;
        private const int ROUND_UNNECESSARY = 7;

        // Default constructor     
        public MathUtil() { }

        #region Methods

        /// <summary>
        /// Precisions from -9 to 9 come from the table, which gives exact literals rather than
        /// Math.Pow results; anything outside that range falls back to Math.Pow.
        /// </summary>
        public static double pow10(int precision)
        {
            if (precision < -MAX_POW10 || precision > MAX_POW10)
            {
                return Math.Pow(10, precision);

            }
            else
            {
                // For example, precision -2 reads index 7, which holds 0.01.
                return pow10Values[MAX_POW10 + precision];
            }
        }


        /// <summary>
        /// This method trims the precision of given double value upto given precision digits after decimal
        /// </summary>
        /// <param name="Rate"></param>
        /// <param name="Precision"></param>
        /// <returns></returns>
        public static decimal TrimPrecision(decimal Rate, int Precision)
        {
            // Precision goes through double before decimal, so a Precision far above 28 overflows
            // the decimal conversion. For example, Rate 1.23456 with Precision 2 gives 123.456,
            // truncated to 123, and returns 1.23.
            decimal precisionPower = (decimal)((double)Math.Pow(10,Precision));
            decimal tempVal = Rate * precisionPower;
            decimal remainder = decimal.Truncate(tempVal);
            remainder = (remainder) * (1 / precisionPower);
            return remainder;
        }

        public static double Remainder(double x, double y)
        {
            // The cast to long truncates toward zero, so the sign of the result follows x. For
            // example, Remainder(-7, 3) is -1.
            double temp = (long)(x / y);
            return x - (y * temp);
        }

        // x - value
        // precision - parameter to specify rouding correctness, 2 for two digits after period
         
        private static double Round(double x, double precision, int roundingMode)
        {

            // Here precision is the step size, such as 0.01, not a digit count, so n_p is its
            // reciprocal, 100.
            int sign = (x < 0 ? -1 : 1);

            double n_p = 1 / precision;
            double remPart;

            switch (roundingMode)
            {
                case ROUND_CEILING:
                    return (long)(x * n_p + 0.5) / n_p;

                case ROUND_FLOOR:
                    return (long)(x * n_p - 0.5) / n_p;

                case ROUND_DOWN:      // down rounding mode
                    return (long)(x * n_p) / n_p;

                case ROUND_HALF_DOWN:
                    remPart = Math.Abs(x * n_p - (long)(x * n_p));
                    if (remPart > 0.50)
                        return (long)(x * n_p + 0.5 * sign) / n_p;
                    else
                        return (long)(x * n_p) / n_p;

                case ROUND_UP:       // up rounding mode
                    if ((long)(x * n_p) == (x * n_p))
                        return x;
                    else
                        return (long)(x * n_p + sign) / n_p;


                case ROUND_HALF_UP:
                    return (long)(x * n_p + 0.5 * sign) / n_p;


                case ROUND_HALF_EVEN:     // half even rounding mode

                    return Math.Round(x * n_p) / n_p;

                case ROUND_UNNECESSARY:  // rounding unnecessary mode
                    return x;

                default:
                    return x;
            }
        }

        /// <summary>
        /// Precision counts digits after the period, so 2 scales by 100. For example, round(1.234,
        /// 2, ROUND_HALF_UP) gives 123.4 + 0.5, truncated to 123, and returns 1.23.
        /// </summary>
        public static double round(double x, int precision, int roundingMode)
        {
            return roundByScale(x, pow10(precision), roundingMode);
        }

        /// <summary>
        /// The scale is taken from the double table, so decimal rounding here inherits that table's
        /// range and values.
        /// </summary>
        public static decimal round(decimal x, int precision, int roundingMode)
        {
            return roundByScale(x, (decimal)pow10(precision), roundingMode);
        }

        /// <summary>
        /// Every non-even mode truncates through Int64, so x * scale must stay within the Int64
        /// range. ROUND_UNNECESSARY and unknown modes return x unchanged.
        /// </summary>
        public static double roundByScale(double x, double scale, int roundingMode)
        {
            int sign = (x < 0 ? -1 : 1);

            double remPart;

            switch (roundingMode)
            {
                case ROUND_CEILING:                    // round towards positive infinity
                    // Ceiling and floor are built from the magnitude-based up and down modes, so
                    // the sign decides which one applies.
                    if (x >= 0) return roundByScale(x, scale, ROUND_UP);
                    else return roundByScale(x, scale, ROUND_DOWN);

                case ROUND_FLOOR:                  // round towards negative infinity
                    if (x >= 0) return roundByScale(x, scale, ROUND_DOWN);
                    else return roundByScale(x, scale, ROUND_UP);

                case ROUND_DOWN:         // down rounding mode
                    // Truncation goes toward zero, so this rounds toward zero for both signs.
                    return (Int64)(x * scale + sign * MIN_DOUBLE) / scale;

                case ROUND_HALF_DOWN:                  // round half down, for example the round of 5.5 is 5
                    remPart = Math.Abs(x * scale - (Int64)(x * scale));
                    // An exact half rounds toward zero here. For example, 5.5 has a remPart of 0.5
                    // and gives 5.
                    if (remPart <= 0.50)
                        return (Int64)(x * scale + sign * MIN_DOUBLE) / scale;
                    else
                        return (Int64)(x * scale + (0.5 + MIN_DOUBLE) * sign) / scale;

                case ROUND_UP:                               // up rounding mode
                    // An exact multiple of the step is returned unchanged. Otherwise 1 -
                    // MIN_DOUBLE is added away from zero, so 1.231 at scale 100 becomes 124.1 -
                    // 1e-9, truncated to 124, and returns 1.24.
                    if ((Int64)(x * scale) / scale == x)
                        return x;
                    else
                        return (Int64)(x * scale + sign * (1-MIN_DOUBLE)) / scale;


                case ROUND_HALF_UP:                    // round half up, for example the round of 5.5 is 6
                    return (Int64)(x * scale + (0.5+MIN_DOUBLE) * sign) / scale;


                case ROUND_HALF_EVEN:              // half even rounding mode

                    // Math.Round defaults to banker's rounding, so 2.5 gives 2 and 3.5 gives 4.
                    return Math.Round(x * scale) / scale;

                case ROUND_UNNECESSARY:  // rounding unnecessary mode
                    return x;

                default:
                    return x;
            }
        }

        /// <summary>
        /// This mirrors the double overload step for step, with the same Int64 range limit on x *
        /// scale.
        /// </summary>
        public static decimal roundByScale(decimal x, decimal scale, int roundingMode)
        {
            int sign = (x < 0 ? -1 : 1);

            decimal remPart;

            switch (roundingMode)
            {
                case ROUND_CEILING:                    // round towards positive infinity
                    if (x >= 0) return roundByScale(x, scale, ROUND_UP);
                    else return roundByScale(x, scale, ROUND_DOWN);

                case ROUND_FLOOR:                  // round towards negative infinity
                    if (x >= 0) return roundByScale(x, scale, ROUND_DOWN);
                    else return roundByScale(x, scale, ROUND_UP);

                case ROUND_DOWN:         // down rounding mode
                    return (Int64)(x * scale + sign * (decimal)MIN_DOUBLE) / scale;

                case ROUND_HALF_DOWN:                  // round half down, for example the round of 5.5 is 5
                    remPart = Math.Abs(x * scale - (Int64)(x * scale));
                    if (remPart <= (decimal)0.50)
                        return (Int64)(x * scale + sign * (decimal)MIN_DOUBLE) / scale;
                    else
                        return (Int64)(x * scale + ((decimal)0.5 + (decimal)MIN_DOUBLE) * sign) / scale;

                case ROUND_UP:                               // up rounding mode
                    if ((Int64)(x * scale) / scale == x)
                        return x;
                    else
                        return (Int64)(x * scale + sign * (1 - (decimal)MIN_DOUBLE)) / scale;


                case ROUND_HALF_UP:                    // round half up, for example the round of 5.5 is 6
                    return (Int64)(x * scale + ((decimal)0.5 + (decimal)MIN_DOUBLE) * sign) / scale;


                case ROUND_HALF_EVEN:              // half even rounding mode

                    // Math.Round on a decimal also rounds half to even.
                    return (decimal)Math.Round(x * scale) / scale;

                case ROUND_UNNECESSARY:  // rounding unnecessary mode
                    return x;

                default:
                    return x;
            }
        }

        /// <summary>
        /// This method takes a string containing a number and increments or decrements it by one
        /// </summary>
        /// <param name="num">The number as string</param>
        /// <param name="increment">True if need to increment the number, false if decrements it</param>
        /// <returns></returns>
        public static int IncrementDecrementNumber(string num, int minValue, int maxVal, bool increment, bool AutoRotate)
        {
            // Unparsable text becomes 0, which is then clamped into minValue and maxVal.
            int val = ValidateNumber(ValidateNumber(num, minValue, maxVal), minValue, maxVal);
            bool done = true;

            // With AutoRotate, stepping past either end wraps to the other end instead of
            // sticking. For example, with a range of 1 to 12, incrementing 12 gives 1.
            if (AutoRotate)
            {
                if (increment && val == maxVal)
                {
                    val = minValue;
                    done = false;
                }
                else if (!increment && val == minValue)
                {
                    val = maxVal;
                    done = false;
                }
            }

            // Without a wrap, the step is clamped so the result stays inside minValue and
            // maxValue.
            if (done)
            {
                if (increment)
                    val = Math.Min(val + 1, maxVal);
                else
                    val = Math.Max(val - 1, minValue);
            }

            return val;
        }

        public static int ValidateNumber(String newNum, int minValue, int maxValue)
        {
            int val;
            if (!int.TryParse(newNum, out val))
            {
                return 0;
            }

            return ValidateNumber(val, minValue, maxValue);
        }

        public static int ValidateNumber(int newNum, int minValue, int maxValue)
        {
            // The lower bound is applied first, so when minValue is greater than maxValue the
            // result is maxValue.
            newNum = Math.Max(newNum, minValue);
            newNum = Math.Min(newNum, maxValue);
            return newNum;
        }

        #endregion

    }
    #endregion
}
