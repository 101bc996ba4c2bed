/*
 * Turns Chinese text into the first letters of each character's pinyin. Pinyin comes first from
 * DictSpecial, a lazily built table of overrides, and otherwise from the first reading ChineseChar
 * reports. Characters that ChineseChar rejects are kept and upper-cased. The string overload calls
 * the char overload, which calls the out-parameter overload.
 */
using System;
using System.Collections.Generic;
using Microsoft.International.Converters.PinYinConverter;
using System.Reflection;

namespace ZalneNex.Utility
{
    public class JianPin2
    {
        private static Dictionary<char, string> m_dictSpecial = null;
        public static Dictionary<char, string> DictSpecial
        {
            get
            {
                // Built once on first access and cached in the static field, even if loading fails
                // partway, so later reads never reload pinyin.ini.
                if (null == m_dictSpecial)
                {
                    m_dictSpecial = new Dictionary<char, string>();
                    try
                    {
                        m_dictSpecial.Add('其', "QI");
                        m_dictSpecial.Add('虾', "XIA");
                        m_dictSpecial.Add('荠', "JI");
                        m_dictSpecial.Add('家', "JIA");

                        m_dictSpecial.Add('炮', "PAO");
                        m_dictSpecial.Add('红', "HONG");
                        m_dictSpecial.Add('蜗', "WO");
                        m_dictSpecial.Add('塔', "TA");
                        m_dictSpecial.Add('强', "QIANG");

                        // The file's entries are applied after the built-in ones, so a line for
                        // the same character replaces the built-in reading.
                        Ini ini = new Ini(Ini.IniAppPath() + @"pinyin.ini");
                        int nCount = ini.IniReadInt("拼音", "数量", 0);

                        for (int i = 1; i <= nCount; i++)
                        {
                            string strLine = ini.IniReadValue("拼音", i.ToString(), "");
                            if (!string.IsNullOrEmpty(strLine))
                            {
                                // Splits on an ASCII or full-width comma, so "炮, PAO" yields '炮' →
                                // "PAO". A line with two commas, or with more than one character
                                // before the comma, is skipped.
                                string[] arrLine = strLine.Split(',', '，');
                                if (2 == arrLine.Length)
                                {
                                    arrLine[0] = arrLine[0].Trim();
                                    arrLine[1] = arrLine[1].Trim();
                                    if (1 == arrLine[0].Length && arrLine[1].Length > 0)
                                    {
                                        if (m_dictSpecial.ContainsKey(arrLine[0][0]))
                                        {
                                            m_dictSpecial[arrLine[0][0]] = arrLine[1];

                                        }
                                        else
                                        {
                                            m_dictSpecial.Add(arrLine[0][0], arrLine[1]);
                                        }
                                    }
                                }

                            }
                        }
                    }
                    catch (Exception evv)
                    {
                        PublicFunc.ShowExceptionErr(evv, MethodBase.GetCurrentMethod());
                    }
                }
                return JianPin2.m_dictSpecial;
            }
        }
        /// <summary>
        /// 得到简拼
        /// </summary>
        /// <param name="strText"></param>
        /// <returns></returns>
        public static string GetJP(string strText)
        {
            string strRet = "";
            // A null strText throws here; "红a1" gives "H" + "A" + "1" = "HA1".
            foreach (char ch in strText)
            {
                strRet += JianPin2.GetJP(ch);
            }
            return strRet;
        }
        /// <summary>
        /// 得到拼音，返回false：char不是汉字或没拼音，true：得到拼音
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="strJP"></param>
        /// <returns></returns>
        public static bool GetJP(char ch, out string strJP)
        {
            // strJP stays empty whenever false is returned.
            strJP = "";
            if (false == ChineseChar.IsValidChar(ch))
            {
                return false;
            }
            // Overrides take priority over ChineseChar, and for a character with several readings
            // only Pinyins[0] is used.
            if (DictSpecial.ContainsKey(ch))
            {
                strJP = DictSpecial[ch];
                return true;
            }
           ChineseChar  chineseChar = new ChineseChar(ch);
           if (chineseChar.Pinyins.Count > 0)
           {
               strJP = chineseChar.Pinyins[0];
               return true;
           }
            return false;
        }
        /// <summary>
        /// 得到单个汉字的简拼
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public static string GetJP(char ch)
        {
            string strTmp = "";
            if( GetJP(ch,out strTmp))
            {
                return strTmp.Substring(0,1);
            }
            // Non-Chinese characters, and ones with no reading, come back as themselves
            // upper-cased, e.g. 'a' → "A".
            return (new string(ch, 1)).ToUpper();
        }
    }
}
