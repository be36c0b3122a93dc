/*
 * Copies the dealt currency-pair cells from a user layout document into the FXBoard views of a
 * default application layout, then pads those views with default pairs. Migrate reads the
 * CcyPairTenor entries from the first tab of the tabbed prices layout, or from the plain prices
 * layout when that tab has none. It gathers every FXBoard container across the default layout's
 * trading windows and clears their cell lists. It then fills the first container with four cells
 * before moving on to the last one. The default layout's containers are changed in place and
 * nothing is returned.
 */
using BrameVan.Common.RefData;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace PrineLia
{
    public class FXBoardMigrator : LayoutMigrator
    {
        /// <summary>
        /// Number of cells put into one FXBoard container before filling moves on; the padded
        /// target total is this value times the container count.
        /// </summary>
        private const int FXBOARD_MAX_COUNT = 4;

        /// <summary>
        /// Matches the cells of only the first tab ([1]) of the tabbed prices layout; this path is
        /// tried before XPATH.
        /// </summary>
        private const string MTAB_XPATH = "/def:ICC/def:ApplicationLayouts"
                                    + "/def:ApplicationLayout/def:DealingViews"
                                    + "/def:TabbedPrices/def:TabbedPricesLayoutList"
                                    + "/def:PricesTabViewLayout/def:Tabs"
                                    + "/def:PricesTabDetails[1]/def:DisplayedCcyPairTenors/def:CcyPairTenor";

        /// <summary>
        /// Cells of the untabbed prices layout, used only when the tabbed path matches nothing.
        /// </summary>
        private const string XPATH = "/def:ICC/def:ApplicationLayouts/def:ApplicationLayout" +
                                             "/def:DealingViews/def:Prices/def:PricesLayoutList/def:PricesViewLayout" +
                                             "/def:DisplayedCcyPairTenors/def:CcyPairTenor";

        /// <summary>
        /// These paths are rooted at CcyPairTenor, so they resolve only against a document whose
        /// root is a single cell, as built inside the loop below.
        /// </summary>
        private const string XPATH_CCY_PAIR_NAME = "/def:CcyPairTenor/def:CcyPairName";
        private const string XPATH_DEALT_AMT = "/def:CcyPairTenor/def:DealtAmount";
        private const string XPATH_DEALT_CCY = "/def:CcyPairTenor/def:DealtCcy";

        public override void Migrate(System.Xml.Linq.XDocument FXIUserLayoutDoc, ApplicationLayout OCXDefAppLayout)
        {
            // Reverse() makes the loop below handle the last cell in the document first.
            XElement[] elements = XmlUtility.GetElementsByXPath(FXIUserLayoutDoc, MTAB_XPATH, XmlNamespaceResolver).Reverse().ToArray();

            if (elements == null || elements.Count() == 0)
            {
                elements = XmlUtility.GetElementsByXPath(FXIUserLayoutDoc, XPATH, XmlNamespaceResolver).Reverse().ToArray();
            }

            List<ESPTradingViewsContainerLayout> defFXBoardViews = new List<ESPTradingViewsContainerLayout>();

            foreach (FXTradingWindowLayout layout in OCXDefAppLayout.DealingViews.FXTradingWindowContainerLayoutObj.FXTradingWindowLayoutList)
            {
                IEnumerable<ESPTradingViewsContainerLayout> views = layout.ESPTradingWindowLayoutObj.ESPTradingViewsContainerLayoutList.Where(x => x.ActiveView == FXIViews.FXBoard);

                if (views != null)
                {
                    foreach (ESPTradingViewsContainerLayout view in views)
                    {
                        defFXBoardViews.Add(view);
                    }
                }
            }

            // At least two FXBoard containers are needed because cells are split between the first
            // and the last one; with fewer, the method logs and leaves the default layout
            // untouched.
            if (defFXBoardViews == null || defFXBoardViews.Count() < 2)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.Error,
                    LogLevels.Level1,
                    "Default FXBoard view is not resolved from OCX Default Application Layout");

                return;
            }

            // When the user layout has no cells, the default containers keep their existing cells
            // and no padding is added.
            if (elements != null && elements.Count() > 0)
            {
                foreach (ESPTradingViewsContainerLayout view in defFXBoardViews)
                {
                    if (view.FXBoardLayoutObj.CcyPairTenorList.Count > 0)
                    {
                        view.FXBoardLayoutObj.CcyPairTenorList.Clear();
                    }
                }

                int count = 0;
                int oldEntryCount = elements.Count();
                // Target total of cells, for example 2 containers × 4 = 8.
                int defaultNewEntryCount = defFXBoardViews.Count() * FXBOARD_MAX_COUNT;
                List<string> ccypairs = new List<string>();

                ESPTradingViewsContainerLayout view1 = defFXBoardViews.FirstOrDefault();

                for (int i = 0; i < elements.Count(); i++)
                {
                    count++;

                    XElement element = elements[i];
                    XDocument doc = XDocument.Parse(element.ToString());

                    string ccypair = XmlUtility.GetElementByXPath(doc, XPATH_CCY_PAIR_NAME, XmlNamespaceResolver).Value;
                    string baseAmount = XmlUtility.GetElementByXPath(doc, XPATH_DEALT_AMT, XmlNamespaceResolver).Value;
                    string dealtCurrency = XmlUtility.GetElementByXPath(doc, XPATH_DEALT_CCY, XmlNamespaceResolver).Value;

                    view1.FXBoardLayoutObj.CcyPairTenorList.Add(new CcyPairTenor()
                    {
                        CcyPairName = ccypair,
                        DealtAmount = baseAmount,
                        DealtCcy = dealtCurrency
                    });

                    ccypairs.Add(ccypair);

                    // Only the first four cells go to the first container. After that, view1 stays
                    // on the last container, so with two containers every cell from the fifth on
                    // lands in the second.
                    if (count == FXBOARD_MAX_COUNT)
                    {
                        count = 0;
                        view1 = defFXBoardViews.LastOrDefault();
                    }
                }

                // New v.1.0.0.300 - Extra copies of CCYPair are added up to 4 CCY Pair Cells
                if (oldEntryCount < defaultNewEntryCount)
                {
                    int newEntryCount = defaultNewEntryCount - oldEntryCount;
                    Options options = AppData.OptionsObj as Options;

                    // Except drops pairs already migrated and also collapses duplicate defaults;
                    // Take may yield fewer than newEntryCount when the defaults run out.
                    IEnumerable<CurrencyPair> currencyPairs = ApplicationLayout.DefaultCcyPairs
                                                            .Except(ccypairs)
                                                            .Take(newEntryCount)
                                                            .Select(i => new CurrencyPair(i));

                    // With 3 migrated cells, newEntryCount is 5, so padding starts on the first
                    // container at count 3, fills its fourth cell, then puts the other four in the
                    // last container. With 6 migrated cells, newEntryCount is 2, and both go into
                    // the last container, which already holds 2.
                    if (newEntryCount > FXBOARD_MAX_COUNT)
                    {
                        view1 = defFXBoardViews.FirstOrDefault();
                        count = view1.FXBoardLayoutObj.CcyPairTenorList.Count;
                    }
                    else
                    {
                        view1 = defFXBoardViews.LastOrDefault();
                        count = view1.FXBoardLayoutObj.CcyPairTenorList.Count;
                    }

                    foreach (CurrencyPair currencypair in currencyPairs)
                    {
                        count++; //start from 1

                        // Padding cells leave the amount empty and deal in the pair's base
                        // currency.
                        view1.FXBoardLayoutObj.CcyPairTenorList.Add(
                            new CcyPairTenor()
                            {
                                CcyPairName = currencypair.Name,
                                DealtAmount = string.Empty,
                                DealtCcy = currencypair.BaseCurrency
                            });

                        if (count == FXBOARD_MAX_COUNT)
                        {
                            count = 0; //restart couting
                            view1 = defFXBoardViews.LastOrDefault();
                        }
                    }
                }
            }
        }
    }
}
