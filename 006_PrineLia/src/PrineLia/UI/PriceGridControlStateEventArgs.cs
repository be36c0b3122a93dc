namespace PrineLia.UI
{
    /// <summary>
    /// Represents the event data for Price Grid Control state event
    /// </summary>
    /// <seealso cref="System.Object" />
    public class PriceGridControlStateEventArgs
    {
        /// <summary>
        /// The new state
        /// </summary>
        private PriceGridControlStates newState;

        /// <summary>
        /// Initializes a new instance of the <see cref="PriceGridControlStateEventArgs"/> class.
        /// </summary>
        /// <param name="StateToggledTo">The state toggled to.</param>
        public PriceGridControlStateEventArgs(PriceGridControlStates StateToggledTo)
        {
            // Stored once and exposed without a setter. Unlike the other event data types here,
            // this class does not derive from EventArgs.
            newState = StateToggledTo;
        }

        /// <summary>
        /// Gets the new state.
        /// </summary>
        /// <value>
        /// The new state.
        /// </value>
        public PriceGridControlStates NewState
        {
            get
            {
                return newState;
            }
        }
    }
}
