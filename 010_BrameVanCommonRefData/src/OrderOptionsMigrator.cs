/*
 * Copies order options text from the user's source document into the target. It first copies two
 * trigger values that sit at the same path on both sides, then the done-order clearing flag and
 * its delay, whose target elements carry AutoClear names. Each copy overwrites only the target
 * element's text. A path missing on either side throws XmlException partway through, leaving the
 * earlier copies already applied.
 */
using System.Xml.Linq;
using System.Xml.XPath;

namespace BrameVan.Common.RefData
{
    /// <summary>
    /// Migration logic for Global/OrderOptions.xml file.
    /// </summary>
    public class OrderOptionsMigrator : OptionsMigrator
    {
        private const string xPathClearDoneOrders = @"/Options/ICCOptionsObj/OrderEntryOptionsObj/ClearDoneOrders";
        private const string xPathTargetClearDoneOrders = @"/Options/ICCOptionsObj/OrderEntryOptionsObj/AutoClearDoneOrders";

        private const string xPathTimeToClearDoneOrders = @"/Options/ICCOptionsObj/OrderEntryOptionsObj/TimeToClearDoneOrders";

        private const string xPathTargetTimeToClearDoneOrders = @"/Options/ICCOptionsObj/OrderEntryOptionsObj/TimeToAutoClearDoneOrders";

        private readonly string[] identicalXPaths = new string[] 
        { 
            @"/Options/ICCOptionsObj/OrderExecutionOptionsObj/BuyTrigger",
            @"/Options/ICCOptionsObj/OrderExecutionOptionsObj/SellTrigger",
        };

        public OrderOptionsMigrator()
        {
        }

        public override void Migrate(XDocument FXIUserOptionsDoc, XDocument OCXDefOptionsDoc)
        {
            foreach (string xPath in identicalXPaths)
            {
                // Source and target use the same XPath because these elements sit at identical
                // places in both documents.
                XmlUtility.CopyData(FXIUserOptionsDoc, OCXDefOptionsDoc, xPath, xPath);
            }

            // Migration logic for Clear done orders
            XmlUtility.CopyData(FXIUserOptionsDoc, OCXDefOptionsDoc, xPathClearDoneOrders, xPathTargetClearDoneOrders);

            // Migration logic for Auto Clear done orders
            XmlUtility.CopyData(FXIUserOptionsDoc, OCXDefOptionsDoc, xPathTimeToClearDoneOrders, xPathTargetTimeToClearDoneOrders);
        }
    }
}
