namespace BrameVan.Portable.MathUtils
{
    /// <summary>
    /// Holds only the rounding mode codes, plain ints from 0 to 7, without any arithmetic.
    /// </summary>
    public class BigDecimal
    {
        #region Enumerations
        /// <summary>
        /// Constants defining the various rounding behaviours available as options
        /// </summary>
        public const int ROUND_UP = 0;

        /// <summary>
        /// Constants defining the various rounding behaviours available as options
        /// </summary>
        public const int ROUND_DOWN = 1;

        /// <summary>
        /// Constants defining the various rounding behaviours available as options
        /// </summary>
        public const int ROUND_CEILING = 2;

        /// <summary>
        /// Constants defining the various rounding behaviours available as options
        /// </summary>
        public const int ROUND_FLOOR = 3;

        /// <summary>
        /// Constants defining the various rounding behaviours available as options
        /// </summary>
        public const int ROUND_HALF_UP = 4;

        /// <summary>
        /// Constants defining the various rounding behaviours available as options
        /// </summary>
        public const int ROUND_HALF_DOWN = 5;

        /// <summary>
        /// Constants defining the various rounding behaviours available as options
        /// </summary>
        public const int ROUND_HALF_EVEN = 6;

        /// <summary>
        /// Constants defining the various rounding behaviours available as options
        /// </summary>
        public const int ROUND_UNNECESSARY = 7;
        #endregion
    }
}
