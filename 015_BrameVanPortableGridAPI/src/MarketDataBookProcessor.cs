/*
 * Parses the compact text of one streaming market data book into an ESPQuoteBook. Parse splits the
 * text on ",[" into groups: the first group is the book header, read by CreateQuoteBook, and each
 * later group is one quote, read by ExtractQuote. Quotes are sorted into bid and offer lists, and
 * the header's currency pair is copied onto each. There is no exception handling here, so a number
 * that fails to parse propagates to the caller.
 */
using System;
using BrameVan.Portable.Utils;
using BrameVan.Portable.Finance;

namespace BrameVan.Portable.GridAPI
{
    internal class MarketDataBookProcessor
    {
        #region Fields

        /// <summary>
        /// Splitting on ",[" rather than on ',' keeps each bracketed group whole; Parse then trims
        /// each group's leading '['.
        /// </summary>
        private static string[] delimiter = new string[] { ",[" };
        /// <summary>
        /// These are the minimum comma fields read from a header and from a quote; a shorter group
        /// yields an empty book or quote and is logged at trace level.
        /// </summary>
        private const int QUOTE_BOOK_ELEMENTS = 6;
        private const int MIN_PRICE_ELEMENTS = 6;
        private const string BASE_CCY_INDICATOR = "0";
        private const string BOOK_ACTIVE_INDICATOR = "A";
        private const string BID_INDICATOR = "0";
        private const string QUOTE_END_TAG = "]";
        private const string NO_PRICE_INDICATOR = "]]";

        #endregion
        #region Methods

        /// <summary>
        /// The returned book's bid and offer lists keep the order in which the quotes appear in the
        /// text.
        /// </summary>
        public static ESPQuoteBook Parse(string MarketDataBookText)
        {
            ESPQuoteBook MarketRow = new ESPQuoteBook();
            string[] ps = MarketDataBookText.Split(delimiter, StringSplitOptions.None);
            for (int i = 0; i < ps.Length; i++)
            {
                string strPrice = ps[i].TrimStart(new char[] { '[' });
                if (i == 0)
                {
                    MarketRow = CreateQuoteBook(strPrice);
                    continue;
                }

                // A book with no prices arrives as a header plus a lone "]]" group:
                // "[B1,123,EURUSD,0,A,5],[]]" splits into the header and "]]". It gets one
                // placeholder bid and one placeholder offer with an empty provider, and parsing
                // stops.
                if (ps.Length == 2 && strPrice == MarketDataBookProcessor.NO_PRICE_INDICATOR)
                {
                    ESPQuote newQuote = new ESPQuote();
                    newQuote.Provider = string.Empty;
                    MarketRow.BidQuotes.Add(newQuote);

                    ESPQuote newQuote2 = new ESPQuote();
                    newQuote2.Provider = string.Empty;
                    MarketRow.OfferQuotes.Add(newQuote2);
                    break;
                }

                ESPQuote quote = ExtractQuote(strPrice);
                // Quotes carry no currency pair of their own, so the header's pair is copied onto
                // each one.
                quote.CcyPair = MarketRow.CcyPair;

                if (quote.IsBid)
                {
                    MarketRow.BidQuotes.Add(quote);
                }
                else
                {
                    MarketRow.OfferQuotes.Add(quote);
                }
            }

            return MarketRow;
        }

        private static ESPQuoteBook CreateQuoteBook(string QuoteBookDataText)
        {
            string[] qbArr = QuoteBookDataText.Split(',');
            // All 6 fields are read below, so a header with fewer fields gives an empty book.
            if (qbArr.Length < QUOTE_BOOK_ELEMENTS)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.INBOUND_MESSAGE, LogLevels.TRACE, "Exception while constructing the market data book. Received book text: " + QuoteBookDataText);
                return new ESPQuoteBook();
            }

            int elementIndex = 0;
            string bookId = qbArr[elementIndex++]; // book id
            // long.Parse throws on a non-numeric timestamp, and the exception escapes Parse to the
            // caller.
            long timestamp = long.Parse(qbArr[elementIndex++]); // last update timestamp

            string ccyPair = qbArr[elementIndex++]; // CCY pair
            string baseCcyIndicator = qbArr[elementIndex++]; // base CCY indicator
            bool dealtCcyBase = true;
            // Only "0" marks the dealt currency as the base; any other value, including an empty
            // one, makes DealtCcyBase false.
            if (baseCcyIndicator != MarketDataBookProcessor.BASE_CCY_INDICATOR)
            {
                dealtCcyBase = false;
            }

            // Only "A" marks the book active; any other value leaves it inactive.
            bool active = (qbArr[elementIndex++] == MarketDataBookProcessor.BOOK_ACTIVE_INDICATOR ? true : false); // book active or inactive
            string symbolDecimalPart = qbArr[elementIndex++];

            return new ESPQuoteBook(bookId)
            {
                CcyPair = ccyPair,
                Active = active,
                DealtCcyBase = dealtCcyBase,
                TimeStamp = timestamp
            };
        }

        private static ESPQuote ExtractQuote(string QuoteBookPriceText)
        {
            // Quote fields in order: side, tier, size, provider, rate and quote id. Example:
            // "0,2,1000000,PRV,1.1234,Q1]" gives a bid of tier 2 and size 1000000 at 1.1234 with
            // id "Q1".
            string[] qbpArr = QuoteBookPriceText.Split(',');
            if (qbpArr.Length < MIN_PRICE_ELEMENTS)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.INBOUND_MESSAGE, LogLevels.TRACE, "Exception while constructing the quote. Received quote text: " + QuoteBookPriceText);
                return new ESPQuote();
            }

            int elementIndex = 0;

            // "0" is a bid; any other side value is an offer.
            bool isBid = (qbpArr[elementIndex++] == MarketDataBookProcessor.BID_INDICATOR ? true : false);
            string spreadPips = qbpArr[elementIndex++];
            int tierVal = 0;
            // An empty tier field means tier 0, but a non-numeric one makes int.Parse throw.
            if (spreadPips != null && spreadPips != string.Empty)
            {
                tierVal = int.Parse(spreadPips);
            }
            // Size and rate are parsed with NumberStyles.Any and the default culture from
            // Converter, so the decimal separator follows that culture.
            decimal sizeVal = decimal.Parse(qbpArr[elementIndex++], System.Globalization.NumberStyles.Any,
                Converter.GetDefaultCultureInfo());
            string providerCode = qbpArr[elementIndex++];
            decimal rateVal = decimal.Parse(qbpArr[elementIndex++], System.Globalization.NumberStyles.Any,
                Converter.GetDefaultCultureInfo());

            string quoteId = string.Empty;
            // TrimEnd removes every trailing ']', so the last quote of a book, ending "Q2]]", also
            // yields "Q2".
            string tryQuoteId = qbpArr[elementIndex];
            // The last field may end with the group's closing "]"; in that case the bracket is
            // trimmed from the quote id.
            if (!StringUtils.EndsWith(tryQuoteId, MarketDataBookProcessor.QUOTE_END_TAG, true))
                quoteId = tryQuoteId;
            else
                quoteId = tryQuoteId.TrimEnd(MarketDataBookProcessor.QUOTE_END_TAG.ToCharArray());

            return new ESPQuote()
            {
                IsBid = isBid,
                Tier = tierVal,
                Size = sizeVal,
                Provider = providerCode,
                Rate = rateVal,
                QuoteReferenceId = quoteId
            };
        }
        #endregion
    }
}
