// Stand-in for Microsoft.International.Converters.PinYinConverter.ChineseChar: readings come from the
// kMandarin field of Debian's unicode-data (Unihan_Readings.txt.bz2), read once through bzip2.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Text;

namespace Microsoft.International.Converters.PinYinConverter
{
    public class ChineseChar
    {
        const string UnihanReadings = "/usr/share/unicode/Unihan_Readings.txt.bz2";
        static Dictionary<char, string[]> s_readings;
        static readonly object s_lock = new object();

        readonly ReadOnlyCollection<string> m_pinyins;

        public ChineseChar(char ch)
        {
            string[] readings;
            if (!Readings.TryGetValue(ch, out readings))
            {
                throw new NotSupportedException("not a Chinese character: " + ch);
            }
            m_pinyins = new ReadOnlyCollection<string>(readings);
        }

        /// <summary>Readings in upper case without tone marks, e.g. 强 gives QIANG.</summary>
        public ReadOnlyCollection<string> Pinyins
        {
            get { return m_pinyins; }
        }

        public static bool IsValidChar(char ch)
        {
            return Readings.ContainsKey(ch);
        }

        static Dictionary<char, string[]> Readings
        {
            get
            {
                lock (s_lock)
                {
                    if (s_readings == null)
                    {
                        s_readings = Load();
                    }
                    return s_readings;
                }
            }
        }

        static Dictionary<char, string[]> Load()
        {
            var result = new Dictionary<char, string[]>();
            var psi = new ProcessStartInfo("bzip2", "-dc " + UnihanReadings);
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.StandardOutputEncoding = Encoding.UTF8;
            using (Process p = Process.Start(psi))
            {
                string line;
                while ((line = p.StandardOutput.ReadLine()) != null)
                {
                    // U+5F3A<TAB>kMandarin<TAB>qiáng
                    string[] parts = line.Split('\t');
                    if (parts.Length != 3 || parts[1] != "kMandarin")
                    {
                        continue;
                    }
                    int code = int.Parse(parts[0].Substring(2), NumberStyles.HexNumber);
                    if (code > 0xFFFF)
                    {
                        continue;
                    }
                    string[] readings = parts[2].Split(' ');
                    for (int i = 0; i < readings.Length; i++)
                    {
                        readings[i] = Plain(readings[i]);
                    }
                    result[(char)code] = readings;
                }
                p.WaitForExit();
            }
            return result;
        }

        static string Plain(string reading)
        {
            var sb = new StringBuilder();
            foreach (char c in reading.Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                {
                    sb.Append(c);
                }
            }
            return sb.ToString().ToUpperInvariant();
        }
    }
}
