namespace PrineLia.UI
{
    using System.Windows.Input;
    using Telerik.Windows.Controls;

    /// <summary>
    /// Numeric up/down for points and rates that remembers whether the user changed the value
    /// (typing or stepping), so price updates do not overwrite a user's entry. Callers reset
    /// PriceOverriden when they set the value themselves.
    /// </summary>
    public class FXNumbericUpDownControl : RadNumericUpDown
    {
        public bool PriceOverriden { get; set; }

        /// <summary>
        /// True while the box or one of its parts has the keyboard focus.
        /// </summary>
        public bool IsFocusedEx
        {
            get { return IsKeyboardFocusWithin; }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key != Key.Tab && e.Key != Key.Enter && e.Key != Key.Escape &&
                e.Key != Key.Left && e.Key != Key.Right && e.Key != Key.Home && e.Key != Key.End)
            {
                PriceOverriden = true;
            }
            base.OnPreviewKeyDown(e);
        }
    }
}
