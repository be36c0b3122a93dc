namespace PrineLia.UI
{
    using System.Windows.Input;

    /// <summary>
    /// Watches the keys typed on the connection settings: typing the word CUSTOM (outside the text
    /// fields) reveals the custom host option.
    /// </summary>
    public class NewConnectionEasterEgg
    {
        private static readonly Key[] SEQUENCE = { Key.C, Key.U, Key.S, Key.T, Key.O, Key.M };

        private int matched;

        /// <summary>
        /// Feeds one key; true once the whole sequence has been typed in order. A wrong key
        /// restarts the match (counting the key itself if it starts the sequence).
        /// </summary>
        public bool IsCracked(Key PressedKey)
        {
            if (PressedKey == SEQUENCE[matched])
            {
                matched++;
            }
            else
            {
                matched = PressedKey == SEQUENCE[0] ? 1 : 0;
            }
            if (matched == SEQUENCE.Length)
            {
                matched = 0;
                return true;
            }
            return false;
        }
    }
}
