/*
 * Holds two view permissions, one for messages and one for deals, as plain boolean properties; a
 * new instance grants neither until a setter turns it on.
 */
namespace BrameVan.Common.RefData
{
    public class UserPermissions
    {
        bool messagesViewPermission;

        bool dealsViewPermission;

        public UserPermissions()
        {
            messagesViewPermission = false;
            dealsViewPermission = false;
        }

        public bool MessagesViewPermission
        {
            get { return messagesViewPermission; }
            set { messagesViewPermission = value; }
        }

        public bool DealsViewPermission
        {
            get { return dealsViewPermission; }
            set { dealsViewPermission = value; }
        }

    }
}
