/*
 * Compares two currency pair option trees, given as XElements whose documents are rooted at
 * FXICcyPairOptions, and collects each mismatch as a numbered tuple of the left and right XML.
 * Equals first checks a fixed set of price and order panel values through CompareXmlNodes. It then
 * pairs up the execution range lists by their abbreviated dealt amount and checks four fields of
 * each pair with the same helper. Both passes append to one list and one counter held by the
 * instance, and Equals reports the trees as alike only when that counter is still zero.
 */
using BrameVan.Portable.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace BrameVan.Common.RefData
{
    /// <summary>
    /// Perform functions like order, execution ranges comparison
    /// and get differences out of that comparison.
    /// </summary>
    public class CCYPairOptionsComparer
    {
        /// <summary>
        /// Each of these paths is compared value for value in both trees; a missing element on
        /// either side throws XmlException from GetElementByXPath.
        /// </summary>
        private readonly string[] identicalXPathsToCompare = 
        { 
            @"/FXICcyPairOptions/PricePanelOptionsObj/BuySellSizes",
            @"/FXICcyPairOptions/PricePanelOptionsObj/PriceTiersSizes",
            @"/FXICcyPairOptions/PricePanelOptionsObj/DefaultSize",
            @"/FXICcyPairOptions/PricePanelOptionsObj/NoEntriesInBook",
            @"/FXICcyPairOptions/PricePanelOptionsObj/AdjustMktRangeForTermCcyTrading",
            @"/FXICcyPairOptions/OrderPanelOptionsObj/DefaultSize",
            @"/FXICcyPairOptions/OrderPanelOptionsObj/MaximumOrderSize",
            @"/FXICcyPairOptions/OrderPanelOptionsObj/DefaultShowSize"
        };

        /// <summary>
        /// Paths inside one execution range list. They are used only after that list has been
        /// re-rooted as its own document, which is why each begins at FXIExecutionRangeList.
        /// </summary>
        private readonly string[] execRangeXPathToCompare = 
        {
            @"/FXIExecutionRangeList/DealtSize/AbbreviatedAmount",
            @"/FXIExecutionRangeList/DealtSize/AbsoluteAmount",
            @"/FXIExecutionRangeList/MarketRange",
            @"/FXIExecutionRangeList/FillAtMarketRange"
        };

        /// <summary>
        /// Selects every execution range list under the price panel; the number of matches on each
        /// side must agree before lists are paired.
        /// </summary>
        private const string execRangeListXPath = @"/FXICcyPairOptions/PricePanelOptionsObj/FXIExecutionRangeList";

        /// <summary>
        /// Store all differences found during comparison.
        /// </summary>
        private List<Tuple<int, string, string>> differences = new List<Tuple<int, string, string>>();

        /// <summary>
        /// Holds no of differences found.
        /// </summary>
        private int diffCounter = 0;

        /// <summary>
        /// This will compare any nodes against passed identical XPaths
        /// and append differences if any to member corresponding member variable.
        /// </summary>
        /// <param name="XPathsToConsider"></param>
        private void CompareXmlNodes(XElement X, XElement Y, string[] XPathsToConsider)
        {
            // Each path is looked up in both trees. An element's Value is the joined text of all
            // its descendants, so container nodes such as size lists compare as one string.
            foreach (string execOption in XPathsToConsider)
            {
                XElement xElem = XmlUtility.GetElementByXPath(X, execOption);
                XElement yElem = XmlUtility.GetElementByXPath(Y, execOption);
                // Only the left value must be non-blank; a blank right value raises no error and
                // is recorded as a difference.
                if (string.IsNullOrWhiteSpace(xElem.Value))
                {
                    throw new NullReferenceException("Element value is null or empty at " + execOption);
                }
                // string.Equals is ordinal and case-sensitive here, so 'true' and 'True' count as
                // different.
                if (!xElem.Value.Equals(yElem.Value))
                {
                    diffCounter++;
                    // The record keeps the full XML of both elements, not just their text, and is
                    // numbered by the running counter it shares with Equals.
                    Tuple<int, string, string> difference = new Tuple<int, string, string>(diffCounter, xElem.ToString(), yElem.ToString());
                    differences.Add(difference);
                }
            }
        }

        /// <summary>
        /// Takes FXI and OCX ccypairoptions as XElements, sets Result to true if the 
        /// CCYPairOptions are alike else false, and returns the differences found.
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <param name="Result"></param>
        public IEnumerable<Tuple<int, string, string>> Equals(XElement X, XElement Y, out bool Result)
        {
            // Neither the differences list nor the counter is cleared, so a second call to Equals
            // on one instance reports the first call's differences again; the trading migrator
            // builds a new comparer for each pair.
            CompareXmlNodes(X, Y, identicalXPathsToCompare);

            // Compare FXIExecutionRange Node 
            XElement[] ccyPairExecRangeListA = X.XPathSelectElements(execRangeListXPath).ToArray();
            XElement[] ccyPairExecRangeListB = Y.XPathSelectElements(execRangeListXPath).ToArray();
            // A count mismatch yields one record holding both counts and skips the per-range
            // checks. For example, two lists on the left and three on the right give
            // Left-FXIExecutionRangeList-Count=2 and Right-FXIExecutionRangeList-Count=3.
            if (ccyPairExecRangeListA.Count() != ccyPairExecRangeListB.Count())
            {
                diffCounter++;
                Tuple<int, string, string> difference = new Tuple<int, string, string>(diffCounter, @"Left-FXIExecutionRangeList-Count=" + ccyPairExecRangeListA.Count(), @"Right-FXIExecutionRangeList-Count=" + ccyPairExecRangeListB.Count());
                differences.Add(difference);
                
            }
            else
            {
                const string XPATH_ABBREVIATEDAMT = @"/FXIExecutionRangeList/DealtSize/AbbreviatedAmount";
                // Ranges are matched by abbreviated amount rather than by position, so lists
                // stored in a different order still pair up.
                for (int i = 0; i < ccyPairExecRangeListA.Count(); i++)
                {
                    // Parsing the list's markup into a new document makes that list the root. The
                    // absolute paths starting at /FXIExecutionRangeList then resolve against this
                    // list alone rather than the whole options tree.
                    XDocument fxiXDoc = XDocument.Parse(ccyPairExecRangeListA[i].ToString());
                    XElement fxiRoot = fxiXDoc.Root;

                    XElement selectedAmtSizeNode = fxiXDoc.XPathSelectElement(XPATH_ABBREVIATEDAMT);
                    // A blank left amount stops the whole comparison with an exception, because
                    // there is nothing to match on.
                    if (string.IsNullOrWhiteSpace(selectedAmtSizeNode.Value))
                    {
                        throw new NullReferenceException("Element value is null or empty at XPath " + XPATH_ABBREVIATEDAMT);
                    }
                    // Takes the DealtSize children of every right-hand list and keeps those whose
                    // AbbreviatedAmount text equals the left amount. It then steps back up to the
                    // owning list; when several lists match, the first in document order is used.
                    var ocxElem = ccyPairExecRangeListB
                        .Elements("DealtSize")
                        .Where(j =>
                        {
                            XElement ocxAmtSizeElem = j.Element("AbbreviatedAmount");
                            return !string.IsNullOrWhiteSpace(ocxAmtSizeElem.Value) && ocxAmtSizeElem.Value.Equals(selectedAmtSizeNode.Value);
                        })
                        .Select(j => j.Parent)
                        .FirstOrDefault();

                    // No right-hand list has this amount, so the miss is recorded and the loop
                    // stops; later left-hand ranges are not compared at all.
                    if (ocxElem == null)
                    {
                        diffCounter++;
                        Tuple<int, string, string> difference = new Tuple<int, string, string>(diffCounter, selectedAmtSizeNode.ToString(), @"This node is not available");
                        differences.Add(difference);
                        break;
                    }

                    // The matched list is re-rooted for the same reason as the left one.
                    XDocument ocxXDoc = XDocument.Parse(ocxElem.ToString());
                    XElement ocxRoot = ocxXDoc.Root;

                    // Differences found in these four fields go into the same list and counter.
                    CompareXmlNodes(fxiRoot, ocxRoot, execRangeXPathToCompare);
                }
            }

            // True only when neither pass on this instance recorded any difference.
            Result = (diffCounter == 0) ? true : false;
            return differences;
        }
    }
}
