// The stand-in's login reply for users it flags: a forced password change and a pending legal
// agreement, as LoginViewController handles them.
using BrameVan.Common.GridAPI;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using Xunit;

namespace Tests.TradingServer
{
    [Collection("standin")]
    public class LoginFlagsTests
    {
        public LoginFlagsTests(StandInFixture fixture) { }

        // LoginViewController: "LOGIN: changePassword" shows the change-password form; its request
        // sends the old and new password, then the login is repeated with the new one.
        [Fact]
        public void UserFlaggedToChangePasswordChangesItAndLogsInWithTheNewOne()
        {
            var first = StandInFixture.Login("first1", "newtrader");
            Assert.False(first.IsSuccessful);
            Assert.Equal("LOGIN: changePassword", first.ErrorCode);

            var refused = GridAPIClient.Instance.ChangePassword(new ChangePasswordRequest(StandInFixture.Org, "wrong", "second2"));
            Assert.False(refused.IsSuccessful);
            Assert.Equal("ValidationError.Invalid.Password.OldPasswordIncorrect", refused.ErrorCode);
            Assert.True(GridAPIClient.Instance.ChangePassword(new ChangePasswordRequest(StandInFixture.Org, "first1", "second2")).IsSuccessful);

            Assert.True(StandInFixture.Login("second2", "newtrader").IsSuccessful);
            Assert.Equal("LOGIN: AUTHENTICATION_FAILURE", StandInFixture.Login("first1", "newtrader").ErrorCode);
        }

        // LoginViewController.IsClickThroughAgreementRequired, ShowLicenseViewer and the Agree
        // button; MainWindowHelper.LoadModelObjects reads the MiFID users.
        [Fact]
        public void PendingLegalAgreementIsShownAndAccepted()
        {
            var login = StandInFixture.Login("secret2", "agreeing");
            Assert.True(login.IsSuccessful, login.ErrorCode);
            Assert.Equal("False", login.ParameterCollection[FXIConstants.FXI_LEGEL_AGREEMENT_STATUS]);
            Assert.Contains("agreeing", GridAPIClient.Instance.GetLicenseAgreement().LicenseAgreementText);
            Assert.True(GridAPIClient.Instance.UpdateLicenseAgreementStatus());
            Assert.Contains(GridAPIClient.Instance.QueryMifidUsers(), m => m.Id == StandInFixture.User && m.Organization == StandInFixture.Org && m.ExecutingUser);

            Assert.Equal("True", StandInFixture.Login("secret2", "agreeing").ParameterCollection[FXIConstants.FXI_LEGEL_AGREEMENT_STATUS]);
        }
    }
}
