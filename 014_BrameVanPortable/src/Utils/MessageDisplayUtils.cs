namespace BrameVan.Portable.Utils
{
    /// <summary>
    /// Text lookup service. Instance must be set before GetDisplayText is called.
    /// </summary>
    public abstract class MessageDisplayUtils
    {
        public abstract string GetDisplayText(string ResourceKey);

        /// <summary>
        /// ResourceValueParams fill the placeholders in the looked-up text.
        /// </summary>
        public abstract string GetDisplayText(string ResourceKey, object[] ResourceValueParams);

        public static MessageDisplayUtils Instance
        {
            get;
            set;
        }
    }
}
