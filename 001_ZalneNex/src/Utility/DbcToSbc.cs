/*
 * Converts each character of a copied array between full-width and half-width forms; other
 * characters pass through unchanged.
 */
namespace ZalneNex.Utility
{
    /// <summary>
    /// 全角半角转换
    /// </summary>
    public class DbcToSbc
    {
        /// <summary>
        /// 全角转半角
        /// </summary>
        /// <param name="input">任意字符串</param>
        /// <returns>半角字符串</returns>
        public static string ToSBC(string input)
        {
            char[] c = input.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                // The ideographic space 12288 is handled separately because it is not 65248 away
                // from the ASCII space.
                if (c[i] == 12288)
                {
                    c[i] = (char)32;
                    continue;
                }
                // Full-width 65281 to 65374 map to ASCII 33 to 126; for example, full-width zero
                // 65296 minus 65248 gives 48.
                if (c[i] > 65280 && c[i] < 65375)
                    c[i] = (char)(c[i] - 65248);
            }
            return new string(c);
        }

        /// <summary>
        /// 半角转全角
        /// </summary>
        /// <param name="input">任意字符串</param>
        /// <returns>全角字符串</returns>
        public static string ToDBC(string input)
        {
            char[] c = input.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                if (c[i] == 32)
                {
                    c[i] = (char)12288;
                    continue;
                }
                // Printable ASCII 33 to 126 shifts up by 65248, so 65 becomes 65313.
                if (c[i] > 32 && c[i] < 127)
                    c[i] = (char)(c[i] + 65248);
            }
            return new string(c);
        }
    }
}
