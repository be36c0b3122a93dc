/*
 * Process-wide static store of the signed-in user's name, organization and passwords, which
 * AppFileInfoHelper reads to build per-user file names.
 */
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GlobalData
{
    public class UserInfo
    {
        private static string userName;
        private static string userOrganizationName;
        private static string orgNameForAggregation;
        private static string passWord;
        private static string oneTimePassword;

        public static string UserName
        {
            get => userName;
            set => userName = value;
        }

        public static string UserOrganizationName
        {
            get => userOrganizationName;
            set
            {
                // Each assignment recomputes OrgNameForAggregation as the ConvertToUpper result
                // cut to four characters. So "ABCDEF" gives "ABCD", while shorter or empty values
                // are kept whole.
                userOrganizationName = value;
                orgNameForAggregation = Converter.ConvertToUpper(userOrganizationName);
                if (!string.IsNullOrEmpty(orgNameForAggregation) && orgNameForAggregation.Length > 4)
                {
                    orgNameForAggregation = orgNameForAggregation.Substring(0, 4);
                }
            }
        }

        /// <summary>
        /// Both this property and OrganizationDisplayName return the stored organization name
        /// unchanged.
        /// </summary>
        public static string OrganizationName => userOrganizationName;

        public static string OrganizationDisplayName => userOrganizationName;

        public static string OrgNameForAggregation => orgNameForAggregation;

        public static string Password
        {
            get => passWord;
            set => passWord = value;
        }

        public static string OneTimePassword
        {
            get => oneTimePassword;
            set => oneTimePassword = value;
        }
    }
}
