/*
 * Alert window for an order whose submission is pending. It shows a caption and a message built
 * from the order, two regional support contact lines, and a support email link. Clicking the link
 * opens a mailto URI with a prefilled subject and body. Both constructors run Initialize, which
 * loads the XAML, applies styling and wires the OK click and the PreviewClosed event to logging.
 * The virtual getters and logging methods let a subclass change the texts without touching the
 * wiring.
 */
using BrameVan.Common.GridAPI;
using System;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using Telerik.Windows.Controls;

namespace PrineLia.UI
{
    public partial class FXIOrderSubmissionPendingAlertWindow : NotificationWindowBase
    {
        /// <summary>
        /// Null when the parameterless constructor is used. The display message and both log
        /// methods check for that case.
        /// </summary>
        Order orderObj;

        /// <summary>
        /// Does not call PopulateControls, so this class sets no header, message or contact text in
        /// this case.
        /// </summary>
        public FXIOrderSubmissionPendingAlertWindow()
        {
            Initialize();
        }

        public FXIOrderSubmissionPendingAlertWindow(Order OrderObj)
        {
            // Initialize must run first, because InitializeComponent creates the named elements
            // that PopulateControls writes to.
            Initialize();
            this.orderObj = OrderObj;
            PopulateControls();
        }

        protected void PopulateControls()
        {
            this.Header = GetWindowCaption();
            textBlockAlertText.Text = GetDisplayMessage();

            // Each region line is formatted as "Name: number" followed by a line break, so the
            // text ends with a trailing newline.
            StringBuilder sbr = new StringBuilder();
            sbr.Append(SupportInfo.Region1.Name);
            sbr.Append(": ");
            sbr.AppendLine(SupportInfo.Region1.ContactNumber);
            sbr.Append(SupportInfo.Region2.Name);
            sbr.Append(": ");
            sbr.AppendLine(SupportInfo.Region2.ContactNumber);

            textBlockContactSupport.Text = sbr.ToString();
            textBlockEmail.Text = SupportInfo.SupportEmailID;
            // The image is replaced only when the resource is a BitmapImage. Otherwise the source
            // set in Initialize stays.
            BitmapImage info_image = Application.Current.Resources["imageInformation"] as BitmapImage;
            if (info_image != null)
            {
                imageAlert.Source = info_image;
            }
        }

        protected virtual string GetWindowCaption()
        {
            return MessageDisplayUtils.Instance.GetDisplayText("ORDER_SUBMISSION_PENDING_CAPTION");
        }

        protected virtual string GetDisplayMessage()
        {
            if (orderObj == null)
            {
                return string.Empty;
            }

            CurrencyPair objPair = new CurrencyPair(orderObj.CcyPair);
            // The undealt currency is whichever side of the pair is not the dealt currency.
            string strUnDealtCcy = (objPair.BaseCurrency == orderObj.DealtCcy) ? objPair.VariableCurrency : objPair.BaseCurrency;
            OrderSides objOrderSide = orderObj.GetBuySellInDealtCurrency();
            // A BUY in the dealt currency is labelled with the offer text. Any other side is
            // labelled with the bid text.
            string strOrderSide = MessageDisplayUtils.Instance.GetDisplayText(objOrderSide == OrderSides.BUY ? "OFFER_TEXT_PROPER_CASE" : "BID_TEXT_PROPER_CASE");

            // The template receives these arguments in this order: order id, side label, amount,
            // dealt currency, undealt currency. Its placeholders must follow the same order.
            string strMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_SUBMISSION_PENDING_ALERT"
                                                                            , orderObj.OrderId
                                                                            , strOrderSide
                                                                            , orderObj.DisplayOrderAmount
                                                                            , orderObj.DealtCcy
                                                                            , strUnDealtCcy);
            return strMessage;
        }

        /// <summary>
        /// Unlike the on-screen message, the email body uses the client order id and the full
        /// currency pair, with the side label last. It does not check orderObj for null.
        /// </summary>
        protected virtual string GetEmailContent()
        {
            string strOrderSide = MessageDisplayUtils.Instance.GetDisplayText(orderObj.GetBuySellInDealtCurrency() == OrderSides.BUY ? "OFFER_TEXT_PROPER_CASE" : "BID_TEXT_PROPER_CASE");

            string strEmailBodyText = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_SUBMISSION_PENDING_EMAIL_BODY"
                                                                                  , orderObj.ClientOrderId
                                                                                  , orderObj.CcyPair
                                                                                  , orderObj.DisplayOrderAmount
                                                                                  , orderObj.DealtCcy
                                                                                  , strOrderSide);
            return strEmailBodyText;
        }

        /// <summary>
        /// Each resource is read with "as", so a missing or wrongly typed resource yields null
        /// instead of throwing. Any other exception is logged and not rethrown.
        /// </summary>
        public void ApplyTheme()
        {
            try
            {
                this.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;
                this.Style = Application.Current.Resources["AlertWindowStyle"] as System.Windows.Style;

                textBlockHeader.Foreground = Application.Current.Resources["awForeColor"] as System.Windows.Media.Brush;
                textBlockHeader.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;

                textBlockAlertText.Foreground = Application.Current.Resources["awForeColor"] as System.Windows.Media.Brush;
                textBlockAlertText.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;


                textBlockContactSupportHeader.Foreground = Application.Current.Resources["awForeColor"] as System.Windows.Media.Brush;
                textBlockContactSupportHeader.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;

                textBlockContactSupport.Foreground = Application.Current.Resources["awForeColor"] as System.Windows.Media.Brush;
                textBlockContactSupport.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;

                labelEmail.Foreground = Application.Current.Resources["awForeColor"] as System.Windows.Media.Brush;
                labelEmail.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;

                // Only the email text takes the hyperlink colour. Every other text element uses
                // the alert foreground colour.
                textBlockEmail.Foreground = Application.Current.Resources["alertWindowHyperLinkForeColor"] as System.Windows.Media.Brush;
                textBlockEmail.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;

                buttonOK.Style = Application.Current.Resources["FXIButtonStyle"] as System.Windows.Style;
            }
            catch (Exception Ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FXIOrderPendingAlertWindow.ApplyTheme. ", Ex);
            }
        }

        public void ApplySettings()
        {
        }         

        protected virtual void LogMessageOnOKButtonClick()
        {
            // The client order id is logged when an order is present, and an empty id when it is
            // not.
            MessageLogger.Instance.LogMessage(MessageLogTypes.INFORMATION, "User clicked ok button in order submission pending alert window. Client Order Id: " + (orderObj != null ? Convert.ToString(orderObj.ClientOrderId) : string.Empty));
        }

        protected virtual void LogMessageOnWindowClosing()
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.INFORMATION, "Closing order submission pending alert window. Client Order Id: " + (orderObj != null ? Convert.ToString(orderObj.ClientOrderId) : string.Empty));
        }

        public string AlertMessage
        {
            get { return textBlockAlertText.Text; }
        }

        /// <summary>
        /// Close raises PreviewClosed, so one OK click logs both the click message and the closing
        /// message.
        /// </summary>
        protected void OnOKButtonClick(object sender, RoutedEventArgs e)
        {
            LogMessageOnOKButtonClick();
            this.Close();
        }

        /// <summary>
        /// Runs on every close path, not only OK, so closing is always logged.
        /// </summary>
        protected void OnWindowPreviewClosed(object sender, WindowPreviewClosedEventArgs e)
        {
            LogMessageOnWindowClosing();
        }

        /// <summary>
        /// The subject template takes the application title, display version and version, and the
        /// body comes from GetEmailContent. Process.Start passes the mailto URI to the system's
        /// default mail handler, and any failure is logged, not thrown.
        /// </summary>
        private void OnEmailClicked(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                string strEmailSubjectText = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_SUBMISSION_PENDING_EMAIL_SUBJECT", ApplicationInfo.ApplicatiionTitle, ApplicationInfo.DisplayVersion, ApplicationInfo.ApplicatiionVersion);
                string strEmailBodyText = GetEmailContent();

                string mailTo = "mailto:" + textBlockEmail.Text + "?subject=" + strEmailSubjectText + "&body=" + strEmailBodyText;

                Process.Start(mailTo);
            }
            catch (Exception Ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FXIOrderSubmissionPendingAlertWindow:OnEmailClicked", Ex);
            }
        }

        /// <summary>
        /// Shared by both constructors, so each window wires its handlers exactly once.
        /// InitializeComponent must come before any access to a named element.
        /// </summary>
        private void Initialize()
        {
            InitializeComponent();
            imageAlert.Source = Application.Current.Resources["imageInformation"] as BitmapImage;
            this.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;

            this.Style = Application.Current.Resources["AlertWindowStyle"] as System.Windows.Style;

            buttonOK.Click += new RoutedEventHandler(OnOKButtonClick);
            this.PreviewClosed += new EventHandler<WindowPreviewClosedEventArgs>(OnWindowPreviewClosed);
        }
    }
}
