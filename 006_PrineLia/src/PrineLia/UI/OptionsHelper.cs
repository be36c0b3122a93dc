/*
 * Helpers for the options screens that fill combo boxes from string lists, set combo box text, and
 * show a validation error before returning focus to the offending text box. ThemeChangeEventArgs
 * carries a theme name. OnClosed refocuses the control held in the static childControl field and
 * then clears that field.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using BrameVan.Portable.Utils;

namespace PrineLia.UI
{
    public class ThemeChangeEventArgs : System.EventArgs
    {
        public ThemeChangeEventArgs(string Theme)
        {
            ThemeName = Theme;
        }

        public string ThemeName
        {
            get;
            private set;
        }
    }

    public class OptionsHelper
    {
        /// <summary>
        /// Static, so every caller and every window close share this one pending control.
        /// </summary>
        private static Control childControl;

        public static void LoadDropDownList(RadComboBox RadComboBoxObj, List<string> Items)
        {
            if (RadComboBoxObj == null) return;
            // A null or empty list returns early, so the combo box keeps its current items instead
            // of being cleared.
            if ((Items == null) || (Items.Count == 0)) return;

            // Clearing first makes a reload replace the items rather than add duplicates.
            RadComboBoxObj.Items.Clear();

            foreach (string val in Items)
            {
                RadComboBoxObj.Items.Add(val);
            }
        }

        public static void LoadDropDownList(FXIComboBox ComboBoxObj, List<string> Items)
        {
            if (ComboBoxObj == null) return;
            if ((Items == null) || (Items.Count == 0)) return;

            ComboBoxObj.Items.Clear();

            foreach (string val in Items)
            {
                ComboBoxObj.Items.Add(val);
            }
        }

        public static void SetComboBoxText(FXIComboBox ComboBoxObj, string TextValue)
        {
            if (ComboBoxObj == null) return;
            if (ComboBoxObj.Items == null) return;
            if (ComboBoxObj.Items.Count == 0) return;
            // With no items or no text, the earlier text stays as it was.
            if (string.IsNullOrEmpty(TextValue)) return;

            ComboBoxObj.Text = TextValue;
        }

        public static void SetFocusToControl(TextBox ChildControl, string ResourceID, object[] ResourceValueParams)
        {
            string strMsgText = MessageDisplayUtils.Instance.GetDisplayText(ResourceID, ResourceValueParams);


            string strMsgCaption = MessageDisplayUtils.Instance.GetDisplayText("ID_VALIDATION_ERROR_CAPTION");
            FXIAlertWindow objAlert = new FXIAlertWindow(strMsgCaption, strMsgText, AlertImages.Error);
            objAlert.ShowValidationError(ChildControl, ValidationErrorWindowButtons.OK, ValidationErrorWindowButtons.OK);

            ChildControl.Focus();
            // Selecting from 0 to the full length highlights all the text, so typing replaces it.
            ChildControl.Select(0, ChildControl.Text.Length);
        }

        private static void OnClosed(object sender, Telerik.Windows.Controls.WindowClosedEventArgs e)
        {
            if (childControl != null)
            {
                childControl.Focus();

                if (childControl is TextBox)
                    ( childControl as TextBox).SelectAll();

                // Resetting the field keeps a later window close from refocusing the same control.
                childControl = null;
            }
        }
    }
}
