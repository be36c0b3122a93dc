// Dealer side of manual RFQ: a request the stand-in trading server makes for the dealer's org
// (as --manual-rfq does) reaches ManualRFQManager (009) through the GridAPI client, and the dealer
// sends, withdraws or declines a price as ManualRFQStatusView and ManualPricer do.
using System;
using System.Collections.Generic;
using BrameVan.Common.GridAPI;
using BrameVan.Common.OrderManagement;
using BrameVan.Common.RefData;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using Tests.TradingServer;
using Xunit;

namespace Tests.RFS
{
    /// <summary>The dealer (dealer1 of BANK1 in StandInFixture), or another user of BANK1, logged in as LoginViewController does.</summary>
    public abstract class DealerSession : IDisposable
    {
        public const string Dealer = "dealer1", DealerOrg = "BANK1";
        readonly string userName = UserInfo.UserName;
        readonly object refData = AppData.FXIRefDataObj;
        readonly ProductCodes productCode = ApplicationInfo.ProductCode;
        readonly BrandingConfiguration branding = ApplicationInfo.BrandingConfig;

        protected void LogIn(string user = Dealer, string password = "secret2")
        {
            var response = StandInFixture.Login(password, user, DealerOrg);
            Assert.True(response.IsSuccessful, response.ErrorCode);
            UserInfo.UserName = user;
            // The shipped branding, which DealingPageControl.Initialize loads at start.
            ApplicationInfo.BrandingConfig = (BrandingConfiguration)BrameVan.Portable.Serialization.SerializationUtils.Instance.DeserializeXML(
                System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config/BrandingConfig.xml"), typeof(BrandingConfiguration));
            AppData.Update(ConnectionProperties.Instance.GetHTTPServerURL(), response.ParameterCollection);
            string permissions;
            response.ParameterCollection.TryGetValue(FXIConstants.FXI_USER_PERMISSION, out permissions);
            UserPermissionsController.ProcessPermissions(permissions);
        }

        public virtual void Dispose()
        {
            UserPermissionsController.ProcessPermissions(null);
            UserInfo.UserName = userName;
            AppData.FXIRefDataObj = refData;
            ApplicationInfo.ProductCode = productCode;
            ApplicationInfo.BrandingConfig = branding;
        }
    }

    [Collection("standin")]
    public class ManualRFQDealerTests : DealerSession
    {
        readonly StandInFixture fx;
        readonly ManualRFQManager manager = new ManualRFQManager();
        // The requests as the client parses them from the server's pushes, before the repository
        // applies them on the WPF dispatcher (which Mono lacks).
        readonly List<ManualRFQRequest> pushed = new List<ManualRFQRequest>();
        int seen;

        public ManualRFQDealerTests(StandInFixture fixture)
        {
            fx = fixture;
            LogIn();
            Assert.True(AppData.UserPermissionsObj.AllowManualRFQ);
            // The request's rates are read against the reference data, as after login.
            Assert.True(Loader.Load(false));
            FormatterBase.Instance.UpdateFXIRefData();
            GridAPIClient.Instance.ManualRFQUpdatesReceived += OnPushed;
            manager.InitializePostLogin();
        }

        public override void Dispose()
        {
            GridAPIClient.Instance.ManualRFQUpdatesReceived -= OnPushed;
            manager.ReleaseResources();
            base.Dispose();
        }

        void OnPushed(object sender, ManualRFQUpdateEventArgs e)
        {
            lock (pushed) pushed.AddRange(e.ManualRFQUpdateCollection);
        }

        // The request made for the dealer's org, as the manager stores it.
        ManualRFQRequest NewRequest()
        {
            string id = fx.Server.AddManualRfq(DealerOrg + ":EUR/USD:1000000");
            var request = StandInFixture.Wait(() => ManualRFQRepository.Instance.GetRequestById(id));
            Assert.Equal(MRFQRequestStates.NEW, request.State);
            Assert.True(request.IsRatesAvailable);
            return request;
        }

        // The next push of the request in that state.
        ManualRFQRequest Next(ManualRFQRequest request, MRFQRequestStates state)
        {
            return StandInFixture.Wait(() =>
            {
                lock (pushed)
                {
                    int i = pushed.FindIndex(seen, x => x.Id == request.Id && x.State == state);
                    if (i < 0) return null;
                    seen = i + 1;
                    return pushed[i];
                }
            });
        }

        // Send on a new request (notification window, status row): the request is opened for the
        // dealer, then priced at the rates shown.
        [Fact]
        public void SendOnANewRequestQuotesTheShownPrice()
        {
            var request = NewRequest();
            // Edit on its status row opens the pricer: ManualRFQStatusView hands only FXSPOT and
            // FXSWAP requests to the admin viewer.
            Assert.Equal(TradeTypes.Spot, request.TradeType);
            Assert.NotEqual(TradeTypes.FXSPOT, request.TradeType);

            manager.PublishPrice(request.Id);

            var quoted = Next(request, MRFQRequestStates.QUOTED);
            Assert.Equal(Dealer, quoted.Owner);
            Assert.Equal(request.BuyRate.SpotRate, quoted.BuyRate.SpotRate);
            Assert.Equal(request.SellRate.SpotRate, quoted.SellRate.SpotRate);
        }

        // The pricer opens the request and sends a price; the withdraw from the status row takes
        // the price back and lets the request go.
        [Fact]
        public void WithdrawTakesThePriceBackAndReleasesTheRequest()
        {
            var request = NewRequest();
            manager.StartQuoteEdit(request.Id);
            Assert.Equal(Dealer, Next(request, MRFQRequestStates.Submitted).Owner);
            manager.PublishPrice(request.Id);
            Next(request, MRFQRequestStates.BeingPriced);

            manager.WithdrawPrice(request.Id, true);

            Next(request, MRFQRequestStates.PENDING);
            var released = Next(request, MRFQRequestStates.New);
            Assert.Equal("", released.Owner);
            Assert.False(released.IsClosed);
        }

        [Fact]
        public void DeclineClosesTheRequest()
        {
            var request = NewRequest();

            manager.DeclineRequest(request.Id);

            Assert.True(Next(request, MRFQRequestStates.OFF).IsClosed);
        }

        // With MiFID shown, an update whose MiFID details differ reports them to the pricer.
        [Fact]
        public void UpdateWithOtherMifidDetailsReportsThem()
        {
            var request = NewRequest();
            manager.StartQuoteEdit(request.Id);
            var incoming = Next(request, MRFQRequestStates.Submitted);
            incoming.MifidExecutingUser = "dealer2";
            AppData.UserPermissionsObj.ShowMifid = true;

            Assert.Contains(ManualRFQRequest.PROPERTY_MIFID_EXEC_USER, request.Update(incoming));
        }
    }
}
