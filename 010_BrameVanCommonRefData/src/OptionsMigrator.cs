/*
 * Defines the migrator contract and a general migrator. The general migrator copies a fixed list
 * of date, number-format, panel-locking, price-taking and printing settings from the user options
 * document into the default options document, at the same XPath in both.
 */
using System.Xml.Linq;
using BrameVan.Portable.Utils;

namespace BrameVan.Common.RefData
{
    public abstract class OptionsMigrator
    {
        public abstract void Migrate(XDocument FXIUserOptionsDoc, XDocument OCXDefOptionsDoc);
    }

    public class GeneralOptionsMigrator : OptionsMigrator
    {
        /// <summary>
        /// Each path is used as both the source and the target path; adding an entry here migrates
        /// one more element with no other change needed.
        /// </summary>
        private readonly string[] identicalXPaths = new string[]
        {
            "/Options/ICCOptionsObj/DateFormat",
            "/Options/ICCOptionsObj/TimeFormat",
            "/Options/ICCOptionsObj/AmountFormat",
            "/Options/ICCOptionsObj/DecimalIndicator",
            "/Options/ICCOptionsObj/LockTradingPanels",
            "/Options/ICCOptionsObj/DefaultLockingTime",
            "/Options/ICCOptionsObj/PriceTakingOptionsObj/RevertToDefaultSize",
            "/Options/ICCOptionsObj/DisableAutomaticUnitShortcuts",
            "/Options/ICCOptionsObj/AutoPrintDealTicket",
            "/Options/ICCOptionsObj/UseDefaultPrinterForAutoPrint",
            "/Options/ICCOptionsObj/SelectedPrinter"
        };
        
        public override void Migrate(XDocument FXIUserOptionsXmlDoc, XDocument OCXDefOptionsDoc)
        {
            foreach (string xPath in identicalXPaths)
            {
                XmlUtility.CopyData(FXIUserOptionsXmlDoc, OCXDefOptionsDoc, xPath, xPath);
            }
        }
    }
}
