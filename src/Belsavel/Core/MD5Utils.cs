/*
 * Hashes a string with MD5 and returns the digest as hex text.
 */
using System.Security.Cryptography;
using System.Text;

namespace Belsavel.Core
{
    public static class MD5Utils
    {
        public static string EncryptString(string value)
        {
            using (MD5 md5 = MD5.Create())
            {
                // Null input is hashed as the empty string instead of throwing.
                byte[] digest = md5.ComputeHash(Encoding.UTF8.GetBytes(value ?? string.Empty));
                StringBuilder hex = new StringBuilder(digest.Length * 2);
                foreach (byte b in digest)
                {
                    // "x2" gives two lowercase hex digits per byte, so the 16-byte digest always
                    // becomes 32 characters.
                    hex.Append(b.ToString("x2"));
                }
                return hex.ToString();
            }
        }
    }
}
