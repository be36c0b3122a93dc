/*
 * WPF toolbar control whose one post-construction step reveals a single button when the global
 * user permissions allow viewing organization orders.
 */
using System.Windows;
using System.Windows.Controls;
using BrameVan.Portable.GlobalData;

namespace PrineLia.UI
{
    public partial class MonitoringViewsToolbar : UserControl
    {
        public MonitoringViewsToolbar()
        {
            InitializeComponent();
        }

        public void InitializePostLogin()
        {
            // When the flag is false, nothing changes here, so the button keeps whatever
            // visibility its markup gives it; this method never hides it.
            if (AppData.UserPermissionsObj.ViewOrdersForOrganization)
            {
                this.buttonOffAllOrg.Visibility = Visibility.Visible;
            }
        }
    }
}
