namespace PrineLia.UI
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using BrameVan.Portable.GlobalData;

    /// <summary>
    /// Helpers shared by the views: input error marking (red validation frame and tooltip on a
    /// control), tree search, key binding removal and the term currency rule.
    /// </summary>
    public static class UIHelpers
    {
        /// <summary>
        /// Binds the given property of the element (keeping its value) through a rule that always
        /// passes, so the element has a binding expression that errors can be marked on.
        /// </summary>
        public static void SetValidationBinding(FrameworkElement Element, DependencyProperty Property)
        {
            Binding binding = new Binding("Value");
            binding.Source = new ValidationBindingSource { Value = Element.GetValue(Property) };
            binding.Mode = BindingMode.OneWay;
            binding.ValidationRules.Add(new ControlErrorValidator());
            Element.SetBinding(Property, binding);
        }

        /// <summary>
        /// Marks the element invalid with the message, shown as its tooltip.
        /// </summary>
        public static void SetValidationError(string ErrorMessage, FrameworkElement Element)
        {
            BindingExpression expression = Element.GetBindingExpression(FrameworkElement.TagProperty);
            if (expression == null)
            {
                SetValidationBinding(Element, FrameworkElement.TagProperty);
                expression = Element.GetBindingExpression(FrameworkElement.TagProperty);
            }
            ValidationError validationError = new ValidationError(new ControlErrorValidator(), expression);
            validationError.ErrorContent = ErrorMessage;
            System.Windows.Controls.Validation.MarkInvalid(expression, validationError);
            SetErrorToolTip(Element, ErrorMessage);
        }

        /// <summary>
        /// Removes the error mark and the tooltip set by SetValidationError.
        /// </summary>
        public static void ClearValidationError(FrameworkElement Element)
        {
            if (Element == null)
            {
                return;
            }
            BindingExpression expression = Element.GetBindingExpression(FrameworkElement.TagProperty);
            if (expression != null)
            {
                System.Windows.Controls.Validation.ClearInvalid(expression);
            }
            Element.ToolTip = null;
        }

        public static void SetErrorToolTip(FrameworkElement Element, string ErrorMessage)
        {
            ToolTip toolTip = new ToolTip();
            toolTip.Content = ErrorMessage;
            Style style = Application.Current != null ? Application.Current.Resources["FXIErrorToolTipStyle"] as Style : null;
            if (style != null)
            {
                toolTip.Style = style;
            }
            Element.ToolTip = toolTip;
        }

        /// <summary>
        /// Nearest ancestor of the given type, through the visual tree and, where that ends (windows,
        /// popups, content not shown yet), the logical tree. Null if there is none.
        /// </summary>
        public static T FindParent<T>(DependencyObject Child) where T : DependencyObject
        {
            DependencyObject current = Child;
            while (current != null)
            {
                DependencyObject parent = null;
                if (current is Visual || current is System.Windows.Media.Media3D.Visual3D)
                {
                    parent = VisualTreeHelper.GetParent(current);
                }
                if (parent == null)
                {
                    parent = LogicalTreeHelper.GetParent(current);
                }
                T found = parent as T;
                if (found != null)
                {
                    return found;
                }
                current = parent;
            }
            return null;
        }

        public static void RemoveBinding(InputBindingCollection Bindings, InputBinding Binding)
        {
            if (Bindings != null && Binding != null && Bindings.Contains(Binding))
            {
                Bindings.Remove(Binding);
            }
        }

        /// <summary>
        /// Amounts may be dealt in the term currency of a pair except for metal pairs.
        /// </summary>
        public static bool IsTermCcyTradingAllowed(string CcyPair)
        {
            return !MetalsRepository.IsMetalPair(CcyPair);
        }

        /// <summary>
        /// Holds the value a validation binding keeps on its property.
        /// </summary>
        public class ValidationBindingSource
        {
            public object Value { get; set; }
        }
    }
}
