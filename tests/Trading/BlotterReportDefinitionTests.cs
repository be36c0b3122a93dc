using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using PrineLia;
using Xunit;

namespace Tests.Trading
{
    /// <summary>
    /// The blotters' print report definitions, read as BlotterPrintOptions.GetColumnsFormat reads
    /// them (the method itself takes the WPF grid, which Mono can't load): the embedded resource
    /// of 003's assembly under the name each view helper gives, deserialized as a list of
    /// ColumnFormat. Each names columns of its blotter by UniqueName (a null name would throw in
    /// the method's match).
    /// </summary>
    public class BlotterReportDefinitionTests
    {
        [Theory]
        [InlineData("PrineLia.User_Interface.Blotters.Orders.OrdersReportDefinition.xml", "OrdersView.xaml")]
        [InlineData("PrineLia.User_Interface.Blotters.DoneTrades.DoneTradesReportDefinition.xml", "DoneTradesView.xaml")]
        [InlineData("PrineLia.User_Interface.Blotters.Positions.PositionsReportDefinition.xml", "PositionsView.xaml")]
        [InlineData("BrameVan.App.User_Interface.Blotters.Messages.MessagesReportDefinition.xml", "MessagesView.xaml")]
        public void ReportDefinitionLoadsUnderItsHelpersNameAndNamesItsBlottersColumns(string resourceName, string view)
        {
            var serializer = new XmlSerializer(typeof(List<BlotterPrintOptions.ColumnFormat>));
            List<BlotterPrintOptions.ColumnFormat> columns;
            using (Stream stream = typeof(BlotterPrintOptions).Assembly.GetManifestResourceStream(resourceName))
                columns = (List<BlotterPrintOptions.ColumnFormat>)serializer.Deserialize(stream);

            // The view's columns: UniqueName where set, else x:Name (the grid's fallback).
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            string xaml = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../003_PrineLia/src/UI", view);
            var gridColumns = XDocument.Load(xaml).Descendants().Where(e => e.Name.LocalName == "GridViewDataColumn")
                .Select(e => (string)e.Attribute("UniqueName") ?? (string)e.Attribute(x + "Name"));

            Assert.NotEmpty(columns);
            Assert.Subset(new HashSet<string>(gridColumns), new HashSet<string>(columns.Select(c => c.Name)));
            Assert.Equal(columns.Count, columns.Select(c => c.Name).Distinct().Count());
        }

        // Each bound column's path (template columns have none) is a public property of the row
        // type the blotter's ItemsSource holds: a path the row lacks leaves the cells blank and
        // GetColumnsFormat's property null, which the print's AddDataRows dereferences.
        [Theory]
        [InlineData("OrdersView.xaml", typeof(BrameVan.Common.GridAPI.Order))]
        [InlineData("DoneTradesView.xaml", typeof(BrameVan.Portable.GridAPI.Trade))]
        [InlineData("PositionsView.xaml", typeof(PrineLia.UI.FXPosition))]
        [InlineData("MessagesView.xaml", typeof(AuditMessage))]
        public void EveryColumnBindsAPropertyOfItsBlottersRowType(string view, Type rowType)
        {
            string xaml = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../003_PrineLia/src/UI", view);
            var paths = XDocument.Load(xaml).Descendants().Where(e => e.Name.LocalName == "GridViewDataColumn" && e.Attribute("DataMemberBinding") != null)
                .Select(e => ((string)e.Attribute("DataMemberBinding")).Replace("{Binding", "").Trim(' ', '}')).ToList();

            Assert.NotEmpty(paths);
            Assert.Empty(paths.Where(path => rowType.GetProperty(path) == null));
        }
    }
}
