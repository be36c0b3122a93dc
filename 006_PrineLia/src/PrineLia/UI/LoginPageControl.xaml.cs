/*
 * Hosts a login panel and a contact-details panel inside one transition control, and slides
 * between them while keeping the page-level API pointed at the login panel. Callers drive the
 * login panel through the forwarding methods and the exposed child controls, and show progress or
 * messages through ShowProgress, HideProgress, SetStatusMessage and SetErrorMessage. Those message
 * calls also resize the message row and the login panel to fit the text. A flag set from the
 * transition's status events makes content swaps requested during an animation do nothing.
 * Settings clicks in the login panel are raised again as this page's own event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using Telerik.Windows.Controls.TransitionControl;
using BrameVan.Portable.GlobalData;

namespace PrineLia.UI
{
	public partial class LoginPageControl : UserControl
	{
        /// <summary>
        /// Raised again from the inner login panel's settings click, with this page as the sender.
        /// </summary>
        public event EventHandler SettingsButtonClicked;

		public const int DEFAULT_ROW_HEIGHT = 32;
		public const int CUSTOM_HOST_ROW_HEIGHT = 32;
		public const int LOGIN_BUTTON_ROW_HEIGHT = 48;
		public const double LOGIN_ERROR_MSG_ROW_HEIGHT = 32;
		public const double LOGIN_ERROR_MSG_EXPANDED_ROW_HEIGHT = 48;
		public const double LOGIN_CONTROL_HEIGHT = 360;

		/// <summary>
		/// Both child panels are created once in the constructor and reused, so swapping them back
		/// and forth keeps whatever the user typed.
		/// </summary>
		private LoginControl loginControl;
		private ContactDetailsControl contactDetailsControl;
		private LoginUIModes currentLoginUIMode;
		/// <summary>
		/// Set when a transition starts and cleared on any other status, so it is true only while
		/// the slide is running.
		/// </summary>
		private bool isTransitionInProgress;

		public LoginPageControl()
		{
			InitializeComponent();
            
            // The login panel is created before the handlers that reference it are wired, and it
            // becomes the first content shown.
            loginControl = new LoginControl();
			contactDetailsControl = new ContactDetailsControl();

			transitionControlLogin.TransitionStatusChanged += new EventHandler<TransitionStatusChangedEventArgs>(OnTransitionStatusChanged);
            transitionControlLogin.Content = loginControl;

            loginControl.ContactUsTextBlock.MouseLeftButtonUp += OnContactUsClick;
            loginControl.HelpTextBlock.MouseLeftButtonUp += OnHelpClick;

            contactDetailsControl.BackToLoginButton.Click += OnBackToLoginClick;

            loginControl.SettingsButtonClicked += OnSettingsButtonClicked;
            loginControl.Loaded += OnLoginControlLoaded;

            //Set copyright text
            if (MessageDisplayUtils.Instance!=null)
            {
                textBlockCopyright.Text = MessageDisplayUtils.Instance.GetDisplayText("ID_COPYRIGHT_TEXT");
            }

		}

        public void SetBackgroundImage(ImageBrush BackgroundImageBrush)
        {
            if (BackgroundImageBrush!=null)
            {
                loginPage.Background = BackgroundImageBrush;
            }
        }

        public void SetHost(HostOptions HostOptionSelected, string CustomHostName)
        {
            loginControl.SetHost(HostOptionSelected, CustomHostName);
        }

        public void SetConnectionName(string ConnectionName)
        {
            loginControl.textBlockConnectionName.Text = ConnectionName;
        }

        public void PopulateConnectionDetails(Connection ConnectionDetails)
        {
            loginControl.PopulateConnectionDetails(ConnectionDetails);
        }

        public void ShowStaticPasswordLoginUI()
        {
			loginControl.ShowStaticPasswordLoginUI();
        }

		public void ShowOneTimePasswordLoginUI()
		{
			loginControl.ShowOneTimePasswordLoginUI();
		}

		public void Show2FAuthenicationLoginUI()
		{
			loginControl.Show2FAuthenicationLoginUI();
		}

		public void ShowChangePasswordUI()
		{
			loginControl.ShowChangePasswordUI();
		}

		public void SetStatusMessage(string MessageText)
        {
			// The error text is cleared so that only one of the two message lines shows text at a
			// time.
			loginControl.ErrorMessageTextBlock.Text = string.Empty;
			loginControl.StatusMessageTextBlock.Text = MessageText;
			// The row is resized from the new message's length, so a short or empty status shrinks
			// a row that an earlier long message had expanded.
			SetLoginControlHeight(MessageText);
		}

        public void SetErrorMessage(string MessageText)
        {
			loginControl.StatusMessageTextBlock.Text = string.Empty;
			loginControl.ErrorMessageTextBlock.Text = MessageText;
			SetLoginControlHeight(MessageText);
		  
		    // The keyword check runs only while the password guidelines are visible, which in
		    // practice means the change-password view.
		    if (loginControl.pwdGuideContainer.Visibility == Visibility.Visible)
            {
				string errMsgInvalidPassword = MessageDisplayUtils.Instance.GetDisplayText("ID_PASSWORD_CHANGE_FAILED_ERR_KEYWORD");

                // A plain substring test on the localized keyword, case-sensitive, so any message
                // that contains it expands the guidelines.
                if (MessageText.Contains(errMsgInvalidPassword))
                {
					loginControl.ExpandPasswordGuidelines();
                }
            }
        }

        public void ShowProgress(string StatusText)
        {
            SetStatusMessage(StatusText);

            loginControl.LoginProgressBar.Visibility = System.Windows.Visibility.Visible;

            // Disabling the login panel blocks input into its fields and buttons until
            // HideProgress runs.
            loginControl.IsEnabled = false;
        }

		public void SetAppVersion(string AppVersion)
        {
            loginControl.AppVersionTextBlock.Text = AppVersion;
        }

        public void HideProgress()
        {
            loginControl.IsEnabled = true;
            // Clearing the status with an empty string also takes the message row back to its
            // normal height if a long message had expanded it.
            SetStatusMessage(string.Empty);

            loginControl.LoginProgressBar.Visibility = System.Windows.Visibility.Collapsed;
        }

        #region Login User Control Interactions

		public void SetTransitionControlContent(UserControl userControl)
		{
            //Return if a transition is already in progress
            if(isTransitionInProgress)
                return;

			// Forward moves slide left to right and the return in ResetTransitionControlContent
			// slides right to left, so the two read as opposite directions.
			slideAndZoomTransition.SlideDirection = System.Windows.FlowDirection.LeftToRight;
			// Setting Content starts the animated transition, and its status events update
			// isTransitionInProgress.
			transitionControlLogin.Content = userControl;
		}

		public void ResetTransitionControlContent()
		{
            //Return if a transition is already in progress
            if (isTransitionInProgress)
                return;

			slideAndZoomTransition.SlideDirection = System.Windows.FlowDirection.RightToLeft;
			transitionControlLogin.Content = loginControl;
		}
        	
		public void PopulateSupportDetails()
		{
			contactDetailsControl.PopulateControls();
		}

		private void SetLoginControlHeight(string MessageText)
        {
            // Text over 50 characters gets the taller message row. The height grows only when
            // the row is not already expanded.
            if (MessageText.Length > 50)
            {
				// The check stops a second long message from adding the extra height twice.
				// Example: a 60-character message with the row at 32 sets the row to 48 and
				// changes a panel height H to H - 32 + 48, which is H + 16.
				if (loginControl.rowMessage.Height.Value != LoginPageControl.LOGIN_ERROR_MSG_EXPANDED_ROW_HEIGHT)
				{
					loginControl.rowMessage.Height = new GridLength(LoginPageControl.LOGIN_ERROR_MSG_EXPANDED_ROW_HEIGHT);
					loginControl.Height = loginControl.Height - LoginPageControl.LOGIN_ERROR_MSG_ROW_HEIGHT + LoginPageControl.LOGIN_ERROR_MSG_EXPANDED_ROW_HEIGHT;
				}
			}
            else
            {
                // The reverse step runs only when the row is at the expanded height. It subtracts
                // the same 16, so a long message followed by a short one leaves the panel at its
                // first height.
                if(loginControl.rowMessage.Height.Value == LoginPageControl.LOGIN_ERROR_MSG_EXPANDED_ROW_HEIGHT)
                {
                    loginControl.rowMessage.Height = new GridLength(LoginPageControl.LOGIN_ERROR_MSG_ROW_HEIGHT);
                    loginControl.Height = loginControl.Height - LoginPageControl.LOGIN_ERROR_MSG_EXPANDED_ROW_HEIGHT + LoginPageControl.LOGIN_ERROR_MSG_ROW_HEIGHT;
                }
            }
        }

		/// <summary>
		/// These pass-throughs let the host read input and attach handlers without reaching into
		/// the login panel's own fields.
		/// </summary>
		public TextBox OrgNameTextBox { get { return loginControl.OrgNameTextBox; } }
		public TextBox UserNameTextBox { get { return loginControl.UserNameTextBox; } }
		public PasswordBox PasswordBox { get { return loginControl.PasswordBox; } }
		public PasswordBox OneTimePasswordBox { get { return loginControl.OneTimePasswordBox; } }
		public Button LoginButton { get { return loginControl.LoginButton; } }

		public PasswordBox OldPasswordBox { get { return loginControl.OldPasswordBox; } }
		public PasswordBox NewPasswordBox { get { return loginControl.NewPasswordBox; } }
		public PasswordBox ConfirmPasswordBox { get { return loginControl.ConfirmPasswordBox; } }
		public Button ChangePasswordButton { get { return loginControl.ChangePasswordButton; } }

		public TextBlock ForgotPasswordTextBlock { get { return loginControl.ForgotPasswordTextBlock; } }

		public LoginControl LoginUserControl { get { return loginControl; } }

		#endregion

		#region Event Handlers

		private void OnLoginControlLoaded(object sender, RoutedEventArgs e)
        {
            //Hide the help icon in case of Excel
            if (BrameVan.Portable.GlobalData.ApplicationInfo.ProductCode == BrameVan.Portable.GlobalData.ProductCodes.PRODUCT_FXIPRO_EXCEL)
            {
                // Collapsed frees the help link's layout space rather than only hiding it. The
                // check runs on Loaded, not in the constructor.
                loginControl.HelpTextBlock.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void OnHelpClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Opens the help page through the shell. Any failure is logged and not rethrown,
                // so an unreachable help location leaves the page usable.
                System.Diagnostics.Process.Start(@"file://helpserver.example/shared/Docs/WPF_Online_Help/Help.html");
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception occured while launching help file.", ex);
            }
        }

		private void OnContactUsClick(object sender, MouseButtonEventArgs e)
		{
            // This is dropped with no feedback if a transition is already running, so a click
            // during the slide has no effect.
            SetTransitionControlContent(contactDetailsControl);
		}

		private void OnBackToLoginClick(object sender, RoutedEventArgs e)
		{
            ResetTransitionControlContent();
		}

        private void OnSettingsButtonClicked(object sender, EventArgs e)
        {
            //Notify the parent 
            if (SettingsButtonClicked != null)
                SettingsButtonClicked(this, new EventArgs());
        }

        private void OnTransitionStatusChanged(object sender, TransitionStatusChangedEventArgs e)
        {
            if (e.Status == TransitionStatus.Started)
            {
                isTransitionInProgress = true;
            }
            else
            {
                isTransitionInProgress = false;
            }

            // Focus goes to the new content only after the slide ends, so keyboard input goes to
            // whichever panel is now showing.
            if (e.Status == TransitionStatus.Completed)
            {
                UIElement uiElement = transitionControlLogin.Content as UIElement;
                if (uiElement != null)
                {
                    uiElement.Focus();
                }
            }
        }
		#endregion
	}
}
