/*
 * Applies legacy-layout migrators to a layout object in place. The constructor keeps the parsed
 * legacy document and the target layout and builds the migrator list. Run passes both to each
 * migrator in list order, then sets the order-entry panel link.
 */
using System.Xml.Linq;
using BrameVan.Portable.GlobalData;

namespace PrineLia
{
    public class LayoutMigrationBootstrapper
    {
        private readonly LayoutMigrator[] layoutMigrators;

        private XDocument fxProUserLayoutDoc;

        private ApplicationLayout ocxDefAppLayout;

        public LayoutMigrationBootstrapper(XDocument FXIUserLayoutXmlDoc,
                                           ApplicationLayout OCXDefAppLayout)
        {
            this.fxProUserLayoutDoc = FXIUserLayoutXmlDoc;
            this.ocxDefAppLayout = OCXDefAppLayout;

            this.layoutMigrators = new LayoutMigrator[]
            {
                new FXBoardMigrator(),
            };
        }

        public void Run()
        {
            // Each migrator edits the target directly. The assignment after the loop overrides any
            // panel link they set, and needs DealingViews and OrderEntryLayoutObj to be non-null.
            foreach (var migrator in this.layoutMigrators)
            {
                migrator.Migrate(this.fxProUserLayoutDoc, this.ocxDefAppLayout);
            }

            // Default panelLink of OrderEntry in FXPro is None. since it was not saved.
            this.ocxDefAppLayout.DealingViews.OrderEntryLayoutObj.PanelLink = PanelLinks.GreenYellow;
        }
    }
}
