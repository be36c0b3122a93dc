/*
 * Parses the bracket-and-pipe text of an RFS price update into an RFSQuoteBook. Parse splits the
 * text on '[' into segments. The first segment is the book header read by CreateQuoteBook; each
 * later segment is a single quote that ExtractQuote adds to that book's bid, offer or far-leg
 * list. Fields within a segment are '|'-separated and read by position, so their order is fixed.
 * For swap and forward-forward books, ProcessFarLegQuotes runs only after every quote has been
 * added.
 */
using System;
using BrameVan.Portable.Finance;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    internal class RFSPriceUpdateProcessor
    {
        #region constants
        /// <summary>
        /// Field counts below which a header or quote segment is logged and rejected instead of
        /// read.
        /// </summary>
        const int QUOTE_BOOK_ELEMENTS_MIN_COUNT = 12;
        private const string BASE_CCY_INDICATOR = "0";
        private const string BOOK_ACTIVE_INDICATOR = "A";
        private const string NEAR_LEG_INDICATOR = "0";
        private const string BID_INDICATOR = "0";
        private const int MIN_PRICE_ELEMENTS = 10;
        private const string QUOTE_END_TAG = "]";
        private const string DATE_FORMAT = "MM/dd/yyyy";
        #endregion constants

        #region static functions
        public static RFSQuoteBook Parse(string PriceUpdateText)
        {
            RFSQuoteBook RFSPriceUpdate = new RFSQuoteBook();

            
                try
                {
                    // Leading '[' characters are trimmed first so the split does not put an empty
                    // segment where the header belongs. Example: "[h[q1[q2" trims to "h[q1[q2" and
                    // splits into header h and quotes q1 and q2.
                    PriceUpdateText = PriceUpdateText.TrimStart(delimiter);
                    string[] RFSBookList = PriceUpdateText.Split(delimiter);    // list of incoming prices

                    for (int i = 0; i < RFSBookList.Length; i++)
                    {
                        string curPrice = RFSBookList[i].TrimStart(new Char[] { '[' });

                        if (i == 0)
                            RFSPriceUpdate = CreateQuoteBook(curPrice);
                        else
                            ExtractQuote(curPrice, RFSPriceUpdate);
                    }

                    // An exception while reading quotes jumps past this step, so far-leg
                    // processing is skipped for that message.
                    if (RFSPriceUpdate.TradeType == TradeTypes.Swap || RFSPriceUpdate.TradeType == TradeTypes.FwdFwd)
                        RFSPriceUpdate.ProcessFarLegQuotes();
                }
                catch (Exception e)
                {
                    // The book built so far is returned, possibly with quotes missing; if the
                    // header itself failed, it is the empty book created above.
                    MessageLogger.Instance.LogException(MessageLogTypes.INFO, "Exception at RFSPriceUpdateProcessor.Parse", e);
                }

            return RFSPriceUpdate;
        }

        private static RFSQuoteBook CreateQuoteBook(string QuoteBookDataText)
        {
            string[] quoteBookData = QuoteBookDataText.Split(dataSeparator);

            if (quoteBookData.Length < QUOTE_BOOK_ELEMENTS_MIN_COUNT)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, LogLevels.NORMAL, "Exception while constructing the RFS market data book. Received book text: " + QuoteBookDataText);
                return new RFSQuoteBook();
            }

            int index = 0;
            string quoteReferenceId = quoteBookData[index++];
            TradeTypes ccyPairType = TradeTypes.Spot;
            try
            {
                // Trade type matches enum names case-insensitively; an unknown name is swallowed
                // and the book stays Spot.
                ccyPairType = (TradeTypes)Enum.Parse(typeof(TradeTypes), quoteBookData[index++], true);
            }
            catch
            {

            } 
            
            index++; //swap size
            // The timestamp must parse as a long; a bad value throws out of CreateQuoteBook, and
            // Parse returns the default empty book.
            long   timeStamp = long.Parse(quoteBookData[index++]);
            string ccyPair = quoteBookData[index++];
            string baseCcyIndicator = quoteBookData[index++];
            bool baseCcy = true; // i.e. dealt ccy is base

            // Only the exact text "0" marks the dealt currency as base; any other value, including
            // empty, marks it as not base.
            if (baseCcyIndicator != BASE_CCY_INDICATOR)
                baseCcy = false;

            DateTime valueDate = DateTime.MinValue;
            var valueDateText = quoteBookData[index++];
            // Empty or unparsable dates are swallowed, leaving DateTime.MinValue as the no-date
            // value.
            try
            {
                if (!string.IsNullOrEmpty(valueDateText))
                    valueDate = Converter.ConvertToDateTime(valueDateText,DATE_FORMAT);
            }
            catch
            { }
            index++;
            
            DateTime farValueDate = DateTime.MinValue;
            var farValueDateText = quoteBookData[index++];
            try
            {
                if (!string.IsNullOrEmpty(farValueDateText))
                    farValueDate = Converter.ConvertToDateTime(farValueDateText, DATE_FORMAT);
            }
            catch
            { }
            index++;

            index++;

            // Only an exact "A" marks the book active, and expiry falls back to 0 when it is not
            // an integer.
            bool book_active = (quoteBookData[index++] == BOOK_ACTIVE_INDICATOR);
            int expiry = 0;
            int.TryParse(quoteBookData[index++], out expiry);
           
            
            return new RFSQuoteBook(quoteReferenceId)
            {
                CcyPair = ccyPair, DealtCcyBase = baseCcy, 
                TimeStamp = timeStamp, 
                TradeType = ccyPairType, 
                Active = book_active,
                ValueDate = valueDate,
                FarValueDate = farValueDate,
                Expiry = expiry
            };
        }

        static void ExtractQuote(string QuoteBookPriceText, RFSQuoteBook QuoteBook)
        {
            // Every ']' is removed, which strips the closing bracket from the last quote in the
            // message before splitting.
            QuoteBookPriceText = QuoteBookPriceText.Replace(QUOTE_END_TAG, string.Empty);
            string[] quotePriceData = QuoteBookPriceText.Split(dataSeparator);

            if (quotePriceData.Length < MIN_PRICE_ELEMENTS)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, LogLevels.NORMAL, "Exception while constructing the RFS quote. Received quote text: " + QuoteBookPriceText);
                return;
            }

            int index = 0;

            // The leg and side flags compare against "0": "0" means near leg and bid, and anything
            // else means far leg and offer.
            bool nearLeg    = (quotePriceData[index++] ==  NEAR_LEG_INDICATOR);
            string quoteReferenceId = quotePriceData[index++];
            bool isBid      = (quotePriceData[index++] ==  BID_INDICATOR);

            index++; //OFS type

            decimal dealtAmount, settledAmount, baseAmount, termAmount;
            dealtAmount = baseAmount = decimal.Parse(quotePriceData[index++], System.Globalization.NumberStyles.Any, Converter.GetDefaultCultureInfo());
            settledAmount = termAmount = decimal.Parse(quotePriceData[index++], System.Globalization.NumberStyles.Any, Converter.GetDefaultCultureInfo());

            // Amounts arrive as dealt then settled, and base and term are mapped from them
            // according to which currency is dealt. Example: with DealtCcyBase false, dealt 100
            // and settled 125 give base 125 and term 100.
            if (!QuoteBook.DealtCcyBase)
            {
                baseAmount = settledAmount;
                termAmount = dealtAmount;
            }

            string provider = quotePriceData[index++];
            // Rate and spot rate are required, and a bad value throws out of the whole message
            // parse. Empty forward points or an empty or missing mid rate default to 0.
            var rate = decimal.Parse(quotePriceData[index++], System.Globalization.NumberStyles.Any, Converter.GetDefaultCultureInfo());
            var spotRate = decimal.Parse(quotePriceData[index++], System.Globalization.NumberStyles.Any, Converter.GetDefaultCultureInfo());
            decimal forwardPoints = new decimal(0);
            var forwardPointsText = quotePriceData[index++];
            if (!string.IsNullOrEmpty(forwardPointsText))
            {
                forwardPoints = decimal.Parse(forwardPointsText, System.Globalization.NumberStyles.Any, Converter.GetDefaultCultureInfo());
            }
            decimal midRate = new decimal(0);
            // The mid rate is the only optional trailing field, so a ten-field quote is accepted
            // and gets a mid rate of 0.
            var midRateText = index < quotePriceData.Length ? quotePriceData[index++] : null;
            if (!string.IsNullOrEmpty(midRateText))
            {
                midRate = decimal.Parse(midRateText, System.Globalization.NumberStyles.Any, Converter.GetDefaultCultureInfo());
            }

            
            RFSQuote quote = new RFSQuote();
            quote.NearLeg = nearLeg;
            quote.CcyPair = QuoteBook.CcyPair;
            quote.TradeType = QuoteBook.TradeType;
            quote.QuoteReferenceId = quoteReferenceId;
            quote.IsBid = isBid;
            // Size mirrors the dealt amount.
            quote.Size = quote.DealtAmount = dealtAmount;
            quote.SettledAmount = settledAmount;
            quote.BaseAmount = baseAmount;
            quote.TermAmount = termAmount;
            quote.Provider = provider;
            quote.SpotRate = spotRate;
            quote.Rate = rate;
            quote.ForwardPoints = forwardPoints;
            quote.MidRate = midRate;
            
            // Near-leg quotes are split by side. Far-leg quotes go into one list regardless of
            // side, for ProcessFarLegQuotes to handle later.
            if (quote.NearLeg)
            {
                if (quote.IsBid)
                    QuoteBook.BidQuotes.Add(quote);
                else
                    QuoteBook.OfferQuotes.Add(quote);
            }
            else    // far leg
            {
                QuoteBook.FarLegQuotes.Add(quote);
            }
        }

        #endregion static functions
        
        #region privates

        /// <summary>
        /// Segment and field separators shared by Parse, CreateQuoteBook and ExtractQuote.
        /// </summary>
        static char[] delimiter = new char[] { '[' };
        static char[] dataSeparator = new char[] { '|' };
        #endregion privates
    }
}
