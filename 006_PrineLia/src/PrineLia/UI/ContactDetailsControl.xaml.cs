using System;
using System.Windows;
using System.Windows.Controls;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Finance;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for ContactDetailsControl.xaml
    /// </summary>
    public partial class ContactDetailsControl : UserControl
    {
        private bool isAfterLogin = false;

        /// <summary>
        /// Constructor
        /// </summary>
        public ContactDetailsControl()
        {
            // The XAML elements must exist before Initialize hooks the e-mail link's Click event,
            // so this call comes first.
            InitializeComponent();
            Initialize();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ContactDetailsControl(bool IsAfterLogin)
        {
            InitializeComponent();
            // Set before Initialize so that any later use of isAfterLogin sees the value passed
            // in.
            isAfterLogin = IsAfterLogin;
            Initialize();
        }

        #region Public methods

        /// <summary>
        /// Populates the controls with supplied support information
        /// </summary>
        public void PopulateControls()
        {
            // Check if SupportDetails instance is valid or not
            if (ApplicationInfo.BrandingConfig.SupportContactDetails == null)
                return;

            // Get the local instance of support details
            SupportDetails supportDetails = ApplicationInfo.BrandingConfig.SupportContactDetails;

            // Populate support mail address
            if (!string.IsNullOrEmpty(supportDetails.SupportEmailID))
            {
                this.tbMailAddress.Text = supportDetails.SupportEmailID;
            }

            // Existing phone texts are cleared only when new regions arrive; with a null or empty
            // list the previous values stay on screen.
            if ((supportDetails.Regions != null) && (supportDetails.Regions.Count > 0))
            {
                // Clear existing values for phone numbers
                ClearPhoneSupportDetails();

                // Populate support phone numbers
                int i = 0;
                // Position in the list, not the region's name, decides which row a region fills.
                foreach (Region region in supportDetails.Regions)
                {
                    // Only the first three regions are shown; index 3 and above fall through to
                    // the default case and are ignored.
                    PopulatePhoneSupportDetails(i, region);
                    i++;
                }
            }

            // Update visibilities and other customizations if user is coming after login
            if (isAfterLogin)
            {
                // Set visibilty of Back to Login button
                this.buttonBackToLogin.Visibility = Visibility.Collapsed;
                // Collapsing the button alone would leave its row's space; zeroing the row and
                // fixing the control height removes the gap.
                row14.Height = new GridLength(0, GridUnitType.Pixel);
                Height = 310;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Method to hook up events
        /// </summary>
        private void Initialize()
        {
            // Hook up the click event for the email address
            linkEmailAddress.Click += OnEmailAddressClicked;
        }

        /// <summary>
        /// Method to populate the control with corresponding phone support information based on Index
        /// </summary>
        /// <param name="Index">Index</param>
        /// <param name="ContactDetails">ContactDetails</param>
        private void PopulatePhoneSupportDetails(int Index, Region ContactDetails)
        {
            // Return if the data is not valid
            if (ContactDetails == null)
                return;

            // A null region still consumes an index, so its row stays empty after the clear.
            switch (Index)
            {
                case 0:
                    // US/Asia Phone numbers
                    this.textBlockUSAsiaPhone.Text = ContactDetails.Name;
                    this.textBlockUSAsiaPhoneNumber.Text = ContactDetails.ContactNumber;
                    break;

                case 1:
                    // UK/Europe Phone numbers
                    this.textBlockUKEuropePhone.Text = ContactDetails.Name;
                    this.textBlockUKEuropePhoneNumber.Text = ContactDetails.ContactNumber;
                    break;

                case 2:
                    // Asia Phone numbers
                    this.textBlockAsiaPhone.Text = ContactDetails.Name;
                    this.textBlockAsiaPhoneNumber.Text = ContactDetails.ContactNumber;
                    break;

                // Regions past the third have no row to fill.
                default:
                    break;
            }
        }

        /// <summary>
        /// Method to clear the control of corresponding phone support information
        /// </summary>
        private void ClearPhoneSupportDetails()
        {
            // Clear US/Asia phone details
            this.textBlockUSAsiaPhone.Text = string.Empty;
            this.textBlockUSAsiaPhoneNumber.Text = string.Empty;

            // Clear UK/Europe phone details
            this.textBlockUKEuropePhone.Text = string.Empty;
            this.textBlockUKEuropePhoneNumber.Text = string.Empty;

            // Clear Asia phone details
            this.textBlockAsiaPhone.Text = string.Empty;
            this.textBlockAsiaPhoneNumber.Text = string.Empty;
        }

        /// <summary>
        /// Gets the Back to Login button
        /// </summary>
        public Button BackToLoginButton
        {
            // Exposed so the host can handle the click; this control never subscribes to it.
            get { return buttonBackToLogin; }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Open a mail composer when clicked on the corresponding link
        /// </summary>
        private void OnEmailAddressClicked(object sender, RoutedEventArgs e)
        {
            // Get the mail address
            string mailAddress = tbMailAddress.Text;

            // Create the MailComposer instance
            MailComposer mailComposer = new MailComposer();

            // Call the method to open the mail composer
            if (isAfterLogin)
                mailComposer.SendMailAfterLogin(mailAddress);
            else
                mailComposer.SendMailBeforeLogin(mailAddress);                
        }

        #endregion
    }
}
