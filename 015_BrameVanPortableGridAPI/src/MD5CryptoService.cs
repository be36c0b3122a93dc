using System;

using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Base class which implements MD5 algorithm
    /// </summary>
    public abstract class MD5CryptoService
    {
        /// <summary>
        /// Static and settable, so a platform-specific subclass must be assigned before use; it
        /// stays null until then.
        /// </summary>
        public static MD5CryptoService Instance { get; set; }

        /// <summary>
        /// Creates the hash code for the string passed
        /// </summary>
        /// <param name="InputString">String to whch the MD5 alorithm should be applied</param>
        /// <returns>Hash code of the string passed</returns>
        public abstract string GetCryptoDigest(string InputString);
    }
}
