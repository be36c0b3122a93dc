/*
 * Fills a read-only panel with a trade's MiFID regulation fields. Populate copies each value into
 * its text block, routing most through helpers that turn null or empty text into N/A and nullable
 * booleans into Yes/No or True/False.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BrameVan.Portable.GridAPI;
using Telerik.Windows.Controls;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for TradeTicketMiFIDDetails.xaml
    /// </summary>
    public partial class TradeTicketMiFIDDetails : UserControl
    {
        /// <summary>
        /// Display words shared by the helpers; N/A stands for a missing value.
        /// </summary>
        private String NOT_APPLICABLE = "N/A";
        private String TRUE = "True";
        private String FALSE = "False";
        private String YES = "Yes";
        private String NO = "No";

        public TradeTicketMiFIDDetails()
        {
            InitializeComponent();
        }

        public void Populate(Trade TradeObj)
        {
            // With no trade or no regulation info the method returns before touching any text
            // block, so earlier values stay on screen.
            if (TradeObj == null || TradeObj.MifidRegulationInfoObj == null)
                return;

            // The UTI and, at the end, the customer account go in as-is, so an empty value shows
            // blank instead of N/A.
            tradeIdControl.textBlockTradeId.Text = TradeObj.UTI;
            textBlockOrderSubmissionTime.Text = GetDisplayValue(TradeObj.MifidRegulationInfoObj.DisplayOrderSubmissiontime);
            textBlockExecutionTime.Text = GetDisplayValue(TradeObj.MifidRegulationInfoObj.DisplayTradeExecutiontime);
            textBlockMTFVenue.Text = GetDisplayValue(TradeObj.MifidRegulationInfoObj.MTFVenue);
            textBlockExecutingOrg.Text = GetDisplayValue(TradeObj.MifidRegulationInfoObj.ExecutingOrg);
            textBlockMakerExecutingFirm.Text = GetDisplayValue(TradeObj.MifidRegulationInfoObj.MakerExecutingFirm);
            // SFT and NPFT are nullable flags shown as Yes or No.
            textBlockSFT.Text = GetDisplayValueYesNo(TradeObj.MifidRegulationInfoObj.SFT);
            textBlockNPFT.Text = GetDisplayValueYesNo(TradeObj.MifidRegulationInfoObj.NPFT);
            textBlockPreTradeWaiver.Text = GetDisplayValue(TradeObj.MifidRegulationInfoObj.PreTradeWaiver);
            textBlockPostTradeDeferral.Text = GetDisplayValue(TradeObj.MifidRegulationInfoObj.PostTradeDeferral);
            textBlockISIN.Text = GetDisplayValue(TradeObj.ISIN);
            textBlockISINFar.Text = GetDisplayValue(TradeObj.FarISIN);
            textBlockBenchmarkMid.Text = GetDisplayValue(TradeObj.DisplayMifidBenchMarkRate);
            textBlockCustomerAccount.Text = TradeObj.CustomerAccount;
        }

        /// <summary>
        /// null gives N/A, false gives No, true gives Yes.
        /// </summary>
        private String GetDisplayValueYesNo(bool? BooleanValue)
        {
            if (BooleanValue == null)
                return NOT_APPLICABLE;

            if (BooleanValue == false)
                return NO;

            return YES;
        }

        /// <summary>
        /// Null or empty text becomes N/A; any other text, even whitespace, passes through.
        /// </summary>
        private String GetDisplayValue(String DisplayText)
        {
            if (String.IsNullOrEmpty(DisplayText))
                return NOT_APPLICABLE;

            return DisplayText;
        }

        /// <summary>
        /// Same three-way mapping as GetDisplayValueYesNo, but worded True or False.
        /// </summary>
        private String GetDisplayValue(bool? BooleanValue)
        {
            if (BooleanValue == null)
                return NOT_APPLICABLE;

            if (BooleanValue == false)
                return FALSE;

            return TRUE;
        }
    }
}
