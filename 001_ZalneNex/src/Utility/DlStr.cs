/*
 * Parses separator-delimited lines into key/value dictionaries, taking text either directly or
 * from a file read in the system default encoding. It also converts strings to and from hex text
 * of their UTF-16 little-endian bytes. The string-to-hex direction goes through byteToHexStr, and
 * the reverse goes through strToToHexByte.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace ZalneNex.Utility
{
    public class DlStr
    {
        /// <summary>
        /// load all<key,value> with seperaror chSplit from text-file strFile
        /// </summary>
        /// <param name="strFile"></param>
        /// <param name="chSplit"></param>
        /// <returns></returns>
        public static Dictionary<string, string> ParseLineToKV2(string strFile, char chSplit)
        {
            string strText = File.ReadAllText(strFile, Encoding.Default);
            return ParseLineToKV(strText, chSplit);
        }

        /// <summary>
        /// parse <key,value> sets by one line
        /// </summary>
        /// <param name="strText"></param>
        /// <param name="chSplit"></param>
        /// <returns></returns>
        public static Dictionary<string, string> ParseLineToKV(string strText, char chSplit)
        {
            Dictionary<string, string> info = new Dictionary<string, string>();
            // Both CR and LF split lines and empty entries are dropped, so CRLF endings and blank
            // lines produce nothing.
            string[] lines = strText.Split(new char[2] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in lines)
            {
                string[] kv = line.Split(chSplit);
                // Only the first two fields are used, and the first line with a given key wins.
                // For example, "a=1=2" followed by "a=3" yields a→1. Lines without the separator
                // are skipped.
                if (kv.Length >= 2 && !info.ContainsKey(kv[0]))
                {
                    info.Add(kv[0], kv[1]);
                }
            }
            return info;
        }

        public static Dictionary<string, string> ParseLineToKV(string strText, char chSplit, bool bRemoveEmpty)
        {
            Dictionary<string, string> info = new Dictionary<string, string>();
            string[] lines = strText.Split(new char[2] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in lines)
            {
                string[] kv = line.Split(chSplit);
                if (kv.Length >= 2)
                {
                    // Key and value are trimmed only when bRemoveEmpty is true, but an empty key
                    // is skipped either way. For example, " =x" is kept under key " " unless
                    // trimming is on.
                    if (bRemoveEmpty)
                    {
                        kv[0] = kv[0].Trim();
                        kv[1] = kv[1].Trim();
                    }
                    if (kv[0].Length == 0)
                        continue;
                    if (!info.ContainsKey(kv[0]))
                    {
                        info.Add(kv[0], kv[1]);
                    }
                }
            }
            return info;
        }

        /// <summary>
        /// 字符串转Unicode16进制
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public static string StringToUnicodeHexString(string strData)
        {
            // Encoding.Unicode is UTF-16 little-endian, so "A" becomes bytes 41 00 and then the
            // text "4100".
            byte[] bData = System.Text.Encoding.Unicode.GetBytes(strData);
            return byteToHexStr(bData);
        }

        public static string StringFromUnicodeHexString(string strData)
        {
            byte[] bData = strToToHexByte(strData);
            return System.Text.Encoding.Unicode.GetString(bData);
        }

        public static byte[] strToToHexByte(string hexString)
        {
            // Spaces are stripped first, so "41 00" and "4100" parse to the same two bytes.
            hexString = hexString.Replace(" ", "");
            if ((hexString.Length % 2) != 0)
                hexString += " ";
            byte[] returnBytes = new byte[hexString.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            return returnBytes;
        }

        public static string byteToHexStr(byte[] bytes)
        {
            string returnStr = "";
            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    // Each byte becomes two uppercase hex digits, and a null array gives an empty
                    // string.
                    returnStr += bytes[i].ToString("X2");
                }
            }
            return returnStr;
        }
    }
}
