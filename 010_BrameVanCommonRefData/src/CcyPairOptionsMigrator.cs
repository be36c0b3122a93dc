/*
 * Copies the user's alphabetical sort flag and the sorted currency pair names from the source
 * options document into the target. It rebuilds the target's CurrencyPairList so that it holds one
 * string element for each source name, in source order. A path missing on either side throws
 * XmlException from XmlUtility.
 */
using BrameVan.Portable.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;

namespace BrameVan.Common.RefData
{
    /// <summary>
    /// Migration logic for MSTradingOptions/Global/CcyPairOptions.xml file.
    /// </summary>
    public class CcyPairOptionsMigrator : OptionsMigrator
    {
        private const string xPathSortAlphabetically = @"/Options/FXIOptionsObj/SortedCurrencyPairsListObj/SortAlphabetically";
        private const string xPathSortedCcyPairList = @"/Options/FXIOptionsObj/SortedCurrencyPairsListObj/CurrencyPairDetailsList/CurrencyPairName";
        private const string xPathTargetSortAlphabetically = @"/Options/FXIOptionsObj/SortCurrencyPairsAlphabetically";
        private const string xPathTargetCcyPairs = @"/Options/FXIOptionsObj/CurrencyPairList";
        private const string ccyPairElemFormat = @"<CurrencyPairList>{0}</CurrencyPairList>";
        private const string strElemFormat = @"<string>{0}</string>";

        public override void Migrate(XDocument FXIUserOptionsDoc, XDocument OCXDefOptionsDoc)
        {
            XmlUtility.CopyData(FXIUserOptionsDoc, OCXDefOptionsDoc, xPathSortAlphabetically, xPathTargetSortAlphabetically);

            // This will ensure CurrencyList settings will be same as final CCYPairs settings seen in OCX.
            IEnumerable<XElement> sourceCcyPairElements = XmlUtility.GetElementsByXPath(FXIUserOptionsDoc, xPathSortedCcyPairList);
            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.INFO, "Source Sorted CcyPairs Count: " + sourceCcyPairElements.Count());

            StringBuilder strBuilder = new StringBuilder();
            foreach (XElement elem in sourceCcyPairElements)
            {
                // Names are inserted without escaping, so a name containing markup characters such
                // as '<' or '&' makes the parse below throw.
                strBuilder.AppendFormat(CultureInfo.InvariantCulture, strElemFormat, elem.Value);
            }

            // For the pairs EURUSD then USDJPY this yields
            // <CurrencyPairList><string>EURUSD</string><string>USDJPY</string></CurrencyPairList>;
            // with no pairs it is an empty CurrencyPairList.
            string ccyPairsXml = string.Format(CultureInfo.InvariantCulture, ccyPairElemFormat, strBuilder.ToString());
            XElement ccyPairsElement = XElement.Parse(ccyPairsXml);
            // The whole existing target node is replaced, so any pairs it held before are dropped.
            XmlUtility.ReplaceWith(OCXDefOptionsDoc, xPathTargetCcyPairs, ccyPairsElement);
        }
    }
}
