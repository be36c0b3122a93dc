using System.IO;
using System.Linq;
using BrameVan.Portable.GlobalData;
using PrineLia;
using PrineLia.UI;
using Tests.CommonLibs;
using Xunit;

namespace Tests.Trading
{
    /// <summary>
    /// The shipped default layout, read through LayoutManager as a first start does: both trading
    /// windows of the dealing tab (FXTradingWindowContainer restores the columns it has) find an
    /// entry, each ESP board in a cell of its window's grid, with its pairs.
    /// </summary>
    [Collection("commonlibs")]
    public class LayoutTests : RestoresGlobals
    {
        [Fact]
        public void DefaultLayoutRestoresBothTradingWindowsWithTheirPairs()
        {
            string org = UserInfo.UserOrganizationName, user = UserInfo.UserName, server = ServerInfo.ServerName;
            UserInfo.UserOrganizationName = "ORG1";
            UserInfo.UserName = "trader1";
            ServerInfo.ServerName = "127.0.0.1";
            var downloaded = AppData.ConfigFilesDownloaded;
            AppData.ConfigFilesDownloaded = null;
            Directory.CreateDirectory(AppData.SystemDirectory);
            File.Copy(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "System/DefaultLayout.xml"), AppData.SystemDirectory + "DefaultLayout.xml", true);
            try
            {
                LayoutManager.RestoreLayout();

                var windows = AppData.Layout.DealingViews.FXTradingWindowContainerLayoutObj.FXTradingWindowLayoutList;
                Assert.Equal(new[] { 0, 1 }, windows.Select(w => w.ColumnIndex).OrderBy(c => c));
                var boards = windows.OrderBy(w => w.ColumnIndex).Select(w => w.ESPTradingWindowLayoutObj.ESPTradingViewsContainerLayoutList
                    .Single(v => v.RowIndex < ESPTradingWindow.MAX_ROWS && v.ColumnIndex < ESPTradingWindow.MAX_COLUMNS && v.ActiveView == FXIViews.FXBoard))
                    .Select(v => string.Join(" ", v.FXBoardLayoutObj.CcyPairTenorList.Select(p => p.CcyPairName)));
                Assert.Equal(new[] { "EUR/USD USD/JPY GBP/USD USD/CHF", "USD/CAD AUD/USD NZD/USD EUR/JPY" }, boards);
            }
            finally
            {
                AppData.ConfigFilesDownloaded = downloaded;
                UserInfo.UserOrganizationName = org;
                UserInfo.UserName = user;
                ServerInfo.ServerName = server;
            }
        }
    }
}
