
/*
 * Holds one of ten stems as an etTianGan value numbered 1 to 10 and steps it around that cycle.
 * Add, Inc and Dec all delegate to the static IncTG, which moves by the step modulo 10 and wraps
 * past either end, and Name looks up the character for the current value.
 */
namespace ZalneNex.Utility.ChineseCalender
{
    /// <summary>
    /// 天干及业务实现类
    /// </summary>
    public class TTianGan
    {
        /// <summary>
        /// 十天干标识
        /// </summary>
        public etTianGan ID;

        /// <summary>
        /// 构造方法
        /// </summary>
        public TTianGan()
        {
            ID = etTianGan.tgJia;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        public TTianGan(etTianGan aid)
        {
            ID = aid;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        public TTianGan(int aid)
        {
            // Out-of-range numbers such as 0 or 11 fall back to tgJia instead of producing an
            // undefined enum value.
            if ((aid < 1) || (aid > 10))
            {
                ID = etTianGan.tgJia;
            }
            else
            {
                ID = (etTianGan)aid;
            }
        }

        #region 类方法
        /// <summary>
        /// 增加n位
        /// </summary>
        public void Add(int i)
        {
            ID = IncTG(ID, i);
        }

        /// <summary>
        /// 前一位
        /// </summary>
        public void Dec()
        {
            ID = DecTG(ID);
        }

        /// <summary>
        /// 前一位
        /// </summary>
        public static etTianGan DecTG(etTianGan atg)
        {
            return IncTG(atg, -1);
        }

        /// <summary>
        /// 名称
        /// </summary>
        public static string GetTianName(etTianGan atg)
        {
            string[] tid = { "甲", "乙", "丙", "丁", "戊", "己", "庚", "辛", "壬", "癸" };
            // The array follows value order, so value 1 maps to index 0; a value outside 1 to 10
            // would index out of range.
            return tid[(int)atg - 1];
        }

        /// <summary>
        /// 下一位
        /// </summary>
        public void Inc()
        {
            ID = IncTG(ID);
        }

        /// <summary>
        /// 下一位
        /// </summary>
        public static etTianGan IncTG(etTianGan atg)
        {
            return IncTG(atg, 1);
        }

        /// <summary>
        /// 循环
        /// </summary>
        public static etTianGan IncTG(etTianGan atg, int i)
        {
            // The C# remainder keeps the sign of i, so whole cycles are dropped and the direction
            // kept: 13 becomes 3, -13 becomes -3, and 10 or 0 leaves the value unchanged.
            int n = i % 10;
            if (n == 0)
            {
                return atg;
            }
            int m = (int)atg;
            if (n > 0)
            {
                // Steps forward one at a time, wrapping 10 to 1; example: from 9 with i = 3 the
                // value goes 10, 1, 2.
                for (int j = 0; j < n; j++)
                {
                    m++;
                    if (m > 10)
                    {
                        m = 1;
                    }
                }
            }
            else
            {
                // Steps backward, wrapping 1 to 10; from 2 with i = -3 it goes 1, 10, 9.
                for (int j = 0; j > n; j--)
                {
                    m--;
                    if (m < 1)
                    {
                        m = 10;
                    }
                }
            }
            return (etTianGan)m;
        }
        #endregion

        #region 属性

        /// <summary>
        /// 天干名称
        /// </summary>
        public string Name
        {
            get { return GetTianName(ID); }
        }
        #endregion
    }
}
