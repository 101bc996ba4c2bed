using System.Text;
using System.Security.Cryptography;
namespace ZalneNex.Utility
{
    /// <summary>
    /// A sealed class designed to convert string into a MD5 hash text.
    /// </summary>
    public sealed class MD5Hashing
    {
        /// <summary>
        /// A single shared MD5 instance; HashAlgorithm instances are not thread-safe, so each use
        /// holds its lock.
        /// </summary>
        private static MD5 md5 = MD5.Create();

        private MD5Hashing() { }


        /// <summary>
        /// A string hashing function which outputs a MD5 hash of a string.
        /// The default code page used is gb2312
        /// </summary>
        /// <param name="sourceString">The string to be hashed.</param>
        /// <returns>An MD5 hash text.</returns>
        public static string HashString(string sourceString)
        {
            return MD5Hashing.HashString("gb2312", sourceString);
        }


        /// <summary>
        /// A string hashing function which outputs a MD5 hash of a string using the given code page.
        /// </summary>
        /// <param name="codeName">The code page
        /// used to change sourceString to an array of bytes representing
        /// the character set defined by the code page.</param>
        /// <param name="sourceString"></param>
        /// <returns></returns>
        public static string HashString(string codeName, string sourceString)
        {
            // The same text gives different hashes under different code pages, so stored hashes
            // must use the same page every time.
            byte[] stringBytes;
            lock (md5) stringBytes = md5.ComputeHash(Encoding.GetEncoding(codeName).GetBytes(sourceString));

            StringBuilder sb = new StringBuilder();
            for (int counter = 0; counter < stringBytes.Length; counter++)
            {
                sb.Append(stringBytes[counter].ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
