using System.Collections.Generic;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using BrameVan.Portable.GlobalData;

namespace PrineLia.UI
{
    /// <summary>
    /// MiFID panel of the RFS spot/outright and swap tickets: MiFIDControl's fields, plus the
    /// places that take the configuration view's currency-pair and account controls while MiFID
    /// is shown.
    /// </summary>
    public partial class RFSMiFIDControl : UserControl
    {
        public RFSMiFIDControl()
        {
            InitializeComponent();
        }

        public CheckBox CheckBoxMiFID { get { return mifidControl.cbMiFID; } }
        public CheckBox CheckBoxMTF { get { return mifidControl.cbMTF; } }
        public FXIYesNoToggleButton ButtonNPFT { get { return mifidControl.btnNPFT; } }
        public FXIYesNoToggleButton ButtonSecFinance { get { return mifidControl.btnSecFinance; } }
        public FXIComboBox ComboBoxTradingCapacity { get { return mifidControl.comboCapacity; } }
        public RadComboBox ComboBoxInvDecisionMaker { get { return mifidControl.comboInvDecision; } }

        /// <summary>
        /// Loads the drop-downs; the trading capacities are the given list after "None".
        /// </summary>
        public void Initialize(List<string> TakerCapacityList)
        {
            mifidControl.Initialize();
            mifidControl.comboCapacity.Items.Clear();
            mifidControl.comboCapacity.Items.Add("None");
            foreach (string capacity in TakerCapacityList)
            {
                mifidControl.comboCapacity.Items.Add(capacity);
            }
            mifidControl.comboCapacity.SelectedIndex = 0;
        }

        public MifidViewLayout GetLayoutDetails()
        {
            return mifidControl.GetLayoutDetails();
        }

        public void ResoreLayout(MifidViewLayout LayoutObj)
        {
            mifidControl.ResoreLayout(LayoutObj);
        }

        public Dictionary<Control, string> ValidateInputParameters()
        {
            return mifidControl.ValidateInputParameters();
        }

        public void AddCcyPairControl(Control CcyPairControl)
        {
            ccyPairContainer.Content = CcyPairControl;
        }

        /// <summary>
        /// Takes the currency-pair control back out; null when none was handed over.
        /// </summary>
        public Control RemoveCcyPairControl()
        {
            Control control = ccyPairContainer.Content as Control;
            ccyPairContainer.Content = null;
            return control;
        }

        public void AddAccountControl(Control AccountControl)
        {
            accountContainer.Content = AccountControl;
        }

        public Control RemoveAccountControl()
        {
            Control control = accountContainer.Content as Control;
            accountContainer.Content = null;
            return control;
        }
    }
}
