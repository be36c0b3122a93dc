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
    /// Button showing the dealt currency of the pair; its users swap Content between the base and
    /// the term currency on each click.
    /// </summary>
    public class FXIDealtCcyPairToggleButton : Telerik.Windows.Controls.RadButton
    {
    }
}
