namespace ZalneNex.Utility.ChineseCalender
{
    /// <summary>
    /// 地支及业务实现类
    /// </summary>
    public class TDiZhi
    {
        /// <summary>
        /// 十二地支标识
        /// </summary>
        public etDiZhi ID;

        /// <summary>
        /// 构造方法
        /// </summary>
        public TDiZhi(etDiZhi aid)
        {
            ID = aid;
        }

        #region 类方法
        /// <summary>
        /// 名称
        /// </summary>
        public static string GetDiZhiName(etDiZhi adz)
        {
            string[] did = { "子", "丑", "寅", "卯", "辰", "巳", "午", "未", "申", "酉", "戌", "亥" };
            // Enum values 1..12 map to array indexes 0..11.
            return did[(int)adz - 1];
        }

        /// <summary>
        /// 循环
        /// </summary>
        public static etDiZhi IncDZ(etDiZhi adz, int i)
        {
            // Wraps like TTianGan.IncTG: only the remainder mod 12 matters, negative steps go back.
            int m = ((int)adz - 1 + i % 12 + 12) % 12;
            return (etDiZhi)(m + 1);
        }
        #endregion

        #region 属性

        /// <summary>
        /// 地支名称
        /// </summary>
        public string Name
        {
            get { return GetDiZhiName(ID); }
        }
        #endregion
    }
}
