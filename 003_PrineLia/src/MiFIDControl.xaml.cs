/*
 * Drives a panel of MiFID inputs: two check boxes, two toggle buttons, a trading-capacity combo
 * and an investment-decision-maker combo. Initialize fills both combos, each starting with a
 * "None" entry, and shows the MTF box only when the user may use MTF. Initialize must run before
 * ResoreLayout or Clear, because they search the decision-maker list it builds. GetLayoutDetails
 * copies the inputs into a MifidViewLayout, and ResoreLayout writes one back.
 * ValidateInputParameters maps each control with a missing value to its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using PrineLia.UI;
using Telerik.Windows.Controls;
using BrameVan.Common.RefData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using BrameVan;

namespace PrineLia
{
    /// <summary>
    /// Interaction logic for MiFIDControl.xaml
    /// </summary>
    public partial class MiFIDControl : UserControl
    {
        /// <summary>
        /// Items bound to comboInvDecision. It stays null until Initialize loads it, and
        /// ResoreLayout and Clear search this list rather than the combo.
        /// </summary>
        private List<RadComboBoxItemEx> invDecisionMakerItems = null;
        public MiFIDControl()
        {
            InitializeComponent();
        }
        public void Initialize()
        {
            comboCapacity.Items.Clear();
            // Index 0 is the "None" entry, which ValidateInputParameters treats as no capacity
            // chosen.
            comboCapacity.Items.Add("None");
            List<string> capacityList = RFSUtils.GetMifidTakerCapacityList();
            foreach (string tc in capacityList)
            {
                comboCapacity.Items.Add(tc);
            }
            if (comboCapacity.Items.Count > 0)
                comboCapacity.SelectedIndex = 0;
            LoadInvDecisionMakerDropDown();

            this.cbMTF.Visibility = (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowMTF) ? Visibility.Visible : Visibility.Collapsed;

        }
        public MifidViewLayout GetLayoutDetails()
        {
            MifidViewLayout LayoutObj = new MifidViewLayout();
            LayoutObj.IsMifidEnabled = cbMiFID.IsChecked.Value;
            LayoutObj.MTF = cbMTF.IsChecked.Value;
            // Comparing with true turns an unset (null) toggle state into false.
            LayoutObj.SFT = btnSecFinance.IsChecked == true;
            LayoutObj.NPFT = btnNPFT.IsChecked == true;
            if (comboCapacity.SelectedItem != null)
                LayoutObj.TradingCapacity = comboCapacity.SelectedItem.ToString();
            if (comboInvDecision.SelectedItem != null)
            {
                RadComboBoxItemEx orgObj = comboInvDecision.SelectedItem as RadComboBoxItemEx;
                if (orgObj != null)
                    LayoutObj.InvDecisionMaker =  orgObj.Id;
            }
            return LayoutObj;
        }
        public Dictionary<Control, string> ValidateInputParameters()
        {
            Dictionary<Control, string> uiMessages = new Dictionary<Control, string>();
            // The checks run only when both permissions are granted and both MTF and MiFID are
            // checked. Otherwise the returned dictionary is empty.
            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ShowMifid && BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowMTF)
            {
                if ((cbMTF.IsChecked == true) && (cbMiFID.IsChecked == true))
                {
                    RadComboBoxItemEx orgObj = comboInvDecision.SelectedItem as RadComboBoxItemEx;
                    // Tag holds the same value as Id, so the "None" placeholder is detected here.
                    string invDecMaker = orgObj.Tag;
                    if (invDecMaker == "None")
                    {
                        uiMessages.Add(comboInvDecision, MessageDisplayUtils.Instance.GetDisplayText("ID_INVESTMENT_DECISION_MAKER_MISSING"));
                    }
                    string tradeCap = comboCapacity.SelectedItem.ToString();
                    if (tradeCap == "None")
                    {
                        uiMessages.Add(comboCapacity, MessageDisplayUtils.Instance.GetDisplayText("ID_TRADING_CAPACITY_MISSING"));
                    }

                }
            }
            return uiMessages;
        }
        public void ResoreLayout(MifidViewLayout LayoutObj)
        {
            if (LayoutObj == null)
                return;
            this.cbMiFID.IsChecked = LayoutObj.IsMifidEnabled;
            this.cbMTF.IsChecked = LayoutObj.MTF;
            this.btnSecFinance.IsChecked = LayoutObj.SFT;
            this.btnNPFT.IsChecked = LayoutObj.NPFT;
            // A saved capacity that is no longer in the list is ignored, and the current selection
            // is kept.
            if (comboCapacity.Items.Count != 0 && !string.IsNullOrEmpty(LayoutObj.TradingCapacity) && comboCapacity.Items.Contains(LayoutObj.TradingCapacity))
                comboCapacity.SelectedItem = LayoutObj.TradingCapacity;
            string slectedInvDecisionMaker = LayoutObj.InvDecisionMaker;
            if (string.IsNullOrEmpty(slectedInvDecisionMaker))
            {
                // With no saved maker, the current user name is used instead. It is matched
                // against item Ids below, so the user is preselected only if some entity Id equals
                // that name.
                slectedInvDecisionMaker = BrameVan.Portable.GlobalData.UserInfo.UserName;
            }
            if (invDecisionMakerItems.Count != 0 && !string.IsNullOrEmpty(slectedInvDecisionMaker))
            {
                // If no item matches, the combo keeps whatever it was showing before.
                RadComboBoxItemEx selectInvDec = invDecisionMakerItems.FirstOrDefault(x => x.Id == slectedInvDecisionMaker);
                if (selectInvDec != null)
                {
                    comboInvDecision.SelectedItem = selectInvDec;
                }
            }
        }
        internal void Clear()
        {
            cbMiFID.IsChecked = true;
            cbMTF.IsChecked = true;
            btnNPFT.IsChecked = false;
            btnSecFinance.IsChecked = false;
            comboCapacity.SelectedIndex = 0;
            if (invDecisionMakerItems.Count != 0)
            {
                // Unlike ResoreLayout, this matches the user name against Content, the displayed
                // name. When nothing matches, the "None" entry at index 0 is selected.
                RadComboBoxItemEx selectInvDec = invDecisionMakerItems.FirstOrDefault(x => x.Content == BrameVan.Portable.GlobalData.UserInfo.UserName);
                if (selectInvDec != null)
                {
                    comboInvDecision.SelectedItem = selectInvDec;
                }
                else
                    comboInvDecision.SelectedIndex = 0;
            }
        }
        private void LoadInvDecisionMakerDropDown()
        {
            Options optionsObj = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;
            // Decision makers are fetched for the user's organization, and each becomes one combo
            // item after the leading "None".
            List<MifidEntity> mifidEntities = optionsObj.GetInvestmentDecisionMakers(BrameVan.Portable.GlobalData.UserInfo.UserOrganizationName);
            invDecisionMakerItems = new List<RadComboBoxItemEx>();
            invDecisionMakerItems.Add(new RadComboBoxItemEx()
            {
                Id = "None",
                Content = "None",
                Tag = "None"
            });
            foreach (MifidEntity entity in mifidEntities)
            {
                invDecisionMakerItems.Add(new RadComboBoxItemEx()
                {
                    Id = entity.Id,
                    Content = entity.Name,
                    Tag = entity.Id
                });
            }
            // Binding through ItemsSource lets SelectedItem be set to the same instances held in
            // invDecisionMakerItems. The combo displays Content, while Id and Tag both carry the
            // entity Id.
            comboInvDecision.ItemsSource = invDecisionMakerItems;
            comboInvDecision.DisplayMemberPath = "Content";
            // A freshly loaded list starts on the "None" placeholder.
            comboInvDecision.SelectedItem = invDecisionMakerItems[0];
        }
    }
}
