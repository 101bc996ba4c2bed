/*
 * Shared static values (two colours, a date parsed from "1800-01-01", an int and a negative
 * decimal) held in public non-readonly fields, so any code can reassign them.
 */
using System;
using System.Data.SqlClient;
using System.Drawing;//用于存储颜色信息

namespace ZalneNex.Db
{
    /// <summary>
    /// 数据库关键字类
    /// </summary>
    public class DbField
    {
        public DbField()
        { 
            
        }

        public static Color colorAlternate = Color.MediumBlue;
        public static Color COLOR_NORMAL_BK = Color.Lavender;
        public static DateTime INVALID_DATETIME = DateTime.Parse("1800-01-01");
        public static int MAX_RECORD_COUNT=5000;
        public static decimal INVALID_MONEY = (decimal)-0.001;
    }
}
