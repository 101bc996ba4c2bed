/*
 * Converts a Gregorian DateTime held in the public Date field into a Chinese lunar month and day,
 * text labels, and stem-branch values for year, month, day and hour. It also converts lunar dates
 * back to Gregorian. The lunar month and day come from CnDateOfDate, which reads four packed bytes
 * per year from CnData for 1901 to 2050 and returns month*100+day, negative for a leap month; the
 * month, day and month-stem methods all derive from that number. Day stems and branches count days
 * from a fixed base day, while the year stem and branch switch on the first day of lunar month 1
 * found by GetZyCy. A time at hour 23 counts as the following day, and nothing is cached: each
 * property recomputes from Date when read.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Reflection;

namespace ZalneNex.Utility.ChineseCalender
{
	/// <summary>
	/// 农历日期
	/// </summary>
	public class THQDate
	{
        /// <summary>
        /// Packed lunar data with four bytes per Gregorian year starting at 1901, read only by
        /// CnDateOfDate at offset (year-1901)*4. Byte 0 holds a month flag in its top bit and a day
        /// number in its low seven bits. Bytes 1 and 2 form a 16-bit month-length mask. Byte 3
        /// names the month that is followed by a leap month.
        /// </summary>
        private byte[] CnData = new byte[]{0x0B,0x52,0xBA,0x00,0x16,0xA9,0x5D,0x00,0x83,0xA9,0x37,0x05,0x0E,0x74,0x9B,0x00,
                                           0x1A,0xB6,0x55,0x00,0x87,0xB5,0x55,0x04,0x11,0x55,0xAA,0x00,0x1C,0xA6,0xB5,0x00,
                                           0x8A,0xA5,0x75,0x02,0x14,0x52,0xBA,0x00,0x81,0x52,0x6E,0x06,0x0D,0xE9,0x37,0x00,
                                           0x18,0x74,0x97,0x00,0x86,0xEA,0x96,0x05,0x10,0x6D,0x55,0x00,0x1A,0x35,0xAA,0x00,
                                           0x88,0x4B,0x6A,0x02,0x13,0xA5,0x6D,0x00,0x1E,0xD2,0x6E,0x07,0x0B,0xD2,0x5E,0x00,
                                           0x17,0xE9,0x2E,0x00,0x84,0xD9,0x2D,0x05,0x0F,0xDA,0x95,0x00,0x19,0x5B,0x52,0x00,
                                           0x87,0x56,0xD4,0x04,0x11,0x4A,0xDA,0x00,0x1C,0xA5,0x5D,0x00,0x89,0xA4,0xBD,0x02,
                                           0x15,0xD2,0x5D,0x00,0x82,0xB2,0x5B,0x06,0x0D,0xB5,0x2B,0x00,0x18,0xBA,0x95,0x00,
                                           0x86,0xB6,0xA5,0x05,0x10,0x56,0xB4,0x00,0x1A,0x4A,0xDA,0x00,0x87,0x49,0xBA,0x03,
                                           0x13,0xA4,0xBB,0x00,0x1E,0xB2,0x5B,0x07,0x0B,0x72,0x57,0x00,0x16,0x75,0x2B,0x00,
                                           0x84,0x6D,0x2A,0x06,0x0F,0xAD,0x55,0x00,0x19,0x55,0xAA,0x00,0x86,0x55,0x6C,0x04,
                                           0x12,0xC9,0x76,0x00,0x1C,0x64,0xB7,0x00,0x8A,0xE4,0xAE,0x02,0x15,0xEA,0x56,0x00,
                                           0x83,0xDA,0x55,0x07,0x0D,0x5B,0x2A,0x00,0x18,0xAD,0x55,0x00,0x85,0xAA,0xD5,0x05,
                                           0x10,0x53,0x6A,0x00,0x1B,0xA9,0x6D,0x00,0x88,0xA9,0x5D,0x03,0x13,0xD4,0xAE,0x00,
                                           0x81,0xD4,0xAB,0x08,0x0C,0xBA,0x55,0x00,0x16,0x5A,0xAA,0x00,0x83,0x56,0xAA,0x06,
                                           0x0F,0xAA,0xD5,0x00,0x19,0x52,0xDA,0x00,0x86,0x52,0xBA,0x04,0x11,0xA9,0x5D,0x00,
                                           0x1D,0xD4,0x9B,0x00,0x8A,0x74,0x9B,0x03,0x15,0xB6,0x55,0x00,0x82,0xAD,0x55,0x07,
                                           0x0D,0x55,0xAA,0x00,0x18,0xA5,0xB5,0x00,0x85,0xA5,0x75,0x05,0x0F,0x52,0xB6,0x00,
                                           0x1B,0x69,0x37,0x00,0x89,0xE9,0x37,0x04,0x13,0x74,0x97,0x00,0x81,0xEA,0x96,0x08,
                                           0x0C,0x6D,0x52,0x00,0x16,0x2D,0xAA,0x00,0x83,0x4B,0x6A,0x06,0x0E,0xA5,0x6D,0x00,
                                           0x1A,0xD2,0x6E,0x00,0x87,0xD2,0x5E,0x04,0x12,0xE9,0x2E,0x00,0x1D,0xEC,0x96,0x0A,
                                           0x0B,0xDA,0x95,0x00,0x15,0x5B,0x52,0x00,0x82,0x56,0xD2,0x06,0x0C,0x2A,0xDA,0x00,
                                           0x18,0xA4,0xDD,0x00,0x85,0xA4,0xBD,0x05,0x10,0xD2,0x5D,0x00,0x1B,0xD9,0x2D,0x00,
                                           0x89,0xB5,0x2B,0x03,0x14,0xBA,0x95,0x00,0x81,0xB5,0x95,0x08,0x0B,0x56,0xB2,0x00,
                                           0x16,0x2A,0xDA,0x00,0x83,0x49,0xB6,0x05,0x0E,0x64,0xBB,0x00,0x19,0xB2,0x5B,0x00,
                                           0x87,0x6A,0x57,0x04,0x12,0x75,0x2B,0x00,0x1D,0xB6,0x95,0x00,0x8A,0xAD,0x55,0x02,
                                           0x15,0x55,0xAA,0x00,0x82,0x55,0x6C,0x07,0x0D,0xC9,0x76,0x00,0x17,0x64,0xB7,0x00,
                                           0x86,0xE4,0xAE,0x05,0x11,0xEA,0x56,0x00,0x1B,0x6D,0x2A,0x00,0x88,0x5A,0xAA,0x04,
                                           0x14,0xAD,0x55,0x00,0x81,0xAA,0xD5,0x09,0x0B,0x52,0xEA,0x00,0x16,0xA9,0x6D,0x00,
                                           0x84,0xA9,0x5D,0x06,0x0F,0xD4,0xAE,0x00,0x1A,0xEA,0x4D,0x00,0x87,0xBA,0x55,0x04,
                                           0x12,0x5A,0xAA,0x00,0x1D,0xAB,0x55,0x00,0x8A,0xA6,0xD5,0x02,0x14,0x52,0xDA,0x00,
                                           0x82,0x52,0xBA,0x06,0x0D,0xA9,0x3B,0x00,0x18,0xB4,0x9B,0x00,0x85,0x74,0x9B,0x05,
                                           0x11,0xB5,0x4D,0x00,0x1C,0xD6,0xA9,0x00,0x88,0x35,0xAA,0x03,0x13,0xA5,0xB5,0x00,
                                           0x81,0xA5,0x75,0x0B,0x0B,0x52,0xB6,0x00,0x16,0x69,0x37,0x00,0x84,0xE9,0x2F,0x06,
                                           0x10,0xF4,0x97,0x00,0x1A,0x75,0x4B,0x00,0x87,0x6D,0x52,0x05,0x11,0x2D,0x69,0x00,
                                           0x1D,0x95,0xB5,0x00,0x8A,0xA5,0x6D,0x02,0x15,0xD2,0x6E,0x00,0x82,0xD2,0x5E,0x07,
                                           0x0E,0xE9,0x2E,0x00,0x19,0xEA,0x96,0x00,0x86,0xDA,0x95,0x05,0x10,0x5B,0x4A,0x00,
                                           0x1C,0xAB,0x69,0x00,0x88,0x2A,0xD8,0x03};

		//农历日期文字
		string[] CNDays=new string[30]{"初一","初二","初三","初四","初五","初六","初七","初八","初九","初十","十一","十二","十三","十四","十五",
										"十六","十七","十八","十九","二十","廿一","廿二","廿三","廿四","廿五","廿六","廿七","廿八","廿九","三十"};
		//农历月份文字
		string[] CNMonths=new string[12]{"正","二","三","四","五","六","七","八","九","十","冬","腊"};

		//当前的日期时间
		public DateTime Date;

		#region 构造方法------------------------------------------------------------------------

		/// <summary>
		/// 用当前的系统日期构造实例
		/// </summary>
		public THQDate()
		{
			// Date is a public field that every property reads when called, so reassigning it
			// later changes all subsequent results.
			Date=DateTime.Now;
		}

		/// <summary>
		/// 用系统日期构造实例
		/// </summary>
		/// <param name="adt">系统日期</param>
		public THQDate( DateTime adt )
		{
			Date = adt;
		}

		/// <summary>
		/// 用指定的年月日构造实例
		/// </summary>
		/// <param name="y">年</param>
		/// <param name="m">月</param>
		/// <param name="d">日</param>
		public THQDate( int y, int m, int d )
		{
			// The time of day is midnight, so the hour-23 shift never applies to instances built
			// this way; an impossible combination makes the DateTime constructor throw.
			Date = new DateTime( y, m, d );
		}

		/// <summary>
		/// 用指定的年月日时分秒构造实例
		/// </summary>
		/// <param name="y">年</param>
		/// <param name="m">月</param>
		/// <param name="d">日</param>
		/// <param name="h">时</param>
		/// <param name="n">分</param>
		/// <param name="s">秒</param>
		public THQDate( int y, int m, int d, int h, int n, int s )
		{
			// With h = 23, the lunar and stem-branch lookups treat this instance as the next
			// calendar day.
			Date = new DateTime( y, m, d, h, n, s );
		}


		#endregion

		#region 依赖方法（内部使用，不对外公开）------------------------------------------------------------------

		/// <summary>
		/// 公历日期转农历日期
		/// </summary>
		/// <param name="dt1">输入的公历日期</param>
		/// <returns>得到的农历日期</returns>
		private int CnDateOfDate( DateTime dt1 ) 
		{ 
			//如果当前是晚上11点以后，直接算到第二天：
			DateTime dt;
			// From 23:00 on, the date counts as the next day, the same rule the day, hour and year
			// stem-branch methods use, so all results for one instance agree on which day it is.
			if( dt1.Hour==23 )
			{
				dt = dt1.AddDays(1);
			}
			else
			{
				dt = dt1;
			}
			 
			// Outside this range the table has no entry and 0 is returned, so callers see month 0
			// and day 0.
			if( dt.Year<1901 || dt.Year>2050) 
				return 0; 
			
			// Each year owns four consecutive bytes, so 1901 starts at offset 0 and 1905 at offset
			// 16.
			int iSub = (dt.Year - 1901) * 4; 
			// Lunar month numbers for each month slot, starting with the month running on 1
			// January; a leap month is stored as the negative of the month it repeats.
			int[] CnMonthData = new int[16]; 		// 农历每月天数数组,闰月16个,普通月14个
			
			byte[] byCnMD = new byte[4];    //农历数据数组 

			byCnMD[0] = CnData[iSub]; 
			byCnMD[1] = CnData[iSub + 1]; 
			byCnMD[2] = CnData[iSub + 2]; 
			byCnMD[3] = CnData[iSub + 3]; 
			
			// A set top bit means the month running on 1 January is month 12; otherwise it is
			// month 11.
			if( (byCnMD[0] & 0x80) != 0 ) 
				CnMonthData[0] = 12; 
			else 
				CnMonthData[0] = 11; 
			
			// The low seven bits give the lunar day number of 1 January, which the first-month
			// branch below adds to the zero-based day of year.
			int CNBeginDay = (byCnMD[0] & 0x7f); 
			// The month after which a leap month is inserted; if no slot's month equals it, no
			// negative entry is produced.
			int CNBigLeapMonth = ( byCnMD[3] ); 

			// Bytes 1 and 2 combine into one 16-bit mask, with byte 1 as the high byte.
			int yearData = byCnMD[1];
			yearData <<= 8;
			yearData |= byCnMD[2];

			int[] CnMonDays = new int[16];
			int tmp; 

			// Bit 15 gives slot 0 and bit 1 gives slot 14: a set bit makes that month 30 days and
			// a clear bit 29, while bit 0 is not read and CnMonDays[15] stays 0. The same pass
			// derives each next month number: after the leap month comes its negative, after a
			// negative comes its absolute value plus one, and 13 wraps to 1. For example, starting
			// at 11 with leap month 4 gives 11, 12, 1, 2, 3, 4, -4, 5 and so on.
			for ( tmp = 15; tmp > 0; tmp-- ) 			// 数据转换为农历月天数
			{ 
				CnMonDays[15-tmp] = 29; 
				if ( ( ( 1 << tmp ) & yearData ) != 0 ) 
					CnMonDays[15-tmp]++; 
				
				if( CnMonthData[15-tmp] == CNBigLeapMonth ) 
					CnMonthData[15-tmp+1] = -1 * CNBigLeapMonth;
				else
				{
					if( CnMonthData[15-tmp] < 0 ) 
						CnMonthData[15-tmp+1] = -1 * CnMonthData[15-tmp] + 1; 
					else
						CnMonthData[15-tmp+1] = CnMonthData[15-tmp] + 1; 
					
					if( CnMonthData[15-tmp+1] > 12 )
						CnMonthData[15-tmp+1] = 1; 
				}
				
			} 
			
			// Zero for 1 January, which pairs with CNBeginDay being the lunar day of 1 January.
			int	NongliNum = dt.DayOfYear - 1;		// 当年第一天到当前日期的天数差
			
			// True while the date is still inside the month already running on 1 January, which
			// has CnMonDays[0] - CNBeginDay days left after 1 January.
			if( NongliNum <= ( CnMonDays[0] - CNBeginDay )) 
			{ 
				//判断是不是上一年传过来的:
				int nPrevYear = dt.Year-1;
				// This year's data cannot tell whether slot 0 is itself a leap month, so the
				// previous 31 December is converted; a negative result there means the same leap
				// month continues. The recursion goes only one level, because 31 December lies
				// past the first month of its own year. 1901 is excluded because the table starts
				// there.
				if( dt.Year>1901 && 
					CnDateOfDate( new DateTime(nPrevYear,12,31) ) <0 )
					tmp = -1 * CnMonthData[0];
				else
					tmp = CnMonthData[0]; 
				
				// Lunar day is the lunar day of 1 January plus the days elapsed; for example,
				// CNBeginDay 20 on 3 January (NongliNum 2) gives day 22.
				NongliNum += CNBeginDay; 
			}
			else
			{ 
				// Counts the days to the end of the first month, then adds whole months while the
				// next month still ends before the target day. For example, with CnMonDays[0] 30,
				// CNBeginDay 20 and NongliNum 15, nDaySum is 10; adding a 29-day month would give
				// 39, which is not below 15, so the loop stops at slot 1 and the day is 15 - 10 =
				// 5.
				int nDaySum = CnMonDays[0] - CNBeginDay; 
				tmp = 1; 
				while( nDaySum < NongliNum && nDaySum + CnMonDays[tmp] < NongliNum) 
				{ 
					nDaySum += CnMonDays[tmp]; 
					tmp ++; 
				} 
				
				// Replaces the slot index with that slot's month number, which is negative for a
				// leap month.
				tmp = CnMonthData[tmp]; 
				NongliNum -= nDaySum; 
			} 
		
			// Encodes month*100 + day with the sign of the month, so month 3 day 15 gives 315 and
			// leap month 4 day 5 gives -405; callers recover the day with % 100 and the month with
			// / 100.
			if( tmp > 0 ) 
				return tmp * 100 +NongliNum; 
			else
				return tmp * 100 -NongliNum;
		} 
		
		/// <summary>
		/// 返回从当年起这是第几天
		/// </summary>
		/// <param name="dt">指定的日期时间</param>
		/// <returns></returns>
		private int DaysNumberOfDate( DateTime dt ) 
		{ 
			int DayNum = 0; 
			int[,] Days = new int[2,12] 
			{{31,28,31,30,31,30,31,31,30,31,30,31},{31,29,31,30,31,30,31,31,30,31,30,31}}; 
			
			for( int tmp = 1;tmp < dt.Month;tmp ++) 
				if(DateTime.IsLeapYear(dt.Year))
					DayNum += Days[1,tmp-1]; 
				else DayNum += Days[0,tmp-1]; 
			
			return DayNum+dt.Day; 
		} 
		
		/// <summary>
		/// 根据地支获取月份所表示的数字
		/// </summary>
		/// <param name="dz">要处理的地支</param>
		/// <returns>月号</returns>
		private int DiZhiToMonth( etDiZhi dz )
		{
			// Lowers the branch's enum value by two and wraps values below 1 up by 12, so value 3
			// gives 1 and value 1 gives 11; this reverses GetMonthZhiID.
			int nID = (int)dz;
			nID-=2;
			if( nID<1 ) 
                nID+=12;
			return nID;
		}

		/// <summary>
		/// 获取农历日（数字）
		/// </summary>
		/// <returns>农历日（数字）</returns>
		private int GetCNDayInt()
		{
            // Abs drops the leap-month sign, so -405 gives 5; outside the supported years the
            // result is 0.
            return System.Math.Abs(CnDateOfDate(this.Date) % 100); 
		}
		
		/// <summary>
		/// 获取农历日（字符串）
		/// </summary>
		/// <returns>农历日（字符串）</returns>
		private string GetCNDayStr()
		{
			//控制微调：2013年6月8日 到 2013年7月7日。
			int nDay = GetCNDayInt();
			DateTime dtStart = new DateTime(2013,6,8);
			DateTime dtEnd = new DateTime(2013,7,7);
			if( Date.Date>=dtStart &&
				Date.Date<=dtEnd )
			{
				nDay++;
			}
			//对于超过三十的，往前面移动：
			if( nDay>CNDays.Length )
				nDay-=CNDays.Length;
			// CNDays is indexed by day - 1, so lunar day 1 maps to entry 0 and day 30 to entry 29.
			return CNDays[nDay-1];
		}

		/// <summary>
		/// 获取农历月（数字）
		/// </summary>
		/// <returns>农历月（数字）</returns>
		private int GetCNMonthInt()
		{
			// Integer division keeps the sign, so -405 yields -4, which marks a leap fourth month.
			return CnDateOfDate( Date )/100; 
		}

		/// <summary>
		/// 获取农历月（字符串）
		/// </summary>
		/// <returns>农历月（字符串）</returns>
		private string GetCNMonthStr()
		{ 
			//闰月：
			int nCN = GetCNMonthInt();
			// A negative month is a leap month; its absolute value picks the same name as the
			// regular month, with the leap prefix added.
			if( nCN<0 )
			{
				return "闰"+CNMonths[-1 * nCN - 1]+"月";
			}
			// Regular months 1 to 12 index CNMonths at month - 1.
			return CNMonths[nCN-1]+"月"; 
		} 

		/// <summary>
		/// 获取文字形式的星期
		/// </summary>
		/// <param name="i">星期（数字）</param>
		/// <returns>文字形式的星期</returns>
		private string GetCNWeekStr( int i )
		{
			// Index 0 is Sunday, matching the numeric DayOfWeek value passed in through Week.
			string[] d=new string[7]{"日","一","二","三","四","五","六"};
			return d[i];
		}

		/// <summary>
		/// 获取当前天的（固定的）天干ID
		/// </summary>
		/// <returns>天干ID，详情参见 定义.hqh</returns>
		private etTianGan GetDayGanID( DateTime dt )
		{
			//如果当前是晚上11点以后，直接算到第二天：
			DateTime dt2;    
			if( dt.Hour==23 )
			{
				dt2 = dt.AddDays(1);
			}
			else
			{
				dt2 = dt;
			}
			
			// Both dates are set to noon so the subtraction counts whole calendar days and
			// span.Days is exact whatever the input time.
			var dtBase = new DateTime(2000,2,5,12,0,0);   
			//计算出离基准时间的天数（两者相减）：
			var dtToday = new DateTime(dt2.Year,dt2.Month,dt2.Day,12,0,0); 
			// Taking the absolute value and then restoring the sign gives back span.Days, so the
			// step passed on is the signed day difference, negative for days before the base day.
			var span = dtToday - dtBase;

			//取绝对值（因为直接相减，很可能得到负值，即也是一种默认，要乘以-1）：
			int nDay =System.Math.Abs(span.Days);    //得到绝对值的天数！

			//如果相减时是负数乘以-1：
			int nPlus = 1;
			if( dtToday<dtBase )
				nPlus = -1;

			//算出本日期的天干和地支：
			nDay = nDay * nPlus;
			// Steps the stem by the signed day count, starting from the stem assigned to the base
			// day.
			return TTianGan.IncTG( etTianGan.tgGui, // 2000.2.5号是癸，由于用绝对值，故正到负都可以算！
									nDay );
		}

		/// <summary>
		/// 根据年历算法获取当前天的地支ID
		/// </summary>
		/// <returns>地支ID，详情参见 定义.hqh</returns>
		private etDiZhi GetDayZhiID( DateTime dt )
		{
			//如果当前是晚上11点以后，直接算到第二天：
			DateTime dt2;
			if( dt.Hour==23 )
			{
				dt2 = dt.AddDays(1);
			}
			else
			{
				dt2 =dt; 
			}

			// Uses the same base day, noon alignment and hour-23 rule as GetDayGanID; the two must
			// stay in step or the day stem and day branch would describe different days.
			var DateBase = new DateTime(2000,2,5,12,0,0);   
			//计算出离基准时间的天数（两者相减）：
			var dtToday = new DateTime(dt2.Year,dt2.Month,dt2.Day,12,0,0);
			var span = dtToday - DateBase;

			//取绝对值（因为直接相减，很可能得到负值，即也是一种默认，要乘以-1）：
			int nDay =System.Math.Abs(span.Days);    //得到绝对值的天数
			//如果相减时是负数乘以-1：
			int nPlus = 1;
			if( dtToday<DateBase )
				nPlus = -1;
				
			//算出本日期的天干和地支：
			nDay = nDay * nPlus;
			// Steps the branch by the signed day count, starting from the branch assigned to the
			// base day.
			return 	TDiZhi.IncDZ( etDiZhi.dzSi, // 2000.2.5号是巳，由于用绝对值，故正到负都可以算！
									nDay );
		}

		/// <summary>
		/// 根据年干和月支，获取月干
		/// </summary>
		/// <param name="ng">年干</param>
		/// <param name="dz">月支</param>
		/// <returns>月干</returns>
		private etTianGan GetMonthGanByYear( etTianGan ng, etDiZhi dz )
		{
			// Converts the branch back to a lunar month number before choosing the month stem.
			int m2 = this.DiZhiToMonth(dz);
			return GetMonthGanByYear( ng, m2 );
		}

		/// <summary>
		/// 根据年干和月支（数字），获取月干
		/// </summary>
		/// <param name="ng">年干</param>
		/// <param name="m1">月支（数字）</param>
		/// <returns></returns>
		private etTianGan GetMonthGanByYear( etTianGan ng, int m1 )
		{  
			// Abs lets a leap month, passed as a negative number, take the same stem as the
			// regular month it repeats.
			int m = System.Math.Abs(m1);
			// The year stem selects the stem of month 1, with each pair of year stems sharing one
			// starting stem; later months step forward by m - 1, so month 3 in a tgJia year steps
			// two from tgBing.
			if( ng==etTianGan.tgJia || ng==etTianGan.tgJi )
				return TTianGan.IncTG( etTianGan.tgBing, m-1 );
			else if( ng==etTianGan.tgYi || ng==etTianGan.tgGeng )
				return TTianGan.IncTG( etTianGan.tgWu, m-1 );
			else if( ng==etTianGan.tgBing || ng==etTianGan.tgXin )
				return TTianGan.IncTG( etTianGan.tgGeng, m-1 );
			else if( ng==etTianGan.tgDing || ng==etTianGan.tgRen )
				return TTianGan.IncTG( etTianGan.tgRen, m-1 );
			else
				return TTianGan.IncTG( etTianGan.tgJia, m-1 );
		}

		/// <summary>
		/// 获取农历月对应的地支号（数字）
		/// </summary>
		/// <param name="m">月（数字）</param>
		/// <returns>农历月对应的地支号（数字）</returns>
		private etDiZhi GetMonthZhiID( int m )
		{
			// Month 1 maps to value 3, and months 11 and 12 wrap to 1 and 2; Abs gives a leap
			// month the branch of its base month.
			int nID =System.Math.Abs(m) +2;
			if( nID>12 ) nID-=12;
			return (etDiZhi)nID;
		}

		/// <summary>
		/// 获取时辰的天干ID（根据日干即时支ID）
		/// </summary>
		/// <param name="rg">日干</param>
		/// <param name="sc">时辰地支ID</param>
		/// <remarks>
		/// 注意：子时的天干决定了日干。
		/// </remarks>
		/// <returns></returns>
		private etTianGan GetTimeGanID( etTianGan rg, etDiZhi sc )
		{
			// nID is the branch's enum value minus one, used as the step count from the starting
			// stem; the day stem chooses that starting stem, with each pair of day stems sharing
			// one.
			int nID = (int)sc -1 ;
			if( rg==etTianGan.tgJia || rg==etTianGan.tgJi )
				return TTianGan.IncTG( etTianGan.tgJia, nID );
			else if( rg==etTianGan.tgYi || rg==etTianGan.tgGeng )
				return TTianGan.IncTG( etTianGan.tgBing, nID );
			else if( rg==etTianGan.tgBing || rg==etTianGan.tgXin )
				return TTianGan.IncTG( etTianGan.tgWu, nID );
			else if( rg==etTianGan.tgDing || rg==etTianGan.tgRen )
				return TTianGan.IncTG( etTianGan.tgGeng, nID );
			else
				return TTianGan.IncTG( etTianGan.tgRen, nID );
		}

		/// <summary>
		/// 获取时辰的地支ID
		/// </summary>
		/// <param name="dt">指定的时间</param>
		/// <returns>时辰的地支ID</returns>
		private etDiZhi GetTimeZhiID( DateTime dt )
		{
			// Two-hour bins start at odd hours, from 1–2 for dzChou up to 21–22 for dzHai; hours
			// 23 and 0 both fall through to dzZi.
			int h = dt.Hour;
			if( h>=1 && h<3 )
			{
				return etDiZhi.dzChou;
			}
			else if( h>=3 && h<5 )
			{
				return etDiZhi.dzYin;
			}
			else if( h>=5 && h<7 )
			{
				return etDiZhi.dzMao;
			}
			else if( h>=7 && h<9 )
			{
				return etDiZhi.dzChen;
			}
			else if( h>=9 && h<11 )
			{
				return etDiZhi.dzSi;
			}
			else if( h>=11 && h<13 )
			{
				return etDiZhi.dzWu;
			}
			else if( h>=13 && h<15 )
			{
				return etDiZhi.dzWei;
			}
			else if( h>=15 && h<17 )
			{
				return etDiZhi.dzShen;
			}
			else if( h>=17 && h<19 )
			{
				return etDiZhi.dzYou;
			}
			else if( h>=19 && h<21 )
			{
				return etDiZhi.dzXu;
			}
			else if( h>=21 && h<23 )
			{
				return etDiZhi.dzHai;
			}
			else
			{
				return etDiZhi.dzZi;
			}
		} 

		/// <summary>
		/// 显示年份的具体地支
		/// </summary>
		/// <returns>年份的具体地支</returns>
		private etDiZhi GetYearDiZhiID( DateTime dt )
		{ 
			//如果立春日期没到则用去年的，
			DateTime dt1 = dt;
			//如果当前是晚上11点以后，直接算到第二天：
			DateTime dt2;
			// From 23:00 the year is judged as of the next day's midnight, so 23:00 on the eve of
			// the lunar new year already counts as the new year.
			if( dt.Hour==23 )
			{
				dt2 = dt.AddDays(1);
				dt1 = new DateTime(dt2.Year,dt2.Month,dt2.Day,0,0,0);
			} 

			int y = dt1.Year;
			int yd=0;
			// GetZyCy returns the first day of this Gregorian year whose lunar date is month 1 day
			// 1; dates before it still belong to the previous year.
			DateTime dtZy = GetZyCy(y);
			if( dt1 < dtZy )
			{
				// A date in 2010 before that day gives yd 9, and one on or after it gives 10.
				yd = y - 2001;
			}
			else
			{
				yd = y - 2000;
			} 
			// With yd = y - 2000, year 2000 after its lunar new year gets dzChen, and other years
			// step from it.
			return TDiZhi.IncDZ( etDiZhi.dzChen, yd );
		} 

		/// <summary>
		/// 显示年份的具体天干
		/// </summary>
		/// <returns>年份的具体天干</returns>
		private etTianGan GetYearTianGanID( DateTime dt )
		{
			//如果当前是晚上11点以后，直接算到第二天：
			DateTime dt1 = dt;
			if( dt.Hour==23 )
			{
				DateTime dt2 = dt.AddDays(1);
				dt1 = new DateTime(dt2.Year,dt2.Month,dt2.Day,0,0,0);
			} 

			int y = dt1.Year;
			int yd=0;
			// Uses the same year boundary and offset as GetYearDiZhiID; the two must stay in step
			// so the year stem and year branch describe the same year.
			DateTime dtZy = GetZyCy(y);
			if( dt1 < dtZy )
			{
				yd = y - 2001;    //获取相差的年份。
			}
			else
			{
				yd = y - 2000;
			} 
			// yd 0 gets tgGeng, and each other year steps from it by its offset.
			return TTianGan.IncTG( etTianGan.tgGeng, yd );
		} 

		/// <summary>
		/// 获取某年的立春日期
		/// </summary>
		/// <param name="y">年份</param>
		/// <returns>立春日期</returns>
		private DateTime GetZyCy( int y )
		{
			// Each scanned day costs two CnDateOfDate calls, and some of those calls in the first
			// lunar month also convert the previous 31 December, so the year and month-stem
			// properties are comparatively costly.
			var dt = new DateTime(y,1,1);
			while(dt.Year==y)
			{
				// Searches forward day by day for lunar 1st month day 1. Outside 1901 to 2050
				// CnDateOfDate returns 0, so the search ends with the year and 1 January is used.
				int m = System.Math.Abs(CnDateOfDate(dt)/100);
				int d = System.Math.Abs(CnDateOfDate(dt)%100);
				if( m==1 && d ==1 )  //正月初一就是春节：
				{
					//得到立春日期
					return dt;
				}
				dt = dt.AddDays(1);
			}
			return new DateTime(y,1,1);
		}

		#endregion

		#region 属性（对外公开的属性）------------------------------------------------

		/// <summary>
		/// 获取文字形式的农历年月日（日月）
		/// </summary>
		public string CNDate
		{
			get
			{
				// Each part calls CnDateOfDate again, so reading CNDate converts the date twice.
				return this.CNMonthStr+this.CNDayStr;
			}
		}

		/// <summary>
		/// 获取农历日（数字）
		/// </summary>
		public int CNDayInt
		{
			get
			{
				return GetCNDayInt();
			}
		}
		
		/// <summary>
		/// 获取农历日（字符串）
		/// </summary>
		public string CNDayStr
		{
			get
			{
				return GetCNDayStr();
			}
		}

		/// <summary>
		/// 获取农历月（数字）
		/// </summary>
		public int CNMonthInt
		{
			get
			{
				// Negative for a leap month and 0 outside 1901–2050; see CnDateOfDate for the
				// encoding.
				return GetCNMonthInt();
			}
		}
		
		/// <summary>
		/// 获取农历月（字符串）
		/// </summary>
		public string CNMonthStr
		{
			get
			{ 
				return GetCNMonthStr();
			} 
		} 

		/// <summary>
		/// 获取日（数字）
		/// </summary>
		public int Day
		{
			get
			{
				return this.Date.Day;
			}
		}

		/// <summary>
		/// 获取当前天的天干
		/// </summary>
		public TTianGan DayGan
		{
			get
			{
				// Passes the full Date rather than its date part, so the hour-23 rule applies.
				return new TTianGan( GetDayGanID( Date ) );
			}
		}

		/// <summary>
		/// 获取当前天的地支
		/// </summary>
		public TDiZhi DayZhi
		{
			get
			{
				return new TDiZhi( GetDayZhiID( Date ) );
			}
		}  
		
		/// <summary>
		/// 获取小时（数字）
		/// </summary>
		public int Hour
		{
			get
			{
				return this.Date.Hour;
			}
		}

		/// <summary>
		/// 获取长版的星期（文字形式）
		/// </summary>
		public string LongCNWeek
		{
			get
			{
				return string.Concat("星期",this.ShortCNWeek);
			}
		}
		
		/// <summary>
		/// 获取分钟（数字）
		/// </summary>
		public int Minute
		{
			get
			{
				return this.Date.Minute;
			}
		}

		/// <summary>
		/// 获取月
		/// </summary>
		public int Month
		{
			get
			{
				return Date.Month;
			}
		}
		
		/// <summary>
		/// 获取月份的天干
		/// </summary>
		public TTianGan MonthGan
		{
			get
			{
				// The year stem follows the lunar new-year boundary, while the month number may be
				// negative for a leap month; GetMonthGanByYear takes its absolute value.
				var tg = GetMonthGanByYear( GetYearTianGanID(Date), CNMonthInt );
				return new TTianGan( tg );
			}
		}

		/// <summary>
		/// 获取月份的地支
		/// </summary>
		public TDiZhi MonthZhi
		{
			get
			{
				// A leap month gets the branch of the month it repeats.
				return new TDiZhi( GetMonthZhiID( CNMonthInt ) );
			}
		}

		/// <summary>
		/// 获取秒（数字）
		/// </summary>
		public int Second
		{
			get{ return this.Date.Second; }
		}

		/// <summary>
		/// 获取文字形式的星期（短式）
		/// </summary>
		public string ShortCNWeek
		{
			get
			{
				// Week is the numeric DayOfWeek, 0 for Sunday, and is used directly as the index
				// into the weekday names.
				return GetCNWeekStr(Week);
			}
		}

		/// <summary>
		/// 获取时辰的天干
		/// </summary>
		public TTianGan TimeGan
		{
			get
			{
				// The hour stem depends on the day stem, so both read Date; at hour 23, DayGan
				// already refers to the next day while the branch is dzZi.
				return new TTianGan( GetTimeGanID( DayGan.ID,GetTimeZhiID( Date ) )) ;
			}
		}

		/// <summary>
		/// 获取时辰的地支
		/// </summary>
		public TDiZhi TimeZhi
		{
			get
			{
				return new TDiZhi( GetTimeZhiID( Date ));
			}
		}

		/// <summary>
		/// 获取星期（数字，从0开始）
		/// </summary>
		public int Week
		{
			get
			{
				return (int)this.Date.DayOfWeek;
			}
		}

		/// <summary>
		/// 获取年份（数字）
		/// </summary>
		public int Year
		{
			get
			{
				return Date.Year;
			}
		}

		/// <summary>
		/// 获取年干
		/// </summary>
		public TTianGan YearGan
		{
			get
			{
				// The year changes at the lunar new year found by GetZyCy, not on 1 January.
				return new TTianGan( GetYearTianGanID( Date ));
			}
		} 

		/// <summary>
		/// 获取年支
		/// </summary>
		public TDiZhi YearZhi
		{
			get
			{
				return new TDiZhi( GetYearDiZhiID( Date ));
			}
		}

		#endregion

		#region 静态方法（静态、共享）--------------------------------------------------

		/// <summary>
		/// 显示当前农历日期（包含星期）
		/// </summary>
		/// <returns>当前农历日期（包含星期）</returns>
		static public string ShowFullString()
		{
			// Reads the local clock once, so the lunar part and the printed time come from the
			// same instant.
			var thq = new THQDate();
			return string.Format( "农历 {0} {1} {2}", thq.CNDate,thq.LongCNWeek,
										thq.Date.ToString( "yyyy-MM-dd HH:mm:ss" ) );
		}

		/// <summary>
		/// 显示当前农历日期2（包含年、星期等）
		/// </summary>
		/// <returns>当前农历日期（包含星期）</returns>
		static public string ShowFullString2()
		{
			var thq = new THQDate();
			return string.Format( "{0} {1} 农历 {2} 当前时间:{3}",thq.Date.ToString("yyyy年MM月dd日"),thq.LongCNWeek,thq.CNDate,
										thq.Date.ToString( "HH:mm:ss" ) );
		}

		/// <summary>
		/// 显示当前农历日期2（包含年、星期等）
		/// </summary>
		/// <returns>当前农历日期（包含星期）</returns>
		static public string ShowFullString2( DateTime dtNow )
		{
			// Same layout as the parameterless overload, but for an instant the caller supplies.
			var thq = new THQDate(dtNow);
			return string.Format( "{0} {1} 农历 {2} 当前时间:{3}",dtNow.ToString("yyyy年MM月dd日"),thq.LongCNWeek,thq.CNDate,
										dtNow.ToString( "HH:mm:ss" ) );
		}

		#region 公历、农历互相转换的方法------------------------------------

		/// <summary>
		/// 阴历转换成阳历 
		/// </summary>
		/// <param name="dtInput"></param>
		/// <returns></returns>
        [System.Obsolete("请使用其它重载")]
		static public DateTime GetLunisolarDate( DateTime dtInput )
		{
			// Passes the fields straight through, so Month is read as ChineseLunisolarCalendar's
			// month index, which counts a leap month as a month of its own, with none of the leap
			// shift the other overloads apply; out-of-range fields make ToDateTime throw.
			var cls = new ChineseLunisolarCalendar();
			return cls.ToDateTime( dtInput.Year, dtInput.Month, dtInput.Day, dtInput.Hour, dtInput.Minute, dtInput.Second, dtInput.Millisecond );
		}

		/// <summary>
		/// 将阴历转换成阳历
		/// </summary>
		/// <param name="year">年份</param>
		/// <param name="month">月份</param>
		/// <param name="day">日</param>
		/// <returns>公历日期</returns>
		static public DateTime GetLunisolarDate( int year, int month, int day )
		{
			// Delegates with a null calendar, so a new ChineseLunisolarCalendar is created inside.
			return GetLunisolarDate( (ChineseLunisolarCalendar)null, year, month, day );
		}

		/// <summary>
		/// 将阴历转换成阳历
		/// </summary>
		/// <param name="cls">农历格式化类，若为null则新建！</param>
		/// <param name="year">年份</param>
		/// <param name="month">月份</param>
		/// <param name="day">日</param>
		/// <returns>公历日期</returns>
		static public DateTime GetLunisolarDate( ChineseLunisolarCalendar cls, int year, int month, int day )
		{
			try
			{
				// A calendar the caller supplies is reused, which saves creating one for each of
				// many conversions.
				if(cls==null) cls = new ChineseLunisolarCalendar();

				//如果这一年有闰月并且当前月在 此年份的闰月之后
				month = GetLunisolarMonth( year, month );

				// Gives midnight of the Gregorian day; ToDateTime throws for a year, month or day
				// the calendar does not support, and the catch turns that into DateTime.MinValue.
				return cls.ToDateTime( year, month, day, 0, 0, 0, 0 );
			}
			catch( Exception ex )
			{
				// Errors are logged rather than rethrown; DateTime.MinValue is the failure value
				// that ValidateDate(y, m, d, true) checks for.
				PublicFunc.ShowLog(ex,MethodBase.GetCurrentMethod());
			}
			return DateTime.MinValue;
		}

		/// <summary>
		/// 根据闰月信息获取时间（当前日期所处的月可能因为闰月而变）
		/// </summary>
		/// <param name="nYear">年份</param>
		/// <param name="nMonth">月份</param>
		/// <returns>校正后的月份</returns>
		static public int GetLunisolarMonth(int nYear, int nMonth )
		{
			//如果这一年有闰月并且当前月在 此年份的闰月之后
			bool bContain = DictLunisolarMonth.ContainsKey(nYear);
			// Only years listed in DictLunisolarMonth are adjusted; every other year keeps the
			// month as given.
			if ( bContain )
			{
				int nRM = DictLunisolarMonth[nYear];
				// Months after the leap month move up one slot in ChineseLunisolarCalendar's
				// numbering. For example, 2020 lists 4, so month 5 becomes 6 while month 4 stays
				// 4, which means the regular fourth month rather than the leap one.
				if ( nMonth > nRM )
				{
					return nMonth + 1;
				}
			}
			return nMonth;
		}

        /// <summary>
        /// Backing store for DictLunisolarMonth, null until the first read fills it.
        /// </summary>
        static Dictionary<int, int> m_dictRunMonth;

		/// <summary>
		/// 记录闰月的字典
		/// </summary>
		static Dictionary<int,int> DictLunisolarMonth 
		{
			get 
			{ 
				// Filled once on first access and shared by all callers afterwards; keys are
				// Gregorian years and values are the month followed by the leap month.
				if(m_dictRunMonth==null)
				{
					m_dictRunMonth = new Dictionary<int, int>();

					m_dictRunMonth.Add(1903,5);
					m_dictRunMonth.Add(1906,4);
					m_dictRunMonth.Add(1909,2);
					m_dictRunMonth.Add(1911,6);
					m_dictRunMonth.Add(1914,5);
					m_dictRunMonth.Add(1917,2);
					m_dictRunMonth.Add(1919,7);
					m_dictRunMonth.Add(1922,5);
					m_dictRunMonth.Add(1925,4);
					m_dictRunMonth.Add(1928,2);
					m_dictRunMonth.Add(1930,6);
					m_dictRunMonth.Add(1933,5);
					m_dictRunMonth.Add(1936,3);
					m_dictRunMonth.Add(1938,7);
					m_dictRunMonth.Add(1941,6);
					m_dictRunMonth.Add(1944,4);
					m_dictRunMonth.Add(1947,2);
					m_dictRunMonth.Add(1949,7);
					m_dictRunMonth.Add(1952,5);
					m_dictRunMonth.Add(1955,3);
					m_dictRunMonth.Add(1957,8);
					m_dictRunMonth.Add(1960,6);
					m_dictRunMonth.Add(1963,4);
					m_dictRunMonth.Add(1966,3);
					m_dictRunMonth.Add(1968,7);
					m_dictRunMonth.Add(1971,5);
					m_dictRunMonth.Add(1974,4);
					m_dictRunMonth.Add(1976,8);
					m_dictRunMonth.Add(1979,6);
					m_dictRunMonth.Add(1982,4);
					m_dictRunMonth.Add(1984,10);
					m_dictRunMonth.Add(1987,6);
					m_dictRunMonth.Add(1990,5);
					m_dictRunMonth.Add(1993,3);
					m_dictRunMonth.Add(1995,8);
					m_dictRunMonth.Add(1998,5);
					m_dictRunMonth.Add(2001,4);
					m_dictRunMonth.Add(2004,2);
					m_dictRunMonth.Add(2006,7);
					m_dictRunMonth.Add(2009,5);
					m_dictRunMonth.Add(2012,4);
					m_dictRunMonth.Add(2014,9);
					m_dictRunMonth.Add(2017,6);
					m_dictRunMonth.Add(2020,4);
					m_dictRunMonth.Add(2023,2);
					m_dictRunMonth.Add(2025,6);
					m_dictRunMonth.Add(2028,5);
					m_dictRunMonth.Add(2031,3);
					m_dictRunMonth.Add(2033,11);
					m_dictRunMonth.Add(2036,6);
					m_dictRunMonth.Add(2039,5);
					m_dictRunMonth.Add(2042,2);
					m_dictRunMonth.Add(2044,7);
					m_dictRunMonth.Add(2047,5);
					m_dictRunMonth.Add(2050,3);
				}
				return m_dictRunMonth;
			}
		}

		/// <summary>
		/// 获取合法的日期
		/// </summary>
		/// <param name="nYear">年</param>
		/// <param name="nMonth">月</param>
		/// <param name="nDay">日</param>
		/// <returns>合法的日期，否则为 DateTime.MinValue</returns>
		static public DateTime GetValidDate( int nYear, int nMonth, int nDay )
		{
			// Returns DateTime.MinValue instead of throwing when the day does not exist in that
			// Gregorian month.
			if( ValidateDate( nYear, nMonth, nDay ) )
			{
				return new DateTime( nYear, nMonth, nDay );
			}
			else
			{
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// 判断年月日是否属于一个日期
		/// </summary>
		/// <param name="y">年</param>
		/// <param name="m">月</param>
		/// <param name="d">日</param>
		/// <returns>年月日是否属于一个日期</returns>
		static public bool ValidateDate( int y,int m,int d )
		{
			// February gets 29 days under the Gregorian rule, which requires a year divisible by 4
			// but not by 100, or divisible by 400; 2000 gives 29 and 1900 gives 28.
			int[] arrMonthDays = new int[12] { 31, y % 4 == 0
				&& y % 100 != 0 || y % 400 == 0 ? 29 : 28, 31, 30, 31, 30, 31,
				31, 30, 31, 30, 31 };
			// The month is checked before arrMonthDays[m - 1] is indexed, so a month out of range returns
			// false without throwing.
			return (m >= 1 && m <= 12 && d >= 1 && d <= arrMonthDays[m - 1]);
		} 

		/// <summary>
		/// 判断年月日是否属于一个日期
		/// </summary>
		/// <param name="y">年</param>
		/// <param name="m">月</param>
		/// <param name="d">日</param>
		/// <param name="bLunisolar">是否农历</param>
		/// <returns>年月日是否属于一个日期</returns>
		static public bool ValidateDate( int y, int m, int d, bool bLunisolar )
		{
			// The lunar check relies on GetLunisolarDate returning DateTime.MinValue on any
			// conversion failure, including a month that the leap shift pushes past the year's
			// last month.
			if (bLunisolar)
			{
				return GetLunisolarDate( y, m, d ) != DateTime.MinValue;
			}
			else
			{
				return ValidateDate( y, m, d );
			}
		}

		#endregion

		#endregion


	}
}
