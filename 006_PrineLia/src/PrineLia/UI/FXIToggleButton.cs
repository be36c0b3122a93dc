namespace PrineLia.UI
{
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// The program's toggle buttons. The numbered and image variants differ only in the style
    /// their users give them.
    /// </summary>
    public class FXIToggleButton : ToggleButton
    {
    }

    public class FXIToggleButton1 : ToggleButton
    {
    }

    public class FXIToggleButton2 : ToggleButton
    {
    }

    public class FXIToggleTransparentImageButton : ToggleButton
    {
    }

    /// <summary>
    /// Toggle that reads "Yes" while checked and "No" otherwise.
    /// </summary>
    public class FXIYesNoToggleButton : ToggleButton
    {
        public FXIYesNoToggleButton()
        {
            this.Content = "No";
        }

        protected override void OnChecked(System.Windows.RoutedEventArgs e)
        {
            this.Content = "Yes";
            base.OnChecked(e);
        }

        protected override void OnUnchecked(System.Windows.RoutedEventArgs e)
        {
            this.Content = "No";
            base.OnUnchecked(e);
        }
    }

    /// <summary>
    /// Button showing the dealt currency of the pair (its Content); a click swaps it between the
    /// base and the term currency before the users' Click handlers run.
    /// </summary>
    public class FXIDealtCcyPairToggleButton : Telerik.Windows.Controls.RadButton
    {
        private BrameVan.Portable.Finance.CurrencyPair ccyPair;

        /// <summary>
        /// A new pair starts dealt in its base currency.
        /// </summary>
        public BrameVan.Portable.Finance.CurrencyPair CcyPair
        {
            get { return ccyPair; }
            set
            {
                ccyPair = value;
                DealtCcy = value == null ? null : value.BaseCurrency;
            }
        }

        public string DealtCcy
        {
            get { return Content as string; }
            set { Content = value; }
        }

        protected override void OnClick()
        {
            if (ccyPair != null)
                DealtCcy = ccyPair.GetCurrency2(DealtCcy);
            base.OnClick();
        }
    }
}
