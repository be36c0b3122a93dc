using System.Security.Cryptography;
using System.Text;
using BrameVan.Portable.GridAPI;

namespace BrameVan.Common.GridAPI
{
    /// <summary>
    /// Desktop MD5 digest: the MD5 hash of the UTF-8 text as lower-case hex.
    /// </summary>
    public class CommonMD5CryptoService : MD5CryptoService
    {
        public override string GetCryptoDigest(string InputString)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(InputString ?? string.Empty));
                StringBuilder digest = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    digest.Append(b.ToString("x2"));
                }
                return digest.ToString();
            }
        }
    }
}
