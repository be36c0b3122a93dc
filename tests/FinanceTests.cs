using BrameVan.Portable.Finance;
using Xunit;

namespace Tests
{
    public class FinanceTests
    {
        [Fact]
        public void CurrencyPairSplitsItsNameAndGivesTheOtherCurrency()
        {
            var pair = new CurrencyPair("EUR/USD");
            Assert.Equal("EUR", pair.BaseCurrency);
            Assert.Equal("USD", pair.VariableCurrency);
            Assert.Equal("EUR", pair.GetCurrency2("USD"));
            Assert.Equal("USD", CurrencyPair.GetCurrency2("EUR/USD", "EUR"));
        }
    }
}
