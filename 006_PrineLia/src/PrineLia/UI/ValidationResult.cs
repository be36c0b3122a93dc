/*
 * Collects per-control error messages and free-form warnings for a form and presents them in alert
 * windows. Callers fill Errors and Warnings and then call ShowValidationResult, which lists the
 * errors and refocuses the first control when the alert closes. ShowWarnings runs a continuation
 * only on an explicit Yes. OrderValidationResult hides IsValid with a value computed from Errors.
 */
using BrameVan.Portable.Utils;
using BrameVan.Portable.GlobalData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using Telerik.Windows.Controls;

using Colors = System.Windows.Media.Colors;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Input;
namespace PrineLia.UI
{
    public class ValidationResult
    {
        /// <summary>
        /// IsValid starts false, and the only write to it in this class is the false set in
        /// ShowValidationResult.
        /// </summary>
        public ValidationResult()
        {
            IsValid = false;
            Errors = new Dictionary<Control, string>();
            Warnings = new List<string>();
        }

        public void ClearErrorsAndWarnings()
        {
            Errors.Clear();
            Warnings.Clear();
        }

        /// <summary>
        /// Matches the control by dictionary key, so one control holds at most one message.
        /// </summary>
        public bool HasError(Control Control)
        {
            return Errors.Count() > 0 && Errors.Keys.Contains(Control);
        }

        public bool HasError()
        {
            return Errors.Count() > 0;
        }

        /// <summary>
        /// Does nothing when Errors is empty. Otherwise the text is the summary heading, a blank
        /// line, then one error per line. The first key in enumeration order is passed to the
        /// dialog and refocused on close.
        /// </summary>
        public void ShowValidationResult()
        {
            if (Errors.Count > 0)
            {
                Control errorControl = null;
                IsValid = false;
                var sb = new StringBuilder();
                sb.Append(MessageDisplayUtils.Instance.GetDisplayText("ID_ERROR_SUMMARY")).Append("\r\n").Append("\r\n");
                foreach (var pair in Errors)
                {
                    sb.Append(pair.Value);
                    sb.Append("\r\n");

                    if (errorControl == null)
                    {
                        errorControl = pair.Key as Control;
                    }
                }

                FXIAlertWindow fxAlertWindow = new FXIAlertWindow(MessageDisplayUtils.Instance.GetDisplayText("ID_VALIDATION_ERROR_CAPTION"), sb.ToString(), AlertImages.Error);
                fxAlertWindow.Closed += new EventHandler<WindowClosedEventArgs>((obj, args) =>
                {
                    if (errorControl != null)
                    {
                        errorControl.Focus();
                    }
                });
                fxAlertWindow.ShowValidationError(errorControl, ValidationErrorWindowButtons.OK, ValidationErrorWindowButtons.OK);
            }
        }

        /// <summary>
        /// With no warnings the Action is never called, so callers must continue on their own in
        /// that case. No is passed as the default button.
        /// </summary>
        public void ShowWarnings(Action Action)
        {
            if (Warnings.Count > 0)
            {
                var sb = new StringBuilder();
                foreach (string message in Warnings)
                {
                    sb.Append(message);
                    sb.Append("\r\n");
                }

                sb.Append("\r\n").Append(MessageDisplayUtils.Instance.GetDisplayText("ID_WARNING_CONTINUE"));

                FXIAlertWindow fxAlertWindow = new FXIAlertWindow(MessageDisplayUtils.Instance.GetDisplayText("ID_VALIDATION_WARNING_CAPTION"), sb.ToString(), AlertImages.Information);
                fxAlertWindow.Closed += new EventHandler<WindowClosedEventArgs>((obj, args) =>
                {
                    // Only an explicit Yes counts as accepting.
                    if (args.DialogResult == true)
                    {
                        Action();
                    }
                });
                fxAlertWindow.ShowValidationError(null, ValidationErrorWindowButtons.YesNo, ValidationErrorWindowButtons.No);
            }
        }

        /// <summary>
        /// Shows a single error message under the application title, with no close callback and no
        /// focus target.
        /// </summary>
        public static void ShowValidationError(string ErrorMessage)
        {
            FXIAlertWindow fxAlertWindow = new FXIAlertWindow(BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionTitle, ErrorMessage, AlertImages.Error);
            fxAlertWindow.ShowValidationError(null, ValidationErrorWindowButtons.OK, ValidationErrorWindowButtons.OK);
        }

        public bool IsValid
        {
            get;
            set;
        }

        public Dictionary<Control, string> Errors
        {
            get;
            set;
        }

        public List<string> Warnings
        {
            get;
            set;
        }
    }

    public class OrderValidationResult : ValidationResult
    {
        /// <summary>
        /// Being declared with new, this property is used only through an OrderValidationResult
        /// reference; through a ValidationResult reference the stored base property is read
        /// instead.
        /// </summary>
        public new bool IsValid
        {
            get
            {
                // True exactly when Errors is empty; warnings do not affect it.
                return Errors.Count <= 0;
            }
        }
    }
}
