/*
 * Integer helpers: wrapping a value into a range and deriving a non-negative hash from a string
 * plus user id.
 */
using System.Security.Cryptography;
using System.Text;

namespace Belsavel.Core
{
    public static class MathUtils
    {
        /// <summary>
        /// Wraps into the half-open range [min, max); Wrap(7, 0, 5) gives 2 and Wrap(-1, 0, 5)
        /// gives 4, because C#'s % keeps the sign and the negative remainder is shifted by range.
        /// </summary>
        public static int Wrap(int value, int min, int max)
        {
            int range = max - min;
            // An empty or inverted range has no valid value, so min is returned.
            if (range <= 0)
            {
                return min;
            }
            int offset = (value - min) % range;
            if (offset < 0)
            {
                offset += range;
            }
            return min + offset;
        }

        /// <summary>
        /// The user id is appended as text before hashing, so the same string yields a different
        /// hash per user.
        /// </summary>
        public static int ComputeHash(string hashString, int userId)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] digest = md5.ComputeHash(Encoding.UTF8.GetBytes(hashString + userId));
                // Packs the first four digest bytes big-endian into one int.
                int hash = (digest[0] << 24) | (digest[1] << 16) | (digest[2] << 8) | digest[3];
                // Clearing the sign bit makes the result always between 0 and int.MaxValue.
                return hash & int.MaxValue;
            }
        }
    }
}
