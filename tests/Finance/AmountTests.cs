/*
 * Checks how Amount parses amount text, rewrites a typed number that has no unit, and refuses
 * zero, negative or non-numeric input. It relies on the formatter that ProgramServices.Install
 * puts in place, which the constructor runs before every test.
 */
using System;
using BrameVan.Common.Utils;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using Xunit;

namespace Tests.Finance
{
    // Amounts are parsed through the formatter the program installs at start (FormatUtils).
    public class AmountTests
    {
        public AmountTests()
        {
            ProgramServices.Install();
        }

        [Fact]
        public void AbbreviatedAmountsParseToAbsoluteAmounts()
        {
            // A unit letter multiplies the number: 1.5M gives 1,500,000, 250k gives 250,000 and 2B
            // gives 2,000,000,000. A unit passed as a separate symbol works the same way.
            Assert.Equal(1500000d, new Amount("1.5M").AbsoluteAmount);
            Assert.Equal(250000d, new Amount("250k").AbsoluteAmount);
            Assert.Equal(2000000000d, new Amount("2B").AbsoluteAmount);
            Assert.Equal(3000000d, new Amount("3", AmountUOMSymbols.M).AbsoluteAmount);
        }

        [Fact]
        public void ATypedNumberWithoutUnitGetsOneBySize()
        {
            string small = "5", hundreds = "150", large = "25000", error;
            Assert.True(Amount.IsValid(ref small, true, out error));
            Assert.True(Amount.IsValid(ref hundreds, true, out error));
            Assert.True(Amount.IsValid(ref large, true, out error));
            // With true as the second argument, IsValid rewrites the text according to size: 5
            // becomes 5M, 150 becomes 150K and 25000 stays as typed.
            Assert.Equal("5M", small);
            Assert.Equal("150K", hundreds);
            Assert.Equal("25000", large);
        }

        [Fact]
        public void ZeroNegativeOrTextAmountsAreRefused()
        {
            string error;
            // Zero, negative and text amounts fail IsValid, and the constructor throws a plain
            // Exception for zero or negative input.
            Assert.False(Amount.IsValid("0", out error));
            Assert.False(Amount.IsValid("-5M", out error));
            Assert.False(Amount.IsValid("abc", out error));
            Assert.Throws<Exception>(() => new Amount("0M"));
            Assert.Throws<Exception>(() => new Amount("-1", AmountUOMSymbols.M));
        }
    }
}
