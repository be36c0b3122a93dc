namespace BrameVan.Portable.Utils
{
    /// <summary>
    /// Text lookup service. Instance must be set before GetDisplayText is called.
    /// </summary>
    public abstract class MessageDisplayUtils
    {
        public abstract string GetDisplayText(string ResourceKey);

        /// <summary>
        /// ResourceValueParams fill the placeholders in the looked-up text; callers may also pass
        /// them one by one.
        /// </summary>
        public abstract string GetDisplayText(string ResourceKey, params object[] ResourceValueParams);

        public static MessageDisplayUtils Instance
        {
            get;
            set;
        }
    }
}
