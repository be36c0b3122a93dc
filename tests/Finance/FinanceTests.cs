/*
 * Checks the finance helpers on their own: splitting currency pair names, converting spreads
 * through an FXRateBasis, MathUtil rounding, and Formatter dates and precision. No test here
 * installs program services or touches global data.
 */
using System;
using BrameVan.Portable.Finance;
using BrameVan.Portable.MathUtils;
using BrameVan.Portable.Utils;
using Xunit;

namespace Tests.Finance
{
    public class FinanceTests
    {
        [Fact]
        public void CurrencyPairSplitsItsNameAndGivesTheOtherCurrency()
        {
            var pair = new CurrencyPair("EUR/USD");
            Assert.Equal("EUR", pair.BaseCurrency);
            Assert.Equal("USD", pair.VariableCurrency);
            // GetCurrency2 returns the other side of the pair, both on an instance and when given
            // a pair name.
            Assert.Equal("EUR", pair.GetCurrency2("USD"));
            Assert.Equal("USD", CurrencyPair.GetCurrency2("EUR/USD", "EUR"));
        }

        [Fact]
        public void SpreadPointsAndPipsConvertBothWaysThroughTheRateBasis()
        {
            var basis = new FXRateBasis("EUR/USD") { SpotPrecision = 5, SpotPointsPrecision = 2 };
            // At spot precision 5, 150 points is 150 × 0.00001 = 0.0015, and converting 0.0015
            // back gives 150. A null basis gives 0. A forward precision of 7 equals the spot
            // precision 5 plus the points precision 2.
            Assert.Equal(0.0015, Utils.GetSpreadFromPoints(basis, 150), 10);
            Assert.Equal(150, Utils.GetSpreadInPips(basis, 0.0015), 6);
            Assert.Equal(0, Utils.GetSpreadFromPoints(null, 150));
            Assert.Equal(7, basis.GetForwardRatePrecision());
        }

        [Theory]
        [InlineData(1.231, BigDecimal.ROUND_UP, 1.24)]
        [InlineData(-1.231, BigDecimal.ROUND_UP, -1.24)]
        [InlineData(1.239, BigDecimal.ROUND_DOWN, 1.23)]
        [InlineData(-1.231, BigDecimal.ROUND_CEILING, -1.23)]
        [InlineData(-1.231, BigDecimal.ROUND_FLOOR, -1.24)]
        [InlineData(1.125, BigDecimal.ROUND_HALF_UP, 1.13)]
        [InlineData(1.125, BigDecimal.ROUND_HALF_DOWN, 1.12)]
        [InlineData(1.125, BigDecimal.ROUND_HALF_EVEN, 1.12)]
        [InlineData(1.25, BigDecimal.ROUND_UNNECESSARY, 1.25)]
        public void MathUtilRoundsByEachMode(double value, int mode, double expected)
        {
            // Each mode rounds to 2 places in the same way for double and decimal; the double
            // result is compared to 9 places. HALF_EVEN takes 1.125 to the even digit, giving
            // 1.12, while HALF_UP gives 1.13. ROUND_UNNECESSARY is given only a value that needs
            // no rounding.
            Assert.Equal(expected, MathUtil.round(value, 2, mode), 9);
            Assert.Equal((decimal)expected, MathUtil.round((decimal)value, 2, mode));
        }

        [Fact]
        public void TrimPrecisionTruncatesAndRemainderFollowsTheSign()
        {
            // TrimPrecision cuts digits without rounding, so 1.23456 becomes 1.23. Remainder keeps
            // the dividend's sign, so -7 with divisor 3 gives -1.
            Assert.Equal(1.23m, MathUtil.TrimPrecision(1.23456m, 2));
            Assert.Equal(-1, MathUtil.Remainder(-7, 3));
        }

        [Fact]
        public void FormatterPicksTheDateFormatByLengthAndPadsPrecision()
        {
            // The format is chosen by the text's length: a ten-character date gets StandardFormat,
            // and a five-character one gets none.
            Assert.Equal(Formatter.StandardFormat, Formatter.GetFormatString("2026-12-14"));
            Assert.Equal(string.Empty, Formatter.GetFormatString("14/12"));
            Assert.Equal("14/12/2026", Formatter.FormatDate("2026-12-14", "yyyy-MM-dd", "dd/MM/yyyy"));
            // ApplyPrecision pads with zeros to the given number of places, so 2 becomes 2.00.
            Assert.Equal("1.500", Formatter.ApplyPrecision(1.5, 3));
            Assert.Equal("2.00", Formatter.ApplyPrecision(2, 2));
        }
    }
}
