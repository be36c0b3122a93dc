/*
 * Runs a fixed sequence of migrators that copy settings from a parsed FXPro user options document
 * into a parsed default options document. Load reads that default document back once Run returns.
 */
using System.Xml.Linq;

namespace BrameVan.Common.RefData
{
    public class OptionsMigrationBootstrapper
    {
        private readonly OptionsMigrator[] optionsMigrators;
        private XDocument fxiUserOptionsDoc;
        private XDocument ocxDefOptionsDoc;

        public OptionsMigrationBootstrapper(XDocument FXIUserOptionsXmlDoc, XDocument OCXDefOptionsXmlDoc)
        {
            fxiUserOptionsDoc = FXIUserOptionsXmlDoc;
            ocxDefOptionsDoc = OCXDefOptionsXmlDoc;

            optionsMigrators = new OptionsMigrator[]
            {
                new GeneralOptionsMigrator(),
                new TradingOptionsMigrator(),
                new NotificationOptionsMigrator(),
                new CcyPairOptionsMigrator(),
                new OrderOptionsMigrator()
            };
        }

        /// <summary>
        /// Migrators run in array order, each changing the same two documents.
        /// </summary>
        public void Run()
        {
            foreach (OptionsMigrator optionsMigrator in optionsMigrators)
            {
                optionsMigrator.Migrate(fxiUserOptionsDoc, ocxDefOptionsDoc);
            }
        }
    }
}
