// Jobs that rest on the shipped options and on the stand-in's login reply: an order and an RFS
// price request acknowledged with System/def_ICCOpt.xml loaded (their timestamps are formatted
// with its date and time formats), a forced password change and a pending legal agreement.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using BrameVan.Common.GridAPI;
using BrameVan.Common.OrderManagement;
using BrameVan.Common.RefData;
using BrameVan.Common.RFS;
using BrameVan.Common.Utils;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using Tests.CommonLibs;
using Xunit;

namespace Tests.TradingServer
{
    [Collection("standin")]
    public class LoginAndOptionsTests : RestoresGlobals, IDisposable
    {
        static OrderBookManagerController orderBookManager;
        readonly FormatterBase formatter = FormatterBase.Instance;

        public LoginAndOptionsTests(StandInFixture fixture) { }

        void IDisposable.Dispose()
        {
            Dispose();
            FormatterBase.Instance = formatter;
        }

        // 003/UI/LoginViewController.GetLoginRequest
        static LoginResponse Login(string user, string password)
        {
            var request = new LoginRequest(user, password, StandInFixture.Org);
            request.AuthenticationMode = ConnectionProperties.Instance.AuthenticationMode;
            request.AdditionalInfo = new Dictionary<string, string> { ["APP_VERSION"] = "1.0", ["BRAND"] = "OCX" };
            return GridAPIClient.Instance.Login(request);
        }

        static T Wait<T>(Func<T> probe) where T : class
        {
            var sw = Stopwatch.StartNew();
            T found;
            while ((found = probe()) == null && sw.ElapsedMilliseconds < 15000) Thread.Sleep(50);
            Assert.True(found != null, "nothing arrived within 15 s");
            return found;
        }

        // The shipped options as DealingPageControl.InitializeEx loads them, and the formatting
        // OnModelObjectsLoaded takes from them.
        static void LoginWithShippedOptions()
        {
            TestEnv.Init();
            FormatterBase.Instance = new FormatUtils();
            string target = AppData.SystemDirectory + FXIConstants.DEF_OPTIONS_FILE_NAME;
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "System/def_ICCOpt.xml"), target, true);
            Assert.True(Options.Load(true));
            FormatterBase.Instance.UpdateFormattingInfo();
            Assert.True(Login(StandInFixture.User, StandInFixture.Password).IsSuccessful);
        }

        [Fact]
        public void MarketOrderIsFilledIntoTheOrderBook()
        {
            LoginWithShippedOptions();
            if (orderBookManager == null) orderBookManager = new OrderBookManagerController();
            orderBookManager.InitializePostLogin();
            var request = new OrderRequest
            {
                ClientOrderId = "LO" + DateTime.UtcNow.Ticks, CcyPair = "EUR/USD", DealtCcy = "EUR", BuySell = OrderSides.BUY, OrderAmount = 1000000m,
                OrderType = OrderTypes.Market, PureMarketOrder = true, TimeInForce = OrderExpiryTypes.IOC, CustomerOrg = StandInFixture.Org,
                CustomerId = StandInFixture.User, CustomerAccount = StandInFixture.Org + "-LE", TradeChannel = "DNET/ESP"
            };
            orderBookManager.SubmitOrder(request);
            Order order = Wait(() => OrderBook.ESPOrderBookInstance.GetOrderByClientOrderId(request.ClientOrderId));
            Wait(() => order.OrderState == OrderStates.Filled ? order : null);
            Assert.Equal(1000000m, order.FilledAmount);
            Assert.NotEqual(string.Empty, order.DisplayTimeSubmitted);
        }

        [Fact]
        public void RfsPriceRequestIsAcknowledged()
        {
            LoginWithShippedOptions();
            var manager = RFSRequestManager.Instance;
            manager.InitializePostLogin();
            var updates = new ConcurrentQueue<RFSRequest>();
            EventHandler<RFSRequestUpdateEventArgs> onUpdate = (s, e) => updates.Enqueue(e.RFSRequestObj);
            manager.RFSRequestUpdated += onUpdate;
            string view = "LO" + DateTime.UtcNow.Ticks;
            try
            {
                manager.SendRFSPriceRequest(new RFSPriceRequest
                {
                    ViewId = view, CcyPair = "EUR/USD", DealtCcy = "EUR", DealtAmount = 1000000m, Expiry = 30, Tenor = "SPOT",
                    TradeSide = RFSTradeSides.TwoWay, PriceType = TradeTypes.Spot, Organization = StandInFixture.Org, Channel = "OCX/DT/RFS/SP"
                });
                var active = Wait(() => updates.FirstOrDefault(r => r.ViewId == view && r.RequestState == RFSRequestStates.Active));
                Assert.NotEqual(DateTime.MinValue, active.TimeStamp);
            }
            finally
            {
                manager.RFSRequestUpdated -= onUpdate;
                manager.CancelRFSPrice(view);
            }
        }

        // LoginViewController: "LOGIN: changePassword" shows the change-password form; its request
        // sends the old and new password, then the login is repeated with the new one.
        [Fact]
        public void UserFlaggedToChangePasswordChangesItAndLogsInWithTheNewOne()
        {
            var first = Login("newtrader", "first1");
            Assert.False(first.IsSuccessful);
            Assert.Equal("LOGIN: changePassword", first.ErrorCode);

            var refused = GridAPIClient.Instance.ChangePassword(new ChangePasswordRequest(StandInFixture.Org, "wrong", "second2"));
            Assert.False(refused.IsSuccessful);
            Assert.Equal("ValidationError.Invalid.Password.OldPasswordIncorrect", refused.ErrorCode);
            Assert.True(GridAPIClient.Instance.ChangePassword(new ChangePasswordRequest(StandInFixture.Org, "first1", "second2")).IsSuccessful);

            Assert.True(Login("newtrader", "second2").IsSuccessful);
            Assert.Equal("LOGIN: AUTHENTICATION_FAILURE", Login("newtrader", "first1").ErrorCode);
        }

        // LoginViewController.IsClickThroughAgreementRequired, ShowLicenseViewer and the Agree
        // button; MainWindowHelper.LoadModelObjects reads the MiFID users.
        [Fact]
        public void PendingLegalAgreementIsShownAndAccepted()
        {
            var login = Login("agreeing", "secret2");
            Assert.True(login.IsSuccessful, login.ErrorCode);
            Assert.Equal("False", login.ParameterCollection[FXIConstants.FXI_LEGEL_AGREEMENT_STATUS]);
            Assert.Contains("agreeing", GridAPIClient.Instance.GetLicenseAgreement().LicenseAgreementText);
            Assert.True(GridAPIClient.Instance.UpdateLicenseAgreementStatus());
            Assert.Contains(GridAPIClient.Instance.QueryMifidUsers(), m => m.Id == StandInFixture.User && m.Organization == StandInFixture.Org && m.ExecutingUser);

            Assert.Equal("True", Login("agreeing", "secret2").ParameterCollection[FXIConstants.FXI_LEGEL_AGREEMENT_STATUS]);
        }
    }
}
