using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BrameVan.Common.RefData;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Serialization;
using BrameVan.Portable.Utils;
using Newtonsoft.Json.Linq;
using PrineLia;
using Tests.CommonLibs;
using Xunit;

namespace Tests.Program
{
    /// <summary>
    /// The program's start and session jobs below the screens (003): the files it ships, read the
    /// way DealingPageControl.Initialize reads them; the login response reaching AppData and the
    /// permissions; a layout migrated from the older product and saved and read back.
    /// </summary>
    [Collection("commonlibs")]
    public class ProgramTests : RestoresGlobals
    {
        static string Shipped(string RelativePath)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, RelativePath);
        }

        static void Install(string RelativePath, string Target)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Target));
            File.Copy(Shipped(RelativePath), Target, true);
        }

        [Fact]
        public void ShippedConfigurationLoadsAndConnectionSettingsAreSaved()
        {
            Install("Config/BrandingConfig.xml", AppData.BrandingConfigFilePath);
            Install("Config/AppConfig.xml", AppData.AppConfigFilePath);
            Install("Config/ServerConfig.xml", AppData.ConnectionsFilePath);
            Install("System/def_ICCOpt.xml", AppData.SystemDirectory + FXIConstants.DEF_OPTIONS_FILE_NAME);

            var branding = (BrandingConfiguration)SerializationUtils.Instance.DeserializeXML(AppData.BrandingConfigFilePath, typeof(BrandingConfiguration));
            Assert.Equal("Default", branding.Themes.Single().DisplayName);
            Assert.True(File.Exists(Shipped(branding.Themes[0].Path.Replace('\\', '/'))));
            Assert.NotNull(SerializationUtils.Instance.DeserializeXML(AppData.AppConfigFilePath, typeof(ApplicationConfig)) as ApplicationConfig);

            ConnectionProperties.Load(AppData.ConnectionsFilePath);
            Assert.Equal("http://127.0.0.1:8080", ConnectionProperties.Instance.GetHTTPServerURL(), ignoreCase: true);

            Assert.True(Options.Load(true));
            var options = (Options)AppData.OptionsObj;
            Assert.NotNull(options.ICCOptionsObj);
            Assert.NotNull(options.FXIOptionsObj.CommonFXICcyPairOptions);

            // Connection settings: the settings window and the login save them through
            // SaveConnectionProperties, and the next start reads them back.
            ConnectionProperties.Instance.UserName = "trader1";
            SerializationUtils.Instance.SaveConnectionProperties();
            ConnectionProperties.Load(AppData.ConnectionsFilePath);
            Assert.Equal("trader1", ConnectionProperties.Instance.UserName);
        }

        [Fact]
        public void LoginResponseReachesAppDataAndPermissions()
        {
            var response = new LoginResponse(JObject.Parse(
                "{'status':'OK','additionalInfo':{'userPerm':'CDPOS, DTWAP,OCX','adminUrl':'https://127.0.0.1/admin/','broker':'True'}}"));
            Assert.True(response.IsSuccessful);
            var branding = ApplicationInfo.BrandingConfig;
            var productCode = ApplicationInfo.ProductCode;
            ApplicationInfo.BrandingConfig = (BrandingConfiguration)SerializationUtils.Instance.DeserializeXML(Shipped("Config/BrandingConfig.xml"), typeof(BrandingConfiguration));
            // DealingPageControl.InitializeEx: the shipped brand's product code "OCX".
            Assert.Equal("OCX", ApplicationInfo.BrandingConfig.ProductCode);
            ApplicationInfo.ProductCode = ProductCodes.OCX;

            // As LoginViewController.LoginRequestCompleted does on a successful login.
            AppData.Update("http://127.0.0.1:8080", response.ParameterCollection);
            string permissions;
            response.ParameterCollection.TryGetValue(FXIConstants.FXI_USER_PERMISSION, out permissions);
            UserPermissionsController.ProcessPermissions(permissions);

            Assert.Equal("https://127.0.0.1/admin", AppData.AdminPortalURL);
            Assert.True(AppData.IsBrokerOrganization);
            Assert.True(AppData.UserPermissionsObj.ViewPositionsForOrganization);
            Assert.False(AppData.UserPermissionsObj.AllowTWAPOrders);
            // The "OCX" permission turns on advanced trading (DealingPageControl shows its toggle).
            Assert.Equal(OCXTradingModes.StandardNube, AppData.UserPermissionsObj.OCXTradingMode);

            // The next login without those tokens starts from the defaults again.
            UserPermissionsController.ProcessPermissions(null);
            Assert.False(AppData.UserPermissionsObj.ViewPositionsForOrganization);
            Assert.True(AppData.UserPermissionsObj.AllowTWAPOrders);
            ApplicationInfo.BrandingConfig = branding;
            ApplicationInfo.ProductCode = productCode;
        }

        [Fact]
        public void OlderProductLayoutIsMigratedThenSavedAndRestoredFromTheLocalCache()
        {
            string org = UserInfo.UserOrganizationName, user = UserInfo.UserName, server = ServerInfo.ServerName;
            UserInfo.UserOrganizationName = "ORG1";
            UserInfo.UserName = "trader1";
            ServerInfo.ServerName = "127.0.0.1";
            Install("System/DefaultLayout.xml", AppData.SystemDirectory + "DefaultLayout.xml");

            // The older product's layout, as downloaded at login: three pairs on its price view.
            XNamespace def = "http://www.zenvito.com";
            var pairs = new[] { "AUD/USD", "USD/CAD", "EUR/GBP" }.Select(p => new XElement(def + "CcyPairTenor",
                new XElement(def + "CcyPairName", p), new XElement(def + "DealtAmount", "2M"), new XElement(def + "DealtCcy", p.Substring(0, 3))));
            XElement node = new XElement(def + "DisplayedCcyPairTenors", pairs);
            foreach (string name in new[] { "PricesViewLayout", "PricesLayoutList", "Prices", "DealingViews", "ApplicationLayout", "ApplicationLayouts", "ICC" })
            {
                node = new XElement(def + name, node);
            }
            AppData.ConfigFilesDownloaded = new Dictionary<string, string> { { AppFileInfoHelper.GetFXProUserLayoutFileName(), node.ToString() } };

            LayoutManager.RestoreLayout();
            // The old pairs come first, last saved first; default pairs fill the two boards up to
            // four cells each.
            var expected = new[] { "EUR/GBP USD/CAD AUD/USD EUR/USD", "USD/JPY GBP/USD USD/CHF NZD/USD" };
            Assert.Equal(expected, Boards(AppData.Layout));
            Assert.Equal(PanelLinks.GreenYellow, AppData.Layout.DealingViews.OrderEntryLayoutObj.PanelLink);

            // Logout saves the layout; the next start reads it back from the local cache.
            LayoutManager.Save(AppData.Layout);
            AppData.ConfigFilesDownloaded = null;
            AppData.Layout = null;
            LayoutManager.RestoreLayout(true);
            Assert.Equal(expected, Boards(AppData.Layout));
            Assert.Equal("DEFAULT", AppData.Layout.DealingViews.FXTradingWindowContainerLayoutObj.Id);
            UserInfo.UserOrganizationName = org;
            UserInfo.UserName = user;
            ServerInfo.ServerName = server;
        }

        static string[] Boards(ApplicationLayout Layout)
        {
            return Layout.DealingViews.FXTradingWindowContainerLayoutObj.FXTradingWindowLayoutList
                .SelectMany(w => w.ESPTradingWindowLayoutObj.ESPTradingViewsContainerLayoutList)
                .Select(v => string.Join(" ", v.FXBoardLayoutObj.CcyPairTenorList.Select(c => c.CcyPairName))).ToArray();
        }
    }
}
