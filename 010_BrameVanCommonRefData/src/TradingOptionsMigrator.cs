/*
 * Moves trading options from the user's source document into the target defaults. A few values are
 * copied verbatim, the market order time in force is translated to the target's codes, and
 * per-currency-pair option blocks are merged in. Each source pair block is re-rooted as its own
 * document and compared with CCYPairOptionsComparer. The comparison is against the target's block
 * of the same name or, when there is none, against the target's common defaults. Only a pair that
 * differs is written: it replaces the named block, or it is appended to the target list when the
 * common defaults covered it.
 */
using BrameVan.Portable.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace BrameVan.Common.RefData
{
    /// <summary>
    ///  Migration logic for Global/TradingOptions xml file
    /// </summary>
    public class TradingOptionsMigrator : OptionsMigrator
    {
        private const string MARKET_ORDER_TIF_XPATH = @"/Options/ICCOptionsObj/PriceTakingOptionsObj/MarketOrderTimeInForce";
        private const string CCY_PAIR_NAME_XPATH = @"/FXICcyPairOptions/CcyPairName";
        private const string CCY_PAIR_OPTIONS_XPATH_FX = @"/Options/FXIOptionsObj/CcyPairOptionsList/FXICcyPairOptions";

        private const string CCY_PAIR_OPTIONS_XPATH_OCX = @"/Options/FXIOptionsObj/FXICcyPairOptionsList/FXICcyPairOptions";
        private const string CCY_PAIR_OPTIONS_LIST_XPATH_OCX = @"/Options/FXIOptionsObj/FXICcyPairOptionsList";
        private const string COMMON_CCY_PAIR_OPTIONS_XPATH_OCX = @"/Options/FXIOptionsObj/CommonFXICcyPairOptions";

        private const string CONDITIONAL_XPATH_FORMAT = @"/Options/FXIOptionsObj/FXICcyPairOptionsList/FXICcyPairOptions[CcyPairName='{0}']";
        private readonly string[] identicalXPaths = new string[] 
        { 
            @"/Options/ICCOptionsObj/PriceTakingOptionsObj/GTTForMarketOrder",
            @"/Options/FXIOptionsObj/SingleClickDealing",
            @"/Options/FXIOptionsObj/SelectedCcyPair",
            @"/Options/FXIOptionsObj/FastMarketMultiplier",
            @"/Options/FXIOptionsObj/FastMarketMultiplierOn",
        };

        public TradingOptionsMigrator()
        {
        }

        public override void Migrate(XDocument FXIUserOptionsDoc, XDocument OCXDefOptionsDoc)
        {
            // Each copy overwrites only the text at an identical path in both documents; a missing
            // element throws XmlException.
            foreach (string xPath in identicalXPaths)
            {
                XmlUtility.CopyData(FXIUserOptionsDoc, OCXDefOptionsDoc, xPath, xPath);
            }

            // mapping logic 

            // MarketOrderTimeInForce is mapped to MarketOrderTimeInForce with mapping of values as below 
            // FXI Value     OCX Value
            // GTT             GTD
            // DAY             DO
            // GTC             GTC

            XElement fxiElemMarketOrderTiF = XmlUtility.GetElementByXPath(FXIUserOptionsDoc, MARKET_ORDER_TIF_XPATH);
            XElement ocxElemMarketOrderTiF = XmlUtility.GetElementByXPath(OCXDefOptionsDoc, MARKET_ORDER_TIF_XPATH);

            string fxiValue = fxiElemMarketOrderTiF.Value;
            // A blank source value aborts the migration after the verbatim copies above have
            // already been applied.
            if (string.IsNullOrWhiteSpace(fxiValue))
            {
                throw new NullReferenceException("Element Value is null or empty at XPath " + MARKET_ORDER_TIF_XPATH);
            }

            // Matching is exact and case-sensitive. Any value other than the three listed leaves
            // the target's default untouched, and the log line below then shows the source value
            // next to that default.
            if (fxiValue.Equals("GTT"))
            {
                ocxElemMarketOrderTiF.Value = "GTD";
            }
            else if (fxiValue.Equals("DAY"))
            {
                ocxElemMarketOrderTiF.Value = "DO";
            }
            else if (fxiValue.Equals("GTC"))
            {
                ocxElemMarketOrderTiF.Value = fxiValue;
            }
            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.INFO, "Mapped Time In Force " + fxiValue + "<->" + ocxElemMarketOrderTiF.Value);

            // The query is lazy, so the count below and the loop each run it over the source
            // document.
            IEnumerable<XElement> sourceCcyPairOptions = FXIUserOptionsDoc.XPathSelectElements(CCY_PAIR_OPTIONS_XPATH_FX);
            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.INFO, "FXI CcyPairOptinsList count " + sourceCcyPairOptions.Count());

            foreach (XElement ccyPairElemFX in sourceCcyPairOptions)
            {
                // Deep copy of currency pair option available in FXI user settings
                XDocument xdocCcyPairElemFX = XDocument.Parse(ccyPairElemFX.ToString());
                // Parsing a copy makes the pair block the root, so the comparer's absolute
                // /FXICcyPairOptions paths resolve within this block. This copy is also the
                // element that gets imported later.
                XElement ccyPairOptionsFX = xdocCcyPairElemFX.Root;

                XElement ccypairNameElemFXI = XmlUtility.GetElementByXPath(ccyPairOptionsFX, CCY_PAIR_NAME_XPATH);
                if (string.IsNullOrWhiteSpace(ccypairNameElemFXI.Value))
                {
                    throw new NullReferenceException("Element value is null or empty at XPath " + CCY_PAIR_NAME_XPATH);
                }
                
                // For the name EURUSD this selects FXICcyPairOptions[CcyPairName='EURUSD'] in the
                // target list; the name is placed between single quotes unchanged.
                string conditionalXPath = string.Format(CONDITIONAL_XPATH_FORMAT, ccypairNameElemFXI.Value);

                // Check currency pair option available in OCX
                XElement ccyPairElemOCXAvail = OCXDefOptionsDoc.XPathSelectElement(conditionalXPath);
                // A fresh comparer is created for each pair because a comparer keeps its
                // differences and counter across calls.
                CCYPairOptionsComparer comparer = new CCYPairOptionsComparer();

                if (ccyPairElemOCXAvail == null)
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.INFO, "Comparing against Common Ccy pair options");
                    XElement commonCcyPairOptions = XmlUtility.GetElementByXPath(OCXDefOptionsDoc, COMMON_CCY_PAIR_OPTIONS_XPATH_OCX);
                    // Renaming the tag in the serialized text lets the common block match the
                    // comparer's /FXICcyPairOptions paths. Only the re-rooted copy is compared,
                    // and the target's common node itself is left unchanged.
                    XDocument doc = XDocument.Parse(commonCcyPairOptions.ToString().Replace(@"CommonFXICcyPairOptions", @"FXICcyPairOptions"));
                    XElement root = doc.Root;
                    bool areCcyPairsAlike = false;
                    IEnumerable<Tuple<int, string, string>> diffCcyPairOptions = comparer.Equals(ccyPairOptionsFX, root, out areCcyPairsAlike);

                    // A pair equal to the common defaults is not imported, so the target keeps
                    // relying on those defaults for it.
                    if (!areCcyPairsAlike)
                    {
                        // Import CcyPairOptionsFX(FXI user ccy pair option) into OCX final ccy pair options node
                        XmlUtility.ImportElement(ccyPairOptionsFX, OCXDefOptionsDoc, CCY_PAIR_OPTIONS_LIST_XPATH_OCX);
                        // Each tuple prints as its three items in parentheses, and the tuples are
                        // joined with commas.
                        MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.INFO, "All Differences:" + string.Join(@",", diffCcyPairOptions));
                        MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.INFO, "CcyPair " + ccypairNameElemFXI.Value + " is imported");
                    }
                }
                else
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.INFO, "Comparing against Ccy pair option available in FXICcyPairOptions list");
                    bool areCcyPairsAlike = false;
                    // The comparison runs on a re-rooted copy, while the replacement below acts on
                    // the live target node.
                    XDocument xdocTargetCcyPairElem = XDocument.Parse(ccyPairElemOCXAvail.ToString());
                    XElement targetCcyPairOptions = xdocTargetCcyPairElem.Root;
                    IEnumerable<Tuple<int, string, string>> diffCcyPairOptions = comparer.Equals(ccyPairOptionsFX, targetCcyPairOptions, out areCcyPairsAlike);
                    // ReplaceWith receives the original source element. Because that element
                    // already has a parent, LINQ to XML inserts a copy of it, so the source
                    // document keeps its node.
                    if (!areCcyPairsAlike)
                    {
                        // Replace CcyPairOptionsOCX (ocx default ccy pair option) with CcyPairOptionsFX (FXI user ccy pair option)
                        ccyPairElemOCXAvail.ReplaceWith(ccyPairElemFX);
                        MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.INFO, "All Differences:" + string.Join(@",", diffCcyPairOptions));
                        MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.INFO, "CcyPair " + ccypairNameElemFXI.Value + " is replaced");
                    }
                }
            }
        }
    }
}
