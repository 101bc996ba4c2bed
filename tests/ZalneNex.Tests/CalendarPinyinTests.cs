/*
 * Checks the lunar-calendar and pinyin helpers against fixed dates, the framework's
 * ChineseLunisolarCalendar and a pinyin.ini written into the app folder. The first test covers
 * lunar day names and the stem-branch pairs of year, day and hour. The second compares
 * lunisolar-to-Gregorian conversion with the framework calendar for every month of 1901..2050. The
 * third checks initial-letter codes with an override file.
 */
using System;
using System.IO;
using Xunit;
using ZalneNex.Utility;
using ZalneNex.Utility.ChineseCalender;

namespace ZalneNex.Tests
{
    public class CalendarPinyinTests
    {
        [Fact]
        public void LunarDateAndStemsAndBranches()
        {
            var d = new THQDate(2024, 2, 10);
            Assert.Equal("正月初一", d.CNDate);
            Assert.Equal("甲辰", d.YearGan.Name + d.YearZhi.Name);
            var d2 = new THQDate(2000, 2, 5, 12, 0, 0);
            Assert.Equal("庚辰", d2.YearGan.Name + d2.YearZhi.Name);
            Assert.Equal("癸巳", d2.DayGan.Name + d2.DayZhi.Name);
            Assert.Equal("午", d2.TimeZhi.Name);
            // Past the table (2051) the year is counted from 1 January instead of searching forever.
            Assert.True(System.Threading.Tasks.Task.Run(() => new THQDate(2050, 12, 31, 23, 0, 0).YearGan).Wait(10000));
            Assert.Contains("农历 正月初一", THQDate.ShowFullString2(new DateTime(2024, 2, 10)));
            // IncDZ wraps around the twelve branches: one past dzHai is dzZi, and -14 is two steps
            // back from dzZi (14 mod 12 = 2), landing on dzXu.
            Assert.Equal(etDiZhi.dzZi, TDiZhi.IncDZ(etDiZhi.dzHai, 1));
            Assert.Equal(etDiZhi.dzXu, TDiZhi.IncDZ(etDiZhi.dzZi, -14));
        }

        [Fact]
        public void LunisolarConversionSkipsTheLeapMonthAndValidates()
        {
            Assert.Equal(new DateTime(2024, 2, 10), THQDate.GetLunisolarDate(2024, 1, 1));
            // 2023 has a leap second month, so its third month is the calendar's fourth.
            Assert.Equal(new DateTime(2023, 4, 20), THQDate.GetLunisolarDate(2023, 3, 1));
            Assert.Equal(new DateTime(2001, 6, 21), THQDate.GetLunisolarDate(2001, 5, 1));
            // Every leap month of the table's years (1901..2050, as CnData) is the one the calendar has.
            var cal = new System.Globalization.ChineseLunisolarCalendar();
            for (int y = 1901; y <= 2050; y++)
            {
                // The framework counts a leap month as a month of its own, so months at or after
                // it shift up one; for 2023 GetLeapMonth gives 3, so month 3 maps to calendar
                // month 4.
                int leap = cal.GetLeapMonth(y);
                for (int m = 1; m <= 12; m++)
                    Assert.Equal(cal.ToDateTime(y, leap > 0 && m >= leap ? m + 1 : m, 1, 0, 0, 0, 0), THQDate.GetLunisolarDate(y, m, 1));
            }
            Assert.Equal(DateTime.MinValue, THQDate.GetLunisolarDate(2024, 13, 1));
            Assert.False(THQDate.ValidateDate(2024, 1, 31, true));
            Assert.True(THQDate.ValidateDate(2024, 2, 29));
            // 1900 is divisible by 100 but not by 400, so it has no 29 February, while 2024 does.
            Assert.False(THQDate.ValidateDate(1900, 2, 29));
            Assert.False(THQDate.ValidateDate(2024, 13, 1));
        }

        [Fact]
        public void PinyinInitialsWithOverridesFromPinyinIni()
        {
            // The file is written as UTF-16 before any lookup; its one override gives 行 the
            // reading HANG, which is why GetJP ends the four-character name in H.
            File.WriteAllLines(Ini.IniAppPath() + "pinyin.ini", new[] { "[拼音]", "数量=2", "1=行，HANG", "2=bad" }, System.Text.Encoding.Unicode);
            // Letters come back upper-cased and digits are kept as they are.
            Assert.Equal("HTA1", JianPin2.GetJP("红塔a1"));
            Assert.Equal("ZGYH", JianPin2.GetJP("中国银行"));
            string py;
            Assert.True(JianPin2.GetJP('强', out py));
            Assert.Equal("QIANG", py);
            Assert.False(JianPin2.GetJP('x', out py));
            // The GB2312 table files 行 under its first reading, xing.
            Assert.Equal("ZGYX1", PublicFunc.Get拼音简码("中国银行1"));
        }
    }
}
