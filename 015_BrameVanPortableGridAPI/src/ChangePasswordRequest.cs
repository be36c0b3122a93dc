/*
 * Plain data holders for the password change and forgotten password exchanges: a change request
 * fixed at construction, its response, a settable forgot-password request and its response. Only
 * the change-password response alters its input, by mapping one server message to a validation
 * key.
 */
namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// All three values are set once in the constructor and exposed through get-only properties.
    /// </summary>
    public class ChangePasswordRequest
    {
        private string organizationName;

        private string oldPassword;

        private string newPassword;

        public ChangePasswordRequest(string OrgName, string OldPwd, string NewPwd)
        {
            this.organizationName = OrgName;

            this.oldPassword = OldPwd;

            this.newPassword = NewPwd;
        }

        public string OrganizationName
        {
            get { return organizationName; }
        }

        public string OldPassword
        {
            get { return oldPassword; }
        }

        public string NewPassword
        {
            get { return newPassword; }
        }
    }

    /// <summary>
    /// POJO class containing the respnse for the change password request
    /// </summary>
    public class PasswordChangeResponse
    {
        private bool isSuccessful;

        private string errorCode;

        public PasswordChangeResponse(bool Successful, string ErrCode)
        {
            this.isSuccessful = Successful;

            this.errorCode = ErrCode;

            // Exact, case-sensitive match: a server text of Invalid old password becomes
            // ValidationError.Invalid.Password.OldPasswordIncorrect. Any other code, including
            // null, passes through unchanged.
            if (errorCode == "Invalid old password")
            {
                errorCode = "ValidationError.Invalid.Password.OldPasswordIncorrect";
            }
        }

        /// <summary>
        /// Whether the change password request was successful
        /// </summary>
        public bool IsSuccessful
        {
            get
            {
                return isSuccessful;
            }
        }

        /// <summary>
        /// Error code for the response
        /// </summary>
        public string ErrorCode
        {
            get
            {
                return errorCode;
            }
        }

    }

    /// <summary>
    /// Has settable properties, so callers fill it field by field after construction.
    /// </summary>
    public class ForgotPasswordRequest
    {
        public string Organization { get; set; }

        public string User { get; set; }

        public string PasswordAnswer { get; set; }
    }

    /// <summary>
    /// Unlike PasswordChangeResponse, this stores the error code exactly as given, with no mapping.
    /// </summary>
    public class ForgotPasswordResponse
    {
        private bool isSuccessful;

        private string errorCode;

        public ForgotPasswordResponse(bool Successful, string ErrCode)
        {
            isSuccessful = Successful;

            errorCode = ErrCode;
        }

        public bool IsSuccessful
        {
            get { return isSuccessful; }
        }

        public string ErrorCode
        {
            get { return errorCode; }
        }
    }
}
