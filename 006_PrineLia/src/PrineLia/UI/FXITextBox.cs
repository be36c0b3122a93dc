namespace PrineLia.UI
{
    using System.Windows.Controls;

    /// <summary>
    /// The program's text box; styled through the "FXITextBoxStyle" resource by its users.
    /// </summary>
    public class FXITextBox : TextBox
    {
    }

    /// <summary>
    /// Amount entry box of the ladder rows: remembers the last amount that passed validation, so
    /// an invalid entry can be put back to it.
    /// </summary>
    public class FXIAmountTextBox : FXITextBox
    {
        public string LastSelectedValidAmount { get; set; }
    }
}
